// The program's start: does Unity's part. It loads the main menu scene, runs frames, and reads commands
// from standard input, one a line (see README.md). End of input quits.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Programa
{
    public static void Main()
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        Escenas.Registrar();
        Bucle.CargarEscena(0);
        Bucle.Cuadro();
        string linea;
        while (!Bucle.salir && (linea = Console.ReadLine()) != null)
            Console.Write(Orden(linea));
    }

    /// <summary>Runs one command line and answers what it prints.</summary>
    public static string Orden(string linea)
    {
        string[] p = linea.Trim().Split(' ', 4, StringSplitOptions.RemoveEmptyEntries);
        if (p.Length == 0 || p[0].StartsWith("#")) return "";
        try
        {
            switch (p[0])
            {
                case "call":
                    Llamar(p[1], p[2], p.Length > 3 ? p[3] : null);
                    return "";
                case "frames":
                    Bucle.Cuadros(int.Parse(p[1]));
                    return "";
                case "key":
                    var k = Enum.Parse<KeyCode>(p[2], true);
                    if (p[1] == "down") Bucle.Presionar(k); else Bucle.Soltar(k);
                    return "";
                case "folder":
                    SFB.StandaloneFileBrowser.Respuestas.Enqueue(linea.Trim().Substring(7));
                    return "";
                case "build":
                    return Construir(p[1], int.Parse(p[2]), int.Parse(p[3]));
                case "bulldoze":
                    Apuntar(int.Parse(p[1]), int.Parse(p[2])).Destruir(int.Parse(p[1]), int.Parse(p[2]), true, conBoton: true);
                    return "";
                case "objects":
                    return Objetos(p[1]);
                case "hover":
                    return Encima(p[1]);
                case "screen":
                    return Pantalla();
                case "quit":
                    Bucle.salir = true;
                    return "";
            }
            return "unknown command: " + p[0] + "\n";
        }
        catch (Exception ex) when (!(ex is TargetInvocationException))
        {
            return "error: " + ex.Message + "\n";
        }
    }

    /// <summary>Calls a public method of a scene component, as a button, toggle, slider, dropdown or input field does.
    /// The component is named by its type, Type@object for one object's, and #n for the n-th of them.</summary>
    public static void Llamar(string componente, string metodo, string argumento)
    {
        string[] n = componente.Split('#'), c = n[0].Split('@');
        MonoBehaviour mb = Bucle.Vivos()
            .Where(g => c.Length == 1 || g.name == c[1])
            .SelectMany(g => g.GetComponents<MonoBehaviour>())
            .Where(m => m.GetType().Name == c[0])
            .ElementAtOrDefault(n.Length > 1 ? int.Parse(n[1]) : 0);
        if (mb == null) throw new ArgumentException("no " + componente + " in the scene");
        if (Escenas.Botones.TryGetValue(c[0] + "." + metodo, out var boton) && !(boton(mb).activeInHierarchy && boton(mb).GetComponent<Selectable>().interactable))
            throw new InvalidOperationException("the button for " + metodo + " is not available");
        Action cambio = Widget(mb.GetType(), metodo, argumento);
        if (cambio != null)
        {
            try { cambio(); } catch (Exception ex) { Debug.LogException(ex); }
            return;
        }
        string[] a = argumento == null ? new string[0] : argumento.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        MethodInfo[] ms = mb.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).Where(x => x.Name == metodo).ToArray();
        MethodInfo m = ms.FirstOrDefault(x => x.GetParameters().Length == a.Length && a.Length != 1)
            ?? ms.First(x => x.GetParameters().Length == 1 && (a.Length > 0 || x.GetParameters()[0].ParameterType == typeof(string)));
        if (m.GetParameters().Length == 1) a = new[] { argumento ?? "" };
        object[] args = m.GetParameters().Select((x, i) => Valor(a[i], x.ParameterType)).ToArray();
        try
        {
            object r = m.Invoke(mb, args);
            if (r is System.Collections.IEnumerator e) mb.StartCoroutine(e);
        }
        catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
    }

    /// <summary>A handler that the scene wires to a widget is called as the player's change of that widget calls it:
    /// the change that gives the widget the value, or null where no widget calls it.</summary>
    static Action Widget(Type tipo, string metodo, string argumento)
    {
        foreach (Selectable w in Bucle.Vivos().SelectMany(g => g.GetComponents<Selectable>()))
            switch (w)
            {
                case Toggle t when t.onValueChanged.Llama(tipo, metodo):
                    bool b = bool.Parse(argumento);
                    return () => t.isOn = b;
                case Slider s when s.onValueChanged.Llama(tipo, metodo):
                    float f = (float)Valor(argumento, typeof(float));
                    return () => s.value = f;
                case Desplegable d when d.onValueChanged.Llama(tipo, metodo):
                    int n = int.Parse(argumento);
                    return () => d.value = n;
                case InputField i when i.onValueChanged.Llama(tipo, metodo):
                    return () => i.text = argumento ?? "";
                case TMP_InputField i when i.onValueChanged.Llama(tipo, metodo):
                    return () => i.text = argumento ?? "";
            }
        return null;
    }

    /// <summary>The player's pointer on tile (i, j): Control's pointed tile.</summary>
    static Motor Apuntar(int i, int j)
    {
        Motor m = UnityEngine.Object.FindObjectOfType<Motor>();
        m.ControlSc.xInforma = i;
        m.ControlSc.yInforma = j;
        return m;
    }

    /// <summary>The player's click on tile (i, j) with this building chosen: its figure there, Motor's checks in their order, then Construir.</summary>
    static string Construir(string codigo, int i, int j)
    {
        Motor m = Apuntar(i, j);
        int cid = m.cidString2int(codigo);
        Motor.EmplazamientoClass figura;
        if (m.caminos2figura.ContainsKey(codigo))
        {
            int[] c = m.CualCamino(i, j, m.ConstruccionesTodas[m.biomizarConstrus(codigo, i, j)].noCod, true);
            figura = new Motor.EmplazamientoClass(c[0], c[1], 1, 1, 0, 0, 1, 1);
        }
        else figura = m.cid2figuraX(codigo, i, j, false, true);
        m.ControlSc.ayuya = "";
        string falta = m.Bloqueado(m.ConstruccionesTodas[cid].desbloquea, cid) ? "locked"
            : !m.TieneEspacio(cid, i, j, figura, false) ? "no room"
            : !m.BiomaPermite(cid, i, j) ? "not on this biome"
            : !m.TieneRecursosAcumulables(cid, 1, true) ? "resources"
            : !m.SatisfaceRestricciones(cid, i, j, figura, false, true, paraConstruir: true) ? "restrictions" : null;
        if (falta != null) return "cannot build " + codigo + ": " + falta + m.ControlSc.ayuya.Replace("\n", ". ") + "\n";
        m.Construir(cid, i, j, figura, conBoton: true);
        return "";
    }

    static object Valor(string s, Type t)
    {
        if (t == typeof(string)) return s;
        if (t == typeof(bool)) return bool.Parse(s);
        if (t.IsEnum) return Enum.Parse(t, s, true);
        if (t.IsPrimitive) return Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
        if (t == typeof(GameObject)) return Objeto(s);
        if (typeof(Component).IsAssignableFrom(t)) return Objeto(s).GetComponent(t);
        if (t == typeof(PointerEventData)) return Clic(s);
        throw new ArgumentException("cannot pass " + t.Name);
    }

    /// <summary>The live object of this name, name#n for the n-th of them.</summary>
    static GameObject Objeto(string nombre)
    {
        string[] n = nombre.Split('#');
        return Bucle.Vivos().Where(g => g.name == n[0]).ElementAtOrDefault(n.Length > 1 ? int.Parse(n[1]) : 0) ?? throw new ArgumentException("no object " + nombre);
    }

    /// <summary>Each live object carrying a component of this type (or of a type derived from it): name, position, shown or not.</summary>
    static string Objetos(string tipo)
    {
        var s = new System.Text.StringBuilder();
        foreach (GameObject g in Bucle.Vivos())
            if (g.GetComponents<Component>().Any(c => Es(c.GetType(), tipo)))
                s.Append(g.name).Append(' ').Append(g.transform.position).Append(g.activeInHierarchy ? " shown\n" : " hidden\n");
        return s.ToString();
    }

    static bool Es(Type t, string nombre) => t != null && (t.Name == nombre || Es(t.BaseType, nombre));

    /// <summary>What pointing at an object shows: its tooltip's header and content, and what its pointer-enter entries do.</summary>
    static string Encima(string nombre)
    {
        GameObject g = Objeto(nombre);
        foreach (EventTrigger.Entry e in g.GetComponent<EventTrigger>()?.triggers ?? new List<EventTrigger.Entry>())
            if (e.eventID == EventTriggerType.PointerEnter) e.callback.Invoke(new PointerEventData());
        TooltipTrigger t = g.GetComponent<TooltipTrigger>();
        return t == null ? "" : "header: " + t.header + "\ncontent: " + (t.content ?? "").Replace("\n", " | ") + "\n";
    }

    /// <summary>A click on the link with this ID, in a text of the object named "object:linkID".</summary>
    static PointerEventData Clic(string s)
    {
        string[] p = s.Split(':', 2);
        TMP_Text texto = Objeto(p[0]).GetComponent<TMP_Text>();
        TMP_LinkInfo l = texto.textInfo.linkInfo.First(x => x.GetLinkID() == p[1]);
        return new PointerEventData { position = new Vector2(texto.transform.position.x + l.linkTextfirstCharacterIndex, 0) };
    }

    /// <summary>The texts of the active UI: each text, input field and dropdown choice, one a line.</summary>
    public static string Pantalla()
    {
        var s = new System.Text.StringBuilder();
        foreach (GameObject g in Bucle.Vivos().Where(g => g.activeInHierarchy))
        {
            string t = g.GetComponents<Component>().Select(Texto).FirstOrDefault(x => !string.IsNullOrWhiteSpace(x));
            if (t != null) s.Append(g.name).Append(": ").Append(t.Replace("\n", " | ")).Append('\n');
        }
        return s.ToString();
    }

    static string Texto(Component c) => c switch
    {
        TMP_Text t => t.text,
        InputField i => i.text,
        TMP_InputField i => i.text,
        Desplegable d => d.options.Count > d.value && d.value >= 0 ? d.options[d.value].text : null,
        _ => null
    };
}
