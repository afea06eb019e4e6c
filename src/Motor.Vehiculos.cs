/*
 * Spawns the moving units of the map: multi-car trains and single-unit vehicles at stations, boats
 * beside water, and aircraft. It also holds the helpers that pick their cargo type, measure car
 * length, swap a construction id for a biome-specific variant, sync policies with buildings, and
 * paint resources or water with an editor brush. Rail spawns first move to the rail cell next to
 * the station, read which neighbouring cells are rail to pick a heading, then take the nearest
 * station. That station's nearby buildings and population weight a random cargo choice, which
 * selects the car models. Every spawned unit gets a back-reference to this Motor and the shared
 * `escala`, `noche` and light tables.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using static UnityEngine.EventSystems.EventTrigger;

public partial class Motor : MonoBehaviour {

    /// <summary>
    /// Builds a whole train at station cell (i, j): a locomotive plus wagons, each a `TrenObj`
    /// holder with its 3D model parented under it. Returns false when no rail cell touches the
    /// station or no usable heading is found, and true otherwise. `tMod` is not read here.
    /// </summary>
    public bool PonerTren(int cidInt, int i, int j, int tMod = 1)
    {
        // With vehicle display off, the method reports success without spawning anything, so
        // callers treat it like a placed train.
        if (!verAutos)
        {
            return true;
        }
        int[] adys = new int[4];

        // Ahora habrá que mirar de nuevo los alrededores y ver la estación más cercana. En esta estación compararemos los 
        // diferentes edificios cercanos. Los que sean "mail", "minable", etc, aumentarán la probabilidad de que el siguiente camión
        // que sale sea de ese tipo.

        int d;
        // From here on, i and j refer to the rail cell returned here, not to the station cell
        // passed in.
        int[] ady = RielAdyacenteEstacion(i, j);
        if (ady == null)
        {
            return false;
        }
        else
        {
            i = ady[0];
            j = ady[1];
        }
        adys = new int[4];

        // Neighbour flags in a fixed order: 0 = (i, j+1), 1 = (i, j-1), 2 = (i+1, j), 3 = (i-1,
        // j). The branches below read `d` in that same order.
        if (EsRiel(i, Limites(j + 1)) && !Fuera(i, j + 1))
        { adys[0] = 1; };
        if (EsRiel(i, Limites(j - 1)) && !Fuera(i, j - 1))
        { adys[1] = 1; };
        if (EsRiel(Limites(i + 1), j) && !Fuera(i + 1, j))
        { adys[2] = 1; };
        if (EsRiel(Limites(i - 1), j) && !Fuera(i - 1, j))
        { adys[3] = 1; };
        d = Direcciones2Direccion(adys, false);

        float rota;
        float offset = 0.98f;
        float fx;
        float fz;
        int dx;
        int dz;
        // Each heading sets a yaw, a side offset of 0.98 across the track and a unit step. For
        // example, d = 0 means travel toward +z (dz = 1) with a +x side offset. Any value other
        // than 0 to 3 aborts before any state is touched.
        if (d == 0)
        {
            rota = 180f; fx = offset; fz = 0f; dx = 0; dz = 1;
        }
        else if (d == 1)
        {
            rota = 0; fx = -offset; fz = 0f; dx = 0; dz = -1;
        }
        else if (d == 2)
        {
            rota = -90f; fx = 0f; fz = -offset; dx = 1; dz = 0;
        }
        else if (d == 3)
        {
            rota = 90; fx = 0f; fz = offset; dx = -1; dz = 0;
        }
        else
        {
            return false;
        }
        // Turns every yaw half a turn, so d = 0 ends at 360, which is the same as 0, and d = 2
        // ends at 90.
        rota += 180;

        GameObject firstMaquina = null;
        float currentLenght = 0;
        string elcodigo;

        // The chosen station is marked as having a train, and every car stores it in `miEstacion`.
        // The station's cargo mix also sets `laBandera`, the type used for all wagons after the
        // locomotive.
        EstacionClase laEstacion = SeleccionaEstacionMasCercana(i, j);
        laEstacion.tieneTren = true;

        string laBandera = QueTipoDeCarro(laEstacion);

        trenesActivos++;
        GameObject firstVagon = null;

        float ponL = 0.0f;
        string categoria = "_any_";
        int nivel = laEstacion.nivel;
        // `Random.Range` with int bounds excludes the maximum, so this adds 0 or 1. A level-2
        // station therefore gets 5 or 6 units, the locomotive included.
        int maxVagones = 3 + laEstacion.nivel + UnityEngine.Random.Range(0, 2);
        // With a chosen biome, about 1 in 20 trains asks for that biome's category and is forced
        // to carry passengers, whatever the station's weights said.
        if (DatosEternos.Instance.biomaElecto > 0)
        {
            if (UnityEngine.Random.value < 0.05f)
            {
                categoria = "bioma" + DatosEternos.Instance.biomaElecto.ToString();
                laBandera = "passenger";
            }
        }
        // Unit 0 always asks for a "locomotive" model. Later units ask for the cargo type chosen
        // above, in the category fixed by the units before them.
        for (int ii = 0; ii < maxVagones; ii++)
        {
            if (ii == 0)
            {
                elcodigo = "locomotive";
            }
            else
            {
                elcodigo = laBandera;
            }
            GameObject e;
            EmplazamientoClass trenn = cid2figuraXTren(ConstruccionesTodas[cidInt].noCod, i, j, elcodigo, categoria, laBandera, ii, maxVagones, nivel, false, true);

            // Car length comes from the catalogue entry of the chosen figure. Cars in the "bioma1"
            // category get 2.2 extra, which widens their spacing.
            currentLenght = trenesLista[FiguraInt2string(trenn.figura)].largo;
            if (categoria == "bioma1")
            {
                currentLenght += 0.4f + 1.8f;
            }
            // After the locomotive, `categoria` becomes the locomotive's catalogue category, so
            // the wagons match its set. If that category is empty, the first wagon's category is
            // used instead.
            if (ii == 0)
            {
                categoria = trenesLista[FiguraInt2string(trenn.figura)].categoria;
            }
            if (ii == 1 && categoria.Length < 1)
            {
                categoria = trenesLista[FiguraInt2string(trenn.figura)].categoria;
            }
            // A tram category caps the train at 3 units, the locomotive and two wagons. If the
            // loop is already at index 3 or more, it stops after this unit.
            if (categoria.Contains("tram")) // Así un tranvía sólo lleva dos vagones	
            {
                maxVagones = 3;
            }

            ponL += currentLenght;
            float gapp = 0.5f;
            // `ponL` is the running sum of car lengths, so each car's centre sits behind the spawn
            // point by the gap plus the earlier lengths plus half its own. Example with dx = 1,
            // locomotive 2 and wagon 1.5: the locomotive is 0.5+2-1 = 1.5 back, and the wagon is
            // 0.5+3.5-0.75 = 3.25 back.
            GameObject t = Instantiate(TrenObj, new Vector3(itox(i) + fx - dx * (gapp + ponL - currentLenght / 2), 0.1f * escala, itox(j) + fz - dz * (gapp + ponL - currentLenght / 2)), Quaternion.Euler(0, rota, 0));
            e = Instantiate(Figuras3D[trenn.figura],
                new Vector3(itox(i) + fx, 0.1f * escala, itox(j) + fz),
                Quaternion.Euler(0, rota, 0));
            // 0.07 × 16 gives a uniform model scale of 1.12. The model is then snapped onto its
            // holder's origin.
            e.transform.localScale = new Vector3(1, 1, 1) * 0.07f * 16;
            e.transform.parent = t.transform;
            e.transform.localPosition = Vector3.zero;

            t.GetComponent<Tren>().MotorSc = this.GetComponent<Motor>();
            t.GetComponent<Tren>().dirx = dx;
            t.GetComponent<Tren>().dirz = dz;
            t.GetComponent<Tren>().posi = xtoi(e.transform.position.x);
            t.GetComponent<Tren>().posj = xtoi(e.transform.position.z);
            // Each unit links to the unit built just before it, so the locomotive's `siguiente` is
            // null and each wagon points one step toward the front.
            t.GetComponent<Tren>().siguiente = firstVagon;
            t.GetComponent<Tren>().largo = currentLenght;
            t.GetComponent<Tren>().miEstacion = laEstacion;
            t.transform.tag = "tren";
            firstVagon = t;
            // The locomotive draws an id from 0 to 9999. Every wagon copies that id, keeps a
            // reference to the locomotive and is added to its `misCarros`. A wagon's own model
            // object is deactivated.
            if (ii == 0)
            {
                t.GetComponent<Tren>().esMaquina = true;
                firstMaquina = t;
                t.GetComponent<Tren>().id = UnityEngine.Random.Range(0, 10000);
            }
            else
            {
                t.GetComponent<Tren>().miMaquina = firstMaquina;
                t.GetComponent<Tren>().id = firstMaquina.GetComponent<Tren>().id;
                firstMaquina.GetComponent<Tren>().misCarros.Add(t);
                e.SetActive(false);
            }
            // The first movement target is one `escala` ahead of the model along the heading.
            t.GetComponent<Tren>().target = new Vector3(e.transform.position.x + dx * escala, e.transform.position.y, e.transform.position.z + dz * escala);

            // Optional white and red light models are attached when the figure has an entry in the
            // light tables. They are scaled down and shown only if it is currently night.
            if (figura2luces.ContainsKey(trenn.figura))
            {
                GameObject f = Instantiate(Figuras3D[figura2luces[trenn.figura]], e.transform.position, Quaternion.Euler(0, rota, 0));
                f.transform.localScale = new Vector3(1, 1, 1) * 0.07f;
                f.transform.parent = e.transform;
                f.GetComponent<MeshRenderer>().enabled = noche;
            }
            if (figura2lucesRojas.ContainsKey(trenn.figura))
            {
                GameObject f = Instantiate(Figuras3D[figura2lucesRojas[trenn.figura]], e.transform.position, Quaternion.Euler(0, rota, 0));
                f.transform.localScale = new Vector3(1, 1, 1) * 0.07f;
                f.transform.parent = e.transform;
                f.GetComponent<MeshRenderer>().enabled = noche;
            }
        }
        return true;
    }

    /// <summary>
    /// Same station, rail and heading logic as PonerTren, but the loop runs once, so only a single
    /// locomotive-type unit is spawned. It uses `cid2figuraVagon` to pick the model and does not
    /// assign a train id. `maxVagones` is still passed to the model lookup as 4.
    /// </summary>
    public bool PonerCarro(int cidInt, int i, int j, int tMod = 1)
    {
        if (!verAutos)
        {
            return true;
        }
        int[] adys = new int[4];

        // Ahora habrá que mirar de nuevo los alrededores y ver la estación más cercana. En esta estación compararemos los 
        // diferentes edificios cercanos. Los que sean "mail", "minable", etc, aumentarán la probabilidad de que el siguiente camión
        // que sale sea de ese tipo.

        int d;
        int[] ady = RielAdyacenteEstacion(i, j);
        if (ady == null)
        {
            return false;
        }
        else
        {
            i = ady[0];
            j = ady[1];
        }

        adys = new int[4];
        if (EsRiel(i, Limites(j + 1)) && !Fuera(i, j + 1))
        { adys[0] = 1; };
        if (EsRiel(i, Limites(j - 1)) && !Fuera(i, j - 1))
        { adys[1] = 1; };
        if (EsRiel(Limites(i + 1), j) && !Fuera(i + 1, j))
        { adys[2] = 1; };
        if (EsRiel(Limites(i - 1), j) && !Fuera(i - 1, j))
        { adys[3] = 1; };
        d = Direcciones2Direccion(adys, false);

        float rota;
        float offset = 0.98f;
        float fx;
        float fz;
        int dx;
        int dz;
        if (d == 0)
        {
            rota = 180f; fx = offset; fz = 0f; dx = 0; dz = 1;
        }
        else if (d == 1)
        {
            rota = 0; fx = -offset; fz = 0f; dx = 0; dz = -1;
        }
        else if (d == 2)
        {
            rota = -90f; fx = 0f; fz = -offset; dx = 1; dz = 0;
        }
        else if (d == 3)
        {
            rota = 90; fx = 0f; fz = offset; dx = -1; dz = 0;
        }
        else
        {
            return false;
        }
        rota += 180;
        GameObject firstMaquina = null;
        float currentLenght = 0;
        string elcodigo;

        EstacionClase laEstacion = SeleccionaEstacionMasCercana(i, j);
        laEstacion.tieneTren = true;

        string laBandera = QueTipoDeCarro(laEstacion);

        trenesActivos++;
        GameObject firstVagon = null;
        float ponL = 0.0f;
        string categoria = "_any_";
        int nivel = laEstacion.nivel;
        int maxVagones = 4;
        if (DatosEternos.Instance.biomaElecto > 0)
        {
            if (UnityEngine.Random.value < 0.05f)
            {
                categoria = "bioma" + DatosEternos.Instance.biomaElecto.ToString();
                laBandera = "passenger";
            }
        }
        // Only index 0 runs, so the spawned unit is always flagged `esMaquina` and becomes both
        // `firstMaquina` and `firstVagon`.
        for (int ii = 0; ii < 1; ii++)
        {
            if (ii == 0 && laBandera == "locPassenger")
            {
                elcodigo = "locPassenger";
            }
            else if (ii == 0)
            {
                elcodigo = "locomotive";
            }
            else
            {
                elcodigo = laBandera;
            }
            GameObject e;
            EmplazamientoClass trenn = cid2figuraVagon(ConstruccionesTodas[cidInt].noCod, i, j, elcodigo, categoria, ii, maxVagones, nivel, false, true);
            currentLenght = trenesLista[FiguraInt2string(trenn.figura)].largo;
            if (ii == 0)
            {
                categoria = trenesLista[FiguraInt2string(trenn.figura)].categoria;
            }
            if (ii == 1 && categoria.Length < 1)
            {
                categoria = trenesLista[FiguraInt2string(trenn.figura)].categoria;
            }
            ponL += currentLenght;
            float gapp = 0.5f;
            GameObject t = Instantiate(TrenObj, new Vector3(itox(i) + fx - dx * (gapp + ponL - currentLenght / 2), 0.1f * escala, itox(j) + fz - dz * (gapp + ponL - currentLenght / 2)), Quaternion.Euler(0, rota, 0));

            print(rota);
            
            e = Instantiate(Figuras3D[trenn.figura],
                new Vector3(itox(i) + fx, 0.1f * escala, itox(j) + fz),
                Quaternion.Euler(0, rota, 0));
            e.transform.localScale = new Vector3(1, 1, 1) * 0.07f * 16;
            e.transform.parent = t.transform;
            e.transform.localPosition = Vector3.zero;

            t.GetComponent<Tren>().MotorSc = this.GetComponent<Motor>();
            t.GetComponent<Tren>().dirx = dx;
            t.GetComponent<Tren>().dirz = dz;
            t.GetComponent<Tren>().posi = xtoi(e.transform.position.x);
            t.GetComponent<Tren>().posj = xtoi(e.transform.position.z);
            t.GetComponent<Tren>().siguiente = firstVagon;
            t.GetComponent<Tren>().largo = currentLenght;
            t.GetComponent<Tren>().miEstacion = laEstacion;
            t.transform.tag = "tren";
            firstVagon = t;
            if (ii == 0)
            {
                t.GetComponent<Tren>().esMaquina = true;
                firstMaquina = t;
            }
            else
            {
                t.GetComponent<Tren>().miMaquina = firstMaquina;
                firstMaquina.GetComponent<Tren>().misCarros.Add(t);
                e.SetActive(false);
            }
            t.GetComponent<Tren>().target = new Vector3(e.transform.position.x + dx * escala, e.transform.position.y, e.transform.position.z + dz * escala);

            if (figura2luces.ContainsKey(trenn.figura))
            {
                GameObject f = Instantiate(Figuras3D[figura2luces[trenn.figura]], e.transform.position, Quaternion.Euler(0, rota, 0));
                f.transform.localScale = new Vector3(1, 1, 1) * 0.07f;
                f.transform.parent = e.transform;
                f.GetComponent<MeshRenderer>().enabled = noche;
            }
            if (figura2lucesRojas.ContainsKey(trenn.figura))
            {
                GameObject f = Instantiate(Figuras3D[figura2lucesRojas[trenn.figura]], e.transform.position, Quaternion.Euler(0, rota, 0));
                f.transform.localScale = new Vector3(1, 1, 1) * 0.07f;
                f.transform.parent = e.transform;
                f.GetComponent<MeshRenderer>().enabled = noche;
            }
        }
        return true;

    }
    /// <summary>
    /// Picks the station with the smallest grid distance |dx| + |dy| to (i, j). The strict `&lt;`
    /// keeps the earliest station on ties. Stations 10000 or more away, or an empty list, give
    /// null.
    /// </summary>
    public EstacionClase SeleccionaEstacionMasCercana(int i, int j)
    {
        float minLen = 10000;
        int mindex = -1;
        for (int k = 0; k < estaciones.Count; k++)
        {
            float len = Mathf.Abs(estaciones[k].posx - i) + Mathf.Abs(estaciones[k].posy - j);
            if (len < minLen)
            {
                mindex = k;
                minLen = len;
            }
        }
        if (mindex < 0)
        {
            return null;
        }
        else
        {
            return estaciones[mindex];
        }
    }
    /// <summary>
    /// Turns a station's surroundings into a cargo name. Nearby buildings and population add
    /// weights, `SelectTipo` draws one key at random, and the key is translated to the English name
    /// used by the train catalogue. Anything unrecognised becomes "goods".
    /// </summary>
    public string QueTipoDeCarro(EstacionClase esta)
    {
        // Según los edificios que haya:
        Dictionary<string, float> weightedElementsInt = new Dictionary<string, float>();

        if (esta.edificiosCerca != null)
        {
            // Each distinct building key adds its weight once; the int stored with the key is not
            // read. A key unknown to `cidString2Constru` is only printed.
            foreach (KeyValuePair<string, int> kvp in esta.edificiosCerca)
            {
                ConstruClass construcTemp = cidString2Constru(kvp.Key, true);
                if (construcTemp == null)
                {
                    print("No existe " + kvp.Key);
                }
                else
                {                    
                    if (construcTemp.trainBoostsProduction != null)
                    {
                        // A building adds 1 to the resource it boosts, except "energia", which
                        // never sets a cargo type.
                        if (construcTemp.trainBoostsProduction != "energia")
                        {
                            if (weightedElementsInt.ContainsKey(construcTemp.trainBoostsProduction))
                            {
                                weightedElementsInt[construcTemp.trainBoostsProduction]++;
                            }
                            else
                            {
                                weightedElementsInt[construcTemp.trainBoostsProduction] = 1;
                            }
                        }                        
                    }
                    // Fixed extra weights: a nuclear plant adds 4 to "nuclear", a "muelle" adds 2
                    // to "fish", and either bank adds 2 to "mail". These stack with any weight the
                    // same building added above.
                    if (construcTemp.noCod == "nuclear")
                    {
                        if (weightedElementsInt.ContainsKey("nuclear"))
                        {
                            weightedElementsInt["nuclear"] = weightedElementsInt["nuclear"] + 4;
                        }
                        else
                        {
                            weightedElementsInt["nuclear"] = 4;
                        }
                    }
                    else if (construcTemp.noCod == "muelle")
                    {
                        if (weightedElementsInt.ContainsKey("fish"))
                        {
                            weightedElementsInt["fish"] = weightedElementsInt["fish"] + 2;
                        }
                        else
                        {
                            weightedElementsInt["fish"] = 2;
                        }
                    }
                    else if (construcTemp.noCod == "bancoChico" || construcTemp.noCod == "banco")
                    {
                        if (weightedElementsInt.ContainsKey("mail"))
                        {
                            weightedElementsInt["mail"] = weightedElementsInt["mail"] + 2;
                        }
                        else
                        {
                            weightedElementsInt["mail"] = 2;
                        }
                    }
                }
            }
        }
        // Passenger weight is always overwritten here rather than added to. A population of 300
        // gives weight 3, so next to one "madera" building (weight 1) a passenger car is picked 3
        // times in 4.
        weightedElementsInt["passenger"] = esta.poblacion / 100; 
        string sel = SelectTipo(weightedElementsInt);
        // "biomasa" maps to "goods", the same as the default branch.
        if (sel == "madera")
        {
            return "wood";
        }
        else if (sel == "acero")
        {
            return "steel";
        }
        else if (sel == "mail")
        {
            return "mail";
        }
        else if (sel == "fish")
        {
            return "fish";
        }
        else if (sel == "nuclear")
        {
            return "nuclear";
        }
        else if (sel == "hierro")
        {
            return "iron";
        }
        else if (sel == "comida")
        {
            return "food";
        }
        else if (sel == "piedra")
        {
            return "stone";
        }
        else if (sel == "bienes")
        {
            return "goods";
        }
        else if (sel == "carbon")
        {
            return "coal";
        }
        else if (sel == "passenger")
        {
            return "passenger";
        }
        else if (sel == "petroleo")
        {
            return "oil";
        }
        else if (sel == "biomasa")
        {
            return "goods";
        }
        else
        {
            return "goods";
        }
    }

    /// <summary>
    /// Weighted random pick: a key's chance is its value divided by the total. For {a: 1, b: 3},
    /// the draw lies in [0, 4], and b wins when the draw exceeds 1 in enumeration order a, b.
    /// </summary>
    public string SelectTipo(Dictionary<string, float> weightedElements)
    {
        float weightSum = 0;
        foreach (KeyValuePair<string, float> kvp in weightedElements)
        {
            weightSum += kvp.Value;
        }

        // An empty or all-zero table yields "passenger", so a station with no weights still gets a
        // type.
        if (weightSum == 0)
        {
            return "passenger";

        }
        // Weights are subtracted in enumeration order until the remainder reaches zero or below. A
        // draw of exactly 0 returns the first key.
        float randomNum = UnityEngine.Random.value * weightSum;
        foreach (KeyValuePair<string, float> kvp in weightedElements)
        {
            randomNum -= kvp.Value;
            if (randomNum <= 0)
            {
                return kvp.Key;
            }
        }
        // Reached only when float rounding leaves a tiny positive remainder after all weights. The
        // first key is returned then, so the call never falls through without a result.
        return weightedElements.Keys.First();
    }
    /// <summary>
    /// Reads a length from a `_len&lt;digits&gt;` tag in the figure name. With no tag, or digits
    /// too large for an int, 44 is used.
    /// </summary>
    public float Emplazamiento2Lenght(EmplazamientoClass em)
    {
        float lenghtFrom1 = 44;
        Match matchPattern1 = new Regex(@"_len(\d+)").Match(FiguraInt2string(em.figura));
        int matchNumValue;
        if (matchPattern1.Success && int.TryParse(matchPattern1.Groups[1].Value, out matchNumValue))
        {
            lenghtFrom1 = matchNumValue;
        } 
        // Tenths plus 0.24: "_len30" gives 3.24, and the default gives 4.64.
        return lenghtFrom1/10 + 0.24f;
    }
    /// <summary>
    /// Catalogue lookup of the car type for a figure name.
    /// </summary>
    public string Emplazamiento2Vagon(string em)
    {
        return trenesLista[em].tipo;
    }
    /// <summary>
    /// Spawns a boat from a construction placed beside water. It faces the water side, moves two
    /// cells out, and gives up if that cell is not water or is outside the map. `cidInt` of -1
    /// means nothing to place.
    /// </summary>
    public void PonerBote(int cidInt, int i, int j)
    {
        if (cidInt == -1)
        {
            return;
        }
        int[] adys = new int[4];

        if (mapa[i, Limites(j + 1)].tipoEsc == TipoEscaque.agua)
        { adys[0] = 1; };
        if (mapa[i, Limites(j - 1)].tipoEsc == TipoEscaque.agua)
        { adys[1] = 1; };
        if (mapa[Limites(i + 1), j].tipoEsc == TipoEscaque.agua)
        { adys[2] = 1; }
        if (mapa[Limites(i - 1), j].tipoEsc == TipoEscaque.agua)
        { adys[3] = 1; }
        int d = Direcciones2Direccion(adys, false);

        // Jumps two cells toward the water. If no single heading was found, i and j stay put and
        // the method stops at the direction check below.
        if (d == 0)
        {
            j = j + 2;
        }
        else if (d == 1)
        {
            j = j - 2;
        }
        else if (d == 2)
        {
            i = i + 2;
        }
        else if (d == 3)
        {
            i = i - 2;
        }

        // The landing cell must itself be water; otherwise no boat is created.
        if (mapa[Limites(i), Limites(j)].tipoEsc != TipoEscaque.agua)
        {
            return;
        }

        GameObject e;
        float rota;
        float fx;
        float fz;
        int dx;
        int dz;

        // The 0.62 side offset is smaller than the 0.98 used for trains. Yaw here is not turned by
        // 180 as it is for trains.
        if (d == 0)
        {
            rota = 180f; fx = 0.62f; fz = 0f; dx = 0; dz = 1;
        }
        else if (d == 1)
        {
            rota = 0; fx = -0.62f; fz = 0f; dx = 0; dz = -1;
        }
        else if (d == 2)
        {
            rota = -90f; fx = 0f; fz = -0.62f; dx = 1; dz = 0;
        }
        else if (d == 3)
        {
            rota = 90; fx = 0f; fz = 0.62f; dx = -1; dz = 0;
        }
        else
        {
            print("ERROR: No sé en qué dirección poner el bote");
            return;
        }
        if (Fuera(i, j))
        {
            return;
        }
        EmplazamientoClass miBote = cid2figuraX(ConstruccionesTodas[cidInt].noCod, i, j, false, true);
        GameObject f = Instantiate(VehiculoObj,
                new Vector3(itox(i) + fx, -0.06f * escala, itox(j) + fz),
                Quaternion.Euler(0, rota, 0));
        // Si el bote a poner es el tres grandes (el de cuádruple casco):
        e = Instantiate(Figuras3D[miBote.figura],
                new Vector3(itox(i) + fx, -0.06f * escala, itox(j) + fz),
                Quaternion.Euler(0, rota, 0));
        float mult = 1;
        // A prefab whose x scale is ±1.2 gets a tenfold model scale (0.7 instead of 0.07). The
        // same factor is applied to its lights so they stay in proportion.
        if (Mathf.Abs(Figuras3D[miBote.figura].transform.localScale.x) == 1.2f)
        {
            mult = 10;
        }
        e.transform.localScale = new Vector3(1, 1, 1) * 0.07f * mult;
        e.transform.parent = f.transform;

        f.GetComponent<Vehiculo>().MotorSc = this.GetComponent<Motor>();
        f.GetComponent<Vehiculo>().dirx = dx;
        f.GetComponent<Vehiculo>().dirz = dz;
        // The vehicle starts with its grid position already one step ahead of the spawn cell,
        // matching its first target.
        f.GetComponent<Vehiculo>().posi = i + dx;
        f.GetComponent<Vehiculo>().posj = j + dz;
        f.GetComponent<Vehiculo>().giro = false;
        f.GetComponent<Vehiculo>().tipo = "bote";
        f.GetComponent<Vehiculo>().target = new Vector3(e.transform.position.x + dx * escala, e.transform.position.y, e.transform.position.z + dz * escala);
        if (figura2luces.ContainsKey(miBote.figura))
        {
            GameObject g = Instantiate(Figuras3D[figura2luces[miBote.figura]], e.transform.position, Quaternion.Euler(0, rota, 0));
            g.transform.localScale = new Vector3(1, 1, 1) * 0.07f * mult;
            g.transform.parent = e.transform;
            g.GetComponent<MeshRenderer>().enabled = noche;
        }
        if (figura2lucesRojas.ContainsKey(miBote.figura))
        {
            GameObject g = Instantiate(Figuras3D[figura2lucesRojas[miBote.figura]], e.transform.position, Quaternion.Euler(0, rota, 0));
            g.transform.localScale = new Vector3(1, 1, 1) * 0.07f * mult;
            g.transform.parent = e.transform;
            g.GetComponent<MeshRenderer>().enabled = noche;
        }
    }
    /// <summary>
    /// Spawns an aircraft at (i, j) on an axis chosen from `rotamigos`. A multiple of 180 picks d =
    /// 0 or 1 (along z); any other angle picks d = 2 or 3 (along x). The int `Random.Range`
    /// excludes its maximum, so only those two values come out.
    /// </summary>
    public void PonerAvion(int cidInt, int i, int j, float rotamigos)
    {
        if (cidInt == -1)
        {
            return;
        }
        int d = UnityEngine.Random.Range(0, 2);
        if (rotamigos % 180 != 0)
        {
            d = UnityEngine.Random.Range(2, 4);
        }

        GameObject e;
        float rota;
        float fx;
        float fz;
        int dx;
        int dz;

        if (d == 0)
        {
            rota = 180f; fx = 0.62f; fz = 0f; dx = 0; dz = 1;
        }
        else if (d == 1)
        {
            rota = 0; fx = -0.62f; fz = 0f; dx = 0; dz = -1;
        }
        else if (d == 2)
        {
            rota = -90f; fx = 0f; fz = -0.62f; dx = 1; dz = 0;
        }
        else if (d == 3)
        {
            rota = 90; fx = 0f; fz = 0.62f; dx = -1; dz = 0;
        }
        else
        {
            print("ERROR: No sé en qué dirección poner el bote");
            return;
        }
        if (Fuera(i, j))
        {
            return;
        }
        // For the two headings toward negative coordinates, the start point moves 5 × `escala`
        // back along the travel axis. For example, with d = 1 the plane heads −z, and fz grows by
        // 5 × `escala`.
        if (d == 1)
        {
            fz = fz + escala * 5;
        }
        else if (d == 3)
        {
            fx = fx + escala * 5;
        }
        EmplazamientoClass miAvion = cid2figuraX(ConstruccionesTodas[cidInt].noCod, i, j, false, true);
        GameObject f = Instantiate(VehiculoObj,
                new Vector3(itox(i) + fx, -0.06f * escala, itox(j) + fz),
                Quaternion.Euler(0, rota, 0));
        e = Instantiate(Figuras3D[miAvion.figura],
                new Vector3(itox(i) + fx, -0.06f * escala, itox(j) + fz),
                Quaternion.Euler(0, rota, 0));

        float mult = 1;
        if (Mathf.Abs(Figuras3D[miAvion.figura].transform.localScale.x) == 1.2f)
        {
            mult = 10;
        }
        e.transform.localScale = new Vector3(1, 1, 1) * 0.07f * mult;
        e.transform.parent = f.transform;

        f.GetComponent<Vehiculo>().MotorSc = this.GetComponent<Motor>();
        f.GetComponent<Vehiculo>().dirx = dx;
        f.GetComponent<Vehiculo>().dirz = dz;
        f.GetComponent<Vehiculo>().posi = i + dx;
        f.GetComponent<Vehiculo>().posj = j + dz;
        f.GetComponent<Vehiculo>().giro = false;
        f.GetComponent<Vehiculo>().tipo = "avion";
        f.GetComponent<Vehiculo>().target = new Vector3(e.transform.position.x + dx * escala, e.transform.position.y, e.transform.position.z + dz * escala);
        if (figura2luces.ContainsKey(miAvion.figura))
        {
            GameObject g = Instantiate(Figuras3D[figura2luces[miAvion.figura]], e.transform.position, Quaternion.Euler(0, rota, 0));
            g.transform.localScale = new Vector3(1, 1, 1) * 0.07f * mult;
            g.transform.parent = e.transform;
            g.GetComponent<MeshRenderer>().enabled = noche;
        }
        if (figura2lucesRojas.ContainsKey(miAvion.figura))
        {
            GameObject g = Instantiate(Figuras3D[figura2lucesRojas[miAvion.figura]], e.transform.position, Quaternion.Euler(0, rota, 0));
            g.transform.localScale = new Vector3(1, 1, 1) * 0.07f * mult;
            g.transform.parent = e.transform;
            g.GetComponent<MeshRenderer>().enabled = noche;
        }
    }

    /// <summary>
    /// Returns the construction id to build at (i, j), using the biome variant of `cid` listed for
    /// that cell's biome when one exists, else `cid` itself. A cell outside the map returns 0.
    /// </summary>
    public int biomizarConstrus(string cid, int i, int j)
    {
        if (Fuera(i, j))
        {
            return 0;
        }
        ParBiomaConstruClass parBioConstru = new ParBiomaConstruClass(cid, mapa[i, j].bioma);
        // Primero buscamos el bioma del que se trata
        if (bioma2constru.ContainsKey(mapa[i, j].bioma))
        {
            // Ahora buscamos el cid de la construcción que queremos "biomizar"
            if (bioma2constru[mapa[i, j].bioma].ContainsKey(cid))
            {
                return cidString2int(bioma2constru[mapa[i, j].bioma][cid]);
            }
        }
        // Si no lo hemos encontrado, devolvemos lo que nos han pedido
        return cidString2int(cid);
    }

    /// <summary>
    /// Keeps a building's linked policy in step with how many of that building exist.
    /// `CambiarPolitica` is called only when the count and the policy's `activate` flag disagree:
    /// buildings exist but the policy is off, or none exist but it is on. The same call is used in
    /// both cases.
    /// </summary>
    public void ActivaPoliticaAsociadaConstruccion(int cidInt)
    {
        if (ConstruccionesTodas[cidInt].policyEffect != null)
        {
            // The empty `else` belongs to the inner `if`, so the `else if` below pairs with the
            // `nHay > 0` test.
            if (ConstruccionesTodas[cidInt].nHay > 0)
                if (!InicSc.politicas[Politica2int(ConstruccionesTodas[cidInt].policyEffect)].activate)
                {
                    ControlSc.CambiarPolitica(InicSc.politicas[Politica2int(ConstruccionesTodas[cidInt].policyEffect)].codeName, false);
                }
                else { }
            else if (InicSc.politicas[Politica2int(ConstruccionesTodas[cidInt].policyEffect)].activate)
            {
                ControlSc.CambiarPolitica(InicSc.politicas[Politica2int(ConstruccionesTodas[cidInt].policyEffect)].codeName, false);
            }
        }
    }

    /// <summary>
    /// Adds `value × suma` for every resource effect that is not additive, to that resource's
    /// production multiplier. Calling with +1 and then −1 cancels out. A missing key is created
    /// holding just `value × suma`.
    /// </summary>
    public void SumaModificadorProduccionPolitica(politicaClase pol, int suma)
    {
        for (int k = 0; k < pol.effects.Count; k++)
        {
            if (pol.effects[k].isResource && pol.effects[k].addition == false)
            {
                if (multiplicadorProduccion.ContainsKey(pol.effects[k].what))
                {
                    multiplicadorProduccion[pol.effects[k].what] += pol.effects[k].value * suma;
                }
                else
                {
                    multiplicadorProduccion[pol.effects[k].what] = pol.effects[k].value * suma;
                }
            }
        }

    }

    /// <summary>
    /// Only runs when a region has been chosen. Each inactive policy tagged with that region gets
    /// one `CambiarPolitica` call; already active ones are left alone.
    /// </summary>
    public void ActivaPoliticasRegionales()
    {
        if (DatosEternos.Instance.regionElecta > 0)
        {
            for (int i = 0; i < InicSc.politicas.Count; i++)
            {
                if (InicSc.politicas[i].region == DatosEternos.Instance.regionElecta)
                {
                    if (!InicSc.politicas[i].activate)
                    {
                        ControlSc.CambiarPolitica(InicSc.politicas[i].codeName, false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Editor placement of a resource or water at (i, j), after both coordinates go through
    /// `Limites`. Negative `valorFrecuencia2` codes select a water kind; anything else places the
    /// resource itself.
    /// </summary>
    public void ConstruyeRecurso(int i, int j, int whichBuilding, int editorRadio)
    {
        i = Limites(i);
        j = Limites(j);
        // Codes −10, −11 and −12 clear each cell with `Destruir` before laying down "salada",
        // "dulce" or "pond" water.
        if (RecursosTodos[whichBuilding].valorFrecuencia2 == -10) // SAL
        {
            if (editorRadio > 0)
            {
                // The brush covers i−r+1 to i+r−1 on each axis, a square of side 2r−1. So r = 1
                // paints one cell and r = 3 a 5×5 block. Cells outside the map are skipped, and a
                // radius of 0 or less takes the single-cell branch.
                for (int k = i - editorRadio + 1; k < i + editorRadio; k++)
                {
                    for (int l = j - editorRadio + 1; l < j + editorRadio; l++)
                    {
                        if (Fuera(k, l)) { continue; }
                        Destruir(k, l, true, true);
                        PonerAgua(k, l, "salada");
                    }
                }
            }            
            else
            {
                Destruir(i, j, true, true);
                PonerAgua(i, j, "salada");
            }
        }
        else if (RecursosTodos[whichBuilding].valorFrecuencia2 == -11) // AGUA
        {
            if (editorRadio > 0)
            {
                for (int k = i - editorRadio + 1; k < i + editorRadio; k++)
                {
                    for (int l = j - editorRadio + 1; l < j + editorRadio; l++)
                    {
                        if (Fuera(k, l)) { continue; }
                        Destruir(k, l, true, true);
                        PonerAgua(k, l, "dulce");
                    }
                }
            }            
            else
            {
                Destruir(i, j, true, true);
                PonerAgua(i, j, "dulce");
            }
        }
        else if (RecursosTodos[whichBuilding].valorFrecuencia2 == -12) // Pond
        {
            if (editorRadio > 0)
            {
                for (int k = i - editorRadio + 1; k < i + editorRadio; k++)
                {
                    for (int l = j - editorRadio + 1; l < j + editorRadio; l++)
                    {
                        if (Fuera(k, l)) { continue; }
                        Destruir(k, l, true, true);
                        PonerAgua(k, l, "pond");
                    }
                }
            }            
            else
            {
                Destruir(i, j, true, true);
                PonerAgua(i, j, "pond");
            }
        }
        else
        {
            if (editorRadio > 0)
            {
                for (int k = i - editorRadio + 1; k < i + editorRadio; k++)
                {
                    for (int l = j - editorRadio + 1; l < j + editorRadio; l++)
                    {
                        if (Fuera(k, l)) { continue; }
                        // A resource with an associated construction is placed together with it;
                        // an empty string places the bare resource.
                        if (recurso2constru(whichBuilding) == "")
                        {
                            PonerRecurso(RecursosTodos[whichBuilding].nombreCodigo, k, l, "");
                        }
                        else
                        {
                            PonerRecurso(RecursosTodos[whichBuilding].nombreCodigo, k, l, recurso2constru(whichBuilding));
                        }
                        // A resource with a positive biome also rewrites the cell's biome. This
                        // runs before the neighbouring water cells are re-biomed and refreshed
                        // around each painted cell.
                        if (RecursosTodos[whichBuilding].bioma > 0)
                        {
                            mapa[k, l].bioma = RecursosTodos[whichBuilding].bioma;
                        }
                        BiomizaAguasAdyacentes(k, l);
                        ActualizaAguasAdjyacentes(k, l);
                    }
                }
            }            
            else
            {
                // The single-cell path repeats the same steps for (i, j) without a `Fuera` check;
                // the coordinates were already passed through `Limites`.
                if (recurso2constru(whichBuilding) == "")
                {
                    PonerRecurso(RecursosTodos[whichBuilding].nombreCodigo, i, j, "");
                }
                else
                {
                    PonerRecurso(RecursosTodos[whichBuilding].nombreCodigo, i, j, recurso2constru(whichBuilding));
                }
                if (RecursosTodos[whichBuilding].bioma > 0)
                {
                    mapa[i, j].bioma = RecursosTodos[whichBuilding].bioma;
                }
                BiomizaAguasAdyacentes(i, j);
                ActualizaAguasAdjyacentes(i, j);
            }
        }

    }

}
