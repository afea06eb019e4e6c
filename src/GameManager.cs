/*
 * Keeps the game's configurable key bindings in one MonoBehaviour that survives scene loads and is
 * reached through the static GM field. On Awake the first instance marks itself to persist and
 * becomes GM. Any later instance destroys its own GameObject. Every instance then fills its
 * KeyCode properties through CargarLetritas, which reads each binding from PlayerPrefs as the text
 * name of a KeyCode, falls back to a fixed default and parses the text back into the enum. The
 * menu script writes and deletes the same PlayerPrefs keys, so those key strings must stay
 * identical on both sides.
 */
using TMPro;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Shared instance, set by the first Awake that finds it empty; code that reads it before any
    /// GameManager has woken up gets null.
    /// </summary>
    public static GameManager GM;
    //Keys iniciales, vienen del menú

    public KeyCode jump {get;set;}
    /// <summary>
    /// Each binding is a plain auto-property with a public setter. A change made through GM is seen
    /// at once by every reader, but it lasts across runs only if the matching PlayerPrefs string is
    /// also written.
    /// </summary>
    public KeyCode forward {get;set;}
    public KeyCode backward {get;set;}
    public KeyCode left {get;set;}
    public KeyCode right {get;set;}
    public KeyCode rotaRight { get; set; }
    public KeyCode rotaLeft { get; set; }
    public KeyCode minimap { get; set; }
    public KeyCode layers { get; set; }

    /// <summary>
    /// Property names and their PlayerPrefs keys differ in places, for example masRapido is stored
    /// as "masRapidoKey" and politicasKey as "politicasKey". The string passed to GetString in
    /// CargarLetritas is the one to reuse when saving or deleting a binding.
    /// </summary>
    public KeyCode masRapido { get; set; }
    public KeyCode masLento { get; set; }
    public KeyCode pausarKey { get; set; }
    public KeyCode avanzaLuz { get; set; }
    public KeyCode copy { get; set; }
    public KeyCode torre { get; set; }
    public KeyCode vistaInicial { get; set; }
    public KeyCode mostrarUI { get; set; }
    public KeyCode isometricar { get; set; }
    public KeyCode sobreconstru { get; set; }
    public KeyCode politicasKey { get; set; }
    public KeyCode logrosKey { get; set; }
    public KeyCode zoomIn { get; set; }
    public KeyCode zoomOut { get; set; }
    public KeyCode tiltA { get; set; }
    public KeyCode tiltB { get; set; }

    /// <summary>
    /// These building bindings load the same way as the others, but train is stored under "trenKey"
    /// and rotamela under the bare name "rotamela".
    /// </summary>
    public KeyCode road { get; set; }
    public KeyCode house { get; set; }
    public KeyCode farm { get; set; }
    public KeyCode industria { get; set; }
    public KeyCode park { get; set; }
    public KeyCode train { get; set; }
    public KeyCode buldozer { get; set; }
    public KeyCode rotamela { get; set; }

    /// <summary>
    /// Stored under the bare PlayerPrefs key "urbekopedia", with no Key suffix, and defaults to V.
    /// </summary>
    public KeyCode urbekopedia { get; set; }

    private void Awake()
    {
        //Marcamos que el manager no se destruirá entre escenas
        if (GM == null)
        {
            // DontDestroyOnLoad keeps this root GameObject alive when a new scene loads, so the
            // bindings stay loaded across scenes.
            DontDestroyOnLoad(gameObject);
            GM = this;
        }
        //Si ya existe el GM al recargar la escena, el anterior manager se destruye
        else if (GM != this)
        {
            // Destroy is deferred until the end of the frame, so this duplicate still runs
            // CargarLetritas below. That call fills only the duplicate's own properties and leaves
            // GM untouched.
            Destroy(gameObject);
        }
        //Cargamos las teclas guardadas en memoria
        CargarLetritas();
    }

    //Método para guardar y cargar las teclas existentes en el juego, se utilizará en el Menú
    public void CargarLetritas()
    {
        
        // The stored value is a KeyCode name as text. For example, with nothing saved, jumpStr is
        // "LeftControl", and the next line turns it back into KeyCode.LeftControl.
        string jumpStr = PlayerPrefs.GetString("jumpKey", KeyCode.LeftControl.ToString()); //Si no tenemos nada guardado con ese nombre, cogemos la tecla por defecto
        // Enum.Parse with this overload is case-sensitive and throws ArgumentException for text
        // that names no KeyCode. That would stop the method and leave the bindings after this
        // point at their earlier values, which is KeyCode.None on a fresh instance.
        jump = (KeyCode)System.Enum.Parse(typeof(KeyCode), jumpStr);

        string forwardStr = PlayerPrefs.GetString("forwardKey", KeyCode.W.ToString());
        forward = (KeyCode)System.Enum.Parse(typeof(KeyCode), forwardStr);

        string backwardStr = PlayerPrefs.GetString("backwardKey", KeyCode.S.ToString());
        backward = (KeyCode)System.Enum.Parse(typeof(KeyCode), backwardStr);

        string leftStr = PlayerPrefs.GetString("leftKey", KeyCode.A.ToString());
        left = (KeyCode)System.Enum.Parse(typeof(KeyCode), leftStr);

        string rightStr = PlayerPrefs.GetString("rightKey", KeyCode.D.ToString());
        right = (KeyCode)System.Enum.Parse(typeof(KeyCode), rightStr);

        string rotaleftStr = PlayerPrefs.GetString("rotaleftKey", KeyCode.Q.ToString());
        rotaLeft = (KeyCode)System.Enum.Parse(typeof(KeyCode), rotaleftStr);

        string rotarightStr = PlayerPrefs.GetString("rotarightKey", KeyCode.E.ToString());
        rotaRight = (KeyCode)System.Enum.Parse(typeof(KeyCode), rotarightStr);

        string minimapStr = PlayerPrefs.GetString("minimapKey", KeyCode.M.ToString());
        minimap = (KeyCode)System.Enum.Parse(typeof(KeyCode), minimapStr);

        string layersStr = PlayerPrefs.GetString("layersKey", KeyCode.L.ToString());
        layers = (KeyCode)System.Enum.Parse(typeof(KeyCode), layersStr);

        // The default is the KeyCode member named Equals, so the stored text is "Equals", and it
        // is parsed like any other name.
        string masRapidoStr = PlayerPrefs.GetString("masRapidoKey", KeyCode.Equals.ToString());
        masRapido = (KeyCode)System.Enum.Parse(typeof(KeyCode), masRapidoStr);

        string masLentoStr = PlayerPrefs.GetString("masLentoKey", KeyCode.Minus.ToString());
        masLento = (KeyCode)System.Enum.Parse(typeof(KeyCode), masLentoStr);

        string pausarStr = PlayerPrefs.GetString("pausarKey", KeyCode.Space.ToString());
        pausarKey = (KeyCode)System.Enum.Parse(typeof(KeyCode), pausarStr);

        string avanzaLuzStr = PlayerPrefs.GetString("avanzaLuzKey", KeyCode.K.ToString());
        avanzaLuz = (KeyCode)System.Enum.Parse(typeof(KeyCode), avanzaLuzStr);

        string copyStr = PlayerPrefs.GetString("copyKey", KeyCode.O.ToString());
        copy = (KeyCode)System.Enum.Parse(typeof(KeyCode), copyStr);

        string torreStr = PlayerPrefs.GetString("torreKey", KeyCode.G.ToString());
        torre = (KeyCode)System.Enum.Parse(typeof(KeyCode), torreStr);

        string vistaInicialStr = PlayerPrefs.GetString("vistaInicialKey", KeyCode.Y.ToString());
        vistaInicial = (KeyCode)System.Enum.Parse(typeof(KeyCode), vistaInicialStr);

        string mostrarUIStr = PlayerPrefs.GetString("mostrarUIKey", KeyCode.U.ToString());
        mostrarUI = (KeyCode)System.Enum.Parse(typeof(KeyCode), mostrarUIStr);

        string isometricarStr = PlayerPrefs.GetString("isometricarKey", KeyCode.C.ToString());
        isometricar = (KeyCode)System.Enum.Parse(typeof(KeyCode), isometricarStr);

        string sobreconstruStr = PlayerPrefs.GetString("sobreconstruKey", KeyCode.LeftAlt.ToString());
        sobreconstru = (KeyCode)System.Enum.Parse(typeof(KeyCode), sobreconstruStr);

        string politicasStr = PlayerPrefs.GetString("politicasKey", KeyCode.J.ToString());
        politicasKey = (KeyCode)System.Enum.Parse(typeof(KeyCode), politicasStr);

        string logrosStr = PlayerPrefs.GetString("logrosKey", KeyCode.N.ToString());
        logrosKey = (KeyCode)System.Enum.Parse(typeof(KeyCode), logrosStr);

        string zoomInStr = PlayerPrefs.GetString("zoomInKey", KeyCode.Z.ToString());
        zoomIn = (KeyCode)System.Enum.Parse(typeof(KeyCode), zoomInStr);

        string zoomOutStr = PlayerPrefs.GetString("zoomOutKey", KeyCode.X.ToString());
        zoomOut = (KeyCode)System.Enum.Parse(typeof(KeyCode), zoomOutStr);

        string tiltAKeyStr = PlayerPrefs.GetString("tiltAKey", KeyCode.PageUp.ToString());
        tiltA = (KeyCode)System.Enum.Parse(typeof(KeyCode), tiltAKeyStr);

        string tiltBKeyStr = PlayerPrefs.GetString("tiltBKey", KeyCode.PageDown.ToString());
        tiltB = (KeyCode)System.Enum.Parse(typeof(KeyCode), tiltBKeyStr);

        string roadKeyStr = PlayerPrefs.GetString("roadKey", KeyCode.R.ToString());
        road = (KeyCode)System.Enum.Parse(typeof(KeyCode), roadKeyStr);

        string houseKeyStr = PlayerPrefs.GetString("houseKey", KeyCode.H.ToString());
        house = (KeyCode)System.Enum.Parse(typeof(KeyCode), houseKeyStr);

        string farmKeyStr = PlayerPrefs.GetString("farmKey", KeyCode.F.ToString());
        farm = (KeyCode)System.Enum.Parse(typeof(KeyCode), farmKeyStr);

        string industriaKeyStr = PlayerPrefs.GetString("industriaKey", KeyCode.I.ToString());
        industria = (KeyCode)System.Enum.Parse(typeof(KeyCode), industriaKeyStr);

        string parkKeyStr = PlayerPrefs.GetString("parkKey", KeyCode.P.ToString());
        park = (KeyCode)System.Enum.Parse(typeof(KeyCode), parkKeyStr);

        // The property is train but the PlayerPrefs key is "trenKey", the same string MenuScript
        // uses when it saves or deletes this binding.
        string trenKeyStr = PlayerPrefs.GetString("trenKey", KeyCode.T.ToString());
        train = (KeyCode)System.Enum.Parse(typeof(KeyCode), trenKeyStr);

        string buldozerKeyStr = PlayerPrefs.GetString("buldozerKey", KeyCode.B.ToString());
        buldozer = (KeyCode)System.Enum.Parse(typeof(KeyCode), buldozerKeyStr);

        // rotamela and urbekopedia use their bare names as PlayerPrefs keys, matching the strings
        // MenuScript writes and deletes.
        string rotamelaKeyStr = PlayerPrefs.GetString("rotamela", KeyCode.Tab.ToString());
        rotamela = (KeyCode)System.Enum.Parse(typeof(KeyCode), rotamelaKeyStr);

        string urbekopediaStr = PlayerPrefs.GetString("urbekopedia", KeyCode.V.ToString());
        urbekopedia = (KeyCode)System.Enum.Parse(typeof(KeyCode), urbekopediaStr);
    }
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
