// The two scenes of the game, as the Unity scene files hold them: the objects, their components and the
// references between them. Unset references get the Unity stand-in's placeholders when a scene loads.
using System;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Escenas
{
    /// <summary>The buttons the scene wires to these methods: a hidden or disabled button can't be pressed.</summary>
    public static readonly Dictionary<string, Func<MonoBehaviour, GameObject>> Botones = new Dictionary<string, Func<MonoBehaviour, GameObject>>
    {
        ["MainMenu.PlayGame"] = m => ((MainMenu)m).pley.gameObject,
        ["MainMenu.NoEditPlayGame"] = m => ((MainMenu)m).pley.gameObject,
        ["MainMenu.EditPlayGame"] = m => ((MainMenu)m).botonEditarMapa,
        ["cadaJuegoScripto.CargarEstaPartida"] = m => m.transform.GetChild(4).gameObject,
    };

    /// <summary>
    /// Must run before the first CargarEscena, as Programa.Main does. It ties index 0 to Menu and
    /// index 1 to Juego.
    /// </summary>
    public static void Registrar()
    {
        Bucle.RegistrarEscena(0, Menu);
        Bucle.RegistrarEscena(1, Juego);
    }

    /// <summary>
    /// Teclas makes one Button per name, in this order under menuTeclas, each with a child text
    /// named name + "Texto".
    /// </summary>
    static readonly string[] teclas = { "ForwardKey", "BackwardKey", "LeftKey", "RightKey", "JumpKey", "rotaLeft", "rotaRight",
        "minimapKey", "layersKey", "masRapido", "masLento", "avanzaLuz", "pausar", "politicas", "logros", "copy", "torre",
        "vistaInicial", "mostrarUI", "isometricar", "sobreconstru", "zoomIn", "zoomOut", "tiltA", "tiltB", "road", "house",
        "farm", "industria", "park", "train", "buldozer", "rotamela", "urbekopedia" };

    /// <summary>Scene 0, the main menu.</summary>
    static void Menu()
    {
        // Created first, so Awake on DatosEternos has already set Instance and read the settings
        // and mods before any later object of this scene is made.
        new GameObject("DatosEternos", typeof(DatosEternos));
        new GameObject("GameManager", typeof(GameManager));
        // One object carries both Steam workshop components, and both menus share the
        // SteamWorkshop it returns.
        SteamWorkshop sw = new GameObject("SteamWorkshop", typeof(SteamWorkshop), typeof(SteamWorkshopDownload)).GetComponent<SteamWorkshop>();
        MainMenu importante = new GameObject("MainMenu").AddComponent<MainMenu>();
        MainMenu cargo = new GameObject("MainMenuCarga").AddComponent<MainMenu>();
        importante.soyImportante = true;
        cargo.cargoAca = true;
        // The two menus point at each other through mainMenuScImportante; only importante has
        // soyImportante set, and only cargo has cargoAca.
        importante.mainMenuScImportante = cargo;
        cargo.mainMenuScImportante = importante;
        var togleMods = new GameObject("togleMods", typeof(RectTransform), typeof(Toggle)).GetComponent<Toggle>();
        // Set before any listener is added, so switching it on calls nothing.
        togleMods.isOn = true;
        foreach (MainMenu m in new[] { importante, cargo })
        {
            m.sw = sw;
            m.togleMods = togleMods;
            m.menuses = new GameObject[3];
            // Each menu builds its own row prefabs, while sw and the toggle are shared. This row
            // has texts at children 0 to 3 and an EventTrigger child at 4; the Button on child 4
            // is what Botones checks.
            m.cadaPartida = Fila("cadaPartida", "cadaJuego", typeof(cadaJuegoScripto), 4, typeof(EventTrigger));
            m.cadaPartida.transform.GetChild(4).gameObject.AddComponent<Button>();
            // One text at child 0, then children 1 to 6 holding a Toggle, an EventTrigger and four
            // Images, one component each.
            m.cadaMod = Fila("cadaMod", "Untagged", typeof(modScripto), 1, typeof(Toggle), typeof(EventTrigger), typeof(Image), typeof(Image), typeof(Image), typeof(Image));
            // No script on the root: nine texts at children 0 to 8, then the Image child at 9,
            // which also gets the EventTrigger.
            m.cadaCiudadR = Fila("cadaCiudadR", "Untagged", null, 9, typeof(Image));
            m.cadaCiudadR.transform.GetChild(9).gameObject.AddComponent<EventTrigger>();
        }
        // The first three handlers are bound to importante and the settings ones to cargo, but
        // each widget is stored on both menus.
        Widgets(importante, cargo, "nombreCiudad:CambiarNombreCiudad", "conTren:MudarTren", "conTutorialTren:MudarTutorialTren");
        Widgets(cargo, importante, "windowed:PlayWindowed", "cliped:Cliped", "colorFog:FogColor", "shadows:Calidad", "fog:Fog",
            "alertas:SetAlertas", "fov:Fov", "fogDensity:FogDensidad", "fovDistance:FovDistance", "fovApertura:FovApertura",
            "fovLenght:FovLenght", "autos:SetAutos", "peatones:SetPeatones", "fpslimiter:FPSLimiter", "sync:VSync",
            "fijarColor:FijarColor", "mueveBordes:MoverBordes", "mueveAlreves:MoverAlreves", "turk:MoverTurk", "turkCamino:MoverTurkCamino");
        cargo.turk.gameObject.AddComponent<EventTrigger>(); // MainMenu puts its tooltips on these two
        cargo.turkCamino.gameObject.AddComponent<EventTrigger>();
        sw.mensajeExito = new GameObject("mensajeExito", typeof(RectTransform));
        sw.mensajeError = new GameObject("mensajeError", typeof(RectTransform));
        new GameObject("textoError", typeof(RectTransform), typeof(TextMeshProUGUI)).transform.SetParent(sw.mensajeError.transform, false);
        // Both messages start hidden; textoError sits under mensajeError, so it only shows with
        // it.
        sw.mensajeExito.SetActive(false);
        sw.mensajeError.SetActive(false);
        new GameObject("textoLinksProto", typeof(RectTransform), typeof(TextMeshProUGUI), typeof(LinksProtoMenu))
            .GetComponent<TMP_Text>().text = "<link=\"1\">Discord</link> | <link=\"2\">Steam</link>";
        // The menu scene has no Control, so MenuScript's controlSc stays null there.
        Teclas(null);
    }

    /// <summary>The widgets the scene wires to a handler of this MainMenu ("field:Handler" each), called when their value
    /// changes; both MainMenus hold them.</summary>
    static void Widgets(MainMenu duenio, MainMenu otro, params string[] pares)
    {
        foreach (string par in pares)
        {
            string[] p = par.Split(':');
            FieldInfo campo = typeof(MainMenu).GetField(p[0]);
            MethodInfo manejador = typeof(MainMenu).GetMethod(p[1]);
            // A GameObject field gets a Toggle as its widget. Any other field gets a component of
            // the field's own type.
            Type tipo = campo.FieldType == typeof(GameObject) ? typeof(Toggle) : campo.FieldType;
            Component w = new GameObject(p[0], typeof(RectTransform), tipo).GetComponent(tipo);
            // onValueChanged is read as a field through reflection, so each widget type used must
            // expose it that way.
            object evento = tipo.GetField("onValueChanged").GetValue(w);
            // The listener's type follows the handler's first parameter. For a Toggle that must be
            // bool, or CreateDelegate throws.
            Type accion = typeof(UnityEngine.Events.UnityAction<>).MakeGenericType(manejador.GetParameters()[0].ParameterType);
            evento.GetType().GetMethod("AddListener").Invoke(evento, new object[] { Delegate.CreateDelegate(accion, duenio, manejador) });
            // A GameObject field stores the widget's object, any other the component. Each pair
            // must name a public field and public method of MainMenu, or reflection returns null
            // and the loop fails.
            object valor = campo.FieldType == typeof(GameObject) ? w.gameObject : w;
            campo.SetValue(duenio, valor);
            campo.SetValue(otro, valor);
        }
    }

    /// <summary>Scene 1, the game.</summary>
    static void Juego()
    {
        // Camera, sound, Inicializar, Motor and Control share one object. The MainCamera tag lets
        // Camera.main find it.
        var camara = new GameObject("Main Camera", typeof(Camera), typeof(AudioSource), typeof(Inicializar), typeof(Motor), typeof(Control)) { tag = "MainCamera" };
        camara.transform.position = new Vector3(100, 80, 60);
        // Starts at (100, 80, 60), pitched 50 degrees down.
        camara.transform.rotation = Quaternion.Euler(50, 0, 0);
        Motor motor = camara.GetComponent<Motor>();
        Control control = camara.GetComponent<Control>();
        motor.MenuPausa = new GameObject("MenuPausa", typeof(PauseMenu));
        motor.streamTest = new GameObject("SteamTest", typeof(SteamTest)).GetComponent<SteamTest>();
        motor.VehiculoObj = Bucle.Prefab("VehiculoObj", typeof(Vehiculo));
        // Tags are set on the prefab objects themselves.
        motor.VehiculoObj.tag = "auto";
        motor.TrenObj = Bucle.Prefab("TrenObj", typeof(Tren));
        motor.alerta = Bucle.Prefab("alerta", typeof(MiraDeFrente));
        motor.alerta.tag = "alerta";
        motor.Chincol = Bucle.Prefab("Chincol", typeof(efectosSonido), typeof(AudioSource));
        motor.cuadroMiniMapa = Bucle.Prefab("cuadroMiniMapa", typeof(SpriteRenderer));
        motor.cuadroMiniMapa.tag = "minimapa";
        motor.Rotadores = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            motor.Rotadores[i] = Bucle.Prefab("Rotador" + i, typeof(rotaObjeto));
            // Each rotator gets its own loRoto child. SetParent with false keeps the child's local
            // placement, and rotaObjeto.loRoto points at that child.
            GameObject aspa = Bucle.Prefab("loRoto");
            aspa.transform.SetParent(motor.Rotadores[i].transform, false);
            motor.Rotadores[i].GetComponent<rotaObjeto>().loRoto = aspa;
        }
        motor.bombs = new[] { Bucle.Prefab("bomba") };
        // Seven pedestrian prefabs, peaton0 to peaton6, all tagged "peaton".
        control.pedestrians = new GameObject[7];
        for (int i = 0; i < 7; i++)
        {
            control.pedestrians[i] = Bucle.Prefab("peaton" + i, typeof(peaton), typeof(Animator));
            control.pedestrians[i].tag = "peaton";
        }
        Cielo(motor);
        // letrero is a non-public field of Control, so it is set through reflection.
        typeof(Control).GetField("letrero", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(control, Bucle.Prefab("letrero", typeof(RectTransform), typeof(TextMeshProUGUI), typeof(MiraDeFrente)));
        Texto(control, "textoArriba", typeof(LinksGOTO));
        control.fondoTutorial = new GameObject("fondoTutorial", typeof(RectTransform));
        // textoTutorial is parented under fondoTutorial, so hiding the background hides the text
        // too.
        Texto(control, "textoTutorial", typeof(LinksTutorial)).transform.SetParent(control.fondoTutorial.transform, false);
        Texto(control, "textoInfo", typeof(LinksInfoPost));
        Texto(control, "textoUrbepedia", typeof(LinksInfoPost));
        // Unlike the fields Texto sets, this one takes the GameObject directly, so its link text
        // and ControlSc are set by hand.
        control.textoHistoricoAtras = new GameObject("textoHistoricoAtras", typeof(RectTransform), typeof(TextMeshProUGUI), typeof(LinksInfoPost));
        control.textoHistoricoAtras.GetComponent<TMP_Text>().text = "<link=atras><u>«</u></link>";
        control.textoHistoricoAtras.GetComponent<LinksInfoPost>().ControlSc = control;
        Teclas(control);
    }

    /// <summary>The sky: the ecliptic turns the sun and the moon (the sun's forward is the light's direction, 45 degrees up at 9 h),
    /// and the colours of the day: sunlight, ambient, night filter and fog.</summary>
    static void Cielo(Motor motor)
    {
        motor.Ecliptica = new GameObject("Ecliptica");
        // The lights are children of the ecliptic, so turning it turns both together.
        motor.Ecliptica.transform.rotation = Quaternion.Euler(0, 0, -90);
        motor.luzSolar = Luz("luzSolar", motor.Ecliptica, new Vector3(0, -1, 1));
        // The moon faces the opposite way to the sun.
        motor.luzLunar = Luz("luzLunar", motor.Ecliptica, new Vector3(0, 1, -1));
        motor.DirectionalLight = motor.luzSolar.GetComponent<Light>();
        Color noche = new Color(0.1f, 0.12f, 0.25f), alba = new Color(1f, 0.6f, 0.35f);
        // Five colours get keys at 0, 0.25, 0.5, 0.75 and 1: night, dawn, white at midday, dawn,
        // night.
        motor.AmbientColor = Degradado(noche, alba, Color.white, alba, noche);
        motor.ColorFondo = Degradado(noche, alba, new Color(0.75f, 0.8f, 0.85f), alba, noche);
        motor.ColorFog = Degradado(new Color(0.08f, 0.1f, 0.18f), alba, new Color(0.75f, 0.85f, 0.83f), alba, new Color(0.08f, 0.1f, 0.18f));
        // Two keys, at 0 and at 1.
        motor.transicionNoche = Degradado(Color.white, new Color(0.09f, 0.11f, 0.14f));
    }

    static GameObject Luz(string nombre, GameObject ecliptica, Vector3 direccion)
    {
        var g = new GameObject(nombre, typeof(Light));
        g.transform.SetParent(ecliptica.transform, false);
        // The world rotation is set after parenting, so the light's world forward is the given
        // direction whatever the ecliptic's rotation.
        g.transform.rotation = Quaternion.LookRotation(direccion);
        return g;
    }

    /// <summary>A gradient of colours spread evenly from 0 to 1.</summary>
    static Gradient Degradado(params Color[] c)
    {
        var k = new GradientColorKey[c.Length];
        // Key i sits at i / (n − 1); with three colours that gives 0, 0.5 and 1.
        for (int i = 0; i < c.Length; i++) k[i] = new GradientColorKey(c[i], i / (c.Length - 1f));
        return new Gradient { colorKeys = k };
    }

    /// <summary>A row prefab of a list: its script on the root, a text in each child up to textos, then children with the given components.</summary>
    static GameObject Fila(string nombre, string tag, Type script, int textos, params Type[] hijos)
    {
        GameObject fila = script == null ? Bucle.Prefab(nombre, typeof(RectTransform)) : Bucle.Prefab(nombre, typeof(RectTransform), script);
        fila.tag = tag;
        // Names keep counting past the texts. With four texts, the children are texto0 to texto3,
        // then hijo4. Each type in hijos makes its own child, so a repeated type gives several
        // children.
        for (int i = 0; i < textos + hijos.Length; i++)
        {
            GameObject h = i < textos ? Bucle.Prefab("texto" + i, typeof(RectTransform), typeof(TextMeshProUGUI)) : Bucle.Prefab("hijo" + i, typeof(RectTransform), hijos[i - textos]);
            h.transform.SetParent(fila.transform, false);
        }
        return fila;
    }

    /// <summary>A HUD text of Control's that carries a link handler.</summary>
    static GameObject Texto(Control control, string campo, Type links)
    {
        var g = new GameObject(campo, typeof(RectTransform), typeof(TextMeshProUGUI), links);
        // links must have a public ControlSc field, and Control a non-public field named like the
        // object that can hold a TMP_Text.
        links.GetField("ControlSc").SetValue(g.GetComponent(links), control);
        typeof(Control).GetField(campo, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(control, g.GetComponent<TMP_Text>());
        return g;
    }

    /// <summary>The key bindings panel, one button a key with its label.</summary>
    static void Teclas(Control control)
    {
        var panel = new GameObject("menuTeclas", typeof(RectTransform));
        foreach (string t in teclas)
        {
            var boton = new GameObject(t, typeof(RectTransform), typeof(Button));
            boton.transform.SetParent(panel.transform, false);
            new GameObject(t + "Texto", typeof(RectTransform), typeof(TextMeshProUGUI)).transform.SetParent(boton.transform, false);
        }
        // Each scene that calls this gets its own MenuScript, driving its own panel.
        MenuScript menu = new GameObject("MenuScript").AddComponent<MenuScript>();
        menu.menuPanel = panel.transform;
        menu.controlSc = control;
    }
}
