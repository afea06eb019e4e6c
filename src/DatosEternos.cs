/*
 * Keeps the settings and choices that must outlive a scene change. In Awake, the first instance
 * marks its object DontDestroyOnLoad and becomes Instance, and any later instance destroys its own
 * object and stops there. The kept instance then records whether Steam initialized, makes sure the
 * saves folder exists, and reads the language, autosave, light and volume settings from
 * PlayerPrefs, each with a default. Last, it lists the streaming-assets folders flagged as active
 * mods. The other public fields hold new-game, load or edit choices that other code sets.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using SpiffyBit.EpicOnlineServices;

public class DatosEternos : MonoBehaviour
{
    public static DatosEternos Instance;

    public string version = "1.0";
    public string caminho = "/saves";
    public bool esSteam;
    public bool prologue = false;
    public bool soloAngliski = false;
    public bool DLC_1, DLC_2;
    public int DLCElecto = 0;

    //Lo que eligió en el menú para el juego nuevo
    public int biomaElecto = 0;
    public int regionElecta = 0;
    public int LReal = 80;
    public int marElecto = 1;
    public int rioElecto = 2;
    public float recIniciales = 1f;
    public bool sinNieve, sinDesierto, sinLimo;
    public float ruinasSize = 0f;
    public float bombaFrecuencia = 6f;
    public float bombaFuerza = 5f;
    public bool conTrenes, conTutorialTrenes;
    public string nombreCiudad;
    public List<string> modsActivados = new List<string>();

    //Para cargar o editar
    public bool editando, estoyCargando;
    public string pathJuegoCargado;
    public bool newRulesTrain, punteada, mostrar;
    public string colorAgua;

    //Configuración
    public SystemLanguage idioma;
    public int autosaveFreq, autosaveFreqDel;
    public int avanzaLuzSolito;
    public int tipoCiclo = 0;
    public bool mueveBordes, mueveAlreves;
    public float volumen, volumenMusica, volumenMaestro;

    private void Awake()
    {
        //Vive entre escenas; si ya existe, éste sobra
        if (Instance == null)
        {
            DontDestroyOnLoad(gameObject);
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
            // Returning here keeps the duplicate from reading PlayerPrefs or adding mods before
            // its object goes away.
            return;
        }

        esSteam = SteamManager.Initialized;
        if (esSteam)
        {
            AchievementSystem.CurrentPlatform = StorePlatform.STEAM;
        }

        // caminho starts with a slash, so this gives persistentDataPath/saves; CreateDirectory
        // does nothing when the folder already exists.
        Directory.CreateDirectory(Application.persistentDataPath + caminho);

        // A stored name that is not a SystemLanguage member makes Enum.Parse throw. Without a
        // stored value, the system language's own name is parsed.
        idioma = (SystemLanguage)System.Enum.Parse(typeof(SystemLanguage), PlayerPrefs.GetString("Idioma", Application.systemLanguage.ToString()));
        autosaveFreq = PlayerPrefs.GetInt("AutoSaveFreq", 5);
        autosaveFreqDel = PlayerPrefs.GetInt("AutoSaveDel", 30);
        avanzaLuzSolito = PlayerPrefs.GetInt("avanzaLuzSolito", 1);
        volumen = PlayerPrefs.GetFloat("Volumen", 0.5f);
        volumenMusica = PlayerPrefs.GetFloat("VolumenMusica", 0.5f);
        volumenMaestro = PlayerPrefs.GetFloat("VolumenMaestro", 0.5f);

        // Only the top-level folders of streamingAssetsPath are checked. A folder "X" is active
        // when PlayerPrefs "mod_X" is 1, and a missing key counts as 0.
        foreach (DirectoryInfo mod in new DirectoryInfo(Application.streamingAssetsPath).GetDirectories())
        {
            if (PlayerPrefs.GetInt("mod_" + mod.Name, 0) == 1)
            {
                modsActivados.Add(mod.Name);
            }
        }
    }
}
