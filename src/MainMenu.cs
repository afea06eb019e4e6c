/*
 * Runs the game's main menu. It saves graphics, sound, autosave and language choices to
 * PlayerPrefs and loads them back into the UI widgets. New-game choices (biome, region, map size,
 * sea, river, starting resources and biome options) go into the shared DatosEternos.Instance
 * object, and every change refreshes a difficulty percentage computed from those fields. Start
 * wires everything, branching on two inspector flags: soyImportante sets up the new-game panel,
 * and cargoAca sets up settings, languages, saves, the finished-city ranking and the mod list, so
 * one scene can hold several MainMenu instances, with mainMenuScImportante pointing at the one
 * that owns the biome and region dropdowns. Starting or continuing a game sets flags on
 * DatosEternos.Instance and loads the next scene by build index. Tooltips come from PointerEnter
 * and PointerExit entries added to EventTrigger components, which show or hide the single
 * estrellaTooltip object.
 */
using System;
using System.Linq;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;
using Steamworks;
using SpiffyBit.Localization;

public class MainMenu : MonoBehaviour
{
    public GameObject letritas, cargando;
    public GameObject Motor1, Motor2, MusicaObj, fondoBiomas, mensajeTemplado, mensajeRegion, mensajeDesierto, mensajeArchipielago, mensajeNoDesierto, mensajeSiDesierto;
    public GameObject estrella1, estrella2, estrella3;
    public Sprite estrellaBlanca, estrellaNegra;
    public GameObject puntajeObj, dificultadObj, tiempoObj;
    /// <summary>
    /// MostrarNotAvailable gives a tooltip to each toggle in NotAvailablesIfInactive that is
    /// non-interactable when it runs. MudarBioma switches the four muestra lists on or off by biome
    /// index: desert for 1, temperate for 0 and 2, ruins for 4, war for 6.
    /// </summary>
    public List<GameObject> NotAvailablesIfInactive, muestraTemplado, muestraDesierto, muestraRuinas, muestraGuerra;

    /// <summary>
    /// One goal entry built by PathsBioma from a line "code,name,hexcolour" in a biome rules file.
    /// nombreCodigo keys both the PlayerPrefs victory flag and the "path_name_" localisation id.
    /// logrado is true when "Victoria_&lt;bioma&gt;_&lt;code&gt;" is stored as 1.
    /// </summary>
    [System.Serializable]
    public class PathClass
    {
        public string nombre;
        public string nombreCodigo;
        public bool logrado;
        public Color color;
    }

    public GameObject islasNoArchipielago, islasArchipielago;
    public Button pley;
    /// <summary>
    /// The first ValidarBiomas call sets yaClico after checking it, so fondoBiomas is revealed only
    /// from the second call on. soyImportante makes Start build the new-game panel on this
    /// instance.
    /// </summary>
    public bool yaClico, soyImportante;

    public InputField nombreCiudad;
    public GameObject cadaPartida;
    /// <summary>
    /// When true, Start sets up settings, language, saves, ranking and mods on this instance.
    /// </summary>
    public bool cargoAca;
    public GameObject dondeAparecenLasPartidas, dondeAparecenLosMapas;
    public GameObject botonCargaAntiguo;

    public GameObject marInland, marCoastal, marIsland, marArchipielago, rivNo, rivSmall, rivRiver, rivMighty, rivLaguna;

    /// <summary>
    /// Panels switched by MinimizaTodoExcepto, which matches them by name. Start reads index 2 to
    /// keep that panel on screen, so the array needs at least three entries.
    /// </summary>
    public GameObject[] menuses;
    public Canvas canvas;
    /// <summary>
    /// Row count of the last list built by MostrarMods, CargarCiudadesRanking or CargarJuegos; each
    /// of them overwrites it.
    /// </summary>
    public int dondeIba;

    public GameObject cadaCiudadR;
    public GameObject dondeAparecenLasCiudades, mensajeCiudadesSi0;
    public GameObject estrellaPrefab, estrellaRepere, estrellaTooltip;
    public GameObject tailleTiny, tailleMedium, tailleLarge, tailleGigant;

    public GameObject logoPrologue, logoAntiguo, versiones, survey;

    public List<string> todosLosBiomas;
    public TMP_Dropdown acaChantoLosBiomas, acaChantoLasRegiones;
    public TMP_Dropdown acaChantoLosIdiomas;
    public List<string> nombresIdiomas;
    public List<SystemLanguage> nombresIdiomasLista;
    /// <summary>
    /// CambiarIdioma refreshes the biome and region dropdowns on this instance, which may be this
    /// object or another MainMenu.
    /// </summary>
    public MainMenu mainMenuScImportante;

    public GameObject alfaOnlyInglis;

    //Nombres aleatorios-----------------------------
    public List<string> nombresCiudades;
    /// <summary>
    /// Current position in the shuffled nombresCiudades; NuevoNombre advances it and wraps to 0
    /// after the last name.
    /// </summary>
    public int ncid;

    public GameObject dondeChantoPrevi;

    public TMP_Dropdown acaChantoLosAutoSaves, acaChantoLosAutoSavesDel;
    //-----------------------------
    //Mods--
    public GameObject cadaMod;
    public GameObject dondeAparecenLosMods;
    public Sprite modSi, modNo;

    public Toggle togleMods;
    public GameObject modOblig, reperitos;

    //---
    public Toggle windowed;
    public Toggle shadows, fog, fov, autos, peatones, sync, alertas, fijarColor, strimer;
    public Slider cliped, fogDensity, fovDistance, fovApertura, fovLenght;
    public Dropdown fpslimiter, resolucion;
    public TMPro.TMP_InputField colorFog;
    public Dropdown calidadPreset;
    public Toggle mueveBordes, mueveAlreves, turk, turkCamino;

    public GameObject sandbox;
    public GameObject menuSteam, menuNoSteam, subeModMenu;
    public GameObject botonActualizaMod, botonMoreMods, botonHowToMod, botonHowToModWeb, botonDLC, botonDLC2;
    public GameObject botonEditarMapa;
    public GameObject valorBombaFreq, valorBombaFuerza;

    public SteamWorkshop sw;
    public GameObject conTren;
    public GameObject conTutorialTren;
    public bool tengoDLCTrenes;

    /// <summary>
    /// Both entry points set the editing flag first, because PlayGame leaves it as it is and the
    /// next scene reads it.
    /// </summary>
    public void EditPlayGame()
    {
        DatosEternos.Instance.editando = true;
        PlayGame();
    }

    public void NoEditPlayGame()
    {
        DatosEternos.Instance.editando = false;
        PlayGame();
    }

    /// <summary>
    /// Starts a new game. estoyCargando is set to false so the next scene generates a map instead
    /// of reading a save file.
    /// </summary>
    public void PlayGame()
    {
        cargando.SetActive(true);
        letritas.SetActive(false);
        DatosEternos.Instance.estoyCargando = false;

        // Asks Steam again whether this DLC id is installed right before the scene change, so the
        // next scene sees the current state.
        AppId_t DLC_2_id = new AppId_t(2696580U);
        DatosEternos.Instance.DLC_2 = SteamApps.BIsDlcInstalled(DLC_2_id);

        // With the mods toggle off, the active list is replaced by an empty one, so the next scene
        // gets no mods even if some are enabled in PlayerPrefs.
        if (!togleMods.isOn)
        {
            DatosEternos.Instance.modsActivados = new List<string>();
        }

        // Distinct drops repeated names, which can appear because MostrarMods adds every enabled
        // folder each time it runs. For example, ["A","B","A"] becomes ["A","B"].
        DatosEternos.Instance.modsActivados = DatosEternos.Instance.modsActivados.Distinct().ToList();

        // The game scene must sit right after this menu in the build order.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
    }

    /// <summary>
    /// A true toggle means windowed. The stored 1 or 0 is read back by CambiarResolucion to choose
    /// the fullscreen argument of Screen.SetResolution.
    /// </summary>
    public void PlayWindowed(bool tog)
    {
        if (!tog)
        {
            Screen.fullScreenMode = FullScreenMode.FullScreenWindow;
            PlayerPrefs.SetInt("configuracion_windowed", 0);
        }
        else
        {
            Screen.fullScreenMode = FullScreenMode.Windowed;
            PlayerPrefs.SetInt("configuracion_windowed", 1);
        }
    }

    /// <summary>
    /// DejaSegunConfiguracion loads the shadows toggle from this same key.
    /// </summary>
    public void Calidad(bool tog)
    {
        PlayerPrefs.SetInt("configuracion_calidad", tog ? 1 : 0);
    }

    /// <summary>
    /// The slider value is truncated, not rounded, so 999.7 is stored as 999.
    /// </summary>
    public void Cliped(float tog)
    {
        PlayerPrefs.SetInt("configuracion_clip", (int)tog);
    }

    public void Fog(bool tog)
    {
        PlayerPrefs.SetInt("configuracion_fog", tog ? 1 : 0);
    }

    public void FogDensidad(float tog)
    {
        PlayerPrefs.SetFloat("configuracion_density", tog);
    }

    /// <summary>
    /// Only the length is checked, so text typed part-way (for example "C0D") is not stored and the
    /// last six-character value stays.
    /// </summary>
    public void FogColor(string tog)
    {
        if (tog.Length == 6)
        {
            PlayerPrefs.SetString("configuracion_fog_color", tog);
        }
    }

    public void Fov(bool tog)
    {
        PlayerPrefs.SetInt("configuracion_fov", tog ? 1 : 0);
    }

    public void FovDistance(float tog)
    {
        PlayerPrefs.SetFloat("configuracion_fov_distance", tog);
    }

    public void FovApertura(float tog)
    {
        PlayerPrefs.SetFloat("configuracion_fov_apertura", tog);
    }

    public void FovLenght(float tog)
    {
        PlayerPrefs.SetFloat("configuracion_fov_lenght", tog);
    }

    public void SetPeatones(bool tog)
    {
        PlayerPrefs.SetInt("configuracion_peatones", tog ? 1 : 0);
    }

    public void SetAutos(bool tog)
    {
        PlayerPrefs.SetInt("configuracion_autos", tog ? 1 : 0);
    }

    public void SetAlertas(bool tog)
    {
        PlayerPrefs.SetInt("configuracion_alertas", tog ? 1 : 0);
    }

    /// <summary>
    /// When the colour is not fixed, the field is reset to the default colour text and locked.
    /// DejaSegunConfiguracion applies the same rule after loading.
    /// </summary>
    public void FijarColor(bool tog)
    {
        PlayerPrefs.SetInt("configuracion_fog_fijar_color", tog ? 1 : 0);
        
        if (!tog)
        {
            colorFog.text = "C0D9D5";
            colorFog.interactable = false;
        }
        else
        {
            colorFog.interactable = true;
        }
    }

    /// <summary>
    /// With vsync on, the limiter dropdown is forced to index 6 (the -1 entry of FPSLimiter's
    /// table) and disabled, because vSyncCount then sets the frame pacing.
    /// </summary>
    public void VSync(bool tog)
    {
        PlayerPrefs.SetInt("configuracion_vsync", tog ? 1 : 0);

        QualitySettings.vSyncCount = tog ? 1 : 0;

        if (tog)
        {
            fpslimiter.value = 6;
            fpslimiter.interactable = false;
        }
        else
        {
            fpslimiter.interactable = true;
        }

    }

    /// <summary>
    /// Maps a dropdown index to a frame rate; for example, index 3 gives 45 and index 6 gives -1.
    /// The rate is stored, not the index, so fps2i must convert it back. The table must stay the
    /// same as the one in fps2i, and an index outside 0–6 throws.
    /// </summary>
    public void FPSLimiter(int tog)
    {
        List<int> alFrecuenciasLista = new List<int>(new int[7] { 10, 20, 30, 45, 60, 80, -1 });
        Application.targetFrameRate = alFrecuenciasLista[tog];
        PlayerPrefs.SetInt("configuracion_fpslimiter", alFrecuenciasLista[tog]);
    }

    /// <summary>
    /// tog indexes lasResoluciones. Index 0 is the placeholder for the monitor's current
    /// resolution; for example, index 11 gives 1920 x 1080. Windowed mode comes from the stored
    /// flag, not from the live screen mode.
    /// </summary>
    public void CambiarResolucion(int tog)
    {
        List<Vector2> estasResoluciones = lasResoluciones();

        if (tog > 0)
        {
            int x1 = (int)estasResoluciones[tog].x;
            int y1 = (int)estasResoluciones[tog].y;

            // windy is the inverse of the stored windowed flag, because SetResolution takes a
            // fullscreen bool: stored 1 gives windy 0, which means not fullscreen.
            int windy;
            if (PlayerPrefs.GetInt("configuracion_windowed", 0) != 0) windy = 0;
            else windy = 1;

            Screen.SetResolution(x1, y1, windy != 0);
        }
        else
        {
            Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, PlayerPrefs.GetInt("configuracion_windowed", 0) == 0);
        }
        
        PlayerPrefs.SetInt("configuracion_resolucion", tog);
    }

    /// <summary>
    /// Inverse of FPSLimiter: 60 gives index 4. A stored rate that is not in the table gives -1
    /// from IndexOf.
    /// </summary>
    public int fps2i(int x)
    {
        List<int> alFrecuenciasListaI = new List<int>(new int[7] { 10, 20, 30, 45, 60, 80, -1 });
        return alFrecuenciasListaI.IndexOf(x);
    }

    /// <summary>
    /// Copies every stored setting into its widget, using the same defaults the game falls back to
    /// when a key is missing. Run it after CargoNivelesCalidad and PonerConfiguracion have filled
    /// the dropdowns.
    /// </summary>
    public void DejaSegunConfiguracion()
    {
        windowed.isOn = PlayerPrefs.GetInt("configuracion_windowed", 0) == 1;
        cliped.value = PlayerPrefs.GetInt("configuracion_clip", 1000);

        colorFog.text = PlayerPrefs.GetString("configuracion_fog_color", "C0D9D5");

        shadows.isOn = PlayerPrefs.GetInt("configuracion_calidad", 1) == 1;
        fog.isOn = PlayerPrefs.GetInt("configuracion_fog", 1) == 1;
        alertas.isOn = PlayerPrefs.GetInt("configuracion_alertas", 1) == 1;
        fov.isOn = PlayerPrefs.GetInt("configuracion_fov", 0) == 1;
        fogDensity.value = PlayerPrefs.GetFloat("configuracion_density", 0.005f);

        fovDistance.value = PlayerPrefs.GetFloat("configuracion_fov_distance", 10f);
        fovApertura.value = PlayerPrefs.GetFloat("configuracion_fov_apertura", 1.6f);
        fovLenght.value = PlayerPrefs.GetFloat("configuracion_fov_lenght", 65f);

        autos.isOn = PlayerPrefs.GetInt("configuracion_autos", 1) == 1;
        peatones.isOn = PlayerPrefs.GetInt("configuracion_peatones", 1) == 1;

        // A missing key gives -1, which maps to index 6 (unlimited).
        fpslimiter.value = fps2i(PlayerPrefs.GetInt("configuracion_fpslimiter", -1));
        sync.isOn = PlayerPrefs.GetInt("configuracion_vsync", 1) == 1;

        fijarColor.isOn = PlayerPrefs.GetInt("configuracion_fog_fijar_color", 0) == 1;

        mueveBordes.isOn = PlayerPrefs.GetInt("configuracion_moverBordes", 0) == 1;
        mueveAlreves.isOn = PlayerPrefs.GetInt("configuracion_moverAlreves", 0) == 1;
        turk.isOn = PlayerPrefs.GetInt("configuracion_turk", 0) == 1;
        turkCamino.isOn = PlayerPrefs.GetInt("configuracion_turkCamino", 0) == 1;

        // The two checks below repeat the locking done by FijarColor and VSync, so the widgets
        // match the loaded state.
        if (!fijarColor.isOn)
        {
            colorFog.text = "C0D9D5";
            colorFog.interactable = false;
        }

        if (sync.isOn)
        {
            fpslimiter.value = 6;
            fpslimiter.interactable = false;
        }
    }

    /// <summary>
    /// Builds the resolution labels from lasResoluciones in the same order, so dropdown index N
    /// matches CambiarResolucion(N). Entry 0 shows the live monitor resolution, marked with an
    /// asterisk and a localised suffix.
    /// </summary>
    public void PonerConfiguracion()
    {
        List<Vector2> estasResoluciones = lasResoluciones();

        List<string> lasResos = new List<string>();

        foreach (Vector2 laresox in estasResoluciones)
        {
            if(laresox.x == 0)
            {
                lasResos.Add(Screen.currentResolution.width.ToString() + " x " + Screen.currentResolution.height.ToString()+"* ("+Localization.Get("628")+")");
            }
            else {
                lasResos.Add(laresox.x.ToString() + " x " + laresox.y.ToString());
            }
        }

        resolucion.AddOptions(lasResos);
        resolucion.value = PlayerPrefs.GetInt("configuracion_resolucion", 0);

        // The streamer toggle is restored here, not in DejaSegunConfiguracion, so a settings reset
        // leaves it unchanged.
        if (PlayerPrefs.GetInt("configuracion_friendlyStrimer", 0) == 1)
        {
            strimer.GetComponent<Toggle>().isOn = true;
        }
        else
        {
            strimer.GetComponent<Toggle>().isOn = false;
        }
    }

    /// <summary>
    /// Saved choices are indexes into this list, so inserting or reordering entries would change
    /// the resolution a player gets after an update.
    /// </summary>
    public List<Vector2> lasResoluciones()
    {
        List<Vector2> estasResoluciones = new List<Vector2>();

        estasResoluciones.Add(new Vector2(0, 0));//Best resolution

        estasResoluciones.Add(new Vector2(800, 600));
        estasResoluciones.Add(new Vector2(1024, 768));
        estasResoluciones.Add(new Vector2(1280, 800));
        estasResoluciones.Add(new Vector2(1280, 1024));
        estasResoluciones.Add(new Vector2(1280, 720));
        estasResoluciones.Add(new Vector2(1360, 768));
        estasResoluciones.Add(new Vector2(1366, 768));
        estasResoluciones.Add(new Vector2(1440, 900));
        estasResoluciones.Add(new Vector2(1600, 900));
        estasResoluciones.Add(new Vector2(1680, 1050));
        estasResoluciones.Add(new Vector2(1920, 1080));
        estasResoluciones.Add(new Vector2(1920, 1200));
        estasResoluciones.Add(new Vector2(2560, 1080));
        estasResoluciones.Add(new Vector2(2560, 1600));
        estasResoluciones.Add(new Vector2(2560, 1440));
        estasResoluciones.Add(new Vector2(3440, 1440));
        estasResoluciones.Add(new Vector2(3840, 2160));

        return estasResoluciones;
    }

    /// <summary>
    /// Deleting the keys makes every getter fall back to its default. DejaSegunConfiguracion then
    /// reloads the widgets, and preset 2 writes its own values for quality, traffic, clipping,
    /// vsync and resolution.
    /// </summary>
    public void RestablecerConfiguracion()
    {
        PlayerPrefs.DeleteKey("configuracion_windowed");
        PlayerPrefs.DeleteKey("configuracion_clip");
        PlayerPrefs.DeleteKey("configuracion_fog_color");
        PlayerPrefs.DeleteKey("configuracion_calidad");
        PlayerPrefs.DeleteKey("configuracion_fog");
        PlayerPrefs.DeleteKey("configuracion_alertas");
        PlayerPrefs.DeleteKey("configuracion_fov");
        PlayerPrefs.DeleteKey("configuracion_density");
        PlayerPrefs.DeleteKey("configuracion_fov_distance");
        PlayerPrefs.DeleteKey("configuracion_fov_apertura");
        PlayerPrefs.DeleteKey("configuracion_fov_lenght");
        PlayerPrefs.DeleteKey("configuracion_autos");
        PlayerPrefs.DeleteKey("configuracion_fov_lenght");
        PlayerPrefs.DeleteKey("configuracion_autos");
        PlayerPrefs.DeleteKey("configuracion_fpslimiter");
        PlayerPrefs.DeleteKey("configuracion_vsync");
        PlayerPrefs.DeleteKey("configuracion_peatones");
        PlayerPrefs.DeleteKey("configuracion_fog_fijar_color");
        PlayerPrefs.DeleteKey("configuracion_resolucion");
        PlayerPrefs.DeleteKey("configuracion_preset");

        DejaSegunConfiguracion();
        CambiarCalidadPreset(2);//medio
    }

    /// <summary>
    /// Continues from the save named player.urk in the save folder under persistentDataPath. The
    /// map index is read from that file before the scene change so the next scene knows the biome.
    /// Editing is switched off.
    /// </summary>
    public void ContinueGame()
    {
        DatosEternos.Instance.pathJuegoCargado = Application.persistentDataPath + DatosEternos.Instance.caminho + "/player.urk";
        cargando.SetActive(true);
        letritas.SetActive(false);
        DatosEternos.Instance.biomaElecto = BiomaElectoGuardado();
        DatosEternos.Instance.estoyCargando = true;
        DatosEternos.Instance.editando = false;

        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
    }

    /// <summary>
    /// Uses whatever pathJuegoCargado already holds, so the caller must set it first. Unlike
    /// ContinueGame, this leaves the editing flag unchanged.
    /// </summary>
    public void CargarElJuego()
    {
        cargando.SetActive(true);
        letritas.SetActive(false);

        DatosEternos.Instance.biomaElecto = BiomaElectoGuardado();
        DatosEternos.Instance.estoyCargando = true;
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
    }

    /// <summary>
    /// Loops over a copy made by ToList, because entries are removed from the live list inside the
    /// loop. A mod whose folder no longer exists under StreamingAssets has its "mod_" flag reset to
    /// 0 and is dropped.
    /// </summary>
    public void LimpiaMods()
    {
        print("anc");
        foreach (string mod in DatosEternos.Instance.modsActivados.ToList())
        {
            System.IO.DirectoryInfo dirMods = new DirectoryInfo(Application.streamingAssetsPath);
            print(dirMods + "/" + mod);
            if (!System.IO.Directory.Exists(dirMods + "/" + mod))
            {
                print("Eliminado");
                PlayerPrefs.SetInt("mod_" + mod, 0);
                DatosEternos.Instance.modsActivados.Remove(mod);
            }
        }
    }

    /// <summary>
    /// Returns the map index stored in the save at pathJuegoCargado, or -1 when the file does not
    /// exist. GuardaCarga.SoloPartidas is set as the binder, so it takes part in resolving types
    /// while the Motor.Game graph is read.
    /// </summary>
    public int BiomaElectoGuardado()
    {
        string path = DatosEternos.Instance.pathJuegoCargado;
        if (File.Exists(path))
        {
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Binder = new GuardaCarga.SoloPartidas();
            using FileStream stream = new FileStream(path, FileMode.Open);

            Motor.Game data = formatter.Deserialize(stream) as Motor.Game;
            stream.Close();


            return data.queMapaCargar;
        }
        else
        {
            return -1;
        }
    }

    public void QuitGame()
    {
        Debug.Log("Salir!");
        Application.Quit();
    }

    /// <summary>
    /// Each of these handlers opens a fixed web page in the default browser through
    /// Application.OpenURL.
    /// </summary>
    public void Discord()
    {
        Application.OpenURL("https://discord.com/invite/placeholder");
    }

    public void Estim()
    {
        Application.OpenURL("https://store.steampowered.com/app/1411740/Urbek/");
    }
    public void GarsaRio()
    {
        Application.OpenURL("https://store.steampowered.com/publisher/GarsaRio");
    }
    public void HacerMods()
    {
        Application.OpenURL("https://game-site.example/");
    }

    public void StimWorks()
    {
        Application.OpenURL("https://steamcommunity.com/app/1411740/workshop/");
    }

    public void AyuyaMods()
    {
        Application.OpenURL("https://modding-docs.example/");
    }

    /// <summary>
    /// The prologue flag chooses between two different survey pages.
    /// </summary>
    public void Survey()
    {
        if (DatosEternos.Instance.prologue)
        {
            Application.OpenURL("https://survey.softhellp.eu/demo/1411740/Urbek_City_Builder");
        }
        else
        {
            Application.OpenURL("https://survey.softhellp.eu/game/1411740/Urbek_City_Builder");
        }
    }

    /// <summary>
    /// Opens whatever link the UI event passes in.
    /// </summary>
    public void Lien(string lien)
    {
        Application.OpenURL(lien);
    }

    /// <summary>
    /// Stores the map size. Dificultad divides 80 by it, so larger maps count as easier.
    /// </summary>
    public void MudarTaille(int quoi)
    {
        DatosEternos.Instance.LReal = quoi;
        MostrarDificultad();
    }

    /// <summary>
    /// Adds hover entries to qui's EventTrigger so that pointing at it shows quoi at qui2's
    /// position, shifted up by dis. The text is fixed when this is called, so a later language
    /// change does not update it. Each call adds more entries, and qui needs an EventTrigger
    /// component.
    /// </summary>
    public void PonerAvisoModsFijos(string quoi, GameObject qui, GameObject qui2, float dis = 0f)
    {
        EventTrigger trigger = qui.GetComponent<EventTrigger>();
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerEnter;
        entry.callback.AddListener((data) => { MostrarTooltip(quoi, qui2, dis); });
        trigger.triggers.Add(entry);

        EventTrigger trigger2 = qui.GetComponent<EventTrigger>();
        EventTrigger.Entry entry2 = new EventTrigger.Entry();
        entry2.eventID = EventTriggerType.PointerExit;
        entry2.callback.AddListener((data) => { EsconderTooltip(); });
        trigger2.triggers.Add(entry2);
    }

    /// <summary>
    /// Only toggles that are non-interactable at call time get the tooltip. Start calls this after
    /// the prologue locks, so the sizes and sandbox toggle locked there are covered.
    /// </summary>
    public void MostrarNotAvailable() {
        foreach (GameObject oj0 in NotAvailablesIfInactive) {
            Toggle oj = oj0.GetComponent<Toggle>();
            if (!oj.interactable) {
                EventTrigger trigger = oj.GetComponent<EventTrigger>();
                EventTrigger.Entry entry = new EventTrigger.Entry();
                entry.eventID = EventTriggerType.PointerEnter;
                entry.callback.AddListener((data) => { MostrarTooltip(Localization.Get("52"), oj.gameObject, 0f); });
                trigger.triggers.Add(entry);

                EventTrigger trigger2 = oj.GetComponent<EventTrigger>();
                EventTrigger.Entry entry2 = new EventTrigger.Entry();
                entry2.eventID = EventTriggerType.PointerExit;
                entry2.callback.AddListener((data) => { EsconderTooltip(); });
                trigger2.triggers.Add(entry2);
            }
        }
    }

    /// <summary>
    /// The 40 offset places the tooltip higher than the default for the two option toggles.
    /// </summary>
    public void MostrarTooltipTurk()
    {
        EventTrigger trigger = turk.GetComponent<EventTrigger>();
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerEnter;
        entry.callback.AddListener((data) => { MostrarTooltip(Localization.Get("641A"), turk.gameObject, 40f); });
        trigger.triggers.Add(entry);

        EventTrigger trigger2 = turk.GetComponent<EventTrigger>();
        EventTrigger.Entry entry2 = new EventTrigger.Entry();
        entry2.eventID = EventTriggerType.PointerExit;
        entry2.callback.AddListener((data) => { EsconderTooltip(); });
        trigger2.triggers.Add(entry2);
    }
    public void MostrarTooltipTurkCaminos()
    {
        EventTrigger trigger = turkCamino.GetComponent<EventTrigger>();
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerEnter;
        entry.callback.AddListener((data) => { MostrarTooltip(Localization.Get("241ciA"), turkCamino.gameObject, 40f); });
        trigger.triggers.Add(entry);

        EventTrigger trigger2 = turkCamino.GetComponent<EventTrigger>();
        EventTrigger.Entry entry2 = new EventTrigger.Entry();
        entry2.eventID = EventTriggerType.PointerExit;
        entry2.callback.AddListener((data) => { EsconderTooltip(); });
        trigger2.triggers.Add(entry2);
    }

    /// <summary>
    /// The extra prologue line is decided once, when this is called, not on each hover.
    /// </summary>
    public void queEsSandbox()
    {
        EventTrigger trigger = sandbox.GetComponent<EventTrigger>();
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerEnter;
        string plus = "";
        if (DatosEternos.Instance.prologue) plus = "<br>"+Localization.Get("52");
        entry.callback.AddListener((data) => { MostrarTooltip(Localization.Get("38p2") + plus, sandbox, -90f); });
        trigger.triggers.Add(entry);

        EventTrigger trigger2 = sandbox.GetComponent<EventTrigger>();
        EventTrigger.Entry entry2 = new EventTrigger.Entry();
        entry2.eventID = EventTriggerType.PointerExit;
        entry2.callback.AddListener((data) => { EsconderTooltip(); });
        trigger2.triggers.Add(entry2);
    }

    public void queEsEditarMapas()
    {
        EventTrigger trigger = botonEditarMapa.GetComponent<EventTrigger>();
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerEnter;
        entry.callback.AddListener((data) => { MostrarTooltip(Localization.Get("723"), botonEditarMapa, 10f); });
        trigger.triggers.Add(entry);

        EventTrigger trigger2 = botonEditarMapa.GetComponent<EventTrigger>();
        EventTrigger.Entry entry2 = new EventTrigger.Entry();
        entry2.eventID = EventTriggerType.PointerExit;
        entry2.callback.AddListener((data) => { EsconderTooltip(); });
        trigger2.triggers.Add(entry2);
    }

    /// <summary>
    /// quoi is the biome index. This sets which sea and river toggles can be used, then decides
    /// whether Play is enabled. Biomes 0 and 3 allow everything and default to coastal sea and
    /// normal river; biome 3 also selects the large size. Biome 1 disables only the archipelago
    /// sea. Biome 2 allows only the archipelago sea and no river.
    /// </summary>
    public void ValidarBiomas(int quoi)
    {
        int unlockDesert = PlayerPrefs.GetInt("DesiertoDesbloqueado", 0);

        // Checked before yaClico is set, so the Start call does not reveal the background.
        if (yaClico)
        {
            fondoBiomas.SetActive(true);
        }

        bool bld = false;

        yaClico = true;
        if (quoi == 0 || quoi == 3 )
        {
            mensajeNoDesierto.SetActive(false);
            mensajeSiDesierto.SetActive(false);
            pley.interactable=true;
            ActivaDes(marCoastal, true);
            ActivaDes(marInland, true);
            ActivaDes(marIsland, true);
            ActivaDes(marArchipielago, true);
            marCoastal.GetComponent<Toggle>().isOn=true;

            ActivaDes(rivLaguna, true);
            ActivaDes(rivMighty, true);
            ActivaDes(rivNo, true);
            ActivaDes(rivRiver, true);
            ActivaDes(rivSmall, true);
            rivRiver.GetComponent<Toggle>().isOn=true;

            if (quoi == 3) {
                tailleLarge.GetComponent<Toggle>().isOn = true;
            }
            

        }
        else if (quoi == 1)
        {
            marCoastal.GetComponent<Toggle>().isOn=true;
            ActivaDes(marCoastal, true);
            ActivaDes(marInland, true);
            ActivaDes(marIsland, true);
            ActivaDes(marArchipielago, false);

            ActivaDes(rivLaguna, true);
            ActivaDes(rivMighty, true);
            ActivaDes(rivNo, true);
            ActivaDes(rivRiver, true);
            ActivaDes(rivSmall, true);
            rivRiver.GetComponent<Toggle>().isOn=true;

            ActivaDes(rivLaguna, true);
            ActivaDes(rivMighty, true);
            ActivaDes(rivNo, true);
            ActivaDes(rivRiver, true);
            ActivaDes(rivSmall, true);
        }
        else if (quoi == 2)
        {
            ActivaDes(marCoastal, false);
            ActivaDes(marInland, false);
            ActivaDes(marIsland, false);
            ActivaDes(marArchipielago, true);

            ActivaDes(rivLaguna, false);
            ActivaDes(rivMighty, false);
            ActivaDes(rivNo, true);
            ActivaDes(rivRiver, false);
            ActivaDes(rivSmall, false);

            rivNo.GetComponent<Toggle>().isOn=true;
        }
        else
        {
            pley.interactable=true;
        }

        // In the prologue every biome except 0 is locked. Later branches cannot unlock it, except
        // the mod check below.
        if (DatosEternos.Instance.prologue && quoi != 0) {
            pley.interactable = false;
            bld = true;
        }

        // Unlock rules count completed goals with PathsLogrados: biomes 1 and 2 need one in biome
        // 0, biome 3 needs one in both biome 1 and biome 2, and biome 4 needs one in biome 3. For
        // example, biome 3 with 2 goals done in biome 1 and 0 in biome 2 stays locked.
        string tir10 = "";
        if (quoi == 0) bld = false;
        else if (quoi == 1 || quoi == 2)
        {
            int converGanados = PathsLogrados(0);
            if (converGanados == 0)
            {
                bld = true;
                tir10 = "\n<color=#FF6969>" + Localization.Get("unlockNeeds_0") + "</color>";
            }
        }
        else if (quoi == 3)
        {
            int convertida = PathsLogrados(1);
            int whiteland = PathsLogrados(2);
            if (convertida == 0 || whiteland == 0)
            {
                bld = true;
                tir10 = "\n<color=#FF6969>" + Localization.Get("unlockNeeds_2") + "</color>";
            }
        }
        else if (quoi == 4)
        {
            int ruinosland = PathsLogrados(3);
            if (ruinosland == 0) { 
                bld = true;
                tir10 = "\n<color=#FF6969>" + Localization.Get("unlockNeeds_5") + "</color>"; }
        }

        // An enabled mod folder with this exact name lifts every lock for biomes below 5. Biomes 5
        // and 6 are gated by DLC in MudarBioma instead.
        if ((DatosEternos.Instance.modsActivados.Contains("AllBiomesUnlocked")) && quoi < 5) {
            bld = false;
            pley.interactable = true;
        }

        // A locked biome gets a red requirement line appended to the description that MudarBioma
        // wrote. The line is appended to the current text, not set.
        if (bld)
        {
            pley.interactable = false; mensajeTemplado.GetComponent<TMP_Text>().text += tir10;
        }
        else {
            pley.interactable = true;
        }

    }

    /// <summary>
    /// Besides interactable, the label colour shows the state: white when usable, grey 0.73 when
    /// not. The Toggle's child 1 must carry the TMP_Text label.
    /// </summary>
    public void ActivaDes(GameObject quoi, bool activa)
    {
        quoi.GetComponent<Toggle>().interactable = activa;

        if (activa)
        {
            quoi.transform.GetChild(1).gameObject.GetComponent<TMP_Text>().color = new Color(1f, 1f, 1f);
        }
        else
        {
            quoi.transform.GetChild(1).gameObject.GetComponent<TMP_Text>().color = new Color(0.73f, 0.73f, 0.73f);
        }
    }

    /// <summary>
    /// Empty text returns without showing anything, so mods without a description and saves without
    /// needed mods get no tooltip. x moves a fixed 70 pixels, and y moves (70 + vy) scaled by
    /// screen height over 1000. For example, at 1080 pixels with vy -90, y shifts by -21.6.
    /// </summary>
    public void MostrarTooltip(string queDice, GameObject gRef, float vy = 0f)
    {
        float canvasRatio = Screen.height / 1000f;

        if (queDice.Length == 0)
        {
            return;
        }

        estrellaTooltip.transform.GetChild(0).GetComponent<TMP_Text>().text = queDice;
        estrellaTooltip.transform.position = gRef.transform.position + new Vector3(70, (70 + vy) * canvasRatio, 0);
        estrellaTooltip.SetActive(true);
    }

    public void EsconderTooltip()
    {
        estrellaTooltip.SetActive(false);
    }

    /// <summary>
    /// The region description can hold bracketed localisation keys and &lt;c&gt; tags, so it goes
    /// through PonerColor.
    /// </summary>
    public void MudarRegion(int quoi)
    {
        DatosEternos.Instance.regionElecta = quoi;
        mensajeRegion.GetComponent<TMP_Text>().text = PonerColor(DescripcionRegion(quoi));
    }

    /// <summary>
    /// Scans the text one character at a time. Text inside [ ] is collected as a localisation key:
    /// if the lookup returns more than one character, it is written in bold, otherwise the brackets
    /// and key are put back. For example, "x [k] y" becomes "x &lt;b&gt;V&lt;/b&gt; y" when k looks
    /// up to V. Text after a "[" that is never closed is not written out. Finally,
    /// &lt;c&gt;…&lt;/c&gt; becomes bold orange rich text.
    /// </summary>
    public string PonerColor(string texo)
    {
        string aux = "";
        bool aux2 = false;
        string aux3 = "";
        foreach (char bch in texo)
        {
            if (bch.ToString() == "]")
            {
                aux2 = false;
                if (Localization.Get(aux).Length > 1)
                {
                    aux3 += "<b>" + Localization.Get(aux) + "</b>";
                }
                else
                {
                    aux3 += "[" + aux + "]";
                }
            }

            if (bch.ToString() != "]" && bch.ToString() != "[")
            {
                if (aux2)
                {
                    aux += bch.ToString();
                }
                else
                {
                    aux3 += bch.ToString();
                }
            }
            
            if (bch.ToString() == "[")
            {
                aux2 = true;
                aux = "";
            }
        }
        return (aux3.Replace("<c>","<b><color=#FFB103>").Replace("</c>", "</color></b>"));
    }

    /// <summary>
    /// Applies a biome choice: it stores the index, refreshes the difficulty and description,
    /// checks the DLC state, switches the preview lists and the island toggle group, rebuilds the
    /// goal stars, and shows the best score and time for this biome.
    /// </summary>
    public void MudarBioma(int quoi)
    {
        DatosEternos.Instance.biomaElecto = quoi;
        MostrarDificultad();
        mensajeTemplado.GetComponent<TMP_Text>().text = DescripcionBioma(quoi);
        Sprite imagenBioma = Resources.Load<Sprite>("Imagenes/imagenBioma"+quoi);

        // DLC flags are refreshed from Steam only on the Steam build; otherwise they keep their
        // current values.
        if (DatosEternos.Instance.esSteam) {

            AppId_t DLC_1_id = new AppId_t(2215480U);
            DatosEternos.Instance.DLC_1 = SteamApps.BIsDlcInstalled(DLC_1_id);

            AppId_t DLC_2_id = new AppId_t(2696580U);
            DatosEternos.Instance.DLC_2 = SteamApps.BIsDlcInstalled(DLC_2_id);
        }   

        // Biomes 5 and 6 need the first DLC. Without it, Play and map editing are hidden and the
        // DLC button is shown in their place. DLCElecto is 1 for those biomes and 0 for all
        // others.
        if (!DatosEternos.Instance.DLC_1 && (quoi == 5 || quoi == 6)) { pley.gameObject.SetActive(false); botonEditarMapa.gameObject.SetActive(false); botonDLC.gameObject.SetActive(true); }
        else { pley.gameObject.SetActive(true); botonEditarMapa.gameObject.SetActive(true); botonDLC.gameObject.SetActive(false); DatosEternos.Instance.DLCElecto = 0; }

        if (quoi == 5 || quoi == 6) DatosEternos.Instance.DLCElecto = 1;

        // Biome 1 shows the desert samples and biomes 0 and 2 show the temperate ones. Biomes 3
        // and up show neither, and only 4 and 6 have their own sample lists.
        bool dese = quoi == 1;
        foreach (GameObject mostra in muestraDesierto)
        {
            mostra.SetActive(dese && quoi < 3);
        }
        foreach (GameObject mostra in muestraTemplado)
        {
            mostra.SetActive(!dese && quoi < 3);
        }
        foreach (GameObject mostra in muestraRuinas) {
            mostra.SetActive(quoi ==4);
        }
        foreach (GameObject mostra in muestraGuerra)
        {
            mostra.SetActive(quoi == 6);
        }

        // Biome 2 swaps in the archipelago island toggles and sea 4. Every other biome uses the
        // normal island toggles and sea 1. MudarMar then also re-applies the river locks.
        if (quoi == 2) {
            islasArchipielago.SetActive(true); islasNoArchipielago.SetActive(false);
            islasArchipielago.transform.GetChild(1).GetComponent<Toggle>().isOn = true;
            MudarMar(4);
        }
        else
        {
            islasArchipielago.SetActive(false); islasNoArchipielago.SetActive(true);
            islasNoArchipielago.transform.GetChild(1).GetComponent<Toggle>().isOn = true;
            MudarMar(1);
        }

        if (imagenBioma!=null)
    {
            dondeChantoPrevi.SetActive(true);
            dondeChantoPrevi.GetComponent<Image>().sprite=imagenBioma;
    }
    else {
            dondeChantoPrevi.SetActive(false);
            dondeChantoPrevi.GetComponent<Image>().sprite=null;
    }

        // Old stars are destroyed except the child named "tooltip", which is kept for reuse.
        // Destroy takes effect at frame end, so reading children by index during this loop still
        // works.
        int childs1 = estrellaRepere.transform.childCount;
        for (int i = 0; i < childs1; i++)
        {
            if (estrellaRepere.transform.GetChild(i).name != "tooltip")
            {
                Destroy(estrellaRepere.transform.GetChild(i).gameObject);
            }
        }
        // One star is placed per goal, centred around x = -count·17 + 35·i. For three goals that
        // gives -51, -16 and 19.
        List<PathClass> estePath = PathsBioma(quoi);
        int all = estePath.Count;
        int auxi = 0;
        foreach (PathClass pathito in estePath)
        {
            GameObject estrelloc = Instantiate(estrellaPrefab, new Vector3(0, 0, 0), Quaternion.identity, estrellaRepere.transform);
            estrelloc.transform.localPosition = new Vector3((-all * 17) + (35 * auxi), 0, 0);
            string logrolo = ": " + Localization.Get("64");
            estrelloc.GetComponent<Image>().color = pathito.color;
            // Achieved stars keep the goal colour. Unachieved ones turn dark grey, shrink to 30x30
            // and get the other status word in their tooltip.
            if (pathito.logrado)
            {
                estrelloc.GetComponent<Image>().color = pathito.color;
            }
            else
            {
                estrelloc.GetComponent<Image>().color = new Color(0.3f, 0.3f, 0.3f);
                estrelloc.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(30, 30);
                logrolo = ": " + Localization.Get("65");
            }

            auxi++;
            EventTrigger trigger = estrelloc.GetComponent<EventTrigger>();
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerEnter;
            // pathito, estrelloc and logrolo are new variables on each pass, so each star's hover
            // shows its own goal.
            entry.callback.AddListener((data) => { MostrarTooltip(Mayuscula(Localization.Get("path_name_" + pathito.nombreCodigo)+logrolo), estrelloc, 0f); });
            trigger.triggers.Add(entry);

            EventTrigger trigger2 = estrelloc.GetComponent<EventTrigger>();
            EventTrigger.Entry entry2 = new EventTrigger.Entry();
            entry2.eventID = EventTriggerType.PointerExit;
            entry2.callback.AddListener((data) => { EsconderTooltip(); });
            trigger2.triggers.Add(entry2);
        }
        // A stored 0 means nothing recorded, and a localised placeholder is shown instead of a
        // number. The time is a counter formatted by Contador2Fecha.
        int puntos = PlayerPrefs.GetInt("Puntos_" + quoi, 0);
        if (puntos == 0)
        {
            puntajeObj.GetComponent<TMP_Text>().text = Localization.Get("27") + ": " + Localization.Get("66");
        }
        else
        {
            puntajeObj.GetComponent<TMP_Text>().text = Localization.Get("27") + ": " + puntos;
        }

        int tiempo = PlayerPrefs.GetInt("Tiempo_" + quoi, 0);
        if (tiempo == 0)
        {
            tiempoObj.GetComponent<TMP_Text>().text = Localization.Get("28") + ": " + Localization.Get("66");
        }
        else
        {
            tiempoObj.GetComponent<TMP_Text>().text = Localization.Get("28") + ": " + Contador2Fecha(tiempo);
        }
    }

    /// <summary>
    /// Switching trains off also clears the tutorial toggle. With trains on and the second DLC
    /// missing, Play is hidden behind the second DLC button; otherwise Play shows unless the first
    /// DLC button is already covering it.
    /// </summary>
    public void MudarTren(bool con)
    {
        
        DatosEternos.Instance.conTrenes = con;
        if (!con) { conTutorialTren.GetComponent<Toggle>().isOn = false; }

        if (!DatosEternos.Instance.DLC_2 & con) {
            pley.gameObject.SetActive(false); botonDLC2.gameObject.SetActive(true);
        }
        else { pley.gameObject.SetActive(!botonDLC.activeSelf); botonDLC2.gameObject.SetActive(false); }
    }

    /// <summary>
    /// Turning the tutorial on forces trains on, and MudarTren turns the tutorial off with trains,
    /// so the tutorial never stays on without trains.
    /// </summary>
    public void MudarTutorialTren(bool con)
    {
        DatosEternos.Instance.conTutorialTrenes = con;
        if (con) { conTren.GetComponent<Toggle>().isOn = true; }
    }

    /// <summary>
    /// Capitalises only the first character. Null or empty input gives an empty string.
    /// </summary>
    public string Mayuscula(string s)
    {
        if (string.IsNullOrEmpty(s))
        {
            return string.Empty;
        }
        return char.ToUpper(s[0]) + s.Substring(1);
    }

    /// <summary>
    /// Sea 7 allows only the no-river option and selects it. Any other sea unlocks all river
    /// toggles, unless biome 2 is selected, which keeps the restriction set by ValidarBiomas. The
    /// sea index is used as an index into Dificultad's 8-entry table, so it must be 0–7.
    /// </summary>
    public void MudarMar(int quoi)
    {
        if (quoi == 7)
        {
            rivNo.GetComponent<Toggle>().isOn=true;
            ActivaDes(rivLaguna, false);
            ActivaDes(rivMighty, false);
            ActivaDes(rivNo, true);
            ActivaDes(rivRiver, false);
            ActivaDes(rivSmall, false);
        }
        else if (quoi != 7 && DatosEternos.Instance.biomaElecto != 2)
        {
            ActivaDes(rivLaguna, true);
            ActivaDes(rivMighty, true);
            ActivaDes(rivNo, true);
            ActivaDes(rivRiver, true);
            ActivaDes(rivSmall, true);
        }

        DatosEternos.Instance.marElecto = quoi;
        MostrarDificultad();
    }
    /// <summary>
    /// The river index is used as an index into Dificultad's 5-entry table, so it must be 0–4.
    /// </summary>
    public void MudarRio(int quoi)
    {
        DatosEternos.Instance.rioElecto = quoi;
        MostrarDificultad();
    }

    /// <summary>
    /// Dificultad compares this value with 1 and 3: below 1 is harder, above 1 is easier, and above
    /// 3 is much easier.
    /// </summary>
    public void MudarRecursosInciales(float quoi)
    {
        DatosEternos.Instance.recIniciales = quoi;
        MostrarDificultad();
    }

    /// <summary>
    /// The label shows the rounded slider value. Both bomb values change the difficulty only for
    /// biome 6.
    /// </summary>
    public void MudarBombaFrecuencia(float quoi) {
        DatosEternos.Instance.bombaFrecuencia = quoi;
        valorBombaFreq.GetComponent<TMP_Text>().text = Mathf.Round(quoi).ToString();
        MostrarDificultad();
    }
    public void MudarBombaFuerza(float quoi) {
        DatosEternos.Instance.bombaFuerza = quoi;
        valorBombaFuerza.GetComponent<TMP_Text>().text = Mathf.Round(quoi).ToString();
        MostrarDificultad();
    }

    public void MudarNoSnow(bool quoi)
    {
        DatosEternos.Instance.sinNieve = quoi;
        MostrarDificultad();
    }
    public void MudarNoDesierto(bool quoi)
    {
        DatosEternos.Instance.sinDesierto = quoi;
        MostrarDificultad();
    }
    public void MudarRuinasSize(float quoi)
    {
        DatosEternos.Instance.ruinasSize = quoi;
        MostrarDificultad();
    }
    public void MudarNoLimo(bool quoi)
    {
        DatosEternos.Instance.sinLimo = quoi;
        MostrarDificultad();
    }

    /// <summary>
    /// The volume actually applied is this value times the master volume (default 0.5).
    /// SetVolumeMaestro recomputes the same products when the master changes.
    /// </summary>
    public void SetVolume(float quoi)
    {
        PlayerPrefs.SetFloat("Volumen", quoi);
        Motor1.GetComponent<AudioSource>().volume = quoi * PlayerPrefs.GetFloat("VolumenMaestro", 0.5f);
        Motor2.GetComponent<AudioSource>().volume = quoi * PlayerPrefs.GetFloat("VolumenMaestro", 0.5f);
        DatosEternos.Instance.volumen = quoi;
    }

    /// <summary>
    /// Music gets an extra 0.5 factor. With master 0.8 and music 1, the source plays at 0.4.
    /// </summary>
    public void SetVolumeMusic(float quoi)
    {
        PlayerPrefs.SetFloat("VolumenMusica", quoi);
        MusicaObj.GetComponent<AudioSource>().volume = quoi * PlayerPrefs.GetFloat("VolumenMaestro", 0.5f) * 0.5f;
        DatosEternos.Instance.volumenMusica = quoi;
    }

    public void SetVolumeMaestro(float quoi)
    {
        PlayerPrefs.SetFloat("VolumenMaestro", quoi);
        MusicaObj.GetComponent<AudioSource>().volume = quoi * PlayerPrefs.GetFloat("VolumenMusica", 0.5f) * 0.5f;
        Motor1.GetComponent<AudioSource>().volume = quoi * PlayerPrefs.GetFloat("Volumen", 0.5f);
        Motor2.GetComponent<AudioSource>().volume = quoi * PlayerPrefs.GetFloat("Volumen", 0.5f);
        DatosEternos.Instance.volumenMaestro = quoi;
    }

    /// <summary>
    /// Fills the fixed list of suggested city names and shuffles it, so each menu visit suggests
    /// them in a different order.
    /// </summary>
    public void GeneraNombres()
    {
        nombresCiudades = new List<string>();
        nombresCiudades.Add("Concepción");
        nombresCiudades.Add("Bogotá");
        nombresCiudades.Add("Quito");
        nombresCiudades.Add("Maringá");
        nombresCiudades.Add("Hualqui");
        nombresCiudades.Add("Talcahuano");
        nombresCiudades.Add("Chillán");
        nombresCiudades.Add("Montevideo");
        nombresCiudades.Add("Le Kremlin-Bicêtre");
        nombresCiudades.Add("Talcamávida");
        nombresCiudades.Add("Cochabamba");
        nombresCiudades.Add("Viedma");
        nombresCiudades.Add("Rosario");
        nombresCiudades.Add("Buenos Aires");
        nombresCiudades.Add("Tacuarembó");
        nombresCiudades.Add("Bol");
        nombresCiudades.Add("Guayaquil");
        nombresCiudades.Add("Villaflores");
        nombresCiudades.Add("Caracas");
        nombresCiudades.Add("Campinas");
        nombresCiudades.Add("Itatiba");

        nombresCiudades = ShuffleNombres(nombresCiudades);
    }

    /// <summary>
    /// Fisher–Yates shuffle done in place; the same list object is returned. The integer
    /// Random.Range excludes its upper bound, so r lies between i and count-1. Lists with fewer
    /// than two names are returned unchanged.
    /// </summary>
    public List<string> ShuffleNombres(List<string> nombres)
    {
        var count = nombres.Count;
        var last = count - 1;
        for (var i = 0; i < last; ++i)
        {
            var r = UnityEngine.Random.Range(i, count);
            var tmp = nombres[i];
            nombres[i] = nombres[r];
            nombres[r] = tmp;
        }
        return nombres;
    }

    /// <summary>
    /// Advances before reading, so the first call shows index 1. Modulo wraps after the last name,
    /// and an empty list would throw a division by zero.
    /// </summary>
    public void NuevoNombre()
    {
        ncid = (ncid + 1) % nombresCiudades.Count;
        nombreCiudad.text = nombresCiudades[ncid];
    }

    /// <summary>
    /// The title key is numeric: 20 + bioma is added as integers before the string conversion, so
    /// biome 3 uses key "23", the same key InicializarBiomas uses.
    /// </summary>
    public string DescripcionBioma(int bioma)
    {
        return "<b>" + Localization.Get(20 + bioma + "") + " </b>\n" + Localization.Get("biome_description_" + bioma);
    }

    public string DescripcionRegion(int region)
    {
        return Localization.Get("reg_bonus_" + region + "");
    }
    
    /// <summary>
    /// Biomes 5 and 6 load rules from the DLC_1 resources folder, others from Reglas. A missing
    /// resource returns null rather than an empty list. Each pathInfo line needs at least three
    /// comma fields. A colour that does not parse becomes red and an error is printed.
    /// </summary>
    public List<PathClass> PathsBioma(int bioma)
    {
        string path;
        if (bioma == 5 || bioma == 6)
        {
            path = "DLC_1/reglasBioma_" + bioma;
        }
        else
        {
            path = "Reglas/reglasBioma_" + bioma;
        }
        TextAsset jsonPath = Resources.Load<TextAsset>(path);
        if(jsonPath == null) { return null; }

        List<PathClass> caminos = new List<PathClass>();
        construsClasesTodas ConstruccionesPosiblesTodas = JsonUtility.FromJson<construsClasesTodas>(jsonPath.text);

        foreach (string unPath in ConstruccionesPosiblesTodas.pathInfo)
        {
            PathClass estePath = new PathClass();
            string[] valor = unPath.Split(',');
            estePath.nombre = valor[1];
            Color esteColor;
            if (ColorUtility.TryParseHtmlString("#" + valor[2], out esteColor)) estePath.color = esteColor;
            else { print("ERROR: No se encontró el color #" + valor[2]); estePath.color = new Color(1, 0, 0); }
            estePath.logrado = false;
            if (PlayerPrefs.GetInt("Victoria_" + bioma + "_" + valor[0], 0) == 1)
            {
                estePath.logrado = true;
            }
            estePath.nombreCodigo = valor[0];
            caminos.Add(estePath);
        }

        return caminos;
    }

    /// <summary>
    /// Counts the goals of a biome whose victory flag is stored as 1.
    /// </summary>
    public int PathsLogrados(int biomoc)
    {
        List<PathClass> estePath = PathsBioma(biomoc);
        int logrados = 0;
        foreach(PathClass path in estePath)
        {
            if (path.logrado) { logrados++; }
        }
        return logrados;
    }

    /// <summary>
    /// An empty name falls back to a localised placeholder. Start calls this with "", so
    /// DatosEternos always starts with a usable name.
    /// </summary>
    public void CambiarNombreCiudad(string nicd)
    {
        if (nicd.Length > 0)
        {
            DatosEternos.Instance.nombreCiudad = nicd;
        }
        else
        {
            DatosEternos.Instance.nombreCiudad = Localization.Get("iSinNombre");
        }
    }

    /// <summary>
    /// Returns the text of description.txt in the folder, or an empty string if there is none,
    /// which MostrarTooltip then ignores.
    /// </summary>
    public string leerArchivoTxt(DirectoryInfo dir)
    {
        FileInfo[] info = dir.GetFiles("description.txt");
        if (info.Length == 0)
        {
            return "";
        }

        StreamReader reader = new StreamReader(info[0].ToString());
        string textoExacto = reader.ReadToEnd();
        reader.Close();
        return textoExacto;
    }

    /// <summary>
    /// One row per subfolder of StreamingAssets. A folder whose "mod_" flag is 1 gets its toggle
    /// ticked and is added to the active list. The icons mark replace files (child 3), 3D model
    /// additions (4) and new buildings (5), and child 6 marks folders with neither of the last two.
    /// Rows go down 37 units from y 36. The content height is (n−1)·37+20, so four mods give 131.
    /// </summary>
    public void MostrarMods()
    {
        DirectoryInfo dir = new DirectoryInfo(Application.streamingAssetsPath);

        DirectoryInfo[] info = dir.GetDirectories();

        int auxi = 0;
        float ysuwu = (info.Length - 1) * 37 + 20;

        foreach (var f in info)
        {
            var unMod = Instantiate(cadaMod, new Vector3(0, auxi * 20, 0), Quaternion.identity);
            unMod.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = f.Name;
            unMod.GetComponent<modScripto>().cual = f.Name;
            if (PlayerPrefs.GetInt("mod_" + f.Name, 0) == 1)
            {
                unMod.transform.GetChild(1).GetComponent<Toggle>().isOn = true;
                DatosEternos.Instance.modsActivados.Add(f.Name);
            }
            else
            {
                unMod.transform.GetChild(1).GetComponent<Toggle>().isOn = false;
            }
            unMod.transform.SetParent(dondeAparecenLosMods.transform);
            unMod.transform.localPosition = new Vector3(0, (-auxi * 37) + 36, 0);

            DirectoryInfo dirx = new DirectoryInfo(Application.streamingAssetsPath + "/" + f.Name);
            bool nohayModelos = true;

            if (dirx.GetFiles("replace*.txt").Length != 0) { unMod.transform.GetChild(3).GetComponent<Image>().sprite = modSi; }
            if (dirx.GetFiles("add3dModels*.txt").Length != 0) { unMod.transform.GetChild(4).GetComponent<Image>().sprite = modSi; nohayModelos = false; }
            if (dirx.GetFiles("newBuildings*.txt").Length != 0) { unMod.transform.GetChild(5).GetComponent<Image>().sprite = modSi; nohayModelos = false; }
            if (nohayModelos) { unMod.transform.GetChild(6).GetComponent<Image>().sprite = modSi; }
            unMod.transform.localScale = new Vector3(1f, 1f, 1f);

            EventTrigger trigger = unMod.transform.GetChild(2).GetComponent<EventTrigger>();
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerEnter;
            // The description file is read again on every hover, so edits to it show up without
            // rebuilding the list.
            entry.callback.AddListener((data) => { MostrarTooltip(leerArchivoTxt(dirx), unMod.transform.GetChild(2).gameObject, -90f); });
            trigger.triggers.Add(entry);
            EventTrigger.Entry entry2 = new EventTrigger.Entry();
            entry2.eventID = EventTriggerType.PointerExit;
            entry2.callback.AddListener((data) => { EsconderTooltip(); });
            trigger.triggers.Add(entry2);
            auxi++;
        }
        dondeIba = auxi;
        dondeAparecenLosMods.GetComponent<RectTransform>().sizeDelta = new Vector2(1000, ysuwu);
    }

    /// <summary>
    /// Opens the mod folder in Windows Explorer, which needs backslash separators, so Unity's
    /// forward slashes are swapped.
    /// </summary>
    public void ShowExplorer()
    {
        System.Diagnostics.Process.Start("explorer.exe", Application.streamingAssetsPath.Replace("/" , "\\"));
    }

    /// <summary>
    /// The first selected folder is uploaded. Its last path segment becomes the mod name and its
    /// description.txt (or nothing) becomes the description, all handed to the SteamWorkshop
    /// component.
    /// </summary>
    public void SubirMod()
    {
        var paths = SFB.StandaloneFileBrowser.OpenFolderPanel("Select Folder", Application.streamingAssetsPath, true);
        if (paths.Length == 0)
        {
            return;
        }

        DirectoryInfo dir = new DirectoryInfo(paths[0]);

        sw.descripcionMod = leerArchivoTxt(dir);
        sw.nombreMod = paths[0].Split(Path.DirectorySeparatorChar).Last();
        sw.pathSource = paths[0];

        sw.SubmitToWorkshop(paths[0]);
    }

    public void WriteResult(string[] paths)
    {
        if (paths.Length == 0)
        {
            return;
        }

        string res = "";

        foreach (var p in paths)
        {
            res += p + "\n";
        }
        Debug.Log(res);
    }

    /// <summary>
    /// Lists finished cities from the .urt files in the save folder. Ordinal name sort followed by
    /// Reverse gives descending name order. Years are the counter divided by 12, rounded up (25
    /// becomes 3), and difficulty is shown as a percentage. Content height uses the same spacing
    /// formula as MostrarMods.
    /// </summary>
    public void CargarCiudadesRanking()
    {
        long temp = Convert.ToInt64(System.DateTime.Now.ToBinary().ToString());
        DirectoryInfo dir = new DirectoryInfo(Application.persistentDataPath + DatosEternos.Instance.caminho);
        FileInfo[] info = dir.GetFiles("*.urt").OrderBy(f => f.Name, StringComparer.Ordinal).ToArray();

        System.Array.Reverse(info);

        int auxi = 0;
        float ysuwu = (info.Length - 1) * 37 + 20;


        // With no files, the empty-ranking message stays visible. In the prologue it gets a
        // different text; Start runs CambiarIdioma before this method, so this text replaces the
        // one CambiarIdioma sets.
        if (info.Length != 0)
        {
            mensajeCiudadesSi0.SetActive(false);
        }
        else if (DatosEternos.Instance.prologue)
        {
            mensajeCiudadesSi0.transform.GetChild(0).gameObject.GetComponent<TMP_Text>().text = Localization.Get("59");
        }

        foreach (var f in info)
        {
            Motor.GameTerminado Juego = GuardaCarga.LoadPlayerTerminado(f.ToString().Replace("\\", "/"));

            // fecha holds a DateTime in ToBinary form, converted back with FromBinary for display.
            temp = Convert.ToInt64(Juego.fecha);

            var unJuego = Instantiate(cadaCiudadR, new Vector3(0, auxi * 20, 0), Quaternion.identity);
            unJuego.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = System.DateTime.FromBinary(temp).ToString("yyyy-MM-dd");

            unJuego.transform.GetChild(1).GetComponent<TextMeshProUGUI>().text = Juego.nombreCiudad;
            unJuego.transform.GetChild(2).GetComponent<TextMeshProUGUI>().text = Mathf.Ceil((Juego.contador) / 12f).ToString();
            unJuego.transform.GetChild(3).GetComponent<TextMeshProUGUI>().text = BiomaInt2String(Juego.queMapaCargar);
            unJuego.transform.GetChild(4).GetComponent<TextMeshProUGUI>().text = (Juego.dificultad * 100).ToString() + "%";

            unJuego.transform.GetChild(5).GetComponent<TextMeshProUGUI>().text = Juego.poblacion + "";
            unJuego.transform.GetChild(6).GetComponent<TextMeshProUGUI>().text = Juego.felicidad + "";

            List<PathClass> estePath = PathsBioma(Juego.queMapaCargar);
            bool mostrarAlgo = false;
            string venenoro = "xxx";
            // The goal marker (child 9) takes the colour of the goal whose code matches the save's
            // pathTipo and gets a hover with its name. Without a match it is made fully
            // transparent and gets no hover.
            foreach (PathClass path in estePath)
            {
                if (path.nombreCodigo == Juego.pathTipo)
                {
                    if (Juego.pathTipo != null)
                    {
                        mostrarAlgo = true;
                        unJuego.transform.GetChild(9).GetComponent<Image>().color = path.color;
                        venenoro = path.nombre;
                    }
                }
            }
            if (!mostrarAlgo)
            {
                unJuego.transform.GetChild(9).GetComponent<Image>().color = new Color(0, 0, 0, 0);
            }
            else
            {
                EventTrigger trigger = unJuego.transform.GetChild(9).GetComponent<EventTrigger>();
                EventTrigger.Entry entry = new EventTrigger.Entry();
                entry.eventID = EventTriggerType.PointerEnter;
                entry.callback.AddListener((data) => { MostrarTooltip(venenoro, unJuego.transform.GetChild(9).gameObject, 0f); });
                trigger.triggers.Add(entry);

                EventTrigger trigger2 = unJuego.transform.GetChild(9).GetComponent<EventTrigger>();
                EventTrigger.Entry entry2 = new EventTrigger.Entry();
                entry2.eventID = EventTriggerType.PointerExit;
                entry2.callback.AddListener((data) => { EsconderTooltip(); });
                trigger2.triggers.Add(entry2);
            }

            unJuego.transform.GetChild(7).GetComponent<TextMeshProUGUI>().text = Juego.puntos + "";

            unJuego.transform.SetParent(dondeAparecenLasCiudades.transform);
            unJuego.transform.localPosition = new Vector3(0, (-auxi * 37) + 36, 0);

            unJuego.transform.localScale = new Vector3(1f, 1f, 1f);

            auxi++;
        }

        dondeIba = auxi;
        dondeAparecenLasCiudades.GetComponent<RectTransform>().sizeDelta = new Vector2(1000, ysuwu);
    }

    /// <summary>
    /// Lists saves from their "corto.urk" summary files in descending name order. Each row keeps
    /// the path to the matching full save and a list of the mods it used. Saves whose counter is
    /// still 0 are also copied into the maps list, which has its own row counter.
    /// </summary>
    public void CargarJuegos()
    {
        long temp = Convert.ToInt64(System.DateTime.Now.ToBinary().ToString());
        DirectoryInfo dir = new DirectoryInfo(Application.persistentDataPath + DatosEternos.Instance.caminho);
        FileInfo[] info = dir.GetFiles("*corto.urk").OrderBy(f => f.Name, StringComparer.Ordinal).ToArray();


        System.Array.Reverse(info);

        int auxi = 0;
        int auxi2 = 0;
        float ysuwu = (info.Length - 1) * 37 + 20;
        float ysuwu2 = 0;

        foreach (var f in info)
        {
            if (f.ToString() == "player.urk") { }
            else {

                Motor.GameCorto Juego = GuardaCarga.LoadPlayerCorto(f.ToString().Replace("\\", "/"));

                temp = Convert.ToInt64(Juego.fecha);

                string veAuto = "";
                // Autosaves are recognised only by "autosave" in the file path.
                if (f.ToString().Contains("autosave"))
                {
                    veAuto = " - autosaved";
                }

                var unJuego = Instantiate(cadaPartida, new Vector3(0, auxi * 20, 0), Quaternion.identity);
                unJuego.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = System.DateTime.FromBinary(temp).ToString("yyyy-MM-dd HH:mm");
                unJuego.transform.GetChild(1).GetComponent<TextMeshProUGUI>().text = Juego.nombreCiudad + veAuto;
                unJuego.transform.GetChild(2).GetComponent<TextMeshProUGUI>().text = Mathf.Ceil((Juego.contador) / 12f).ToString();
                unJuego.transform.GetChild(3).GetComponent<TextMeshProUGUI>().text = BiomaInt2String(Juego.queMapaCargar);

                unJuego.transform.SetParent(dondeAparecenLasPartidas.transform);
                unJuego.transform.localPosition = new Vector3(0, (-auxi * 37) + 36, 0);
                // The row points at the full save, not the summary. For example, ".../c1corto.urk"
                // becomes ".../c1.urk".
                unJuego.GetComponent<cadaJuegoScripto>().path = f.ToString().Replace("\\", "/").Replace("corto.urk",".urk");
                unJuego.GetComponent<cadaJuegoScripto>().k = auxi;
                unJuego.GetComponent<cadaJuegoScripto>().mainMenuSc = this;

                if (Juego.modsUsados != null)
                {
                    unJuego.GetComponent<cadaJuegoScripto>().modsUsados = Juego.modsUsados.ToList();
                }

                unJuego.transform.localScale = new Vector3(1f, 1f, 1f);

                EventTrigger trigger = unJuego.transform.GetChild(4).GetComponent<EventTrigger>();
                EventTrigger.Entry entry = new EventTrigger.Entry();
                entry.eventID = EventTriggerType.PointerEnter;
                // The hover text lists the save's needed or missing mods. It is built on each
                // hover, so folders added or removed later are reflected.
                entry.callback.AddListener((data) => { MostrarTooltip(Mods2Texto(Juego.modsUsados), unJuego.transform.GetChild(1).gameObject, -90f); });
                trigger.triggers.Add(entry);
                EventTrigger.Entry entry2 = new EventTrigger.Entry();
                entry2.eventID = EventTriggerType.PointerExit;
                entry2.callback.AddListener((data) => { EsconderTooltip(); });
                trigger.triggers.Add(entry2);

                // Saves of map index 5 or higher cannot be opened without the first DLC.
                if (Juego.queMapaCargar >= 5 && !DatosEternos.Instance.DLC_1) {
                    unJuego.transform.GetChild(4).GetComponent<Button>().interactable = false;
                }

                if (Juego.contador == 0)
                {
                    GameObject unMapa = Instantiate(unJuego);
                    unMapa.transform.SetParent(dondeAparecenLosMapas.transform);
                    unMapa.transform.localScale = new Vector3(1f, 1f, 1f);
                    unMapa.transform.localPosition = new Vector3(0, (-auxi2 * 37) + 36, 0);
                    auxi2++;
                }

                auxi++;
            }
        }


        dondeIba = auxi;


        // Heights are recomputed from the rows actually added; for example, 3 saves give 94.
        ysuwu = (auxi - 1) * 37 + 20;
        ysuwu2 = (auxi2 - 1) * 37 + 20;

        dondeAparecenLasPartidas.GetComponent<RectTransform>().sizeDelta = new Vector2(1000, ysuwu);
        dondeAparecenLosMapas.GetComponent<RectTransform>().sizeDelta = new Vector2(1000, ysuwu2);
    }

    /// <summary>
    /// True only when the mod folder exists and adds 3D models or new buildings. A folder with only
    /// replace files returns false.
    /// </summary>
    public bool ModNesekario(string modNombre)
    {
        if (!Directory.Exists(Application.streamingAssetsPath + "/" + modNombre)) { return false; }

        DirectoryInfo dirx = new DirectoryInfo(Application.streamingAssetsPath + "/" + modNombre);
        bool f3D = false;
        bool bld = false;
        if (dirx.GetFiles("add3dModels*.txt").Length != 0) { 
            f3D = true;
        }
        if (dirx.GetFiles("newBuildings*.txt").Length != 0) { 
            bld = true;
        }
        if (!f3D && !bld) { return false; }

        return true;
    }

    /// <summary>
    /// Lists every mod the save used that ModNesekario accepts, plus every used mod whose folder no
    /// longer exists, in red. A missing folder fails ModNesekario, so it appears only once. With
    /// nothing to list, the result is empty and no tooltip is shown.
    /// </summary>
    public string Mods2Texto(string[] modos)
    {
        if (modos == null)
        {
            return "";
        }
        string titulo = "<b>Needed mods (they will be automatically loaded)</b>:";
        string meco = "";
        foreach (string mod in modos)
        {
            if (ModNesekario(mod)) { meco += "<br>" + mod; }
            if (!Directory.Exists(Application.streamingAssetsPath + "/" + mod))
            {
                meco += "<br>" + mod + "<color=#FF4444> This mod was removed (or you renamed it), there could be errors</color>";
            }
        }
        if (meco != "")
        {
            return titulo + meco;
        }
        return meco;
        
    }

    public void CargarMapas()
    {
    }

    /// <summary>
    /// Destroys existing rows tagged "cadaJuego", then lists full .urk saves, skipping player.urk
    /// and summary files. The files are taken in the order GetFiles returns them, reversed, with no
    /// sort. The row path is the file itself.
    /// </summary>
    public void CargarJuegosAntiguas()
    {
        foreach (GameObject go in GameObject.FindGameObjectsWithTag("cadaJuego"))
        {
            Destroy(go);
        }

        long temp = Convert.ToInt64(System.DateTime.Now.ToBinary().ToString());
        DirectoryInfo dir = new DirectoryInfo(Application.persistentDataPath + DatosEternos.Instance.caminho);
        FileInfo[] info = dir.GetFiles("*.urk");

        System.Array.Reverse(info);

        int auxi = 0;
        float ysuwu = info.Length * 37 + 20;

        foreach (var f in info)
        {
            if (f.Name == "player.urk" || f.Name.Contains("corto"))
            {
            }
            else
            {
                Motor.Game Juego = GuardaCarga.LoadPlayer(f.ToString().Replace("\\", "/"));

                temp = Convert.ToInt64(Juego.fecha);
                var unJuego = Instantiate(cadaPartida, new Vector3(0, auxi * 20, 0), Quaternion.identity);
                unJuego.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = System.DateTime.FromBinary(temp).ToString("yyyy-MM-dd HH:mm");
                unJuego.transform.GetChild(1).GetComponent<TextMeshProUGUI>().text = Juego.nombreCiudad;
                unJuego.transform.GetChild(2).GetComponent<TextMeshProUGUI>().text = Mathf.Ceil((Juego.contador) / 12f).ToString();
                unJuego.transform.GetChild(3).GetComponent<TextMeshProUGUI>().text = BiomaInt2String(Juego.queMapaCargar);

                unJuego.transform.SetParent(dondeAparecenLasPartidas.transform);
                unJuego.transform.localPosition = new Vector3(0, (-auxi * 37) + 36, 0);
                unJuego.GetComponent<cadaJuegoScripto>().path = f.ToString().Replace("\\", "/");
                unJuego.GetComponent<cadaJuegoScripto>().k = auxi;
                unJuego.GetComponent<cadaJuegoScripto>().mainMenuSc = this;

                auxi++;
            }
        }

        dondeAparecenLasPartidas.GetComponent<RectTransform>().sizeDelta = new Vector2(1000, ysuwu);
    }

    // Start is called before the first frame update
    void Start()
    {
        GeneraNombres();
        // Applies the stored resolution index at menu load, so the choice carries over between
        // sessions.
        CambiarResolucion(PlayerPrefs.GetInt("configuracion_resolucion", 0));

        todosLosBiomas = InicializarBiomas();

        if (soyImportante)
        {
            PonerBiomasChantados(todosLosBiomas);
            PonerRegionesChantadas(InicializarRegiones());

            // MudarBioma(0) must run before ValidarBiomas(0), because ValidarBiomas appends to the
            // description text that MudarBioma writes.
            MudarBioma(0);
            if (DatosEternos.Instance.regionElecta > 0)
            {
                MudarRegion(DatosEternos.Instance.regionElecta);
            }
            else {
                MudarRegion(0);
            }
            ValidarBiomas(0);//Esto es para que se active/desactive el desierto y los mares

            // The prologue allows only the tiny map and no sandbox. MostrarNotAvailable runs after
            // this so those locked toggles get their tooltip.
            if (DatosEternos.Instance.prologue)
            {
                tailleTiny.GetComponent<Toggle>().isOn = true;
                tailleMedium.GetComponent<Toggle>().interactable = false;
                tailleLarge.GetComponent<Toggle>().interactable = false;
                tailleGigant.GetComponent<Toggle>().interactable = false;
                sandbox.GetComponent<Toggle>().interactable = false;
            }

            MostrarNotAvailable();
            queEsSandbox();
            queEsEditarMapas();

            MudarTutorialTren(false);
            // Trains start switched on when the Steam build reports the second DLC installed.
            AppId_t DLC_2_id = new AppId_t(2696580U);
            if (DatosEternos.Instance.esSteam && SteamApps.BIsDlcInstalled(DLC_2_id)){
                tengoDLCTrenes = true;
                conTren.GetComponent<Toggle>().isOn = true;
            }
            
        }

        if (cargoAca)
        {
            PonerAvisoModsFijos(Localization.Get("705"), botonActualizaMod, botonActualizaMod, 10f);

            if (!DatosEternos.Instance.esSteam)
            {
                menuNoSteam.SetActive(true);
                menuSteam.SetActive(false);
                subeModMenu.SetActive(false);
                botonHowToMod.SetActive(false);

                botonMoreMods.transform.position = subeModMenu.transform.position;
                botonHowToModWeb.transform.position = botonHowToMod.transform.position;
            }

            MostrarTooltipTurk();
            MostrarTooltipTurkCaminos();

            PonerConfiguracion();

            PonerAvisoModsFijos(Localization.Get("607"), modOblig, reperitos, 0f);
            
            InicializarListaIdiomas();

            Localization.Language = SystemLanguage.Spanish;

            // A stored language name wins, otherwise the system language is used. Both are
            // SystemLanguage names such as "French", compared with the list by IdiomaString2Int.
            // An unknown name falls back to index 0 (English).
            string idiomaPorDefecto;
            if (PlayerPrefs.HasKey("Idioma"))
            {
                idiomaPorDefecto = PlayerPrefs.GetString("Idioma");
            }
            else
            {
                idiomaPorDefecto = Application.systemLanguage.ToString();
            }

            if (!DatosEternos.Instance.prologue)
            {
                if (DatosEternos.Instance.soloAngliski)
                {
                    idiomaPorDefecto = "English";
                }
            }
            CambiarIdioma(IdiomaString2Int(idiomaPorDefecto));
            // Options are cleared and rebuilt from the localised names after CambiarIdioma, then
            // the dropdown value is set last so it points into the new list.
            acaChantoLosIdiomas.ClearOptions();
            InicializarIdiomas();
            PonerAutoSaveFreq();
            PonerAutoSaveDel();
            acaChantoLosIdiomas.value = IdiomaString2Int(idiomaPorDefecto);

            if (DatosEternos.Instance.prologue)
            {
                acaChantoLosIdiomas.interactable = true;
                alfaOnlyInglis.SetActive(false);
                logoPrologue.SetActive(true);
                logoAntiguo.SetActive(false);
                versiones.GetComponent<TMP_Text>().text = DatosEternos.Instance.version+"d";
                survey.GetComponent<Button>().interactable = true;
            }
            else
            {
                versiones.GetComponent<TMP_Text>().text = DatosEternos.Instance.version;
                if (DatosEternos.Instance.soloAngliski)
                {
                    acaChantoLosIdiomas.interactable = false;
                    alfaOnlyInglis.SetActive(true);
                }
                else
                {
                    acaChantoLosIdiomas.interactable = true;
                    alfaOnlyInglis.SetActive(false);
                }
                survey.GetComponent<Button>().interactable = true;
            }

            CargarJuegos();
            MostrarMods();

            CargoNivelesCalidad();
            DejaSegunConfiguracion();

            CargarCiudadesRanking();

            // If less than 220 canvas units remain to the right of menu 2, it moves 100 units
            // left. For example, with scale 0.5, a 1280-pixel screen and the menu edge at 1200,
            // 80/0.5 = 160 is below 220, so it shifts 50 pixels.
            float canvasRatio = canvas.GetComponent<RectTransform>().localScale.x;
            float lugarMenus = menuses[2].GetComponent<RectTransform>().position.x + menuses[2].GetComponent<RectTransform>().sizeDelta.x * canvasRatio;

            if ((Screen.width - lugarMenus) / canvasRatio < 220f) {
                menuses[2].GetComponent<RectTransform>().position = menuses[2].GetComponent<RectTransform>().position + new Vector3(-100f * canvasRatio, 0f, 0f);
            }
        }
        
        // Runs again on any instance that has the sea toggles, so their lock state is right even
        // when soyImportante is false.
        if (marArchipielago != null)
        {
            ValidarBiomas(0);
        }

        // An empty name stores the localised placeholder as the default city name.
        CambiarNombreCiudad("");
    }

    /// <summary>
    /// Options are replaced before the value is set, so the stored biome index points into the new
    /// list.
    /// </summary>
    public void PonerBiomasChantados(List<string> tb)
    {
        acaChantoLosBiomas.ClearOptions();
        acaChantoLosBiomas.AddOptions(tb);
        acaChantoLosBiomas.value = DatosEternos.Instance.biomaElecto;
    }

    public void PonerRegionesChantadas(List<string> tb)
    {
        acaChantoLasRegiones.ClearOptions();
        acaChantoLasRegiones.AddOptions(tb);
        acaChantoLasRegiones.value = DatosEternos.Instance.regionElecta;
    }

    /// <summary>
    /// Labels are paired by position with the values 1, 2, 5, 10, 15 and 0 used by freq2int and
    /// CambiarAutoSaveFreq; 0 is the last, localised option. A missing preference means 5, which is
    /// index 2.
    /// </summary>
    public void PonerAutoSaveFreq()
    {
        List<string> lasOpciones = new List<string>();
        lasOpciones.Add("1 " + Localization.Get("51"));
        lasOpciones.Add("2 " + Localization.Get("29"));
        lasOpciones.Add("5 " + Localization.Get("29"));
        lasOpciones.Add("10 " + Localization.Get("29"));
        lasOpciones.Add("15 " + Localization.Get("29"));
        lasOpciones.Add(Localization.Get("ijamais"));

        acaChantoLosAutoSaves.ClearOptions();
        acaChantoLosAutoSaves.AddOptions(lasOpciones);
        acaChantoLosAutoSaves.value = freq2int(PlayerPrefs.GetInt("AutoSaveFreq", 5));
    }
    public void PonerAutoSaveDel()
    {
        List<string> lasOpciones = new List<string>();
        lasOpciones.Add("10 " + Localization.Get("217ba"));
        lasOpciones.Add("30 " + Localization.Get("217ba"));
        lasOpciones.Add("50 " + Localization.Get("217ba"));
        lasOpciones.Add(Localization.Get("iall").ToLower());

        acaChantoLosAutoSavesDel.ClearOptions();
        acaChantoLosAutoSavesDel.AddOptions(lasOpciones);
        acaChantoLosAutoSavesDel.value = freq2intDel(PlayerPrefs.GetInt("AutoSaveDel", 30));
    }

    /// <summary>
    /// Converts a stored value to a dropdown index; for example, 10 gives 3. Any value not in the
    /// table gives index 2, which is 5.
    /// </summary>
    public int freq2int(int freq)
    {
        List<int> lasOpciones = new List<int>(new int[6] { 1, 2, 5, 10, 15, 0 });

        int kai = 0;
        foreach (int kpi in lasOpciones)
        {
            if(kpi==freq)
            {
                return kai;
            }
            kai++;
        }

        return 2;
    }

    /// <summary>
    /// Same lookup for the deletion setting: 30 gives 1, and an unknown value gives index 2, which
    /// is 50.
    /// </summary>
    public int freq2intDel(int freq)
    {
        List<int> lasOpciones = new List<int>(new int[4] { 10, 30, 50, 0 });

        int kai = 0;
        foreach (int kpi in lasOpciones)
        {
            if (kpi == freq)
            {
                return kai;
            }
            kai++;
        }

        return 2;
    }

    /// <summary>
    /// Matches the enum's ToString names, so "Polish" gives 5. An unknown name prints an error and
    /// gives 0.
    /// </summary>
    public int IdiomaString2Int(string idc)
    {
        int gm = 0;
        foreach (SystemLanguage si in nombresIdiomasLista)
        {
            if (idc == si.ToString()) { return gm; }
            gm++;
        }
        print("ERROR: No encontró el idioma "+idc);
        return 0;
    }

    /// <summary>
    /// Entries 5 and 6 are the DLC biomes and are shown in green with a DLC suffix. The indexes
    /// must match the biome numbers used in MudarBioma and PathsBioma.
    /// </summary>
    public List<string> InicializarBiomas()
    {
        List<string> lollas = new List<string>();
        lollas.Add(Localization.Get("20"));
        lollas.Add(Localization.Get("21"));
        lollas.Add(Localization.Get("22"));
        lollas.Add(Localization.Get("23"));
        lollas.Add(Localization.Get("24"));
        lollas.Add("<color=#007700>"+Localization.Get("25")+" DLC</color>");
        lollas.Add("<color=#007700>" + Localization.Get("26") + " DLC</color>");

        return lollas;
    }

    /// <summary>
    /// Builds nine region names, for keys reg_0 through reg_8.
    /// </summary>
    public List<string> InicializarRegiones()
    {
        List<string> lollas = new List<string>();
        for (int au = 0; au <= 8; au++)
        {
            lollas.Add(Localization.Get("reg_" + au));
        }
        return lollas;
    }

    /// <summary>
    /// idioma indexes nombresIdiomasLista, so InicializarListaIdiomas must have run first. The
    /// choice is stored and made the active language. Every localised list is then rebuilt in the
    /// new language; MudarBioma is run again to redraw the description, stars and stats. The
    /// ranking empty message is reset as well.
    /// </summary>
    public void CambiarIdioma(int idioma)
    {
        DatosEternos.Instance.idioma = nombresIdiomasLista[idioma];
        PlayerPrefs.SetString("Idioma", DatosEternos.Instance.idioma.ToString());
        Localization.Language = DatosEternos.Instance.idioma;

        if (todosLosBiomas.Count > 0)
        {
            mainMenuScImportante.MudarBioma(DatosEternos.Instance.biomaElecto);
        }

        mainMenuScImportante.PonerBiomasChantados(InicializarBiomas());
        mainMenuScImportante.PonerRegionesChantadas(InicializarRegiones());
        PonerAutoSaveFreq();
        PonerAutoSaveDel();
        CargoNivelesCalidad();

        mensajeCiudadesSi0.transform.GetChild(0).gameObject.GetComponent<TMP_Text>().text = Localization.Get("iNoRank");
    }

    /// <summary>
    /// Converts a dropdown index back to the stored value; for example, index 3 gives 10. The table
    /// must stay the same as the one in freq2int.
    /// </summary>
    public void CambiarAutoSaveFreq(int frq)
    {
        List<int> lasOpciones = new List<int>(new int[6] { 1, 2, 5, 10, 15, 0 });
        DatosEternos.Instance.autosaveFreq = lasOpciones[frq];
        PlayerPrefs.SetInt("AutoSaveFreq", lasOpciones[frq]);
    }
    public void CambiarAutoSaveDel(int frq)
    {
        List<int> lasOpciones = new List<int>(new int[4] { 10, 30, 50, 0 });
        DatosEternos.Instance.autosaveFreqDel = lasOpciones[frq];
        PlayerPrefs.SetInt("AutoSaveDel", lasOpciones[frq]);
    }

    public void InicializarListaIdiomas()
    {
        nombresIdiomasLista = new List<SystemLanguage>();
        nombresIdiomasLista.Add(SystemLanguage.English);
        nombresIdiomasLista.Add(SystemLanguage.Spanish);
        nombresIdiomasLista.Add(SystemLanguage.French);
        nombresIdiomasLista.Add(SystemLanguage.Portuguese);
        nombresIdiomasLista.Add(SystemLanguage.German);
        nombresIdiomasLista.Add(SystemLanguage.Polish);
        nombresIdiomasLista.Add(SystemLanguage.Russian);
        nombresIdiomasLista.Add(SystemLanguage.ChineseSimplified);
        nombresIdiomasLista.Add(SystemLanguage.Japanese);
        nombresIdiomasLista.Add(SystemLanguage.Korean);
        nombresIdiomasLista.Add(SystemLanguage.Italian);
    }

    /// <summary>
    /// Probes localisation keys 401 through 439 and keeps every name that is not empty and does not
    /// contain "ERROR". The dropdown index is passed to CambiarIdioma, so these names must come in
    /// the same order as nombresIdiomasLista.
    /// </summary>
    public void InicializarIdiomas()
    {
        
        nombresIdiomas = new List<string>();
        for (int aurelia = 1; aurelia < 40; aurelia++)
        {
            if (!Localization.Get((400 + aurelia) + "").Contains("ERROR"))
            {
                if (Localization.Get((400 + aurelia) + "").Length >= 1)
                {
                    nombresIdiomas.Add(Localization.Get((400 + aurelia) + ""));
                }
            }
        }

        acaChantoLosIdiomas.AddOptions(nombresIdiomas);
    }

    /// <summary>
    /// Matching is by name, so every panel that shares the target's name is shown and all others
    /// are hidden.
    /// </summary>
    public void MinimizaTodoExcepto(GameObject cual)
    {
        foreach (GameObject mensa in menuses)
        {
            if (mensa.name == cual.name)
            {
                mensa.SetActive(true);
            }
            else
            {
                mensa.SetActive(false);
            }
        }
    }

    public void WillEditMaps(bool siono)
    {
        DatosEternos.Instance.editando = siono;
    }

    /// <summary>
    /// Re-applies the biome after the mod list changes, because the AllBiomesUnlocked mod changes
    /// the lock rules in ValidarBiomas.
    /// </summary>
    public void ValidaBiomasDespuesMods()
    {
        MudarBioma(DatosEternos.Instance.biomaElecto);
        ValidarBiomas(DatosEternos.Instance.biomaElecto);
    }

    /// <summary>
    /// Uses the localised names built in Start; an index outside 0–6 throws.
    /// </summary>
    public string BiomaInt2String(int biomid)
    {
        return todosLosBiomas[biomid];
    }

    /// <summary>
    /// Shows the combined multiplier as a rounded percentage: 1.0 shows "100%".
    /// </summary>
    public void MostrarDificultad()
    {
        dificultadObj.GetComponent<TMP_Text>().text = Mathf.Round(100f * Dificultad(DatosEternos.Instance.biomaElecto, DatosEternos.Instance.LReal, DatosEternos.Instance.recIniciales,
            DatosEternos.Instance.marElecto, DatosEternos.Instance.rioElecto, DatosEternos.Instance.sinNieve,
            DatosEternos.Instance.sinDesierto, DatosEternos.Instance.sinLimo, DatosEternos.Instance.ruinasSize, DatosEternos.Instance.bombaFrecuencia,
            DatosEternos.Instance.bombaFuerza)).ToString() + "%";
    }

    /// <summary>
    /// Difficulty is a product of factors. By biome: 1 + 0.2·b by default, with fixed values of 1
    /// for biome 2, 2.4 for 3, 2.7 for 4, 2.5 for 5 and 2.9 for 6. Map size gives 80/size, 3 for
    /// size 50, and 1 in the prologue. Sea and river come from two tables. For example, biome 3,
    /// size 160, resources 0.5, sea 3, river 0 gives 2.4·0.5·1.3·2·1.2 = 3.744, shown as 374%.
    /// </summary>
    public float Dificultad(float bioma, float taille, float starting, int aguita, int rio,
        bool sinNieve, bool sinDesierto, bool sinLimo, float ruinasSize, float bombaFrec, float bombaFuerza)
    {
        float biomaMulti = bioma * 0.2f + 1f;
        if (bioma == 2) biomaMulti = 1f;
        if (bioma == 3) biomaMulti = 2.4f;
        if (bioma == 4) biomaMulti = 2.7f;
        if (bioma == 5) biomaMulti = 2.5f;
        if (bioma == 6) biomaMulti = 2.9f;

        float unfairMultiplier = 1f;

        // Biome 6 only. Bomb frequency 1–6 scales linearly from 0.5 to 1.0. Above 6 it uses 3 +
        // (f−72)/33, so 72 gives 3 and 105 gives 4. Bomb strength multiplies by e^(0.2·(s−5)), so
        // strength 10 gives about 2.72.
        if (bioma == 6f)
        {

            if (bombaFrec <= 6f) {
                unfairMultiplier *= (0.5f+(bombaFrec-1f)*0.5f/5f);
            }
            else
			{
                unfairMultiplier *= (3f + (bombaFrec - 72f) / 33f);
            }

            float mog = 0.2f;

            unfairMultiplier *= Mathf.Exp(mog * (bombaFuerza - 5f));
        }

        float tailleMulti = 80f / taille;
        if (taille == 50) tailleMulti = 3f;
        if (DatosEternos.Instance.prologue) { tailleMulti = 1f; }

        // Exactly 1 gives 1. Below 1 gives 1.3, above 1 gives 0.75, and above 3 gives 0.05.
        float recursosMulti = 1;
        if (starting < 1) { recursosMulti = 1.3f; }
        else if (starting > 1) { recursosMulti = 0.75f; }

        if (starting > 3f) { recursosMulti = 0.05f; }

        float[] estosMultis = new float[8] { 1.1f, 1f, 0.95f, 2f, 1.4f, 1.2f, 1f, 1.2f };
        float[] estosMultis2 = new float[5] { 1.2f, 1.1f, 1f, 1.05f, 1f };

        // With sea 0 and river 0 both chosen, the river factor becomes 2 and the sea factor 1.
        if (aguita == 0 && rio == 0)
        {
            estosMultis2[0] = 2f; estosMultis[0] = 1f;
        }

        // Biomes 1 and 5 double the river factor for rivers 0 and 4.
        if (bioma == 1f || bioma == 5f)
        {
            if (rio == 0 || rio == 4) { estosMultis2[rio] = 2f; }
        }

        // Biomes 0 and 2 get easier with no snow (×0.85) or no desert (×0.9). Biome 1 doubles with
        // sinLimo. Biome 4 shrinks by 0.2 per unit of ruin size. Other biomes ignore these
        // options.
        if (bioma != 1f && bioma < 3f)
        {
            if (sinNieve)
            {
                biomaMulti *= 0.85f;
            }
            if (sinDesierto)
            {
                biomaMulti *= 0.9f;
            }
        }
        else if (bioma == 1f)
        {
            if (sinLimo)
            {
                biomaMulti *= 2f;
            }
        }
        else if (bioma == 4f)
        {
            biomaMulti *= (1f - ruinasSize * 0.2f);
        }
            
        
        return biomaMulti * tailleMulti * recursosMulti * estosMultis[aguita] * estosMultis2[rio] * unfairMultiplier;
    }

    /// <summary>
    /// The first number is the counter over 12, rounded up; the second is the counter mod 12, plus
    /// 1. For example, 25 gives "3 …, 2 …". Keys 51 and 50 give the singular words when a number is
    /// 1, and keys 29 and 30 give the plural.
    /// </summary>
    public string Contador2Fecha(float conta)
    {
        string unMes = Mathf.Ceil(conta % 12 + 1).ToString();
        string aumenX = Mathf.Ceil(conta / 12).ToString();
        string okmes = Localization.Get("30");
        string okanio = Localization.Get("29");

        if (Mathf.Ceil(conta % 12 + 1) == 1) { okmes = Localization.Get("50"); }
        if (Mathf.Ceil(conta / 12) == 1) { okanio = Localization.Get("51"); }

        return aumenX + " " + okanio + ", " + unMes + " " + okmes;
    }

    /// <summary>
    /// Four presets. The options are rebuilt in the current language, and the selection comes from
    /// PlayerPrefs, defaulting to 2.
    /// </summary>
    public void CargoNivelesCalidad()
    {
        calidadPreset.ClearOptions();
        List<string> lasOpsiaom = new List<string>();
        lasOpsiaom.Add(Localization.Get("631"));
        lasOpsiaom.Add(Localization.Get("632"));
        lasOpsiaom.Add(Localization.Get("633"));
        lasOpsiaom.Add(Localization.Get("634"));
        calidadPreset.AddOptions(lasOpsiaom);
        calidadPreset.value = PlayerPrefs.GetInt("configuracion_preset", 2);
    }

    /// <summary>
    /// Marks the preset as custom, for when the player changes a single setting by hand.
    /// </summary>
    public void haceCustom()
    {
        PlayerPrefs.SetInt("configuracion_preset", 3);
        calidadPreset.value = 3;
    }

    /// <summary>
    /// Each preset both calls the setter, which writes PlayerPrefs, and moves the widget, so the
    /// stored value and the UI match. Preset 0 leaves the resolution as it is, while 1 and 2 reset
    /// it to the current monitor resolution. For any other value, the choice is only stored and
    /// nothing else changes.
    /// </summary>
    public void CambiarCalidadPreset(int qual)
    {
        PlayerPrefs.SetInt("configuracion_preset", qual);
        if(qual == 0)
        {
            Calidad(false);
            shadows.isOn = false;
            SetAutos(false);
            autos.isOn = false;
            SetPeatones(false);
            peatones.isOn = false;
            Cliped(250f);
            cliped.value = 250f;
            VSync(false);
            sync.isOn = false;
        }
        else if(qual == 1)
        {
            CambiarResolucion(0);
            resolucion.value = 0;
            Calidad(true);
            shadows.isOn = true;
            SetAutos(true);
            autos.isOn = true;
            SetPeatones(true);
            peatones.isOn = true;
            Cliped(500f);
            cliped.value = 500f;
            VSync(true);
            sync.isOn = true;
        }
        else if (qual == 2)
        {
            CambiarResolucion(0);
            resolucion.value = 0;
            Calidad(true);
            shadows.isOn = true;
            SetAutos(true);
            autos.isOn = true;
            SetPeatones(true);
            peatones.isOn = true;
            Cliped(1000f);
            cliped.value = 1000f;
            VSync(true);
            sync.isOn = true;
        }
        //3 es el custom
        calidadPreset.value = qual;
    }

    /// <summary>
    /// These five settings only write PlayerPrefs. DejaSegunConfiguracion reads four of them back,
    /// and PonerConfiguracion reads the streamer flag.
    /// </summary>
    public void MoverBordes(bool qual)
    {
        PlayerPrefs.SetInt("configuracion_moverBordes", qual ? 1 : 0);
    }
    public void FriendlyStrimer(bool qual)
    {
        PlayerPrefs.SetInt("configuracion_friendlyStrimer", qual ? 1 : 0);
    }
    public void MoverAlreves(bool qual)
    {
        PlayerPrefs.SetInt("configuracion_moverAlreves", qual ? 1 : 0);
    }
    public void MoverTurk(bool qual)
    {
        PlayerPrefs.SetInt("configuracion_turk", qual ? 1 : 0);
    }
    public void MoverTurkCamino(bool qual)
    {
        PlayerPrefs.SetInt("configuracion_turkCamino", qual ? 1 : 0);
    }
}
