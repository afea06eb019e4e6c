/*
 * Builds the game's rule catalogue when the scene starts. It reads a biome-specific JSON rules
 * asset from Resources, plus JSON, replacement and model-list text files from each active mod
 * folder under StreamingAssets, and fills the lists and dictionaries of the Motor component on the
 * same GameObject. Start dedupes the mod list and fills the model replacement table before
 * CargarMod runs, because CargarMod consults that table for every model. Each model entry becomes
 * both a Motor.ModeloClass and a hidden GameObject appended to Motor.Figuras3D, so modeloI,
 * ModelosTodos and Figuras3D advance together. Map helpers for terrain scaling, Perlin-noise
 * height and biome choice, and distance to base water are also here.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Linq;
using System;
using TMPro;
using Dummiesman;
using UnityEngine.SceneManagement;
using System.Runtime.CompilerServices;


public class Inicializar : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start from the Motor on the same GameObject. Every loader below writes into it,
    /// so CargarMod and PonerFondo depend on Start having run first.
    /// </summary>
    public Motor motorSc;
    public GameObject terreno;
    public GameObject baseTerrestre;
    public GameObject infinito;
    /// <summary>
    /// Scratch reference to the model object most recently built by AgregarModelo or
    /// AgregarModeloMod. Each call overwrites it before appending the object to motorSc.Figuras3D.
    /// </summary>
    public GameObject go;
    public Camera CamMiniMapa;
    /// <summary>
    /// Maps a model identifier, the second field of a mod's replace line, to "mod/3dModels/" plus
    /// the third field. The first active mod to claim an identifier keeps it; later claims are only
    /// logged. CargarMod loads replaced models from StreamingAssets instead of Resources.
    /// </summary>
    public Dictionary<string, string> modReemplaza = new Dictionary<string, string>();

    /// <summary>
    /// Starts at the field's value and is incremented once for each ModelosTodos entry added in
    /// CargarMod. Each of those entries is paired with one object appended to Figuras3D.
    /// </summary>
    public int modeloI; //ID del modelo.
    public Shader elShader;
    public string aniName;
    public UnityEngine.AnimationClip clip;
    public UnityEngine.Animation anim;
    public string modelName = "Animacija/Pmujer@Walking";
    public TextAsset reglas;
    public List<tutorialClase> tutorial;
    public List<tutorialClase> tutorialTrenes;
    public List<politicaClase> politicas;
    /// <summary>
    /// Filled in Start with every AudioClip under the Resources folder EfectosSonido.
    /// </summary>
    public AudioClip[] ruiditos;
    /// <summary>
    /// texturaLuz, texturaLuzBlanca and texturaLuzBlanquecina are the three random choices for
    /// "amarillo" light models; texturaLuzRoja is used for every "rojo" light model.
    /// </summary>
    public Material texturaLuz;
    public Material texturaLuzBlanca;
    public Material texturaLuzBlanquecina;
    public Material texturaLuzRoja;
    public List<logritoClass> Logros;
    public string txtxt;
    /// <summary>
    /// Holds "codeName,entry" strings, one for each updatesFrom entry of a mod building.
    /// AgregarUpgradeFromesAExistentes later reads them as codeName, target, position word and
    /// anchor. For example, building "molino" with entry "casa,after,granja" becomes
    /// "molino,casa,after,granja".
    /// </summary>
    public List<string> updgradesFromes = new List<string>();
    // Use this for initialization
    void Start()
    {

        // Biomes 5 and 6 force DLCElecto to 1. That value picks the "DLC_n" Resources folder that
        // model, texture and light lookups fall back to.
        if (DatosEternos.Instance.biomaElecto == 5 || DatosEternos.Instance.biomaElecto == 6)
        {
            DatosEternos.Instance.DLCElecto = 1;
        }

        // Must run before CargarMod. It removes duplicates from modsActivados and fills
        // modReemplaza, and CargarMod reads both.
        GeneraDiccionarioReemplazaModelos();
        ruiditos = Resources.LoadAll<AudioClip>("EfectosSonido");
        // Fetched before CargarMod, which writes into motorSc throughout.
        motorSc = GetComponent<Motor>();
        CargarMod();
    }

    /// <summary>
    /// Returns the buildings from every StreamingAssets/&lt;mod&gt;/newBuildings*.txt, each parsed
    /// as construsClasesTodas JSON. Model and road paths are rewritten to be relative to
    /// StreamingAssets, and cualMod is set so CargarMod can find the building's icon folder. As a
    /// side effect it appends upgrade links to updgradesFromes.
    /// </summary>
    public List<construsClases> AgregarConstruccionesMod()
    {
        List<construsClases> retorno = new List<construsClases>();

        foreach (string mod in DatosEternos.Instance.modsActivados)
        {
            // Each active mod needs a folder under StreamingAssets; DirectoryInfo.GetFiles throws
            // DirectoryNotFoundException for a missing one. Files are handled in the order
            // GetFiles returns them.
            foreach (var itemFile2 in new DirectoryInfo(Application.streamingAssetsPath+"/"+mod).GetFiles("newBuildings*.txt"))
            {
                using StreamReader sr = new StreamReader(itemFile2.ToString());

                // The JSON root must hold a construs array. Its buildings are appended to the
                // result after their paths are rewritten below.
                List<construsClases> newCons =JsonUtility.FromJson<construsClasesTodas>(sr.ReadToEnd()).construs.ToList();
                
                sr.Close();


                foreach (construsClases item in newCons)
                {
                    foreach (string ugF in item.updatesFrom)
                    {
                        updgradesFromes.Add(item.codeName+","+ugF);
                    }

                    List<string> newModels = new List<string>();

                    List<string> newRoadModels = new List<string>();

                    foreach (string models in item.models)
                    {
                        // Each model entry keeps its trailing ",min,max,..." fields; only the
                        // front gets the prefix. For example, "casa,1,2" in mod M becomes
                        // "M/3dModels/casa,1,2".
                        newModels.Add(mod+"/3dModels/"+models);
                    }


                    foreach (string road in item.roadModels)
                    {

                        // A road entry is a comma-separated list of model names. Each comma is
                        // replaced by the prefixed separator and the whole string is prefixed, so
                        // every name gets the mod path. For mod "M", "a,b" becomes
                        // "M/3dModels/a,M/3dModels/b".
                        string busca = ","+mod + "/3dModels/";

                        string coso = mod + "/3dModels/" + road.Replace(','.ToString(), busca);

                        newRoadModels.Add(coso);
                    }


                    // The lists are replaced rather than edited in place because a foreach is
                    // still enumerating the originals.
                    item.models = newModels;
                    item.roadModels = newRoadModels;
                    item.cualMod = mod;


                }

                retorno.AddRange(newCons);
            }
        }



        return retorno;
    }

    /// <summary>
    /// Reads each replace*.txt line as "x,original,new"; field 0 is not read. For example, mod "M"
    /// with line "k,casa1,casaNueva" sets modReemplaza["casa1"] = "M/3dModels/casaNueva".
    /// </summary>
    public void GeneraDiccionarioReemplazaModelos()
    {
        // Distinct keeps the first occurrence of each mod, so the activation order still decides
        // which mod wins a replacement conflict.
        DatosEternos.Instance.modsActivados = DatosEternos.Instance.modsActivados.Distinct().ToList(); //quitar duplicados
        foreach (string mod in DatosEternos.Instance.modsActivados)
        {
            foreach (var itemFile2 in new DirectoryInfo(Application.streamingAssetsPath + "/" + mod).GetFiles("replace*.txt"))
            {
                using StreamReader sr = new StreamReader(itemFile2.ToString());

                while (!sr.EndOfStream)
                {
                    string[] lineaSplit = sr.ReadLine().Split(',');
                    // Lines with fewer than three fields, such as blank lines, are skipped.
                    if (lineaSplit.Length < 3) continue; // una línea vacía o incompleta

                    // A duplicate identifier is only logged; the mapping already stored stays.
                    if (modReemplaza.ContainsKey(lineaSplit[1]))
                    {
                        Debug.Log("ERROR: " + lineaSplit[1] + " has already been replaced by another model");
                    }
                    else
                    {
                        modReemplaza[lineaSplit[1]] = mod + "/3dModels/" + lineaSplit[2];
                    }
                }
                sr.Close();
            }
        }
    }

    public void AgregaUpdatesFromMods(Dictionary<string, string> upfrom)
    {

    }

    /// <summary>
    /// Collects extra model entries for building cidno from every add3dModels*.txt in each active
    /// mod. A line "casa,edificio,1,2" in mod M adds "M/3dModels/edificio,1,2" for cidno "casa".
    /// The rest of the line keeps the model-entry format that CargarMod parses. CargarMod calls
    /// this once per building.
    /// </summary>
    public List<string> AgregaModelosMods(string cidno)
    {
        List<string> myMod = new List<string>();

        foreach (string mod in DatosEternos.Instance.modsActivados)
        {
            foreach (var itemFile2 in new DirectoryInfo(Application.streamingAssetsPath + "/" + mod).GetFiles("add3dModels*.txt"))
            {
                StreamReader sr = new StreamReader(itemFile2.ToString());

                while (!sr.EndOfStream)
                {
                    string l = sr.ReadLine();

                    string[] lineaSplit = l.Split(',');

                    // Only the first field is compared, exactly and case-sensitively, with the
                    // building code name.
                    if (lineaSplit[0]==cidno)
                    {
                        myMod.Add(mod + "/3dModels/" +l.Substring(lineaSplit[0].Length+1));
                    }

                 
                }
                sr.Close();
            }
        }

        return myMod;
    }

    /// <summary>
    /// Sizes and centres the ground objects and the minimap camera on a grid of motorSc.L cells,
    /// each motorSc.escala units wide. The centre is (L-1)*escala/2 because cell centres run from 0
    /// to (L-1)*escala. With L=100 and escala=10 the centre is 495 on x and z, terreno scales to
    /// 100, baseTerrestre to 1000 and infinito to 1330.
    /// </summary>
    public void PonerFondo()
    {
        terreno.transform.localScale = new Vector3(motorSc.L * motorSc.escala * 0.1f, 1, motorSc.L * motorSc.escala * 0.1f);
        terreno.transform.position = new Vector3((motorSc.L - 1) * motorSc.escala / 2, terreno.transform.position.y, (motorSc.L - 1) * motorSc.escala / 2);


        baseTerrestre.transform.localScale = new Vector3(motorSc.L * motorSc.escala, 30, motorSc.L * motorSc.escala);
        baseTerrestre.transform.position = new Vector3((motorSc.L - 1) * motorSc.escala / 2, baseTerrestre.transform.position.y, (motorSc.L - 1) * motorSc.escala / 2);


        infinito.transform.localScale = new Vector3(motorSc.L * motorSc.escala + 330, 100, motorSc.L * motorSc.escala + 330);
        infinito.transform.position = new Vector3((motorSc.L - 1) * motorSc.escala / 2, infinito.transform.position.y, (motorSc.L - 1) * motorSc.escala / 2);
        

        // The orthographic size depends only on L, not on escala.
        CamMiniMapa.orthographicSize = motorSc.L * 2f;
        CamMiniMapa.transform.position = new Vector3((motorSc.L - 1) * motorSc.escala / 2, terreno.transform.position.y, (motorSc.L - 1) * motorSc.escala / 2);
    }

    /// <summary>
    /// Returns the position in ConstruccionesTodas of the first building whose evoluciona list
    /// holds a code that cidString2int maps to cid. When none does, it returns cid itself, so that
    /// result looks the same as a parent found at index cid.
    /// </summary>
    public int PadreDe(int cid)
    {
        int i = 0;
        foreach (var item in motorSc.ConstruccionesTodas)
        {
            
            foreach (string evo in item.evoluciona)
            {
                if (motorSc.cidString2int(evo) == cid)
                {
                    return i;
                }
            }
            i++;
        }
        return cid;
    }

    /// <summary>
    /// Builds the whole rule set in a fixed order. Resources and variables come first because later
    /// sections resolve names against them. Then come natural resources and their models, then base
    /// and mod buildings with their models, lights, water and road variants, and finally the mod
    /// upgrade links. Because each model is added with a matching Figuras3D object, reordering
    /// sections changes model indices.
    /// </summary>
    public void CargarMod() //carga un mod...
    {
        // Collects every placed building's code name, with a "-> " prefix for those that produce a
        // positive amount and have no "densidad" local variable.
        string preyurey = "";

        string rutaReglas = "Reglas/reglasBioma_" + DatosEternos.Instance.biomaElecto;

        // The prologue path is checked first, so biomes 5 and 6 in the prologue still read from
        // Reglas. The "_mostrar" suffix below is added whatever folder was chosen; for example,
        // biome 2 with mostrar gives "Reglas/reglasBioma_2_mostrar".
        if (DatosEternos.Instance.prologue) { rutaReglas = "Reglas/reglasBioma_" + DatosEternos.Instance.biomaElecto+"_prologue"; }
       else if (DatosEternos.Instance.biomaElecto==5|| DatosEternos.Instance.biomaElecto==6)
        {
            rutaReglas = "DLC_1/reglasBioma_" + DatosEternos.Instance.biomaElecto;
        }
        


        if (DatosEternos.Instance.mostrar) { rutaReglas += "_mostrar"; }




        int k = 0;
        float alpha = 1;

        string modelos = "";
        string modelosNuevos = "";
        string modelosCarpetaNieve = "";



        // The chosen TextAsset must exist in Resources; Resources.Load returns null for a missing
        // asset and reading .text would then throw.
        construsClasesTodas ct = JsonUtility.FromJson<construsClasesTodas>(Resources.Load<TextAsset>(rutaReglas).text);
        // A null waterColor in the JSON falls back to the fixed string.
        DatosEternos.Instance.colorAgua = ct.waterColor==null ? "619BBA" : ct.waterColor;





        // Both lookups are created fresh here and filled per building in the loop below, keyed by
        // building code name.
        motorSc.caminos2figura = new Dictionary<string, List<List<int>>>();
        motorSc.agua2figura = new Dictionary<string, List<int>>();
        Sprite img1 = null;



        


        //.....................................................................RECURSOS................
        foreach (string res in ct.resources)
        {
            // Each resource line needs at least four comma fields. Field 2 is both the sprite name
            // under Imagenes and an argument, so a missing sprite only gives a null image.
            string[] datito = res.Split(',');
            img1 = Resources.Load<Sprite>("Imagenes/" + datito[2]);
            //                          Nombre | Codigo | Imagen | Colores    Ref
            motorSc.RecursosAcumulablesX.Add(new Motor.RecursosAcumulablesClass(
                            datito[1], datito[0], img1, datito[2],datito[3]));

        }


        // Initial storage is scaled by at least 1. With q 50, recIniciales 0 still gives 50, and
        // recIniciales 3 gives 150.
        foreach (parClases item in ct.initialStorage)
        {
            Dictionary<Motor.RecursosAcumulablesClass, float> almost = new Dictionary<Motor.RecursosAcumulablesClass, float>();
            almost.Add(string2recursoAcumulable(motorSc.RecursosAcumulablesX, item.rec), item.q*Mathf.Max(1,DatosEternos.Instance.recIniciales));
            motorSc.SumarRecursosX(almost, motorSc.misStorage,true,true);
        }



        // After the initial storage, every resource gets a storage key (0 when absent) and a zero
        // added to misRecursosAcumulablesX. Later lookups then always find a key. Doing this after
        // initialStorage keeps the zero entries from hiding configured amounts.
        foreach (Motor.RecursosAcumulablesClass item in motorSc.RecursosAcumulablesX)
        {

            if ((!motorSc.misStorage.ContainsKey(item)))
            {
                Dictionary<Motor.RecursosAcumulablesClass, float> otro = new Dictionary<Motor.RecursosAcumulablesClass, float>();
                otro.Add(item, 0);
                motorSc.SumarRecursosX(otro, motorSc.misStorage,true,true);
            }

            Dictionary<Motor.RecursosAcumulablesClass, float> otro2 = new Dictionary<Motor.RecursosAcumulablesClass, float>();
            otro2.Add(item, 0);
            motorSc.SumarRecursosX(otro2, motorSc.misRecursosAcumulablesX,true,true);


        }
        // Unlike storage, starting resources are multiplied by recIniciales directly, so
        // recIniciales 0 leaves them at the zero added above.
        foreach (parClases item in ct.initialResources)
        {
            Dictionary<Motor.RecursosAcumulablesClass, float> otro = new Dictionary<Motor.RecursosAcumulablesClass, float>();
            otro.Add(string2recursoAcumulable(motorSc.RecursosAcumulablesX,item.rec), item.q*DatosEternos.Instance.recIniciales);
            motorSc.SumarRecursosX(otro, motorSc.misRecursosAcumulablesX,true,true);
        }


        //...................................VARIABLES LOCALES.............................

        foreach (string var in ct.localVariables)
        {
            // Each local variable line needs two comma fields, passed to the constructor in
            // swapped order.
            string[] datito = var.Split(',');
            motorSc.VariablesLocalesX.Add(new Motor.VariablesLocalesClass(datito[1], datito[0]));
        }

        foreach (string name in ct.biomeNames)
        {
            motorSc.biomeNames.Add(name);
        }

        foreach (string path in ct.pathInfo)
        {
            // Each path line needs three fields: key, name and colour. A repeated key overwrites
            // the earlier one.
            string[] som=path.Split(',');
            motorSc.nombrePath[som[0]] = som[1];
            motorSc.colorPath[som[0]] = som[2];
        }


        foreach (string cat in ct.buildingCategories)
        {
            string[] datito = cat.Split(',');
            Sprite img2 = Resources.Load<Sprite>("Imagenes/" + datito[2]);
            // The fourth category field is optional and defaults to an empty string.
            if (datito.Length < 4)
                motorSc.TiposConstrusX.Add(new Motor.TiposConstrusClass(datito[1], datito[0], img2,""));
            else
                motorSc.TiposConstrusX.Add(new Motor.TiposConstrusClass(datito[1], datito[0], img2,datito[3]));
        }


        //......................................................EDITOR DE MAPAS : CATEGORIAS EDITOR MAPA..............................
        if (motorSc.editaMapas)
        {
            // The four editor category icons are added in a fixed order, so their list positions
            // follow this sequence.
            motorSc.ControlSc.iconosCategoriaEditor = new List<Sprite>();
            Sprite imgCE = Resources.Load<Sprite>("Imagenes/" + "catBiomas");
            motorSc.ControlSc.iconosCategoriaEditor.Add(imgCE);
            imgCE = Resources.Load<Sprite>("Imagenes/" + "catAgua");
            motorSc.ControlSc.iconosCategoriaEditor.Add(imgCE);

            imgCE = Resources.Load<Sprite>("Imagenes/" + "catRecursos");
            motorSc.ControlSc.iconosCategoriaEditor.Add(imgCE);
            imgCE = Resources.Load<Sprite>("Imagenes/" + "catCasas");
            motorSc.ControlSc.iconosCategoriaEditor.Add(imgCE);


        }

        //....................................................VARIABLES GLOBALES..........................
        foreach (globalVariablesClases gv in ct.globalVariables)
        {
            // The summed variable must already exist in VariablesLocalesX, filled above. Each
            // global starts at 0, and a multiplying variable is attached only when the JSON gives
            // one.
            Motor.VariablesLocalesClass variableLocalCorr=string2variableLocal(motorSc.VariablesLocalesX, gv.sum);
            Sprite img3 = Resources.Load<Sprite>("Imagenes/" + gv.icon);
            if (gv.multiplying != null)
            {
                Motor.VariablesLocalesClass variableLocaMult = string2variableLocal(motorSc.VariablesLocalesX, gv.multiplying);
                motorSc.misVariablesGlobales.Add(new Motor.VariableGlobalClass(gv.name,gv.codeName,gv.alwaysShow, img3,variableLocalCorr,variableLocaMult),0);
            }
            else
                motorSc.misVariablesGlobales.Add(new Motor.VariableGlobalClass(gv.name, gv.codeName, gv.alwaysShow, img3, variableLocalCorr), 0);
        }



        //....................................................CAMBIOS BIOMA.....................
        foreach (biomizClass everyone in ct.biomeChange)
        {
            // A building can be listed for several biomes. Dictionary.Add throws if the same
            // building appears twice for one biome.
            foreach (int shared in everyone.biomes)
            {
                if (!motorSc.bioma2constru.ContainsKey(shared))
                {
                    motorSc.bioma2constru[shared] = new Dictionary<string, string>();
                }
                motorSc.bioma2constru[shared].Add(everyone.building, everyone.toBuilding);
            }
        }

        modelos = "";
        modelosNuevos = "";
        modelosCarpetaNieve = "";

        //..................................................RECURSOS NATURALES.........................................
        float aGroups;
        float aGroupSize;
        int recCont = 0;
        foreach (recursoNaturalCla res in ct.naturalResources)
        {

            // Sparse resources and those with zero groups use frequency as the group count (0
            // becomes 1) and a group size of 0. For example, sparse with frequency 0 gives 1 group
            // of size 0; otherwise groups and groupSize pass through.
            if (res.sparse||res.groups==0)
            {
                aGroups = (res.frequency == 0 ? 1 : res.frequency);
                aGroupSize = 0;
            }
            else
            {
                aGroups = res.groups;
                aGroupSize = res.groupSize;
            }

            img1 = Resources.Load<Sprite>("PrevisualiConstru/" + res.codeName);
            // A resource with no preview sprite of its own gets the shared "batVacio" sprite.
            if (img1 == null) { img1 = Resources.Load<Sprite>("PrevisualiConstru/batVacio"); }

            motorSc.RecursosTodos.Add(new Motor.RecursosClass(
                            res.name, res.codeName, string2recursoAcumulable(motorSc.RecursosAcumulablesX, res.resource), res.q, res.sparse,
                            aGroups, aGroupSize, res.indestructible, res.ground, res.tile, res.regrow, res.biome, res.color,
                            res.SE_list, res.SE_probability, recCont, res.hideEditor, img1));
            // recCont numbers natural resources in JSON order. The map editor's water entries
            // below continue from the same counter.
            recCont++;

            foreach (string mod in res.models)
            {
                //"codename, minFactor, maxFactor, borderFactor"
                string[] datito = mod.Split(',');
                // The model name is trimmed, and fields 1 and 2 are parsed with int.Parse, so each
                // entry needs at least three fields with integer values.
                datito[0] = datito[0].Trim();

                motorSc.ModelosTodos.Add(new Motor.ModeloClass(
                                res.codeName, modeloI, int.Parse(datito[1]), int.Parse(datito[2]),
                                false,false,false,false,false, datito[0],1));

                // Models named in modReemplaza load from the mod's .obj and .png in
                // StreamingAssets; all others load from Resources.
                if (!modReemplaza.ContainsKey(datito[0]))
                    AgregarModelo(datito[0], "");
                else
                    AgregarModeloMod(modReemplaza[datito[0]], "");

                modelos += datito[0] + "\n";
                // Each ModeloClass gets its own copy of the first material of the object just
                // appended to Figuras3D. This relies on the add call above having appended exactly
                // one object.
                motorSc.ModelosTodos[motorSc.ModelosTodos.Count - 1].material = new Material(
                    motorSc.Figuras3D[motorSc.Figuras3D.Count - 1].GetComponent<MeshRenderer>().materials[0]);
                modeloI++;


            }

            // Each resource is appended as code name, "XXX", name, "YYY", so the string can be
            // split back into pairs.
            modelosNuevos = modelosNuevos + res.codeName + "XXX" + res.name + "YYY";
            
        }




        // In map editor mode, three water entries are added after the natural resources, so they
        // take the next three recCont indices.
        if (motorSc.editaMapas)
        {
            img1 = Resources.Load<Sprite>("PrevisualiConstru/aguaSalada");
            motorSc.RecursosTodos.Add(new Motor.RecursosClass(
                            "Agua Salada", "aguaSalada", null, 0, false,0, -10, false, false, false,false,0, null,
                            null, 0, recCont,false, img1));
            recCont++;

            img1 = Resources.Load<Sprite>("PrevisualiConstru/aguaDulce");
            motorSc.RecursosTodos.Add(new Motor.RecursosClass(
                            "Agua Dulce", "aguaDulce", null, 0, false,0, -11, false, false, false,false,0, null,
                            null, 0, recCont,false, img1));
            recCont++;

            img1 = Resources.Load<Sprite>("PrevisualiConstru/agua");
            motorSc.RecursosTodos.Add(new Motor.RecursosClass(
                            "Agua Pond", "aguaPond", null, 0, false,0, -12, false, false, false, false,0, null,
                            null, 0, recCont, false, img1));
            recCont++;

        }





        // These lists are taken from the parsed JSON without copying elements.
        tutorial = ct.tutorial;
        tutorialTrenes = ct.tutorialTrain;
        politicas = ct.policies;
        Logros = ct.paths;
        



        k = 0;
        // Base buildings come first and mod buildings follow, so k, which counts only placed
        // buildings, tells the two apart by comparing with tuVieja.
        List<construsClases> xtoLogico = ct.construs.ToList();
        int tuVieja = xtoLogico.Count;


        xtoLogico.AddRange(AgregarConstruccionesMod());


        //....................................................CONSTRUCCIONES....................................
        foreach (construsClases item in xtoLogico)
        {

            // A building is skipped when the current biome is in mapUnable, or when mapAble is
            // non-empty and lacks it. For example, with 10 base buildings and 2 skipped, tuVieja
            // drops to 8 and the first mod building has k equal to 8.
            if (item.mapUnable.Contains(DatosEternos.Instance.biomaElecto) ||
                (item.mapAble.Count > 0 && (!item.mapAble.Contains(DatosEternos.Instance.biomaElecto))))
            {
                print(item.name + " no va en " + DatosEternos.Instance.biomaElecto);
                if (k < tuVieja) tuVieja--; // una del juego: k no avanza, y las del mod empiezan en k == tuVieja
                continue;
            }

            
            #region FastVariables
            Dictionary<Motor.RecursosAcumulablesClass, float> nuevoCost = new Dictionary<Motor.RecursosAcumulablesClass, float>();

            Dictionary<Motor.RecursosAcumulablesClass, float> nuevoProduc = new Dictionary<Motor.RecursosAcumulablesClass, float>();

            Dictionary<Motor.RecursosAcumulablesClass, float> nuevoStorage = new Dictionary<Motor.RecursosAcumulablesClass, float>();

            Dictionary<string, Motor.RadioClass> nuevoNec = new Dictionary<string, Motor.RadioClass>();

            Dictionary<Motor.VariablesLocalesClass, Motor.RadioClass> nuevoVarNec = new Dictionary<Motor.VariablesLocalesClass, Motor.RadioClass>();

            Dictionary<Motor.RecursosAcumulablesClass, Motor.RadioClass> nuevoRecNec = new Dictionary<Motor.RecursosAcumulablesClass, Motor.RadioClass>();

            Dictionary<Motor.VariablesLocalesClass, float> nuevoLocVar = new Dictionary<Motor.VariablesLocalesClass, float>();

            Dictionary<string, float> nuevoUnblock = new Dictionary<string, float>();

            Dictionary<string, float> nuevoPreUnblock = new Dictionary<string, float>();

            List<string> updat = new List<string>();

            List<string> visUpdat = new List<string>();

            List<int> newBio = new List<int>();

            List<int> newBioUn = new List<int>();

            Motor.RecursosAcumulablesClass Extraccionrec = null;

            float Extraccionrecfloat = 0;

            int Extraccionrecint=0;

            Motor.TiposConstrusClass nuevoTipo;

            bool hacerAgua = false;
            #endregion

            #region CosteProducEtc
            foreach (parClases costos in item.cost)
            {
                // In region 8, only the two listed code names cost half; a cost of 20 becomes 10.
                // Every other case keeps the JSON amount. A resource repeated within one
                // building's cost makes Dictionary.Add throw.
                if (DatosEternos.Instance.regionElecta == 8)
                {
                    if (item.codeName == "protoCabanha" || item.codeName == "protoCabanhaDesierto")
                    {
                        nuevoCost.Add(string2recursoAcumulable(
                    motorSc.RecursosAcumulablesX, costos.rec), costos.q*0.5f);
                    }
                    else
                    {
                        nuevoCost.Add(string2recursoAcumulable(
                        motorSc.RecursosAcumulablesX, costos.rec), costos.q);
                    }
                   
                }
                else
                {
                    nuevoCost.Add(string2recursoAcumulable(
                        motorSc.RecursosAcumulablesX, costos.rec), costos.q);
                }

            }
            bool mostrarLuces = false;

            foreach (parClases cositos in item.produces)
            {
                // A null resource name is only logged here; string2recursoAcumulable then returns
                // null without a further warning.
                if (cositos.rec != null) {  } else { print("ERROR: " +item.name+ " resources production error"); }

                // Any positive production turns on the light marker used for the preyurey listing
                // below.
                if (cositos.q > 0)
                {
                    mostrarLuces = true;
                }


                // Repeated resources in produces are reported with the building code name before
                // being added.
                if (nuevoProduc.ContainsKey(string2recursoAcumulable(
                         motorSc.RecursosAcumulablesX, cositos.rec)))
                {
                    print(item.codeName+" ya tenía " + string2recursoAcumulable(
                                motorSc.RecursosAcumulablesX, cositos.rec).nombre);
                }

                nuevoProduc.Add(string2recursoAcumulable(
                                motorSc.RecursosAcumulablesX, cositos.rec), cositos.q);
            }


            foreach (parClases cossitos in item.storage)
            {
                nuevoStorage.Add(string2recursoAcumulable(
                    motorSc.RecursosAcumulablesX, cossitos.rec), cossitos.q);
            }

            bool turnOffAblePollution = false;
            foreach (parVarClases item2 in item.localVariables)
            {
                nuevoLocVar.Add(string2variableLocal(motorSc.VariablesLocalesX,item2.locVar),item2.q);
                // A "densidad" local variable keeps the building out of the "-> " marking below.
                if (item2.locVar=="densidad")
                {
                    turnOffAblePollution = true;
                }
            }


            if (mostrarLuces  && !turnOffAblePollution)
            {
                preyurey = preyurey + "\n-> " + item.codeName;
            }
            else
            {
                preyurey = preyurey + "\n" + item.codeName;
            }

           
            // A null category gives a null type without a warning; an unknown category is reported
            // through AvisarMod.
            nuevoTipo = string2tipo(motorSc.TiposConstrusX, item.category);

            #endregion

            foreach (construRadioClas ned in item.buildingsNeeded)
            {
                Motor.RadioClass Necesidad = new Motor.RadioClass(ned.radio, ned.q, ned.biggerThan, ned.onlyUpdate);
                // Needed buildings are keyed by code name, so listing the same building twice
                // throws.
                nuevoNec.Add(ned.building, Necesidad);
            }

            foreach (varsRadio ned in item.localVariablesNeeded)
            {
                Motor.RadioClass variable = new Motor.RadioClass(ned.radio, ned.q, ned.biggerThan, ned.onlyUpdate,ned.threshold);
                nuevoVarNec.Add(string2variableLocal(motorSc.VariablesLocalesX, ned.localVariable), variable);
            }

            foreach (recursosRadioClas ned in item.resourcesNeeded)
            {
                Motor.RadioClass variable = new Motor.RadioClass(ned.radio, ned.q, ned.biggerThan, false);
                nuevoRecNec.Add(string2recursoAcumulable(motorSc.RecursosAcumulablesX, ned.resource), variable);
            }


            // Each unlock condition is keyed either by its global variable name or by "nConstrus_"
            // plus nBuildings; for example, nBuildings "casa" gives "nConstrus_casa". Unblock
            // below uses the same keys.
            foreach (parGlobal cua in item.preunblock)
            {
                if (cua.gloVar != null)
                {
                    nuevoPreUnblock.Add(cua.gloVar, cua.q);
                }
                else
                {
                    nuevoPreUnblock.Add("nConstrus_" + cua.nBuildings, cua.q);
                }
            }

            foreach (parGlobal cua in item.unblock)
            {
                if (cua.gloVar != null)
                {
                    nuevoUnblock.Add(cua.gloVar, cua.q);
                }
                else
                {
                    nuevoUnblock.Add("nConstrus_" + cua.nBuildings, cua.q);
                }
            }

            foreach (string actt in item.updates)
            {
                updat.Add(actt);
            }
            // visualUpdates defaults to a copy of updates when the JSON leaves it empty.
            if (item.visualUpdates.Count > 0)
            {
                foreach (string actt in item.visualUpdates)
                {
                    visUpdat.Add(actt);
                }
            } else
            {
                foreach (string actt in item.updates)
                {
                    visUpdat.Add(actt);
                }
            }
            // The extraction resource, distance and amount are set only when a resource is named;
            // otherwise they stay null, 0 and 0.
            if (item.resourceExtraction.resource != null)
            {
                Extraccionrec= string2recursoAcumulable(motorSc.RecursosAcumulablesX, item.resourceExtraction.resource);
                Extraccionrecint = item.resourceExtraction.distance;
                Extraccionrecfloat = item.resourceExtraction.q;
            }



            #region ModelosYLuces...............................................................MODELOS
            // tamlistam counts the building's own model entries before entries from add3dModels
            // files are appended. Entries at or beyond that position are treated as mod files
            // below.
            int tamlistam = item.models.Count;
            item.models.AddRange(AgregaModelosMods(item.codeName));
            int conteo = 0;
            foreach (string mod in item.models)
            {
                //"codename, minFactor, maxFactor, borderFactor"

                string[] datito = mod.Split(',');
                datito[0] = datito[0].Trim();

                //conChunkito
                string[] separaProgreso = datito[0].Split(':');
                string identidad = separaProgreso[0];

                string luz = "";
                string luzRoja = "";
                bool modelosMod = false;


                // modelosMod is true both for entries appended from add3dModels and for every
                // model of a mod building.
                if (conteo >= tamlistam||k>=tuVieja)
                {
                    modelosMod = true;
                }


                // For replaced models, light files are found next to the replacement as " luz.png"
                // and " luzRoja.png". The stored path has no extension because AgregarModeloMod
                // appends ".obj" and ".png" itself.
                if (modReemplaza.ContainsKey(identidad))
                {
                    if (File.Exists(Application.streamingAssetsPath + "/" + modReemplaza[identidad] + " luz.png"))
                    {
                        luz = Application.streamingAssetsPath + "/" + modReemplaza[identidad] + " luz";
                    }

                    if (File.Exists(Application.streamingAssetsPath + "/" + modReemplaza[identidad] + " luzRoja.png"))
                    {
                        luzRoja = Application.streamingAssetsPath + "/" + modReemplaza[identidad] + " luzRoja";
                    }
                }
                else if (modelosMod)
                {

                    if (File.Exists(Application.streamingAssetsPath + "/" + identidad + " luz.png"))
                    {
                        luz = Application.streamingAssetsPath + "/" + identidad + " luz";
                    }

                    if (File.Exists(Application.streamingAssetsPath + "/" + identidad + " luzRoja.png"))
                    {
                        luzRoja = Application.streamingAssetsPath + "/" + identidad + " luzRoja";
                    }
                }
                else
                {
                    if (DatosEternos.Instance.biomaElecto == 5)
                    {
                        // In biome 5, a model switches to its " nieve" variant when that texture
                        // exists in the DLC folder. Otherwise its name is recorded in
                        // modelosCarpetaNieve.
                        if ((Resources.Load("DLC_" + DatosEternos.Instance.DLCElecto + "/3dModels/" + identidad + " nieve", typeof(Texture2D)) as Texture2D) != null)
                        {
                            identidad = identidad + " nieve";
                        }
                        else
                        {
                            modelosCarpetaNieve = modelosCarpetaNieve + identidad + "\n";
                        }


                    }


                    // Without an explicit light name, the code looks for "<identidad> luz" under
                    // TresDe, then in the DLC folder. For a snow variant it also tries the name
                    // with "nieve" replaced, so "casa nieve" can use "casa luz".
                    if (separaProgreso.Length > 1)
                    {

                        luz = separaProgreso[1];
                    }
                    else
                    {

                        Texture2D potencialLuz = null;


                        potencialLuz = Resources.Load("TresDe/" + identidad + " luz", typeof(Texture2D)) as Texture2D;

                        if (potencialLuz == null)
                        {
                            potencialLuz = Resources.Load("DLC_" + DatosEternos.Instance.DLCElecto + "/3dModels/" + identidad + " luz", typeof(Texture2D)) as Texture2D;
                        }

                        if (potencialLuz == null && (identidad.Contains("nieve")))
                        {
                            potencialLuz = Resources.Load("TresDe/" + identidad.Replace("nieve", "luz"), typeof(Texture2D)) as Texture2D;
                           
                            if (potencialLuz != null)
                            {
                                luz = identidad.Replace("nieve", "luz");
                            }
                        }
                        else if (potencialLuz != null)
                        {
                            luz = identidad + " luz";
                        }

                    }

                    // The red light follows the same search order as the yellow one, using
                    // "luzRoja" in place of "luz".
                    if (separaProgreso.Length > 2)
                    {
                        luzRoja = separaProgreso[2];
                    }
                    else
                    {
                        Texture2D potencialLuz = null;


                        potencialLuz = Resources.Load("TresDe/" + identidad + " luzRoja", typeof(Texture2D)) as Texture2D;

                        if (potencialLuz == null)
                        {
                            potencialLuz = Resources.Load("DLC_" + DatosEternos.Instance.DLCElecto + "/3dModels/" + identidad + " luzRoja", typeof(Texture2D)) as Texture2D;
                        }

                        if (potencialLuz == null && (identidad.Contains("nieve")))
                        {
                            potencialLuz = Resources.Load("TresDe/" + identidad.Replace("nieve", "luzRoja"), typeof(Texture2D)) as Texture2D;

                            if (potencialLuz != null)
                            {
                                luzRoja = identidad.Replace("nieve", "luzRoja");
                            }
                        }
                        else if (potencialLuz != null)
                        {
                            luzRoja = identidad + " luzRoja";
                        }
                    }

                    
                }


                bool esEntrada = false;
                bool esAdj = false;

                bool esDesafuela = false;

                bool escDescuela = false;

                bool esSI = false;



                // The fourth field selects at most one of the E, A, DA, DE and SI flags; any other
                // value leaves all five false. For "tren" that field is a number, so no flag is
                // set.
                if (datito.Length > 3 && datito[3] == "E")
                {
                    esEntrada = true;
                }
                else if (datito.Length > 3 && datito[3] == "A")
                {
                    esAdj = true;
                }
                else if (datito.Length > 3 && datito[3] == "DA")
                {
                    esDesafuela = true;
                }
                else if (datito.Length > 3 && datito[3] == "DE")
                {
                    escDescuela = true;
                }
                else if (datito.Length > 3 && datito[3] == "SI")
                {
                    esSI = true;
                }


                // For buildings other than "tren", a non-empty fifth field must be "name:number".
                // It attaches the unlock data and the sprite Imagenes/desbloqueo/<identidad>.
                if (datito.Length > 4 && datito[4].Length > 0&&item.codeName!="tren")
                {
                    string[] separaEnBusca = datito[4].Split(':');
                    Sprite imgEnb= Resources.Load<Sprite>("Imagenes/desbloqueo/" + identidad);
                    motorSc.ModelosTodos.Add(new Motor.ModeloClass(
                           item.codeName, modeloI, int.Parse(datito[1]), int.Parse(datito[2]),
                           esEntrada, esAdj, esDesafuela, escDescuela, esSI, identidad, 1, separaEnBusca[0], int.Parse(separaEnBusca[1]),imgEnb));
                }
                else
                {
                    motorSc.ModelosTodos.Add(new Motor.ModeloClass(
                   item.codeName, modeloI, int.Parse(datito[1]), int.Parse(datito[2]),
                   esEntrada, esAdj, esDesafuela, escDescuela, esSI, identidad, 1));
                }

                // Train entries need at least six fields: field 3 is an invariant-culture float
                // scaled by 0.11 (so "2.5" gives 0.275), field 4 an int, field 5 the kind and the
                // optional field 6 a picture. Kinds "locomotive" and "locomotiveP" mark a
                // locomotive. The key is the trimmed first field, including any colon suffix.
                if (item.codeName=="tren" && datito.Length>5)
                {
                    bool esLoco = false;
                    if (datito[5]=="locomotive" || datito[5] == "locomotiveP")
                    {
                        esLoco = true;
                    }

                    string trenPic = "";
                    if (datito.Length > 6)
                    {
                        trenPic = datito[6];
                    }

                    motorSc.trenesLista[datito[0]] = new Motor.TrenesClase(datito[5],esLoco,float.Parse(datito[3], System.Globalization.CultureInfo.InvariantCulture)*0.11f,trenPic, int.Parse(datito[4]));
                }

                // escala only reaches AgregarModeloMod calls, where it is 10, or 12 for "autos".
                // AgregarModelo calls here use their default of 1.
                float escala = 10;
                if (item.category == "autos")
                {
                    escala = 0.07f;
                }

                if (!modReemplaza.ContainsKey(identidad) && (!modelosMod))
                {

                    AgregarModelo(identidad, "");
                }
                else if (modelosMod == true)
                {
                    if (item.category == "autos")
                    {
                        escala = 12;
                    }
                    AgregarModeloMod(identidad, "",escala);

                   



                }
                else
                {
                    if (item.category == "autos")
                    {
                        escala = 12;
                    }
                    AgregarModeloMod(modReemplaza[identidad], "",escala);

                    
                }

                motorSc.ModelosTodos[motorSc.ModelosTodos.Count - 1].material = new Material(
                    motorSc.Figuras3D[motorSc.Figuras3D.Count - 1].GetComponent<MeshRenderer>().materials[0]);
                modeloI++;

                // correcto is the Figuras3D index of the main model. figura2luces and
                // figura2lucesRojas map it to the index of its light objects.
                int correcto = motorSc.Figuras3D.Count - 1;



                if (luz != "")
                {
                    motorSc.ModelosTodos.Add(new Motor.ModeloClass(
                           item.codeName + "_luz", modeloI, int.Parse(datito[1]), int.Parse(datito[2]),
                           esEntrada,esAdj, esDesafuela, escDescuela,esSI, identidad, 1));
                    
                    // The light model loads from the same source as its main model: Resources when
                    // it is neither replaced nor from a mod, StreamingAssets otherwise.
                    if (!modReemplaza.ContainsKey(identidad) && (!modelosMod))
                    {
                        AgregarModelo(luz, "amarillo");
                    }
                    else
                    {
                        AgregarModeloMod(luz, "amarillo",escala);
                    }

                    motorSc.figura2luces[correcto] = motorSc.Figuras3D.Count - 1;

                    modeloI++;

                    modelos += luz + "\n";

                }

                modelos += identidad + "\n";

                if (luzRoja != "")
                {
                    motorSc.ModelosTodos.Add(new Motor.ModeloClass(
                           item.codeName+"_luzRoja", modeloI, int.Parse(datito[1]), int.Parse(datito[2]),
                           esEntrada, esAdj, esDesafuela, escDescuela, esSI, identidad, 1));

                    modelos += luzRoja + "\n";

                    if (!modReemplaza.ContainsKey(identidad) && (!modelosMod))
                        AgregarModelo(luzRoja, "rojo");
                    else
                        AgregarModeloMod(luzRoja, "rojo",escala);

                    motorSc.figura2lucesRojas[correcto] = motorSc.Figuras3D.Count - 1;

                    modeloI++;
                }
                conteo++;
            }
            #endregion
            foreach (int b in item.biomeAble)
            {
                newBio.Add(b);
            }

            foreach (int b in item.biomeUnable)
            {
                newBioUn.Add(b);
            }


            

            // Water models always load from Resources at scale 1, and their model indices are
            // stored under the building code name in agua2figura.
            if (item.waterModels.Count > 0) //aguas
            {
                List<int> aguitas = new List<int>();
                foreach (string mod in item.waterModels)
                {
                    aguitas.Add(modeloI);


                    motorSc.ModelosTodos.Add(new Motor.ModeloClass(
                               item.codeName, modeloI, 1, 1, 
                               false, false, false, false, false, mod, 1));


                    AgregarModelo(mod, "", 1);
                    modeloI++;

                    modelos += mod + "\n";
                }
                hacerAgua = true;
                motorSc.agua2figura.Add(item.codeName, aguitas);

            }


            // Each roadModels entry is a comma list of variant names. Each name becomes one model,
            // and its index goes into that entry's inner list in caminos2figura. A road building
            // with no roadModels still gets an empty list. Mod road paths were already prefixed,
            // so modelosMod here depends only on k.
            if (item.isRoad || item.roadModels.Count > 0) //caminos
            {
                bool modelosMod = false;
                if (k >= tuVieja)
                {
                    modelosMod = true;
                }

                List<List<int>> caminitos = new List<List<int>>();
                foreach (string mod in item.roadModels)
                {
                    string[] inCaso = mod.Split(',');
                    List<int> caminito = new List<int>();

                    foreach (string techiado in inCaso)
                    {
                        motorSc.ModelosTodos.Add(new Motor.ModeloClass(
                                item.codeName, modeloI, 1, 1, 
                                false, false, false, false, false, techiado, 1));


                        if (!modReemplaza.ContainsKey(techiado) && (!modelosMod))
                        {
                            AgregarModelo(techiado, "", 1);
                            modelos += techiado + "\n";
                        }
                        else if (modelosMod)
                        {
                            AgregarModeloMod(techiado, "",10);
                            modelos += techiado + "\n";
                        }
                        else
                        {
                            AgregarModeloMod(modReemplaza[techiado], "", 10);
                            modelos += modReemplaza[techiado] + "\n";
                        }

                        
                        motorSc.ModelosTodos[motorSc.ModelosTodos.Count - 1].material = new Material(
                            motorSc.Figuras3D[motorSc.Figuras3D.Count - 1].GetComponent<MeshRenderer>().materials[0]);


                        caminito.Add(modeloI);

                        // An empty variant name still takes a model index, and that index is
                        // recorded in motorSc.sinModelos.
                        if (techiado=="")
                        {
                            motorSc.sinModelos.Add(modeloI);
                        }

                        modeloI++;
                    }


                    

                    caminitos.Add(caminito);
                }


                motorSc.caminos2figura.Add(item.codeName, caminitos);




            }

            

            // With no preunblock conditions, the same dictionary instance serves as both unblock
            // and preunblock.
            if (nuevoPreUnblock.Count == 0)
            {
                nuevoPreUnblock = nuevoUnblock;
            }





            img1 = Resources.Load<Sprite>("PrevisualiConstru/" + item.codeName);

            // A buildable building without a Resources preview uses <mod>/icons/<codeName>.png
            // from StreamingAssets if present, or the generic "mod" sprite otherwise.
            // Non-buildable buildings can keep a null image.
            if ((img1 == null) && item.buildable)
            {
                string ruta=Application.streamingAssetsPath + "/" +  item.cualMod+"/icons/"+item.codeName+".png";
                if (File.Exists(ruta))
                {
                    // The 2x2 texture is a placeholder; LoadImage resizes it to the PNG's
                    // dimensions.
                    Texture2D texto = new Texture2D(2, 2);
                    byte[] bytes = File.ReadAllBytes(ruta);
                    texto.LoadImage(bytes);

                    img1 = Sprite.Create(texto, new Rect(0, 0, texto.width, texto.height), new Vector2(0.5f, 0.5f),100f);

                }
                else 
                {
                    img1 = Resources.Load<Sprite>("PrevisualiConstru/mod");
                }
            }



            Dictionary<string, float> traines = new Dictionary<string, float>();
            if (item.trainNeedsConnectTo!=null)
            {
              
                    foreach (string a in item.trainNeedsConnectTo)
                    {
                    // Each train connection line is "codeName,value", with the value parsed in
                    // invariant culture so "0.5" reads the same in every locale.
                    string[] ee = a.Split(',');
                    traines.Add(ee[0], float.Parse(ee[1], System.Globalization.CultureInfo.InvariantCulture));
                    }
             
            }

            // k is passed as the building's index, and it counts only buildings that passed the
            // biome filter.
            motorSc.ConstruccionesTodas.Add(new Motor.ConstruClass(
                            item.name, item.codeName, nuevoCost, nuevoProduc, nuevoUnblock, nuevoNec,
                            nuevoVarNec, nuevoLocVar, item.buildable, updat, visUpdat, item.zone, item.line, k,
                            Extraccionrec,Extraccionrecfloat,Extraccionrecint,item.root,item.distanceToRoad,
                            item.isRoad, item.isBridge,
                            nuevoStorage, nuevoPreUnblock,item.byBuilding,item.avoid1x1,nuevoTipo,
                            hacerAgua, newBio, newBioUn, item.coastal,item.coastalDepth,item.showBuildable,
                            item.facade,img1,item.text,item.drawRange,item.drawRange2,item.canWaterRiver,
                            item.canWaterSea, item.canWaterArtificial, item.replaces,item.fastAbandon, item.notAvailable,
                            item.mergesRoads,item.connexionRange,item.maritime,item.riverside,nuevoRecNec,item.SE_list,
                            item.SE_delay,item.SE_probability,item.color,item.policyLevel,
                            item.nGoal,item.abandonedModel, item.countsItself, item.facesSun, item.noCars, item.connectWith,
                            item.policyEffect, item.mapAble, item.mapUnable, item.indestructible,item.defenseRange,
                            item.defenseStrength,item.region,item.actsLikeWater, item.isRail,traines,
                            item.trainBoostsProduction,
                            item.stationRange,item.trainBonus,item.trainLevel,
                            item.increasesHappiness));

            k++;
        }


        // Runs after all buildings exist, because the upgrade links look up their targets with
        // cidString2Constru.
        AgregarUpgradeFromesAExistentes(updgradesFromes);

        return;
    }


    /// <summary>
    /// Inserts mod buildings into other buildings' upgrade chains. Entries are
    /// "codeName,target,position,anchor", and each is placed before or after its anchor in the
    /// target's evoluciona list. Up to 20 passes let an entry anchored on another mod building be
    /// placed once that building is in. Entries that never find their anchor go to the front of the
    /// chain.
    /// </summary>
    public void AgregarUpgradeFromesAExistentes(List<string> from)
    {


        //codeName,updatesTo,torre,after
        int tamPrevio,resta;
 
        List<int> glup = new List<int>();

        // Each pass places every entry whose anchor is now present. glup records the positions of
        // placed entries (resta is the entry's position in from) so they are not inserted twice.
        // For example, with T = [X,Y], B "after A" and A "after X", pass one places only A, giving
        // [X,A,Y], and pass two places B, giving [X,A,B,Y].
        for (int i = 0; i < 20; i++)
        {
            tamPrevio = 0;

            resta = 0;
            foreach (string con in from)
            {

                string[] conreg = con.Split(',');

                Motor.ConstruClass repa = motorSc.cidString2Constru(conreg[1],true);

                // A missing target is logged and skipped. resta still advances so positions stay
                // aligned, and the entry can never be added to glup.
                if (repa==null)
                {
                    Debug.Log("ERROR: Can't find "+ conreg[1]);
                    resta++;
                    continue;
                }


                int ope;


                if (conreg.Length > 3)
                {

                    // Without a fourth field, or when the anchor is absent, ope is -1 and the
                    // entry waits for a later pass or the front insertion below.
                    ope = repa.evoluciona.IndexOf(conreg[3]);

                }
                else
                {
                    ope = -1;
                }



                if (!glup.Contains(resta))
                {
                    if ((conreg[2] == "before") && (ope >= 0))
                    {
                        repa.evoluciona.Insert(ope, conreg[0]);
                        // evolucionaVisual gets the insertion at the index found in evoluciona.
                        repa.evolucionaVisual.Insert(ope, conreg[0]);
                        tamPrevio++;
                        glup.Add(resta);
                    }
                    else if ((conreg[2] == "after") && (ope >= 0))
                    {
                        repa.evoluciona.Insert(ope+1, conreg[0]);
                        repa.evolucionaVisual.Insert(ope+1, conreg[0]);
                        tamPrevio++;
                        glup.Add(resta);
                    }
                }

                resta++;
            }


            // Passes stop when one places nothing or when every entry is placed. With an unknown
            // target, glup never reaches from.Count, so only the first condition can end the loop
            // early.
            if (tamPrevio == 0 || glup.Count == from.Count)
            {
                break;
            }
        }

        // Leftover entries, including those with a position word other than "before" or "after",
        // are placed at index 0 in both lists.
        resta = 0;
        foreach (string con in from)
        {
            if (glup.Contains(resta))
            {
                resta++;
                continue;
            }

            string[] conreg = con.Split(',');

            Motor.ConstruClass repa = motorSc.cidString2Constru(conreg[1],true);
            if (repa == null) { resta++; continue; }

            repa.evoluciona.Insert(0, conreg[0]);
            repa.evolucionaVisual.Insert(0, conreg[0]);

           
       

            resta++;
        }
    }

    //........................MUESTRAS LISTAS.................................................
    public string mostrarLista(List<string> lista,bool vomita=false)
    {
        // Each item is preceded by one space, so ["a","b"] gives " a b". The text is printed
        // unless vomita is true and is always returned.
        string ret = "";

        foreach (string item in lista)
        {
            ret = ret + " " + item;
        }

        if (!vomita)
        {
            print(ret);
        }
        
        return ret;
    }


    /// <summary>
    /// Builds one model object from &lt;dir&gt;.obj and &lt;dir&gt;.png under StreamingAssets with
    /// the OBJLoader, then appends it to motorSc.Figuras3D. The first child of the loaded root
    /// becomes the model, and the root stays as its parent. Both files must exist, since
    /// ReadAllBytes throws for a missing PNG.
    /// </summary>
    private void AgregarModeloMod(string dir, string luces = "", float escala=10)
    {


        // The empty object created here is destroyed once the loaded child replaces it in go.
        go = new GameObject();

        GameObject creacion2 = new OBJLoader().Load(System.IO.Path.Combine(Application.streamingAssetsPath, dir + ".obj"));

        


        Destroy(go);
        go = creacion2.transform.GetChild(0).gameObject;
        Texture2D texto = new Texture2D(2, 2);
        byte[] bytes = System.IO.File.ReadAllBytes(System.IO.Path.Combine(Application.streamingAssetsPath, dir + ".png"));
        texto.LoadImage(bytes);
        go.GetComponent<Renderer>().material.mainTexture = texto;
        go.GetComponent<Renderer>().material.shader = Shader.Find("Diffuse");

        if (luces == "amarillo")
        {
            Material[] moochos = go.GetComponent<MeshRenderer>().materials;

            // Random.Range with integer bounds excludes 3, so each of the three light materials is
            // picked with equal chance.
            int random = UnityEngine.Random.Range(0, 3);

            if (random == 1)
            {
                moochos[0] = texturaLuz;
            }
            else if (random == 0)
            {
                moochos[0] = texturaLuzBlanquecina;
            }
            else
            {
                moochos[0] = texturaLuzBlanca;
            }




            go.GetComponent<MeshRenderer>().materials = moochos;
        } else if (luces == "rojo")
        {
            Material[] moochos = go.GetComponent<MeshRenderer>().materials;
            moochos[0] = texturaLuzRoja;
            go.GetComponent<MeshRenderer>().materials = moochos;
        }


        // Paths containing any of the listed substrings get one tenth of the scale: escala 10
        // gives 1, so the scale becomes (-0.1, 0.1, 0.1) instead of (-1, 1, 1).
        if ((dir.Contains("mv91") || dir.Contains("magicaVoxel91")||dir.Contains("mv92") || dir.Contains("magicaVoxel92")) )
        {
            escala = escala / 10;
        }


        // The negative x scale mirrors the model, and the 180-degree turn about y follows.
        go.transform.localScale = new Vector3(-0.1f*escala, 0.1f*escala, 0.1f*escala);
        go.transform.rotation = Quaternion.Euler(0f, 180f, 0f);

        if (escala!=1)
        {
            go.transform.position = new Vector3(40, -20, 40);
        }
        else
        {
            go.transform.position = new Vector3(40, -20, 40);
        }
        // The final position is (0, 0, -500), which overrides the assignments just above.
        go.transform.position = new Vector3(0, 0, -500);
        go.transform.tag = "bloquePrefab";

        // Light models are tagged "luces"; all others keep "bloquePrefab".
        if (luces.Length > 0)
        {
            go.transform.tag = "luces";
        }

        motorSc.Figuras3D.Add(go);

    }

    /// <summary>
    /// Builds one model object from a mesh and texture in Resources, trying TresDe first and then
    /// the current DLC folder for each. The result is appended to motorSc.Figuras3D. If neither
    /// folder has the asset, the mesh or texture is null.
    /// </summary>
    private void AgregarModelo(string dir, string luces = "",float escala=1)
    {

        Texture2D texto = null;

        if (((Resources.Load("TresDe/" + dir, typeof(Texture2D))) as Texture2D) == null)
        {
            texto = Resources.Load("DLC_" + DatosEternos.Instance.DLCElecto + "/3dModels/" + dir, typeof(Texture2D)) as Texture2D;
        }
        else
        {
            texto = Resources.Load("TresDe/" + dir, typeof(Texture2D)) as Texture2D;
        }


        go = new GameObject();
        go.AddComponent<MeshRenderer>();
        MeshFilter mF = go.AddComponent<MeshFilter>();
        mF.mesh =(Mesh)Resources.Load("TresDe/" + dir, typeof(Mesh));
        
        if(Resources.Load("TresDe/" + dir, typeof(Mesh)) == null)
        {
            mF.mesh = (Mesh)Resources.Load("DLC_" + DatosEternos.Instance.DLCElecto + "/3dModels/" + dir, typeof(Mesh));
        }

        go.GetComponent<Renderer>().material.mainTexture = texto;
        go.GetComponent<Renderer>().material.shader = Shader.Find("Diffuse");

        // Light material choice is the same as in AgregarModeloMod: a random one of three for
        // "amarillo", the red material for "rojo".
        if (luces == "amarillo")
        {
            Material[] moochos = go.GetComponent<MeshRenderer>().materials;

            int random = UnityEngine.Random.Range(0, 3);

            if (random==1)
            {
                moochos[0] = texturaLuz;
            }
            else if (random == 0)
            {
                moochos[0] = texturaLuzBlanquecina;
            }
            else
            {
                moochos[0] = texturaLuzBlanca;
            }

           



            go.GetComponent<MeshRenderer>().materials = moochos;
        } else if (luces == "rojo")
        {
            Material[] moochos = go.GetComponent<MeshRenderer>().materials;
            moochos[0] = texturaLuzRoja;
            go.GetComponent<MeshRenderer>().materials = moochos;
        }



        // Paths containing either listed substring always use scale 10, whatever the caller
        // passed. The object then gets (-1, 1, 1) instead of the default (-0.1, 0.1, 0.1).
        if ((dir.Contains("mv96") || dir.Contains("magicaVoxel96")))
        {
            escala =10;
        }

        go.transform.localScale = new Vector3(-0.1f*escala, 0.1f*escala, 0.1f*escala);
        go.transform.rotation = Quaternion.Euler(0f, 180f, 0f);



        if (escala!=1)
        {
            go.transform.position = new Vector3(40, -20, 40);
        }
        else
        {
            go.transform.position = new Vector3(40, -20, 40);
        }
        go.transform.position = new Vector3(0, 0, -500);
        go.transform.tag = "bloquePrefab";

        if (luces.Length > 0)
        {
            go.transform.tag = "luces";
        }


        motorSc.Figuras3D.Add(go);

    }

    /// <summary>
    /// Linear search by coded name that returns the first match. A null name returns null silently;
    /// an unknown name is reported to the mod user through AvisarMod and logged before null is
    /// returned.
    /// </summary>
    public Motor.RecursosAcumulablesClass string2recursoAcumulable(List<Motor.RecursosAcumulablesClass> datos, string recursoAc)
    {
        foreach (Motor.RecursosAcumulablesClass rec in datos)
        {
            if (rec.nombreCodificado == recursoAc)
            {
                return rec;
            }
        }

        if (recursoAc != null)
        {
            motorSc.ControlSc.AvisarMod("You use resource name ("+ recursoAc + ") but it doesnt exist.<p>Game could crash");

            print("Hay un recurso (" + recursoAc + ") que no existe y alguien lo pide");
        }




        return null;
    }

    /// <summary>
    /// A null category returns null with no warning. An unknown one is reported and logged, then
    /// null is returned.
    /// </summary>
    public Motor.TiposConstrusClass string2tipo(List<Motor.TiposConstrusClass> datos, string tipoc)
    {
        if (tipoc==null)
        {
            return null;
        }

        foreach (Motor.TiposConstrusClass tipo in datos)
        {
            if (tipo.nombreCodificado == tipoc)
            {
                return tipo;
            }
        }


        motorSc.ControlSc.AvisarMod("You use building category name (" + tipoc + ") but it doesnt exist.<p>Game could crash");

        print("Hay una categoría de construcción (" + tipoc + ") que no existe y alguien lo pide");

        return null;
    }

    /// <summary>
    /// Unlike the resource lookup, there is no null check here, so a null name is also reported as
    /// missing before null is returned.
    /// </summary>
    public Motor.VariablesLocalesClass string2variableLocal(List<Motor.VariablesLocalesClass> datos, string variableLocal)
    {
        foreach (Motor.VariablesLocalesClass variable in datos)
        {
            if (variable.nombreCodificado == variableLocal)
            {
                return variable;
            }
        }

        motorSc.ControlSc.AvisarMod("You use a variable named (" + variableLocal + ") but it doesnt exist.<p>Game could crash");

        print("Hay una varbiable (" + variableLocal + ") que no existe y alguien lo pide");
        return null;
    }

    /// <summary>
    /// Sums three Perlin octaves: base noise, plus half of (0.5 minus noise at double frequency),
    /// plus a quarter of (0.5 minus noise at four times the frequency). The offsets keep the
    /// octaves from lining up. x and y are scaled by escala/L, and the seed shifts x. The result
    /// spans about -0.375 to 1.375.
    /// </summary>
    public float CalculaAltura(int x, int y, int L, float semilla, float escala)
    {

        float adj = (float)x / L * (escala)+ semilla+500;
        float fun2 = (float)y / L * (escala);

        return Mathf.PerlinNoise(adj, fun2) + 0.5f * (0.5f - Mathf.PerlinNoise(adj * 2 + 10, fun2 * 2 - 100)) + 0.25f * (0.5f - Mathf.PerlinNoise(adj * 4 + 88, fun2 * 4 + 99));


    }

    /// <summary>
    /// Uses the same octave sum as CalculaAltura, but with a fixed cell size of 40 and factor 2, so
    /// the pattern's size does not depend on map size. For example, x = 40 samples at 2 + semilla.
    /// </summary>
    public float Perlinazo(int x, int y,float semilla)
    {
        int L = 40;

        float resta = 2;



        float adj = (float)x / L * resta + semilla;
        float fun2 = (float)y / L * resta;

        return Mathf.PerlinNoise(adj, fun2) + 0.5f * (0.5f - Mathf.PerlinNoise(adj * 2 + 10, fun2 * 2 - 100)) + 0.25f * (0.5f - Mathf.PerlinNoise(adj * 4 + 88, fun2 * 4 + 99));


    }

    /// <summary>
    /// Picks a biome code from two noise fields. deserto uses the same formula as Perlinazo; cosita
    /// is a second field shifted 888 on y with different offsets. Thresholds for the chosen
    /// biomaElecto are tested top-down and the first match wins. Unlisted biomaElecto values return
    /// -1.
    /// </summary>
    public int CalcularBioma(int x, int y, int L, float semilla) //coordenada, tamaño, semilla
    {

        //los biomas 5 y 6 son DLC.

        int L2 = 40;

        float resta = 2;



        float adj = (float)x / L2 * resta + semilla;
        float fun2 = (float)y / L2 * resta;

        float deserto = Mathf.PerlinNoise(adj, fun2) + 0.5f * (0.5f - Mathf.PerlinNoise(adj * 2 + 10, fun2 * 2 - 100)) + 0.25f * (0.5f - Mathf.PerlinNoise(adj * 4 + 88, fun2 * 4+99));
        float cosita = Mathf.PerlinNoise(adj, fun2 + 888) + 0.5f * (0.5f - Mathf.PerlinNoise(adj * 2 + 10, fun2 * 2 + 100)) + 0.25f * (0.5f - Mathf.PerlinNoise(adj * 4 + 88, fun2 * 4-99));


        if (DatosEternos.Instance.biomaElecto == 5)
        {
            // Order matters: deserto 0.8 with cosita 0.6 fails the first two tests and returns 57.
            if (deserto > 0.75f && cosita < 0.3f)
            {
                return 5;
            }
            else if (deserto > 0.65f && cosita < 0.45f)
            {
                return 7;
            }
            else if (deserto > 0.75f && cosita > 0.55f)
            {
                return 57;
            }
            else if (deserto > 0.65f && cosita > 0.7f)
            {
                return 56;
            }
            else if (deserto > 0.31f)
            {
                return 6;
            }
            else if (deserto > 0.25f)
            {
                return 51;
            }
            else if (deserto > 0.235f)
            {
                return 52;
            }
            else if (deserto > 0.18f)
            {
                return 53;
            }
            else if (deserto > 0.14f)
            {
                return 54;
            }
            return 55;

        }



        if (DatosEternos.Instance.biomaElecto == 0)
        {


            // For example, deserto 0.7 with cosita 0.4 returns 2, or 3 when sinDesierto is set;
            // deserto 0.5 with cosita 0.8 returns 4.
            if (deserto > 0.75f && cosita < 0.3f)//si es muy desierto y no hay agua
            {
                if (DatosEternos.Instance.sinDesierto)
                {
                    return 3;
                }
                return 1; //desierto
            }
            else if (deserto > 0.65f && cosita < 0.45f)
            {
                if (DatosEternos.Instance.sinDesierto)
                {
                    return 3;
                }
                return 2; //desierto
            }
            else if (deserto > 0.31f)
            {

                if (cosita < 0.7f)
                {
                    return 3; //bosque
                }
                return 4; //mini cerro
            }
            else if (deserto > 0.22f)
            {
                if (DatosEternos.Instance.sinNieve)
                {
                    return 8;
                }
                return 7; //nieve
            }
            else if (deserto > 0.18f)
            {
                if (DatosEternos.Instance.sinNieve)
                {
                    return 8;
                }
                return 5; //agua medio
            }
            else
            {
                if (DatosEternos.Instance.sinNieve)
                {
                    return 9;
                }
                return 6; //agua
            }
        }
        else if (DatosEternos.Instance.biomaElecto==2)
        {
            if (deserto > 0.65f && cosita < 0.45f)
            {
                if (DatosEternos.Instance.sinDesierto)
                {
                    return 3;
                }
                return 1; //desierto
            }
            else if (deserto > 0.55f && cosita < 0.55f)
            {
                if (DatosEternos.Instance.sinDesierto)
                {
                    return 3;
                }
                return 2; //desierto
            }
            else if (deserto > 0.31f)
            {

                if (cosita < 0.7f)
                {
                    return 3; //bosque
                }
                return 4; //mini cerro
            }
            else if (deserto > 0.22f)
            {
                if (DatosEternos.Instance.sinNieve)
                {
                    return 8;
                }
                return 7; //nieve
            }
            else if (deserto > 0.18f)
            {
                if (DatosEternos.Instance.sinNieve)
                {
                    return 8;
                }
                return 5; //agua medio
            }
            else
            {
                if (DatosEternos.Instance.sinNieve)
                {
                    return 8;
                }
                return 6; //agua
            }

        }
        else if (DatosEternos.Instance.biomaElecto == 1)
        {
            if (deserto > 0.75f && cosita < 0.3f)
            {
                return 1;
            }
            else if (deserto > 0.65f && cosita < 0.45f)
            {
                return 1; //desierto
            }
            else if (deserto > 0.31f)
            {
                return 1;
            }
            else if (deserto > 0.22f)
            {
                return 21; //nieve
            }
            else if (deserto > 0.18f)
            {
                return 22;
            }
            else
            {
                return 23;
            }
        } else if (DatosEternos.Instance.biomaElecto == 3)
        {
            if (deserto > 0.75f)
            {
                return 3;
            }
            else if (deserto > 0.65f)
            {
                return 3; //desierto
            }
            else if (deserto > 0.47f)
            {
                return 31;
            }
            else if (deserto > 0.34f)
            {
                return 32; //nieve
            }
            else
            {
                return 33;
            }
        }
        else if (DatosEternos.Instance.biomaElecto == 4)
        {
            // A larger ruinasSize lowers every ruins threshold by 0.2 per unit. With ruinasSize 1,
            // the bridge threshold becomes 0.5, the farms threshold 0.27 and the YC threshold
            // 0.19.
            float bonusRRuinas = (-DatosEternos.Instance.ruinasSize * 0.2f);
            float ruinasWaterBase = 0.19f;

            float ruinasGranjas = 0.47f+ bonusRRuinas;
            float ruinasYC = ruinasGranjas - 0.08f;


            float ruinasPuentes = 0.7f + bonusRRuinas;



            if (deserto > ruinasPuentes)//si es muy desierto y no hay agua
            {
                // Above the bridge threshold, every fifth row or column returns 42, giving a grid
                // pattern.
                if (x % 5 == 0 || y % 5 == 0)
                {
                    return 42;
                }

                if (cosita < 0.7f)
                {
                    if (deserto>0.9f+bonusRRuinas/2)
                    {
                        return 46;
                    }

                    return 43;
                }

                return 45; //esq
            }
            else if (deserto > ruinasGranjas)
            {
                if (cosita < 0.5)
                {
                    if ((x % 5 == 0 || y % 5 == 0) && deserto > ruinasGranjas + 0.1f)
                    {
                        return 42;

                    }
                    return 44;
                }

                return 40; //tirado 
            }
            else if (deserto > ruinasYC && cosita < 0.55)
            {
                return 47; //YC
            }
            else if (deserto > ruinasWaterBase)
            {
                return 40;
            }

            return 41; //polvareda
        }
        else if (DatosEternos.Instance.biomaElecto == 6)
        {
            if (deserto > 0.75f && cosita < 0.3f)//si es muy desierto y no hay agua
            {
                if (DatosEternos.Instance.sinDesierto)
                {
                    return 3;
                }
                return 3;

            }
            else if (deserto > 0.65f && cosita < 0.45f)
            {
                if (DatosEternos.Instance.sinDesierto)
                {
                    return 3;
                }
                return 3;
            }
            else if (deserto > 0.31f)
            {

                if (cosita < 0.7f)
                {
                    return 3; //bosque
                }
                return 61; //mini cerro
            }
            else if (deserto > 0.22f)
            {
                if (DatosEternos.Instance.sinNieve)
                {
                    return 8;
                }
                return 8;
            }
            else if (deserto > 0.18f)
            {
                if (DatosEternos.Instance.sinNieve)
                {
                    return 8;
                }
                return 8;
            }
            else
            {
                if (DatosEternos.Instance.sinNieve)
                {
                    return 9;
                }
                return 9;
            }
        }

        return -1;
    }

    /// <summary>
    /// Scans square rings of growing radius 0 to 3 around (i, j), with bounds passed through
    /// motorSc.Limites. It returns the first radius containing an aguaBase cell, so water two cells
    /// away diagonally gives 2. When no such cell lies within radius 3, it returns 10.
    /// </summary>
    public int DistanciaAlMar(int i, int j)
    {
        for (int mij = 0; mij < 4; mij++)
        {
            for (int miji = motorSc.Limites(i - mij); miji <= motorSc.Limites(i + mij); miji++)
            {
                for (int mijij = motorSc.Limites(j - mij); mijij <= motorSc.Limites(j + mij); mijij++)
                {

                    if (motorSc.mapa[miji, mijij].aguaBase)
                    {
                        return mij;
                    }
                }
            }
        }

        return 10;
    }





}
