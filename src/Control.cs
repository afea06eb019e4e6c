/*
 * Control is the game scene's HUD component. It reads state from the Motor on the same object and
 * turns it into TMP texts, tooltips, buttons and timed notices, and it writes some results back
 * into Motor lists, Motor fields, the tutorial and policy data, and PlayerPrefs. Update expires
 * three timed displays: the center notice, the stacked top notices and the info panel. Resource
 * and global-variable boxes work in two steps. PoneCuadroRecursos or PoneVariablesGlobales picks
 * what is shown and grows the box pool, and only then may TextoRecursos2 or TextoGlobales fill the
 * boxes, because those two index the pool by the chosen list. Build buttons, the policy and path
 * menus, and station labels are destroyed and rebuilt from Motor data whenever they are refreshed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using SpiffyBit.Localization;

// El HUD de la escena del juego: textos, avisos, tutorial, políticas, paths, info. Va junto al Motor.
public class Control : MonoBehaviour
{
    /// <summary>
    /// Awake replaces any value here with the Motor on this same GameObject, so the two components
    /// must share an object.
    /// </summary>
    public Motor MotorSc;

    //TIEMPO
    public float contador; //meses de juego
    public TMP_Text contamigos; //la fecha
    public TMP_Text timerTech;
    public TMP_Text timerBomba;
    public TMP_Text MostrarHora;
    public GameObject CicloDiaNoche;
    public GameObject BotonAvanzarCiclo;

    //PANELES
    public GameObject fondoRecursos;
    public GameObject fondoVariablesGlobales;
    public GameObject fondoTutorial;
    public GameObject fondoTiempos;
    public GameObject menuBombas;
    public GameObject menuEditor;
    /// <summary>
    /// A pool that only grows. Boxes past the shown count are hidden and kept for reuse, not
    /// destroyed.
    /// </summary>
    public List<GameObject> listaCadaRecursoSlike = new List<GameObject>(); //una cajita (con TooltipTrigger) por recurso mostrado
    public List<GameObject> listaCadaVGSlike = new List<GameObject>(); //una cajita por variable global mostrada
    public List<Sprite> iconosCategoriaEditor = new List<Sprite>();

    //AVISOS
    public string aviso; //el último cambio de una construcción
    /// <summary>
    /// Motor's checks append to this without clearing it, so callers set it to "" first.
    /// Programa.Construir and TextoInformativoYeyuna both clear it, run the checks, then show
    /// whatever text was added.
    /// </summary>
    public string ayuya = ""; //el Motor le va sumando por qué algo no se puede

    //INFORMACION
    public Image prevInfo;
    public GameObject textoHistoricoAtras;
    public List<string> historiaClics = new List<string>();
    public float tiempoMuestraInfo;
    public int iInfo; //escaque del panel de info
    public int jInfo;
    /// <summary>
    /// Programa.Apuntar sets this pair to the commanded tile before Motor runs. DentroDelArea reads
    /// -1 in xInforma as "no tile pointed".
    /// </summary>
    public int xInforma = -1; //escaque que se apunta (-1: ninguno)
    public int yInforma = -1;

    //CONSTRUIR
    public int whichBuilding = -1; //-1: ninguna elegida
    public int rotalo = -1; //-1: la rotación la elige el Motor
    /// <summary>
    /// ActualizaBotones reads this flag to refresh the buttons' interactable state, then resets it.
    /// </summary>
    public bool buildingButtonPressed; //hay que revisar qué botones se pueden pagar

    //CAMARA
    public bool airMode = true;
    public bool verMiniMapa = true;
    public Vector3 posCamaraAerea;
    public Quaternion rotCamaraAerea;

    /// <summary>
    /// The tutorial step on screen. It can lag behind the first unfinished step, but
    /// EscribeTutorial clamps it so it never runs ahead of that step.
    /// </summary>
    public int tutorialViendo;
    public GameObject[] pedestrians;
    public TMP_Dropdown acaChantoLosIdiomas;
    /// <summary>
    /// Scales the rich-text size tags, so 1.25 gives &lt;size=125%&gt; on the tutorial and info
    /// texts.
    /// </summary>
    public float tailleFuente = 1f;
    public TMP_Text skolkaFuente;

    //LO QUE CABLEA LA ESCENA
    [SerializeField] private GameObject cajita; //prefab: TMP_Text + TooltipTrigger
    [SerializeField] private GameObject botonConstru; //prefab: Image + Button + TooltipTrigger
    [SerializeField] private GameObject menuConstrucciones;
    [SerializeField] private GameObject menuPoliticas;
    [SerializeField] private GameObject menuPaths;
    [SerializeField] private GameObject cuboAlcance; //prefab
    [SerializeField] private GameObject letrero; //prefab: TMP_Text + MiraDeFrente, para nombres en el mundo
    [SerializeField] private TMP_Text textoNombre;
    [SerializeField] private TMP_Text textoAviso;
    [SerializeField] private TMP_Text textoArriba; //con LinksGOTO
    [SerializeField] private TMP_Text textoMod;
    [SerializeField] private TMP_Text textoTutorial; //con LinksTutorial
    [SerializeField] private TMP_Text textoInfo; //con LinksInfoPost
    [SerializeField] private TMP_Text textoUrbepedia; //con LinksInfoPost
    [SerializeField] private TMP_Text textoVictoria;
    /// <summary>
    /// Sonar indexes this array directly. The indices used in this component are 1, 2, 7, 8 and 9.
    /// </summary>
    [SerializeField] private AudioClip[] sonidos = new AudioClip[13];

    /// <summary>
    /// These hold the resources and global variables picked by PoneCuadroRecursos and
    /// PoneVariablesGlobales, in display order. Entry k fills pool box k.
    /// </summary>
    private List<Motor.RecursosAcumulablesClass> recursosMostrados = new List<Motor.RecursosAcumulablesClass>();
    private List<Motor.VariableGlobalClass> globalesMostradas = new List<Motor.VariableGlobalClass>();
    private List<GameObject> botones = new List<GameObject>();
    private List<GameObject> botonesCategoria = new List<GameObject>();
    private List<Motor.TiposConstrusClass> tiposBotones = new List<Motor.TiposConstrusClass>();
    /// <summary>
    /// Parallel to construsBotones: button k is for construction k. botonesCategoria and
    /// tiposBotones pair the same way by index.
    /// </summary>
    private List<GameObject> botonesConstru = new List<GameObject>();
    private List<Motor.ConstruClass> construsBotones = new List<Motor.ConstruClass>();
    /// <summary>
    /// False until the first PonerBotones. While false, unlocks found by ActualizaBotones are
    /// recorded without any notice or sound.
    /// </summary>
    private bool botonesPuestos;
    private List<GameObject> cajasPoliticas = new List<GameObject>();
    private List<GameObject> cajasPaths = new List<GameObject>();
    private List<GameObject> cubosAlcance = new List<GameObject>();
    /// <summary>
    /// Parallel to avisosHasta, which holds each notice's expiry time. The newest notice is at
    /// index 0 and the list holds at most six.
    /// </summary>
    private List<string> avisosArriba = new List<string>();
    private List<float> avisosHasta = new List<float>();
    private float finAviso;
    /// <summary>
    /// Prevents a second EcharVistazoMiniMapa from starting while one is still waiting out its
    /// second.
    /// </summary>
    private bool mirandoMiniMapa;
    private List<SystemLanguage> nombresIdiomasLista;
    private Dictionary<Motor.EstacionClase, GameObject> nombresEstaciones = new Dictionary<Motor.EstacionClase, GameObject>();

    void Awake()
    {
        MotorSc = GetComponent<Motor>();
    }

    /// <summary>
    /// Each frame, the three timed displays are checked against Time.time and hidden or removed
    /// once their time has passed.
    /// </summary>
    void Update()
    {
        if (textoAviso.gameObject.activeSelf && Time.time > finAviso)
        {
            textoAviso.gameObject.SetActive(false);
        }
        // The count before removal is kept so the top text is rewritten only when at least one
        // notice expired.
        int antes = avisosArriba.Count;
        // The loop walks backwards so RemoveAt does not shift entries that have not been checked
        // yet.
        for (int k = avisosArriba.Count - 1; k >= 0; k--)
        {
            if (Time.time > avisosHasta[k])
            {
                avisosArriba.RemoveAt(k);
                avisosHasta.RemoveAt(k);
            }
        }
        if (antes != avisosArriba.Count)
        {
            EscribeAvisosArriba();
        }
        if (textoInfo.gameObject.activeSelf && Time.time > tiempoMuestraInfo)
        {
            CierraInfo();
        }
    }

    #region Recursos y variables globales

    /// <summary>
    /// The pool is first grown to one box per accumulable resource, so it can never be too small.
    /// </summary>
    public void PoneCuadroRecursos()
    {
        while (listaCadaRecursoSlike.Count < MotorSc.RecursosAcumulablesX.Count)
        {
            listaCadaRecursoSlike.Add(NuevaCaja(cajita, fondoRecursos));
        }
        recursosMostrados.Clear();
        foreach (Motor.RecursosAcumulablesClass r in MotorSc.RecursosAcumulablesX)
        {
            // A resource is shown if its storage is nonzero, or if it has a nonzero entry in the
            // TasaX rates. Order follows RecursosAcumulablesX.
            if (MotorSc.misStorage[r] != 0 || (MotorSc.misRecursosAcumulablesTasaX.ContainsKey(r) && MotorSc.misRecursosAcumulablesTasaX[r] != 0))
            {
                recursosMostrados.Add(r);
            }
        }
        // Only the first recursosMostrados.Count boxes are active. Each is filled by the matching
        // index in TextoRecursos2.
        for (int k = 0; k < listaCadaRecursoSlike.Count; k++)
        {
            listaCadaRecursoSlike[k].SetActive(k < recursosMostrados.Count);
        }
    }

    public void TextoRecursos2()
    {
        for (int k = 0; k < recursosMostrados.Count; k++)
        {
            Motor.RecursosAcumulablesClass r = recursosMostrados[k];
            float tasa = 0;
            // The rate comes from misRecursosAcumulablesTasa, and misRecursosAcumulablesTasaX is
            // used only when the first has no entry. With neither, the rate is 0.
            if (MotorSc.misRecursosAcumulablesTasa.ContainsKey(r))
            {
                tasa = MotorSc.misRecursosAcumulablesTasa[r];
            }
            else if (MotorSc.misRecursosAcumulablesTasaX.ContainsKey(r))
            {
                tasa = MotorSc.misRecursosAcumulablesTasaX[r];
            }
            // A negative rate is shown red, and Float2KMComas supplies its minus sign. A zero or
            // positive rate is shown green with "+", so 0 shows as "+0".
            string signo = tasa < 0 ? "<color=#FF6969>" : "<color=#69FF69>+";
            listaCadaRecursoSlike[k].GetComponent<TMP_Text>().text = Localization.Get("resources_" + r.nombreCodificado) + ": "
                + Float2KMComas(MotorSc.misRecursosAcumulablesX[r], true, true) + "/" + Float2KMComas(MotorSc.misStorage[r], true, true)
                + " " + signo + Float2KMComas(tasa, true, true) + "</color>";
        }
    }

    public void PoneVariablesGlobales()
    {
        // As with resources, the pool first grows to one box per global variable.
        while (listaCadaVGSlike.Count < MotorSc.misVariablesGlobales.Count)
        {
            listaCadaVGSlike.Add(NuevaCaja(cajita, fondoVariablesGlobales));
        }
        globalesMostradas.Clear();
        foreach (KeyValuePair<Motor.VariableGlobalClass, float> vg in MotorSc.misVariablesGlobales)
        {
            // A variable is shown if its value is nonzero or it is flagged mostrarSiempre. Order
            // is the dictionary's enumeration order.
            if (vg.Value != 0 || vg.Key.mostrarSiempre)
            {
                globalesMostradas.Add(vg.Key);
            }
        }
        for (int k = 0; k < listaCadaVGSlike.Count; k++)
        {
            listaCadaVGSlike[k].SetActive(k < globalesMostradas.Count);
        }
    }

    public void TextoGlobales()
    {
        for (int k = 0; k < globalesMostradas.Count; k++)
        {
            // km is false here, so large values keep thousands commas instead of K or M: 12345
            // shows as "12,345".
            listaCadaVGSlike[k].GetComponent<TMP_Text>().text = Localization.Get("gv_" + globalesMostradas[k].nombreCodificado) + ": "
                + Float2KMComas(MotorSc.misVariablesGlobales[globalesMostradas[k]], true, false);
        }
    }

    /// <summary>
    /// A linear search by coded name. An unknown name returns 0, the same as a variable whose value
    /// is zero.
    /// </summary>
    public float MiVG(string nombreCodificado)
    {
        foreach (KeyValuePair<Motor.VariableGlobalClass, float> vg in MotorSc.misVariablesGlobales)
        {
            if (vg.Key.nombreCodificado == nombreCodificado)
            {
                return vg.Value;
            }
        }
        return 0;
    }

    public void PonerNombre()
    {
        textoNombre.text = DatosEternos.Instance.nombreCiudad;
    }

    #endregion

    #region Botones de construcción

    /// <summary>
    /// All four Motor lists are rebuilt from scratch on each call. The old counts are saved first
    /// so the rebuild can tell whether the menu changed.
    /// </summary>
    public void ActualizaBotones(bool rehacer)
    {
        int visiblesAntes = MotorSc.construsVisibles.Count;
        int posiblesAntes = MotorSc.construsPosibles.Count;
        MotorSc.construsVisibles.Clear();
        MotorSc.construsPosibles.Clear();
        MotorSc.tiposVisibles.Clear();
        MotorSc.tiposPosibles.Clear();
        foreach (Motor.ConstruClass c in MotorSc.ConstruccionesTodas)
        {
            if (!c.construible) continue;
            // A construction is visible if it is unlocked. A locked one is still visible unless
            // its pre-unlock conditions also block it.
            bool posible = !MotorSc.Bloqueado(c.desbloquea, c.cid);
            if (!posible && MotorSc.Bloqueado(c.preDesbloquea, c.cid, true)) continue;
            if (!MotorSc.construsYaPreDesbloqueadas.Contains(c.cid))
            {
                MotorSc.construsYaPreDesbloqueadas.Add(c.cid);
            }
            MotorSc.construsVisibles.Add(c);
            if (c.tipo != null && !MotorSc.tiposVisibles.Contains(c.tipo)) MotorSc.tiposVisibles.Add(c.tipo);
            if (!posible) continue;
            MotorSc.construsPosibles.Add(c);
            if (c.tipo != null && !MotorSc.tiposPosibles.Contains(c.tipo)) MotorSc.tiposPosibles.Add(c.tipo);
            // The first time a construction is found unlocked, it is recorded. Once the buttons
            // exist, this also brings a 5-second green notice and sound 8.
            if (!MotorSc.construsYaDesbloqueadas.Contains(c.cid))
            {
                MotorSc.construsYaDesbloqueadas.Add(c.cid);
                if (botonesPuestos)
                {
                    AvisarArriba(Mayuscula(NombreConstru(c.noCod)) + " " + Localization.Get("iunlocked"), 5, "2AC53D", true);
                    Sonar(8);
                }
            }
        }
        // Change is judged only by the counts of visible and possible constructions, plus the two
        // forcing conditions. When the counts stay the same, the existing buttons are kept.
        bool cambio = rehacer || !botonesPuestos || posiblesAntes != MotorSc.construsPosibles.Count || visiblesAntes != MotorSc.construsVisibles.Count;
        if (cambio)
        {
            PonerBotones();
        }
        if (cambio || buildingButtonPressed)
        {
            for (int k = 0; k < botonesConstru.Count; k++)
            {
                // A build button is usable only when its construction is unlocked and Motor
                // reports the resources to pay for it.
                botonesConstru[k].GetComponent<Button>().interactable = MotorSc.construsPosibles.Contains(construsBotones[k]) && MotorSc.TieneRecursosAcumulables(construsBotones[k].cid);
            }
            buildingButtonPressed = false;
        }
    }

    /// <summary>
    /// Every old button is destroyed before new ones are made, so the menus never hold duplicates.
    /// </summary>
    private void PonerBotones()
    {
        foreach (GameObject b in botones)
        {
            Destroy(b);
        }
        botones.Clear();
        botonesCategoria.Clear();
        tiposBotones.Clear();
        botonesConstru.Clear();
        construsBotones.Clear();
        // In map-editor mode, only category icons and resources not marked hideEditor get buttons,
        // with empty tooltips. None go into botonesConstru, so the interactable pass in
        // ActualizaBotones touches none.
        if (MotorSc.editaMapas)
        {
            foreach (Sprite s in iconosCategoriaEditor)
            {
                botones.Add(NuevoBoton(menuEditor, s, "", ""));
            }
            foreach (Motor.RecursosClass r in MotorSc.RecursosTodos)
            {
                if (!r.hideEditor) botones.Add(NuevoBoton(menuEditor, r.preview, r.nombre, ""));
            }
        }
        else
        {
            // Each visible type gets a category button followed by its constructions' buttons, all
            // under the same menu. A visible construction with no type matches no type, so it gets
            // no button.
            foreach (Motor.TiposConstrusClass t in MotorSc.tiposVisibles)
            {
                GameObject bc = NuevoBoton(menuConstrucciones, t.icono, t.nombre, "");
                botones.Add(bc);
                botonesCategoria.Add(bc);
                tiposBotones.Add(t);
                foreach (Motor.ConstruClass c in MotorSc.construsVisibles)
                {
                    if (c.tipo != t) continue;
                    GameObject b = NuevoBoton(menuConstrucciones, c.preview, Mayuscula(NombreConstru(c.noCod)), Localization.Get("icosto") + ": " + TextoRecursos(c.pre));
                    botones.Add(b);
                    botonesConstru.Add(b);
                    construsBotones.Add(c);
                }
            }
            PoneAtajos();
        }
        botonesPuestos = true;
    }

    public void PoneAtajos()
    {
        for (int k = 0; k < botonesCategoria.Count; k++)
        {
            // The header is the type name, followed by the bound key in brackets when Atajo finds
            // one. An unknown shortcut code adds nothing.
            string tecla = Atajo(tiposBotones[k].atajo);
            botonesCategoria[k].GetComponent<TooltipTrigger>().header = tiposBotones[k].nombre + (tecla.Length > 0 ? " [" + tecla + "]" : "");
        }
    }

    /// <summary>
    /// Maps a type's shortcut code to the matching key field of GameManager.GM. Unknown codes give
    /// "".
    /// </summary>
    private string Atajo(string atajo)
    {
        switch (atajo)
        {
            case "road": return GameManager.GM.road.ToString();
            case "house": return GameManager.GM.house.ToString();
            case "farm": return GameManager.GM.farm.ToString();
            case "industria": return GameManager.GM.industria.ToString();
            case "park": return GameManager.GM.park.ToString();
            case "train": return GameManager.GM.train.ToString();
            case "buldozer": return GameManager.GM.buldozer.ToString();
        }
        return "";
    }

    private GameObject NuevoBoton(GameObject padre, Sprite icono, string titulo, string contenido)
    {
        GameObject b = NuevaCaja(botonConstru, padre);
        b.GetComponent<Image>().sprite = icono;
        b.GetComponent<TooltipTrigger>().header = titulo;
        b.GetComponent<TooltipTrigger>().content = contenido;
        return b;
    }

    private GameObject NuevaCaja(GameObject molde, GameObject padre)
    {
        // The copy is placed at its parent's position and parented to it, then activated so it
        // shows even if the mold itself is inactive.
        GameObject caja = Instantiate(molde, padre.transform.position, Quaternion.identity, padre.transform);
        caja.SetActive(true);
        return caja;
    }

    public int[] CalcularTailleModelo(string noCod)
    {
        // Takes the largest X and the largest Y separately over all models of the construction,
        // with a minimum of 1×1. Models of 2×1 and 1×3 give {2, 3}.
        int[] taille = new int[] { 1, 1 };
        foreach (Motor.ModeloClass mo in MotorSc.ModelosTodos)
        {
            if (mo.noCodCon == noCod)
            {
                taille[0] = Mathf.Max(taille[0], mo.porteX);
                taille[1] = Mathf.Max(taille[1], mo.porteY);
            }
        }
        return taille;
    }

    public int CalcularMenorTailleModelo(string noCod)
    {
        int menor = 0;
        foreach (Motor.ModeloClass mo in MotorSc.ModelosTodos)
        {
            // Each model is measured by its longer side, and the smallest of these is kept. Models
            // of 2×1 and 3×3 give 2. No models gives 1.
            if (mo.noCodCon == noCod && (menor == 0 || Mathf.Max(mo.porteX, mo.porteY) < menor))
            {
                menor = Mathf.Max(mo.porteX, mo.porteY);
            }
        }
        return Mathf.Max(1, menor);
    }

    public bool DentroDelArea(int i, int j)
    {
        //el área donde actúa el jugador es el escaque que apunta; si no apunta a ninguno, no hay límite
        return xInforma < 0 || (i == xInforma && j == yInforma);
    }

    #endregion

    #region Avisos y sonidos

    public void Avisar(string texto, float tiempo)
    {
        // Only one center notice exists. A new call replaces the text and resets the deadline that
        // Update checks.
        textoAviso.text = texto;
        textoAviso.gameObject.SetActive(true);
        finAviso = Time.time + tiempo;
    }

    public void AvisarArriba(string texto, float tiempo, string colorHex = null, bool destacado = false)
    {
        // The color tag goes inside the bold tag, so a highlighted colored notice reads
        // <b><color=#..>text</color></b>.
        if (colorHex != null) texto = "<color=#" + colorHex + ">" + texto + "</color>";
        if (destacado) texto = "<b>" + texto + "</b>";
        avisosArriba.Insert(0, texto);
        avisosHasta.Insert(0, Time.time + tiempo);
        // Once a seventh notice arrives, the oldest (index 6) is dropped from both parallel lists
        // together.
        if (avisosArriba.Count > 6)
        {
            avisosArriba.RemoveAt(6);
            avisosHasta.RemoveAt(6);
        }
        EscribeAvisosArriba();
    }

    private void EscribeAvisosArriba()
    {
        textoArriba.text = string.Join("\n", avisosArriba);
        textoArriba.gameObject.SetActive(avisosArriba.Count > 0);
    }

    public void AvisarMod(string texto)
    {
        // Mod messages build up, because nothing here clears the text. Each "<p>" becomes a line
        // break.
        textoMod.text = textoMod.text + texto.Replace("<p>", "\n") + "\n";
        textoMod.gameObject.SetActive(true);
    }

    public void Sonar(int cual)
    {
        // Uses the AudioSource on this object. Setting a new clip and calling Play cuts off any
        // sound already playing.
        AudioSource fuente = GetComponent<AudioSource>();
        fuente.clip = sonidos[cual];
        fuente.Play();
    }

    public void VerAlertas(bool enElAire)
    {
        // Alerts show only when Motor's verAlertas is on and the camera is in aerial view. They
        // are found as children tagged "alerta" under objects tagged "bloque".
        bool ver = MotorSc.verAlertas && enElAire;
        foreach (GameObject bloque in GameObject.FindGameObjectsWithTag("bloque"))
        {
            foreach (Transform hijo in bloque.transform)
            {
                if (hijo.tag == "alerta") hijo.gameObject.SetActive(ver);
            }
        }
    }

    #endregion

    #region Textos

    public string Remplazador(string texto, string a, string b = "", string c = "", string d = "", string e = "")
    {
        // Placeholders are replaced in order from {0} to {4}, and missing arguments become "", so
        // unused placeholders disappear. A value that itself contains a later placeholder such as
        // "{1}" would be replaced in turn.
        return texto.Replace("{0}", a).Replace("{1}", b).Replace("{2}", c).Replace("{3}", d).Replace("{4}", e);
    }

    public string NombreConstru(string noCod)
    {
        string nombre = Localization.Get("b_" + noCod);
        // When the localized name contains "ERROR" and the construction exists, its own name field
        // is used instead.
        if (nombre.Contains("ERROR") && MotorSc.cidString2Constru(noCod, false) != null)
        {
            return MotorSc.cidString2Constru(noCod, false).no; //las de los mods traen su nombre
        }
        return nombre;
    }

    public string Float2KMComas(float valor, bool comas, bool km)
    {
        // The sign is split off and the absolute value is rounded. Examples: 1,234,567 → "1.2M";
        // 15,380 → "15.4K"; 1234.56 with comas → "1,234.6". Below 10,000, or with km off, one
        // decimal is kept only when it is nonzero.
        string signo = valor < 0 ? "-" : "";
        float abs = Mathf.Abs(valor);
        if (km && abs >= 1000000)
        {
            return signo + (Mathf.Round(abs / 100000) / 10).ToString(CultureInfo.InvariantCulture) + "M";
        }
        if (km && abs >= 10000)
        {
            return signo + (Mathf.Round(abs / 100) / 10).ToString(CultureInfo.InvariantCulture) + "K";
        }
        return signo + (Mathf.Round(abs * 10) / 10).ToString(comas ? "#,0.#" : "0.#", CultureInfo.InvariantCulture);
    }

    public string Lista2And(List<string> lista, string y)
    {
        // An empty list gives "" and a single item gives itself. ["a","b","c"] with y gives "a, b
        // y c".
        if (lista.Count < 2)
        {
            return string.Join("", lista);
        }
        return string.Join(", ", lista.GetRange(0, lista.Count - 1)) + " " + y + " " + lista[lista.Count - 1];
    }

    public string Mayuscula(string s)
    {
        if (string.IsNullOrEmpty(s))
        {
            return string.Empty;
        }
        return char.ToUpper(s[0]) + s.Substring(1);
    }

    private string TextoRecursos(Dictionary<Motor.RecursosAcumulablesClass, float> recursos)
    {
        List<string> partes = new List<string>();
        // Each entry becomes "amount name", and entries are joined with commas in the dictionary's
        // order.
        foreach (KeyValuePair<Motor.RecursosAcumulablesClass, float> kvp in recursos)
        {
            partes.Add(Float2KMComas(kvp.Value, true, true) + " " + Localization.Get("resources_" + kvp.Key.nombreCodificado));
        }
        return string.Join(", ", partes);
    }

    #endregion

    #region Tutorial

    public void actualizaTutorial(bool avanza, bool porClic = false)
    {
        List<tutorialClase> tuto = MotorSc.InicSc.tutorial;
        int actual = TutorialPendiente();
        // The pending step finishes on a click only if it is marked clic and is the one on screen.
        // Otherwise it finishes when it has at least one next condition and all of them hold. When
        // it does not finish, avanza moves the view forward one step, never past the pending one.
        if (actual < tuto.Count && ((porClic && tuto[actual].clic && tutorialViendo == actual) || (tuto[actual].next.Count > 0 && tuto[actual].next.TrueForAll(CumpleCondicion))))
        {
            TerminaPaso(actual);
        }
        else if (avanza && tutorialViendo < actual)
        {
            tutorialViendo++;
        }
        EscribeTutorial();
    }

    public void retrocedeTutorial()
    {
        if (tutorialViendo > 0) tutorialViendo--;
        EscribeTutorial();
    }

    public void PasaTutorial(string paso)
    {
        int actual = TutorialPendiente();
        // Finishes the pending step only when its ok tag equals the given name. Any other name, or
        // a finished tutorial, changes nothing.
        if (actual < MotorSc.InicSc.tutorial.Count && MotorSc.InicSc.tutorial[actual].ok == paso)
        {
            TerminaPaso(actual);
            EscribeTutorial();
        }
    }

    private void TerminaPaso(int k)
    {
        MotorSc.InicSc.tutorial[k].done = true;
        // If the finished step was on screen, the view jumps to the new pending step. Otherwise
        // the player keeps browsing where they were.
        if (tutorialViendo == k) tutorialViendo = TutorialPendiente();
        Sonar(1);
    }

    /// <summary>
    /// Returns the index of the first unfinished step, or the step count when all are done.
    /// </summary>
    private int TutorialPendiente()
    {
        int k = 0;
        while (k < MotorSc.InicSc.tutorial.Count && MotorSc.InicSc.tutorial[k].done) k++;
        return k;
    }

    private void EscribeTutorial()
    {
        List<tutorialClase> tuto = MotorSc.InicSc.tutorial;
        int actual = TutorialPendiente();
        // Once every step is done, the tutorial panel is hidden.
        if (actual >= tuto.Count)
        {
            fondoTutorial.SetActive(false);
            return;
        }
        tutorialViendo = Mathf.Min(tutorialViendo, actual);
        string t = "<size=" + Mathf.Round(100 * tailleFuente) + "%>" + Localization.Get(tuto[tutorialViendo].text) + "\n";
        // Link 0 goes back and link 1 goes forward. Forward is offered when the viewer is behind
        // the pending step, or when that step waits for a click. Viewing step 3 of 10 shows
        // "3/10".
        if (tutorialViendo > 0) t += "<link=0><u>«</u></link>  ";
        t += (tutorialViendo + 1) + "/" + tuto.Count;
        if (tutorialViendo < actual || tuto[tutorialViendo].clic) t += "  <link=1><u>»</u></link>";
        textoTutorial.text = t + "</size>";
    }

    private bool CumpleCondicion(nextClase n)
    {
        // There are four kinds of condition: a global variable value, a resource amount, a count
        // of built constructions, or a count of map tiles holding that construction next to water
        // or on snow.
        if (n.globalVariable)
        {
            return MiVG(n.type) >= n.q;
        }
        if (!n.buildings)
        {
            return MotorSc.misRecursosAcumulablesX[MotorSc.RecursosAcumulablesX[MotorSc.recursoAcumulableString2int(n.type)]] >= n.q;
        }
        if (!(n.withRiver || n.withSea || n.withWater || n.withSnow))
        {
            return MotorSc.cidString2Constru(n.type, false) != null && MotorSc.cidString2Constru(n.type, false).nHay >= n.q;
        }
        int hay = 0;
        for (int i = 0; i < MotorSc.L; i++)
        {
            for (int j = 0; j < MotorSc.L; j++)
            {
                // A tile counts if it holds a construction or a road of the given code. withSnow
                // requires the tile's biome value to be 7, and withWater accepts river, sea or
                // artificial water next to the tile.
                if ((MotorSc.mapa[i, j].tipoEsc == Motor.TipoEscaque.construccion || MotorSc.mapa[i, j].tipoEsc == Motor.TipoEscaque.camino) && MotorSc.mapa[i, j].constru.noCod == n.type
                    && (!n.withRiver || MotorSc.VecinoAguaRio(i, j)) && (!n.withSea || MotorSc.VecinoAguaMar(i, j))
                    && (!n.withWater || MotorSc.VecinoAguaRio(i, j) || MotorSc.VecinoAguaMar(i, j) || MotorSc.VecinoAguaArtificial(i, j))
                    && (!n.withSnow || MotorSc.mapa[i, j].bioma == 7))
                {
                    hay++;
                }
            }
        }
        return hay >= n.q;
    }

    #endregion

    #region Info, urbepedia y minimapa

    public void TextoInformativoYeyuna(int i, int j, bool desdeLink, int cid, bool general)
    {
        iInfo = i;
        jInfo = j;
        // (i, j) may be a secondary tile of a larger building. ijPatio2ijLonko gives its main
        // tile, whose construction is shown.
        int[] lonko = MotorSc.ijPatio2ijLonko(i, j);
        Motor.ConstruClass enMapa = MotorSc.mapa[lonko[0], lonko[1]].constru;
        // A non-negative cid, as from a link, shows that construction instead of what stands on
        // the map.
        Motor.ConstruClass c = cid >= 0 ? MotorSc.ConstruccionesTodas[cid] : enMapa;
        // A fresh click, not a link, moves the pointer to this tile and restarts the link history.
        if (!desdeLink)
        {
            xInforma = i;
            yInforma = j;
            historiaClics.Clear();
            textoHistoricoAtras.SetActive(false);
        }
        string texto;
        if (c == null)
        {
            // With no construction, the resource on the clicked tile itself is shown, not the main
            // tile's. If there is none, the panel closes.
            Motor.RecursosClass rec = MotorSc.mapa[i, j].recurso;
            if (rec == null || rec.recurso == null)
            {
                CierraInfo();
                return;
            }
            texto = "<b>" + rec.nombre + "</b>\n" + Localization.Get("resources_" + rec.recurso.nombreCodificado) + ": " + Float2KMComas(rec.cantidad, true, true);
            prevInfo.sprite = rec.preview;
        }
        else
        {
            if (!desdeLink) historiaClics.Add(c.noCod);
            texto = TextoConstru(c);
            // Only for the construction actually on the map, and not in general view, Motor's
            // checks are run so their text in ayuya shows in red.
            if (!general && c == enMapa)
            {
                ayuya = "";
                MotorSc.SatisfaceRestricciones(c.cid, lonko[0], lonko[1], MotorSc.mapa[lonko[0], lonko[1]].emplazamiento, true, true);
                MotorSc.TieneRecursosAcumulablesTasa(c.cid);
                if (ayuya.Length > 0) texto += "\n<color=#FF6969>" + ayuya + "</color>";
            }
            prevInfo.sprite = c.preview;
        }
        prevInfo.gameObject.SetActive(prevInfo.sprite != null);
        textoInfo.text = "<size=" + Mathf.Round(100 * tailleFuente) + "%>" + texto + "</size>";
        textoInfo.gameObject.SetActive(true);
        // The panel stays for 30 seconds, after which Update closes it.
        tiempoMuestraInfo = Time.time + 30;
    }

    private string TextoConstru(Motor.ConstruClass c)
    {
        string t = "<b>" + Mayuscula(NombreConstru(c.noCod)) + "</b>";
        if (!string.IsNullOrEmpty(c.texto)) t += "\n<i>" + c.texto + "</i>";
        if (c.pre.Count > 0) t += "\n<b>" + Localization.Get("icosto") + ":</b> " + TextoRecursos(c.pre);
        Dictionary<Motor.RecursosAcumulablesClass, float> produce = new Dictionary<Motor.RecursosAcumulablesClass, float>();
        Dictionary<Motor.RecursosAcumulablesClass, float> consume = new Dictionary<Motor.RecursosAcumulablesClass, float>();
        // Signed proAc entries are split into production and consumption. Consumption is shown as
        // positive amounts.
        foreach (KeyValuePair<Motor.RecursosAcumulablesClass, float> kvp in c.proAc)
        {
            if (kvp.Value > 0) produce[kvp.Key] = kvp.Value;
            if (kvp.Value < 0) consume[kvp.Key] = -kvp.Value;
        }
        if (produce.Count > 0) t += "\n<b>" + Localization.Get("211") + ":</b> " + TextoRecursos(produce);
        if (consume.Count > 0) t += "\n<b>" + Localization.Get("210") + ":</b> " + TextoRecursos(consume);
        if (c.guarda.Count > 0) t += "\n<b>" + Localization.Get("209") + ":</b> " + TextoRecursos(c.guarda);
        List<string> partes = new List<string>();
        foreach (KeyValuePair<string, Motor.RadioClass> kvp in c.construRadio)
        {
            // Each radius requirement reads as the amount, "or less" when masQue is false, then
            // the linked construction. A radius of 0 or less uses the whole-city phrase instead.
            partes.Add(kvp.Value.cuanto + (kvp.Value.masQue ? " " : " " + Localization.Get("ioMenos") + " ") + "<link=" + kvp.Key + "><u>" + NombreConstru(kvp.Key) + "</u></link> "
                + (kvp.Value.radio > 0 ? Remplazador(Localization.Get("iradioY"), kvp.Value.radio.ToString()) : Localization.Get("iradioYCidade")));
        }
        if (partes.Count > 0) t += "\n<b>" + Mayuscula(Localization.Get("iyouNeed")) + ":</b> " + string.Join(", ", partes);
        partes.Clear();
        foreach (string evo in c.evoluciona)
        {
            if (evo != c.noCod) partes.Add("<link=" + evo + "><u>" + NombreConstru(evo) + "</u></link>");
        }
        if (partes.Count > 0) t += "\n<b>" + Localization.Get("ievoluciona") + ":</b> " + string.Join(", ", partes);
        // Unlock conditions are listed only while the construction is still locked. Keys prefixed
        // nConstrus_ are counts of a construction, and the rest are global variables.
        if (MotorSc.Bloqueado(c.desbloquea, c.cid))
        {
            partes.Clear();
            foreach (KeyValuePair<string, float> kvp in c.desbloquea)
            {
                if (kvp.Key.Contains("nConstrus_"))
                {
                    partes.Add(kvp.Value + " " + NombreConstru(kvp.Key.Replace("nConstrus_", "")));
                }
                else
                {
                    partes.Add(Localization.Get("gv_" + kvp.Key) + " " + kvp.Value);
                }
            }
            t += "\n<b>" + Localization.Get("idesbloquea") + ":</b> " + string.Join(", ", partes);
        }
        return t;
    }

    private void CierraInfo()
    {
        textoInfo.gameObject.SetActive(false);
        prevInfo.gameObject.SetActive(false);
        textoHistoricoAtras.SetActive(false);
        // Closing the info panel also removes the range cubes.
        MataCubosAlcance();
    }

    public void AgregaUrbepedia(bool inicio)
    {
        if (inicio)
        {
            historiaClics.Clear();
            CierraInfo();
        }
        string t = "";
        // Constructions are grouped by type, linked by code and filtered by noDisponible. Types
        // with no available construction are left out.
        foreach (Motor.TiposConstrusClass tipo in MotorSc.TiposConstrusX)
        {
            List<string> enlaces = new List<string>();
            foreach (Motor.ConstruClass c in MotorSc.ConstruccionesTodas)
            {
                if (c.tipo == tipo && !c.noDisponible) enlaces.Add("<link=" + c.noCod + ">" + Mayuscula(NombreConstru(c.noCod)) + "</link>");
            }
            if (enlaces.Count > 0) t += "<b>" + tipo.nombre + "</b>\n" + string.Join("\n", enlaces) + "\n\n";
        }
        textoUrbepedia.text = t;
    }

    public void PonerAlcance(int x, int z, int alcance, int alcance2, int cid, bool conTaille)
    {
        int[] taille = conTaille ? CalcularTailleModelo(MotorSc.ConstruccionesTodas[cid].noCod) : new int[] { 1, 1 };
        foreach (int radio in new int[] { alcance, alcance2 })
        {
            // One cube is made per positive radius, so up to two. The center is shifted by half
            // the footprint beyond one tile.
            if (radio <= 0) continue;
            GameObject cubo = Instantiate(cuboAlcance, new Vector3(x + (taille[0] - 1) * MotorSc.escala / 2, 0.2f, z + (taille[1] - 1) * MotorSc.escala / 2), Quaternion.identity);
            // Size is (2×radius + footprint) tiles times the map scale. A radius of 2 on a 3-tile
            // footprint spans 7 tiles.
            cubo.transform.localScale = new Vector3((2 * radio + taille[0]) * MotorSc.escala, 0.1f, (2 * radio + taille[1]) * MotorSc.escala);
            cubo.SetActive(true);
            cubosAlcance.Add(cubo);
        }
    }

    public void MataCubosAlcance()
    {
        foreach (GameObject cubo in cubosAlcance)
        {
            Destroy(cubo);
        }
        cubosAlcance.Clear();
    }

    public void actualizarNombresZ()
    {
        //los nombres de las estaciones, sobre el mapa
        foreach (Motor.EstacionClase e in new List<Motor.EstacionClase>(nombresEstaciones.Keys))
        {
            if (!MotorSc.estaciones.Contains(e))
            {
                Destroy(nombresEstaciones[e]);
                nombresEstaciones.Remove(e);
            }
        }
        foreach (Motor.EstacionClase e in MotorSc.estaciones)
        {
            if (!nombresEstaciones.ContainsKey(e))
            {
                GameObject nombre = Instantiate(letrero, new Vector3(MotorSc.itox(e.posx), 6, MotorSc.itox(e.posy)), Quaternion.identity);
                // The label is named "Text" on purpose, per the comment, so MiraDeFrente treats it
                // as fixed.
                nombre.name = "Text"; //MiraDeFrente lo deja quieto
                nombre.SetActive(true);
                nombresEstaciones[e] = nombre;
            }
            // The text is rewritten on every call, so renamed stations update too.
            nombresEstaciones[e].GetComponent<TMP_Text>().text = e.nombre;
        }
    }

    public void irA(int x, int z)
    {
        xInforma = x;
        yInforma = z;
        RaycastHit hit;
        // Casts a ray from this object along its forward axis. The object is moved horizontally by
        // the gap between the hit point and the tile's world position, so it then looks at the
        // tile. If the ray misses, nothing moves.
        if (Physics.Raycast(transform.position, transform.forward, out hit, 1000f))
        {
            transform.position = transform.position + new Vector3(MotorSc.itox(x) - hit.point.x, 0, MotorSc.itox(z) - hit.point.z);
        }
        actualizaPosicionMiniMapa();
    }

    public void actualizaPosicionMiniMapa()
    {
        RaycastHit hit;
        Physics.Raycast(transform.position, transform.forward, out hit, 1000f);
        // Converts the ground point to tile units and scales to minimap size, clamped to 15–185.
        // With L = 100 and TailleMiniMap = 200, tile 50 maps to 100.
        MotorSc.circulo.GetComponent<RectTransform>().anchoredPosition = new Vector2(
            Mathf.Clamp(MotorSc.xtoi(hit.point.x) * MotorSc.TailleMiniMap / MotorSc.L, 15, 185),
            Mathf.Clamp(MotorSc.xtoi(hit.point.z) * MotorSc.TailleMiniMap / MotorSc.L, 15, 185));
    }

    public IEnumerator EcharVistazoMiniMapa()
    {
        //en el minimapa parpadean las construcciones del tipo que se está mostrando
        if (mirandoMiniMapa || !textoInfo.gameObject.activeSelf || historiaClics.Count == 0) yield break;
        mirandoMiniMapa = true;
        string cual = historiaClics[historiaClics.Count - 1];
        List<SpriteRenderer> cuadros = new List<SpriteRenderer>();
        List<Color> colores = new List<Color>();
        for (int i = 0; i < MotorSc.L; i++)
        {
            for (int j = 0; j < MotorSc.L; j++)
            {
                // Only tiles holding that construction or road code, with a live object, are
                // touched. Every sprite child is turned white after its color is saved.
                if ((MotorSc.mapa[i, j].tipoEsc != Motor.TipoEscaque.construccion && MotorSc.mapa[i, j].tipoEsc != Motor.TipoEscaque.camino) || MotorSc.mapa[i, j].constru.noCod != cual || MotorSc.mapa[i, j].Objeto == null) continue;
                foreach (Transform hijo in MotorSc.mapa[i, j].Objeto.transform)
                {
                    SpriteRenderer cuadro = hijo.GetComponent<SpriteRenderer>();
                    if (cuadro == null) continue;
                    cuadros.Add(cuadro);
                    colores.Add(cuadro.color);
                    cuadro.color = new Color(1f, 1f, 1f);
                }
            }
        }
        float hasta = Time.time + 1f;
        while (Time.time < hasta)
        {
            yield return null;
        }
        for (int k = 0; k < cuadros.Count; k++)
        {
            // The null check covers sprites destroyed during the one-second wait. Their saved
            // colors are skipped.
            if (cuadros[k] != null) cuadros[k].color = colores[k];
        }
        mirandoMiniMapa = false;
    }

    #endregion

    #region Políticas

    public void AgregaMenuPolitica(int nivel)
    {
        foreach (GameObject g in cajasPoliticas)
        {
            Destroy(g);
        }
        cajasPoliticas.Clear();
        foreach (politicaClase pol in MotorSc.InicSc.politicas)
        {
            // Policies above the given level are hidden unless already active. Region policies
            // show only when the region matches the chosen one.
            if ((pol.level > nivel && !pol.activate) || (pol.region > 0 && pol.region != DatosEternos.Instance.regionElecta)) continue;
            string nombre = Mayuscula(Localization.Get("pol_" + pol.codeName));
            string contenido = Localization.Get("pol_desc_" + pol.codeName);
            if (pol.needPolicy.Count > 0) contenido += "\n" + Remplazador(Localization.Get("ipolNecesita"), NombresPoliticas(pol.needPolicy));
            if (pol.incompatible.Count > 0) contenido += "\n" + Remplazador(Localization.Get("ipolIncompatible"), NombresPoliticas(pol.incompatible));
            GameObject caja = NuevaCaja(cajita, menuPoliticas);
            caja.GetComponent<TMP_Text>().text = pol.activate ? "<b>✔ " + nombre + "</b>" : nombre;
            caja.GetComponent<TooltipTrigger>().header = nombre;
            caja.GetComponent<TooltipTrigger>().content = contenido;
            cajasPoliticas.Add(caja);
        }
    }

    private string NombresPoliticas(List<string> codigos)
    {
        List<string> nombres = new List<string>();
        foreach (string cod in codigos)
        {
            nombres.Add(Localization.Get("pol_" + cod));
        }
        return string.Join(", ", nombres);
    }

    public void CambiarPolitica(string codeName, bool conBoton)
    {
        int k = MotorSc.Politica2int(codeName);
        politicaClase pol = MotorSc.InicSc.politicas[k];
        // Prerequisites and incompatibilities are checked only when the player turns a policy on
        // with a button. Turning it off, or changing it by code, skips them. The first failure
        // shows a 5-second notice and changes nothing.
        if (conBoton && !pol.activate)
        {
            foreach (string necesita in pol.needPolicy)
            {
                if (!MotorSc.InicSc.politicas[MotorSc.Politica2int(necesita)].activate)
                {
                    Avisar(Remplazador(Localization.Get("ipolNecesita"), Localization.Get("pol_" + necesita)), 5);
                    return;
                }
            }
            foreach (politicaClase otra in MotorSc.InicSc.politicas)
            {
                if (otra.activate && (pol.incompatible.Contains(otra.codeName) || otra.incompatible.Contains(pol.codeName)))
                {
                    Avisar(Remplazador(Localization.Get("ipolIncompatible"), Localization.Get("pol_" + otra.codeName)), 5);
                    return;
                }
            }
        }
        // After the toggle, Motor applies it to rates, then constructions, then production
        // modifiers, with +1 when on and −1 when off. The menu is then rebuilt.
        pol.activate = !pol.activate;
        MotorSc.AgregaPoliticaATasas(k, pol.activate);
        MotorSc.AgregaPoliticaAConstrus(k, pol.activate);
        MotorSc.SumaModificadorProduccionPolitica(pol, pol.activate ? 1 : -1);
        if (conBoton) Sonar(2);
        AgregaMenuPolitica(MotorSc.nivelPoliticas);
    }

    #endregion

    #region Paths y victoria

    public void AgregaPaths()
    {
        foreach (GameObject g in cajasPaths)
        {
            Destroy(g);
        }
        cajasPaths.Clear();
        foreach (KeyValuePair<string, string> path in MotorSc.nombrePath)
        {
            // Only the city's chosen path has stars, and every other path shows 0.
            int estrellas = MotorSc.pathTipo == path.Key ? MotorSc.pathEstrellas : 0;
            string nombre = Mayuscula(Localization.Get("path_name_" + path.Key));
            string contenido = "";
            foreach (logritoClass l in MotorSc.InicSc.Logros)
            {
                if (l.path != path.Key) continue;
                contenido += "\n<b>" + l.level + " ★: " + Localization.Get(l.level <= estrellas ? "64" : "65") + "</b>";
                if (l.effect != null) contenido += "\n" + Localization.Get(l.effect);
                foreach (logroNecesita n in l.needs)
                {
                    contenido += "\n - " + TextoNecesita(n);
                }
                string desbloquea = MotorSc.QueDesbloqueaPorEstrellitas(path.Key, l.level);
                if (desbloquea.Length > 0) contenido += "\n + " + desbloquea;
            }
            GameObject caja = NuevaCaja(cajita, menuPaths);
            // Filled stars are followed by empty ones up to the path's highest level. With 2 stars
            // of 5, the label reads ★★☆☆☆.
            caja.GetComponent<TMP_Text>().text = "<color=#" + MotorSc.colorPath[path.Key] + ">" + nombre + "</color> " + new string('★', estrellas) + new string('☆', Mathf.Max(0, NivelMaximo(path.Key) - estrellas));
            caja.GetComponent<TooltipTrigger>().header = nombre;
            caja.GetComponent<TooltipTrigger>().content = contenido;
            cajasPaths.Add(caja);
        }
    }

    public void ModificaPath()
    {
        // With no path yet, the first level-1 achievement whose needs all hold decides the path,
        // with 0 stars. If none holds, nothing happens.
        if (string.IsNullOrEmpty(MotorSc.pathTipo))
        {
            foreach (logritoClass l in MotorSc.InicSc.Logros)
            {
                if (l.level == 1 && l.needs.TrueForAll(Cumple))
                {
                    MotorSc.pathTipo = l.path; //el primer path que se cumple es el de la ciudad
                    MotorSc.pathEstrellas = 0;
                    break;
                }
            }
            if (string.IsNullOrEmpty(MotorSc.pathTipo)) return;
        }
        string path = MotorSc.pathTipo;
        bool sube = false;
        logritoClass siguiente = Logro(path, MotorSc.pathEstrellas + 1);
        // Several levels can be gained in one call while each next level's needs hold. Each gain
        // is recorded in PlayerPrefs under biome, path and level, with a 10-second notice and
        // sound 9.
        while (siguiente != null && siguiente.needs.TrueForAll(Cumple))
        {
            MotorSc.pathEstrellas++;
            PlayerPrefs.SetInt("logrito_" + DatosEternos.Instance.biomaElecto + "_" + path + "_" + MotorSc.pathEstrellas, 1);
            string texto = Remplazador(Localization.Get("ipathNivel"), Mayuscula(Localization.Get("path_name_" + path)), MotorSc.pathEstrellas.ToString());
            if (siguiente.effectPost != null) texto += ". " + Localization.Get(siguiente.effectPost);
            string desbloquea = MotorSc.QueDesbloqueaPorEstrellitas(path, MotorSc.pathEstrellas);
            if (desbloquea.Length > 0) texto += ". " + desbloquea + ": " + Localization.Get("iunlocked");
            AvisarArriba(texto, 10, MotorSc.colorPath[path], true);
            Sonar(9);
            sube = true;
            siguiente = Logro(path, MotorSc.pathEstrellas + 1);
        }
        if (sube)
        {
            MotorSc.DesbloqueaPorEstrellitas();
            AgregaPaths();
            // Reaching the path's highest level plays sound 7 and triggers the non-prologue
            // victory.
            if (MotorSc.pathEstrellas == NivelMaximo(path))
            {
                Sonar(7);
                Victoria(false);
            }
        }
    }

    public void ModificaLogro(int cid)
    {
        //si algún path pide esta construcción, se revisa
        string noCod = MotorSc.ConstruccionesTodas[cid].noCod;
        foreach (logritoClass l in MotorSc.InicSc.Logros)
        {
            // Any path's achievement that needs this construction triggers a recheck, not just the
            // chosen path's.
            if (l.needs.Exists(n => n.isBuilding && n.what == noCod))
            {
                ModificaPath();
                return;
            }
        }
    }

    private logritoClass Logro(string path, int nivel)
    {
        return MotorSc.InicSc.Logros.Find(l => l.path == path && l.level == nivel);
    }

    private int NivelMaximo(string path)
    {
        int maximo = 0;
        foreach (logritoClass l in MotorSc.InicSc.Logros)
        {
            if (l.path == path) maximo = Mathf.Max(maximo, l.level);
        }
        return maximo;
    }

    private float Cuanto(logroNecesita n)
    {
        if (n.isBuilding)
        {
            return MotorSc.cidString2Constru(n.what, false) == null ? 0 : MotorSc.cidString2Constru(n.what, false).nHay;
        }
        if (n.isVg)
        {
            return MiVG(n.what);
        }
        // Resource needs are measured by the gross rate from TasaBruta, not by the stock. A
        // resource with no rate entry counts as 0.
        Motor.RecursosAcumulablesClass r = MotorSc.RecursosAcumulablesX[MotorSc.recursoAcumulableString2int(n.what)];
        return MotorSc.misRecursosAcumulablesTasaBruta.ContainsKey(r) ? MotorSc.misRecursosAcumulablesTasaBruta[r] : 0;
    }

    private bool Cumple(logroNecesita n)
    {
        return Cuanto(n) >= n.n;
    }

    private string TextoNecesita(logroNecesita n)
    {
        string que;
        if (n.isBuilding) que = NombreConstru(n.what);
        else if (n.isVg) que = Localization.Get("gv_" + n.what);
        else que = Localization.Get("resources_" + n.what) + " (" + Localization.Get("211") + ")";
        // Shown as "current / needed", both formatted with K/M.
        return que + ": " + Float2KMComas(Cuanto(n), true, true) + " / " + Float2KMComas(n.n, true, true);
    }

    public void Victoria(bool prologo)
    {
        DatosEternos d = DatosEternos.Instance;
        int bioma = d.biomaElecto;
        float poblacion = MiVG("poblacion");
        float felicidad = MiVG("bienestar");
        // Difficulty is rounded to two decimals before use.
        float dificultad = Mathf.Round(100 * MotorSc.Dificultad(bioma, d.LReal, d.recIniciales, d.marElecto, d.rioElecto, d.sinNieve, d.sinDesierto, d.sinLimo, d.ruinasSize, d.bombaFrecuencia, d.bombaFuerza)) / 100;
        // Score is population times difficulty divided by whole years, at least 1. Population
        // 5000, difficulty 1.5 and 30 months (3 years) give 2500.
        int puntos = (int)Mathf.Round(poblacion * dificultad / Mathf.Max(1, Mathf.Ceil(contador / 12)));
        int meses = (int)Mathf.Max(1, contador);
        if (!string.IsNullOrEmpty(MotorSc.pathTipo))
        {
            PlayerPrefs.SetInt("Victoria_" + bioma + "_" + MotorSc.pathTipo, 1);
        }
        if (puntos > PlayerPrefs.GetInt("Puntos_" + bioma, 0))
        {
            PlayerPrefs.SetInt("Puntos_" + bioma, puntos);
        }
        // The best time keeps the fewest months. A stored 0 means no time yet.
        if (PlayerPrefs.GetInt("Tiempo_" + bioma, 0) == 0 || meses < PlayerPrefs.GetInt("Tiempo_" + bioma, 0))
        {
            PlayerPrefs.SetInt("Tiempo_" + bioma, meses);
        }
        Motor.GameTerminado juego = new Motor.GameTerminado(bioma, contador, d.nombreCiudad, System.DateTime.Now.ToBinary().ToString(),
            dificultad, poblacion, felicidad, MotorSc.pathEstrellas, puntos, MotorSc.pathTipo);
        GuardaCarga.SavePlayerTerminado(juego, System.DateTime.Now.ToString("yyyyMMddHHmmssfff"));
        MotorSc.streamTest.AlgunLogroFinal(puntos);
        string texto = "<b>" + Localization.Get("ivictoria") + "</b>\n" + Localization.Get("27") + ": " + puntos + "\n" + Localization.Get("28") + ": " + MotorSc.Contador2Fecha(contador);
        if (!string.IsNullOrEmpty(MotorSc.pathTipo))
        {
            texto += "\n" + Mayuscula(Localization.Get("path_name_" + MotorSc.pathTipo)) + " " + new string('★', MotorSc.pathEstrellas);
        }
        textoVictoria.text = texto;
        textoVictoria.gameObject.SetActive(true);
        if (prologo)
        {
            // Only the prologue ending sets Motor's gameOver. A normal victory lets play continue.
            MotorSc.gameOver = true; //se acabó la demo
        }
    }

    #endregion

    #region Idiomas

    /// <summary>
    /// The index in this list is what IdiomaString2Int returns, so the order matters.
    /// </summary>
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

    public void InicializarIdiomas()
    {
        List<string> nombresIdiomas = new List<string>();
        // Localization keys 401 to 439 are tried. Those missing or empty are skipped, so the
        // dropdown gets only translated names.
        for (int n = 401; n < 440; n++)
        {
            string nombre = Localization.Get(n.ToString());
            if (!nombre.Contains("ERROR") && nombre.Length >= 1)
            {
                nombresIdiomas.Add(nombre);
            }
        }
        acaChantoLosIdiomas.AddOptions(nombresIdiomas);
    }

    public int IdiomaString2Int(string idioma)
    {
        // Matched against the language's enum name. An unknown name is logged and falls back to 0,
        // English.
        int k = nombresIdiomasLista.FindIndex(l => l.ToString() == idioma);
        if (k < 0)
        {
            print("ERROR: No encontró el idioma " + idioma);
            return 0;
        }
        return k;
    }

    #endregion
}
