/*
 * Generates or reloads the map's water and natural resources, validates building placement, and
 * spawns pedestrians and cars on roads. CrearCuerposDeAgua either copies saved water masks or
 * builds rivers, seas, coasts and lakes from the options in DatosEternos.Instance, turning each
 * cell into an "agua" construction. AgregarRecursosEnMapaBiomas then fills the cells still marked
 * nada, either from a saved Game or by biome rules. TieneEspacio checks a footprint cell by cell
 * against map contents, coast and key state. PonerPeaton and PonerAuto both use
 * Direcciones2Direccion to choose a road heading before instantiating their prefabs.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;

public partial class Motor : MonoBehaviour {

    /// <summary>
    /// With agua given, cells are copied from the saved masks and the method returns; otherwise
    /// water is generated. Each water cell gets the same sequence: flags, tipoEsc = agua, a 1x1
    /// "agua" construction from CualAgua, a neighbour refresh, then emplazamiento cleared and
    /// miPaciencia zeroed.
    /// </summary>
    private void CrearCuerposDeAgua(bool[,] agua = null, bool[,] aguaSalada = null) {

        // Load path: aguaSalada is indexed at every water cell, so it must be a same-sized array
        // whenever agua is passed.
        if (agua != null) {
            // Cargar cuerpos de agua y ya.
            for(int i = 0; i < L; i++) {
                for(int j = 0; j < L; j++) {
                    if (agua[i, j]) {
                        mapa[i, j].aguaBase = true;
                        if (aguaSalada[i, j]) {mapa[i, j].aguaSalada = true;}
                        mapa[i, j].tipoEsc = TipoEscaque.agua;
                        int[] eleccion = CualAgua(i, j, ConstruccionesTodas[biomizarConstrus("agua", i, j)].noCod);
                        EmplazamientoClass figura = new EmplazamientoClass(eleccion[0], eleccion[1], 1, 1, 0, 0, 1, 1);

                        Construir(cidString2int("agua"), i, j, figura, false, true, false);
                        ActualizaAguasAdjyacentes(i, j);
                        mapa[i, j].emplazamiento = null;
                        mapa[i, j].miPaciencia = 0; // (Las construcciones aqui no tenian paciencia)
                    }
                }
            }

            return;
        }

        int grosorRio1, grosorRio2;
        // River widths below and above the centre column AguaL. rioElecto 0 or 4 and marElecto
        // above 2 give no river; the loop then breaks straight away.
        if (DatosEternos.Instance.rioElecto == 0 || DatosEternos.Instance.marElecto > 2 || DatosEternos.Instance.rioElecto == 4) {grosorRio1 = 0; grosorRio2 = 0;}
        else if (DatosEternos.Instance.rioElecto == 1) {grosorRio1 = 1; grosorRio2 = 2;}
        else if (DatosEternos.Instance.rioElecto == 2) {grosorRio1 = 3; grosorRio2 = 3;}
        else                                           {grosorRio1 = 7; grosorRio2 = 7;}


        int iInicioCostasRuleta = 0;
        int iFinCostasRuleta = L;
        bool grandesCostas = false;
        // With two large coasts, the rivers run through only one randomly chosen half of the rows.
        if (DatosEternos.Instance.marElecto == 2) {
            grandesCostas = true;
            if(UnityEngine.Random.value < 0.5f) {iFinCostasRuleta = L / 2; iInicioCostasRuleta = 0;} 
            else {iFinCostasRuleta = L; iInicioCostasRuleta = L / 2;}
        }

        int bancosCostas = 0;
        // Starting column of the first river, drawn from the middle half of the map; every river
        // starts again from this value.
        int AguaL = UnityEngine.Random.Range(L / 4, 3 * L / 4);
        int Aguaoriginal = AguaL;
        int DZoom = 0;
        int[] AguaLs = new int[L];

        // At most two passes. The second pass uses the narrower widths set just below and restarts
        // from Aguaoriginal.
        for(int rio = 0; rio <= 1; rio++) {
            if(grosorRio1 == 0) {break;}

            if (DatosEternos.Instance.rioElecto == 1 && rio == 1) {grosorRio1 = 1; grosorRio2 = 1;} // Dos riachuelos
            if (DatosEternos.Instance.rioElecto == 2 && rio == 1) {grosorRio1 = 1; grosorRio2 = 2;} // Biggie pero con el otro grosor
            if (DatosEternos.Instance.rioElecto == 3 && rio == 1) {grosorRio1 = 1; grosorRio2 = 2;} // Dos ríos

            if (rio > 0) {AguaL = Aguaoriginal;}
            for(int i = iInicioCostasRuleta; i < iFinCostasRuleta; i++) {
                // bancosCostas narrows the river towards the centre row. With width 3, it is 3 at
                // i = L/2, so the span collapses to nothing, and it reaches 0 from nine rows away
                // onwards. C# integer division truncates toward zero.
                if (grandesCostas) {bancosCostas = Mathf.Max(0, -Mathf.Abs(L / 2 - i) / 3 + Mathf.Max(grosorRio1, grosorRio2));}
                // Que el rio haga amago de unas ondulaciones
                if (UnityEngine.Random.Range(0, 100) < 20) {DZoom += UnityEngine.Random.Range(-1, 2);}
                // DZoom widens only the lower side, by 0 to 4 cells, as a small random wander. It
                // is forced to 0 wherever bancosCostas narrows the river.
                if (bancosCostas == 0) {DZoom = Mathf.Clamp(DZoom, 0, 4);}
                else {DZoom = 0;}
                if (rio == 0) {AguaLs[i] = AguaL;} // Guardar el camino del primer río.
                if (UnityEngine.Random.Range(0, 100) < 105) {AguaL += UnityEngine.Random.Range(-1, 2);}
                // Raw bounds for one row. With AguaL = 50, widths 1 and 2, and no banks or zoom,
                // they are 48 and 51, so columns 48–50 become water.
                for (int j = Limites(AguaL - grosorRio2 + bancosCostas - DZoom); j < Limites(AguaL + grosorRio1 - bancosCostas); j++) {
                    // Agua base, id 2
                    mapa[i, j].aguaBase = true;
                    mapa[i, j].tipoEsc = TipoEscaque.agua;

                    int[] eleccion = CualAgua(i, j, ConstruccionesTodas[biomizarConstrus("agua", i, j)].noCod);
                    EmplazamientoClass figura = new EmplazamientoClass(eleccion[0], eleccion[1], 1, 1, 0, 0, 1, 1);

                    Construir(cidString2int("agua"), i, j, figura, false, true, false);
                    ActualizaAguasAdjyacentes(i, j);
                    mapa[i, j].emplazamiento = null;
                    mapa[i, j].miPaciencia = 0; // (Las construcciones no tienen paciencia)

                    // Los ríos y mares salen limosos o con rocas
                    if (DatosEternos.Instance.biomaElecto == 1 && !DatosEternos.Instance.sinLimo) {
                        // Bioma muerto y es agua
                        for (int k = Limites(-2 + i); k <= Limites(i + 2 + 1); k++) {
                            // The window covers rows i-2 to i+3 and columns j-2 to j+3. Only cells
                            // whose bioma is 1 are switched to 20.
                            for (int l = Limites(-2 + j); l <= Limites(2 + j + 1); l++) {
                                // Solo en tierra
                                if (mapa[k, l].bioma == 1) {mapa[k, l].bioma = 20;}
                            }
                        }
                    }
                    // Cells whose base biome from InicSc.CalcularBioma is 52–55 are lowered to a
                    // tier based on distance to this water cell: distance 1 gives at most 51, up
                    // to distance 4, which gives at most 54. Distance 0 and distance 5 or more are
                    // unchanged.
                    if (DatosEternos.Instance.biomaElecto == 5) {
                        for (int k = Limites(-2 + i); k <= Limites(i + 2 + 1); k++) {
                            for (int l = Limites(-2 + j); l <= Limites(2 + j + 1); l++) {
                                // Mathf.Max over a one-element array yields that element, so this
                                // distance is the Manhattan sum |di|+|dj|.
                                int distacni = Mathf.Max(new int[] {Mathf.Abs(i - k) + Mathf.Abs(j - l)});
                                int bicho = InicSc.CalcularBioma(k, l, L, semilla);
                                if (bicho > 51 && bicho < 56) {
                                    if (distacni == 1) {mapa[k, l].bioma = Mathf.Min(51, mapa[k, l].bioma);}
                                    else if (distacni == 2) {mapa[k, l].bioma = Mathf.Min(52, mapa[k, l].bioma);}
                                    else if (distacni == 3) {mapa[k, l].bioma = Mathf.Min(53, mapa[k, l].bioma);}
                                    else if (distacni == 4) {mapa[k, l].bioma = Mathf.Min(54, mapa[k, l].bioma);}
                                }
                            }
                        }      
                    }

                }
            }
        }

        // Salt sea strip along the low-i edge. For each column j, rows from AguaL-30 up to AguaL
        // plus about a tenth of LReal become water.
        if (DatosEternos.Instance.marElecto == 1) {
            AguaL = 3; // Al lado izquieros
            grosorRio1 = (int)Mathf.Round(DatosEternos.Instance.LReal / 10); // 10% o un poco más
            grosorRio2 = 30;// En este caso da lo mismo

            for(int j = 0; j < L; j++) {
                for (int i = Limites(AguaL - grosorRio2); i < Limites(AguaL + grosorRio1); i++) {
                    // Mar salado
                    mapa[i, j].aguaBase = true;
                    mapa[i, j].aguaSalada = true;
                    mapa[i, j].tipoEsc = TipoEscaque.agua;

                    int[] eleccion = CualAgua(i, j, ConstruccionesTodas[biomizarConstrus("agua", i, j)].noCod);
                    EmplazamientoClass figura = new EmplazamientoClass(eleccion[0], eleccion[1], 1, 1, 0, 0, 1, 1);

                    Construir(cidString2int("agua"), i, j, figura, false, true, false);
                    ActualizaAguasAdjyacentes(i, j);
                    mapa[i, j].emplazamiento = null;
                    mapa[i, j].miPaciencia = 0; // (Las construcciones no tienen paciencia)
                
                    if(DatosEternos.Instance.biomaElecto == 5) {
                        for (int k = Limites(-2 + i); k <= Limites(i + 2 + 1); k++) {
                            for (int l = Limites(-2 + j); l <= Limites(2 + j + 1); l++) {
                                // Unlike the river case, this distance is the larger of the two
                                // axis offsets.
                                int distacni = Mathf.Max(Mathf.Abs(i - k), Mathf.Abs(j - l));
                                int bicho = InicSc.CalcularBioma(k, l, L, semilla);
                                if (bicho > 51 && bicho < 56) {
                                    if (distacni == 1) {mapa[k, l].bioma = Mathf.Min(51, mapa[k, l].bioma);}
                                    else if (distacni == 2) {mapa[k, l].bioma = Mathf.Min(52, mapa[k, l].bioma);}
                                    else if (distacni == 3) {mapa[k, l].bioma = Mathf.Min(53, mapa[k, l].bioma);}
                                    else if (distacni == 4) {mapa[k, l].bioma = Mathf.Min(54, mapa[k, l].bioma);}
                                }
                            }
                        }      
                    }
                }
                // Only draws 81–99 pass, so the shore shifts by -1, 0 or +1 in about 19% of
                // columns.
                if (UnityEngine.Random.Range(0, 100) > 80) {AguaL += UnityEngine.Random.Range(-1, 2);}
            }
        }

        // RÍO CON LÓBLE
        if (DatosEternos.Instance.rioElecto == 4) {
            // Perlin lakes: a noise value above 0.7 makes fresh lake water. The arguments are
            // passed as (j, i), so the lake lands on cell [j, i].
            for(int i = 0; i < L; i++) {
                for(int j = 0; j < L; j++) {
                    if (InicSc.Perlinazo(j, i, semilla + 50) > 0.7f) {
                        PonerAguaInicial(j, i, false, true);
                    }
                }
            }
        }

        float distanciaCenter = 6;
        float ppBase = 0.6f;
        // Island and coast layouts: salt water goes wherever the height from CalculaAltura is
        // below ppBase. marElecto 3 keeps the defaults of 6 and 0.6. Higher levels lower both,
        // which changes the shape the height field gives.
        if (DatosEternos.Instance.marElecto >= 3) {
            // Costa con isla
            if (DatosEternos.Instance.marElecto == 4) {distanciaCenter = 4.5f; ppBase = 0.55f;}
            if (DatosEternos.Instance.marElecto == 5) {distanciaCenter = 3;    ppBase = 0.52f;}
            if (DatosEternos.Instance.marElecto == 6) {distanciaCenter = 2;    ppBase = 0.43f;}
            if (DatosEternos.Instance.marElecto == 7) {distanciaCenter = 2;    ppBase = 0.42f;}
            
            for(int i = 0; i < L; i++) {
                for(int j = 0; j < L; j++) {
                    if (InicSc.CalculaAltura(i, j, L, semilla, distanciaCenter) < ppBase) {
                        PonerAguaInicial(i, j, true);
                    }
                }
            }
        }

        // value is a land threshold. It is 1 inside the inner square and 0 beyond distancia2 from
        // the centre, ramps linearly between the two, and is the product of both ramps in the
        // corners. With L = 100 (47 and 37), distances 42 and 10 give value (47-42)/10 = 0.5. A
        // cell becomes salt water when its height exceeds value.
        if (DatosEternos.Instance.marElecto == 2) {
            // Dos costas grandes.
            int distancia2 = L / 2 - 3;
            int distancia3 = L / 2 - 13;
            for(int i = 0; i < L; i++) {
                for(int j = 0; j < L; j++) {
                    float value;
                    // Cells already made water by a river are skipped.
                    if (!mapa[i, j].aguaBase) {
                        int distanciaX = Mathf.Abs(i - L / 2);
                        int distanciaY = Mathf.Abs(j - L / 2);
                        if (distanciaX > distancia2 || distanciaY > distancia2) {value = 0;}
                        else if (distanciaX > distancia3 && distanciaY > distancia3) {value = ((float)(distancia2 - distanciaX) * (distancia2 - distanciaY)) / ((distancia2 - distancia3) * (distancia2 - distancia3));}
                        else if (distanciaX > distancia3) {value = (float)(distancia2 - distanciaX) / (distancia2 - distancia3);}
                        else if (distanciaY > distancia3) {value = (float)(distancia2 - distanciaY) / (distancia2 - distancia3);}
                        else {value = 1;}
                        if (InicSc.CalculaAltura(i, j, L, semilla, 4) > value) {PonerAguaInicial(i, j, true);}
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// lago = true leaves aguaBase false, so lakes are water tiles without the aguaBase flag that
    /// rivers and seas carry. tipoEsc is set to agua again after Construir and the neighbour
    /// refresh, so the cell ends as water whatever those calls left. Unlike the inline loops,
    /// emplazamiento is not cleared here.
    /// </summary>
    private void PonerAguaInicial(int i, int j, bool salada, bool lago = false) {
        if (lago) {mapa[i, j].aguaBase = false;}
        else      {mapa[i, j].aguaBase = true;}
        mapa[i, j].aguaSalada = salada;
        mapa[i, j].tipoEsc = TipoEscaque.agua;

        int[] eleccion = CualAgua(i, j, ConstruccionesTodas[biomizarConstrus("agua", i, j)].noCod);
        EmplazamientoClass figura = new EmplazamientoClass(eleccion[0], eleccion[1], 1, 1, 0, 0, 1, 1);

        Construir(cidString2int("agua"), i, j, figura, false, true, false);
        ActualizaAguasAdjyacentes(i, j);
        mapa[i, j].tipoEsc = TipoEscaque.agua;
        mapa[i, j].miPaciencia = 0; // (Las construcciones no tienen paciencia)
    }

    /// <summary>
    /// The maps built first group tapizar resources by biome, as parallel lists of names and
    /// weights in the same order for EligeTapiz. A saved game restores resources and returns.
    /// Otherwise the passes run in this order: clustered resources, biome carpets, per-cell chance
    /// resources, then the biome background. Each later pass only touches cells still nada.
    /// </summary>
    private void AgregarRecursosEnMapaBiomas(Game juegoCargar = null) {


        // INICIALIZAR TAPIZS
        Dictionary<int, List<string>> BiomaTapiz = new Dictionary<int, List<string>>();
        Dictionary<int, List<float>> BiomaTapizF = new Dictionary<int, List<float>>();
        foreach (RecursosClass recurso in RecursosTodos) {
            if (recurso.tapizar) {
                if (!BiomaTapiz.ContainsKey(recurso.bioma)) {
                    BiomaTapiz[recurso.bioma] = new List<string>();
                    BiomaTapizF[recurso.bioma] = new List<float>();
                }

                BiomaTapiz[recurso.bioma].Add(recurso.nombreCodigo);
                BiomaTapizF[recurso.bioma].Add(recurso.valorFrecuencia1);
            }
        }

        if (juegoCargar != null) {
            // Cargar agua? ya se hizo al crear cuerpos de agua (en este caso)
            // Cargar recursos
            for(int i = 0; i < L; i++) {
                for(int j = 0; j < L; j++) {
                    // Water cells are skipped because CrearCuerposDeAgua already rebuilt them from
                    // the same save. An empty saved name means the cell gets PonerNada.
                    if (!juegoCargar.agua[i, j]) {
                        if (juegoCargar.recursoCargar[i, j] != "") {
                            PonerRecurso(juegoCargar.recursoCargar[i, j], i, j);
                            mapa[i, j].recurso.cantidad = juegoCargar.qrecursoCargar[i, j];
                        }
                        else {
                            PonerNada(i, j);
                        }
                    }
                }
            }

            return;
        }



        // COLOCAR RECURSOS INDIVIDUALES EN BIOMAS
        foreach (RecursosClass recurso in RecursosTodos) {
            // Clustered resources: valorFrecuencia1 is the number of clusters and valorFrecuencia2
            // the cells per cluster. The map-size bonus of +1 from L 120 and +2 from L 240 is
            // written back into the resource entry.
            if (!recurso.frecuenteOBolas) {
                if (L >= 240)   {recurso.valorFrecuencia1 += 2;}
                else if (L >=120)  {recurso.valorFrecuencia1 += 1;}

                // Resources with no cluster size place nothing, although their count was already
                // raised.
                if (recurso.valorFrecuencia2 == 0) {continue;}
                for(int i = 0; i < recurso.valorFrecuencia1; i++) {

                    // GENERAR COORDENADAS Y SIMILARES
                    int i2 = UnityEngine.Random.Range(2, L - 2);
                    int j2 = UnityEngine.Random.Range(2, L - 2);
                    int tries = 0;
                    bool pudo = true;
                    while (mapa[i2, j2].tipoEsc != TipoEscaque.nada || (recurso.bioma != 0 && mapa[i2, j2].bioma != recurso.bioma)) {
                        i2 = UnityEngine.Random.Range(2, L - 2);
                        j2 = UnityEngine.Random.Range(2, L - 2);
                        tries++;
                        // After 500 failed draws the cluster is dropped and the name is printed.
                        if (tries > 500) {pudo = false;
                            UnityEngine.MonoBehaviour.print("No encontré la wea " + recurso.nombreCodigo);
                        break;}
                    }
                    if (pudo) {
                        // BOLAS
                        PonerRecurso(recurso.nombreCodigo, i2, j2);

                        pudo = true;
                        // Each extra cell takes a random step of up to one cell on each axis from
                        // the last placed one. Twenty failed steps end this cluster early.
                        for (int bolita = 0; bolita < recurso.valorFrecuencia2 - 1; bolita++) {
                            i2 = Limites(i2 + UnityEngine.Random.Range(-1, 2));
                            j2 = Limites(j2 + UnityEngine.Random.Range(-1, 2));
                            tries = 0;
                            while (mapa[i2, j2].tipoEsc != TipoEscaque.nada || (recurso.bioma != 0 && mapa[i2, j2].bioma != recurso.bioma)) {
                                i2 = Limites(i2 + UnityEngine.Random.Range(-1, 2));
                                j2 = Limites(j2 + UnityEngine.Random.Range(-1, 2));
                                tries++;
                                if (tries > 20) {pudo = false; break;}
                            }
                            if (!pudo) {break;}
                            PonerRecurso(recurso.nombreCodigo, i2, j2);
                        }
                    }
                }
            }
        }
        // COLOCAR TAPICES
        for(int i = 0; i < L; i++) {
            for(int j = 0; j < L; j++) {
                // Every empty cell whose biome has carpet resources gets one of them, picked by
                // weight.
                if (BiomaTapiz.ContainsKey(mapa[i, j].bioma) && mapa[i, j].tipoEsc == TipoEscaque.nada) {
                    PonerRecurso(EligeTapiz(BiomaTapiz[mapa[i, j].bioma], BiomaTapizF[mapa[i, j].bioma]), i, j);
                }
            }
        }
        for(int i = 0; i < L; i++) {
            for(int j = 0; j < L; j++) {
                foreach (RecursosClass recurso in RecursosTodos) {
                    // Here valorFrecuencia1 acts as a per-cell probability, for example 0.05 for a
                    // 5% chance per empty cell of that biome.
                    if (mapa[i, j].tipoEsc == TipoEscaque.nada && recurso.frecuenteOBolas && (mapa[i, j].bioma == recurso.bioma && UnityEngine.Random.value < recurso.valorFrecuencia1)) {
                        PonerRecurso(recurso.nombreCodigo, i, j);
                    }
                }
            }
        }

        // COLOCAR FONDO (antes era con rocas)
        for(int i = 0; i < L; i++) {
            for(int j = 0; j < L; j++) {
                foreach (RecursosClass recurso in RecursosTodos) {
                    // Only the first fondo resource listed for the biome is used.
                    if (mapa[i, j].tipoEsc == TipoEscaque.nada && recurso.fondo && mapa[i, j].bioma == recurso.bioma) {
                        PonerRecurso(recurso.nombreCodigo, i, j);
                        break;
                        // Lo encontró
                    }
                }
            }
        }
    }

    /// <summary>
    /// Weighted roulette over parallel lists. With weights {1, 3}, the sum is 4; a draw of 2.5
    /// passes 1 and stops at 4, giving the second name. "erroc" is returned only when no running
    /// total reaches the draw, for example with empty lists.
    /// </summary>
    public string EligeTapiz(List<string> quais, List<float> freqc) {
        float sumitaTotal = freqc.Sum();
        float randum = UnityEngine.Random.Range(0, sumitaTotal); // Algun(os) nivel(es) obtenerán este valor
        float counter = 0; // Acumular este para para cada row "luego" del ID 1
        int n = 0;
        foreach (float row in freqc) {
            counter += row;
            if (randum <= counter) {
                return quais[n];
            }
            n++;
        }


        return "erroc";
    }

    /// <summary>
    /// Lists the cells of a footprint starting at (i, j): patioX cells along i and patioZ along j,
    /// with the upper ends passed through LimitesExt. A null figura means the single cell (i, j).
    /// </summary>
    public List<int[]> EscaquesAfectados(int i, int j, EmplazamientoClass figura) {
        List<int[]> todos = new List<int[]>();
        if (figura == null) {
            todos.Add(new int[] {i, j});
        }
        else {
            for(int k = i; k < LimitesExt(figura.patioX + i); k++) {
                for(int l = j; l < LimitesExt(figura.patioZ + j); l++) {
                    todos.Add(new int[] {k, l});
                }
            }
        }

        return todos;
    }

    /// <summary>
    /// Same as EscaquesAfectados but with raw ends, so cells past the map can appear. TieneEspacio
    /// relies on this to reject footprints that stick out.
    /// </summary>
    public List<int[]> EscaquesAfectadosSinLimites(int i, int j, EmplazamientoClass figura) {
        List<int[]> todos = new List<int[]>();
        if (figura == null) {
            todos.Add(new int[] {i, j});
        }
        else {
            for(int k = i; k < figura.patioX + i; k++) {
                for(int l = j; l < figura.patioZ + j; l++) {
                    todos.Add(new int[] {k, l});
                }
            }
        }

        return todos;
    }

    /// <summary>
    /// Checks each footprint cell in turn and returns on the first rejection. actualizando lets the
    /// anchor cell (i, j) itself be occupied, for rebuilding in place.
    /// </summary>
    public bool TieneEspacio(int cidInt, int i, int j, EmplazamientoClass figura, bool actualizando) {
        // Las construcciones en la naturaleza se destruyen sus recursos. Pero no aqui

        List<int[]> todos = EscaquesAfectadosSinLimites(i, j, figura);

        foreach(int[] escaque in todos) {
            // Any footprint cell for which Fuera is true rejects the whole placement.
            if (Fuera(escaque[0], escaque[1])) {return false;}

            //### Distintos estados
            // Normal
            bool nada = mapa[escaque[0], escaque[1]].tipoEsc == TipoEscaque.nada;
            // Con algo abajo
            bool sobrecarga = false;
            bool puedeDestruir = false;
            bool falsoLibre = false;
            // A maritime construction already on the cell blocks the override key below.
            bool sobreMaritima = mapa[escaque[0], escaque[1]].tipoEsc == TipoEscaque.construccion && mapa[escaque[0], escaque[1]].constru.maritime > 0;
            // For occupied cells, ijPatio2ijLonko gives the cell whose construction owns this one.
            // Overbuilding (sobrecarga) is allowed on that construction or on a road when the new
            // type lists its noCod in reemplaza, or when the sobreconstru key is held and the cell
            // is not maritime.
            if (mapa[escaque[0], escaque[1]].tipoEsc == TipoEscaque.construccion || mapa[escaque[0], escaque[1]].tipoEsc == TipoEscaque.patio  || mapa[escaque[0], escaque[1]].tipoEsc == TipoEscaque.camino || mapa[escaque[0], escaque[1]].tipoEsc == TipoEscaque.naturaleza) {
                int[] lonko = ijPatio2ijLonko(escaque[0], escaque[1]);
                puedeDestruir = (mapa[escaque[0], escaque[1]].tipoEsc == TipoEscaque.naturaleza && !RecursosTodos[recursoString2int(mapa[escaque[0], escaque[1]].recurso.nombreCodigo)].indestructible);
                sobrecarga = (mapa[lonko[0], lonko[1]].tipoEsc == TipoEscaque.construccion || mapa[escaque[0], escaque[1]].tipoEsc == TipoEscaque.camino) && (ConstruccionesTodas[cidInt].reemplaza.Contains(mapa[lonko[0], lonko[1]].constru.noCod) || (Input.GetKey(GameManager.GM.sobreconstru) && !sobreMaritima));
                // Detectar entre tierra natural y algo natural destructible
                puedeDestruir = puedeDestruir && (UnityEngine.Input.GetKey(GameManager.GM.sobreconstru) || ConstruccionesTodas[cidInt].esCamino || ConstruccionesTodas[cidInt].isRail); // Se permite construir si se presiona la tecla ese, o si es una construccion de camino o de ferrocarril. Es raro pero diferente
                // An indestructible building can never go over a construction or road, even where
                // overbuilding would otherwise allow it.
                falsoLibre = (mapa[lonko[0], lonko[1]].tipoEsc == TipoEscaque.construccion || mapa[escaque[0], escaque[1]].tipoEsc == TipoEscaque.camino) && ConstruccionesTodas[cidInt].indestructible;
                sobrecarga |= puedeDestruir;
            }


            ///### Distintas compatibidalidades
            // Clima
            bool marino = mapa[escaque[0], escaque[1]].aguaSalada;
            bool rioso = mapa[escaque[0], escaque[1]].aguaBase && !mapa[escaque[0], escaque[1]].aguaSalada;
            bool esMaritimo = ConstruccionesTodas[cidInt].maritime > 0;
            bool quiereRios = ConstruccionesTodas[cidInt].riverside;
            
            // Maritime buildings need salt water unless they are riverside. Riverside buildings
            // need fresh aguaBase water.
            bool cumpleCosta = (esMaritimo && marino && !quiereRios) || (quiereRios && rioso);

            if (falsoLibre) {return false;}
            if (esMaritimo && !cumpleCosta) {return false;}
            // For a maritime building, the first footprint cell that is not a construction decides
            // the result: true if land lies within its maritime distance, else false. Later cells
            // are not checked.
            if (esMaritimo && mapa[escaque[0], escaque[1]].tipoEsc != TipoEscaque.construccion) {
            if(HayTierraADistancia(escaque[0], escaque[1], ConstruccionesTodas[cidInt].maritime) && cumpleCosta) {return true;}
            return false;}

            // Puente wea (submarino)

            bool aguaPuente = mapa[escaque[0], escaque[1]].tipoEsc == TipoEscaque.agua && ConstruccionesTodas[cidInt].esPuente;

            // An occupied cell that cannot be overbuilt fails, unless it is the anchor during an
            // update. Bridges may sit on water tiles.
            if (!nada && !sobrecarga && !aguaPuente) {
                if (!actualizando || escaque[0] != i || escaque[1] != j) {
                    if (actualizando) {print("Estoy construyendo en " + i + ", " + j + " pero algo me webea en " + escaque[0] + ", " + escaque[1]);}
                    return false;
                }
            }
            // Non-maritime buildings are kept off aguaBase cells unless they are bridges over
            // water.
            if (!esMaritimo && mapa[escaque[0], escaque[1]].aguaBase && !aguaPuente) {return false;}
        }
        return true;
    }

    /// <summary>
    /// dirs holds four 0/1 flags: +j, -j, +i, -i. With derechoSiempre, a free +j is returned on
    /// draws 4–9, which is 60% of the time. Index 3 is counted only when none of the first three is
    /// free. It returns -1 when nothing is free.
    /// </summary>
    public int Direcciones2Direccion(int[] dirs, bool derechoSiempre=false) {
        // No se puede dar vuelta atras

        // Manda el de la derecha
        if (derechoSiempre && dirs[0] == 1 && UnityEngine.Random.Range(0, 10) > 3) {return 0;
        }

        int sumado = 0;
        // Example: {1,0,1,1} sums to 2 and ignores index 3, so the draw is 0 or 1. That returns
        // index 0 or 2, because the count below meets those first.
        for (int i = 0; i < 4; i++) {
            if (i == 3 && sumado > 0) {break;} // Se puede retroceder por ningun motivo
            sumado += dirs[i];
        }

        int dadito = UnityEngine.Random.Range(0, sumado);
        sumado = 0;
        for (int i = 0; i < 4; i++) {
            if (dirs[i] == 1)             {
                if (sumado == dadito) {return i;}
                else {sumado++;}
            }
        }

        return -1;
    }


    /// <summary>
    /// Only spawns on road cells. The heading comes from adjacent road cells, and the pedestrian is
    /// offset sideways by ZOOMITA from the cell centre.
    /// </summary>
    public void PonerPeaton(int cidInt, int i, int j) {
        if (!verPeatones) {return;}
        
        float ZOOMITA = 1.7f;
        if (mapa[i, j].tipoEsc == TipoEscaque.camino) {
            int[] Direccionis = new int[4];
            
            // Buscando caminitos
            if (mapa[i, Limites(j + 1)].tipoEsc == TipoEscaque.camino && !Fuera(i, j + 1))          {Direccionis[0] = 1;}
            if (mapa[i, Limites(j - 1)].tipoEsc == TipoEscaque.camino && !Fuera(i, j - 1))          {Direccionis[1] = 1;}
            if (mapa[Limites(i + 1), j].tipoEsc == TipoEscaque.camino && !Fuera(i + 1, j))          {Direccionis[2] = 1;}
            if (mapa[Limites(i - 1), j].tipoEsc == TipoEscaque.camino && !Fuera(i - 1, j))          {Direccionis[3] = 1;}
            

            int Direccion = Direcciones2Direccion(Direccionis, false);


            float rotacion;
            float ofsetX;
            float ofsetZ;
            int dirRealX;
            int dirRealZ;

            // Heading 0 moves along +z (j+1), 1 along -z, 2 along +x (i+1) and 3 along -x. The
            // lateral offset puts it on one side of the road.
            if (Direccion == 0) {
                rotacion = 180; ofsetX = ZOOMITA; ofsetZ = 0;
                dirRealX = 0; dirRealZ = 1;
            }
            else if (Direccion == 1) {
                rotacion = 0; ofsetX = -ZOOMITA; ofsetZ = 0;
                dirRealX = 0; dirRealZ = -1;
            }
            else if (Direccion == 2) {
                rotacion = -90; ofsetX = 0; ofsetZ = -ZOOMITA;
                dirRealX = 1; dirRealZ = 0;
            }
            else if (Direccion == 3) {
                rotacion = 90; ofsetX = 0; ofsetZ = ZOOMITA;
                dirRealX = -1; dirRealZ =0;
            }
            else {
                print("ERROR: No sé en qué dirección poner el auto");
                return;
            }

            // Poner pix peaton
            GameObject miPeaton = Instantiate(ControlSc.pedestrians[cidInt], new Vector3(itox(i) + ofsetX, 0.1f, itox(j) + ofsetZ), Quaternion.Euler(0, rotacion+180, 0));
            miPeaton.GetComponent<peaton>().MotorSc = GetComponent<Motor>();
            miPeaton.GetComponent<peaton>().dirx = dirRealX;
            miPeaton.GetComponent<peaton>().dirz = dirRealZ;
            // posi and posj are the next cell, and target is one escala unit ahead in world space.
            miPeaton.GetComponent<peaton>().posi = i + dirRealX;
            miPeaton.GetComponent<peaton>().posj = j + dirRealZ;
            miPeaton.GetComponent<peaton>().giro = false;
            miPeaton.GetComponent<peaton>().target = new Vector3(miPeaton.transform.position.x + dirRealX * escala, miPeaton.transform.position.y, miPeaton.transform.position.z + dirRealZ * escala);
        }
    }

    /// <summary>
    /// A car requested on a non-road cell is first moved onto an adjacent road. tMod is how far the
    /// +j/+i probes reach, so a larger source footprint can look past its own far edge. If no road
    /// is found, nothing spawns.
    /// </summary>
    public void PonerAuto(int cidInt, int i, int j, int tMod=1) {
        if (!verAutos) {return;}

        int[] Direccionis = new int[4];

        // COMO HAS ROTARRRN LOS AUTOS
        // * modelos 16, 1, 2, 3, 4, 13
        // * modelos 7, 8, 10, 11
        // * modelos 5, 6 (no includo el 9: grúa)
        // * modelos 12, 14

        int Direccion;
        
        if (mapa[i, j].tipoEsc != TipoEscaque.camino) {
            if (mapa[i, Limites(j + tMod)].tipoEsc == TipoEscaque.camino && !Fuera(i, Limites(j + tMod)))          {Direccionis[0] = 1;}
            if (mapa[i, Limites(j - 1)].tipoEsc == TipoEscaque.camino && !Fuera(i, Limites(j - 1)))          {Direccionis[1] = 1;}
            if (mapa[Limites(i + tMod), j].tipoEsc == TipoEscaque.camino && !Fuera(Limites(i + tMod), j))          {Direccionis[2] = 1;}
            if (mapa[Limites(i - 1), j].tipoEsc == TipoEscaque.camino && !Fuera(Limites(i - 1), j))          {Direccionis[3] = 1;}
            
            Direccion = Direcciones2Direccion(Direccionis, false);

            // Transladando al centro
            if (Direccion == 0)      {j = j + tMod;}
            else if (Direccion == 1) {j = j - 1;}
            else if (Direccion == 2) {i = i + tMod;}
            else if (Direccion == 3) {i = i - 1;}

            if (Direccion == -1) {return;}
        }
        // Flags are reset so the heading is chosen afresh from the road cell's own neighbours.
        Direccionis = new int[4];
        // Buscando caminitos
        if (mapa[i, Limites(j + 1)].tipoEsc == TipoEscaque.camino && !Fuera(i, j + 1))          {Direccionis[0] = 1;}
        if (mapa[i, Limites(j - 1)].tipoEsc == TipoEscaque.camino && !Fuera(i, j - 1))          {Direccionis[1] = 1;}
        if (mapa[Limites(i + 1), j].tipoEsc == TipoEscaque.camino && !Fuera(i + 1, j))          {Direccionis[2] = 1;}
        if (mapa[Limites(i - 1), j].tipoEsc == TipoEscaque.camino && !Fuera(i - 1, j))          {Direccionis[3] = 1;}

        Direccion = Direcciones2Direccion(Direccionis, false);

        float rotacion;
        float ofsetX;
        float ofsetZ;
        int dirRealX;
        int dirRealZ;

        if (Direccion == 0) {
            rotacion = 180; ofsetX = 0.62f; ofsetZ = 0;
            dirRealX = 0; dirRealZ = 1;
        }
        else if (Direccion == 1) {
            rotacion = 0; ofsetX = -0.62f; ofsetZ = 0;
            dirRealX = 0; dirRealZ = -1;
        }
        else if (Direccion == 2) {
            rotacion = -90; ofsetX = 0; ofsetZ = -0.62f;
            dirRealX = 1; dirRealZ = 0;
        }
        else if (Direccion == 3) {
            rotacion = 90; ofsetX = 0; ofsetZ = 0.62f;
            dirRealX = -1; dirRealZ=0;
        }
        else {
            return;
        }

        // The car is built in two parts: a VehiculoObj controller and the model from Figuras3D as
        // its child, both at the same position and rotation.
        EmplazamientoClass autoCito = cid2figuraX(ConstruccionesTodas[cidInt].noCod, i, j, false, true);
        GameObject miCarroT = Instantiate(VehiculoObj, new Vector3(itox(i) + ofsetX, -0.02f * escala, itox(j) + ofsetZ), Quaternion.Euler(0, rotacion, 0));
        GameObject miCarroC = Instantiate(Figuras3D[autoCito.figura], new Vector3(itox(i) + ofsetX, -0.02f * escala, itox(j) + ofsetZ), Quaternion.Euler(0, rotacion, 0));
        float multi = 1;
        // Prefabs whose x scale has a magnitude of exactly 1 or 1.2 are enlarged tenfold, to 0.7
        // instead of 0.07.
        if (Mathf.Abs(Figuras3D[autoCito.figura].transform.localScale.x) == 1.2f || Mathf.Abs(Figuras3D[autoCito.figura].transform.localScale.x) == 1f) {multi = 10;}
        miCarroC.transform.localScale = new Vector3(0.07f, 0.07f, 0.07f) * multi;

        miCarroC.transform.parent = miCarroT.transform;
        miCarroT.GetComponent<Vehiculo>().MotorSc = GetComponent<Motor>();
        miCarroT.GetComponent<Vehiculo>().dirx = dirRealX;
        miCarroT.GetComponent<Vehiculo>().dirz = dirRealZ;
        miCarroT.GetComponent<Vehiculo>().posi = i + dirRealX;
        miCarroT.GetComponent<Vehiculo>().posj = j + dirRealZ;
        miCarroT.GetComponent<Vehiculo>().giro = false;
        miCarroT.GetComponent<Vehiculo>().tipo = "auto";
        miCarroT.GetComponent<Vehiculo>().target = new Vector3(miCarroC.transform.position.x + dirRealX * escala, miCarroC.transform.position.y, miCarroC.transform.position.z + dirRealZ * escala);
        // Headlight and tail-light meshes exist only for models listed in figura2luces or
        // figura2lucesRojas. They follow the car as children and show only while noche is true.
        if (figura2luces.ContainsKey(autoCito.figura)) {
            GameObject AutoLightsito = Instantiate(Figuras3D[figura2luces[autoCito.figura]], miCarroC.transform.position, Quaternion.Euler(0, rotacion, 0));
            AutoLightsito.transform.localScale = new Vector3(0.07f, 0.07f, 0.07f) * multi;
            AutoLightsito.transform.parent = miCarroC.transform;
            AutoLightsito.GetComponent<MeshRenderer>().enabled = noche;
        }
        if (figura2lucesRojas.ContainsKey(autoCito.figura)) {
            GameObject AutoLightsito = Instantiate(Figuras3D[figura2lucesRojas[autoCito.figura]], miCarroC.transform.position, Quaternion.Euler(0, rotacion, 0));
            AutoLightsito.transform.localScale = new Vector3(0.07f, 0.07f, 0.07f) * multi;
            AutoLightsito.transform.parent = miCarroC.transform;
            AutoLightsito.GetComponent<MeshRenderer>().enabled = noche;
        }
    }

    /// <summary>
    /// Scans the station footprint plus a one-cell ring, in row order, and returns the first cell
    /// where EsRiel is true, or null. mapa[i, j].emplazamiento must be set.
    /// </summary>
    public int[] RielAdyacenteEstacion(int i, int j) {
        EmplazamientoClass esta = mapa[i, j].emplazamiento;
        for (int k = i - 1; k < LimitesExt(esta.patioX + i + 1); k++) {
            for (int l = j - 1; l < LimitesExt(esta.patioZ + j + 1); l++) {
                if (EsRiel(k, l)) {
                    return new int[] {k, l};
                }
            }
        }

        return null; // No encontró
    }
}
