/*
 * Drives the setup of a grid-based city map and its scene. Awake reads the shared DatosEternos
 * singleton and PlayerPrefs to fix the map size, language, timer steps, debug flags and the
 * initial sun, night and fog state. Start applies saved graphics, camera and audio settings. It
 * then either loads a saved game or builds a fresh map through Init, and finally adjusts menus and
 * timers for the chosen biome and for map editing. Init clears the grid and rebuilds it either
 * from random generation or from a loaded Game. ConstruirNaturaleza places pre-built structures
 * for two particular chosen biomes and uses TengoEspacioYBioma to test footprints. FixedUpdate
 * hides the save notices once their deadline has passed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using TMPro;
using SpiffyBit.Localization;

public partial class Motor : MonoBehaviour
{
    //BOOLEANOS PARA PREVER "HAKERS"

    public bool gratis = false;//precios invariables, pero tiempo sigue en su lugar
    /// <summary>
    /// Awake resets this flag and gratis to false whatever the Inspector holds. Start later sets
    /// both to true when the city name matches one of two fixed names (compared in lower case) or
    /// when DatosEternos.recIniciales is above 3.
    /// </summary>
    public bool todoDesbloqueado = false;//desbloquea todo sin tener que alcanzar las estrellitas
    public bool todoPreDesbloqueado; //la mitad de cosas, no todo
    public bool mueveConBordes = false; //permite mover la imagen del mapa con el mouse sobre los bordes de la pantalla
    public bool mostrarProbando = false; //muestro las construcciones múltiples durante un camino en construcción
    /// <summary>
    /// Awake resets this and the other debug flags above to false, so an Inspector value does not
    /// survive into play.
    /// </summary>
    public bool satisfaceTodo = false; //no cuelgan los habitantes, no necesitan nada nunca (por ahora, comida, agua, EEmple, serv social, mall)
    public bool conSonido = false;

    public GameObject alerta; //"pin" para mostrar edificios con algún problema

    //VEHICULOS
    public GameObject VehiculoObj; //Prefab de peatones
    public GameObject TrenObj; //Prefab del tren

    //TAMAÑO DEL MAPA
    public int L; //tamaño del mapa (cuadrado)
    /// <summary>
    /// Drawn in Start from Random.Range(-1000f, 1000f), so each run gets a different noise offset.
    /// </summary>
    private float semilla; //para el perlin noise de las alturas de las casillas
    /// <summary>
    /// Awake fixes this at 4.
    /// </summary>
    public float escala; //la altura promedio de las casillas

    //CONTROLESCRIPT
    public Control ControlSc; //le mando órdenes al Control

    public Inicializar InicSc; //le manda al Inicializar, creo

    public Dictionary<string, List<List<int>>> caminos2figura;
    public Dictionary<string, List<int>> agua2figura;

    //MATRIZ CON EL MAPA
    public EscaqueClass[,] mapa; //la matriz con el mapa, apunta a cada Quad para cambiar su material

    //CONTADORES globales y UPDATES
    public bool haConstruidoUnCamino; //para optimizar y hacer updates solo cuando construís un camino
    public int caminoReali; //la ultima pos del vector que dibujaste
    public int caminoRealj;

    public float nextActionTime; //es el próximo contador en que updatea

    public float nextActionTimeMuestra; //próximo contador en que updatea cuadrado muestra (la variable que puede ser el próximo) edificio

    /// <summary>
    /// Awake sets this to 10 and copies it into stepInicial, so stepInicial keeps the starting
    /// length if step is changed later.
    /// </summary>
    public float step; //la duación de cada step del contador
    public float stepInicial;
    public float stepMuestra;

    public float stepConectividad;

    public float stepSol;

    public float stepMM;

    public float stepChincol;

    public float nextActionTimeActualizaciones; //próximo contador en que updatea los recursos (construcciones, natur, peatones)
    public float nextActionTimeConectividad; //próximo contador en que percola transporte (si haceFalta)
    public float nextActionTimeSol;//próximo contador en que updatea el sol
    public float nextActionMM;//próximo contador en que updatea el icono de minimap cuando muestro edificio
    public float nextActionChincol;

    public float stepActualizaciones; //cada cuanto updatea
    public List<int[]> ordenActualizacion;

    public int primero; //la pos de ordenActualizacion[] donde empezar a updatear, se mueve en 1 cada step.

    /// <summary>
    /// Scaled in Awake by map area relative to an 80×80 map; see the computation there.
    /// </summary>
    public float escaquesPorTurno = 1; //cuantos escaques updatea por turno

    public float escaquesPorTurnoInicial = 1;


    //PAUSE
    private bool empezamos; //el primer apretón de EMPEZAR
    private bool empezamosDespues;
    public bool estaPausado;

    /// <summary>
    /// Awake sets this to 0.1.
    /// </summary>
    private float probaAparezcaAuto; //las primeras salidas, se aumenta un poco la probabilidad

    public float minimoTrabajoTasa;
    public float edadMinimaParaExplotar;

    public bool puseBotonesUnaVez;

    public GameObject MenuPausa; //lo llamo de la escena

    public PauseMenu PauseSc;

    public GameObject mensajeGuardado; //mensajito de juego guardado
    /// <summary>
    /// FixedUpdate compares this against Time.realtimeSinceStartup and then sets it to positive
    /// infinity, so the notices are hidden only once per deadline.
    /// </summary>
    public float cuandoEliminaMG; //cuándo apagar el mensaje de juego guardado

    public string recursoFaltanteAcumulable;

    //POST-PROCESO
    public GameObject postProcesoGO;

    //VERSIONAMIENTO
    public bool versionAntigua;

    //PARA ACTUALIZAR VERSIONES
    public GameObject MusicaObj;
    public GameObject Listeneros;
    public GameObject Chincol;

    public float poblacionAntes;
    public float alturaAntes;

    //TRENCITO
    public GameObject chincolMovil; //Prefab
    public List<int> sinModelos; //los edificios a los que no les quiero poner chinchines

    //NOCHEEE!

    public bool noche;
    public GameObject luzSolar;
    public GameObject luzLunar;
    /// <summary>
    /// Awake starts the day at hour 9 with noche false.
    /// </summary>
    public float horaDia;
    public Light DirectionalLight;
    public Gradient AmbientColor;
    public Gradient ColorFondo;
    public Gradient transicionNoche;
    public Gradient ColorFog;
    public bool prendi0;
    public bool prendi1;
    public bool prendi2;

    public GameObject Ecliptica;
    /// <summary>
    /// Captured from Ecliptica in Awake before ActualizarSol(0) runs, so it records the rotation
    /// the scene was authored with.
    /// </summary>
    public Vector3 rotacionInicial;

    public Sprite luzPausada;
    public Sprite luzPley;

    public GameObject cuadroMiniMapa;
    public GameObject circulo;
    /// <summary>
    /// Awake sets this to 200.
    /// </summary>
    public float TailleMiniMap;

    public float recargaPolitica;
    public int nivelPoliticas;

    public string pathTipo;
    /// <summary>
    /// A fresh game in Start sets this to 0 and pathTipo to an empty string; the loading branch
    /// leaves both to LoadPlayer.
    /// </summary>
    public int pathEstrellas;

    public bool prologue;
    /// <summary>
    /// Awake sets this to 2500.
    /// </summary>
    public float poblacionLimite;
    public bool gameOver;
    public GameObject showAllBuildings;

    public TMP_Dropdown acaChantoLosIdiomas;
    public GameObject alfaOnlyInglis;
    public bool mostrar;
    public SteamTest streamTest;
    public GameObject[] Rotadores;

    //AUTOGUARDADO
    public int autoSaveCada;
    /// <summary>
    /// Set at the end of Start's load-or-create branch. For a loaded game it therefore holds the
    /// saved counter rather than 0.
    /// </summary>
    private float empeceContador;
    public GameObject mensajeAutoGuardado;
    public TMP_Dropdown acaChantoLosAutoSaves;
    public TMP_Dropdown acaChantoLosAutoSavesDel;

    //CONFIGURACION
    public bool verPeatones;
    public bool verAutos;
    public bool verAlertas;
    public bool fijarColorFog;
    public Toggle windowed;
    public Toggle shadows;
    public Toggle fog;
    public Toggle fov;
    public Toggle autos;
    public Toggle peatones;
    public Toggle sync;
    public Toggle alertas;
    public Toggle fijarColor;
    public Dropdown fpslimiter;
    public Dropdown resolucion;
    public Slider cliped;
    public Slider fogDensity;
    public Slider fovDistance;
    public Slider fovApertura;
    public Slider fovLenght;
    public Slider fuente;
    public TMP_InputField colorFog;
    public Dropdown calidadPreset;
    public Toggle mueveBordes;
    public Toggle mueveAlreves;
    public Toggle mueveTurk;
    public Toggle mueveTurkCaminos;
    /// <summary>
    /// Start picks Confined when edge scrolling is enabled and None otherwise, then applies it to
    /// Cursor.lockState.
    /// </summary>
    public CursorLockMode modoMaus;
    public bool turk;
    public bool caminoIrresponsable;
    public float fuenteAbsoluta;
    public bool fuenteModifica;

    //BOMBARDEO
    public bool bombing;
    public float stepBombing;
    public float nextActionTimeBombing;
    public GameObject[] bombs;
    public List<string> escaquesConstruidos;
    public int ultimaFuerzaBomba;

    public bool editaMapas;

    //TRENES
    public List<EstacionClase> estaciones;
    private bool[,] visited;
    public int trenesActivos;
    public int nCarrosProbando;


    private void Awake()
    {
        versionAntigua = false;

        // Without the singleton, the map falls back to 80 cells per side with Spanish
        // localization.
        if (DatosEternos.Instance == null)
        {
            this.L = 80;
            //Localization language
            Localization.Language = SystemLanguage.Spanish;
        }
        else
        {
            this.L = DatosEternos.Instance.LReal;
            Localization.Language = DatosEternos.Instance.idioma;
        }


        // When these PlayerPrefs keys are missing, the values default to 5 and 30.
        DatosEternos.Instance.autosaveFreq = PlayerPrefs.GetInt("AutoSaveFreq", 5);
        DatosEternos.Instance.autosaveFreqDel = PlayerPrefs.GetInt("AutoSaveDel", 30);
        
        this.autoSaveCada = DatosEternos.Instance.autosaveFreq;
        PonerAutoSaveFreq();
        PonerAutoSaveDel();
        this.escala = 4.0f;
        this.step = 10f; //tamaño del paso del contador, por si a alguien le toma demasiado tiempo o lo nece de otra forma
        this.stepActualizaciones = 5f;
        this.stepInicial = this.step;
        this.stepMuestra = 3f;
        this.stepConectividad = 10f;
        this.stepSol = 2f;
        this.stepMM = 2f;
        this.stepChincol = 2f;
        this.nextActionTime = 0.0f;
        this.nextActionTimeMuestra = 0.0f;
        this.nextActionTimeActualizaciones = 0.0f;
        this.nextActionTimeConectividad = 0.0f;
        this.nextActionTimeSol = 0.0f;
        this.nextActionMM = 0.0f;
        this.ultimaFuerzaBomba = 1;
        this.tiempoTransicion = 0.2f;

        tolerancia = 0.2f;
        probaAparezcaAuto = 0.1f;
        //Parámetro que cuenta para activar alerta por frustración
        frustracionMax = 2;

        trenesActivos = 0;



        // Control and Inicializar are looked up on this same GameObject, and PauseMenu on
        // MenuPausa. The calls into ControlSc further down Awake depend on this lookup coming
        // first.
        ControlSc = GetComponent<Control>();

        InicSc = GetComponent<Inicializar>();

        PauseSc = MenuPausa.GetComponent<PauseMenu>();

        // These settings are stored as integers; only 1 reads as true, and a missing key defaults
        // to 0.
        this.turk = (PlayerPrefs.GetInt("configuracion_turk", 0) == 1);
        this.caminoIrresponsable = (PlayerPrefs.GetInt("configuracion_turkCamino", 0) == 1);


        ControlSc.InicializarIdiomas();
        ControlSc.InicializarListaIdiomas();
        // Points the language dropdown at the index of the current language, converted from its
        // enum name.
        ControlSc.acaChantoLosIdiomas.value = ControlSc.IdiomaString2Int(DatosEternos.Instance.idioma.ToString());

        this.puseBotonesUnaVez = false;
        // Scales the cells updated per turn with map area: ceil(10·L²/6400). For example, L=80
        // gives 10, L=120 gives ceil(22.5)=23 and L=40 gives ceil(2.5)=3.
        this.escaquesPorTurno = (int)Mathf.Ceil(10f * this.L * this.L / (80 * 80));
        this.escaquesPorTurnoInicial = this.escaquesPorTurno;
        this.minimoTrabajoTasa = 5f;

        bombing = false;
        gratis = false;
        todoDesbloqueado = false;
        todoPreDesbloqueado = false;
        mueveConBordes = false;
        mostrarProbando = false;
        satisfaceTodo = false;
        conSonido = false;
        // Map-editing mode comes from the singleton; Start uses it to hide play panels and to
        // block bombing.
        editaMapas = DatosEternos.Instance.editando;
        ControlSc.tailleFuente = 1f;

        DatosEternos.Instance.mostrar = false;

        // Reads the prologue flag; if the singleton is absent, it assumes a prologue and prints an
        // error.
        if (DatosEternos.Instance != null)
        {
            this.prologue = DatosEternos.Instance.prologue;
        }
        else
        {
            this.prologue = true;
            print("ERROR: no estoy leyendo datos Eternos");
        }


        this.poblacionLimite = 2500; //cuando saltan lo sovietazos

        // Awake sets the patience values to 10 and 5 and the minimum age for exploding to 75.
        this.paciencia = 10f; //10.Mientras más escaques deje de tocar, más decrece la paciencia.
        this.pacienciaMostrar = 5; //5. La paciencia con la que se muestra un edificio, si es que nadie lo está mostrando
        this.edadMinimaParaExplotar = 75f;

        empezamos = false;
        empezamosDespues = false;
        haConstruidoUnCamino = false;
        estaPausado = false;
        gameOver = false;

        this.horaDia = 9f;
        this.noche = false;
        // Enables bombing as early as Awake for biome 6; Start repeats the check and also requires
        // that maps are not being edited.
        if (DatosEternos.Instance.biomaElecto==6)
        {
            bombing=true;
        }
        // Applies the daytime state (noche is false here) and turns occlusion off before the sun
        // is positioned.
        CambiarDiaNoche(noche);
        CambiarOclusion(false);

        this.rotacionInicial = Ecliptica.transform.eulerAngles;
        this.prendi0 = false;
        this.prendi1 = false;
        this.prendi2 = false;


        // Places the sun for step 0 after rotacionInicial has been captured.
        ActualizarSol(0);


        //minimapa2
        TailleMiniMap = 200; //en la vista del juego en sí.

        this.nivelPoliticas = 0;
        // The language dropdown stays usable in the prologue or when the game is not limited to
        // English; otherwise it is locked and the English-only notice is shown.
        if (DatosEternos.Instance.prologue || !DatosEternos.Instance.soloAngliski)
        {
            acaChantoLosIdiomas.interactable = true;
            alfaOnlyInglis.SetActive(false);
        }
        else
        {
            acaChantoLosIdiomas.interactable = false;
            alfaOnlyInglis.SetActive(true);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // Applies the saved configuration and tooltips before the individual settings below are
        // read back from PlayerPrefs.
        PonerConfiguracion();
        MostrarTooltipTurk();
        MostrarTooltipTurkCaminos();
        this.CargoNivelesCalidad();
        DatosEternos.Instance.mueveAlreves = (PlayerPrefs.GetInt("configuracion_moverAlreves", 0) == 1);
        DatosEternos.Instance.mueveBordes = (PlayerPrefs.GetInt("configuracion_moverBordes", 0) == 1);
        // With no saved values, the clip plane defaults to 1000 and fog density to 0.005.
        Camera.main.farClipPlane = PlayerPrefs.GetInt("configuracion_clip", 1000);
        RenderSettings.fogDensity = PlayerPrefs.GetFloat("configuracion_density", 0.005f);
        // The stored fog color is a hex string without '#', so the prefix is added here. If
        // parsing fails, the scene's fog color stays as it is.
        if (
            ColorUtility.TryParseHtmlString(("#" + PlayerPrefs.GetString("configuracion_fog_color", "C0D9D5")),
            out Color newCol))
        {
            RenderSettings.fogColor = newCol;
        }
        // Depth-of-field settings are taken from the post-process profile and filled with the
        // saved focus distance, aperture and focal length (defaults 10, 1.6 and 65).
        DepthOfField depthOfField;
        postProcesoGO.GetComponent<PostProcessVolume>().profile.TryGetSettings(out depthOfField);
        depthOfField.focusDistance.value = PlayerPrefs.GetFloat("configuracion_fov_distance", 10f);
        depthOfField.aperture.value = PlayerPrefs.GetFloat("configuracion_fov_apertura", 1.6f);
        depthOfField.focalLength.value = PlayerPrefs.GetFloat("configuracion_fov_lenght", 65f);
        // Missing keys give quality level 1, vSync 1 and a target frame rate of -1, which in Unity
        // means the platform default.
        QualitySettings.SetQualityLevel(PlayerPrefs.GetInt("configuracion_calidad", 1));
        verPeatones = (PlayerPrefs.GetInt("configuracion_peatones", 1) == 1);
        verAutos = (PlayerPrefs.GetInt("configuracion_autos", 1) == 1);
        verAlertas = (PlayerPrefs.GetInt("configuracion_alertas", 1) == 1);
        QualitySettings.vSyncCount = PlayerPrefs.GetInt("configuracion_vsync", 1);
        Application.targetFrameRate = PlayerPrefs.GetInt("configuracion_fpslimiter", -1);
        ControlSc.VerAlertas(ControlSc.airMode);
        fijarColorFog = (PlayerPrefs.GetInt("configuracion_fog_fijar_color", 0) == 1);
        DejaSegunConfiguracion();
        // Edge scrolling needs the cursor confined to the window; otherwise it is left free.
        if (DatosEternos.Instance.mueveBordes)
        {
            modoMaus = CursorLockMode.Confined;
        }
        else
        {
            modoMaus = CursorLockMode.None;
        }
        Cursor.lockState = modoMaus;

        // The volume defaults to 0.5 both when the key is absent and through GetFloat's own
        // default. The same applies to the music and master volumes below.
        float volume = 0.5f;
        if (PlayerPrefs.HasKey("Volumen"))
        {
            volume = PlayerPrefs.GetFloat("Volumen", 0.5f);
        }
        SetVolume(volume);

        float volumeM = 0.5f;
        if (PlayerPrefs.HasKey("VolumenMusica"))
        {
            volumeM = PlayerPrefs.GetFloat("VolumenMusica", 0.5f);
        }
        SetVolumeMusica(volumeM);

        float volumeMae = 0.5f;
        if (PlayerPrefs.HasKey("VolumenMaestro"))
        {
            volumeMae = PlayerPrefs.GetFloat("VolumenMaestro", 0.5f);
        }
        SetVolumeMaestro(volumeMae);

        // The station list is created before either LoadPlayer or Init runs.
        this.estaciones = new List<EstacionClase>();

        if (prologue)
        {
            showAllBuildings.SetActive(false);
        }

        ControlSc.AgregaMenuPolitica(this.nivelPoliticas);
        ControlSc.AgregaUrbepedia(true);
        // Seeds the height noise for this run and zeroes the game counter before the
        // load-or-create branch.
        semilla = UnityEngine.Random.Range(-1000f, 1000f);
        ControlSc.contador = 0;


        // A saved game is restored by LoadPlayer. Otherwise Init(null) generates a random map, and
        // the new-game defaults for trains, bombing time and path statistics are set.
        if (DatosEternos.Instance.estoyCargando)
        {
            LoadPlayer();
        }
        else
        {
            Init(null);
            DatosEternos.Instance.newRulesTrain = true;
            DatosEternos.Instance.punteada = false;
            nextActionTimeBombing = 0f;
            pathEstrellas = 0;
            pathTipo = "";
            ControlSc.PoneVariablesGlobales();
        }

        // The train tutorial replaces the default tutorial only when the singleton asks for it.
        if (DatosEternos.Instance.conTutorialTrenes)
        {
            InicSc.tutorial = InicSc.tutorialTrenes;
        }

        empeceContador = ControlSc.contador;

        //PONGO NOMBRE CIUDAD
        ControlSc.PonerNombre();

        // The null check must come before ToLower. Comparing the lowercased name makes the match
        // case-insensitive.
        if (DatosEternos.Instance.nombreCiudad != null)
        {
            if (DatosEternos.Instance.nombreCiudad.ToLower() == "rockgame" || DatosEternos.Instance.nombreCiudad.ToLower() == "probadorayuda")
            {
                gratis = true;
                todoDesbloqueado = true;
            }
        }

        if (DatosEternos.Instance.recIniciales > 3)
        {
            gratis = true;
            todoDesbloqueado = true;
        }

        // The bomb menu appears only for biome 6 outside map editing. Every other case hides it.
        if (DatosEternos.Instance.biomaElecto == 6 && !editaMapas)
        {
            bombing = true;
            ControlSc.menuBombas.SetActive(true);
        }
        else
        {
            ControlSc.menuBombas.SetActive(false);
        }

        // Outside editing, the editor menu is hidden. In editing, the resource, global-variable,
        // tutorial, time and day-night panels are hidden instead.
        if (!editaMapas)
        {
            ControlSc.menuEditor.SetActive(false);
        }
        else
        {
            ControlSc.fondoRecursos.SetActive(false);
            ControlSc.fondoVariablesGlobales.SetActive(false);
            ControlSc.fondoTutorial.SetActive(false);
            ControlSc.fondoTiempos.SetActive(false);
            ControlSc.CicloDiaNoche.SetActive(false);
        }
        ControlSc.AgregaPaths();

        InicSc.PonerFondo();

        // The water color is stored as hex without '#' and tinted onto the terrain's material.
        Color nuevoColorAgua;
        ColorUtility.TryParseHtmlString("#" + DatosEternos.Instance.colorAgua, out nuevoColorAgua);
        InicSc.terreno.GetComponent<MeshRenderer>().material.color = nuevoColorAgua;
        // The update order is computed only after the map exists, since it is taken over the grid
        // just built or loaded.
        ordenActualizacion = OrdenActualizacion();
        ControlSc.PoneCuadroRecursos();
        ControlSc.TextoRecursos2();
        ControlSc.TextoGlobales();
        ControlSc.actualizaTutorial(false);
        this.puseBotonesUnaVez = false;
        // Runs the star-based unlocks with true after the resource and tutorial panels are filled.
        DesbloqueaPorEstrellitas(true);
        stepBombing = ActualizaTiempoBombardeo();
        ControlSc.contamigos.text = Contador2Fecha(ControlSc.contador);
        // The tech and bomb countdowns are written only in bombing mode; otherwise those texts
        // keep their scene values.
        if (this.bombing)
        {
            ControlSc.timerTech.text = Contador2Fecha(ProximaSubidaTech());
            ControlSc.timerBomba.text = Contador2Fecha(ProximoBombardeo());
        }
    }

    /// <summary>
    /// Builds a new RecursosClass from every field of rec, so the returned object is distinct from
    /// the argument. Reassigning the parameter does not change the caller's reference.
    /// Reference-type fields such as SE_list are passed to the constructor as they are.
    /// </summary>
    public RecursosClass CopiarRecursoClass(RecursosClass rec)
    {
        rec = new RecursosClass(rec.nombre, rec.nombreCodigo, rec.recurso, rec.cantidad, rec.frecuenteOBolas, rec.valorFrecuencia1,
            rec.valorFrecuencia2, rec.indestructible, rec.fondo, rec.tapizar, rec.rebrota, rec.bioma, rec.color, rec.SE_list, rec.SE_probability
            , rec.rid, rec.hideEditor, rec.preview);
        return rec;
    }


    /// <summary>
    /// Funciones de control del juego
    /// </summary>
    /// <param name="juegoCargado"></param>
    public void Init(Game juegoCargado = null)
    {
        //PRINCIPIO SIEMPRE BORRANDO TODOO
        BorrarTodoElMapa();

        // A null game means random generation: an empty grid, water bodies, biome resources, then
        // ConstruirNaturaleza. A loaded game supplies biomes, fresh and salt water and resources
        // instead. ConstruirNaturaleza is not run for it, so any pre-placed structures must come
        // from the save itself.
        if (juegoCargado == null)
        {
            this.mapa = MapaVacioEscaques(L, null);
            //AGREGO RECURSOS EN MAPA POR BIOMAS
            CrearCuerposDeAgua(null, null);
            AgregarRecursosEnMapaBiomas(null);
            ConstruirNaturaleza();
        }
        else
        {
            this.mapa = MapaVacioEscaques(L, juegoCargado.biomasCargar);
            //este es más fiel al mapa original
            CrearCuerposDeAgua(juegoCargado.agua, juegoCargado.aguaSalada);

            //AGREGO RECURSOS EN MAPA POR BIOMAS
            AgregarRecursosEnMapaBiomas(juegoCargado);
        }
    }
    /// <summary>
    /// Only the corner cell (i, j) is checked for the biome, so it must be on the map. The
    /// radio×radio square then extends toward higher i and j and fails on any off-map cell, any
    /// water cell, or, with evitaConstrus, any cell whose tipoEsc is not the default. Example: (10,
    /// 10) with radio 2 checks (10,10), (10,11), (11,10) and (11,11). A radio of 0 or less skips
    /// the loops and returns true whenever the biome matches.
    /// </summary>
    public bool TengoEspacioYBioma(int i, int j, int bioma, int radio,bool evitaConstrus=false)
    {
        if (mapa[i, j].bioma != bioma)
        {
            return false;
        }
        for (int iloc = i; iloc < i + radio; iloc++)
        {
            for (int jloc = j; jloc < j + radio; jloc++)
            {
                if (Fuera(iloc, jloc))
                {
                    return false;
                }
                if (mapa[iloc, jloc].aguaBase)
                {
                    return false;
                }
                if (evitaConstrus && mapa[iloc,jloc].tipoEsc!=default(TipoEscaque))
                {
                    return false;
                }
            }
        }
        return true;
    }

    public void ConstruirNaturaleza()
    {
        // For biome 4, a first pass over every land cell fills biomes 42, 43, 45 and 46. A second
        // pass adds farm ruins in biome 44, and last comes a single abandoned nuclear plant with a
        // radioactive patch around it.
        if (DatosEternos.Instance.biomaElecto == 4)
        {
            int cid;
            EmplazamientoClass emplazamiento;
            for (int i = 0; i < L; i++)
            {
                for (int j = 0; j < L; j++)
                {
                    // Each land cell of biome 42 gets an abandoned road piece whose shape is
                    // chosen by CualCamino. Neighbouring road pieces are then refreshed so their
                    // shapes match the new one.
                    if (mapa[i, j].bioma == 42 && !mapa[i, j].aguaBase)
                    {
                        cid = cidString2int("caminoAbandonado");
                        int[] figura = CualCamino(i, j, ConstruccionesTodas[biomizarConstrus(ConstruccionesTodas[cid].noCod, i, j)].noCod, true);
                        emplazamiento = new EmplazamientoClass(figura[0], figura[1], 1f, 1f, 0f, 0f, 1, 1);
                        Construir(cid, i, j, emplazamiento, false, false, true);
                        ActualizaCaminosAdjyacentes(i, j);
                    }
                    if (mapa[i, j].bioma == 43 && !mapa[i, j].aguaBase)
                    {
                        float azar = UnityEngine.Random.value;
                        // The 2×2 candidates sit where both i%5 and j%5 are 1 or 3 (for example
                        // i=6 and j=8). There, a 40% roll plus a free 2×2 square of the same biome
                        // places a 2×2 house.
                        if (i % 5 == 1 || i % 5 == 3)
                        {
                            if (j % 5 == 1 || j % 5 == 3)
                            {
                                if (azar < 0.4f && TengoEspacioYBioma(i, j, 43, 2))
                                {
                                    cid = cidString2int("casaAbandonada2x2");
                                    emplazamiento = cid2figuraX(ConstruccionesTodas[cid].noCod, i, j, false, true);
                                    Construir(cid, i, j, emplazamiento, false, false, true);
                                }
                            }
                        }
                        // The same test is repeated with the same azar, so cells that passed the
                        // roll never get a 1×1 house, even if the 2×2 did not fit. Cells already
                        // covered by an earlier 2×2 have tipoEsc construccion or patio and are
                        // skipped. Example: a 2×2 at (6, 8) covers (6, 9), so (6, 9) gets no 1×1.
                        if (!((i % 5 == 1 || i % 5 == 3) && (j % 5 == 1 || j % 5 == 3) && azar < 0.4f))
                        {
                            if (mapa[i, j].tipoEsc != TipoEscaque.construccion && mapa[i, j].tipoEsc != TipoEscaque.patio)
                            {
                                cid = cidString2int("casaAbandonada1x1");
                                emplazamiento = cid2figuraX(ConstruccionesTodas[cid].noCod, i, j, false, true);
                                Construir(cid, i, j, emplazamiento, false, false, true);
                            }
                        }
                    }
                    if (mapa[i, j].bioma==46 && !mapa[i, j].aguaBase)
                    {
                        if (i % 5 == 1 || i % 5 == 3)
                        {
                            if (j % 5 == 1 || j % 5 == 3)
                            {
                                if (TengoEspacioYBioma(i, j, 46, 2))
                                {
                                    cid = cidString2int("casaAbandonada2x2_alta");
                                    emplazamiento = cid2figuraX(ConstruccionesTodas[cid].noCod, i, j, false, true);
                                    Construir(cid, i, j, emplazamiento, false, false, true);
                                }
                            }
                        }
                        // Biome 46 follows the same grid without a roll, so every candidate with
                        // room gets a tall 2×2. A candidate without room gets neither size.
                        if (!((i % 5 == 1 || i % 5 == 3) && (j % 5 == 1 || j % 5 == 3)))
                        {
                            if (mapa[i, j].tipoEsc != TipoEscaque.construccion && mapa[i, j].tipoEsc != TipoEscaque.patio)
                            {
                                cid = cidString2int("casaAbandonada1x1");
                                emplazamiento = cid2figuraX(ConstruccionesTodas[cid].noCod, i, j, false, true);
                                Construir(cid, i, j, emplazamiento, false, false, true);
                            }
                        }
                    }
                    // Biome 45 repeats the 40% pattern of biome 43 with warehouse structures.
                    if (mapa[i, j].bioma == 45 && !mapa[i, j].aguaBase)
                    {
                        float azar = UnityEngine.Random.value;
                        if (i % 5 == 1 || i % 5 == 3)
                        {
                            if (j % 5 == 1 || j % 5 == 3)
                            {
                                if (azar < 0.4f && TengoEspacioYBioma(i, j, 45, 2))
                                {
                                    cid = cidString2int("bodegasAbandonadas2");
                                    emplazamiento = cid2figuraX(ConstruccionesTodas[cid].noCod, i, j, false, true);
                                    Construir(cid, i, j, emplazamiento, false, false, true);
                                }
                            }
                        }
                        if (!((i % 5 == 1 || i % 5 == 3) && (j % 5 == 1 || j % 5 == 3) && azar < 0.4f))
                        {
                            if (mapa[i, j].tipoEsc != TipoEscaque.construccion && mapa[i, j].tipoEsc != TipoEscaque.patio)
                            {
                                cid = cidString2int("bodegasAbandonadas1");
                                emplazamiento = cid2figuraX(ConstruccionesTodas[cid].noCod, i, j, false, true);
                                Construir(cid, i, j, emplazamiento, false, false, true);
                            }
                        }
                    }
                }
            }
            // This pass runs after the houses exist, so evitaConstrus keeps each 3×3 farm ruin
            // clear of them. Each eligible corner has a 5% chance.
            for (int i = 0; i < L; i++)
            {
                for (int j = 0; j < L; j++)
                {
                    if (mapa[i,j].bioma==44 && !mapa[i,j].aguaBase && UnityEngine.Random.value < 0.05f && TengoEspacioYBioma(i, j, 44, 3,true))
                    {
                        cid = cidString2int("ruinaPreGranja");
                        emplazamiento = cid2figuraX(ConstruccionesTodas[cid].noCod, i, j, false, true);
                        Construir(cid, i, j, emplazamiento, false, false, true);
                    }
                }
            }
            // The first position is drawn from [2, L−5); retries come from [2, L−2). At most 201
            // positions are tested (the first plus 200 retries) before a warning is shown and the
            // plant is skipped.
            int iESC, jESC, cont;
            //Nuclear ABANDONADA
            iESC = UnityEngine.Random.Range(2, L - 5);
            jESC = UnityEngine.Random.Range(2, L - 5);
            cont = 0;
            bool pase = true; 
            while (!TengoEspacioYBioma(iESC, jESC, 40, 3, true))
            {
                iESC = UnityEngine.Random.Range(2, L - 2);
                jESC = UnityEngine.Random.Range(2, L - 2);
                cont += 1;
                if (cont > 200)
                {
                    pase = false;
                    ControlSc.Avisar("Abandoned Nuclear plant couldn't be built, please create another map and inform the developper, thank you.", 20);
                    break;
                }
            }
            if (pase)
            {
                cid = cidString2int("nuclearAbandonada");
                emplazamiento = cid2figuraX(ConstruccionesTodas[cid].noCod, iESC, jESC, false, true);
                Construir(cid, iESC, jESC, emplazamiento, false, false, true);
                // Scans the 11×11 square from (iESC−4, jESC−4) to (iESC+6, jESC+6) and skips the
                // plant's own 3×3. A border cell is kept only where it lines up with the plant's
                // rows or columns; every interior cell is kept. Example with iESC=jESC=20: (16,16)
                // is skipped, while (16,21) and (18,18) are kept. Each kept land cell is cleared,
                // given radioactivity and set to age 78.
                for (int i = iESC - 4; i < iESC + 7; i++)
                {
                    for (int j = jESC - 4; j < jESC + 7; j++)
                    {
                        if (!Fuera(i, j) && !mapa[i, j].aguaBase)
                        {
                            if (i >= iESC && i < iESC + 3 && j >= jESC && j < jESC + 3)
                            {
                                continue;
                            }
                            if (!((i >= iESC && i < iESC + 3) || (j >= jESC && j < jESC + 3) || ((i != iESC - 4) && i != iESC + 6 && j != jESC - 4 && j != jESC + 6)))
                            {
                                continue;
                            }
                            Destruir(i, j, true, false);
                            PonerRecurso("radioactividad", i, j, "");
                            mapa[i, j].edad = 80 - 2;
                        }
                    }
                }
            }

        }
        else if (DatosEternos.Instance.biomaElecto == 5)
        {
            // For biome 5, cells of biomes 51 to 55 get the matching mountain structures 1 to 5,
            // the same mapping that recurso2constru uses.
            int cid;
            EmplazamientoClass emplazamiento;
            for (int i = 0; i < L; i++)
            {
                for (int j = 0; j < L; j++)
                {
                    for (int b = 1; b < 6; b++)
                    {
                        if (mapa[i, j].bioma == 50 + b && !mapa[i, j].aguaBase)
                        {
                            cid = cidString2int("mountain" + b.ToString());
                            emplazamiento = cid2figuraX(ConstruccionesTodas[cid].noCod, i, j, false, true);
                            Construir(cid, i, j, emplazamiento, false, false, true);
                        }
                    }
                }
            }
            // Two geysers are placed, each with its own search for a 2×2 square of biome 6 under
            // the same 201-try limit. If the first search fails, the second still runs.
            for (int n = 0; n < 2; n++)
            {
                int iESC = UnityEngine.Random.Range(2, L - 5);
                int jESC = UnityEngine.Random.Range(2, L - 5);
                int cont = 0;
                bool pase = true;
                while (!TengoEspacioYBioma(iESC, jESC, 6, 2))
                {
                    iESC = UnityEngine.Random.Range(2, L - 2);
                    jESC = UnityEngine.Random.Range(2, L - 2);
                    cont += 1;
                    if (cont > 200)
                    {
                        pase = false;
                        ControlSc.Avisar("Geysers couldn't be built, please create another map and inform the developper, thank you.", 20);
                        break;
                    }
                }
                if (pase)
                {
                    cid = cidString2int("geyser");
                    emplazamiento = cid2figuraX(ConstruccionesTodas[cid].noCod, iESC, jESC, false, true);
                    Construir(cid, iESC, jESC, emplazamiento, false, false, true);
                }

            }

        }
    }

    /// <summary>
    /// Maps a resource whose biome lies strictly between 50 and 56 to a mountain structure name;
    /// for example, biome 53 gives "mountain3". Any other biome gives an empty string.
    /// </summary>
    public string recurso2constru(int rid)
    {
        if (this.RecursosTodos[rid].bioma>50 && this.RecursosTodos[rid].bioma < 56)
        {
            return "mountain" + (this.RecursosTodos[rid].bioma-50).ToString();
        }
        return "";
    }

    /// <summary>
    /// Uses real time since startup rather than game time, so the save-message deadline is counted
    /// in wall-clock seconds.
    /// </summary>
    private void FixedUpdate()
    {
        if (Time.realtimeSinceStartup > this.cuandoEliminaMG)
        {
            this.mensajeGuardado.SetActive(false);
            this.mensajeAutoGuardado.SetActive(false);
            this.cuandoEliminaMG = float.PositiveInfinity;
        }
    }
}
