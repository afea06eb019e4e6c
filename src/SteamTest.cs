/*
 * Unlocks platform achievements through AchievementSystem by testing the current game state
 * against fixed thresholds. AlgunLogroFinal takes a final score and reads the chosen biome and
 * region from DatosEternos.Instance. AlgunLogro reads city values, building counts and resource
 * totals from the Motor found in Awake, so Awake must have run first. Estrellas counts won paths
 * for a biome from a JSON rules resource and PlayerPrefs flags. This class keeps no record of what
 * was already unlocked, so every call requests each achievement whose condition currently holds.
 */
using Controlador;
using PDollarGestureRecognizer;
using UnityEngine;
using UnityEngine.UI;
using static MainMenu;

public class SteamTest : MonoBehaviour
{
    /// <summary>
    /// Single Motor reference that AlgunLogro reads every value through; it is set once in Awake
    /// and never reassigned.
    /// </summary>
    private Motor MotorSc;
    void Awake()
    {
        // FindObjectOfType returns null when no active Motor exists, and AlgunLogro would then
        // fail on its first access, so a Motor must be in the scene when this component wakes.
        this.MotorSc = FindObjectOfType<Motor>();
    }
    // Start is called before the first frame update
    void Start()
    {
        // Logs which achievement backend is active at startup, which helps when unlocks seem to do
        // nothing on a given platform.
        UnityEngine.Debug.Log(string.Format("Current platform [{0}]",
                    AchievementSystem.CurrentPlatform));
    }
    /// <summary>
    /// Every unlock in this class goes through here, so this is the one place to change how an
    /// achievement id is handed to AchievementSystem.
    /// </summary>
    private void SetAchievement(string id)
    {
        AchievementSystem.UnlockAcheivement(id);
    }
    /// <summary>
    /// All checks are independent ifs rather than else-if, so tiers stack. For example, a score of
    /// 5000 in biome 0 unlocks POINTS_10K, POINTS_20K, TEMPERADO_1, TEMPERADO_2 and TEMPERADO_3 in
    /// one call, because 5000 is at least 1000, 2000 and 5000 but below 10000.
    /// </summary>
    public void AlgunLogroFinal(int puntaje)
    {
        if (puntaje >= 1000)
        {
            SetAchievement("POINTS_10K");
        }

        if (puntaje >= 2000)
        {
            SetAchievement("POINTS_20K");
        }

        if (puntaje >= 10000)
        {
            SetAchievement("POINTS_30K");
        }

        // Each biome value from 0 to 4 has its own group of four checks: finishing at all, score
        // tiers of 1000 and 5000, and exactly three won paths. Any other biomaElecto value skips
        // every biome-specific achievement.
        if (DatosEternos.Instance.biomaElecto == 0)
        {
            SetAchievement("TEMPERADO_1");
        }

        if (DatosEternos.Instance.biomaElecto == 0 && puntaje >= 1000)
        {
            SetAchievement("TEMPERADO_2");
        }

        if (DatosEternos.Instance.biomaElecto == 0 && puntaje >= 5000)
        {
            SetAchievement("TEMPERADO_3");
        }

        // Because && short-circuits, Estrellas only loads and parses the rules file when this
        // biome is the chosen one. A missing resource makes Estrellas return -1, which never
        // equals 3.
        if (DatosEternos.Instance.biomaElecto == 0 && Estrellas(0) == 3)
        {
            SetAchievement("TEMPERADO3_1");
        }

        if (DatosEternos.Instance.biomaElecto == 1)
        {
            SetAchievement("DESIERTO_1");
        }

        if (DatosEternos.Instance.biomaElecto == 1 && puntaje >= 1000)
        {
            SetAchievement("DESIERTO_2");
        }

        if (DatosEternos.Instance.biomaElecto == 1 && puntaje >= 5000)
        {
            SetAchievement("DESIERTO_3");
        }

        if (DatosEternos.Instance.biomaElecto == 1 && Estrellas(1) == 3)
        {
            SetAchievement("DESIERTO3_1");
        }

        if (DatosEternos.Instance.biomaElecto == 2)
        {
            SetAchievement("ARCHIPIELAGO_1");
        }

        if (DatosEternos.Instance.biomaElecto == 2 && puntaje >= 1000)
        {
            SetAchievement("ARCHIPIELAGO_2");
        }

        if (DatosEternos.Instance.biomaElecto == 2 && puntaje >= 5000)
        {
            SetAchievement("ARCHIPIELAGO_3");
        }

        if (DatosEternos.Instance.biomaElecto == 2 && Estrellas(2) == 3)
        {
            SetAchievement("ARCHIPIELAGO3_1");
        }

        if (DatosEternos.Instance.biomaElecto == 3)
        {
            SetAchievement("VALDIVIA_1");
        }

        if (DatosEternos.Instance.biomaElecto == 3 && puntaje >= 1000)
        {
            SetAchievement("VALDIVIA_2");
        }

        if (DatosEternos.Instance.biomaElecto == 3 && puntaje >= 5000)
        {
            SetAchievement("VALDIVIA_3");
        }

        if (DatosEternos.Instance.biomaElecto == 3 && Estrellas(3) == 3)
        {
            SetAchievement("VALDIVIA3_1");
        }

        if (DatosEternos.Instance.biomaElecto == 4)
        {
            SetAchievement("RUINAS_1");
        }

        if (DatosEternos.Instance.biomaElecto == 4 && puntaje >= 1000)
        {
            SetAchievement("RUINAS_2");
        }

        if (DatosEternos.Instance.biomaElecto == 4 && puntaje >= 5000)
        {
            SetAchievement("RUINAS_3");
        }

        if (DatosEternos.Instance.biomaElecto == 4 && Estrellas(4) == 3)
        {
            SetAchievement("RUINAS3_1");
        }

        // Only positive region numbers produce an id, built by appending the number. For example,
        // regionElecta 2 gives "REGION_B_2", and 0 gives nothing.
        if (DatosEternos.Instance.regionElecta > 0)
        {
            SetAchievement("REGION_B_" + DatosEternos.Instance.regionElecta);
        }

    }
    /// <summary>
    /// Loads the TextAsset "Reglas/reglasBioma_&lt;bioma&gt;", parses it as construsClasesTodas,
    /// and counts the pathInfo entries whose PlayerPrefs flag "Victoria_&lt;bioma&gt;_&lt;first
    /// field&gt;" equals 1. A missing key reads as 0, meaning not won. It returns -1 when the
    /// resource is absent. Callers compare the result to exactly 3.
    /// </summary>
    private int Estrellas(int bioma)
    {
        int a = 0;

        TextAsset txtAsset = (TextAsset)Resources.Load("Reglas/reglasBioma_" + bioma.ToString());
        if (txtAsset == null)
        {
            return -1;
        }

        foreach (string camino in JsonUtility.FromJson<construsClasesTodas>(txtAsset.text).pathInfo)
        {
            // Only the text before the first comma is used, as the path id. An entry without a
            // comma splits into a single element, so the whole string becomes the id. For example,
            // with bioma 2 and the entry "7,a,b", the key read is "Victoria_2_7".
            string[] pasitoPasin = camino.Split(',');
            if (PlayerPrefs.GetInt("Victoria_" + bioma + "_" + pasitoPasin[0], 0) == 1)
            {
                a++;
            }
        }
        return a;
    }
    /// <summary>
    /// Reads city statistics by key name through MotorSc.ControlSc.MiVG and building counts through
    /// cidString2Constru. As in AlgunLogroFinal, every check is separate, so reaching a high tier
    /// also requests every lower tier of the same stat in the same call.
    /// </summary>
    public void AlgunLogro()
    {
        if (MotorSc.ControlSc.MiVG("verdes") >= 20)
        {
            SetAchievement("GREEN_AREAS_1");
        }

        if (MotorSc.ControlSc.MiVG("verdes") >= 300)
        {
            SetAchievement("GREEN_AREAS_2");
        }

        if (MotorSc.ControlSc.MiVG("verdes") >= 1500)
        {
            SetAchievement("GREEN_AREAS_3");
        }

        if (MotorSc.ControlSc.MiVG("deporte") >= 20)
        {
            SetAchievement("SPORTS_1");
        }

        if (MotorSc.ControlSc.MiVG("deporte") >= 200)
        {
            SetAchievement("SPORTS_2");
        }

        if (MotorSc.ControlSc.MiVG("deporte") >= 1000)
        {
            SetAchievement("SPORTS_3");
        }

        if (MotorSc.ControlSc.MiVG("cultura") >= 20)
        {
            SetAchievement("CULTURE_1");
        }
        if (MotorSc.ControlSc.MiVG("cultura") >= 200)
        {
            SetAchievement("CULTURE_2");
        }
        if (MotorSc.ControlSc.MiVG("cultura") >= 1000)
        {
            SetAchievement("CULTURE_3");
        }
        if (MotorSc.ControlSc.MiVG("fe") >= 10)
        {
            SetAchievement("FAITH_1");
        }
        if (MotorSc.ControlSc.MiVG("fe") >= 150)
        {
            SetAchievement("FAITH_2");
        }
        if (MotorSc.ControlSc.MiVG("fe") >= 1000)
        {
            SetAchievement("FAITH_3");
        }
        // Happiness tiers at 10, 14, 18 and 20 stack. For example, bienestar 19 unlocks FELIZ_1,
        // FELIZ_2 and FELIZ_3 but not FELIZ_4.
        if (MotorSc.ControlSc.MiVG("bienestar") >= 10)
        {
            SetAchievement("FELIZ_1");
        }

        if (MotorSc.ControlSc.MiVG("bienestar") >= 14)
        {
            SetAchievement("FELIZ_2");
        }

        if (MotorSc.ControlSc.MiVG("bienestar") >= 18)
        {
            SetAchievement("FELIZ_3");
        }

        if (MotorSc.ControlSc.MiVG("bienestar") >= 20)
        {
            SetAchievement("FELIZ_4");
        }

        // These inverse tiers reward low bienestar, but only with a population of at least 5000.
        // With bienestar -10 and a population of 6000, all three of FELIZ_01, FELIZ_02 and
        // FELIZ_03 unlock, while the positive FELIZ tiers do not.
        if (MotorSc.ControlSc.MiVG("bienestar") <= 5 && MotorSc.ControlSc.MiVG("poblacion") >= 5000)
        {
            SetAchievement("FELIZ_01");
        }

        if (MotorSc.ControlSc.MiVG("bienestar") <= 0 && MotorSc.ControlSc.MiVG("poblacion") >= 5000)
        {
            SetAchievement("FELIZ_02");
        }

        if (MotorSc.ControlSc.MiVG("bienestar") <= -10 && MotorSc.ControlSc.MiVG("poblacion") >= 5000)
        {
            SetAchievement("FELIZ_03");
        }

        if (MotorSc.ControlSc.MiVG("vidaNocturna") >= 20)
        {
            SetAchievement("NIGHT_LIFE_1");
        }

        if (MotorSc.ControlSc.MiVG("vidaNocturna") >= 200)
        {
            SetAchievement("NIGHT_LIFE_2");
        }

        if (MotorSc.ControlSc.MiVG("vidaNocturna") >= 1200)
        {
            SetAchievement("NIGHT_LIFE_3");
        }

        if (MotorSc.ControlSc.MiVG("poblacion") >= 1000)
        {
            SetAchievement("POPULATION_1");
        }

        if (MotorSc.ControlSc.MiVG("poblacion") >= 75000)
        {
            SetAchievement("POPULATION_2");
        }

        if (MotorSc.ControlSc.MiVG("poblacion") >= 200000)
        {
            SetAchievement("POPULATION_3");
        }

        // Both checks need LReal to equal exactly 50 in addition to the population threshold, so
        // any other LReal value blocks them regardless of population.
        if (MotorSc.ControlSc.MiVG("poblacion") >= 40000 && DatosEternos.Instance.LReal == 50)
        {
            SetAchievement("SINGAPUR_1");
        }

        if (MotorSc.ControlSc.MiVG("poblacion") >= 70000 && DatosEternos.Instance.LReal == 50)
        {
            SetAchievement("SINGAPUR_2");
        }

        if (MotorSc.ControlSc.MiVG("contaminacion") >= 1000)
        {
            SetAchievement("CONTAMINACION_1");
        }

        if (MotorSc.ControlSc.MiVG("contaminacion") >= 10000)
        {
            SetAchievement("CONTAMINACION_2");
        }

        // Combined achievements need every listed condition at once. Falling short on any single
        // stat blocks the unlock even if the others far exceed their thresholds.
        if (MotorSc.ControlSc.MiVG("vidaNocturna") >= 200
            && MotorSc.ControlSc.MiVG("verdes") >= 200
            && MotorSc.ControlSc.MiVG("autoorganizacion") >= 200
            && MotorSc.ControlSc.MiVG("bienestar") >= 15)
        {
            SetAchievement("COOL_CITY");
        }

        if (MotorSc.ControlSc.MiVG("cultura") >= 100
            && MotorSc.ControlSc.MiVG("deporte") >= 200
            && MotorSc.ControlSc.MiVG("fe") >= 100
            && MotorSc.ControlSc.MiVG("bienestar") >= 14)
        {
            SetAchievement("FAITH_SPORT");
        }

        if (MotorSc.ControlSc.MiVG("autoorganizacion") >= 200
            && MotorSc.ControlSc.MiVG("bienestar") >= 12)
        {
            SetAchievement("ANARQUIA_1");
        }

        if (MotorSc.ControlSc.MiVG("autoorganizacion") >= 400
            && MotorSc.ControlSc.MiVG("bienestar") >= 13)
        {
            SetAchievement("ANARQUIA_2");
        }
        
        if (MotorSc.cidString2Constru("villa",true).nHay >= 10)
        {
            SetAchievement("VILLAS");
        }
        
        // The lookup with false serves only as an existence test. Because && short-circuits, nHay
        // is read from the lookup with true only after the first returned non-null. The same
        // pattern guards every building check below.
        if (MotorSc.cidString2Constru("molinoAgua",false)!=null
            && MotorSc.cidString2Constru("molinoAgua", true).nHay >= 10)
        {
            SetAchievement("MILLS");
        }

        if (MotorSc.cidString2Constru("banco", false) != null
            && MotorSc.cidString2Constru("banco", true).nHay >= 20)
        {
            SetAchievement("BANCO_1");
        }
        
        if (MotorSc.cidString2Constru("banco", false) != null
            && MotorSc.cidString2Constru("banco", true).nHay >= 100)
        {
            SetAchievement("BANCO_2");
        }
        
        if (MotorSc.cidString2Constru("HLM0", false) != null
            && MotorSc.cidString2Constru("HLM0", true).nHay >= 40)
        {
            SetAchievement("WELFARE_1");
        }

        if (MotorSc.cidString2Constru("HLM2", false) != null
            && MotorSc.cidString2Constru("HLM2", true).nHay >= 400)
        {
            SetAchievement("WELFARE_2");
        }

        if (MotorSc.cidString2Constru("campo", false) != null
                    && MotorSc.cidString2Constru("campo", true).nHay >= 4000)
        {
            SetAchievement("GRANJA_1");
        }

        if (MotorSc.cidString2Constru("campo", false) != null
            && MotorSc.cidString2Constru("campo", true).nHay >= 7000)
        {
            SetAchievement("GRANJA_2");
        }

        if (MotorSc.cidString2Constru("rebelde", false) != null
            && MotorSc.cidString2Constru("rebelde", true).nHay >= 20)
        {
            SetAchievement("REBELDES_1");
        }
        
        if (MotorSc.cidString2Constru("rebelde", false) != null
            && MotorSc.cidString2Constru("rebelde", true).nHay >= 50)
        {
            SetAchievement("REBELDES_2");
        }
        
        if (MotorSc.cidString2Constru("abandonado", false) != null
            && MotorSc.cidString2Constru("abandonado", true).nHay >= 100)
        {
            SetAchievement("CRISIS_1");
        }

        if (MotorSc.cidString2Constru("abandonado", false) != null
            && MotorSc.cidString2Constru("abandonado", true).nHay >= 1000)
        {
            SetAchievement("CRISIS_2");
        }

        if (MotorSc.cidString2Constru("campoCalabaza", false) != null
            && MotorSc.cidString2Constru("campoCalabaza", true).nHay >= 10)
        {
            SetAchievement("CALABAZA_1");
        }

        if (MotorSc.cidString2Constru("campoCalabaza", false) != null
            && MotorSc.cidString2Constru("campoCalabaza", true).nHay >= 100)
        {
            SetAchievement("CALABAZA_2");
        }

        if (MotorSc.cidString2Constru("fantasma", false) != null
            && MotorSc.cidString2Constru("fantasma", true).nHay >= 1)
        {
            SetAchievement("ENCANTADA_1");
        }

        if (MotorSc.cidString2Constru("fantasma", false) != null
            && MotorSc.cidString2Constru("fantasma", true).nHay >= 10)
        {
            SetAchievement("ENCANTADA_2");
        }

        // All lookups are tested for null before any count is read, so a building type that does
        // not exist only blocks this achievement.
        if (MotorSc.cidString2Constru("muelle", false) != null
            && MotorSc.cidString2Constru("pescadores", false) != null
            && MotorSc.cidString2Constru("muelle", true).nHay >= 10
            && MotorSc.cidString2Constru("pescadores", true).nHay >= 50)
        {
            SetAchievement("FISHING");
        }

        if (MotorSc.cidString2Constru("panelSolar", false) != null
            && MotorSc.cidString2Constru("eolica", false) != null
            && MotorSc.cidString2Constru("panelSolar", true).nHay >= 100
            && MotorSc.cidString2Constru("eolica", true).nHay >= 100)
        {
            SetAchievement("CLEAN");
        }

        // MURICA_1 and MURICA_2 check the same four buildings, with higher counts for tier 2. For
        // example, 20 malls with only 400 of the second building type meet tier 1 but not tier 2.
        if (MotorSc.cidString2Constru("mall", false) != null
            && MotorSc.cidString2Constru("pobla", false) != null
            && MotorSc.cidString2Constru("pechonhos", false) != null
            && MotorSc.cidString2Constru("estacionamiento", false) != null
            && MotorSc.cidString2Constru("mall", true).nHay >= 5
            && MotorSc.cidString2Constru("pobla", true).nHay >= 100
            && MotorSc.cidString2Constru("pechonhos", true).nHay >= 100
            && MotorSc.cidString2Constru("estacionamiento", true).nHay >= 50)
        {
            SetAchievement("MURICA_1");
        }

        if (MotorSc.cidString2Constru("mall", false) != null
            && MotorSc.cidString2Constru("pobla", false) != null
            && MotorSc.cidString2Constru("pechonhos", false) != null
            && MotorSc.cidString2Constru("estacionamiento", false) != null
            && MotorSc.cidString2Constru("mall", true).nHay >= 20
            && MotorSc.cidString2Constru("pobla", true).nHay >= 500
            && MotorSc.cidString2Constru("pechonhos", true).nHay >= 1000
            && MotorSc.cidString2Constru("estacionamiento", true).nHay >= 100)
        {
            SetAchievement("MURICA_2");
        }

        // Resolves a resource name in three steps: recursoAcumulableString2int gives an index,
        // RecursosAcumulablesX maps that index to a key, and misRecursosAcumulablesX holds the
        // accumulated amount for that key.
        if (MotorSc.misRecursosAcumulablesX[MotorSc.RecursosAcumulablesX[MotorSc.recursoAcumulableString2int("madera")]] >= 5000)
        {
            SetAchievement("MADERA_0");
        }

        // ContainsKey is tested first, and && skips the indexer read whenever the key for comida
        // is absent from the rate table.
        if (MotorSc.misRecursosAcumulablesTasaBruta.ContainsKey(MotorSc.RecursosAcumulablesX[MotorSc.recursoAcumulableString2int("comida")]) 
            && MotorSc.misRecursosAcumulablesTasaBruta[MotorSc.RecursosAcumulablesX[MotorSc.recursoAcumulableString2int("comida")]] >= 100000)
        {
            SetAchievement("COMIDA_1");
        }

        if (MotorSc.misRecursosAcumulablesTasaBruta.ContainsKey(MotorSc.RecursosAcumulablesX[MotorSc.recursoAcumulableString2int("comida")])
            && MotorSc.misRecursosAcumulablesTasaBruta[MotorSc.RecursosAcumulablesX[MotorSc.recursoAcumulableString2int("comida")]] >= 200000)
        {
            SetAchievement("COMIDA_2");
        }

        // The region number is appended as in AlgunLogroFinal, but this check also needs a
        // population of at least 1000. For example, region 3 with 1500 inhabitants gives
        // "REGION_A_3".
        if (MotorSc.ControlSc.MiVG("poblacion") >= 1000 && DatosEternos.Instance.regionElecta > 0)
        {
            SetAchievement("REGION_A_" + DatosEternos.Instance.regionElecta);
        }

        // The building checks from here to the end need only one instance of the building, each
        // mapped to a numbered REGION_CONSTRU id.
        if (MotorSc.cidString2Constru("callejera", false) != null
            && MotorSc.cidString2Constru("callejera", true).nHay >= 1)
        {
            SetAchievement("REGION_CONSTRU_1");
        }

        if (MotorSc.cidString2Constru("bencinera", false) != null
            && MotorSc.cidString2Constru("bencinera", true).nHay >= 1)
        {
            SetAchievement("REGION_CONSTRU_2");
        }

        if (MotorSc.cidString2Constru("castillo", false) != null
            && MotorSc.cidString2Constru("castillo", true).nHay >= 1)
        {
            SetAchievement("REGION_CONSTRU_3");
        }

        if (MotorSc.cidString2Constru("HLM3", false) != null
            && MotorSc.cidString2Constru("HLM3", true).nHay >= 1)
        {
            SetAchievement("REGION_CONSTRU_4");
        }

        if (MotorSc.cidString2Constru("facultadLinguistica", false) != null
            && MotorSc.cidString2Constru("facultadLinguistica", true).nHay >= 1)
        {
            SetAchievement("REGION_CONSTRU_5");
        }

        if (MotorSc.cidString2Constru("mercadoTradicional", false) != null
            && MotorSc.cidString2Constru("mercadoTradicional", true).nHay >= 1)
        {
            SetAchievement("REGION_CONSTRU_6");
        }

        if (MotorSc.cidString2Constru("bazar", false) != null
            && MotorSc.cidString2Constru("bazar", true).nHay >= 1)
        {
            SetAchievement("REGION_CONSTRU_7");
        }

        if (MotorSc.cidString2Constru("rascacielos", false) != null
            && MotorSc.cidString2Constru("rascacielos", true).nHay >= 1)
        {
            SetAchievement("REGION_CONSTRU_8");
        }

    }
}
