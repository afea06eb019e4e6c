/*
 * Works out what a train station adds to the economy, keeps the station records, and picks the
 * model and rotation for road and water tiles from their neighbours on the map grid.
 * SumaBonusEstacion scales a station's worker and science counts by population and station
 * bonuses, then adds credit-style output from buildings near the station whose inputs reach it,
 * and writes a readable breakdown into the station. EstacionFijaValores updates or creates the
 * station at a tile, naming new ones with CreateName seeded from the position, so a given tile
 * always gets the same name. CualCamino and CualAgua read neighbouring tiles and return a figure
 * index and a rotation. ActualizarCamino and ActualizarAgua use those results to destroy and
 * rebuild a tile, and the ActualizaXAdjyacentes methods run them over every tile whose shape could
 * depend on a changed one.
 */
using UnityEngine.Rendering;
using UnityEngine.UI;
using UnityEngine;
using System;
using System.Collections.Generic;
using SpiffyBit.Localization;
using Steamworks;
using Ookii.Dialogs;

public partial class Motor : MonoBehaviour
{
    //POBLACION Y PRODUCCION
    public Dictionary<RecursosAcumulablesClass,float> SumaBonusEstacion (int sumaPoblaConectada, int trabajo0, int trabajo1, int trabajo2, int ciencia, Dictionary<string,int> edificiosCerca, Dictionary<string,int> edificiosConectados, EstacionClase estacion)
    {
        // Builds the station's per-resource yield in two passes: flat worker and science counts
        // first, then bonus output from nearby buildings. As a side effect it overwrites
        // estacion.origenes with the breakdown text.
        Dictionary<RecursosAcumulablesClass,float> valToRet = new Dictionary<RecursosAcumulablesClass, float>();
        float bonusPoblacion = BonusEstacionPorPoblacion(sumaPoblaConectada);
        // bonusEstacion is a percentage, so 20 becomes a 1.2 multiplier. For example, trabajo0 =
        // 40 with a population bonus of 1.5 and this 1.2 gives Round(72) = 72 units.
        float bonusEstacion = 1 + (estacion.bonusEstacion/100f);
        int indice = recursoAcumulableString2int("trabajo0");
        // Only an index above 0 is used here, so a resource that resolves to index 0 gets no entry
        // from these four blocks.
        if (indice > 0)
        {
            RecursosAcumulablesClass recAcum = RecursosAcumulablesX[indice];
            valToRet.Add(recAcum, Mathf.Round(trabajo0 * bonusPoblacion * bonusEstacion)); 
        }

        indice = recursoAcumulableString2int("trabajo1");
        if (indice > 0)
        {
            RecursosAcumulablesClass recAcum = RecursosAcumulablesX[indice];
            valToRet.Add(recAcum, Mathf.Round(trabajo1 * bonusPoblacion * bonusEstacion)); 
        }
        indice = recursoAcumulableString2int("trabajo2");
        if (indice > 0)
        {
            RecursosAcumulablesClass recAcum = RecursosAcumulablesX[indice];
            valToRet.Add(recAcum, Mathf.Round(trabajo2 * bonusPoblacion * bonusEstacion)); 
        }
        indice = recursoAcumulableString2int("ciencia");
        if (indice > 0)
        {
            RecursosAcumulablesClass recAcum = RecursosAcumulablesX[indice];
            valToRet.Add(recAcum, Mathf.Round(ciencia * bonusPoblacion * bonusEstacion)); 
        }

        //CREDITOS
        string origenesToRet = "";
        Dictionary<string,float> InputsEstacionXCidXNoCod = new Dictionary<string, float>();
        Dictionary<string,string> originsCidsToRet = new Dictionary<string,string>();
        Dictionary<string,string> originsNoCodsToRet = new Dictionary<string,string>();

        // Each entry in edificiosCerca maps a building cid to how many of that building stand near
        // the station.
        foreach(KeyValuePair<string,int> pair in edificiosCerca)
        {
            ConstruClass construccion = cidString2Constru(pair.Key);
            float produccionAcumulada = 0;
            if (construccion == null)
            {
                print("No existe " + pair.Key);
            }
            else if (construccion.trainBoostsProduction != null)
            {
                indice = recursoAcumulableString2int(construccion.trainBoostsProduction);
                // An index of 0 is accepted silently only for "comida". For any other name it logs
                // the message and still goes on with entry 0.
                if (indice == 0  && (construccion.trainBoostsProduction != "comida"))
                {
                    print("ERROR: resources " + construccion.trainBoostsProduction + " doesnt exist");
                }
                RecursosAcumulablesClass recAcum = RecursosAcumulablesX[indice];
                // Only buildings that already produce the boosted resource add anything; the rest
                // are skipped without output.
                if (construccion.proAc.ContainsKey(recAcum))
                {
                    // trainNeedsConnectTo maps each input cid to a percentage weight. "poblacion"
                    // is a special key that uses the connected population instead of a connected
                    // building count.
                    foreach (KeyValuePair<string,float> par in construccion.trainNeedsConnectTo)
                    {
                        if (par.Key != "poblacion") 
                        {
                            if (edificiosConectados.ContainsKey(par.Key))
                            {
                                // Example: proAc 10, weight 50, 2 nearby buildings and 3 connected
                                // input buildings with bonus 1.2 gives 10*50*2*3/100*1.2 = 36. The
                                // value is rounded per input and summed across inputs.
                                produccionAcumulada += Mathf.Round(construccion.proAc[recAcum] * par.Value * pair.Value * edificiosConectados[par.Key] / 100 * bonusEstacion);
                                InputsEstacionXCidXNoCod[pair.Key + " - " + par.Key] = edificiosConectados[par.Key];
                                // This stores the running total after this input, not this input's
                                // share alone.
                                originsCidsToRet[pair.Key + " - " + par.Key] = produccionAcumulada.ToString() + " <sprite name=" + recAcum.nombreIcono + ">";
                                originsNoCodsToRet[pair.Key + " - " + par.Key] = Localization.Get("b_" + cidString2Constru(pair.Key).noCod) + "(x" + pair.Value.ToString() + "):  - " + Localization.Get("b_" + cidString2Constru(par.Key).noCod) + "(x" + edificiosConectados[par.Key].ToString() + ")";
                            }
                        }
                        else
                        {
                            // Here the population bonus takes the place of the
                            // weight-times-connected-count factor. For example, proAc 10,
                            // bonusPoblacion 1.5, 2 buildings and 1.2 gives 36.
                            produccionAcumulada += Mathf.Round(construccion.proAc[recAcum] * bonusPoblacion * pair.Value * bonusEstacion);
                            InputsEstacionXCidXNoCod[pair.Key + " - " + par.Key] = sumaPoblaConectada;
                            originsCidsToRet[pair.Key + " - " + par.Key] = produccionAcumulada.ToString() + " <sprite name=" + recAcum.nombreIcono + ">";
                            originsNoCodsToRet[pair.Key + " - " + par.Key] = Localization.Get("b_" + cidString2Constru(pair.Key).noCod) + "(x" + pair.Value.ToString() + "):  - " + Localization.Get("237") + "(x" + sumaPoblaConectada.ToString() + ")";
                        }
                    }

                    if (DatosEternos.Instance.newRulesTrain)
                    {
                        // Under the new rules, output is capped at building count times base
                        // output times the level factor. For example, 2*10*1 at level 2 gives 20,
                        // so 36 is clamped to 20. Any level outside 1–4 gives a factor of 0, which
                        // caps the output at 0.
                        float maxProd = pair.Value * construccion.proAc[recAcum] * TrainLevel2Bonus(estacion.nivel);
                        produccionAcumulada = Mathf.Clamp(produccionAcumulada,0,maxProd);
                    }

                    // The result of SumarRecursosReturn replaces valToRet, so its return value
                    // carries this building's output into the totals.
                    if (construccion.proAc.ContainsKey(recAcum))
                        valToRet = SumarRecursosReturn(recAcum,produccionAcumulada,valToRet);
                    else
                        print(construccion.noCod + " no produce " + recAcum.nombreCodificado);
                }

            }
        }
        // The three dictionaries are filled with the same "cid - inputCid" keys, so each key found
        // here is also present in the other two. Lines are joined with the rich-text <br> tag.
        foreach (KeyValuePair<string,float> pair in InputsEstacionXCidXNoCod)
        {
            origenesToRet += originsNoCodsToRet[pair.Key] + ": " + originsCidsToRet[pair.Key] + "<br>";
        }

        estacion.origenes = origenesToRet;

        return valToRet;
    }

    /// <summary>
    /// Maps a station level to its output cap factor: 1→0.5, 2→1, 3→2, 4→3. Any other level gives
    /// 0.
    /// </summary>
    public float TrainLevel2Bonus(int level)
    {
        float toRet = 0;
        switch (level)
        {
            case 1:
                toRet = .5f;
                break;
            case 2:
                toRet = 1f;
                break;
            case 3:
                toRet = 2f;
                break;
            case 4:
                toRet = 3f;
                break;
            default:
                break;
        }
        return toRet;
    }
    /// <summary>
    /// Updates every station at tile (i,j) in place. The loop does not stop at the first match. If
    /// none is found, it adds a new station named from the tile position.
    /// </summary>
    public void EstacionFijaValores(int i, int j, int pob, int trabajo0, int trabajo1, int trabajo2, int ciencia, Dictionary<string,int> edificiosCerca, Dictionary<string,int> edificiosConectados, float bonusEstacion, int nivel)
    {
        bool modificado = false;
        foreach (EstacionClase estacion in estaciones)
        {
            if (estacion.posx == i && estacion.posy == j)
            {
                estacion.poblacion = pob;
                estacion.trabajo1 = trabajo1;
                estacion.trabajo2 = trabajo2;
                estacion.trabajo0 = trabajo0;
                estacion.ciencia = ciencia;
                estacion.edificiosCerca = edificiosCerca;
                estacion.edificiosConectados = edificiosConectados;
                estacion.bonusEstacion = bonusEstacion;
                estacion.nivel = nivel;
                modificado = true;
            }
        }
        if (!modificado)
        {
            // The seed is i + j*5000, so tile (3,2) gives 10003. Distinct tiles give distinct
            // seeds as long as i stays below 5000.
            string nombre = NombreSiguienteEstacion(i + (j * 5000));
            estaciones.Add(new EstacionClase(i,j,pob,trabajo0,trabajo1,trabajo2,ciencia,edificiosCerca,edificiosConectados,bonusEstacion,nombre,nivel));
        }
    }

    public string NombreSiguienteEstacion (int semilla)
    {
        return CreateName(semilla);
    }


    /// <summary>
    /// Builds a deterministic pseudo-word from a seed: the same seed always gives the same name.
    /// The global Unity random state is saved and restored around the generation.
    /// </summary>
    public string CreateName(int semilla)
    {

        List<string> consonantesFuertes = new List<string>(){
            "b",
            "c",
            "d",
            "f",
            "g",
            "gu",
            "j",
            "k",
            "l",
            "m",
            "n",
            "ñ",
            "p",
            "r",
            "s",
            "t",
            "v",
            "z"
        };
        List<string> consonantesCombinadas = new List<string>(){
            "br",
            "cr",
            "dr",
            "fr",
            "gr",
            "pr",
            "tr",
            "bl",
            "cl",
            "fl",
            "gl",
            "ll",
            "pl",
            "tl"
        };
        // Duplicates weight the draw, so "a" is picked 2 times in 8 and "e" 3 times in 8.
        List<string> vocalesBasicas = new List<string>(){
            "a",
            "e",
            "a",
            "e", //más posible
            "e", //más posible
            "i",
            "o",
            "u"
        };
        List<string> vocalesDobles = new List<string>(){
            "ua",
            "ue",
            "uo",
            "ia",
            "ie",
            "io",
            "ai",
            "ei",
            "oi",
            "eu",
            "ou",
            "iu",
            "ui"
        };

        List<string> silabasFinales = new List<string>(){
            "s",
            "l",
            "d",
            "r",
            "n"
        };

        UnityEngine.Random.State estadoAzar = UnityEngine.Random.state;
        // Seeding the shared generator is what makes names repeatable. The state is restored at
        // the end, so other random draws in the game are not shifted by this call.
        UnityEngine.Random.InitState(semilla);
        // The integer Range excludes the maximum, so a word has 5 to 8 slots.
        int silabas = UnityEngine.Random.Range(5,9);
        bool consonanteAntes = (UnityEngine.Random.Range(0,2) == 1) ? true : false;
        string palabra = "";

        float dobleVocalPrioridad = 0;
        float consonantesCombinadasPrioridad = 0;

        //Creacion de palabra secuencialmente
        for (int i = 0; i < silabas; i++)
        {
            if (consonanteAntes) //primero consonante
            {
                // Picks a single vowel 90% of the time. After one double vowel the threshold rises
                // to 140, which is always met, so a word has at most one double vowel.
                if (UnityEngine.Random.Range(0,100) < 90 + dobleVocalPrioridad)
                {
                    palabra += vocalesBasicas[UnityEngine.Random.Range(0,vocalesBasicas.Count)];
                }
                else
                {
                    palabra += vocalesDobles[UnityEngine.Random.Range(0,vocalesDobles.Count)];
                    dobleVocalPrioridad += 50;
                }
            }
            else //primero vocal
            {
                // A consonant slot that falls on the last iteration takes one of the ending
                // letters instead.
                if (i < silabas-1)
                {
                    // Picks a single consonant 70% of the time. Each cluster raises the threshold
                    // by 20, to 90 and then 110, so a word has at most two clusters.
                    if (UnityEngine.Random.Range(0,100) < 70 + consonantesCombinadasPrioridad)
                    {
                        palabra += consonantesFuertes[UnityEngine.Random.Range(0,consonantesFuertes.Count)];
                    }
                    else
                    {
                        palabra += consonantesCombinadas[UnityEngine.Random.Range(0,consonantesCombinadas.Count)];
                        consonantesCombinadasPrioridad += 20;
                    }
                }
                else
                {
                    palabra += silabasFinales[UnityEngine.Random.Range(0,silabasFinales.Count)];
                }
            }
            //Alternativo
            consonanteAntes = !consonanteAntes;
        }

        UnityEngine.Random.state = estadoAzar;
        return(ControlSc.Mayuscula(palabra));
    }

    /// <summary>
    /// Returns the first station at (i,j), or null when no station sits on that tile.
    /// </summary>
    public EstacionClase SeleccionarEstacion (int i, int j)
    {
        foreach (EstacionClase estacion in estaciones)
        {
            if (estacion.posx == i && estacion.posy == j)
            {
                return estacion;
            }
        }
        return null;
    }

    /// <summary>
    /// Scales a tree's height and sinks its origin with age. For example, edad 50 gives a Y scale
    /// of 0.05 and a Y position of 0.12 − 0.1 = 0.02. The minimap children are then reset, because
    /// they move with the parent.
    /// </summary>
    public void CreceArbol(int i, int j)
    {
        float edad = mapa[i,j].edad;
        mapa[i,j].Objeto.transform.localScale = new Vector3(.1F, (.1F * edad / 100F), .1F) ;
        mapa[i,j].Objeto.transform.position = new Vector3(mapa[i,j].Objeto.transform.position.x,.12f-(0.2F*edad/100),mapa[i,j].Objeto.transform.position.z);
        LozetaLayerASuPuesto (mapa[i,j].Objeto);
        
    }

    /// <summary>
    /// Only direct children tagged "minimapa" are moved, and they go to a fixed height of −0.02
    /// times escala, whatever the parent's height.
    /// </summary>
    public void LozetaLayerASuPuesto(GameObject obj)
    {
        //LOZETAS
        if (obj.transform.childCount > 0)
        {
            foreach (Transform child in obj.transform)
            {
                if (child.tag == "minimapa")
                {
                    child.gameObject.transform.position = 
                        new Vector3(
                            child.gameObject.transform.position.x,
                            -.02F*escala,
                            child.gameObject.transform.position.z
                        );
                }
            }
        }
    }

    //IA-POSIBILITIES
    public bool EsPrioridad (int i, int j, string r0)
    {
        // Walks the tile's direct evolution list in order. Finding the tile's own noCod in the
        // list turns the result to false. Reaching r0 returns the value at that moment, so a self
        // entry listed after r0 is never seen. If r0 is absent, the result is false only when a
        // self entry was found.
        bool toRet = true;
        List<string> evTransit = EvolucionaTransitivo(mapa[i,j].constru.cid);
        foreach (string cid in mapa[i,j].constru.evoluciona)
        {
            if (mapa[i,j].constru.noCod == cid) //Evitar auto-bucle
                toRet = false;
            if (cid == r0) 
                return toRet; //porque si procede 
            
        }
        return toRet;
    }

    /// <summary>
    /// Only construction or road tiles can evolve. The target is matched by comparing numeric ids
    /// against the transitive evolution list.
    /// </summary>
    public bool PuedeEvolucionarA (int i, int j, int cid)
    {
        if (mapa[i,j].tipoEsc != TipoEscaque.construccion && mapa[i,j].tipoEsc != TipoEscaque.camino )
        {
            return false;
        }
            
        List<string> evTransit = EvolucionaTransitivo(mapa[i,j].constru.cid);
        foreach (string noCid in evTransit)
        {
            if (cidString2int(noCid) == cid)
            {
                return true;
            }
        }
        return false;
    }


    public bool EsCamino (int i, int j, bool oFusiona = false) //true si es camino
    {
        // A coordinate counts as on the map only when Limites leaves it unchanged, so any
        // out-of-range neighbour simply reads as "not a road".
        if (Limites(i) == i && Limites(j) == j)
        {
            // Because & binds tighter than ||, this reads road || bridge || ((building &&
            // fusionaCaminos) & oFusiona). Buildings that merge with roads therefore count only
            // when oFusiona is true.
            if ( (mapa[i,j].tipoEsc == TipoEscaque.camino ) || 
                (mapa[i,j].tipoEsc == TipoEscaque.puente) ||
                ((mapa[i,j].tipoEsc == TipoEscaque.construccion) && mapa[i,j].constru.fusionaCaminos) & oFusiona)
            {
                return true;
            }
            else return false;
        }
        else return false;
    }

    /// <summary>
    /// With an empty basex, any building that has a conectaCon list connects. With a cid, a tile
    /// connects if both sides are rail, if it is a building listed in basex's conectaCon, or if it
    /// is a patio tile whose main tile is listed there.
    /// </summary>
    public bool PareceCamino (int i, int j, string basex="") //true si conecta con cid
    //Generico
    {
        if (Limites(i) == i && Limites(j) == j)
        {
            //Edificio SIN cid (planeta) => CONECTA CON TODO (solo si procede con caminos normales)
            if (basex == "" && mapa[i,j].tipoEsc == TipoEscaque.construccion && mapa[i,j].constru.conectaCon.Count > 0)
                return true;
            //Todo lo que sea caminos (anillos, solo caminos, planetas, puentes) 
            if (mapa[i,j].tipoEsc == TipoEscaque.construccion || (mapa[i,j].tipoEsc == TipoEscaque.camino || (mapa[i,j].tipoEsc == TipoEscaque.puente)))
            {
                //Solo si es mismo tipo (Rail)
                if (basex != "" && cidString2Constru(basex).isRail && mapa[i,j].constru.isRail)
                {
                    return true;
                }
            }
            //Compatibilidad con construcciones conctables en condiciones especiales
            if (basex != "" && cidString2Constru(basex).conectaCon.Count > 0)
            {
                if (mapa[i,j].tipoEsc == TipoEscaque.construccion && (cidString2Constru(basex).conectaCon.Contains(mapa[i,j].constru.noCod)))
                    return true;
                if (mapa[i,j].tipoEsc == TipoEscaque.patio)
                {
                    // Patio tiles belong to a larger building, so the check uses the building at
                    // the coordinates that ijPatio2ijLonko returns.
                    int[] patio = ijPatio2ijLonko(i,j);
                    if (cidString2Constru(basex).conectaCon.Contains(mapa[patio[0],patio[1]].constru.noCod))
                        return true;
                }
            }
            return false;
        }
        else return false;
    }
    /// <summary>
    /// A tile counts only if it is a road or bridge whose construction does not carry the noAutos
    /// flag.
    /// </summary>
    public bool EsCaminoParaAutos (int i, int j) //true si es camino
    {
        if (Limites(i) == i && Limites(j) == j)
        {
            if ( (mapa[i,j].tipoEsc == TipoEscaque.camino || (mapa[i,j].tipoEsc == TipoEscaque.puente)) &&
                (mapa[i,j].constru.noAutos == false) )
            {
                return true;
            }
            else return false;
        }
        else return false;
    }

    public bool EsAgua (int i, int j)
    {
        if (Limites(i) == i && Limites(j) == j)
        {
            // && binds tighter than ||, so this reads water || bridge || (building && (maritime >
            // 0 || actsLikeWater)).
            if ( (mapa[i,j].tipoEsc == TipoEscaque.agua) ||
                (mapa[i,j].tipoEsc == TipoEscaque.puente) ||
                ((mapa[i,j].tipoEsc == TipoEscaque.construccion)) && (mapa[i,j].constru.maritime > 0 || mapa[i,j].constru.actsLikeWater))
            {
                return true;
            }
            else return false;
        }
        else return false;
    }
    /// <summary>
    /// A tile can take a facade if it is any road, or a building with the fachada flag.
    /// </summary>
    public bool EsFachable (int i, int j)
    {
        if (Limites(i) == i && Limites(j) == j)
        {
            if ( ((mapa[i,j].tipoEsc == TipoEscaque.construccion) && mapa[i,j].constru.fachada) ||
                (mapa[i,j].tipoEsc == TipoEscaque.camino ))
            {
                return true;
            }
            else return false;
        }
        else return false;
    }

    /// <summary>
    /// Returns {figure, rotation − 90}. The shape comes from the 4 orthogonal neighbours, the 4
    /// tiles two steps away and the 4 diagonals. Shape codes are 0 cross, 1 straight or end, 2
    /// corner, 3 T-junction, and 4 a no-cars path next to a car road.
    /// </summary>
    public int[] CualCamino (int i, int j, string cidString, bool oFusiona = false)  // 0,1,2,3,90,180,270 )  {1,2,3 son extremos del camino 0 central}
    //4: caminos para autos
    {

        bool cRight1;
        bool cLeft1;
        bool cUp1;
        bool cDown1;
        bool cRight2;
        bool cLeft2;
        bool cUp2;
        bool cDown2;
        bool cUpRight1;
        bool cDownRight1;
        bool cDownLeft1;
        bool cUpLeft1;
        
        int toRet = 0;
        int girar = 0;
        // Buildings with a conectaCon list test neighbours against their own connection rules. All
        // other pieces use plain road detection.
        if (cidString2Constru(cidString).conectaCon.Count > 0)
        {
            cUp1 = PareceCamino(i , j+1, cidString); //si esta al lado es camino seguro
            cRight1 = PareceCamino(i+1, j, cidString); 
            cDown1 = PareceCamino(i , j-1, cidString);
            cLeft1 = PareceCamino(i-1, j, cidString);
            
            cUp2 = PareceCamino(i , j+2, cidString); 
            cRight2 = PareceCamino(i+2, j, cidString);
            cDown2 = PareceCamino(i , j-2, cidString);
            cLeft2 = PareceCamino(i-2, j, cidString);

            cUpRight1 = PareceCamino(i+1 , j+1, cidString);
            cDownLeft1 = PareceCamino(i-1 , j-1, cidString);
            cDownRight1 = PareceCamino(i+1 , j-1, cidString);
            cUpLeft1 = PareceCamino(i-1 , j+1, cidString);
        }
        else 
        {
            cUp1 = EsCamino(i , j+1, oFusiona); //si esta al lado es camino seguro
            cRight1 = EsCamino(i+1, j, oFusiona); 
            cDown1 = EsCamino(i , j-1, oFusiona);
            cLeft1 = EsCamino(i-1, j, oFusiona);
            
            cUp2 = EsCamino(i , j+2, oFusiona); 
            cRight2 = EsCamino(i+2, j, oFusiona);
            cDown2 = EsCamino(i , j-2, oFusiona);
            cLeft2 = EsCamino(i-2, j, oFusiona);

            cUpRight1 = EsCamino(i+1 , j+1, oFusiona);
            cDownLeft1 = EsCamino(i-1 , j-1, oFusiona);
            cDownRight1 = EsCamino(i+1 , j-1, oFusiona);
            cUpLeft1 = EsCamino(i-1 , j+1, oFusiona);
        }

        //EN SUS DIFERENTES COMBINACIONES
        if (cUp1 && cRight1 && cDown1 && cLeft1)
        {
            toRet = 0;
            girar = 0;
        }
        else if (cUp1 && cRight1 && cDown1 && !cLeft1)
        {
            toRet = 3;
            girar = 270;
            // A T-junction whose side arm has both diagonals filled and nothing two tiles out sits
            // against a wide block of road, so it is drawn as a straight piece instead.
            if (!cRight2 && cUpRight1 && cDownRight1)
                toRet = 1;
        }
        else if (cUp1 && cRight1 && !cDown1 && cLeft1)
        {
            toRet = 3;
            girar = 180;
            if (!cUp2 && cUpRight1 && cUpLeft1)
                toRet = 1;
        }
        else if (cUp1 && cRight1 && !cDown1 && !cLeft1)
        {
            // Example: road above and to the right only gives a corner at 180. The switch below
            // makes that 90, and the returned rotation is 0.
            toRet = 2;
            girar = 180;
        }
        else if (cUp1 && !cRight1 && cDown1 && cLeft1)
        {
            toRet = 3;
            girar = 90;
            if (!cLeft2 && cUpLeft1 && cDownLeft1)
                toRet = 1;
        }
        
        else if (cUp1 && !cRight1 && cDown1 && !cLeft1)
        {
            toRet = 1;
            girar = 90;
        }
        else if (cUp1 && !cRight1 && !cDown1 && cLeft1)
        {
            toRet = 2;
            girar = 90;
        }
        else if (cUp1 && !cRight1 && !cDown1 && !cLeft1)
        {
            toRet = 1;
            girar = 90;
        }
        else if (!cUp1 && cRight1 && cDown1 && cLeft1)
        {
            toRet = 3;
            girar = 0;
            if (!cDown2 && cDownLeft1 && cDownRight1)
                toRet = 1;
        }
        else if (!cUp1 && cRight1 && cDown1 && !cLeft1)
        {
            toRet = 2;
            girar = 270;
        }
        else if (!cUp1 && cRight1 && !cDown1 && cLeft1)
        {
            toRet = 1;
            girar = 0;
        }
        else if (!cUp1 && cRight1 && !cDown1 && !cLeft1)
        {
            toRet = 1;
            girar = 0;
        }
        else if (!cUp1 && !cRight1 && cDown1 && cLeft1)
        {
            toRet = 2;
            girar = 0;
        }
        else if (!cUp1 && !cRight1 && cDown1 && !cLeft1)
        {
            toRet = 1;
            girar = 90;
        }
        else if (!cUp1 && !cRight1 && !cDown1 && cLeft1)
        {
            toRet = 1;
            girar = 0;
        }
        else if (!cUp1 && !cRight1 && !cDown1 && !cLeft1)
        {
            toRet = 1;
            girar = 0;
        }

        // Corners turn back 90° and T-junctions turn 180° from the base angle. For example, a T
        // open up, right and down goes from 270 to 450, and 360 is returned.
        switch (toRet)
        {
            case 2:
                girar = girar - 90;
                break;
            case 3:
                girar = girar + 180;
                break;
            default:
                break;
        }
        if (toRet == 1)
        {
            // A straight piece of a no-cars path that touches a car road uses the special code 4.
            // It is flipped 180° when that car road lies to the right or below.
            if (ConstruccionesTodas[biomizarConstrus(cidString,i,j)].noAutos && VecinoParaAutos(i,j))
            {
                toRet = 4;
                if (EsCaminoParaAutos(i+1,j) || EsCaminoParaAutos(i,j-1))
                    girar = girar + 180;
            }
        }

        // Bridges always use code 0, whatever the neighbours are.
        if (cidString2Constru(cidString).esPuente)
            toRet = 0;
        
        // The table gives the variants for the biome-specific piece and shape. One is chosen with
        // the unseeded shared generator, so repeated calls can return different models.
        List<int> listaRandom = caminos2figura[ConstruccionesTodas[biomizarConstrus(cidString,i,j)].noCod][toRet];
        toRet = listaRandom[UnityEngine.Random.Range(0,listaRandom.Count)];

        return new int[2] {toRet, girar - 90};
    }
    /// <summary>
    /// Uses the same neighbour classification as CualCamino but returns only the raw shape code
    /// 0–3. It has no rotation, no no-cars code, no bridge override and no variant lookup.
    /// </summary>
    public int CualCaminoInt (int i, int j, string cidString, bool oFusiona = false) 
    {

        bool cRight1;
        bool cLeft1;
        bool cUp1;
        bool cDown1;
        bool cRight2;
        bool cLeft2;
        bool cUp2;
        bool cDown2;
        bool cUpRight1;
        bool cDownRight1;
        bool cDownLeft1;
        bool cUpLeft1;
        
        int toRet = 0;

        if (cidString2Constru(cidString).conectaCon.Count > 0)
        {
            cUp1 = PareceCamino(i , j+1, cidString); //si esta al lado es camino seguro
            cRight1 = PareceCamino(i+1, j, cidString); 
            cDown1 = PareceCamino(i , j-1, cidString);
            cLeft1 = PareceCamino(i-1, j, cidString);
            
            cUp2 = PareceCamino(i , j+2, cidString); 
            cRight2 = PareceCamino(i+2, j, cidString);
            cDown2 = PareceCamino(i , j-2, cidString);
            cLeft2 = PareceCamino(i-2, j, cidString);

            cUpRight1 = PareceCamino(i+1 , j+1, cidString);
            cDownLeft1 = PareceCamino(i-1 , j-1, cidString);
            cDownRight1 = PareceCamino(i+1 , j-1, cidString);
            cUpLeft1 = PareceCamino(i-1 , j+1, cidString);
        }
        else 
        {
            cUp1 = EsCamino(i , j+1, oFusiona); //si esta al lado es camino seguro
            cRight1 = EsCamino(i+1, j, oFusiona); 
            cDown1 = EsCamino(i , j-1, oFusiona);
            cLeft1 = EsCamino(i-1, j, oFusiona);
            
            cUp2 = EsCamino(i , j+2, oFusiona); 
            cRight2 = EsCamino(i+2, j, oFusiona);
            cDown2 = EsCamino(i , j-2, oFusiona);
            cLeft2 = EsCamino(i-2, j, oFusiona);

            cUpRight1 = EsCamino(i+1 , j+1, oFusiona);
            cDownLeft1 = EsCamino(i-1 , j-1, oFusiona);
            cDownRight1 = EsCamino(i+1 , j-1, oFusiona);
            cUpLeft1 = EsCamino(i-1 , j+1, oFusiona);
        }

        //EN SUS DIFERENTES COMBINACIONES
        if (cUp1 && cRight1 && cDown1 && cLeft1)
        {
            toRet = 0;
        }
        else if (cUp1 && cRight1 && cDown1 && !cLeft1)
        {
            toRet = 3;
            if (!cRight2 && cUpRight1 && cDownRight1)
                toRet = 1;
        }
        else if (cUp1 && cRight1 && !cDown1 && cLeft1)
        {
            toRet = 3;
            if (!cUp2 && cUpRight1 && cUpLeft1)
                toRet = 1;
        }
        else if (cUp1 && cRight1 && !cDown1 && !cLeft1)
        {
            toRet = 2;
        }
        else if (cUp1 && !cRight1 && cDown1 && cLeft1)
        {
            toRet = 3;
            if (!cLeft2 && cUpLeft1 && cDownLeft1)
                toRet = 1;
        }
        
        else if (cUp1 && !cRight1 && cDown1 && !cLeft1)
        {
            toRet = 1;
        }
        else if (cUp1 && !cRight1 && !cDown1 && cLeft1)
        {
            toRet = 2;
        }
        else if (cUp1 && !cRight1 && !cDown1 && !cLeft1)
        {
            toRet = 1;
        }
        else if (!cUp1 && cRight1 && cDown1 && cLeft1)
        {
            toRet = 3;
            if (!cDown2 && cDownLeft1 && cDownRight1)
                toRet = 1;
        }
        else if (!cUp1 && cRight1 && cDown1 && !cLeft1)
        {
            toRet = 2;
        }
        else if (!cUp1 && cRight1 && !cDown1 && cLeft1)
        {
            toRet = 1;
        }
        else if (!cUp1 && cRight1 && !cDown1 && !cLeft1)
        {
            toRet = 1;
        }
        else if (!cUp1 && !cRight1 && cDown1 && cLeft1)
        {
            toRet = 2;
        }
        else if (!cUp1 && !cRight1 && cDown1 && !cLeft1)
        {
            toRet = 1;
        }
        else if (!cUp1 && !cRight1 && !cDown1 && cLeft1)
        {
            toRet = 1;
        }
        else if (!cUp1 && !cRight1 && !cDown1 && !cLeft1)
        {
            toRet = 1;
        }

        return toRet;
    }
    /// <summary>
    /// True if any of the four orthogonal neighbours is a road that allows cars.
    /// </summary>
    public bool VecinoParaAutos (int i, int j)
    {
        if (EsCaminoParaAutos(i+1,j))
            return true;
        if (EsCaminoParaAutos(i-1,j))
            return true;
        if (EsCaminoParaAutos(i,j+1))
            return true;
        if (EsCaminoParaAutos(i,j-1))
            return true;
        return false;
    }
    /// <summary>
    /// A neighbour off the map copies the water state of the tile itself, so water at the map edge
    /// looks as if it continues outward.
    /// </summary>
    public bool EsAguaLimite (int i, int j, int i0, int j0)
    {
        if (Fuera(i0,j0))
        {
            return(EsAgua(i,j));
        }
        else
        {
            return(EsAgua(i0,j0));
        }
    }
    /// <summary>
    /// Returns {figure, rotation − 90} from the four orthogonal neighbours. Codes are 0 surrounded,
    /// 1 edge, 2 corner, 3 end, 4 isolated and 5 straight channel, mapped through agua2figura for
    /// the biome's water piece. No random choice is made.
    /// </summary>
    public int[] CualAgua (int i, int j, string cidString)  // 0,1,2,3,90,180,270 )  {1,2,3 son extremos del camino 0 central}
    {
        cidString = ConstruccionesTodas[biomizarConstrus(cidString,i,j)].noCod;

        bool cRight1;
        bool cLeft1;
        bool cUp1;
        bool cDown1;

        int toRet = 0;
        int girar = 0;

        cUp1 = EsAguaLimite(i, j, i , j+1); //si esta al lado es agua seguro
        cRight1 = EsAguaLimite(i, j, i+1, j); 
        cDown1 = EsAguaLimite(i, j, i , j-1);
        cLeft1 = EsAguaLimite(i, j, i-1, j);



        //EN SUS DIFERENTES COMBINACIONES
        if (cUp1 && cRight1 && cDown1 && cLeft1)
        {
            toRet = 0;
            girar = 0;
        }
        else if (cUp1 && cRight1 && cDown1 && !cLeft1)
        {
            toRet = 1;
            girar = 270;
        }
        else if (cUp1 && cRight1 && !cDown1 && cLeft1)
        {
            toRet = 1;
            girar = 180;
        }
        else if (cUp1 && cRight1 && !cDown1 && !cLeft1)
        {
            toRet = 2;
            girar = 180;
        }
        else if (cUp1 && !cRight1 && cDown1 && cLeft1)
        {
            toRet = 1;
            girar = 90;
        }
        
        else if (cUp1 && !cRight1 && cDown1 && !cLeft1)
        {
            toRet = 5;
            girar = 90;
        }
        else if (cUp1 && !cRight1 && !cDown1 && cLeft1)
        {
            toRet = 2;
            girar = 90;
        }
        else if (cUp1 && !cRight1 && !cDown1 && !cLeft1)
        {
            toRet = 3;
            girar = 90;
        }
        else if (!cUp1 && cRight1 && cDown1 && cLeft1)
        {
            toRet = 1;
            girar = 0;
        }
        else if (!cUp1 && cRight1 && cDown1 && !cLeft1)
        {
            toRet = 2;
            girar = 270;
        }
        else if (!cUp1 && cRight1 && !cDown1 && cLeft1)
        {
            toRet = 5;
            girar = 0;
        }
        else if (!cUp1 && cRight1 && !cDown1 && !cLeft1)
        {
            toRet = 3;
            girar = 180;
        }
        else if (!cUp1 && !cRight1 && cDown1 && cLeft1)
        {
            toRet = 2;
            girar = 0;
        }
        else if (!cUp1 && !cRight1 && cDown1 && !cLeft1)
        {
            toRet = 3;
            girar = 270;
        }
        else if (!cUp1 && !cRight1 && !cDown1 && cLeft1)
        {
            toRet = 3;
            girar = 0;
        }
        else if (!cUp1 && !cRight1 && !cDown1 && !cLeft1)
        {
            toRet = 4;
            girar = 0;
        }

        // The lookup uses the biome-adjusted noCod from the first line of the method, not the cid
        // that was passed in.
        toRet = agua2figura[cidString][toRet];

        return new int[2] {toRet, girar - 90};
    }

    /// <summary>
    /// Refreshes exactly the 12 tiles that CualCamino inspects, so every road whose shape could
    /// depend on (i,j) is recomputed. Bounds are checked inside ActualizarCamino.
    /// </summary>
    public void ActualizaCaminosAdjyacentes (int i, int j)
    {
        ActualizarCamino(i,j+1);
        ActualizarCamino(i,j+2);

        ActualizarCamino(i+1,j);
        ActualizarCamino(i+2,j);

        ActualizarCamino(i,j-1);
        ActualizarCamino(i,j-2);

        ActualizarCamino(i-1,j);
        ActualizarCamino(i-2,j);

        ActualizarCamino(i+1,j-1);
        ActualizarCamino(i-1,j-1);
        ActualizarCamino(i-1,j+1);
        ActualizarCamino(i+1,j+1);
    }
    public void ActualizaAguasAdjyacentes (int i, int j)
    {
        // Limites pulls out-of-range neighbours back onto the map. At a border the clamped value
        // can equal i or j, in which case the tile itself is rebuilt.
        int right = Limites(i+1);
        int left = Limites(i-1);
        int up = Limites(j+1);
        int down = Limites(j-1);
        

        ActualizarAgua(right,j);
        ActualizarAgua(left,j);
        ActualizarAgua(i,up);
        ActualizarAgua(i,down);
    }

    /// <summary>
    /// Rebuilds only road-like tiles. An empty basex means any building with a conectaCon list also
    /// qualifies. oFusiona is true here, so road-merging buildings count as links.
    /// </summary>
    public void ActualizarCamino(int i, int j)
    {
        if (EsCamino(i,j) || PareceCamino(i,j))
        {
            int indice = cidString2int(mapa[i,j].constru.noCod);
            int[] emp = CualCamino (i, j, mapa[i,j].constru.noCod, true);
            EmplazamientoClass emplaz = new EmplazamientoClass(emp[0], emp[1], 1, 1, 0, 0, 1, 1);
            // Figures listed in sinModelos have no model, so the existing object is left in place
            // rather than destroyed.
            if (!sinModelos.Contains(emplaz.figura))
            {
                Destruir(i,j);
                Construir(indice, i,j,emplaz);

            }
        }
    }   

    /// <summary>
    /// Places a road piece shaped to its neighbours using the same steps as ActualizarCamino. Ids
    /// that are not roads only log a message.
    /// </summary>
    public void ConstruirAlto (string scid,  int i, int j) //BuildInLowPoly para caminos
    {
        int indice = cidString2int(scid);
        if (indice >= 0 &&ConstruccionesTodas[indice].esCamino)
        {
            int[] emp = CualCamino (i, j, scid, true);
            EmplazamientoClass emplaz = new EmplazamientoClass(emp[0], emp[1], 1, 1, 0, 0, 1, 1);
            if (!sinModelos.Contains(emplaz.figura))
            {
                Destruir(i,j);
                Construir(indice, i,j,emplaz);
            }
        }
        else
        {
            print("ERROR: still not implemented");
        }
    }

    /// <summary>
    /// Only tiles typed as water are reshaped. The rebuild always happens, with no sinModelos
    /// check, and passes extra flags to Construir.
    /// </summary>
    public void ActualizarAgua(int i, int j)
    {
        //ACTUALIZA aguas para que se vean bien conectadas con otras geszez
        if (mapa[i,j].tipoEsc == TipoEscaque.agua)
        {
            int indice = cidString2int(mapa[i,j].constru.noCod);
            int[] emp = CualAgua (i, j, mapa[i,j].constru.noCod);
            EmplazamientoClass emplaz = new EmplazamientoClass(emp[0], emp[1], 1, 1, 0, 0, 1, 1);
            Destruir(i,j);
            Construir(indice, i,j,emplaz, false, true);
        }
    }


}
