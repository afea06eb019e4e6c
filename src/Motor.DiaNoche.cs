using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using SpiffyBit.Localization;
using Steamworks;
using System.Linq;

using UnityEngine.EventSystems;


using UnityEngine.Rendering.PostProcessing;
using System;



public partial class Motor : MonoBehaviour
{

        /// <summary>
        /// Flood-fills conectividad = 1 outward from (I, J) with an explicit stack. Roads, bridges
        /// and linking constructions pass the fill to orthogonal neighbours, and constructions with
        /// alcanceConexion &gt; 0 also pass it to every other such construction inside a square of
        /// that radius, so stations join without a road between them. Cells already at 1 count as
        /// visited, so a fresh result needs conectividad cleared beforehand; the start cell is
        /// processed whatever its type.
        /// </summary>
        public void MarcarVecinos(int I, int J)
    {
        // We stack up the positions we check for the algorithm
        Stack<int[]> stack = new Stack<int[]>();

        // We start with the supplied position
        stack.Push(new int[] { I, J });

        // Loop until the stack is empty
        while (stack.Any())
        {
            // Grab the next position
            var leftRight = stack.Pop();

            var i = leftRight[0];
            var j = leftRight[1];

            // Make sure the cell has not already been visited
            if (mapa[i, j].conectividad == 0)
            {
                //Evalúa si es estación
                if (mapa[i, j].tipoEsc == TipoEscaque.construccion)
                {
                    // Only a construction popped while still at 0 scans its range, and it is
                    // marked just below, so each station's square is scanned at most once per
                    // fill.
                    if (mapa[i, j].constru.alcanceConexion > 0)
                    {

                    int alcanza = mapa[i, j].constru.alcanceConexion;
                    // Example: alcanceConexion 2 at (10, 10) examines the square from (8, 8) to
                    // (12, 12), as bounded by Limites, including the station's own cell, which is
                    // still 0 here and gets pushed again; that duplicate skips this block when
                    // popped.
                    for (int k = Limites(i - alcanza); k <= Limites(i + alcanza); k++)
                    {
                        for (int l = Limites(j - alcanza); l <= Limites(j + alcanza); l++)
                        {
                            if (mapa[k, l].tipoEsc == TipoEscaque.construccion)
                            {
                                if (mapa[k, l].constru.alcanceConexion > 0)
                                {
                                    if (mapa[k, l].conectividad == 0)
                                    {
                                        stack.Push(new int[] { k, l });
                                    }

                                }

                            }
                        }
                    }

                    }


                }



                // Mark the cell as visited
                mapa[i, j].conectividad = 1;
                
            }

            // We check the 4 neighbours of the cell
            void CheckPointsAround(int x, int y)
            {
                    // A neighbour joins the fill if it is a road, a bridge, a station with
                    // alcanceConexion > 0 or a construction flagged fusionaCaminos; any other tile
                    // stops the spread in that direction.
                    if (mapa[x, y].tipoEsc == TipoEscaque.camino || mapa[x, y].tipoEsc == TipoEscaque.puente || (mapa[x, y].tipoEsc == TipoEscaque.construccion && ((mapa[x, y].constru.alcanceConexion > 0) || mapa[x, y].constru.fusionaCaminos)))
                    {

                    // Roads and bridges are marked at push time so they are not pushed again from
                    // another side; constructions stay at 0 until popped so their range scan still
                    // runs. A popped road already at 1 skips the block above but still reaches the
                    // neighbour loop, which is how the fill moves along it.
                    if (mapa[x, y].tipoEsc == TipoEscaque.camino || mapa[x, y].tipoEsc == TipoEscaque.puente) { mapa[x, y].conectividad = 1; };
                    stack.Push(new int[] { x, y });
                    }
            

            }

            // Loop over the 4 neighbouring positions
            for (int d = 0; d < 4; d++)
            {
                // d = 0 and 1 give (i, j-1) and (i, j+1), d = 2 and 3 give (i-1, j) and (i+1, j);
                // diagonal cells never connect.
                var neighbourX = Limites(d < 2 ? i : (d == 2 ? i - 1 : i + 1));
                var neighbourY = Limites(d > 1 ? j : (d == 0 ? j - 1 : j + 1));

                // We use a variable to store the current point we're checking around
                var currentPoint = mapa[neighbourX, neighbourY];

                // We only check the position if it has not been visited yet
                
                if (currentPoint.conectividad == 0) {

                    CheckPointsAround(neighbourX, neighbourY);

                }
            
            }
        }
    }

  
    /// <summary>
    /// Groups stations into networks linked by rail. Each pass takes the first station in
    /// estaciones not yet seen, walks rail from it with DFS to fill its conectadaCon, then gives
    /// each station found a list holding the founder plus the other members. Found stations count
    /// as seen, so they never start a pass of their own; the call ends when SeleccionarEstacion
    /// returns null.
    /// </summary>
    public void EstacionesConectadas()
    {
        // visited is created once per call and not cleared between passes, so each rail tile is
        // walked at most once per call, by whichever station reaches it first.
        visited = new bool[L, L];

        List<EstacionClase> visitadas = new List<EstacionClase>();

        while(true){

        EstacionClase estacionNueva = SeleccionarEstacion(visitadas);

        if (estacionNueva == null) { return; };
        visitadas.Add(estacionNueva);

        // DFS only appends to estacionNueva.conectadaCon, so entries already in that list remain.
        DFS(estacionNueva.posx, estacionNueva.posy, estacionNueva);

        // paraConectadas is the same list object as estacionNueva.conectadaCon, not a copy.
        // Enumerating it while writing to other stations' lists works because DFS never adds a
        // station to its own list, so the guarded branch never touches the list being enumerated.
        List<EstacionClase> paraConectadas = estacionNueva.conectadaCon;
        foreach (EstacionClase estacion in estacionNueva.conectadaCon)
        {
            visitadas.Add(estacion);

                if (estacion != estacionNueva)
                {
                // Each member's previous links are replaced, the founder first, then every other
                // member. Example: founder A finds B and C, so B ends with [A, C] and C with [A,
                // B], while A keeps [B, C].
                estacion.conectadaCon.Clear();
                    estacion.conectadaCon.Add(estacionNueva);
                }
                foreach (EstacionClase con in paraConectadas)
                {
                    if (con != estacion)
                    {
                    estacion.conectadaCon.Add(con);
                }
                }


            }

        }

     }

    /// <summary>
    /// Removes every occurrence of estacion from each station's conectadaCon by building a fresh
    /// list per station; estacion itself stays in estaciones and keeps its own list.
    /// </summary>
    public void EliminaEstacion(EstacionClase estacion)
    {
        foreach (EstacionClase esta in estaciones)
        {
            List<EstacionClase> algo = new List<EstacionClase>();
            foreach (EstacionClase est in esta.conectadaCon)
            {
                if (est != estacion)
                {
                    algo.Add(est);
                }
            }
            esta.conectadaCon = algo;
        }
    }

    /// <summary>
    /// Returns the first entry of estaciones, in list order, that is not in visitadas, or null when
    /// all are visited or estaciones is empty. Contains is a linear scan, so each call costs
    /// stations times visited comparisons.
    /// </summary>
    public EstacionClase SeleccionarEstacion(List<EstacionClase> visitadas)
    {
        foreach (EstacionClase esta in estaciones)
        {
            if (!visitadas.Contains(esta)) {
                return esta;
            }
        }
        return null;
    }

    /// <summary>
    /// Recursive depth-first walk over rail tiles that records in estacion.conectadaCon every
    /// station touching the walked path. A station cell is recorded but never entered, because
    /// EsRiel returns false for it, so links run between stations only along rail and never through
    /// a third station.
    /// </summary>
    void DFS(int row, int col, EstacionClase estacion)
    {

        visited[row, col] = true;
        int[] rowNbr = { -1, +1, 0, 0 };
        int[] colNbr = { 0, 0, -1, +1 };

        for (int k = 0; k < 4; k++)
        {

                int nuevoI = row + rowNbr[k];
                int nuevoJ = col + colNbr[k];

            if (Fuera(nuevoI, nuevoJ))
            {
                continue;

            }

            // The neighbour is tested by the cell ijPatio2ijLonko maps it to, not by its own tile.
            int[] ijLonko = ijPatio2ijLonko(nuevoI, nuevoJ);

            // Detectar vecinas
            if (mapa[ijLonko[0], ijLonko[1]].tipoEsc == TipoEscaque.construccion)
            {
                if (mapa[ijLonko[0], ijLonko[1]].constru.stationRange > 0)
                {

                    EstacionClase vecina = SeleccionarEstacion(ijLonko[0], ijLonko[1]);
                    
                    
                    if (vecina != null && estacion != null)
                    {
                        // The Contains check keeps each neighbour once even when several rail
                        // tiles touch it, and the identity check stops a station from listing
                        // itself, which EstacionesConectadas relies on.
                        if ((!estacion.conectadaCon.Contains(vecina)) && vecina!=estacion)
                        {
                            estacion.conectadaCon.Add(vecina);
                            
                        }
                    }

                }
            }
            if (!Fuera(nuevoI, nuevoJ) && EsRiel(nuevoI, nuevoJ) && visited[nuevoI, nuevoJ] == false)
            {

                DFS(nuevoI, nuevoJ, estacion);
            }


        }



    }

    /// <summary>
    /// True when (i, j) passes Fuera, does not map to a station through ijPatio2ijLonko, is a
    /// construction, road or bridge, and its constru is marked isRail; other tile types return
    /// false without reading constru.
    /// </summary>
    public bool EsRiel(int i, int j){

        if (Fuera(i, j))
        {
            return false;
        }

        int[] ijLonko = ijPatio2ijLonko(i, j);

        if (mapa[ijLonko[0], ijLonko[1]].tipoEsc == TipoEscaque.construccion)
        {
            if (mapa[ijLonko[0], ijLonko[1]].constru.stationRange > 0)
            {
                return false;
            }
        }

        if (mapa[i, j].tipoEsc == TipoEscaque.construccion || mapa[i, j].tipoEsc == TipoEscaque.camino || mapa[i, j].tipoEsc == TipoEscaque.puente)
        {
            if (mapa[i, j].constru.isRail) {
                return true;
            }
        }

        return false;
    }


     /// <summary>
     /// Grows with population to the power 0.4, rounded to whole hundredths. Example: 100 gives
     /// 100^0.4 ≈ 6.31, times 1.6 ≈ 10.1, rounded 10, result 0.10; 1000 gives ≈ 15.85 × 1.6 ≈ 25.4,
     /// result 0.25. Populations below 1 return 0.
     /// </summary>
     public float BonusEstacionPorPoblacion(float poblacion){

     if (poblacion < 1) { return 0; };
        return Mathf.Round(Mathf.Pow(poblacion, 0.4f) * 1.6f) / 100;
        }



    /// <summary>
    /// True if any of the eight cells around (i, j) passes Fuera, has aguaBase and lacks
    /// aguaSalada; the centre cell is not tested and the first match returns at once.
    /// </summary>
    public bool VecinoAguaRio(int i, int j)
    {
        if (!Fuera(i, j+1)){
            if (mapa[i, j+1].aguaBase && !mapa[i,j+1].aguaSalada) { return true; }
        };
        if (!Fuera(i, j - 1))
        {
            if (mapa[i, j - 1].aguaBase && !mapa[i, j - 1].aguaSalada) { return true; }
        };

        if (!Fuera(i+1, j))
        {
            if (mapa[i+1, j].aguaBase && !mapa[i + 1, j].aguaSalada) { return true; }
        };
        if (!Fuera(i-1, j))
        {
            if (mapa[i-1, j].aguaBase && !mapa[i -1, j].aguaSalada) { return true; }
        };

        if (!Fuera(i+1, j+1))
        {
            if (mapa[i + 1, j+1].aguaBase && !mapa[i + 1, j+1].aguaSalada) { return true; }
        };
        if (!Fuera(i - 1, j-1))
        {
            if (mapa[i - 1, j-1].aguaBase && !mapa[i - 1, j-1].aguaSalada) { return true; }
        };

        if (!Fuera(i + 1, j - 1))
        {
            if (mapa[i + 1, j - 1].aguaBase && !mapa[i + 1, j - 1].aguaSalada) { return true; }
        };
        if (!Fuera(i - 1, j + 1))
        {
            if (mapa[i - 1, j+1].aguaBase && !mapa[i - 1, j +1].aguaSalada) { return true; }
        };

        return false;




    }

    /// <summary>
    /// Same eight-cell test as VecinoAguaRio, but aguaSalada must be set.
    /// </summary>
    public bool VecinoAguaMar(int i, int j)
    {
        if (!Fuera(i, j + 1))
        {
            if (mapa[i, j + 1].aguaBase && mapa[i, j + 1].aguaSalada) { return true; }
        };
        if (!Fuera(i, j - 1))
        {
            if (mapa[i, j - 1].aguaBase && mapa[i, j - 1].aguaSalada) { return true; }
        };

        if (!Fuera(i + 1, j))
        {
            if (mapa[i + 1, j].aguaBase && mapa[i + 1, j].aguaSalada) { return true; }
        };
        if (!Fuera(i - 1, j))
        {
            if (mapa[i - 1, j].aguaBase && mapa[i - 1, j].aguaSalada) { return true; }
        };

        if (!Fuera(i + 1, j + 1))
        {
            if (mapa[i + 1, j + 1].aguaBase && mapa[i + 1, j + 1].aguaSalada) { return true; }
        };
        if (!Fuera(i - 1, j - 1))
        {
            if (mapa[i - 1, j - 1].aguaBase && mapa[i - 1, j - 1].aguaSalada) { return true; }
        };

        if (!Fuera(i + 1, j - 1))
        {
            if (mapa[i + 1, j - 1].aguaBase && mapa[i + 1, j - 1].aguaSalada) { return true; }
        };
        if (!Fuera(i - 1, j + 1))
        {
            if (mapa[i - 1, j + 1].aguaBase && mapa[i - 1, j + 1].aguaSalada) { return true; }
        };

        return false;




    }

    /// <summary>
    /// Same eight-cell test, matching cells whose tipoEsc is agua while aguaBase is false.
    /// </summary>
    public bool VecinoAguaArtificial(int i, int j)
    {
        if (!Fuera(i, j + 1))
        {
            if (!mapa[i, j + 1].aguaBase && mapa[i, j + 1].tipoEsc == TipoEscaque.agua) { return true; }
        };
        if (!Fuera(i, j - 1))
        {
            if (!mapa[i, j - 1].aguaBase && mapa[i, j - 1].tipoEsc == TipoEscaque.agua) { return true; }
        };

        if (!Fuera(i + 1, j))
        {
            if (!mapa[i + 1, j].aguaBase && mapa[i + 1, j].tipoEsc == TipoEscaque.agua) { return true; }
        };
        if (!Fuera(i - 1, j))
        {
            if (!mapa[i - 1, j].aguaBase && mapa[i - 1, j].tipoEsc == TipoEscaque.agua) { return true; }
        };

        if (!Fuera(i + 1, j + 1))
        {
            if (!mapa[i + 1, j + 1].aguaBase && mapa[i + 1, j + 1].tipoEsc == TipoEscaque.agua) { return true; }
        };
        if (!Fuera(i - 1, j - 1))
        {
            if (!mapa[i - 1, j - 1].aguaBase && mapa[i - 1, j - 1].tipoEsc == TipoEscaque.agua) { return true; }
        };

        if (!Fuera(i + 1, j - 1))
        {
            if (!mapa[i + 1, j - 1].aguaBase && mapa[i + 1, j - 1].tipoEsc == TipoEscaque.agua) { return true; }
        };
        if (!Fuera(i - 1, j + 1))
        {
            if (!mapa[i - 1, j + 1].aguaBase && mapa[i - 1, j + 1].tipoEsc == TipoEscaque.agua) { return true; }
        };

        return false;




    }




    /// <summary>
    /// Turns a month counter into a year and a localized month name, both counted from 1, after the
    /// localized text under key 51 passed through ControlSc.Mayuscula. Example: conta 14 gives key
    /// month3 (14 % 12 = 2, plus 1) and year ceil(15 / 12) = 2; conta 11 gives month12 of year 1
    /// and conta 12 month1 of year 2. Fractions round up, so 0.5 already reads as month2.
    /// </summary>
    public string Contador2Fecha(float conta)
    {

        string mes = Localization.Get("month" + Mathf.Ceil((conta % 12) + 1));
        string año = Mathf.Ceil((conta + 1) / 12).ToString();

        return ControlSc.Mayuscula(SpiffyBit.Localization.Localization.Get("51")) + " " + año + ",  " + mes;

    }

    /// <summary>
    /// Finds the first road tile scanning row by row, stores its position in caminoReali and
    /// caminoRealj and sets haConstruidoUnCamino; with no road it returns false and leaves those
    /// fields as they were.
    /// </summary>
    public bool CambiarCaminoReal()
    {
        for (int i = 0; i < L; i++)
        {
            for (int j = 0; j < L; j++)
            {
                if (mapa[i,j].tipoEsc == TipoEscaque.camino)
                {
                    haConstruidoUnCamino = true;
                    caminoReali = i;
                    caminoRealj = j;
                    return true;

                }
            }
        }
        return false;




    }



    /// <summary>
    /// Returns the template's own evoluciona list; no copy is made here, so changes by the caller
    /// show up in ConstruccionesTodas.
    /// </summary>
    public List<string> EvolucionaTransitivo(int cid)
    {
        List<string> lista = ConstruccionesTodas[cid].evoluciona;
        return lista;



    }



    /// <summary>
    /// Prints the entries on one line, each followed by a comma including the last; an empty list
    /// prints an empty line.
    /// </summary>
    public void MostrarLista(List<string> lista)
    {
        string a = "";
        foreach (string s in lista)
        {
            a += s + ",";
        }
        print(a);

    }
    public void CambiarPreDesbloquear(bool quoi)
    {

        todoPreDesbloqueado = quoi;


    }

    /// <summary>
    /// Linear lookup from model number to file name; the first match wins and an unknown number
    /// returns null.
    /// </summary>
    public string FiguraInt2string(int fig)
    {
        foreach (ModeloClass mo in ModelosTodos)
        {
            if (fig == mo.mod3d) { return mo.archivo; }
        }
        return null;



    }

     /// <summary>
     /// Reverse of FiguraInt2string; an unknown name returns -10.
     /// </summary>
     public int FiguraString2int(string fig)
    {
        foreach (ModeloClass mo in ModelosTodos)
        {
            if (fig == mo.archivo) { return mo.mod3d; }
        }
        return -10;
    }

    /// <summary>
    /// True if any cell in the square of radius maxo around (i, j), centre included, is not water
    /// per EsAgua. Radii above 5 return true without scanning, and a radius of 0 or less returns
    /// false because the outer loop never runs.
    /// </summary>
    public bool HayTierraADistancia(int i, int j, int maxo)
    {
        if (maxo > 5)
        {
            return true;
        }
        for (int r = 1; r <= maxo; r++)
        {

            for (int c = Limites(i - maxo); c <= Limites(i + maxo); c++)
            {
                for (int d = Limites(j - maxo); d <= Limites(j + maxo); d++)
                {
                    if (!EsAgua(c, d))
                    {

                        return true;

                    }
                }
            }


        }
        return false;
    }

    /// <summary>
    /// Toggles the DepthOfField setting in the profile of the PostProcessVolume on postProcesoGO.
    /// </summary>
    public void PonerFov(bool poner)
    {

        PostProcessVolume postProceso = postProcesoGO.GetComponent<PostProcessVolume>();
        DepthOfField profundi;
        postProceso.profile.TryGetSettings(out profundi);
        profundi.enabled.value = poner;

    }


    /// <summary>
    /// Applies what flips only at the day-night switch: bloom on or off, colour grading on or off
    /// outside biome 4, and the moon object. ActualizarSol calls it once per transition; gradual
    /// values such as bloom intensity and the colour filter are set there instead.
    /// </summary>
    public void CambiarDiaNoche(bool deNoche)
    {

        PostProcessVolume postProceso = postProcesoGO.GetComponent<PostProcessVolume>();
        Bloom localConfig;


        postProceso.profile.TryGetSettings(out localConfig);
        localConfig.enabled.value = deNoche;

        ColorGrading miConfig;

        postProceso.profile.TryGetSettings(out miConfig);


        // Biome 4 keeps colour grading on at all times with lowered saturation and raised
        // contrast, and by day sets a fixed tint, which ActualizarSol keeps because in biome 4 it
        // writes the filter only at night.
        if (DatosEternos.Instance.biomaElecto == 4)
        {
            miConfig.enabled.value = true;
            miConfig.saturation.value = -16.0f;
            miConfig.contrast.value = 14.0f;
            if (!deNoche)
            {
                miConfig.colorFilter.value = new Color(229.0f / 255, 168.0f / 255, 164.0f / 255);

            }

        }
        else
        {
            // With bombing set, bloom is forced on even by day, overriding the value written
            // above.
            if (bombing)
            {
                localConfig.enabled.value = true;
                miConfig.enabled.value = deNoche;
            }
            else
            {
                miConfig.enabled.value = deNoche;
            }

        }

        // The sun object is off before horaDia 6 and after 18, the same window ActualizarSol uses
        // with fraccionDia below 0.25 or above 0.75.
        if (horaDia < 6 || horaDia > 18)
        {
            luzSolar.SetActive(false);
          

        }
        else
        {
            luzSolar.SetActive(true);
        }

        luzLunar.SetActive(deNoche);

    }


    /// <summary>
    /// Switches MeshRenderer visibility on every object tagged luces, split into three stable
    /// groups. cuales 1 or 2 affects only that group; cuales 0 affects all lamps, so group 0 lamps
    /// change only together with everyone.
    /// </summary>
    public void PrendoApagoLuces(int cuales, bool prender)
    {

        GameObject[] listaL = GameObject.FindGameObjectsWithTag("luces");
        // The global random state is saved here and restored at the end, so reseeding per lamp
        // leaves other random draws unaffected.
        UnityEngine.Random.State estadoAzar = UnityEngine.Random.state;
        foreach (GameObject o in listaL)
        {
            // Seeding from position makes a lamp's group repeatable: a lamp at x = 2, y = 0.5
            // always seeds 110 and always draws the same value from Range(0, 3), which yields 0, 1
            // or 2.
            UnityEngine.Random.InitState((int)(o.transform.position.x * 55 + o.transform.position.y));
            if ((UnityEngine.Random.Range(0, 3) == cuales || cuales == 0))
            {
                MeshRenderer q = o.GetComponent<MeshRenderer>();
                q.enabled = prender;
            }

        }
        UnityEngine.Random.state = estadoAzar;



    }
    /// <summary>
    /// Recomputes every time-of-day visual from horaDia, which must already have been advanced by
    /// delta hours. fraccionDia maps the 24 hours onto 0..1; piecewise curves over it drive moon
    /// light, fog, colour filter and bloom, the sun's direction drives its intensity and skybox
    /// exposure, and the angle m drives the day-night switch and the lamp schedule.
    /// </summary>
    public void ActualizarSol(float delta)
    {
        float fraccionDia = horaDia / 24f;

        // Rotation is incremental, 15 degrees per hour of delta (0.5 h turns 7.5 degrees), so the
        // ecliptic stays in step with horaDia only if every change to horaDia passes through here
        // with the same delta.
        Ecliptica.transform.Rotate(new Vector3(0f, 360f * delta / 24f, 0f));

        ControlSc.MostrarHora.text = Hora2String(horaDia);

        // Light colour and ambient light follow the gradients only when tipoCiclo is 0; otherwise
        // they keep what was set before.
        if (DatosEternos.Instance.tipoCiclo == 0)
        {

        DirectionalLight.color = AmbientColor.Evaluate(fraccionDia);






        RenderSettings.ambientLight = ColorFondo.Evaluate(fraccionDia);
        }



        PostProcessVolume postProceso = postProcesoGO.GetComponent<PostProcessVolume>();
       
      
        // Night weight: 1 before fraccionDia 0.2, falling linearly to 0 by 0.3, 0 until 0.8,
        // rising back to 1 by 0.9. Example: fraccionDia 0.25 (horaDia 6) gives 0.5.
        float lunaRelativaIntensidad;
        if (fraccionDia < 0.2f)
        {
            lunaRelativaIntensidad = 1;
        }
        else if (fraccionDia >= 0.2f && fraccionDia <= 0.3f)
        {
            lunaRelativaIntensidad = 1 - (fraccionDia - 0.2f) / 0.1f;
        }
        else if (fraccionDia > 0.3f && fraccionDia < 0.8f)
        {
            lunaRelativaIntensidad = 0;
        }
        else if (fraccionDia >= 0.8 && fraccionDia <= 0.9f)
        {
            lunaRelativaIntensidad = (fraccionDia - 0.8f) / 0.1f;
        }

        else
        {
            lunaRelativaIntensidad = 1;
        }

        // With fijarColorFog set, the fog colour is left untouched.
        if (!fijarColorFog)
        {
            if (DatosEternos.Instance.biomaElecto == 1)
            {

                // Biome 1 samples ColorFog with its own weight instead of the hour; the weight
                // stays 0 until 0.9, so the fog keeps its day colour later into the evening.
                float amenor;
                if (fraccionDia < 0.2f)
                {
                    amenor = 1;
                }
                else if (fraccionDia >= 0.2f && fraccionDia <= 0.3f)
                {
                    amenor = 1 - (fraccionDia - 0.2f) / 0.1f;
                }
                else if (fraccionDia > 0.3f && fraccionDia < 0.9f)
                {
                    amenor = 0;
                }
                else if (fraccionDia >= 0.9 && fraccionDia <= 1.0f)
                {
                    amenor = (fraccionDia - 0.9f) / 0.1f;
                }
                else
                {
                    amenor = 1;
                }

                RenderSettings.fogColor = ColorFog.Evaluate(amenor);
            }
            else
            {


                RenderSettings.fogColor = ColorFog.Evaluate(fraccionDia);

            }

        }

        




        // Same shape as the night weight, but the evening rise runs from 0.7 to 0.8, so the moon
        // light strengthens earlier than the colour effects.
        float lunaRelativaIntensidadMenor;
        if (fraccionDia < 0.2f)
        {
            lunaRelativaIntensidadMenor = 1;
        }
        else if (fraccionDia >= 0.2f && fraccionDia <= 0.3f)
        {
            lunaRelativaIntensidadMenor = 1 - (fraccionDia - 0.2f) / 0.1f;
        }
        else if (fraccionDia > 0.3f && fraccionDia < 0.7f)
        {
            lunaRelativaIntensidadMenor = 0;
        }
        else if (fraccionDia >= 0.7 && fraccionDia <= 0.8f)
        {
            lunaRelativaIntensidadMenor = (fraccionDia - 0.7f) / 0.1f;
        }

        else
        {
            lunaRelativaIntensidadMenor = 1;
        }


        PostProcessVolume po = postProcesoGO.GetComponent<PostProcessVolume>();
        ColorGrading color;

        po.profile.TryGetSettings(out color);

        Color des = transicionNoche.Evaluate(lunaRelativaIntensidad);
        // Scales the night colour from transicionNoche by 2^(weight × 2.9): 1 at full day, about
        // 2.73 at weight 0.5 and about 7.46 at full night.
        float exponente = Mathf.Pow(2, lunaRelativaIntensidad * 2.9f);

        if (DatosEternos.Instance.biomaElecto != 1)
        {
            // Outside biome 1 the filter is written every call, except in biome 4 by day, where
            // the tint from CambiarDiaNoche stays.
            if (noche || DatosEternos.Instance.biomaElecto != 4)
            {
                color.colorFilter.value = new Color(des.r * exponente, des.g * exponente,
                    des.b * exponente);
            }
        }

        else
        {
            // In biome 1 the filter copies the fog colour just set by day; at night it is the
            // midpoint between the fog colour and half the night colour, without the exponential
            // scaling.
            if (!noche) {
            color.colorFilter.value = RenderSettings.fogColor;

            }
            else
            {
                Vector3 misA = new Vector3(RenderSettings.fogColor.r, RenderSettings.fogColor.g, RenderSettings.fogColor.b);
                Vector3 mis = Vector3.Lerp(misA, new Vector3(des.r * 0.5f, des.g * 0.5f, des.b * 0.5f), 0.5f);
                
                color.colorFilter.value = new Color(mis.x, mis.y, mis.z);
            }
        }
       
        Bloom miConfig;

      

        postProceso.profile.TryGetSettings(out miConfig);
      
        // Bloom intensity is 40 times the night weight: 0 by day, 20 at weight 0.5, 40 at night;
        // bombing keeps it at 5 or more.
        miConfig.intensity.value = (lunaRelativaIntensidad * 2 - 1) * 20 + 20;

        if (bombing)
        {
            miConfig.intensity.value = Mathf.Max(5, miConfig.intensity.value);

        }






        luzLunar.GetComponent<Light>().intensity = lunaRelativaIntensidadMenor;
        // m is the sun angle in degrees: horaDia 6 gives 0, 18 gives 180, 0 gives 270. Adding 3600
        // keeps the value positive before the modulo; 180 or more counts as night.
        float m = (fraccionDia * 360 - 90 + 3600) % 360;
        // Comparing with the noche flag runs CambiarDiaNoche only on the crossing, not on every
        // call.
        if (m >= 180 && noche == false)
        {
            noche = true;
            CambiarDiaNoche(true);

        }
        else if (m < 180 && noche == true)
        {
            noche = false;
            CambiarDiaNoche(false);

        }
       
    
        // Hides the sun for the same hours as m of 180 or more, apart from the exact boundary
        // values.
        if (fraccionDia < 0.25f || fraccionDia > 0.75f)
        {
            luzSolar.SetActive(false);
           
        }
        else
        {
            luzSolar.SetActive(true);
        }


        // How far the sun points downward: 1 straight down, 0 at the horizon, negative below it.
        float intensidadSolar = -Vector3.Dot(luzSolar.transform.forward, Vector3.up);

        // Above 0.7 the sun dims as it climbs, to 1.7 minus the height: 0.9 gives 0.8, straight
        // down gives 0.7.
        if (intensidadSolar > 0.7f)
        {
            luzSolar.GetComponent<Light>().intensity = 1-intensidadSolar+0.7f;
        }
        else
        {
            luzSolar.GetComponent<Light>().intensity = 1;

        }

        float expo;

        // Skybox exposure: 1 above 0.4, linear down to 0.6 between 0.4 and 0.05 (0.225 gives 0.8),
        // flat 0.6 down to -0.2, linear to 0.18 by -0.4 (-0.3 gives 0.39), 0.18 below that.
        if (intensidadSolar > 0.4)
        {
            expo = 1.0f;
        }
        else if (intensidadSolar > 0.05f)
        {
            expo = (intensidadSolar - 0.05f) / (0.35f) * (1 - 0.6f) + 0.6f;
        }
        else if (intensidadSolar > -0.2f)
        {
            expo = 0.6f;
        }
        else if (intensidadSolar > -0.40f)
        {
            expo = ((intensidadSolar + 0.4f) / (0.2f)) * (0.6f - 0.18f) + 0.18f;
        }
        else
        {
            expo = 0.18f;
        }

        RenderSettings.skybox.SetFloat("_Exposure", expo);


        // Lamps come on in three stages as m passes 185, 200 and 215 (horaDia about 18.33, 19.33
        // and 20.33), the last stage switching all groups. They only switch on while m is below
        // 300 (horaDia 2), and each prendi flag stops its call repeating every frame.
        if (m >= 185 && m<300 && !prendi1)
        {
            prendi1 = true;
            PrendoApagoLuces(1, true);
        }
        if (m >= 200 && m < 300 && !prendi2)
        {
            prendi2 = true;
            PrendoApagoLuces(2, true);
        }
        if (m >= 215 && m < 300 && !prendi0)
        {
            prendi0 = true;
            PrendoApagoLuces(0, true);
        }



        // They go off as m passes 335 and 343 (horaDia about 4.33 and 4.87); the final all-groups
        // call runs once m exceeds 350 or is below 50, so the switch-off still happens if horaDia
        // lands anywhere from about 5.33 to 9.33.
        if (m > 335 && prendi1)
        {
            prendi1 = false;
            PrendoApagoLuces(1, false);
        }
        if (m > 343 && prendi2)
        {
            prendi2 = false;
           PrendoApagoLuces(2, false);
        }
        if (m > 350 || m < 50)
        {
        if (prendi0)
        {

            prendi0 = false;
            PrendoApagoLuces(0, false);

            }


        }

    }


    /// <summary>
    /// Advances horaDia by t hours, at half rate while noche is set, wrapping at 24. ActualizarSol
    /// turns the ecliptic by the same reduced delta, keeping the sun aligned with the clock: at
    /// night t = 1 adds 0.5 and turns 7.5 degrees.
    /// </summary>
    public void SumarHoraCicloDiaNoche(float t)
    {
        float delta = t;
        if (noche)
        {
            delta = t * 0.5f;

        }
        horaDia += delta;
        horaDia %= 24;

        ActualizarSol(delta);
        

    }

    /// <summary>
    /// Toggles the AmbientOcclusion setting in the profile of the volume on postProcesoGO.
    /// </summary>
    public void CambiarOclusion(bool siono)
{

        PostProcessVolume postProceso = postProcesoGO.GetComponent<PostProcessVolume>();
        AmbientOcclusion ocl;
        postProceso.profile.TryGetSettings(out ocl);
        ocl.enabled.value = siono;

}
    /// <summary>
    /// Moves the clock forward to about horaDia 9 in half-hour steps, running ActualizarSol at each
    /// so rotation, night switch and lamp stages happen in order. Hours to go are rounded, so a
    /// fractional start keeps its offset: from 20 it takes 26 steps to reach 9, from 20.3 it ends
    /// at 9.3. Steps are not halved at night.
    /// </summary>
    public void HacerDeDia()
    {

        float nuevaPos = Mathf.Round((-horaDia + 9 + 24) % 24);
        int repeticiones = (int)(nuevaPos * 2);
        for (int ahora = 0; ahora < repeticiones; ahora++)
        {
            horaDia += 0.5f;
            horaDia %= 24;

            ActualizarSol(0.5f);

        }
    }
    /// <summary>
    /// Same stepping with target horaDia 1: from 9 that is 16 hours, 32 steps; at the target
    /// already, no step runs.
    /// </summary>
    public void HacerDeNoche()
    {

        float nuevaPos = Mathf.Round((-horaDia + 1 + 24) % 24);
        int repeticiones = (int)(nuevaPos * 2);
        for (int ahora = 0; ahora < repeticiones; ahora++)
        {
            horaDia += 0.5f;
            horaDia %= 24;

            ActualizarSol(0.5f);

        }
    }
/// <summary>
/// Flips avanzaLuzSolito between 0 and 1, saves it to PlayerPrefs under the same key, and shows
/// luzPausada on the button when the value becomes 1, luzPley otherwise.
/// </summary>
public void DesPausarCicloDia()
{

        DatosEternos.Instance.avanzaLuzSolito = 1 - DatosEternos.Instance.avanzaLuzSolito;
        PlayerPrefs.SetInt("avanzaLuzSolito", DatosEternos.Instance.avanzaLuzSolito);

        if (DatosEternos.Instance.avanzaLuzSolito == 1)
        {
            ControlSc.BotonAvanzarCiclo.GetComponent<Image>().sprite = luzPausada;
        }
        else
        {
            ControlSc.BotonAvanzarCiclo.GetComponent<Image>().sprite = luzPley;
        }




    }

        /// <summary>
        /// Shows the clock two hours ahead of horaDia, wrapped to 24, with unpadded hours and
        /// two-digit minutes: 7.25 becomes 9.25, shown as 9:15; 22.5 becomes 0.5, shown as 0:30.
        /// </summary>
        public string Hora2String(float h)
    {
        h = (h + 2) % 24;
        string s = Mathf.Floor(h).ToString();
        string minutos = Mathf.Floor((h % 1) * 60).ToString();
        if (minutos.Length == 1)
        {
            minutos = "0" + minutos;
        }

        return s + ":" + minutos;


    }

    /// <summary>
    /// -1 and -2 are tested before ConstruccionesTodas is indexed, so they never reach the lookup;
    /// any other id must be a valid index. Roads are grey, other constructions blue.
    /// </summary>
    public Color Constru2Color(int cid)
    {
        if (cid == -1)
        {
            return new Color(0, 200.0f / 255, 0);
        }
        else if (cid == -2)
            {
            return new Color(50.0f / 255, 100.0f / 255, 0);
        }

        else if (ConstruccionesTodas[cid].esCamino)
        {
            return new Color(100.0f / 255, 100.0f / 255, 100.0f / 255);
        }
        else
        {
            return new Color(0, 0, 200.0f / 255);
        }


    }

    /// <summary>
    /// Returns the position of the highest set bit by shifting right until the value is 0: a mask
    /// of 256 shifts 9 times, giving 8. An empty mask, or one with the sign bit set, returns -1
    /// because the loop never runs; a mask with several layers yields only the highest.
    /// </summary>
    public static int layermask_to_layer(LayerMask layerMask)
    {
        int layerNumber = 0;
        int layer = layerMask.value;
        while (layer > 0)
        {
            layer = layer >> 1;
            layerNumber++;
        }
        return layerNumber - 1;
    }

    




    /// <summary>
    /// Applies every active policy's effects on vgString to vgDeja in list order and returns the
    /// change. Additive effects add their value, others scale the running total by value percent,
    /// so order matters: 100 with +10 then +20 % gives 132 (delta 32), the reverse order gives 130.
    /// </summary>
    public float Politicas2DeltaVG(string vgString, float vgDeja)
    {

        float inicioVgDeja = vgDeja;
        foreach (politicaClase pol in InicSc.politicas)
        {
            if (pol.activate)
            {



                foreach (nextPolitica nex in pol.effects)
                {
                    if (nex.isVg)
                    {


                        if (nex.what == vgString)
                        {

                            if (nex.addition)
                            {
                               

                                vgDeja += nex.value;

                            }
                            else
                            {
                            
                                vgDeja = (vgDeja * (100 + nex.value) / 100);

                            }
                        }

                    }

                }
            }

        }

        return -inicioVgDeja + vgDeja;



    }

    /// <summary>
    /// Index of the policy whose codeName matches, or -1 after a console message.
    /// </summary>
    public int Politica2int(string polc)
    {
        int i = 0;
        foreach (politicaClase pol in InicSc.politicas)
        {
            if (pol.codeName == polc)
            {
                return i;
            }
            i++;
        }

        print("No se encontró la política " + polc);
        return -1;
    }

    /// <summary>
    /// Sums active policies' effects on resource vgString. Unlike Politicas2DeltaVG, percentages
    /// apply to the starting rate and do not compound: rate 50 with +5 and +10 % returns 5 + 5 =
    /// 10.
    /// </summary>
    public float Politicas2Recursos(string vgString, float vgDeja)
    {
        float inicioVgDeja = vgDeja;
        float devolver = 0;



        foreach (politicaClase pol in InicSc.politicas)
        {
            if (pol.activate)
            {

                foreach (nextPolitica nex in pol.effects)
                {
                    if (nex.isResource)
                    {


                        if (nex.what == vgString)
                        {

                            if (nex.addition)
                            {

                                devolver += nex.value;

                            }
                            else
                            {

                                devolver += (inicioVgDeja * nex.value / 100);

                            }

                  
                        }
                    }
                }
            }




        }

        return devolver;


    }

    /// <summary>
    /// Additive resource effects of one policy, read whether or not it is active; the starting
    /// vgDeja cancels out, so the result is the sum of those values.
    /// </summary>
    public float Politica2Recursos(int cualPolit, string vgString, float vgDeja)
    {
        float inicioVgDeja = vgDeja;
 


       

                foreach (nextPolitica nex in InicSc.politicas[cualPolit].effects)
                {
                    if (nex.isResource)
                    {


                        if (nex.what == vgString)
                        {

                            // un porcentaje no va aquí: lo aplica multiplicadorProduccion (SumaModificadorProduccionPolitica, ConsideraBonusProduccionRecursos)
                            if (nex.addition)
                            {

                                vgDeja += nex.value;

                            }

  

                        }
                    }
                }
            

        

        return -inicioVgDeja + vgDeja;


    }

    /// <summary>
    /// Adds (agrega true) or subtracts policy cual's additive bonus on the current rate of each
    /// resource that has an entry in misRecursosAcumulablesTasaBruta. Only fixed amounts are used,
    /// so adding then removing the same policy cancels exactly.
    /// </summary>
    public void AgregaPoliticaATasas(int cual, bool agrega)
    {

        float explosion;
        int multi;

        if (agrega) { multi = 1; } else { multi = -1; }

        // recorro los recursos acumulables, note que solo aquellos existentes en el país
        foreach (RecursosAcumulablesClass S in RecursosAcumulablesX)

        {

            if (misRecursosAcumulablesTasaBruta.ContainsKey(S))

           
            {

                explosion = Politica2Recursos(cual, S.nombreCodificado, misRecursosAcumulablesTasaBruta[S]);

                if (explosion != 0)
                {
                    misRecursosAcumulablesTasaX[S] += explosion * multi;

                }

            }



        }

    }

    /// <summary>
    /// Records in misOrigenesProductivos where each resource's rate comes from: key -1 holds the
    /// combined effect of all active policies, key -2 the total station output. Inner dictionaries
    /// are created on first use, and an entry is written only when its amount is not zero.
    /// </summary>
    public void AgregaPoliticaATasasOrigen()
    {

        float explosion;

        // recorro los recursos acumulables, note que solo aquellos existentes en el país
        foreach (RecursosAcumulablesClass S in RecursosAcumulablesX)

        {

            if (misRecursosAcumulablesTasaBruta.ContainsKey(S))

            {

                explosion = Politicas2Recursos(S.nombreCodificado, misRecursosAcumulablesTasaBruta[S]);

                if (explosion != 0)
                {
                    if (!misOrigenesProductivos.ContainsKey(S))
                    {
                        misOrigenesProductivos[S] = new Dictionary<int, float>();
                    }
                    misOrigenesProductivos[S][-1] = explosion;


                }

                explosion = Estaciones2Recursos(S.nombreCodificado);

                if (explosion != 0)
                {
                    if (!misOrigenesProductivos.ContainsKey(S))
                    {
                        misOrigenesProductivos[S] = new Dictionary<int, float>();
                    }
                    misOrigenesProductivos[S][-2] = explosion;


                }

            }



        }

    }


    /// <summary>
    /// Total of one resource over all stations' produce dictionaries, matched by nombreCodificado;
    /// a null produce adds nothing.
    /// </summary>
    float Estaciones2Recursos(string nombreRecurso)
    {

        float plum = 0;
        foreach (EstacionClase esta in estaciones)
        {
            if (esta.produce != null)
            {
                foreach (KeyValuePair<RecursosAcumulablesClass, float> kvp in esta.produce)
                {
                    if (kvp.Key.nombreCodificado == nombreRecurso)
                    {
                        plum += kvp.Value;
                    }

                }
            }
        }

        return plum;

    }



    /// <summary>
    /// Like Politicas2DeltaVG, but only for production effects aimed at building cidString and
    /// resource rec; additive and percentage effects compound in list order.
    /// </summary>
    public float Politicas2ProdConstruDelta(string cidString, string rec, float vgDeja)
    {

        float inicioVgDeja = vgDeja;
        foreach (politicaClase pol in InicSc.politicas)
        {
            if (pol.activate)
            {



                foreach (nextPolitica nex in pol.effects)
                {

                    if (nex.isBuilding)
                    {

                        if (nex.building == cidString)
                        {
                            if (nex.isProduction)
                            {

                            

                            if (nex.what == rec)
                            {
                               
                                if (nex.addition)
                                {

                                    vgDeja += nex.value;

                                }
                                else
                                {

                                    vgDeja = (vgDeja * (100 + nex.value) / 100);

                                }
                            }
                            }
                        }

                    }

                }
            }

        }

        return vgDeja-inicioVgDeja;



    }


    /// <summary>
    /// Applies policy cualPoli to building templates, or undoes it when agrega is false (s = -1).
    /// Production effects change the template's proAc and are collected in mini per building id and
    /// resource; extraction effects change cuantoExtrae and list the id in incrementos; variable
    /// effects change proVa. When production or extraction changed, the grid is scanned so placed
    /// buildings pick up the change.
    /// </summary>
    public void AgregaPoliticaAConstrus(int cualPoli, bool agrega)

    {
        int s = 1;
        if (!agrega) { s = -1; }
        // Los incrementos en la construcción


        Dictionary<int, Dictionary<RecursosAcumulablesClass, float>> mini = new Dictionary<int, Dictionary<RecursosAcumulablesClass, float>>();


        // Ids whose cuantoExtrae changed, to be re-extracted in the scan below.
        List<int> incrementos = new List<int>();




        politicaClase pol = InicSc.politicas[cualPoli];


            // Set by production and extraction effects only; variable effects leave it false, so
            // alone they reach no placed building through the scan.
            bool cambios = false;



            foreach (nextPolitica nex in pol.effects)
            {


                // Effects whose building name cidString2Constru cannot resolve are skipped.
                if (cidString2Constru(nex.building, true) != null)
                {



                    if (nex.isBuilding && nex.isProduction)
                    {

                        RecursosAcumulablesClass miRec = RecursosAcumulablesX[recursoAcumulableString2int(nex.what)];



                        // A delta of value × s is added to the template or stored as its first
                        // value, and the same delta accumulates in mini under the numeric id from
                        // cidString2int, which the scan compares with constru.cid.
                        if (nex.addition)
                        {


                            if (cidString2Constru(nex.building, true).proAc.ContainsKey(miRec))
                            {

                                cidString2Constru(nex.building, true).proAc[miRec] += nex.value * s;



                            }
                            else
                            {

                                cidString2Constru(nex.building, true).proAc[miRec] = nex.value * s;

                            }


                            int codigoReal = cidString2int(nex.building);


                            if (mini.ContainsKey(codigoReal))
                            {

                                if (mini[codigoReal].ContainsKey(miRec))
                                {

                                    mini[codigoReal][miRec] += nex.value * s;
                                    cambios = true;

                                }
                                else
                                {

                                    mini[codigoReal][miRec] = nex.value * s;
                                    cambios = true;

                                }
                            }
                            else
                            {

                                mini[codigoReal] = new Dictionary<RecursosAcumulablesClass, float>();
                                mini[codigoReal][miRec] = nex.value * s;
                                cambios = true;

                            }







                        }
                        else
                        {

                            // Percentage production effects only print this message and change
                            // nothing.
                            print("ERROR: Construcciones no se modifican porcentualmente");




                        }

                    }
                    else if (nex.isBuilding && nex.isExploitation)
                    {

                        if (nex.addition)
                        {
                            if (agrega)
                            {
                                cidString2Constru(nex.building, true).cuantoExtrae += nex.value;
                            }
                            else
                            {
                                cidString2Constru(nex.building, true).cuantoExtrae -= nex.value;
                            }
                        }
                        else
                        {
                            if (agrega)
                            {
                                // Percentage extraction is undone by the inverse factor: +25
                                // multiplies by 1.25 on adding and by 0.8 on removal, restoring
                                // the original amount.
                                cidString2Constru(nex.building, true).cuantoExtrae *= (1+(nex.value/100));
                            }
                            else
                            {
                                cidString2Constru(nex.building, true).cuantoExtrae *= (1/(1 + (nex.value / 100)));
                            }

                        }


                        // Aviso que debo reevaluar su producción real
                        incrementos.Add(cidString2Constru(nex.building, true).cid);
                        cambios = true;

                    }
                else if (nex.isBuilding && nex.isVariable)
                {


                        // Additive variable effects add value × s; percentage ones multiply by (1
                        // + value/100) or its inverse, but only when the template already has that
                        // variable.
                        VariablesLocalesClass miVarLocal = InicSc.string2variableLocal(VariablesLocalesX, nex.what);


                        if (nex.addition)
                        {


                            if (cidString2Constru(nex.building, true).proVa.ContainsKey(miVarLocal))
                            {

                                cidString2Constru(nex.building, true).proVa[miVarLocal] += nex.value * s;

                            }
                            else
                            {

                                cidString2Constru(nex.building, true).proVa[miVarLocal] = nex.value * s;

                            }

                        }
                        else
                        {

                            if (agrega)
                            {
                                if (cidString2Constru(nex.building, true).proVa.ContainsKey(miVarLocal))
                                {
                                    cidString2Constru(nex.building, true).proVa[miVarLocal] *= (1 + (nex.value / 100));
                                }


                            }
                            else
                            {
                                if (cidString2Constru(nex.building, true).proVa.ContainsKey(miVarLocal))
                                {
                                    cidString2Constru(nex.building, true).proVa[miVarLocal] *= (1 / (1 + (nex.value / 100)));

                                }

                            }
                            

                        }

                    }



                }

            }


        if (cambios)
        {

                // Necesito aplicar el cambio a todas las construcciones ya existentes
                for (int k = 0; k < L; k++)
                {
                    for (int l = 0; l < L; l++)
                    {


                        if (mapa[k, l].tipoEsc == TipoEscaque.construccion || mapa[k, l].tipoEsc == TipoEscaque.patio)
                        {



                        int ii; int jj;

                        // A patio cell resolves to its main cell through celdaLonko; a
                        // construction cell is its own main cell.
                        if (mapa[k, l].tipoEsc == TipoEscaque.patio)
                        {
                            ii = mapa[k, l].celdaLonko[0];
                            jj = mapa[k, l].celdaLonko[1];

                        }
                        else
                        {
                            ii = k;
                            jj = l;
                        }


                        // Patio cells of a building flagged porConstruccion are skipped; this test
                        // never applies to the main cell.
                        if (mapa[k, l].tipoEsc == TipoEscaque.patio && mapa[ii, jj].constru.porConstruccion)
                        {
                            continue;

                        }



                            // SumarRecursosX runs once per qualifying cell, so a building with
                            // patio cells adds its mini deltas once for the main cell and once per
                            // patio cell pointing to it.
                            if (mini.ContainsKey(mapa[ii, jj].constru.cid))

                            {
                            SumarRecursosX(mini[mapa[ii, jj].constru.cid], misRecursosAcumulablesTasaX, true, true);
                        }



                        }


                    // Extraction is refreshed only from construction cells, with the template's
                    // updated cuantoExtrae.
                    if (mapa[k, l].tipoEsc == TipoEscaque.construccion)
                    {
                        if (incrementos.Contains(mapa[k, l].constru.cid))
                        {
                            Coordenadas miCo = new Coordenadas(k, l);

                            ActualizaExtraccionNaturalezaExplotada(miCo, mapa[k, l].constru.cuantoExtrae);
                        }
                    }



                }
            }

        }
           
               


    }










}
