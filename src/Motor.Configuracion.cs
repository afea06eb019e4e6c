/*
 * Handles Motor's settings and a few game helpers. Options-menu callbacks save each choice to
 * PlayerPrefs under a configuracion_ key and apply it at once to Screen, QualitySettings,
 * RenderSettings, the main camera, the depth-of-field post-process or Motor fields.
 * DejaSegunConfiguracion reads those keys back into the UI widgets, and RestablecerConfiguracion
 * deletes them and replays every apply method so the defaults take effect. Several dropdowns turn
 * an index into a value through small literal lists that are repeated across methods and must stay
 * in the same order. The file also scores map difficulty, picks ambient sounds from nearby cells
 * and unlocks models by star progress.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using TMPro;
using SpiffyBit.Localization;
using UnityEngine.Rendering.PostProcessing;

public partial class Motor : MonoBehaviour {
    
    /// <summary>
    /// Sets the extraction amount of every exploited resource whose key has the given x and y,
    /// comparing fields rather than looking the key up. The assignment only compiles because
    /// RecursosExplotando is a reference type, so the stored object is changed in place.
    /// </summary>
    public void ActualizaExtraccionNaturalezaExplotada(Motor.Coordenadas cordo, float valor){
        foreach(KeyValuePair<Motor.Coordenadas, Motor.RecursosExplotando> aPar in misNaturalezaExplotada2){
            if(aPar.Key.x == cordo.x && aPar.Key.y == cordo.y){
                aPar.Value.cuantoExtrae = valor;
            }
        }
    } 
    
    
    /// <summary>
    /// Returns the position in InicSc.politicas of the first policy whose codeName matches, or -1
    /// when none does. Callers must check for -1 before using it as an index.
    /// </summary>
    public int string2Polint(string po){
        int index = 0;
        foreach(politicaClase pol in InicSc.politicas){
            if(pol.codeName == po){
                return index;
            }else{
                index++;
            }
        }
        
        return -1;
    }
    
    
    
    
    /// <summary>
    /// Multiplies a biome base value by factors for map size, start position, water, rivers,
    /// biome-specific options and, for biome 6, bomb settings. Example: bioma 0, taille 80,
    /// starting 1, aguita 1, rio 2 and no flags gives 1 × 1 × 1 × 1 × 1 × 1 = 1. With bioma 3 and
    /// taille 50 it gives 2.4 × 3 = 7.2.
    /// </summary>
    public float Dificultad(float bioma, float taille, float starting, int aguita, int rio, bool sinNieve, bool sinDesierto, bool sinLimo, float ruinasSize, float bombaFrec, float bombaFuerza){
        
        // Biomes 0 and 1 use this formula (1 and 1.2), as does any value not overridden below. For
        // example, 2.5 gives 1.5.
        float ret = 1f + bioma * 0.2f;
        if(bioma ==2){
            ret = 1;
        }else if(bioma ==3){
            ret = 2.4f;
        }else if(bioma ==4){
            ret = 2.7f;
        }else if(bioma ==5){
            ret = 2.5f;
        }else if(bioma ==6){
            ret = 2.9f;
        }
        
        
        float corrup = 1;
        
        // Only biome 6 gets a bomb factor; for every other biome corrup stays 1.
        if(bioma == 6){ //suma por corrupto que puede ser mas del doble de dificil facil
            
            
            if(bombaFrec <= 6){
                // Frequencies 1 to 6 map linearly onto 0.5 to 1.0: 1 gives 0.5, 6 gives 0.5 + 5 ×
                // 0.1 = 1.0.
                corrup *= 0.5f+ (bombaFrec-1) * 0.5f/5; // de 0.5 a 1 acorde a ser facil o dificil, solo que el 6 es exactamente igual a medio
            }else{
                // Above 6 the factor jumps to at least about 3: 72 gives 3 and 105 gives 4. Values
                // between 7 and 71 give less than 3.
                corrup *= 3 + (bombaFrec-72)/33; // de 3 a 4 acorde a ser medio o extremo dificil, capo el 72
                
            }
            
            float superDificBomba = 0.2f; 
            
            
            // The bomb strength is exponential around 5. Strength 5 gives 1, 10 gives e ≈ 2.72 and
            // 0 gives about 0.37.
            corrup *= Mathf.Exp( superDificBomba * ( bombaFuerza-5));
            
        }
        
        // An inverse of map size, so 80 gives 1 and smaller maps score harder. Size 50 is pinned
        // to 3 below instead of 80/50 = 1.6.
        float tama = 80f/taille; //de 0.9 a 3.0 el coso
        if(taille == 50){
            tama = 3;
        }
        
        // The prologue ignores map size.
        if( DatosEternos.Instance.prologue){
            tama = 1;
        }
        
        float star = 1;
        // A starting value of exactly 1 keeps 1. Values above 3 override the 0.75 with 0.05.
        if(starting < 1){ star = 1.3f;}else if(starting > 1){ star = .75f;}
        if(starting > 3){ star = .05f; } //solo si le da a la isla central de la base
        
        // These arrays are indexed directly by aguita (0 to 7) and rio (0 to 4). Values outside
        // those ranges throw.
        float[] aguitaF = new float[] { 1.1f, 1, .95f, 2,1.4f,1.2f,1,1.2f };
        float[] rioF = new float[] { 1.2f, 1.1f, 1, 1.05f,1 };

        // No water and no river together remove the water bonus (1) but double the river factor.
        if(aguita == 0 && rio == 0){
            rioF[0] = 2;
            aguitaF[0] = 1;
        }
        // On biomes 1 and 5, river choices 0 and 4 are doubled. This can stack onto the case
        // above, where rioF[0] is already 2.
        if(bioma == 1  || bioma == 5){
            if(rio == 0 || rio == 4){
                rioF[rio] =  2;
            }
        }
         
        // Covers biomes below 3 other than 1, such as 0 and 2. The snow and desert exclusions
        // multiply together, so both give 0.85 × 0.9 = 0.765.
        if(bioma != 1 && bioma < 3){
            if(sinNieve){
                ret *= 0.85f;
            }
            if(sinDesierto){
                ret *= 0.90f;
            }
        }else if(bioma == 1){
            if(sinLimo){
                ret *= 2;
            }
        }else if(bioma == 4){
            // Each unit of ruin size removes 20%. Size 5 would make ret zero, and larger sizes
            // would make it negative.
            ret *= 1-(ruinasSize*0.2f);
        }
        
        
        return ret * tama * star * aguitaF[aguita] * rioF[rio] * corrup;
    }
    
    /// <summary>
    /// Each ambient channel is scaled by 0.35, its own mix level and this object's AudioSource
    /// volume. The chincolMovil source uses 0.25 × (1 − sonidoFinal2), so it fades as the third
    /// channel rises. With master 0.8 and sonidoFinal2 0.5, child 2 gets 0.14 and chincolMovil gets
    /// 0.1.
    /// </summary>
    public void FijarVolumenEfectosAmbiente(){
        
        Listeneros.transform.GetChild(0).GetComponent<AudioSource>().volume = (0.35f)*sonidoFinal0 * GetComponent<AudioSource>().volume;
        Listeneros.transform.GetChild(1).GetComponent<AudioSource>().volume = (0.35f)*sonidoFinal1 * GetComponent<AudioSource>().volume;
        Listeneros.transform.GetChild(2).GetComponent<AudioSource>().volume = (0.35f)*sonidoFinal2 * GetComponent<AudioSource>().volume;
        chincolMovil.GetComponent<AudioSource>().volume = (0.25f)*(1-sonidoFinal2) * GetComponent<AudioSource>().volume;
        
    }
    
    
    /// <summary>
    /// Gathers candidate sound names from the cells around (i, j), picks one at random and returns
    /// its clip and delay, or null with a zero delay when nothing was gathered.
    /// </summary>
    public AudioClip EligeSonido(int i, int j, out float tiempoDelay){
        int tol = 4;
        
        
        tiempoDelay = 0f;
        
        List<string> sonsList = new List<string>();
        List<float> delayList = new List<float>();
        
        int a,b;
        List<string> nombrosito;
        float prob = 0f;
        // The window runs from i−4 to i+3 (and the same for j), passed through Limites. That is
        // 8×8 cells before Limites adjusts the bounds.
        for(int x=Limites(i-tol); x<= Limites(i+tol-1); x++){ 
            for(int y=Limites(j-tol); y<= Limites(j+tol-1); y++){ 
                a=x;
                b=y;
                nombrosito = new List<string>();
                float delaito = 0f;
                if(mapa[x,y].tipoEsc == Motor.TipoEscaque.patio || mapa[x,y].tipoEsc == Motor.TipoEscaque.construccion || mapa[x,y].tipoEsc == Motor.TipoEscaque.camino){
                    // A patio cell takes its sounds from the construction at its celdaLonko cell,
                    // not from itself.
                    if(mapa[x,y].tipoEsc == Motor.TipoEscaque.patio){
                        a = mapa[x,y].celdaLonko[0];
                        b = mapa[x,y].celdaLonko[1];
                    }
                    nombrosito = mapa[a,b].constru.SE_list;
                    prob = mapa[a,b].constru.SE_probability;
                    delaito =  mapa[a,b].constru.SE_delay;
                    
                }else if(mapa[x,y].recurso != null){
                    // Resource sounds never carry a delay.
                    nombrosito = mapa[x,y].recurso.SE_list;
                    prob = mapa[x,y].recurso.SE_probability;
                    delaito =  0;
                }
                
                // Salt water replaces any earlier choice for this cell with the sound settings of
                // the construction whose code is "agua". The delay stays at 0.
                if(mapa[x,y].tipoEsc == Motor.TipoEscaque.agua && mapa[x,y].aguaSalada){
                    int construC = cidString2int("agua");
                    nombrosito = ConstruccionesTodas[construC].SE_list;
                    prob = ConstruccionesTodas[construC].SE_probability;
                }
                
                
                
                
                // A fresh empty list is made for each cell, so prob is only read after it has been
                // assigned for this same cell.
                if(nombrosito.Count > 0){ 
                    if(nombrosito.Count > 0){ 
                        for(int q=0; q < nombrosito.Count; q++){
                            // Every name in the cell rolls separately against prob, so a cell with
                            // more names has more entries in the pool and more chances to be
                            // picked.
                            if(UnityEngine.Random.value < prob){ //agregar sonidito a la lista
                                sonsList.Add(nombrosito[q]);
                                delayList.Add(delaito);
                            }
                        }
                    }
                }
            }
        }
        
        if(sonsList.Count > 0){ //elige un sonsito
            // Picks uniformly among all entries that passed; the delay at the same index goes out
            // with the clip.
            int eleitor = UnityEngine.Random.Range(0, sonsList.Count);
            tiempoDelay = delayList[eleitor];
            
            return RuidosString2Clip(InicSc.ruiditos, sonsList[eleitor]);
        }else{
            return null;
        }

    }
    
    
    /// <summary>
    /// Models with no required path are always unlocked. Models on the current path with enough
    /// stars are unlocked too. Other models change only when primeraVez is true: then the logrito
    /// key for the chosen biome, path and star count decides. Without primeraVez an already
    /// unlocked model is never locked again.
    /// </summary>
    public void DesbloqueaPorEstrellitas(bool primeraVez = false){ //les desbloquea las extras del path correspondiente

        foreach(ModeloClass mo in ModelosTodos){
            if(mo.bloq_pathNec.Length == 0){
                mo.bloqueado = false;
            }else {
                if(mo.bloq_pathNec == pathTipo && mo.bloq_estrellasNec <= pathEstrellas){
                    mo.bloqueado = false;
                }else if(primeraVez){
                    if(PlayerPrefs.GetInt("logrito_" + DatosEternos.Instance.biomaElecto + "_" + mo.bloq_pathNec + "_" + mo.bloq_estrellasNec, 0) > 0){
                        mo.bloqueado = false;
                    }else{
                        mo.bloqueado = true;
                    }


                }
            }
        }
    }
    
    
    /// <summary>
    /// Lists the construction names of models that unlock at exactly this path and star count, each
    /// name once, joined by ControlSc.Lista2And.
    /// </summary>
    public string QueDesbloqueaPorEstrellitas(string elPath, int lasEstrell){
        List<string> ret = new List<string>();
            foreach(ModeloClass mo in ModelosTodos){
                if(mo.bloq_pathNec.Length > 0){
                    if(mo.bloq_pathNec == elPath && mo.bloq_estrellasNec == lasEstrell){
                        ConstruClass cons = cidString2Constru(mo.noCodCon, true);
                        string restring = ControlSc.NombreConstru(cons.noCod);
                        
                        if(!ret.Contains(restring)){
                            ret.Add(restring);
                        }
                    }
                }
            }
        
        
        return ControlSc.Lista2And(ret, "and");    
    }
    
    /// <summary>
    /// Same match as QueDesbloqueaPorEstrellitas but returns each model's sprite, with no
    /// de-duplication.
    /// </summary>
    public List<Sprite> QueDesbloqueaPorEstrellitasModelo(string elPath, int lasEstrell){
        List<Sprite> ret = new List<Sprite>();
            foreach(ModeloClass mo in ModelosTodos){
                if(mo.bloq_pathNec.Length > 0){
                    if(mo.bloq_pathNec == elPath && mo.bloq_estrellasNec == lasEstrell){
                        ret.Add(mo.dibujo);
                    }
                }
            }
        
        
        return ret;
    }
    
    
    /// <summary>
    /// frq is the dropdown index. This list, the labels in PonerAutoSaveFreq and freq2int must
    /// share one order. The last entry, 0, is the one labelled with the ijamais key.
    /// </summary>
    public void CambiarAutoSaveFreq(int frq){
        
        List<int> freqList = new List<int>(){
            1, 2, 5, 10, 15, 0
        };
        
        
        DatosEternos.Instance.autosaveFreq = freqList[frq];
        autoSaveCada = freqList[frq];
        
        PlayerPrefs.SetInt("AutoSaveFreq", freqList[frq]);
    }
    
    /// <summary>
    /// Index-to-value list for the second dropdown. It must match PonerAutoSaveDel and freq2intDel;
    /// the last entry, 0, is labelled with the iall key.
    /// </summary>
    public void CambiarAutoSaveDel(int frq){
        
        List<int> freqList = new List<int>(){
            10,30,50,0
        };
        
        
        DatosEternos.Instance.autosaveFreqDel = freqList[frq];
        
        PlayerPrefs.SetInt("AutoSaveDel", freqList[frq]);
    }
    
    
    public void PonerAutoSaveFreq(){
        List<string> soptions = new List<string>();
        
        soptions.Add("1 " + Localization.Get("51"));
        soptions.Add("2 " + Localization.Get("29"));
        soptions.Add("5 " + Localization.Get("29"));
        soptions.Add("10 " + Localization.Get("29"));
        soptions.Add("15 " + Localization.Get("29"));
        soptions.Add(Localization.Get("ijamais"));
            
        acaChantoLosAutoSaves.ClearOptions();
        acaChantoLosAutoSaves.AddOptions(soptions);
        // Turns the stored frequency back into a dropdown index.
        acaChantoLosAutoSaves.value = freq2int( DatosEternos.Instance.autosaveFreq);
    }
    public void PonerAutoSaveDel(){
        List<string> soptions = new List<string>();
        
        soptions.Add("10 " + Localization.Get("217ba"));
        soptions.Add("30 " + Localization.Get("217ba"));
        soptions.Add("50 " + Localization.Get("217ba"));
        soptions.Add(Localization.Get("iall").ToLower());
            
        acaChantoLosAutoSavesDel.ClearOptions();
        acaChantoLosAutoSavesDel.AddOptions(soptions);
        acaChantoLosAutoSavesDel.value = freq2intDel( DatosEternos.Instance.autosaveFreqDel);
    }
    
    
    /// <summary>
    /// Returns the index of freq in the same list CambiarAutoSaveFreq uses. An unknown value falls
    /// back to index 2 (value 5).
    /// </summary>
    public int freq2int(int freq){
            
        List<int> freqList = new List<int>(){
            1, 2, 5, 10, 15, 0
        };
        int i = 0;
        foreach(int fre in freqList){
            if(fre == freq){
                return i;
            }else{
                i++;
            }
        }
        return 2;
    }
    
    /// <summary>
    /// Unknown values fall back to index 2, which is 50 here.
    /// </summary>
    public int freq2intDel(int freq){
        List<int> freqList = new List<int>(){
            10,30,50,0
        };
        int i = 0;
        foreach(int fre in freqList){
            if(fre == freq){
                return i;
            }else{
                i++;
            }
        }
        return 2;
    }
    
    
    /// <summary>
    /// tog true means windowed. The preference stores 1 for windowed, and CambiarResolucion reads
    /// it to choose full screen.
    /// </summary>
    public void PlayWindowed(bool tog){
        if(!tog){
            Screen.fullScreenMode =  FullScreenMode.FullScreenWindow;
            PlayerPrefs.SetInt("configuracion_windowed", 0);

        }else{
            Screen.fullScreenMode =  FullScreenMode.Windowed;
            PlayerPrefs.SetInt("configuracion_windowed", 1);

        }
    }
    
    public void Calidad(bool tog){
        // The toggle picks quality level 1 or 0.
        PlayerPrefs.SetInt("configuracion_calidad", tog ? 1 : 0);
        QualitySettings.SetQualityLevel(tog ? 1 : 0);

        // Switching quality level applies that level's own vSync count, so the stored vSync
        // choice, default on, is applied again afterwards.
        VSync(PlayerPrefs.GetInt("configuracion_vsync", 1) == 1? true: false);
        
    }
    
    public void Cliped(float tog){
        // The slider value is truncated to a whole number before it is stored and used as the far
        // clip distance.
        PlayerPrefs.SetInt("configuracion_clip", (int)tog);
        Camera.main.farClipPlane = (int)tog; 

    }
    
    public void Fog(bool tog){
        PlayerPrefs.SetInt("configuracion_fog", tog ? 1 : 0);
        
        // In airMode the preference is saved but RenderSettings.fog is left as it is.
        if(tog && !ControlSc.airMode){
            RenderSettings.fog = true;
        }else{
            if(!tog && !ControlSc.airMode){

                RenderSettings.fog = false;
            }
        }
        
    }
    
     
    public void FogDensidad(float tog){
        PlayerPrefs.SetFloat("configuracion_density", tog);
        RenderSettings.fogDensity = tog;
    }
    public void FogColor(string tog){
        // Only six-character hex text is accepted. It is saved before parsing, so a six-character
        // string that fails to parse is still stored while the fog colour stays the same.
        if(tog.Length == 6){
            PlayerPrefs.SetString("configuracion_fog_color", tog);
            Color col;
                
                
            if (ColorUtility.TryParseHtmlString("#" + tog, out col)){
                    RenderSettings.fogColor = col;
            }
            
                
        }
    }
    
     public void Fov(bool tog){
        PlayerPrefs.SetInt("configuracion_fov", tog ? 1 : 0);
        // As with fog, airMode defers the visual change. The preference is still saved.
        if(!ControlSc.airMode){
            PonerFov(tog);
        }
    }
    
     public void FovDistance(float tog){
        PlayerPrefs.SetFloat("configuracion_fov_distance", tog);
        // These three methods each write one field of the DepthOfField settings in the
        // post-process volume's profile.
        postProcesoGO.GetComponent<PostProcessVolume>().profile.TryGetSettings(out DepthOfField dof);
        dof.focusDistance.value = tog;
    }
    
    public void FovApertura(float tog){
        PlayerPrefs.SetFloat("configuracion_fov_apertura", tog);
        postProcesoGO.GetComponent<PostProcessVolume>().profile.TryGetSettings(out DepthOfField dof);
        dof.aperture.value = tog;
        
        
    }
    public void FovLenght(float tog){
        PlayerPrefs.SetFloat("configuracion_fov_lenght", tog);
        postProcesoGO.GetComponent<PostProcessVolume>().profile.TryGetSettings(out DepthOfField dof);
        dof.focalLength.value = tog;
        

    }
    
    public void SetPeatones(bool tog){
        PlayerPrefs.SetInt("configuracion_peatones", tog ? 1 : 0);
        verPeatones = tog;
        // Turning pedestrians off destroys every active object tagged "peaton". Turning them on
        // only sets verPeatones.
        if(!tog){
            GameObject[] peatores = GameObject.FindGameObjectsWithTag("peaton");
            foreach(GameObject p in peatores){ Destroy(p);    }
        }
    }
    
    public void SetAutos(bool tog){
        PlayerPrefs.SetInt("configuracion_autos", tog ? 1 : 0);
        verAutos = tog;
        // Same as SetPeatones, for objects tagged "auto".
        if(!tog){
            GameObject[] autos = GameObject.FindGameObjectsWithTag("auto");
            foreach(GameObject p in autos){ Destroy(p);    }
        }
    }
    
    public void SetAlertas(bool tog){
        PlayerPrefs.SetInt("configuracion_alertas", tog ? 1 : 0);
        verAlertas = tog;
        // The flag is saved first, then alert display is refreshed for the current airMode.
        ControlSc.VerAlertas(ControlSc.airMode); //un trigger y las pone, la condiciona arriba
        
    }
    
    public void FijarColor(bool tog){
        PlayerPrefs.SetInt("configuracion_fog_fijar_color", tog ? 1 : 0);
        fijarColorFog = tog;
        // When off, the field is reset to the default colour text and locked.
        if(!tog){
            colorFog.text = "C0D9D5";
            colorFog.interactable = false;
        }else{
            colorFog.interactable = true;
        }
        
    }
    
    
    public void VSync(bool tog){
        PlayerPrefs.SetInt("configuracion_vsync", tog ? 1 : 0);
        QualitySettings.vSyncCount = tog ? 1 : 0;
        // With vSync on, the limiter is forced to index 6, the -1 entry in FPSLimiter's list, and
        // locked, since vSync sets the pace.
        if(tog){
            fpslimiter.value = 6;
            fpslimiter.interactable = false;
        }else{
            fpslimiter.interactable = true;
        }


        
    }
    
    public void FPSLimiter(int tog){
        
        // Index-to-fps list, with -1 meaning Unity's platform default. The actual fps value is
        // saved, not the index, and fps2i converts it back. The order must match the dropdown
        // options.
        List<int> fpsList = new List<int>(){
            10,20,30,45,60,80,-1
        };
        
        
        Application.targetFrameRate = fpsList[tog];
        PlayerPrefs.SetInt("configuracion_fpslimiter", fpsList[tog]);
        
    }
    
    public void CambiarResolucion(int tog){
        List<Vector2> reslist = lasResoluciones();
        
        
        // Index 0 is the (0,0) entry from lasResoluciones and means the monitor's current
        // resolution. Every other index uses the listed size.
        if(tog > 0){
            int h = (int)reslist[tog].x;
            int v = (int)reslist[tog].y;
            // The windowed flag is inverted into a full-screen flag: stored 0 (not windowed) gives
            // full screen true.
            int w = PlayerPrefs.GetInt("configuracion_windowed", 0);
            if(w == 0){
                w = 1;
            }else{
                w = 0;
            }
            Screen.SetResolution(h,v, w== 0? false: true);
        }else{
            Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, PlayerPrefs.GetInt("configuracion_windowed", 0) == 0);
        }
        // The index is saved, not the size, so the order in lasResoluciones sets what saved values
        // mean.
        PlayerPrefs.SetInt("configuracion_resolucion", tog);
        
    }
    
    public int fps2i(int x){
        List<int> fpsList = new List<int>(){
            10,20,30,45,60,80,-1
        };
        // Returns -1 for a value not in the list.
        return fpsList.IndexOf(x);
        
    }
    
    
    /// <summary>
    /// Loads each saved value, or its default, into the UI widgets only. The apply methods are
    /// called by RestablecerConfiguracion or the widget callbacks. The two checks at the end keep
    /// the fog colour field and fps limiter locked to match their toggles.
    /// </summary>
    public void DejaSegunConfiguracion(){
        windowed.isOn = (PlayerPrefs.GetInt("configuracion_windowed", 0) == 1 ? true : false);
        cliped.value = PlayerPrefs.GetInt("configuracion_clip", 1000);
        colorFog.text = PlayerPrefs.GetString("configuracion_fog_color", "C0D9D5");
        shadows.isOn = (PlayerPrefs.GetInt("configuracion_calidad", 1) == 1 ? true : false);
        fog.isOn = (PlayerPrefs.GetInt("configuracion_fog", 1) == 1 ? true : false);
        alertas.isOn = (PlayerPrefs.GetInt("configuracion_alertas", 1) == 1 ? true : false);
        fov.isOn = (PlayerPrefs.GetInt("configuracion_fov", 0) == 1 ? true : false);
        fogDensity.value = PlayerPrefs.GetFloat("configuracion_density", 0.005f);
        fovDistance.value = PlayerPrefs.GetFloat("configuracion_fov_distance", 10f);
        fovApertura.value = PlayerPrefs.GetFloat("configuracion_fov_apertura", 1.6f);
        fovLenght.value = PlayerPrefs.GetFloat("configuracion_fov_lenght", 65f);
        fuente.value = PlayerPrefs.GetFloat("configuracion_fuente", 1f);
        // The font scale is shown as a percentage: 1 gives "100".
        ControlSc.skolkaFuente.text = Mathf.Round ( fuente.value*100).ToString();
        autos.isOn = (PlayerPrefs.GetInt("configuracion_autos", 1) == 1 ? true : false);
        peatones.isOn = (PlayerPrefs.GetInt("configuracion_peatones", 1) == 1 ? true : false);

        fpslimiter.value = fps2i(PlayerPrefs.GetInt("configuracion_fpslimiter", -1));//pasar a int el indice de la lista encontrado
        sync.isOn = (PlayerPrefs.GetInt("configuracion_vsync", 1) == 1 ? true : false);
        fijarColor.isOn = (PlayerPrefs.GetInt("configuracion_fog_fijar_color", 0) == 1 ? true : false);
        mueveBordes.isOn = (PlayerPrefs.GetInt("configuracion_moverBordes", 0) == 1 ? true : false);
        mueveAlreves.isOn = (PlayerPrefs.GetInt("configuracion_moverAlreves", 0) == 1 ? true : false);
        mueveTurk.isOn = (PlayerPrefs.GetInt("configuracion_turk", 0) == 1 ? true : false); 
        mueveTurkCaminos.isOn = (PlayerPrefs.GetInt("configuracion_turkCamino", 0) == 1 ? true : false); 

        if(!fijarColor.isOn){
                    colorFog.text = "C0D9D5";
                    colorFog.interactable = false;

        }
        if(sync.isOn){
            fpslimiter.value = 6;
            fpslimiter.interactable = false;

        }


    }
    
    
    public void PonerConfiguracion(){ //pone las opciones de resolucion en su dropdown segun la playerpref
        List<Vector2> reslist = lasResoluciones();
        
        List<string> reslistNames = new List<string>();
        foreach(Vector2 res in reslist){
            if(res.x == 0){
                // The (0,0) entry shows the current screen size, marked with an asterisk and a
                // localized label.
                reslistNames.Add(Screen.currentResolution.width + " x " + Screen.currentResolution.height + "* (" + Localization.Get("628")+ ")" );

            }else{
                reslistNames.Add(res.x + " x " + res.y);
            }
        }

        resolucion.AddOptions(reslistNames);
        resolucion.value = PlayerPrefs.GetInt("configuracion_resolucion", 0);

    }
    
    public void MostrarTooltipTurk(){
        
        mueveTurk.GetComponent<TooltipTrigger>().content = Localization.Get("641A");
    }
    
    
    public void MostrarTooltipTurkCaminos(){
        
        mueveTurkCaminos.GetComponent<TooltipTrigger>().content = Localization.Get("241ciA");
    }
    
    
    
    /// <summary>
    /// Index 0 must stay the (0,0) entry, because CambiarResolucion and PonerConfiguracion treat
    /// index 0 as "current resolution".
    /// </summary>
    public List<Vector2> lasResoluciones(){
        List<Vector2> reslist = new List<Vector2>();
            reslist.Add(new Vector2(0,0));
            reslist.Add(new Vector2(800,600));
            reslist.Add(new Vector2(1024,768));
            reslist.Add(new Vector2(1280,800));
            reslist.Add(new Vector2(1280,1024));
            reslist.Add(new Vector2(1280,720));
            reslist.Add(new Vector2(1360,768));
            reslist.Add(new Vector2(1366,768));
            reslist.Add(new Vector2(1440,900));
            reslist.Add(new Vector2(1600,900));
            reslist.Add(new Vector2(1680,1050));
            reslist.Add(new Vector2(1920,1080));
            reslist.Add(new Vector2(1920,1200));
            reslist.Add(new Vector2(2560,1080));
            reslist.Add(new Vector2(2560,1600));
            reslist.Add(new Vector2(2560,1440));
            reslist.Add(new Vector2(3440,1440));
            reslist.Add(new Vector2(3840,2160));



        return reslist;
        
    }
    
    
    /// <summary>
    /// Deleting the keys makes every getter return its default. The widgets are then reloaded and
    /// each setting applied again in turn. Keys for edge movement, reversed movement, the turk
    /// options and font are not deleted, so those keep their saved values.
    /// </summary>
    public void RestablecerConfiguracion(){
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
        PlayWindowed(windowed.isOn);
        Calidad(shadows.isOn);
        Cliped(cliped.value);
        Fog(fog.isOn);
        FogDensidad(fogDensity.value);
        FogColor(colorFog.text);
        Fov(fov.isOn);
        FovApertura(fovApertura.value);
        FovLenght(fovLenght.value);
        SetPeatones(peatones.isOn);
        SetAutos(autos.isOn);
        SetAlertas(alertas.isOn);
        FijarColor(fijarColor.isOn);
        // With both keys gone, fps2i(-1) and the vSync default put this at index 6, which applies
        // -1.
        FPSLimiter(fpslimiter.value);
        VSync(sync.isOn);
        // Runs last, so preset 2 overrides the resolution, shadows, traffic, pedestrians, clip
        // distance and vSync applied above.
        CambiarCalidadPreset(2);//medio
        
    }
    
    
    public void CargoNivelesCalidad(){
        calidadPreset.ClearOptions();
        List<string> thelist = new List<string>();
        
        thelist.Add(Localization.Get("631"));
        thelist.Add(Localization.Get("632"));
        thelist.Add(Localization.Get("633"));
        thelist.Add(Localization.Get("634"));
        
        calidadPreset.AddOptions(thelist);
        
        // Default is index 2, the same preset RestablecerConfiguracion applies.
        calidadPreset.value = PlayerPrefs.GetInt("configuracion_preset", 2);
    }
    
    public void haceCustom(){
        // Index 3 is the entry for which CambiarCalidadPreset only saves the choice and sets the
        // dropdown, leaving each setting as it is.
        PlayerPrefs.SetInt("configuracion_preset", 3);
        calidadPreset.value = 3;
    }
    
    
    /// <summary>
    /// Each branch calls the apply method and also sets the matching widget so the menu shows the
    /// change. Presets 1 and 2 differ only in clip distance (500 and 1000). Preset 0 leaves the
    /// resolution alone.
    /// </summary>
    public void CambiarCalidadPreset(int qual){
        PlayerPrefs.SetInt("configuracion_preset", qual);
        if(qual == 0){ //bajo,
            Calidad(false);
            shadows.isOn = false;
            
            SetAutos(false);
            autos.isOn = false;
            
            SetPeatones(false);
            peatones.isOn = false;
            
            Cliped(250);
            cliped.value = 250;
            
            VSync(false);
            sync.isOn = false;
            
        }else if(qual == 1){
            CambiarResolucion(0);
            resolucion.value = 0;
            Calidad(true);
            shadows.isOn = true;
            
            SetAutos(true);
            autos.isOn = true;
            
            SetPeatones(true);
            peatones.isOn = true;
            
            Cliped(500);
            cliped.value = 500;
            
            VSync(true);
            sync.isOn = true;
        }else if(qual == 2){
            CambiarResolucion(0);
            resolucion.value = 0;

            Calidad(true);
            shadows.isOn = true;
            
            SetAutos(true);
            autos.isOn = true;
            
            SetPeatones(true);
            peatones.isOn = true;
            
            Cliped(1000);
            cliped.value = 1000;
            
            VSync(true);
            sync.isOn = true;
        }
        calidadPreset.value = qual;
    }
    
    public void MoverBordes(bool qual){ //para que se setee en la inicializacion, por eso no se hace nada, el modo maus.
        PlayerPrefs.SetInt("configuracion_moverBordes", qual ? 1 : 0);
        DatosEternos.Instance.mueveBordes = qual;
        if(DatosEternos.Instance.mueveBordes){
            // Confined keeps the cursor inside the window so it can reach the edges. None frees
            // it.
            modoMaus = CursorLockMode.Confined; //mover bordes YES
        }else{
            modoMaus = CursorLockMode.None; //mover bordes NO
        }
        Cursor.lockState = modoMaus;
        
    }
    
    public void MoverAlreves(bool qual){ //para que se setee en la inicializacion, por eso no se hace nada
        PlayerPrefs.SetInt("configuracion_moverAlreves", qual ? 1 : 0);
        DatosEternos.Instance.mueveAlreves = qual;
    }
    
    public void MoverTurk(bool qual){ //para que se setee en la inicializacion, por eso no se hace nada
        PlayerPrefs.SetInt("configuracion_turk", qual ? 1 : 0);
        // Only saves the preference and sets the field; the field is read elsewhere.
        this.turk = qual;
    }
    
    public void MoverTurkCamino(bool qual){ //para que se setee en la inicializacion, por eso no se hace nada
        PlayerPrefs.SetInt("configuracion_turkCamino", qual ? 1 : 0);
        this.caminoIrresponsable = qual;
    }
    
    
    
}
