/*
 * Part of Motor that handles several jobs: choosing a 3D model and orientation for a construction
 * on a grid cell, converting between cells and world positions, doing arithmetic on resource
 * dictionaries, checking whether a construction can be afforded or is still locked, and using up
 * exploited natural resources. cid2figura reads ModelosTodos and the four neighbour cells through
 * EsCamino, and returns an EmplazamientoClass with the model, rotation, flips, centre offsets and
 * footprint. The resource methods share dictionaries keyed by RecursosAcumulablesClass
 * (misRecursosAcumulablesX, the Tasa, TasaX and TasaBruta rates, and misStorage), and misStorage
 * acts as the cap. The checks append localized messages to ControlSc.ayuya and return at the first
 * failure.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using System;
using UnityEngine.EventSystems;
using SpiffyBit.Localization;

public partial class Motor : MonoBehaviour
{
    /// <summary>
    /// Sorts the models whose noCodCon equals cid into three lists: corner models, square models of
    /// exactly tailleFixe, and all the rest. The general list is used first, then the size list,
    /// then the corner list. A non-empty size list always wins when a size was asked for. For
    /// example, tailleFixe 2 puts every non-corner 2x2 model in the size list.
    /// </summary>
    public EmplazamientoClass cid2figura(string cid, int i, int j, int tailleFixe = 0)
    {
        List<ModeloClass> cosasCompatibles = new List<ModeloClass>();
        List<ModeloClass> cosasCompatiblesEsquina = new List<ModeloClass>();
        List<ModeloClass> cosasCompatiblesTam = new List<ModeloClass>();
        // A cell with frustracion at or below zero, when no size was given, is treated as a
        // request for 1x1 models.
        if (mapa[i, j].frustracion <= 0 && tailleFixe == 0)
        {
            tailleFixe = 1;
        }

        //Busca modelos compatibles
        foreach (ModeloClass compi in ModelosTodos)
        {

            if (cid == compi.noCodCon)
            {
                if (compi.esquina)
                {
                    cosasCompatiblesEsquina.Add(compi);
                }
                else
                {
                    if (tailleFixe > 0 && compi.porteX == tailleFixe && compi.porteY == tailleFixe) 
                    { // Si le pedimos una de este tamaño
                        cosasCompatiblesTam.Add(compi);
                    }
                    else
                    {
                        cosasCompatibles.Add(compi);
                    }
                }
            }
        }
        if (cosasCompatibles.Count == 0)
        {
            cosasCompatibles = new List<ModeloClass>(cosasCompatiblesTam);
        }

        if (cosasCompatibles.Count == 0)
        {
            cosasCompatibles = new List<ModeloClass>(cosasCompatiblesEsquina);
        }




        // This runs after the fallbacks, so exact-size models replace the general list even when
        // the general list is not empty.
        if (tailleFixe > 0 && cosasCompatiblesTam.Count > 0)
        {
            cosasCompatibles = new List<ModeloClass>(cosasCompatiblesTam);

        }

        //Busca dónde encaja
        bool[] comoAdecuo = new bool[4];
        // Index 0 to 3 holds the EsCamino result for the neighbours at i-1, j-1, i+1 and j+1. The
        // branches below read these indexes.
        comoAdecuo[0] = EsCamino(i - 1, j);
        comoAdecuo[1] = EsCamino(i, j - 1);
        comoAdecuo[2] = EsCamino(i + 1, j);
        comoAdecuo[3] = EsCamino(i, j + 1);
        string esto = "";
        for (int paa = 0; paa < comoAdecuo.Length; paa++)
        {
            esto += ": " + comoAdecuo[paa];
        }

        ModeloClass modeloElecto;
        float xu, yu, rotu;
        int poY, poX;
        int poYY, poXX;
        // Two flagged neighbours that meet at a corner pick a random corner model with a fixed
        // rotation and no flip: 0 and 1 give 180, 2 and 1 give 90, 2 and 3 give 0, and 0 and 3
        // give 270. The pairs are tested in this order, so with three flagged neighbours the first
        // matching pair wins.
        if (comoAdecuo[0] && comoAdecuo[1] && cosasCompatiblesEsquina.Count > 0)
        {
            modeloElecto = cosasCompatiblesEsquina[UnityEngine.Random.Range(0, cosasCompatiblesEsquina.Count)];
            rotu = 180;
            poX = 1;
            poY = 1;

        }
        else if (comoAdecuo[2] && comoAdecuo[1] && cosasCompatiblesEsquina.Count > 0)
        {
            modeloElecto = cosasCompatiblesEsquina[UnityEngine.Random.Range(0, cosasCompatiblesEsquina.Count)];
            rotu = 90;
            poX = 1;
            poY = 1;
        }
        else if (comoAdecuo[2] && comoAdecuo[3] && cosasCompatiblesEsquina.Count > 0)
        {
            modeloElecto = cosasCompatiblesEsquina[UnityEngine.Random.Range(0, cosasCompatiblesEsquina.Count)];
            rotu = 0;
            poX = 1;
            poY = 1;
        }
        else if (comoAdecuo[0] && comoAdecuo[3] && cosasCompatiblesEsquina.Count > 0)
        {
            modeloElecto = cosasCompatiblesEsquina[UnityEngine.Random.Range(0, cosasCompatiblesEsquina.Count)];
            rotu = 270;
            poX = 1;
            poY = 1;

        }
        else// Caso general::::
        {
            if (cosasCompatibles.Count == 0)
            {
                print(cid);
                print("ERROR: No hay modelos para esta construcción");
            }
            int idx = UnityEngine.Random.Range(0, cosasCompatibles.Count);
            modeloElecto = cosasCompatibles[idx];
            // Picks a random rotation of 0, 90, 180 or 270. Range(0,2) returns 0 or 1, so poX and
            // poY each become -1 or 1.
            rotu = UnityEngine.Random.Range(0, 4) * 90;
            poX = UnityEngine.Random.Range(0, 2) * 2 - 1;
            poY = UnityEngine.Random.Range(0, 2) * 2 - 1;
            // Nine times in ten, the random rotation is replaced by one that faces a flagged
            // neighbour. Half of those scan the neighbours from index 0 upward and half from index
            // 3 downward. The term 180*(1-poY)/2 is 0 when poY is 1 and 180 when poY is -1. For
            // example, neighbour 0 with poY -1 gives 270-180 = 90.
            if (UnityEngine.Random.Range(0, 100) < 90)
            {
                if (UnityEngine.Random.Range(0, 100) < 50)
                {
                    if (comoAdecuo[0])
                    {
                        rotu = 270 - 180 * (1 - poY) / 2;
                    }
                    else if (comoAdecuo[1])
                    {
                        rotu = 180 + 180 * (1 - poY) / 2;
                    }
                    else if (comoAdecuo[2])
                    {
                        rotu = 90 + 180 * (1 - poY) / 2;
                    }
                    else if (comoAdecuo[3])
                    {
                        rotu = 0 + 180 * (1 - poY) / 2;
                    }
                    
                }
                else
                {
                    if (comoAdecuo[3])
                    {
                        rotu = 0 + 180 * (1 - poY) / 2;
                    }
                    else if (comoAdecuo[2])
                    {
                        rotu = 90 + 180 * (1 - poY) / 2;
                    }
                    else if (comoAdecuo[1])
                    {
                        rotu = 180 + 180 * (1 - poY) / 2;
                    }
                    else if (comoAdecuo[0])
                    {
                        rotu = 270 - 180 * (1 - poY) / 2;
                    }
                }

            }

        }

        // Constructions marked miraElSol override every earlier choice with rotation 90 and no
        // flip. The cidString2int check comes first so that cidString2Constru is only reached for
        // a known cid.
        if (cidString2int(cid) != -1 && cidString2Constru(cid, true).miraElSol)
        {
             rotu=90;
            poX=1;
            poY=1;
        }

        // Rotations of 0 or 180 keep the footprint. Rotations of 90 or 270 swap porteX and porteY.
        // The offset places the model's centre: porteX 3 with escala 4 gives xu = 2*4/2 = 4.
        if (rotu % 180 == 0)
        {
            xu = (modeloElecto.porteX - 1) * escala / 2;
            yu = (modeloElecto.porteY - 1) * escala / 2;
            poXX = modeloElecto.porteX;
            poYY = modeloElecto.porteY;
        }
        else
        {
            yu = (modeloElecto.porteX - 1) * escala / 2;
            xu = (modeloElecto.porteY - 1) * escala / 2;
            poYY = modeloElecto.porteX;
            poXX = modeloElecto.porteY;
        }

        return new EmplazamientoClass(modeloElecto.mod3d, rotu, poX, poY, xu, yu, poXX, poYY);
    }
    /// <summary>
    /// Mathf.Round sends .5 to the even integer. With escala 4, cell 3 maps to 12.
    /// </summary>
    public int itox(int i)
    {//De ESCAQUE a POSICIÓN
        return (int)Mathf.Round(i * escala);

    }
    /// <summary>
    /// With escala 4, position 13.9 gives 3.475, which rounds to cell 3.
    /// </summary>
    public int xtoi(float i)
    {//De POSICIÓN a ESCAQUE
        return (int)Mathf.Round(i / escala);
    }

    /// <summary>
    /// Only keys present in the TasaX rates are written. The effective rate is TasaX plus the raw
    /// rate scaled by a percentage. For example, TasaX 2, TasaBruta 10 and multiplier 50 give 2 +
    /// 10*50/100 = 7. Keys with no multiplier or no raw rate just copy TasaX.
    /// </summary>
    public void ConsideraBonusProduccionRecursos()
    {
        foreach (var kvp in misRecursosAcumulablesTasaX)
        {
            if (multiplicadorProduccion.ContainsKey(kvp.Key.nombreCodificado) && misRecursosAcumulablesTasaBruta.ContainsKey(kvp.Key))
            {
                misRecursosAcumulablesTasa[kvp.Key] = misRecursosAcumulablesTasaX[kvp.Key] + misRecursosAcumulablesTasaBruta[kvp.Key] * multiplicadorProduccion[kvp.Key.nombreCodificado] / 100f;
            }
            else
            {
                misRecursosAcumulablesTasa[kvp.Key] = misRecursosAcumulablesTasaX[kvp.Key];
            }
        }
    }
    /// <summary>
    /// Adds each value of rec to donde, or subtracts it when suma is false, creating any missing
    /// key. Only keys present in misStorage are capped at their storage amount, and only those are
    /// floored at 0 when podeNegativo is false. For example, storage 100 holding 90 plus 20 ends at
    /// 100.
    /// </summary>
    public void SumarRecursosX(Dictionary<RecursosAcumulablesClass, float> rec, Dictionary<RecursosAcumulablesClass, float> donde, bool suma = true, bool podeNegativo = true)
    {
        float s;
        if (suma)
        {
            s = 1;
        }
        else
        {
            s = -1;
        }
        //Si es acumulador flujito RecursosAcumulablesTasaX
        bool esFlujo = false;
        // This is a reference comparison. Only the TasaX rates dictionary itself skips the storage
        // cap, because rates are not stock amounts.
        if (donde == misRecursosAcumulablesTasaX)
        {
            esFlujo = true;
        }
        foreach (var kvp in rec)
        {
            if (donde.ContainsKey(kvp.Key))
            {
                donde[kvp.Key] += kvp.Value * s;
            }
            else
            {
                donde.Add(kvp.Key, kvp.Value * s);
            }
            if (misStorage.ContainsKey(kvp.Key))
            {
                if (donde[kvp.Key] > misStorage[kvp.Key] && !esFlujo)
                {
                    donde[kvp.Key] = misStorage[kvp.Key];
                }
                if (!podeNegativo)// Si no puede ser negativo, se queda en 0
                {
                    if (donde[kvp.Key] < 0)
                    {
                        donde[kvp.Key] = 0;
                    }

                }

            }
        }
    }
    /// <summary>
    /// Changes donde in place and returns that same instance, so callers can chain calls or assign
    /// the result.
    /// </summary>
    public Dictionary<RecursosAcumulablesClass, float> SumarRecursosReturn(RecursosAcumulablesClass rec, float floc, Dictionary<RecursosAcumulablesClass, float> donde)
    {
        if (donde.ContainsKey(rec))
        {
            donde[rec] += floc;
        }
        else
        {
            donde.Add(rec, floc);
        }
        return donde;
    }
    /// <summary>
    /// Only entries of rec with a positive value are applied, with the sign taken from suma. For
    /// example, rec {A:5, B:-3} with suma false lowers A by 5 and leaves B as it was.
    /// </summary>
    public void SumarRecursosXAbs(Dictionary<RecursosAcumulablesClass, float> rec, Dictionary<RecursosAcumulablesClass, float> donde, bool suma = true)
    {
        float s;
        if (suma)
        {
            s = 1;
        }
        else
        {
            s = -1;
        }

        foreach (var kvp in rec)
        {
            if (kvp.Value > 0)
            {
                if (donde.ContainsKey(kvp.Key))
                {
                    donde[kvp.Key] += kvp.Value * s;
                }
                else
                {
                    donde.Add(kvp.Key, kvp.Value * s);
                }
            }
        }
    }
    /// <summary>
    /// With gratis set, the answer is always yes. Otherwise each pre entry needs at least
    /// value*cuantas in misRecursosAcumulablesX. The first shortfall returns false, so at most one
    /// message is appended. For example, a cost of 4, cuantas 3 and a stock of 10 report
    /// Ceil(12-10) = 2 more needed.
    /// </summary>
    public bool TieneRecursosAcumulables(int cid, int cuantas = 1, bool verbose = false)
    {
        if (gratis)
        {
            return true;
        }
        //Acumulables
        foreach (KeyValuePair<RecursosAcumulablesClass, float> kvp in ConstruccionesTodas[cid].pre)
        {
            if (!misRecursosAcumulablesX.ContainsKey(kvp.Key))
            {
                // A resource missing from stock reports the single-unit cost, not the amount
                // multiplied by cuantas.
                if (verbose)
                {
                    ControlSc.ayuya += "\n" + ControlSc.Remplazador(Localization.Get("iyouNeedMore"), kvp.Value.ToString(), Localization.Get("resources_" + kvp.Key.nombreCodificado), "", "", "");
                }
                return false;
            }
            if (misRecursosAcumulablesX[kvp.Key] < kvp.Value * cuantas) { 
                if (verbose)
                {
                    ControlSc.ayuya += "\n" + ControlSc.Remplazador(Localization.Get("iyouNeedMore"), Mathf.Ceil((kvp.Value * cuantas - misRecursosAcumulablesX[kvp.Key])).ToString(), Localization.Get("resources_" + kvp.Key.nombreCodificado), "", "", "");
                }
                return false;
            }
        }

        return true;
    }
    /// <summary>
    /// Only negative proAc entries, the consumed flows, are checked. "cazador" passes without
    /// checks while fewer than 3 exist.
    /// </summary>
    public bool TieneRecursosAcumulablesTasa(int cid)
    {
        if (gratis)
        {
            return true;
        }


        //Flujo de los Acumulables (Agua log3/h)
        if (ConstruccionesTodas[cid].noCod == "cazador" && ConstruccionesTodas[cid].nHay < 3)
        {
            return true;
        }
        foreach (KeyValuePair<RecursosAcumulablesClass, float> kvp in ConstruccionesTodas[cid].proAc)
        {
            if (kvp.Value < 0 )
            {
                // A consumed resource with no storage entry, or a storage of zero, blocks the
                // build.
                if (!misStorage.ContainsKey(kvp.Key) || misStorage[kvp.Key]==0)
                {
                    recursoFaltanteAcumulable = 
                    	ControlSc.Remplazador(Localization.Get("inotProd"),Localization.Get("resources_"+kvp.Key.nombreCodificado),"","","","");
                    ControlSc.ayuya += "\n" + recursoFaltanteAcumulable;
                    return false;
                }
                if (!misRecursosAcumulablesTasa.ContainsKey(kvp.Key)) {
                    // A missing rate for trabajo0 is allowed when the construction consumes 5 or
                    // less of it, that is a value from -5 up to 0.
                    if (kvp.Key.nombreCodificado == "trabajo0" && kvp.Value >= -5)
                    {
                        continue;
                    }

                    recursoFaltanteAcumulable = ControlSc.Remplazador(Localization.Get("inotProd"), Localization.Get("resources_" + kvp.Key.nombreCodificado), "", "", "", "");
                    ControlSc.ayuya += "\n" + recursoFaltanteAcumulable;
                    return false;
                }
                if (misRecursosAcumulablesTasa[kvp.Key] < 0) {
                    // A negative overall rate blocks the build, except for comida, which is
                    // tolerated down to -20. For example, -15 passes and -25 fails.
                    if (kvp.Key.nombreCodificado != "comida" || misRecursosAcumulablesTasa[kvp.Key] < -20) {
                        recursoFaltanteAcumulable = "\n" + ControlSc.Remplazador(Localization.Get("inotProd"), Localization.Get("resources_" + kvp.Key.nombreCodificado), "", "", "", "")+". "+ ControlSc.Remplazador(Localization.Get("ineg"), Localization.Get("resources_" + kvp.Key.nombreCodificado), "", "", "", "");
                        ControlSc.ayuya += recursoFaltanteAcumulable;
                        return false;
                    }
                }
                
            }
        }

        return true;
    }
    /// <summary>
    /// Only "estatua" and "micasa" count here. Bloqueado keeps them locked unless
    /// construsYaDesbloqueadas holds them.
    /// </summary>
    public bool EsEasterHuevo(int cid)
    {
        if (ConstruccionesTodas[cid].noCod == "estatua" || ConstruccionesTodas[cid].noCod == "micasa")
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    public bool Bloqueado(Dictionary<string, float> bloqueado, int cid, bool veoPreDesbloqueos = false)
    {
        if (ConstruccionesTodas[cid].stationRange>0 || ConstruccionesTodas[cid].isRail)
        {
            if (!DatosEternos.Instance.DLC_2)
            {
                return true;
            }
        }
        if (ConstruccionesTodas[cid].noDisponible)
        {
            return true;
        }
        if(ConstruccionesTodas[cid].region>0 && DatosEternos.Instance.regionElecta != ConstruccionesTodas[cid].region)
        {
            return true;
        }
        if (
            todoDesbloqueado && !EsEasterHuevo(cid)
            || 
            construsYaDesbloqueadas.Contains(cid)
            )
        {//Si le diste DESBLOQUEADO A TODO y además no es el huevo de pascua
             return false;
        }
        // Pre-unlocks only count when veoPreDesbloqueos is set, and they never apply to the two
        // egg constructions.
        if (construsYaPreDesbloqueadas.Contains(cid) & veoPreDesbloqueos && ConstruccionesTodas[cid].noCod != "estatua" && ConstruccionesTodas[cid].noCod != "micasa")
        {
            return false;
        }
        if (veoPreDesbloqueos && todoPreDesbloqueado && ConstruccionesTodas[cid].noCod != "estatua" && ConstruccionesTodas[cid].noCod != "micasa")
        {
            return false;
        }
        
        int kvance = 0;
        bool listo = true;


        // Keys containing "nConstrus_" need the named construction's nHay to reach the value; for
        // example, a value of 2 needs at least 2 built. Other keys are matched against
        // misVariablesGlobales by nombreCodificado. A key with no matching global variable does
        // not lock anything.
        foreach (KeyValuePair<string, float> kvp in bloqueado)
        {
            if (!kvp.Key.Contains("nConstrus_"))
            {
                foreach (KeyValuePair<VariableGlobalClass, float> kvvp in misVariablesGlobales)
                {
                    if (kvvp.Key.nombreCodificado == kvp.Key)
                    {
                        if (kvvp.Value < kvp.Value)
                        {
                            listo = false;
                        }
                    }
                    kvance++;

                }



            }
            else
            {
                if (cidString2Constru(kvp.Key.Replace("nConstrus_",""),true).nHay < kvp.Value)
                {
                    listo = false;
                }
            }
        }

        // An egg that reaches this point is always reported as locked.
        if (EsEasterHuevo(cid))
        {
            listo = false;
        }
        return !listo;
    }

    /// <summary>
    /// Each call rebuilds misNaturalezaExplotada2. Entries whose cell has no construction, or whose
    /// recursos is null, are left out and so dropped.
    /// </summary>
    public void ReduceRecursosExplotados2()
    {
       // Changes go into a separate dictionary because the live one is being enumerated, and the
       // swap happens after the loop.
       Dictionary<Coordenadas, RecursosExplotando> copia = new Dictionary<Coordenadas, RecursosExplotando>();
        foreach (KeyValuePair<Coordenadas, RecursosExplotando> kvp in misNaturalezaExplotada2)
        {
            if (mapa[kvp.Key.x, kvp.Key.y].constru != null)
            {
                if (kvp.Value.recursos != null)
                {//Posiblemente este monolito no esté tocando naturaleza
                    // When the remaining amount is at or below one extraction, the source is
                    // destroyed if it is still natural terrain. The entry is then pointed at a new
                    // source from RecursoAExplotar. For example, cantidad 10 and cuantoExtrae 3 go
                    // 10, 7, 4, 1, and at 1 the source is exhausted.
                    if (kvp.Value.recursos.cantidad <= kvp.Value.cuantoExtrae)
                    {

                        if (mapa[kvp.Value.recursos.xo, kvp.Value.recursos.yo].tipoEsc == TipoEscaque.naturaleza)
                        {
                            Destruir(kvp.Value.recursos.xo, kvp.Value.recursos.yo, true, false);
                        }
                        copia[new Coordenadas(kvp.Key.x, kvp.Key.y)] = new RecursosExplotando(RecursoAExplotar(kvp.Key.x, kvp.Key.y, mapa[kvp.Key.x, kvp.Key.y].constru), mapa[kvp.Key.x, kvp.Key.y].constru.cuantoExtrae);
                    }
                    else
                    {
                            // Extraction pauses while the stock is full, except in bioma 3 or for
                            // radioactividad. Both dictionaries must contain the resource, or the
                            // indexer throws.
                            if ( misRecursosAcumulablesX[kvp.Value.recursos.recurso] < misStorage[kvp.Value.recursos.recurso] || DatosEternos.Instance.biomaElecto == 3 || kvp.Value.recursos.nombreCodigo == "radioactividad")
                        {//Si su almacen está lleno ya no saco
                            kvp.Value.recursos.cantidad -= kvp.Value.cuantoExtrae;
                        }
                        
                        
                        
                        copia[new Coordenadas(kvp.Key.x, kvp.Key.y)] = kvp.Value;
                    }
                }
            }
        }
        misNaturalezaExplotada2 = copia;
    }
    /// <summary>
    /// Subtracts each exploited amount, destroys sources that reach zero or less, and prints debug
    /// lines. Removal waits until after the loop, because a dictionary cannot be changed while it
    /// is being enumerated.
    /// </summary>
    public void ReduceRecursosExplotados()
    {
        List<RecursosClass> quitaresDe = new List<RecursosClass>();
        print(misNaturalezaExplotada.Count);
        foreach (KeyValuePair<RecursosClass, float> kvp in misNaturalezaExplotada)
        {
            print("Tenía " + kvp.Key.cantidad + " pero le sacaré " + kvp.Value);

            kvp.Key.cantidad -= kvp.Value;
            print(" Así que quedo con " + kvp.Key.cantidad);

            if (kvp.Key.cantidad <= 0)
            {
                Destruir(kvp.Key.xo, kvp.Key.yo);
                quitaresDe.Add(kvp.Key);
            }
        }
        for (int i = 0; i < quitaresDe.Count; i++)
        {
            misNaturalezaExplotada.Remove(quitaresDe[i]);
        }
    }

    /// <summary>
    /// Calls ActualizaConstruccion once for each position in ordenActualizacion, passing the index
    /// along with the fixed arguments -1, -1, false and null.
    /// </summary>
    public void ActualizaConstrucciones()
    {
        for (int i = 0; i < ordenActualizacion.Count; i++)
        {
				ActualizaConstruccion(i,-1,-1,false,null);
        }
    }

}
