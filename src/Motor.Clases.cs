/*
 * Holds the game state that the partial class Motor shares across its other parts, and the plain
 * data classes that describe buildings, resources, tiles, trains, policies and saved games. The
 * catalog lists hold definition objects. The dictionaries that follow are keyed by those same
 * objects and track amounts, rates, storage and where production comes from. None of the nested
 * classes overrides Equals or GetHashCode, so every dictionary keyed by one of them matches by
 * object identity: a lookup must use the exact instance held in the catalog. The only logic in
 * this code is in the constructors, which copy their arguments and fill in defaults. The Game
 * constructor reads DatosEternos.Instance.LReal to size its grids, so that singleton must exist
 * before any Game is created.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Steamworks;
using Random = UnityEngine.Random;
using UnityEngine.SceneManagement;
using System.Diagnostics;
using UnityEngine.EventSystems;

using Debug = UnityEngine.Debug;

using SpiffyBit.Localization;

using TMPro;

public partial class Motor : MonoBehaviour
{

    /// <summary>
    /// ConstruClass definitions; construsPosibles, construsVisibles and construsHechas below hold
    /// references to objects of the same type, so a change made through one list shows in the
    /// others when they share an instance.
    /// </summary>
    public List<ConstruClass> ConstruccionesTodas = new List<ConstruClass>();

    public List<ModeloClass> ModelosTodos = new List<ModeloClass>();

    public List<RecursosClass> RecursosTodos = new List<RecursosClass>();

    /// <summary>
    /// RecursosAcumulablesClass instances; the dictionaries from misRecursosAcumulablesX onward are
    /// keyed by these objects, so a key must come from this list and not from a newly built object
    /// with the same nombre.
    /// </summary>
    public List<RecursosAcumulablesClass> RecursosAcumulablesX = new List<RecursosAcumulablesClass>();

    public List<VariablesLocalesClass> VariablesLocalesX = new List<VariablesLocalesClass>();

    public List<string> biomeNames = new List<string>();

    /// <summary>
    /// The outer key is an int and the inner map goes from string to string; a missing outer key
    /// throws on indexer access, so lookups need ContainsKey or TryGetValue.
    /// </summary>
    public Dictionary<int, Dictionary<string, string>> bioma2constru = new Dictionary<int, Dictionary<string, string>>();

    public List<TiposConstrusClass> TiposConstrusX = new List<TiposConstrusClass>();

    /// <summary>
    /// Unity serializes this public List&lt;GameObject&gt;, so its contents can be assigned in the
    /// Inspector, unlike the dictionaries and the lists of non-serializable nested classes in this
    /// class.
    /// </summary>
    public List<GameObject> Figuras3D = new List<GameObject>();

    /// <summary>
    /// Keyed by RecursosAcumulablesClass reference; for example, new RecursosAcumulablesClass with
    /// the same five arguments as a catalog entry is a different key and does not find that entry's
    /// amount.
    /// </summary>
    public Dictionary<RecursosAcumulablesClass, float> misRecursosAcumulablesX = new Dictionary<RecursosAcumulablesClass, float>();

    /// <summary>
    /// Same reference-keyed layout as misRecursosAcumulablesX, holding a second float per resource
    /// instance.
    /// </summary>
    public Dictionary<RecursosAcumulablesClass, float> misStorage = new Dictionary<RecursosAcumulablesClass, float>();

    /// <summary>
    /// misRecursosAcumulablesTasaX, misRecursosAcumulablesTasa and misRecursosAcumulablesTasaBruta
    /// each store one float per resource instance and share the identity-key rule above.
    /// </summary>
    public Dictionary<RecursosAcumulablesClass, float> misRecursosAcumulablesTasaX = new Dictionary<RecursosAcumulablesClass, float>();

    public Dictionary<RecursosAcumulablesClass, float> misRecursosAcumulablesTasa = new Dictionary<RecursosAcumulablesClass, float>();

    public Dictionary<RecursosAcumulablesClass, float> misRecursosAcumulablesTasaBruta = new Dictionary<RecursosAcumulablesClass, float>();

    /// <summary>
    /// Keyed by VariableGlobalClass instance, which also compares by reference.
    /// </summary>
    public Dictionary<VariableGlobalClass, float> misVariablesGlobales = new Dictionary<VariableGlobalClass, float>();

    public Dictionary<RecursosClass, float> misNaturalezaExplotada = new Dictionary<RecursosClass, float>();

    /// <summary>
    /// Coordenadas has no Equals or GetHashCode, so new Coordenadas(3, 4) twice gives two separate
    /// keys; finding an entry by position needs the stored Coordenadas object or a scan of the keys
    /// comparing x and y.
    /// </summary>
    public Dictionary<Coordenadas, RecursosExplotando> misNaturalezaExplotada2 = new Dictionary<Coordenadas, RecursosExplotando>();

    /// <summary>
    /// For each resource instance, an inner map from an int key to a float; the inner dictionary
    /// must be created before values are added under a new resource key.
    /// </summary>
    public Dictionary<RecursosAcumulablesClass, Dictionary<int, float>> misOrigenesProductivos = new Dictionary<RecursosAcumulablesClass, Dictionary<int, float>>();

    /// <summary>
    /// Same two-level shape as misOrigenesProductivos, keyed first by VariableGlobalClass instance.
    /// </summary>
    public Dictionary<VariableGlobalClass, Dictionary<int, float>> misOrigenesVG = new Dictionary<VariableGlobalClass, Dictionary<int, float>>();

    /// <summary>
    /// Public number fields on a MonoBehaviour are serialized by Unity, so the values written here
    /// are only defaults and a value saved on the scene or prefab takes precedence.
    /// </summary>
    public float paciencia = 10;
    public float pacienciaMostrar = 5;

    /// <summary>
    /// Int limits, whereas paciencia above is a float.
    /// </summary>
    public int frustracionMax = 2;
    public int frustracionBordeMax = 1;

    public float tolerancia = 0.2f;

    public float tiempoTransicion = 0.5f;

    /// <summary>
    /// The next three lists hold references to ConstruClass objects and allow duplicates, since
    /// List does not enforce uniqueness.
    /// </summary>
    public List<ConstruClass> construsPosibles = new List<ConstruClass>();

    public List<ConstruClass> construsVisibles = new List<ConstruClass>();

    public List<ConstruClass> construsHechas = new List<ConstruClass>();

    public List<TiposConstrusClass> tiposVisibles = new List<TiposConstrusClass>();

    public List<TiposConstrusClass> tiposPosibles = new List<TiposConstrusClass>();

    /// <summary>
    /// Plain int lists; Contains checks here are linear in the list length and a repeated Add
    /// stores the same id twice.
    /// </summary>
    public List<int> construsYaDesbloqueadas = new List<int>();

    public List<int> construsYaPreDesbloqueadas = new List<int>();

    /// <summary>
    /// The three sonidoFinal values default to 1 and, as public floats, can be changed in the
    /// Inspector.
    /// </summary>
    public float sonidoFinal0 = 1f;

    public float sonidoFinal1 = 1f;

    public float sonidoFinal2 = 1f;

    /// <summary>
    /// figura2luces and figura2lucesRojas each map an int key to an int count; indexing a missing
    /// key throws.
    /// </summary>
    public Dictionary<int, int> figura2luces = new Dictionary<int, int>();
    public Dictionary<int, int> figura2lucesRojas = new Dictionary<int, int>();

    /// <summary>
    /// String-keyed maps; unlike the maps above, string keys compare by value, so any equal string
    /// finds the entry.
    /// </summary>
    public Dictionary<string, bool> aguaOcupada = new Dictionary<string, bool>();

    public Dictionary<string, float> multiplicadorProduccion = new Dictionary<string, float>();

    public Dictionary<string, string> nombrePath = new Dictionary<string, string>();

    public Dictionary<string, string> colorPath = new Dictionary<string, string>();


    /// <summary>
    /// Maps a string key to a TrenesClase; assigning with the indexer replaces an existing entry,
    /// while Add throws on a duplicate key.
    /// </summary>
    public Dictionary<string, TrenesClase> trenesLista = new Dictionary<string, TrenesClase>();


    /// <summary>
    /// Station record. The constructor builds a new empty conectadaCon list and a new empty produce
    /// dictionary for each station, but keeps the two edificios dictionaries passed in as the same
    /// objects. A dictionary handed to two stations is therefore shared between them.
    /// </summary>
    public class EstacionClase
    {
        public int posx;
        public int posy;
        public int poblacion;
        /// <summary>
        /// Holds references to other station objects, so stations form a graph of shared objects,
        /// and two stations may list each other.
        /// </summary>
        public List<EstacionClase> conectadaCon;
        public int trabajo0;
        public int trabajo1;
        public int trabajo2;
        public int ciencia;
        public Dictionary<RecursosAcumulablesClass, float> produce;
        public Dictionary<string, int> edificiosCerca;
        public Dictionary<string, int> edificiosConectados;
        /// <summary>
        /// Starts as an empty string in the constructor, not null.
        /// </summary>
        public string origenes;
        public float bonusEstacion;
        public string nombre;
        public int nivel;
        /// <summary>
        /// No constructor parameter sets this field, so every new station starts with false.
        /// </summary>
        public bool tieneTren;

        public EstacionClase(int Posx, int Posy, int Poblacion, int Trabajo0, int Trabajo1, int Trabajo2, int Ciencia, Dictionary<string, int> EdificiosCerca, Dictionary<string, int> EdificiosConectados, float BonusEstacion, string Nombre, int Nivel)
        {
            posx = Posx;
            posy = Posy;
            poblacion = Poblacion;
            conectadaCon = new List<EstacionClase>();
            trabajo0 = Trabajo0;
            trabajo1 = Trabajo1;
            trabajo2 = Trabajo2;
            ciencia = Ciencia;
            produce = new Dictionary<RecursosAcumulablesClass, float>();
            edificiosCerca = EdificiosCerca;
            edificiosConectados = EdificiosConectados;
            origenes = "";
            bonusEstacion = BonusEstacion;
            nombre = Nombre;
            nivel = Nivel;
        }
    }





    /// <summary>
    /// Accumulable resource record used as a dictionary key throughout Motor; it does not override
    /// Equals or GetHashCode, so each instance is its own key.
    /// </summary>
    public class RecursosAcumulablesClass
    {
        public string nombre;
        public string nombreCodificado;
        public Sprite icono;
        public string nombreIcono;
        public string descripcion;

        /// <summary>
        /// Stores the Sprite reference as given; a null icon is kept as null.
        /// </summary>
        public RecursosAcumulablesClass(string Nombre, string NombreCodificado, Sprite Icono, string NombreIcono, string Descripcion)
        {
            nombre = Nombre;
            nombreCodificado = NombreCodificado;
            icono = Icono;
            nombreIcono = NombreIcono;
            descripcion = Descripcion;
        }
    }

    /// <summary>
    /// Name pair used as a key in ConstruClass.necVa and proVa and referenced by
    /// VariableGlobalClass, again by instance.
    /// </summary>
    public class VariablesLocalesClass
    {
        public string nombre;
        public string nombreCodificado;

        public VariablesLocalesClass(string Nombre, string NombreCodificado)
        {
            nombre = Nombre;
            nombreCodificado = NombreCodificado;
        }
    }

    /// <summary>
    /// Building category record with an icon and a string stored in atajo; ConstruClass.tipo points
    /// to one of these instances.
    /// </summary>
    public class TiposConstrusClass
    {
        public string nombre;
        public string nombreCodificado;
        public Sprite icono;
        public string atajo;

        public TiposConstrusClass(string Nombre, string NombreCodificado, Sprite Icono, string Atajo)
        {
            nombre = Nombre;
            nombreCodificado = NombreCodificado;
            icono = Icono;
            atajo = Atajo;
        }
    }

    /// <summary>
    /// Pairs a building string with an int biome value, with no validation of either.
    /// </summary>
    public class ParBiomaConstruClass
    {
        public string constru;
        public int bioma;

        public ParBiomaConstruClass(string Constru, int Bioma)
        {
            constru = Constru;
            bioma = Bioma;
        }
    }

    /// <summary>
    /// Name pair of the same shape as VariablesLocalesClass, but a separate type, so the two cannot
    /// be used in place of each other.
    /// </summary>
    public class CategoriaConstrusClass
    {
        public string nombre;
        public string nombreCodificado;

        public CategoriaConstrusClass(string Nombre, string NombreCodificado)
        {
            nombre = Nombre;
            nombreCodificado = NombreCodificado;
        }
    }

    /// <summary>
    /// Train piece record stored in trenesLista; all five fields are copied straight from the
    /// constructor.
    /// </summary>
    public class TrenesClase
    {
        public string tipo;
        public bool esMaquina;
        public float largo;
        public string categoria;
        public int nivel;

        public TrenesClase(string Tipo, bool EsMaquina, float Largo, string Categoria, int Nivel)
        {
            tipo = Tipo;
            esMaquina = EsMaquina;
            largo = Largo;
            categoria = Categoria;
            nivel = Nivel;
        }

    }

    /// <summary>
    /// Two constructors set the same shape fields; they differ only in the locking and drawing
    /// data. Neither constructor sets material, so it stays null until assigned after construction.
    /// </summary>
    public class ModeloClass
    {
        // modelos de las construcciones y sus tamaños e isEsquina
        public string noCodCon;
        public int mod3d;
        public int porteX;
        public int porteY;
        public bool esquina;
        public bool antiEsquina;
        public bool dobleAntiEsquina;
        public bool dobleEsquina;
        public bool soloInterno;
        public string archivo;
        public float escala;
        public bool bloqueado;
        public string bloq_pathNec;
        public int bloq_estrellasNec;
        public Sprite dibujo;
        public Material material;
        

        /// <summary>
        /// This shorter form leaves dibujo null, bloq_pathNec as an empty string and
        /// bloq_estrellasNec at 0; bloqueado is false.
        /// </summary>
        public ModeloClass(string NombreCodificadoConstruccion, int modelo3d, int PorteX, int PorteY, bool Esquina, bool AntiEsquina, bool DobleAntiEsquina, bool DobleEsquina, bool SoloInterno, string Archivo, float Escala)
        {
            noCodCon = NombreCodificadoConstruccion;
            mod3d = modelo3d;
            porteX = PorteX;
            porteY = PorteY;
            esquina = Esquina;
            dobleAntiEsquina = DobleAntiEsquina;
            dobleEsquina = DobleEsquina;
            antiEsquina = AntiEsquina;
            soloInterno = SoloInterno;
            archivo = Archivo;
            escala = Escala;
            bloqueado = false;
            bloq_pathNec = "";
            bloq_estrellasNec = 0;
        }
        /// <summary>
        /// Also starts with bloqueado false; the stored path string and star count do not change it
        /// here.
        /// </summary>
        public ModeloClass(string NombreCodificadoConstruccion, int modelo3d, int PorteX, int PorteY, bool Esquina, bool AntiEsquina, bool DobleAntiEsquina, bool DobleEsquina, bool SoloInterno, string Archivo, float Escala, string Bloq_PathNec, int Bloq_EstrellasNec, Sprite Dibujo)
        {
            noCodCon = NombreCodificadoConstruccion;
            mod3d = modelo3d;
            porteX = PorteX;
            porteY = PorteY;
            esquina = Esquina;
            dobleAntiEsquina = DobleAntiEsquina;
            dobleEsquina = DobleEsquina;
            antiEsquina = AntiEsquina;
            soloInterno = SoloInterno;
            archivo = Archivo;
            escala = Escala;
            bloqueado = false;
            bloq_pathNec = Bloq_PathNec;
            bloq_estrellasNec = Bloq_EstrellasNec;
            dibujo = Dibujo;
        }

    }

    /// <summary>
    /// The efectos array is stored by reference, so changing its elements after construction
    /// changes this policy's effects.
    /// </summary>
    public class PoliticasClass
    {
        public string nombre;
        public string descripcion;
        public string efectoTexto;
        public int nivel;
        public EfectoClass[] efectos;
        public bool activada;

        public PoliticasClass(string Nombre, string Descripcion, string EfectoTexto, int Nivel, EfectoClass[] Efectos, bool Activada)
        {
            nombre = Nombre;
            descripcion = Descripcion;
            efectoTexto = EfectoTexto;
            nivel = Nivel;
            efectos = Efectos;
            activada = Activada;
        }

    }

    /// <summary>
    /// The bool flags are stored exactly as passed; the constructor does not check them against
    /// each other, so any combination, including all false, is accepted.
    /// </summary>
    public class EfectoClass
    {
        public bool esConstruccion;
        public bool esVg;
        public bool esRecurso;
        public string que;
        public float cuanto;
        public bool aditivo;
        public bool esProduccion;
        public bool esExplotacion;
        public bool esVariable;

        public EfectoClass(bool EsConstruccion, bool EsVg, bool EsRecurso, string Que, float Cuanto, bool Aditivo, bool EsProduccion, bool EsExplotacion, bool EsVariable)
        {
            esConstruccion = EsConstruccion;
            esVg = EsVg;
            esRecurso = EsRecurso;
            que = Que;
            cuanto = Cuanto;
            aditivo = Aditivo;
            esProduccion = EsProduccion;
            esExplotacion = EsExplotacion;
            esVariable = EsVariable;
        }
    }

    /// <summary>
    /// Natural resource placed on the map; it points to the accumulable resource in recurso.
    /// </summary>
    public class RecursosClass
    {
        public string nombre;
        public string nombreCodigo;
        public RecursosAcumulablesClass recurso;
        public float cantidad;
        /// <summary>
        /// Set from the same Cantidad argument as cantidad. It is a separate float, so it keeps the
        /// constructor value when cantidad later changes; for example, built with 50, cantidad may
        /// drop to 20 while cantidadInicial stays 50.
        /// </summary>
        public float cantidadInicial;
        public bool frecuenteOBolas;
        public float valorFrecuencia1;
        public float valorFrecuencia2;
        public bool indestructible;
        public bool fondo;
        /// <summary>
        /// xo and yo are not constructor parameters and always start at 0.
        /// </summary>
        public int xo;
        public int yo;
        public bool tapizar;
        public bool rebrota;
        public int bioma;
        public string color;
        /// <summary>
        /// The list passed in is stored as the same object, not copied.
        /// </summary>
        public List<string> SE_list;
        public float SE_probability;
        public int rid;
        public bool hideEditor;
        public Sprite preview;

        public RecursosClass(string Nombre, string NombreCodigo, RecursosAcumulablesClass Recurso, float Cantidad, bool FrecuenteOBolas, float ValorFrecuencia1, float ValorFrecuencia2, bool Indestructible, bool Fondo, bool Tapizar, bool Rebrota, int Bioma, string Color, List<string> SE_List, float SE_Probability, int Rid, bool HideEditor, Sprite Preview)
        {
            nombre = Nombre;
            nombreCodigo = NombreCodigo;
            recurso = Recurso;
            cantidad = Cantidad;
            cantidadInicial = Cantidad;
            frecuenteOBolas = FrecuenteOBolas;
            valorFrecuencia1 = ValorFrecuencia1;
            valorFrecuencia2 = ValorFrecuencia2;
            indestructible = Indestructible;
            fondo = Fondo;
            tapizar = Tapizar;
            xo = 0;
            yo = 0;
            bioma = Bioma;
            rebrota = Rebrota;
            color = Color;
            SE_list = SE_List;
            SE_probability = SE_Probability;
            rid = Rid;
            hideEditor = HideEditor;
            preview = Preview;
        }
    }

    /// <summary>
    /// Pairs a RecursosClass reference with an extraction amount; it is the value type of
    /// misNaturalezaExplotada2.
    /// </summary>
    public class RecursosExplotando
    {
        public RecursosClass recursos;
        public float cuantoExtrae;

        public RecursosExplotando(RecursosClass Recursos, float CuantoExtrae)
        {
            recursos = Recursos;
            cuantoExtrae = CuantoExtrae;
        }
    }

    /// <summary>
    /// Building definition. Its one constructor takes every setting positionally and stores each
    /// dictionary and list argument as the same object that was passed in. Definitions built from
    /// one shared collection therefore see each other's changes.
    /// </summary>
    public class ConstruClass
    {
        public string no;
        public string noCod;
        public Dictionary<RecursosAcumulablesClass, float> pre;
        public Dictionary<RecursosAcumulablesClass, float> proAc;
        public Dictionary<RecursosAcumulablesClass, float> guarda;
        public Dictionary<string, float> desbloquea;
        public Dictionary<string, float> preDesbloquea;
        /// <summary>
        /// Keyed by string, so equal names match, while necVa and necRec below are keyed by object
        /// instance.
        /// </summary>
        public Dictionary<string, RadioClass> construRadio;
        public Dictionary<VariablesLocalesClass, float> proVa;
        public Dictionary<VariablesLocalesClass, RadioClass> necVa;
        public Dictionary<RecursosAcumulablesClass, RadioClass> necRec;
        public bool construible;
        public List<string> evoluciona;
        public List<string> evolucionaVisual;

        public bool zona;
        public bool linea;
        public int cid;
        public RecursosAcumulablesClass extrae;
        public float cuantoExtrae;

        public int distanciaExtraccion;

        public string raiz;
        public int conexion;
        public bool esCamino;

        public bool noAutos;

        public bool esPuente;
        public bool porConstruccion;

        public bool evita1x1;

        public TiposConstrusClass tipo;

        public bool agua;
        public List<int> biomasPode;
        public List<int> biomasNoPode;
        public bool costero;
        public int profundidadCostera;

        public bool canWaterRiver;
        public bool canWaterSea;
        public bool canWaterArtificial;

        public string muestraConstruible;

        public bool fachada;

        public Sprite preview;
        /// <summary>
        /// nHechas and nHay are not constructor arguments; they start at 0 for every new
        /// definition.
        /// </summary>
        public int nHechas;
        public int nHay;

        public int nObjetivo;

        public string texto;

        public int alcance;
        public int alcance2;

        public List<string> reemplaza;

        public bool abandonaRapido;

        public bool noDisponible;

        public bool fusionaCaminos;

        public int alcanceConexion;

        public int maritime;
        public bool riverside;

        public string color;

        public string modeloAbandonado;

        public bool seCuentaASiMisma;

        public List<string> SE_list;
        public float SE_delay;
        public float SE_probability;

        public int nivelPolitica;

        public bool miraElSol;

        public List<string> conectaCon;

        public string policyEffect;

        public List<int> mapaPode;
        public List<int> mapaNoPode;

        public bool indestructible;

        /// <summary>
        /// Declared with strength before range, but the constructor takes DefenseRange before
        /// DefenseStrength; a positional call must follow the parameter order.
        /// </summary>
        public int defenseStrength;
        public int defenseRange;

        public int region;

        public bool actsLikeWater;

        public bool isRail;
        public Dictionary<string, float> trainNeedsConnectTo;
        public string trainBoostsProduction;
        public int stationRange;
        public float trainBonus;
        public int trainLevel;
        public float increasesHappiness;

        /// <summary>
        /// Many parameters next to each other share a type, such as the runs of bools and the two
        /// ints for range and strength. A call that swaps two of them still compiles and silently
        /// stores the wrong values.
        /// </summary>
        public ConstruClass(string nombre, string nombreCodificado, Dictionary<RecursosAcumulablesClass, float> precio, Dictionary<RecursosAcumulablesClass, float> produccionAcumulable, Dictionary<string, float> Desbloquea, Dictionary<string, RadioClass> ConstruRadio, Dictionary<VariablesLocalesClass, RadioClass> NecesitaVariablesLocales, Dictionary<VariablesLocalesClass, float> ProduceVariablesLocales, bool Construible, List<string> Evoluciona, List<string> EvolucionaVisual, bool Zona, bool Linea, int Cid, RecursosAcumulablesClass Extrae, float CuantoExtrae, int DistanciaExtraccion, string Raiz, int Conexion, bool EsCamino, bool EsPuente, Dictionary<RecursosAcumulablesClass, float> Guarda, Dictionary<string, float> PreDesbloquea, bool PorConstruccion, bool Evita1x1, TiposConstrusClass Tipo, bool Agua, List<int> BiomasPode, List<int> BiomasNoPode, bool Costero, int ProfundidadCostera, string MuestraConstruible, bool Fachada, Sprite Preview, string Texto, int Alcance, int Alcance2, bool CanWaterRiver, bool CanWaterSea, bool CanWaterArtificial, List<string> Reemplaza, bool AbandonaRapido, bool NoDisponible, bool FusionaCaminos, int AlcanceConexion, int Maritime, bool Riverside, Dictionary<RecursosAcumulablesClass, RadioClass> NecesitaRecursos, List<string> SE_List, float SE_Delay, float SE_Probability, string Color, int NivelPolitica, int NObjetivo, string ModeloAbandonado, bool SeCuentaASiMisma, bool MiraElSol, bool NoAutos, List<string> ConectaCon, string PolicyEffect, List<int> MapaPode, List<int> MapaNoPode, bool Indestructible, int DefenseRange, int DefenseStrength, int Region, bool ActsLikeWater, bool IsRail, Dictionary<string, float> TrainNeedsConnectTo, string TrainBoostsProduction, int StationRange, float TrainBonus, int TrainLevel, float IncreasesHappiness)
        {
            no = nombre;
            noCod = nombreCodificado;
            pre = precio;
            proAc = produccionAcumulable;
            desbloquea = Desbloquea;
            preDesbloquea = PreDesbloquea;
            construRadio = ConstruRadio;
            necVa = NecesitaVariablesLocales;
            proVa = ProduceVariablesLocales;
            construible = Construible;
            evoluciona = Evoluciona;
            evolucionaVisual = EvolucionaVisual;
            zona = Zona;
            linea = Linea;
            cid = Cid;
            extrae = Extrae;
            cuantoExtrae = CuantoExtrae;
            distanciaExtraccion = DistanciaExtraccion;
            raiz = Raiz;
            conexion = Conexion;
            esCamino = EsCamino;
            esPuente = EsPuente;
            guarda = Guarda;
            porConstruccion = PorConstruccion;
            evita1x1 = Evita1x1;
            tipo = Tipo;
            agua = Agua;
            biomasPode = BiomasPode;
            biomasNoPode = BiomasNoPode;
            costero = Costero;
            profundidadCostera = ProfundidadCostera;
            muestraConstruible = MuestraConstruible;
            fachada = Fachada;
            preview = Preview;
            // Counters start at zero regardless of arguments, so a recreated definition loses any
            // counts held by the previous instance.
            nHechas = 0;
            nHay = 0;
            texto = Texto;
            alcance = Alcance;
            alcance2 = Alcance2;
            canWaterRiver = CanWaterRiver;
            canWaterSea = CanWaterSea;
            canWaterArtificial = CanWaterArtificial;
            reemplaza = Reemplaza;
            abandonaRapido = AbandonaRapido;
            noDisponible = NoDisponible;
            fusionaCaminos = FusionaCaminos;
            alcanceConexion = AlcanceConexion;
            maritime = Maritime;
            riverside = Riverside;
            necRec = NecesitaRecursos;
            SE_list = SE_List;
            SE_delay = SE_Delay;
            SE_probability = SE_Probability;
            color = Color;
            nivelPolitica = NivelPolitica;
            nObjetivo = NObjetivo;
            modeloAbandonado = ModeloAbandonado;
            seCuentaASiMisma = SeCuentaASiMisma;
            miraElSol = MiraElSol;
            noAutos = NoAutos;
            conectaCon = ConectaCon;
            policyEffect = PolicyEffect;
            mapaPode = MapaPode;
            mapaNoPode = MapaNoPode;
            indestructible = Indestructible;
            defenseRange = DefenseRange;
            defenseStrength = DefenseStrength;
            region = Region;
            actsLikeWater = ActsLikeWater;
            isRail = IsRail;
            trainNeedsConnectTo = TrainNeedsConnectTo;
            trainBoostsProduction = TrainBoostsProduction;
            stationRange = StationRange;
            trainBonus = TrainBonus;
            trainLevel = TrainLevel;
            increasesHappiness = IncreasesHappiness;
        }
    }

    /// <summary>
    /// Radius rule record. The five-argument constructor takes SoloMejora before Umbral, while the
    /// fields are declared the other way round.
    /// </summary>
    public class RadioClass
    {
        public int radio;
        public float cuanto;
        public bool masQue;
        public float umbral;
        public bool soloMejora;

        /// <summary>
        /// Full form: umbral comes from the last argument.
        /// </summary>
        public RadioClass(int Radio, float Cuanto, bool MasQue, bool SoloMejora, float Umbral)
        {
            radio = Radio;
            cuanto = Cuanto;
            masQue = MasQue;
            umbral = Umbral;
            soloMejora = SoloMejora;
        }
        /// <summary>
        /// Short form: umbral is fixed at 0, so RadioClass(2, 1f, true, false) equals the full form
        /// with a final 0.
        /// </summary>
        public RadioClass(int Radio, float Cuanto, bool MasQue, bool SoloMejora)
        {
            radio = Radio;
            cuanto = Cuanto;
            masQue = MasQue;
            umbral = 0;
            soloMejora = SoloMejora;
        }
    }

    /// <summary>
    /// Backing ints run from nada = 0 to puente = 6; default(TipoEscaque), and so an unset field,
    /// is nada.
    /// </summary>
    public enum TipoEscaque { nada, naturaleza, camino, construccion, patio, agua, puente };

    /// <summary>
    /// Per-tile state. The parameterless constructor sets the defaults, and any field it does not
    /// list takes the language default.
    /// </summary>
    public class EscaqueClass
    {
        public TipoEscaque tipoEsc;
        public float edad;
        public ConstruClass constru;
        public GameObject Objeto;
        public EmplazamientoClass emplazamiento;

        /// <summary>
        /// Null until assigned, so readers must handle a tile with no array.
        /// </summary>
        public int[] celdaLonko;

        public RecursosClass recurso;

        public int miPaciencia;
        public int frustracion;

        public int bioma;

        public bool aguaBase;
        /// <summary>
        /// Not set in the constructor, so it starts false like aguaBase.
        /// </summary>
        public bool aguaSalada;
        public int conectividad;
        public int historia;

        /// <summary>
        /// Starts a tile empty: type nada, edad 100, bioma 1, historia -1, counters 0 and all
        /// references null.
        /// </summary>
        public EscaqueClass()
        {
            tipoEsc = TipoEscaque.nada;
            edad = 100;
            constru = null;
            Objeto = null;
            emplazamiento = null;
            celdaLonko = null;
            recurso = null;
            miPaciencia = 0;
            frustracion = 0;
            bioma = 1;
            aguaBase = false;
            conectividad = 0;
            historia = -1;
        }
    }

    /// <summary>
    /// Grid position holder with reference equality; two instances with equal x and y are not equal
    /// as keys or in List.Contains.
    /// </summary>
    public class Coordenadas
    {
        public int x;
        public int y;

        public Coordenadas(int X, int Y)
        {
            x = X;
            y = Y;
        }
    }

    /// <summary>
    /// Global variable built from one or two local variables; multiplica records which constructor
    /// was used.
    /// </summary>
    public class VariableGlobalClass
    {
        public string nombre;

        public string nombreCodificado;

        public VariablesLocalesClass varLocal1;
        public VariablesLocalesClass varLocal2;
        public bool multiplica;

        public Sprite icono;

        public bool mostrarSiempre;

        /// <summary>
        /// Single-variable form: multiplica is false and varLocal2 stays null.
        /// </summary>
        public VariableGlobalClass(string Nombre, string NombreCodificado, bool MostrarSiempre, Sprite Icono, VariablesLocalesClass VarLocal1)
        {
            nombre = Nombre;
            varLocal1 = VarLocal1;
            multiplica = false;
            nombreCodificado = NombreCodificado;
            icono = Icono;
            mostrarSiempre = MostrarSiempre;
        }
        /// <summary>
        /// Two-variable form: multiplica is true and both locals are stored.
        /// </summary>
        public VariableGlobalClass(string Nombre, string NombreCodificado, bool MostrarSiempre, Sprite Icono, VariablesLocalesClass VarLocal1, VariablesLocalesClass VarLocal2)
        {
            nombre = Nombre;
            varLocal1 = VarLocal1;
            varLocal2 = VarLocal2;
            multiplica = true;
            nombreCodificado = NombreCodificado;
            icono = Icono;
            mostrarSiempre = MostrarSiempre;
        }

    }

    /// <summary>
    /// Placement data that can be saved, marked [Serializable]. The constructor does not set
    /// figuraString, so it is null after construction.
    /// </summary>
    [Serializable]
    public class EmplazamientoClass
    {
        public int figura;
        public string figuraString;
        public float rotacion;
        public float escalamientoX;
        public float escalamientoZ;
        public float degalageX;
        public float degalageZ;
        public int patioX;
        public int patioZ;

        public EmplazamientoClass(int Figura, float Rotacion, float EscalamientoX, float EscalamientoZ, float DegalageX, float DegalageZ, int PatioX, int PatioZ)
        {
            figura  = Figura;
            rotacion = Rotacion;
            escalamientoX = EscalamientoX;
            escalamientoZ = EscalamientoZ;
            degalageX = DegalageX;
            degalageZ = DegalageZ;
            patioX = PatioX;
            patioZ = PatioZ;
        }
    }

    /// <summary>
    /// Full save-game snapshot marked [Serializable]; the constructor sets it up as a new, empty
    /// game.
    /// </summary>
    [Serializable]
    public class Game
    {
        public int queMapaCargar;

        public int LCargar;

        /// <summary>
        /// Each grid is indexed [i, j], and its size is fixed when the Game is constructed.
        /// </summary>
        public int[,] biomasCargar;

        public bool[,] agua;

        public bool[,] aguaSalada;

        public string[,] recursoCargar;

        public float[,] qrecursoCargar;

        /// <summary>
        /// Elements start null; a cell is only filled when a ConstruClaseCargar is assigned to it.
        /// </summary>
        public ConstruClaseCargar[,] construsCargar;

        /// <summary>
        /// The three resource arrays have a fixed length of 20, so valid indexes are 0 to 19;
        /// writing index 20 or higher throws IndexOutOfRangeException.
        /// </summary>
        public float[] misRecursosAcumulablesCargar;

        public float[] misRecursosAcumulablesTasaCargar;

        public float[] mismisStorageCargar;

        public int tutorialHechoCargar;

        public int tutorialViendoCargar;

        public float[] posCamaraCargar;

        public float[] rotCamaraCargar;

        public int caminoReali;

        public int caminoRealj;

        public bool construyoCamino;

        public float contador;

        /// <summary>
        /// nombreCiudad, fecha, modsUsados, contador, regionElecta and newRulesTrain are not set in
        /// the constructor, so the strings and array start null and the numbers and bool start at 0
        /// or false.
        /// </summary>
        public string nombreCiudad;

        public string fecha;

        public int bioma;

        public string[] politicas;

        public bool punteada;

        public string path;

        public int estrellas;

        public string yaDesblos;

        public float recursosIniciales;

        public int marElecto;

        public int rioElecto;

        public bool juegoNuevo;

        public bool sinNieve;
        public bool sinDesierto;
        public bool sinLimo;

        public string[] modsUsados;

        public float bombFrec;
        public float bombForza;
        public float bombProx;

        public int regionElecta;

        public bool conTutorialTrenes;

        public bool newRulesTrain;

        /// <summary>
        /// Reads DatosEternos.Instance.LReal once for each grid. If Instance is null, construction
        /// throws NullReferenceException. With LReal 64, each of the six grids gets 64 × 64 = 4096
        /// cells.
        /// </summary>
        public Game()
        {
            biomasCargar = new int[DatosEternos.Instance.LReal, DatosEternos.Instance.LReal];

            agua = new bool[DatosEternos.Instance.LReal, DatosEternos.Instance.LReal];

            aguaSalada = new bool[DatosEternos.Instance.LReal, DatosEternos.Instance.LReal];

            recursoCargar = new string[DatosEternos.Instance.LReal, DatosEternos.Instance.LReal];

            qrecursoCargar = new float[DatosEternos.Instance.LReal, DatosEternos.Instance.LReal];

            construsCargar = new ConstruClaseCargar[DatosEternos.Instance.LReal, DatosEternos.Instance.LReal];

            misRecursosAcumulablesCargar = new float[20];

            misRecursosAcumulablesTasaCargar = new float[20];

            mismisStorageCargar = new float[20];

            tutorialHechoCargar = 0;

            tutorialViendoCargar = 0;

            queMapaCargar = 0;

            LCargar = 0;

            posCamaraCargar = new float[3];

            rotCamaraCargar = new float[3];

            caminoReali = 0;

            caminoRealj = 0;

            construyoCamino = false;

            // Fixed room for 200 policy strings, all null at first.
            politicas = new string[200];

            punteada = false;

            path = "";

            estrellas = 0;

            yaDesblos = "";

            // Defaults for a new game: resource factor 1, the int values 0 and 2 for the sea and
            // river choices, and juegoNuevo true.
            recursosIniciales = 1f;

            marElecto = 0;
            rioElecto = 2;

            juegoNuevo = true;

            sinNieve = false;
            sinDesierto = false;
            sinLimo = false;
            bombForza = 0;
            bombFrec = 0;
            bombProx = 0;

            conTutorialTrenes = false;

        }
    }

    /// <summary>
    /// Smaller [Serializable] record with a subset of Game's fields; the constructor sets fecha to
    /// "a" and bioma to 0, while nombreCiudad and modsUsados stay null.
    /// </summary>
    [Serializable]
    public class GameCorto
    {
        public int queMapaCargar;

        public float contador;

        public string nombreCiudad;

        public string fecha;

        public int bioma;

        public bool punteada;

        public string[] modsUsados;

        public GameCorto()
        {
            queMapaCargar = 0;

            punteada = false;

            fecha = "a";
            bioma = 0;
        }
    }

    /// <summary>
    /// Result record for a finished game; the constructor copies all ten arguments in order.
    /// </summary>
    [Serializable]
    public class GameTerminado
    {
        public int queMapaCargar;

        public float contador;

        public string nombreCiudad;

        public string fecha;

        public float dificultad;
        public float poblacion;
        public float felicidad;
        public int nEstrellas;
        public int puntos;

        public string pathTipo;

        public GameTerminado(int QueMapaCargar, float Contador, string NombreCiudad, string Fecha, float Dificultad, float Poblacion, float Felicidad, int NEstrellas, int Puntos, string PathTipo)
        {
            queMapaCargar = QueMapaCargar;
            contador = Contador;
            nombreCiudad = NombreCiudad;
            fecha = Fecha;
            dificultad = Dificultad;
            poblacion = Poblacion;
            felicidad = Felicidad;
            nEstrellas = NEstrellas;
            puntos = Puntos;
            pathTipo = PathTipo;
        }
    }

    /// <summary>
    /// One saved grid cell. It has no explicit constructor, so constru starts at 0 and
    /// construString and emplazamiento start null.
    /// </summary>
    [Serializable]
    public class ConstruClaseCargar
    {
        public int constru;
        public string construString;
        public EmplazamientoClass emplazamiento;
    }
}
