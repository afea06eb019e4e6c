/*
 * Runs one simulation step for a single map cell and, for stations, recomputes their output.
 * ActualizaConstruccion picks the cell (from ordenActualizacion when no coordinates are given) and
 * spawns vehicles and pedestrians on roads and transport buildings. It unlocks the estatua and
 * micasa constructions when fixed 5x5 road and protoCampo patterns appear. It then tries to turn
 * the construction into the first qualifying entry of its evolution list, or else applies patience
 * penalties that can end in abandonment; empty and resource cells instead regrow or age their
 * resource. A station with no pending problem finishes in AlimentaEstacion, which totals
 * population and building counts over connected stations (merged with SumaDiccionarios) and
 * updates the shared rate tables.
 */
using System.Collections.Generic;
using UnityEngine;
using SpiffyBit.Localization;

public partial class Motor : MonoBehaviour
{
    //// el siguiente es el de adentro
    public void ActualizaConstruccion(int ag, int ii = -1, int jj = -1, bool verba = false, string hint = null)
    {
        // The default ii of -1 means no coordinates were passed, so the cell comes from the
        // ordenActualizacion entry at index ag. Callers that pass ii must pass jj too, because jj
        // is only filled here.
        if (ii == -1) //- no depende del edicicio vecino
        {
            ii = ordenActualizacion[ag][0];
            jj = ordenActualizacion[ag][1];
        }

        // Set to true once the evolution loop has settled this cell, either by keeping it as it
        // is, by building an upgrade, or by stopping at a candidate that lacked resources or room.
        // When it stays false, the abandonment checks further down run.
        bool yaLaPude = false;

        // A fresh dictionary is assigned on every call, so whatever this field held from the
        // previous cell is dropped before this cell is processed.
        misNaturalezaExplotada = new Dictionary<RecursosClass, float>();


        // Tracks where the loop is relative to the current construction in the evolution list: 0
        // before it is reached, 1 on the entry equal to the current noCod, 2 on every entry after
        // it, and 3 after the downgrade penalty has been applied.
        int k = 0;
        if (mapa[ii, jj].tipoEsc == TipoEscaque.construccion)
        {
            if (mapa[ii, jj].constru.noCod == "protoCabanha")
            {
                // Verbose logging is forced off for protoCabanha cells, whatever the caller
                // passed.
                verba = false;
            }
        }

        int pos;
        if (mapa[ii, jj].tipoEsc == TipoEscaque.camino)
        {
            // Traffic on road cells is gated in two stages: first probaAparezcaAuto, then a chance
            // that grows with the local density.
            if (UnityEngine.Random.value < probaAparezcaAuto)
            {
                float densidad = VariablesEnUnRadio(ii, jj, VariableLocalStrging2VL("densidad"), 2, 0, 0, false);
                // Worked example: a density of 10 over radius 2 gives condi = 30/150 = 0.2, so a
                // car appears with chance 1 - e^-0.2 ≈ 0.18, and a pedestrian with twice that,
                // about 0.36.
                float condi = (20 + densidad) / 150;
                if (UnityEngine.Random.value < 1 - Mathf.Exp(-condi))
                {
                    // The autoPre2 vehicle is picked only when it is not blocked and a further
                    // 0.5% roll succeeds; every other spawn uses autoPre.
                    if (!Bloqueado(cidString2Constru("autoPre2").desbloquea, cidString2int("autoPre2")) && UnityEngine.Random.value < .005f)
                    {
                        PonerAuto(cidString2int("autoPre2"), ii, jj);
                    }
                    else
                    {
                        PonerAuto(cidString2int("autoPre"), ii, jj);
                    }
                }
                // Random.Range with int arguments excludes the upper bound, so the pedestrian
                // variant is one of 0 to 6. This roll is independent of the car roll above.
                if (UnityEngine.Random.value < (1 - Mathf.Exp(-condi)) * 2) PonerPeaton(UnityEngine.Random.Range(0, 7), ii, jj);

            }
        }

        // Each transport building spawns its own vehicle type with a fixed chance on each visit.
        // The aerodrome runway also passes its emplazamiento rotation so the plane is placed in
        // line with the runway.
        if (mapa[ii, jj].tipoEsc == TipoEscaque.construccion || mapa[ii, jj].tipoEsc == TipoEscaque.camino)
        {
            if (mapa[ii, jj].constru.noCod == "paradero")
            {
                if (UnityEngine.Random.value < .05f) PonerAuto(cidString2int("autoPre2"), ii, jj);
            }
            if (mapa[ii, jj].constru.noCod == "estacionBomberos")
            {
                if (UnityEngine.Random.value < .05f) PonerAuto(cidString2int("bomberos"), ii, jj);
            }
            if (mapa[ii, jj].constru.noCod == "muelle")
            {
                if (UnityEngine.Random.value < .2f) PonerBote(cidString2int("autoPre3"), ii, jj);
            }
            if (mapa[ii, jj].constru.noCod == "ferry" || mapa[ii, jj].constru.noCod == "ferry2")
            {
                if (UnityEngine.Random.value < .2f) PonerBote(cidString2int("autoFerries"), ii, jj);
            }
            if (mapa[ii, jj].constru.noCod == "marina")
            {
                if (UnityEngine.Random.value < .2f) PonerBote(cidString2int("autoVeleros"), ii, jj);
            }
            if (mapa[ii, jj].constru.noCod == "aerodromoPista")
            {
                if (UnityEngine.Random.value < .2f) PonerAvion(cidString2int("avion"), ii, jj, mapa[ii, jj].emplazamiento.rotacion);
            }
            if (mapa[ii, jj].constru.noCod == "muelleProfundo")
            {
                if (UnityEngine.Random.value < .2f) PonerBote(cidString2int("autoPesquero"), ii, jj);
            }


        }



        // The estatua unlock fires at most once, because it is added to construsYaDesbloqueadas
        // and this check is skipped from then on.
        if (!(construsYaDesbloqueadas.Contains(cidString2int("estatua"))))
        {
            if (mapa[ii, jj].tipoEsc == TipoEscaque.camino)
            {
                // Checking only the four corners of the 5x5 box is enough to keep every ii±2, jj±2
                // index used below inside the map.
                if (!Fuera(ii - 2, jj - 2) && !Fuera(ii + 2, jj - 2) && !Fuera(ii - 2, jj + 2) && !Fuera(ii + 2, jj + 2))
                {
                    // The pattern needs a road at the centre, roads on the eight cells of the ring
                    // at distance 2 (corners and edge midpoints), and a construction whose raiz is
                    // protoCampo on all eight neighbouring cells.
                    if (mapa[ii + 2, jj + 2].tipoEsc == TipoEscaque.camino && mapa[ii + 2, jj - 2].tipoEsc == TipoEscaque.camino && mapa[ii - 2, jj + 2].tipoEsc == TipoEscaque.camino && mapa[ii - 2, jj - 2].tipoEsc == TipoEscaque.camino && mapa[ii, jj + 2].tipoEsc == TipoEscaque.camino && mapa[ii, jj - 2].tipoEsc == TipoEscaque.camino && mapa[ii - 2, jj].tipoEsc == TipoEscaque.camino && mapa[ii + 2, jj].tipoEsc == TipoEscaque.camino)
                    {
                        if (mapa[ii + 1, jj].tipoEsc == TipoEscaque.construccion && mapa[ii + 1, jj].constru.raiz == "protoCampo" && mapa[ii - 1, jj].tipoEsc == TipoEscaque.construccion && mapa[ii - 1, jj].constru.raiz == "protoCampo" && mapa[ii, jj + 1].tipoEsc == TipoEscaque.construccion && mapa[ii, jj + 1].constru.raiz == "protoCampo" && mapa[ii, jj - 1].tipoEsc == TipoEscaque.construccion && mapa[ii, jj - 1].constru.raiz == "protoCampo")
                        {
                            if (mapa[ii + 1, jj + 1].tipoEsc == TipoEscaque.construccion && mapa[ii + 1, jj + 1].constru.raiz == "protoCampo" && mapa[ii + 1, jj - 1].tipoEsc == TipoEscaque.construccion && mapa[ii + 1, jj - 1].constru.raiz == "protoCampo" && mapa[ii - 1, jj + 1].tipoEsc == TipoEscaque.construccion && mapa[ii - 1, jj + 1].constru.raiz == "protoCampo" && mapa[ii - 1, jj - 1].tipoEsc == TipoEscaque.construccion && mapa[ii - 1, jj - 1].constru.raiz == "protoCampo")
                            {
                                construsYaDesbloqueadas.Add(cidString2int("estatua"));
                                // The unlock notice shows the localized building name followed by
                                // the localized word for unlocked. The 5 and the colour code are
                                // passed through to AvisarArriba unchanged.
                                ControlSc.AvisarArriba(Localization.Get("b_estatua") + " " + Localization.Get("iunlocked"), 5, "2AC53D", true);
                                ControlSc.Sonar(8);
                            }
                        }
                    }
                }
            }
        }

        // The micasa pattern is the reverse of the statue pattern: the centre is a protoCampo
        // construction, the four straight lines out to distance 2 are road, and the four diagonal
        // neighbours are protoCampo. The corners at ±2 are checked only for bounds.
        if (!(construsYaDesbloqueadas.Contains(cidString2int("micasa"))))
        {
            if (mapa[ii, jj].tipoEsc == TipoEscaque.construccion)
            {
                if (mapa[ii, jj].constru.raiz == "protoCampo")
                {
                    if (!Fuera(ii - 2, jj - 2) && !Fuera(ii + 2, jj - 2) && !Fuera(ii - 2, jj + 2) && !Fuera(ii + 2, jj + 2))
                    {
                        if (mapa[ii + 1, jj].tipoEsc == TipoEscaque.camino && mapa[ii - 1, jj].tipoEsc == TipoEscaque.camino && mapa[ii + 2, jj].tipoEsc == TipoEscaque.camino && mapa[ii - 2, jj].tipoEsc == TipoEscaque.camino && mapa[ii, jj + 1].tipoEsc == TipoEscaque.camino && mapa[ii, jj - 1].tipoEsc == TipoEscaque.camino && mapa[ii, jj + 2].tipoEsc == TipoEscaque.camino && mapa[ii, jj - 2].tipoEsc == TipoEscaque.camino)
                        {
                            if (mapa[ii + 1, jj + 1].tipoEsc == TipoEscaque.construccion && mapa[ii + 1, jj + 1].constru.raiz == "protoCampo" && mapa[ii - 1, jj - 1].tipoEsc == TipoEscaque.construccion && mapa[ii - 1, jj - 1].constru.raiz == "protoCampo" && mapa[ii + 1, jj - 1].tipoEsc == TipoEscaque.construccion && mapa[ii + 1, jj - 1].constru.raiz == "protoCampo" && mapa[ii - 1, jj + 1].tipoEsc == TipoEscaque.construccion && mapa[ii - 1, jj + 1].constru.raiz == "protoCampo")
                            {

                                construsYaDesbloqueadas.Add(cidString2int("micasa"));
                                ControlSc.AvisarArriba(Localization.Get("b_micasa") + " " + Localization.Get("iunlocked"), 5, "2AC53D", true);
                                ControlSc.Sonar(8);

                            }
                        }
                    }
                }
            }
        }
        // Aquí se puede meter condiciones para pinches edificios nuevos.


        // Si el espacio de mapa es una construcción, hay varios casos según su nivel de desarrollo, hay que ir revisando
        // con la jerarquía de potencial de evolución y en cada caso chequear las restricciones
        // La primera que pase (de todas, no sólo de similares), se hace.
        if (mapa[ii, jj].tipoEsc == TipoEscaque.construccion || mapa[ii, jj].tipoEsc == TipoEscaque.patio || mapa[ii, jj].tipoEsc == TipoEscaque.camino || mapa[ii, jj].tipoEsc == TipoEscaque.puente)
        {

            // Obtener coordenadas de la construcción principal (lonko) y indicarselas a la antigua construcción
            int ixPrincipal, jxPrincipal, iCostera, jCostera;
            // A patio cell belongs to a larger building, so all state changes and checks use the
            // main (lonko) cell that ijPatio2ijLonko returns. Any other cell is its own main cell.
            if (mapa[ii, jj].tipoEsc == TipoEscaque.patio)
            {
                int[] principal = ijPatio2ijLonko(ii, jj);
                ixPrincipal = principal[0];
                jxPrincipal = principal[1];
            }
            else
            {
                ixPrincipal = ii;
                jxPrincipal = jj;
            }
            // For coastal constructions the visited cell itself is used as the anchor for
            // restrictions, shape choice and building; for all others the main cell is used.
            if (mapa[ixPrincipal, jxPrincipal].constru.costero)
            {
                iCostera = ii;
                jCostera = jj;
            }
            else
            {
                iCostera = ixPrincipal;
                jCostera = jxPrincipal;
            }
            if (verba)
            {
                Debug.Log("Viendo a " + mapa[ixPrincipal, jxPrincipal].constru.no);
                Debug.Log("veo a " + ixPrincipal + ", " + jxPrincipal + " lonko: " + ii + ", " + jj);
            }


            // Candidates are tried in the order EvolucionaTransitivo returns them, and the first
            // one that passes the checks decides the outcome. Reordering that list therefore
            // changes which upgrade or downgrade wins.
            List<string> listaEvoluciones = EvolucionaTransitivo(mapa[ixPrincipal, jxPrincipal].constru.cid);
            if (verba) print(listaEvoluciones.Count);

            // esto ocurre cada vez que mira.
            yaLaPude = false;
            foreach (string evo in listaEvoluciones)
            {

                pos = cidString2int(evo);
                // Codes that cidString2int cannot resolve come back negative and are skipped.
                if (pos >= 0)
                {

                    ConstruClass miConstruEvo = ConstruccionesTodas[pos];

                    // Index of the candidate's raiz construction. It is negative when the raiz
                    // cannot be resolved, which makes the demolition step below destroy every
                    // overlapped cell instead of refilling it.
                    int miJerarquia = cidString2int(miConstruEvo.raiz);


                    if (verba) Debug.Log("¿Puedo actualizar a " + evo + "?");

                    bool justoMeFaltaMismo;
                    // Example with the list [A, B, C] and a current construction B: on A k stays
                    // 0, on B k becomes 1 and justoMeFaltaMismo is true, and on C the first branch
                    // moves k to 2.
                    if (k == 1)
                    {
                        k = 2;
                    }

                    if (evo == mapa[ixPrincipal, jxPrincipal].constru.noCod)
                    {
                        k = 1;
                        justoMeFaltaMismo = true;
                    }
                    else
                    {
                        justoMeFaltaMismo = false;
                    }
                    if (verba) Debug.Log("pasé mi mismo: " + k);
                    // Puede haber una construcción que aún no evoluciona y en realidad está los 2 primeros niveles de jerarquía. No habría problemas.

                    if (!(yaLaPude) && !Bloqueado(miConstruEvo.desbloquea, pos) && SatisfaceRestricciones(pos, iCostera, jCostera, null, justoMeFaltaMismo, verba, true, false) && TieneMantieneLosRecursos(pos, false))
                    {
                        if (verba) print("- Satisface restricciones");
                        // Si el escaque no está vacío, no está patio, aún no ha evolucionado en el ordenamiento (tiene que ser del mismo o quirirá cambiar a una inferior), tiene espacio main y secundario, las restricciones se cumplen, ------> abandonar, a lugar o quedarse en él. Poner un emplazamiento en el mismo sitio.
                        if (k == 2 && mapa[ii, jj].tipoEsc != TipoEscaque.patio)
                        {
                            if (mapa[ii, jj].constru.abandonaRapido)
                            {
                                mapa[ixPrincipal, jxPrincipal].miPaciencia -= 100;
                            }
                            else
                            {
                                mapa[ixPrincipal, jxPrincipal].miPaciencia -= 1;
                            }
                            PonerAlerta(ixPrincipal, jxPrincipal);
                            k++;
                            if (verba) Debug.Log("- ya voy a algo peor que yo " + evo);
                        }

                        // Reaching the current construction's own entry while it still passes
                        // means nothing better was possible, so the building stays, its patience
                        // resets to 0, and its alert is cleared.
                        if (k == 1) //- este caso estaría cuando ya está en el último nivel y le falta un pedazo, lo que le falta es lo mismo que ya es, y le falta un espacio
                        {
                            if (verba) Debug.Log("- Puedo llegar a mi mismo, chao loco");
                            SacarAlerta(ixPrincipal, jxPrincipal);
                            mapa[ixPrincipal, jxPrincipal].miPaciencia = 0;
                            yaLaPude = true;
                            break;
                        }
                        else
                        {
                            if (verba) Debug.Log("recursos " + TieneRecursosAcumulables(pos, 1, false));
                            if (verba) Debug.Log("recursosTasa " + TieneRecursosAcumulablesTasa(pos));
                            if (verba) Debug.Log("paciencia " + mapa[ixPrincipal, jxPrincipal].miPaciencia + " vs " + (-paciencia) + ": " + (mapa[ixPrincipal, jxPrincipal].miPaciencia <= -paciencia && k > 1));
                            // Three gates must pass before any space is looked for: the
                            // accumulable resources, the timing rule on k and patience, and the
                            // resource rate.
                            if (TieneRecursosAcumulables(pos, 1, false))
                            {
                                // k == 0 means the candidate comes before the current construction
                                // in the list, so it is taken at once. Later candidates (k > 1)
                                // wait until patience has fallen to -paciencia or below.
                                if (k == 0 || (mapa[ixPrincipal, jxPrincipal].miPaciencia <= -paciencia && k > 1))
                                {
                                    if (TieneRecursosAcumulablesTasa(pos))
                                    {
                                        if (verba) Debug.Log("- tengo los recursos");



                                        // Se calcula según el espacio que queda libre (los que sean patio están libres)
                                        // Cuando lo haga podría fijar su vecino incluso para que otra construcción lo use.
                                        // SIEMPRE hay un apunta a mi mismo, ŉo poruqe todos los edif3icios tienen ancho de oatio cero
                                        EmplazamientoClass nuevoSitio; bool opcionElegida;

                                        // Non-road candidates get a shape from cid2figuraX at the
                                        // anchor, with the last flag set only for candidates whose
                                        // maritime value is above zero. The result may be null
                                        // when no shape fits.
                                        if (!miConstruEvo.esCamino)
                                        {
                                            if (miConstruEvo.maritime > 0)
                                            {
                                                nuevoSitio = cid2figuraX(evo, iCostera, jCostera, false, true); //// Asumimos que el camino no me afecta, pero habría que ver que pasa, creo que bien.
                                            }
                                            else //Si no es un agua viendo que le falta un pedazo de agua ... podría dar la vuelta sin... eso igual ya lo está haciendo con paciencias
                                            {
                                                nuevoSitio = cid2figuraX(evo, iCostera, jCostera, false, false);
                                            }

                                            if (verba)
                                            {
                                                if (nuevoSitio != null)
                                                {
                                                    Debug.Log("- Elegí figura, tiene " + nuevoSitio.patioX + " x " + nuevoSitio.patioZ + ": " + nuevoSitio.figuraString);
                                                }
                                                else
                                                {
                                                    Debug.Log("- no había figura");
                                                }
                                            }
                                        }
                                        else // PARA QUE EL ACTUALIZADOR DE CAMINOS FUNCIONE
                                        {

                                            // Road candidates skip shape search: CualCamino
                                            // returns two values that are wrapped, with fixed
                                            // constants, into the placement.
                                            int[] crucero = CualCamino(ixPrincipal, jxPrincipal, evo, false);
                                            nuevoSitio = new EmplazamientoClass(crucero[0], crucero[1], 1, 1, 0, 0, 1, 1);

                                        }

                                        // With no fitting shape, frustration drops by 1 and the
                                        // loop continues with the next candidate instead of
                                        // settling this cell.
                                        if (nuevoSitio == null)
                                        {
                                            mapa[ixPrincipal, jxPrincipal].frustracion += -1;
                                            if (verba) Debug.Log("- No había ninguna construcción que cupiera");
                                            continue;
                                        }
                                        else //No nos entusiasmemos, que a los caminos no hay que tocarlos
                                        {
                                            // Road upgrades are skipped on cells whose
                                            // conectividad is 0, and the loop moves on to the next
                                            // candidate.
                                            if (miConstruEvo.esCamino && mapa[ixPrincipal, jxPrincipal].conectividad == 0)
                                            {
                                                if (verba) Debug.Log("No actualiza caminos desconectados");
                                                continue;
                                            }
                                            else
                                            {
                                                // Every cell the new footprint would cover is
                                                // checked. One cell outside the map rejects the
                                                // option at once. Each other cell, resolved to its
                                                // main cell, must be a construction or road that can
                                                // evolve to this candidate, is not already this
                                                // candidate, meets its restrictions, and is either a
                                                // priority for it or the initiator has run out of
                                                // patience.
                                                List<int[]> EscaquesTarget = EscaquesAfectadosSinLimites(iCostera, jCostera, nuevoSitio);
                                                opcionElegida = true;
                                                foreach (int[] target in EscaquesTarget)
                                                {
                                                    if (mostrarProbando)
                                                    {
                                                        // Debug aid: when mostrarProbando is on and the main
                                                        // cell sits at row 50, each target is printed and
                                                        // verbose logging is switched on for the rest of
                                                        // this call.
                                                        if (ixPrincipal == 50)
                                                        {
                                                            print("Listo: quieri ponerlo en " + target[0] + ", " + target[1]);
                                                            verba = true;
                                                        }
                                                    }
                                                    if (Fuera(target[0], target[1]))
                                                    {
                                                        opcionElegida = false;
                                                        break;
                                                    }

                                                    int[] target2 = ijPatio2ijLonko(target[0], target[1]);

                                                    if (verba)
                                                    {
                                                        Debug.Log("Satisface restri" + SatisfaceRestricciones(pos, target2[0], target2[1], nuevoSitio, false, false, false));
                                                        Debug.Log("Puede evolucionar" + PuedeEvolucionarA(target2[0], target2[1], pos));
                                                    }
                                                    if (mapa[target2[0], target2[1]].tipoEsc != TipoEscaque.construccion && mapa[target2[0], target2[1]].tipoEsc != TipoEscaque.camino)
                                                    {
                                                        opcionElegida = false;
                                                    }
                                                    else
                                                    {
                                                        if (!(PuedeEvolucionarA(target2[0], target2[1], pos) && evo != mapa[target2[0], target2[1]].constru.noCod && SatisfaceRestricciones(pos, target2[0], target2[1], nuevoSitio, false, false, false) && (EsPrioridad(target2[0], target2[1], evo) || (mapa[ixPrincipal, jxPrincipal].miPaciencia <= -paciencia))))
                                                        {
                                                            opcionElegida = false;
                                                        }
                                                    }

                                                    if (verba) Debug.Log(opcionElegida);
                                                }
                                                if (opcionElegida)
                                                {

                                                    // The old name is read before Construir replaces the
                                                    // construction, so the notice can show both names.
                                                    string ciden = ControlSc.NombreConstru(mapa[ixPrincipal, jxPrincipal].constru.noCod);


                                                    // Road cells skip demolition; for other
                                                    // constructions the buildings overlapped by the new
                                                    // footprint are cleared first.
                                                    if (mapa[ixPrincipal, jxPrincipal].tipoEsc != TipoEscaque.camino)
                                                    {
                                                        List<int[]> EscaquesAfectadosQueGuardi = EscaquesAfectados(ixPrincipal, jxPrincipal, nuevoSitio);

                                                        // Se debe destruir la construcción anterior pero no el camino de la que la apunta
                                                        foreach (int[] EscaqueAfectado in EscaquesAfectadosQueGuardi)
                                                        {
                                                            if (verba) Debug.Log("afecto " + EscaqueAfectado[0] + ", " + EscaqueAfectado[1]);
                                                            // Each overlapped cell is resolved to its main cell,
                                                            // so the whole building that owns it is taken apart,
                                                            // not just the single patio cell.
                                                            int[] escaqueAfectadox = ijPatio2ijLonko(EscaqueAfectado[0], EscaqueAfectado[1]);

                                                            if (mapa[escaqueAfectadox[0], escaqueAfectadox[1]].emplazamiento != null)
                                                            {
                                                                EmplazamientoClass miFigura2 = mapa[escaqueAfectadox[0], escaqueAfectadox[1]].emplazamiento;
                                                                foreach (int[] escaqueAfectadoX in EscaquesAfectados(escaqueAfectadox[0], escaqueAfectadox[1], miFigura2))
                                                                {
                                                                    // Encuentro en los escaques afectados, los afectados con la figura
                                                                    if (verba) Debug.Log("afectados dobles " + escaqueAfectadoX[0] + "," + escaqueAfectadoX[1]);

                                                                    // Cells that Contains finds in the new footprint
                                                                    // list, or every cell when the raiz is unknown, are
                                                                    // destroyed outright. The other cells of the old
                                                                    // building are destroyed and may be refilled with
                                                                    // the raiz construction.
                                                                    if (EscaquesAfectadosQueGuardi.Contains(escaqueAfectadoX) || miJerarquia < 0)
                                                                    {
                                                                        Destruir(escaqueAfectadoX[0], escaqueAfectadoX[1], false, false);
                                                                        Debug.Log("WARNING hay un edificio sin raíz: constru: " + miConstruEvo.noCod + ", raiz: " + miConstruEvo.raiz);
                                                                    }
                                                                    else // que debe pasé en escaques que no apuntan a mí??? asumio que para todos los demás escaques debejo de esta construccion, estan en el mismo pinche patio.
                                                                    {
                                                                        if (verba) print("destruyo y construyo");
                                                                        Destruir(escaqueAfectadoX[0], escaqueAfectadoX[1], false, false);


                                                                        EmplazamientoClass miFiguraPatio = cid2figura(ConstruccionesTodas[miJerarquia].noCod, escaqueAfectadoX[0], escaqueAfectadoX[1]);
                                                                        // Refill happens only when the raiz shape for that
                                                                        // cell has a patio of 1 by 1, and never on the
                                                                        // anchor cell, which the new building takes over.
                                                                        if (miFiguraPatio.patioX == 1 && miFiguraPatio.patioZ == 1)
                                                                        {
                                                                            if (!(escaqueAfectadoX[0] == iCostera && escaqueAfectadoX[1] == jCostera))
                                                                            {
                                                                                Construir(miJerarquia, escaqueAfectadoX[0], escaqueAfectadoX[1], miFiguraPatio, false, true, false);
                                                                            }
                                                                        }



                                                                    }
                                                                }
                                                            }

                                                        }
                                                    }

                                                    ControlSc.aviso = "Se pasó de " + ciden + " a " + ControlSc.NombreConstru(miConstruEvo.noCod);

                                                    // The new construction is placed at the anchor, not
                                                    // at the main cell, which matters for coastal
                                                    // buildings. Setting yaLaPude and breaking ends the
                                                    // candidate loop.
                                                    Construir(pos, iCostera, jCostera, nuevoSitio);

                                                    yaLaPude = true;
                                                    break; //// Este es el break! mientras satisfaga restricciones está bien!
                                                }
                                                else
                                                {
                                                    // No room: frustration drops by 1, and control falls
                                                    // through to the shared yaLaPude and break below, so
                                                    // later candidates are not tried this step.
                                                    ControlSc.aviso = "No había espacio para mejorar de " + mapa[ixPrincipal, jxPrincipal].constru.no + " a " + miConstruEvo.no;
                                                    mapa[ixPrincipal, jxPrincipal].frustracion += -1;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        ControlSc.aviso = "No hay recursos para mejorar de " + mapa[ixPrincipal, jxPrincipal].constru.no + " a " + miConstruEvo.no;
                                    }
                                }
                                else
                                {
                                    ControlSc.aviso = "No hay recursos para mejorar de " + mapa[ixPrincipal, jxPrincipal].constru.no + " a " + miConstruEvo.no;
                                }
                            }
                            else
                            {
                                ControlSc.aviso = "No hay recursos para mejorar de " + mapa[ixPrincipal, jxPrincipal].constru.no + " a " + miConstruEvo.no;
                            }

                            // Every path that reaches here, with or without an upgrade, settles
                            // the cell, so only the first candidate that passed the outer checks
                            // is handled. The exceptions are the two continue cases above, which
                            // move on to the next candidate.
                            yaLaPude = true;
                            break;
                        }
                    }
                }
            }
            // No candidate settled the cell. Each failing check below either abandons the building
            // once patience is at -paciencia or lower, or takes one point of patience and shows an
            // alert. Any failure clears elFuturoEsBlanco.
            if (!(yaLaPude)) //// Si ya llegó a su mayor potenciapor el momento??
            {
                if (verba) Debug.Log("cogito abandonarlo");
                bool elFuturoEsBlanco = true;
                // The upkeep check runs only when the main cell is visited, not on patio cells.
                // This way a large building does not lose patience once for each of its cells.
                if (mapa[ii, jj].tipoEsc != TipoEscaque.patio)
                {
                    if (!TieneMantieneLosRecursos(mapa[ixPrincipal, jxPrincipal].constru.cid, false))
                    {

                        if (mapa[ixPrincipal, jxPrincipal].miPaciencia <= -paciencia)
                        {
                            ControlSc.AvisarArriba(ControlSc.NombreConstru(mapa[ixPrincipal, jxPrincipal].constru.noCod) + " " + Localization.Get("ilack") + " <b><u><LINK=" + ixPrincipal + "_" + jxPrincipal + ">" + Localization.Get("iir") + "</LINK></u></b>", 10, "CA3030");
                            Abandona(ixPrincipal, jxPrincipal);
                            if (verba) Debug.Log("abandono " + ixPrincipal + ", " + jxPrincipal + " porque faltan recursos");
                        }
                        else
                        {
                            mapa[ixPrincipal, jxPrincipal].miPaciencia--;
                            PonerAlerta(ixPrincipal, jxPrincipal);
                            if (verba) Debug.Log("triste " + ixPrincipal + ", " + jxPrincipal + " porque faltan recursos");
                        }
                        elFuturoEsBlanco = false;
                    }
                }
                // Buildings that extract a resource must appear in misNaturalezaExplotada2. The
                // search compares coordinates field by field over every entry instead of using a
                // key lookup.
                if (mapa[ixPrincipal, jxPrincipal].constru.extrae != null) //// ojo que agua no retorna acá (agua no tiene extrae)
                {
                    Coordenadas cor = new Coordenadas(ixPrincipal, jxPrincipal);
                    RecursosExplotando exp = null;
                    foreach (KeyValuePair<Coordenadas, RecursosExplotando> explo in misNaturalezaExplotada2)
                    {
                        if (cor.x == explo.Key.x & cor.y == explo.Key.y)
                        {
                            exp = explo.Value;
                            break;
                        }
                    }

                    //revisar si se están explotando los recursos que pide
                    if (exp == null)
                    {
                        if (mapa[ixPrincipal, jxPrincipal].miPaciencia <= -paciencia)
                        {
                            ControlSc.AvisarArriba(ControlSc.NombreConstru(mapa[ixPrincipal, jxPrincipal].constru.noCod) + " " + Localization.Get("inoResExploit") + " <b><u><LINK=" + ixPrincipal + "_" + jxPrincipal + ">" + Localization.Get("iir") + "</LINK></u></b>", 10, "CA3030");
                            Abandona(ixPrincipal, jxPrincipal);
                        }
                        else
                        {
                            mapa[ixPrincipal, jxPrincipal].miPaciencia -= 1;
                            PonerAlerta(ixPrincipal, jxPrincipal);

                        }
                        elFuturoEsBlanco = false;
                    }
                }
                // The current construction's restrictions are rechecked with its own placement.
                // Road cells and patio visits are excluded from this check.
                if (!SatisfaceRestricciones(mapa[ixPrincipal, jxPrincipal].constru.cid, iCostera, jCostera, mapa[ixPrincipal, jxPrincipal].emplazamiento, true, false, true, false) && mapa[ixPrincipal, jxPrincipal].tipoEsc != TipoEscaque.camino && mapa[ii, jj].tipoEsc != TipoEscaque.patio)
                {
                    if (mapa[ixPrincipal, jxPrincipal].miPaciencia <= -paciencia)
                    {
                        ControlSc.AvisarArriba(ControlSc.Remplazador(Localization.Get("iabandonadoReq"), ControlSc.NombreConstru(mapa[ixPrincipal, jxPrincipal].constru.noCod)) + " <b><u><LINK=" + ixPrincipal + "_" + jxPrincipal + ">" + Localization.Get("iir") + "</LINK></u></b>", 10, "CA3030");
                        Abandona(ixPrincipal, jxPrincipal);

                    }
                    else
                    {
                        mapa[ixPrincipal, jxPrincipal].miPaciencia += -1;
                        if (verba) Debug.Log("triste " + ixPrincipal + ", " + jxPrincipal + " porque faltan restricciones " + mapa[ixPrincipal, jxPrincipal].miPaciencia);
                        PonerAlerta(ixPrincipal, jxPrincipal);
                    }
                    elFuturoEsBlanco = false;
                }
                // A disconnected road is abandoned with the extra true argument once patience runs
                // out. The notice is posted on every visit, whether or not it was abandoned.
                if (mapa[ixPrincipal, jxPrincipal].constru.esCamino && mapa[ixPrincipal, jxPrincipal].conectividad == 0)
                {
                    if (mapa[ixPrincipal, jxPrincipal].miPaciencia <= -paciencia)
                    {

                        Abandona(ixPrincipal, jxPrincipal, true);
                    }
                    else
                    {
                        mapa[ixPrincipal, jxPrincipal].miPaciencia += -1;
                        PonerAlerta(ixPrincipal, jxPrincipal);
                    }
                    ControlSc.AvisarArriba(Localization.Get("idesc") + " <b><u><LINK=" + ixPrincipal + "_" + jxPrincipal + ">" + Localization.Get("iir") + "</LINK></u></b>", 10, "CA3030");
                    elFuturoEsBlanco = false;
                }
                // With every check passed on a non-patio visit, patience resets and the alert is
                // cleared. Stations then recompute their output; the early return has the same
                // effect as reaching the end.
                if (elFuturoEsBlanco && mapa[ii, jj].tipoEsc != TipoEscaque.patio)
                {
                    mapa[ixPrincipal, jxPrincipal].miPaciencia = 0;
                    SacarAlerta(ixPrincipal, jxPrincipal);
                    if (verba) Debug.Log("todo bien");
                    if (mapa[ii, jj].constru.stationRange > 0)
                    {
                        AlimentaEstacion(ii, jj);
                        return;
                    }
                }
            }
        }
        else // es que no era patio o construccion o camino
        {
            if (mapa[ii, jj].tipoEsc == TipoEscaque.nada)
            {
                if (verba) Debug.Log("está vacío");
                // The neighbour offset is -1 to 1 on each axis. One visit in five adds a second
                // step, so offsets reach -2 to 2; the result then goes through Limites before
                // indexing.
                int dx = UnityEngine.Random.Range(-1, 2);
                int dy = UnityEngine.Random.Range(-1, 2);
                if (UnityEngine.Random.Range(0, 5) == 0)
                {
                    dx += UnityEngine.Random.Range(-1, 2);
                    dy += UnityEngine.Random.Range(-1, 2);
                }
                int mri = Limites(ii + dx);
                int mrj = Limites(jj + dy);
                if (mapa[mri, mrj].recurso != null)
                {
                    // Regrowth needs a neighbour with a regrowing resource, older than 50, in the
                    // same biome as this cell.
                    if (mapa[mri, mrj].recurso.rebrota && mapa[mri, mrj].edad > 50 && mapa[ii, jj].bioma == mapa[mri, mrj].bioma)
                    {
                        // Here edad counts how many qualifying visits the empty cell has had.
                        // Starting from 0, three visits raise it to 3 and the fourth plants the
                        // resource.
                        if (mapa[ii, jj].edad >= 3) //la edad sirve para contar en este caso, en vez de medir edad, mide el número de tiempo que tiene limpio.
                        {
                            PonerRecurso(mapa[mri, mrj].recurso.nombreCodigo, ii, jj, "");
                            // The new resource starts at edad 10 and at a tenth of the amount
                            // PonerRecurso gave it, then grows on later visits through the branch
                            // below.
                            mapa[ii, jj].edad = 10;
                            // La cantidad de recursos es acumulable en este caso, porque en ninguna construcción se permite crear algo encima de un escaque de recursos
                            mapa[ii, jj].recurso.cantidad = mapa[ii, jj].recurso.cantidad * 0.1f;
                            CreceArbol(ii, jj);
                        }
                        else
                        {
                            mapa[ii, jj].edad = mapa[ii, jj].edad + 1;
                        }

                    }
                }

            }
            else //si no está vacío revisa si son arboles
            {
                if (mapa[ii, jj].recurso != null) //Si hay un recurso ahí
                {
                    // Regrowing resources age by one per visit, up to 100, and their amount
                    // follows age linearly. Example: with cantidadInicial 200, going from edad 10
                    // to 11 sets cantidad to 22.
                    if (mapa[ii, jj].recurso.rebrota && mapa[ii, jj].edad < 100)
                    {
                        mapa[ii, jj].edad = Mathf.Min(100, mapa[ii, jj].edad + 1);
                        mapa[ii, jj].recurso.cantidad = mapa[ii, jj].recurso.cantidadInicial * mapa[ii, jj].edad / 100;
                        CreceArbol(ii, jj);
                    }
                }
            }

        }
        return;
    }

    /// <summary>
    /// Recomputes one station's values and its production from the population and buildings within
    /// stationRange of the cell. It is also called from ActualizaConstruccion for healthy stations.
    /// </summary>
    public void AlimentaEstacion(int ii, int jj)
    {
        if (mapa[ii, jj].constru.stationRange > 0)
        {

            // Local population, building counts by name and the four production totals are all
            // measured over the same radius. They are stored on the station through
            // EstacionFijaValores before the connected totals are built.
            int popLocal = (int)VariablesEnUnRadio(ii, jj, VariableLocalStrging2VL("densidad"), mapa[ii, jj].constru.stationRange, 0, mapa[ii, jj].constru.cid, true);
            Dictionary<string, int> acerca = EdificiosEnUnRadio(ii, jj, mapa[ii, jj].constru.stationRange, mapa[ii, jj].constru.cid);
            int prodT0 = ProduccionEnUnRadio(ii, jj, "trabajo0", mapa[ii, jj].constru.stationRange, mapa[ii, jj].constru.cid);
            int prodT1 = ProduccionEnUnRadio(ii, jj, "trabajo1", mapa[ii, jj].constru.stationRange, mapa[ii, jj].constru.cid);
            int prodT2 = ProduccionEnUnRadio(ii, jj, "trabajo2", mapa[ii, jj].constru.stationRange, mapa[ii, jj].constru.cid);
            int prodCie = ProduccionEnUnRadio(ii, jj, "ciencia", mapa[ii, jj].constru.stationRange, mapa[ii, jj].constru.cid);
            EstacionFijaValores(ii, jj, popLocal, prodT0, prodT1, prodT2, prodCie, acerca, edificiosConectados: null, bonusEstacion: mapa[ii, jj].constru.trainBonus, nivel: mapa[ii, jj].constru.trainLevel);
            Dictionary<string, int> acercaTotal = new Dictionary<string, int>();
            EstacionClase principal = SeleccionarEstacion(ii, jj);
            float poblacionTotal = 0;
            if (principal != null)
            {
                // Population and building counts are summed over every station in conectadaCon.
                // acercaTotal starts as a new dictionary, and SumaDiccionarios adds into it and
                // returns it.
                foreach (EstacionClase udis in principal.conectadaCon)
                {
                    poblacionTotal += udis.poblacion;
                    acercaTotal = SumaDiccionarios(acercaTotal, udis.edificiosCerca);
                }
                principal.edificiosConectados = acercaTotal;

                // The value passed with false is the previous result stored in principal.produce,
                // or proAc on the first call. It must be read before principal.produce is
                // overwritten a few lines below.
                Dictionary<RecursosAcumulablesClass, float> prodBase = mapa[ii, jj].constru.proAc;
                if (principal.produce != null)
                {
                    prodBase = principal.produce;
                }



                SumarRecursosX(prodBase, misRecursosAcumulablesTasaX, false);
                SumarRecursosXAbs(prodBase, misRecursosAcumulablesTasaBruta, false);

                // The new production comes from the connected population, the local production
                // totals and both building-count dictionaries. It is stored so that the next call
                // passes it as the old value.
                Dictionary<RecursosAcumulablesClass, float> prodReal = SumaBonusEstacion((int)poblacionTotal, prodT0, prodT1, prodT2, prodCie, principal.edificiosCerca, principal.edificiosConectados, principal);
                principal.produce = prodReal;
                SumarRecursosX(prodReal, misRecursosAcumulablesTasaX, true);
                SumarRecursosXAbs(prodReal, misRecursosAcumulablesTasaBruta, true);




                if (mapa[ii, jj].constru.stationRange > 0)
                {
                    // An 8% chance per call adds a train at this station, but only while fewer
                    // trains are active than there are stations and the selected station has none.
                    if (UnityEngine.Random.value < .08f)
                    {
                        if (estaciones != null)
                        {
                            if (trenesActivos < estaciones.Count)
                            {
                                if (!SeleccionarEstacion(ii, jj).tieneTren)
                                {
                                    PonerTren(cidString2int("tren"), ii, jj);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Reached when SeleccionarEstacion finds no station for this cell; only the
                // coordinates are printed.
                print("Qué chucha " + ii + "; " + jj);
            }
        }
    }


    /// <summary>
    /// Adds dos into uno key by key and returns uno itself, not a copy, so the caller's first
    /// dictionary is changed. Example: {casa:2} plus {casa:1, tienda:3} gives {casa:3, tienda:3}.
    /// If one side is null, the other is returned unchanged.
    /// </summary>
    public Dictionary<string, int> SumaDiccionarios(Dictionary<string, int> uno, Dictionary<string, int> dos)
    {

        Dictionary<string, int> res = uno;
        if (uno == null)
        {
            return dos;
        }
        if (dos == null)
        {
            return uno;
        }
        foreach (var pair in dos)
        {
            if (res.ContainsKey(pair.Key))
            {
                res[pair.Key] += pair.Value;
            }
            else
            {
                res.Add(pair.Key, pair.Value);
            }
        }
        return res;
    }




    /// <summary>
    /// Prints how much of the resource coded quoi is in info, or zero when it is missing. Nothing
    /// is printed unless the entry found at the looked-up index has exactly that code name.
    /// </summary>
    public void MuestraCuantoProduce(string quoi, Dictionary<RecursosAcumulablesClass, float> info)
    {
        int rsca = recursoAcumulableString2int(quoi);
        if (RecursosAcumulablesX[rsca].nombreCodificado == quoi)
        {
            RecursosAcumulablesClass mirsca = RecursosAcumulablesX[rsca];
            if (info.ContainsKey(mirsca))
            {
                print("Produce " + info[mirsca] + " de " + quoi);
            }
            else
            {
                print("Produce cero de " + quoi);
            }
        }
    }



}
