/*
 * Runs the city simulation each frame and holds the bombing, map-seeding and water-placement
 * helpers it relies on. Update runs a series of independent timers. Each compares Time.time, or
 * the game tick counter ControlSc.contador for bombs, against a "next action" field plus an
 * interval, so the sun, minimap, ambient sound, road connectivity, economy tick, UI refresh and
 * per-tile updates advance at their own rates. The flags empezamos and empezamosDespues force most
 * of those blocks to run on the first two frames regardless of their timers. Bomb strength,
 * warnings and drops come from the tick counter through FuerzaBomba and SubidaTech, and
 * ExplodeBomb turns nearby buildings abandoned. The map helpers build the empty tile grid, scatter
 * resources in three passes and place water tiles.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using System;
using System.Linq;
using System.Net.Sockets;
using SpiffyBit.Localization;


public partial class Motor : MonoBehaviour {

    /// <summary>
    /// Order matters here. The air-mode listener placement runs even while paused, and every later
    /// block is skipped when paused or after game over. The two start-up flags are only changed at
    /// the very end, so every block that tests them sees the same values throughout the first and
    /// second frames.
    /// </summary>
    void Update () {
        // In air mode a ray along the forward axis places the audio listener 0.8 units above the
        // hit point and moves the minimap marker. The marker is clamped to 15..185 so it stays
        // inside the map image.
        if (ControlSc.airMode) {
            RaycastHit hit;
            Vector3 fbiUp = new Vector3(this.transform.forward.x, 0, this.transform.forward.z);
            Physics.Raycast(transform.position, transform.forward, out hit, 1000f);
            Listeneros.transform.position = new Vector3(hit.point.x, hit.point.y + 0.8f, hit.point.z) - 0 * fbiUp;
            circulo.GetComponent<RectTransform>().anchoredPosition = new Vector3(Mathf.Max(15, Mathf.Min(185, xtoi(hit.point.x) * TailleMiniMap / L)), Mathf.Max(15, Mathf.Min(185, xtoi(hit.point.z) * TailleMiniMap / L)), 0);
        }
        if (estaPausado || gameOver) return;
        
        // The sun interval is scaled by step/stepInicial, so a shorter game step also speeds up
        // the day cycle. Each firing adds 0.03 hours by day and 0.065 hours between 20:00 and
        // 08:00, so nights pass faster. For example, 23.98 + 0.065 wraps to 0.045.
        if (Time.time - stepSol*step/stepInicial > nextActionTimeSol) {
            if (DatosEternos.Instance.avanzaLuzSolito == 1 && step > 0) {
                nextActionTimeSol = Time.time;
                float hDIa = 0.03f;
                if(horaDia > 20 || horaDia < 8) hDIa = 0.065f;
                horaDia += hDIa; horaDia = horaDia % 24;
                ActualizarSol(hDIa);
            }
        }

        // The minimap refresh interval grows with the map side: with L = 80 it is twice stepMM,
        // and with L = 40 it equals stepMM.
        if (Time.time - stepMM * L / 40 > nextActionMM) {
            if (step > 0) {
                nextActionMM = Time.time;
                if (ControlSc.verMiniMapa) StartCoroutine(ControlSc.EcharVistazoMiniMapa());
            }
        }

        // This builds the ambient sound mix. sonidoFinal1 grows with population density within 5
        // tiles of the listener, sonidoFinal2 grows with camera zoom beyond an orthographic size
        // of 35, and sonidoFinal0 takes the remainder.
        float auxPob = VariablesEnUnRadio (xtoi(Listeneros.transform.position.x), xtoi(Listeneros.transform.position.z), VariableLocalStrging2VL("densidad"), 5, 0, 0, false);
        float auxH = Mathf.Max(0,Camera.main.orthographicSize-35);
        float cercaMar = MaresEnUnRadio (xtoi(Listeneros.transform.position.x), xtoi(Listeneros.transform.position.z), 6);
        // Density is capped at 300. Both density and zoom are then blended 5% per frame toward the
        // new value, so the mix drifts rather than jumping when the listener moves.
        auxPob=Mathf.Min(300,auxPob);
        auxPob = poblacionAntes + (auxPob - poblacionAntes) * 0.05f;
        auxH = alturaAntes + (auxH - alturaAntes) * 0.05f;
        float b = auxH; 
        float a, c;
        // c only starts above a density of 20 and reaches at most 2.8, while a = (3 - c)/3 falls
        // as c rises. Dividing by a + b + c makes the three weights sum to 1. Example: a density
        // of 120 with no zoom gives c = 1, a = 2/3 and b = 0, so the weights are 0.4, 0.6 and 0.
        if (auxPob > 20) {
            c = (Mathf.Min(300, auxPob - 20)) / (100);
        } else {c = 0;}
        a = ((3 - c) / 3);
        sonidoFinal0 = a / (a + b + c);
        sonidoFinal1 = c / (a + b + c);
        sonidoFinal2 = b / (a + b + c);
        // Near the sea the first weight is scaled by 1.1 - cercaMar; a cercaMar of 0.5 keeps 60%
        // of it. After this step the three weights no longer sum to 1.
        if(cercaMar>0.1f) {
            sonidoFinal0 *= (1.1f-cercaMar) / 1;
        }
        // Biomes 4 and 1 silence the first channel entirely, and biome 4 also lowers the second
        // channel by 20%.
        if (DatosEternos.Instance.biomaElecto == 4) {
            sonidoFinal0 = 0;
            sonidoFinal1 *= 0.8f;
        }
        if (DatosEternos.Instance.biomaElecto == 1) {
            sonidoFinal0 = 0;
        }
        FijarVolumenEfectosAmbiente();
        // The smoothed values are stored for the next frame's blend.
        poblacionAntes = auxPob;
        alturaAntes = auxH;

        // A one-shot ambient clip is chosen at the listener's tile. With no clip, the next try
        // comes within 0 to 6.2 seconds. Otherwise the wait is the clip length plus a random
        // pause: up to 1 s for clips listed by the water construction, and up to 3.2 s plus the
        // extra delay aa from EligeSonido for all others.
        if (Time.time-stepChincol > nextActionChincol) {
            chincolMovil.GetComponent<AudioSource>().clip = EligeSonido(xtoi(Listeneros.transform.position.x), xtoi(Listeneros.transform.position.z), out float aa);
            if(chincolMovil.GetComponent<AudioSource>().clip == null) {
                nextActionChincol = Time.time + UnityEngine.Random.Range(0, 6.2f);
            } else {
                if (ConstruccionesTodas[cidString2int("agua")].SE_list.Contains(chincolMovil.GetComponent<AudioSource>().clip.name)) {
                    nextActionChincol = Time.time + chincolMovil.GetComponent<AudioSource>().clip.length + UnityEngine.Random.Range(0, 1f);
                } else {
                    nextActionChincol = Time.time + chincolMovil.GetComponent<AudioSource>().clip.length + UnityEngine.Random.Range(0, 3.2f) + aa;
                }                                
                chincolMovil.transform.position = Listeneros.transform.position;
                chincolMovil.GetComponent<AudioSource>().Play();                
            }
        }

        // Connectivity is rebuilt from scratch. Every road, every bridge other than a rail bridge,
        // and every construction that connects or merges roads is reset to 0. Marking then
        // restarts from the last built road tile, and station links are recomputed. Tiles of other
        // types keep their value.
        if (empezamos == false || (Time.time - stepConectividad > nextActionTimeConectividad && stepConectividad > 0)) {
            nextActionTimeConectividad = Time.time;
            for (int i1=0; i1<L; i1++) {
                for (int j1=0; j1<L; j1++) {
                    if (mapa[i1,j1].tipoEsc != TipoEscaque.puente || !mapa[i1,j1].constru.isRail) {
                      if (mapa[i1,j1].tipoEsc == TipoEscaque.camino || mapa[i1,j1].tipoEsc == TipoEscaque.puente 
                          || (mapa[i1,j1].tipoEsc == TipoEscaque.construccion && (mapa[i1,j1].constru.alcanceConexion>0 || mapa[i1,j1].constru.fusionaCaminos)))
                        mapa[i1,j1].conectividad = 0;
                    }                    
                }
            }
            if (haConstruidoUnCamino) MarcarVecinos (caminoReali, caminoRealj);
            EstacionesConectadas();
        }

        // This is the economy tick. It applies resource production, advances the tick counter
        // unless maps are being edited, updates the date and bomb countdown labels, and handles
        // autosave and bomb warnings and drops. It also runs on the first two frames.
        if (empezamos == false || empezamosDespues == false || ((Time.time - step > nextActionTime) && step > 0)) {
            if (cidString2Constru("minimercado",true).nHay > 0 || cidString2Constru("feria", true).nHay > 0) ControlSc.PasaTutorial("servicios");
            if (cidString2Constru("vulcanizacion", true).nHay > 0 || cidString2Constru("ferreteria", true).nHay > 0) ControlSc.PasaTutorial("ferramentas");
            nextActionTime = Time.time;
            ConsideraBonusProduccionRecursos();
            SumarRecursosX(AgregaTrabajoMinimo(misRecursosAcumulablesTasa), misRecursosAcumulablesX, true, false);	   
            ReduceRecursosExplotados2();
            ControlSc.buildingButtonPressed=true;
            if (!editaMapas) ControlSc.contador++;
            ControlSc.contamigos.text = Contador2Fecha(ControlSc.contador);
            if (bombing) {
                ControlSc.timerTech.text = Contador2Fecha(ProximaSubidaTech());
                ControlSc.timerBomba.text = Contador2Fecha(ProximoBombardeo());
            }
            // Autosave fires every 12 * autoSaveCada ticks, counted from the tick the session
            // started on, and never on that tick itself. With autoSaveCada = 2 it saves 24, 48 and
            // 72 ticks in.
            if (ControlSc.contador != empeceContador && autoSaveCada>0 && (ControlSc.contador-empeceContador)%(12*autoSaveCada) == 0) { SavePlayer(true); }
            if (misRecursosAcumulablesTasaX.ContainsKey(RecursosAcumulablesX[recursoAcumulableString2int("carbon")]) &&
                    misRecursosAcumulablesX[RecursosAcumulablesX[recursoAcumulableString2int("madera")]]>=0) ControlSc.PasaTutorial("carbonOK");
            //poner la bomba
            if (bombing && FuerzaBomba(ControlSc.contador) < FuerzaBomba(ControlSc.contador + 12) && ultimaFuerzaBomba != FuerzaBomba(ControlSc.contador + 12)) {
                ultimaFuerzaBomba = FuerzaBomba(ControlSc.contador + 12);
                ControlSc.AvisarArriba(ControlSc.Remplazador(Localization.Get("ibombFuerza"), FuerzaBomba(ControlSc.contador + 12).ToString(), "", "", "", ""), 20, "DA7030");
                ControlSc.Sonar(10);
            }
            // Drops are measured in ticks, not seconds, and are skipped on the first frame. The
            // interval is recomputed from the current bomb frequency at each drop.
            if (bombing && ControlSc.contador - stepBombing > nextActionTimeBombing && empezamos) {
                nextActionTimeBombing = ControlSc.contador;
                stepBombing = ActualizaTiempoBombardeo();
                DropBomb(false);
            }
        }
        // During the first two frames, every station is fed once after its connections are
        // computed.
        if (empezamos==false || empezamosDespues == false) {
            EstacionesConectadas();
            foreach(EstacionClase t in estaciones) {
                AlimentaEstacion (t.posx, t.posy);
            }
        }
        
        // The UI refreshes on its own interval. The last check warns in red when the trabajo1
        // storage is empty while its rate is non-zero, unless gratis is set.
        if (empezamos == false || empezamosDespues == false || ((Time.time - stepMuestra > nextActionTimeMuestra) && stepMuestra > 0)) {
            nextActionTimeMuestra = Time.time;
            ControlSc.PoneCuadroRecursos();
            ControlSc.TextoRecursos2();
            ControlSc.TextoGlobales();
            ControlSc.actualizaTutorial(false,false);
            ControlSc.ModificaPath();
            if (misStorage.ContainsKey(RecursosAcumulablesX[recursoAcumulableString2int("trabajo1")]) && misStorage[RecursosAcumulablesX[recursoAcumulableString2int("trabajo1")]] ==0 && misRecursosAcumulablesTasaX.ContainsKey(RecursosAcumulablesX[recursoAcumulableString2int("trabajo1")]) && misRecursosAcumulablesTasaX[RecursosAcumulablesX[recursoAcumulableString2int("trabajo1")]] !=0 && !gratis) ControlSc.Avisar("<color=red>"+Localization.Get("iEscuelas")+"</color>",10);
        }
        

        // Tile updates are spread across frames: escaquesPorTurno tiles per frame by linear index,
        // wrapping to 0 after L*L. With L = 50 and 100 tiles per frame, a full pass over the 2500
        // tiles takes 25 frames.
        if (escaquesPorTurno > 0) {
            for (int i = primero; i < Mathf.Min(primero + escaquesPorTurno, L * L); i++) {
                ActualizaConstruccion(i);
            }
            primero += (int)escaquesPorTurno;
            if (primero >= L * L) {
                primero = 0;
            }
        }        
        // The next time is advanced by the interval rather than reset to Time.time. If frames fall
        // behind, this block runs on consecutive frames until it catches up. Buttons get a full
        // setup once, then a lighter refresh on every firing.
        if (empezamos == false || empezamosDespues == false || ((Time.time > nextActionTimeActualizaciones) && step > 0)) {
            nextActionTimeActualizaciones += stepActualizaciones;
            ControlSc.actualizarNombresZ();
            if (puseBotonesUnaVez == false) {
                ControlSc.ActualizaBotones(true);
                puseBotonesUnaVez = true;
            }
			ControlSc.ActualizaBotones(false);		
			ActualizaVariablesGlobales();
            streamTest.AlgunLogro();
            TerminaPrologue();
        }
        // Regional policies are activated only on the very first frame.
        if (empezamos == false) ActivaPoliticasRegionales();

        // empezamos becomes true after the first frame and empezamosDespues after the second,
        // which ends the forced start-up runs.
        if (empezamos && !empezamosDespues) empezamosDespues = true;
        empezamos = true;
    }

    /// <summary>
    /// Sets stepBombing to 72 ticks divided by the bomb frequency and also returns it; a frequency
    /// of 2 gives one drop every 36 ticks.
    /// </summary>
    public float ActualizaTiempoBombardeo() {
        float auxind = ControlSc.contador*0;
        stepBombing = auxind + (72f / (DatosEternos.Instance.bombaFrecuencia));
        return stepBombing;
    }
    public void DropBomb (bool dirigido) {
        int xd=-1, yd=-1;
        // A directed drop lands within -7..6 tiles on each axis of the tile given by
        // ControlSc.xInforma and yInforma.
        if (dirigido) {
            xd = ControlSc.xInforma + UnityEngine.Random.Range(-7,7);
            yd = ControlSc.yInforma + UnityEngine.Random.Range(-7,7);
        } else {
            if (escaquesConstruidos.Count() == 0) return; //esto pasa si ganaste por disolución!
            // A random drop picks from escaquesConstruidos, whose entries are "x,y" strings. It
            // retries up to 30 times to hit a construction or patio; if none is hit, the last pick
            // is kept.
            string[] eConstru = escaquesConstruidos[UnityEngine.Random.Range(0, escaquesConstruidos.Count())].Split(new char[] { ',' });
            xd = int.Parse(eConstru[0]); yd = int.Parse(eConstru[1]);
            for (int i = 0; i < 30; i++) {
                if (mapa[xd, yd].tipoEsc == TipoEscaque.construccion || mapa[xd, yd].tipoEsc == TipoEscaque.patio) break;
                eConstru = escaquesConstruidos[UnityEngine.Random.Range(0, escaquesConstruidos.Count())].Split(new char[] { ',' });
                xd = int.Parse(eConstru[0]); yd = int.Parse(eConstru[1]);
            }
        }        
        if (xd == -1) { print ("No pasó nada"); return; }
        int fuerza = FuerzaBomba (ControlSc.contador);
        bool rato = true;
        //adelante y atrás para ver si alguno defiende
        for (int ii = Limites(xd - 8); ii <= Limites(xd + 8); ii++) {
            for (int jj = Limites(yd - 8); jj <= Limites(yd + 8); jj++) {
                // Distance is the larger of the two axis gaps, scanned over a 17 x 17 square
                // clipped by Limites. Each construction or patio is resolved to its owning tile.
                // One defender whose range covers the distance and whose strength is at least the
                // bomb's is enough to stop the strike.
                int distancia = Mathf.Max(Mathf.Abs(ii - xd), Mathf.Abs(jj - yd));
                if (mapa[ii, jj].tipoEsc == TipoEscaque.construccion || mapa[ii, jj].tipoEsc == TipoEscaque.patio) {
                    int[] IjP = ijPatio2ijLonko(ii, jj);
                    int ic = IjP[0];
                    int jc = IjP[1];
                    if (mapa[ic, jc].constru.defenseRange > 0 && mapa[ic, jc].constru.defenseRange >= distancia && fuerza <= mapa[ic, jc].constru.defenseStrength) {
                        rato = false;
                        print("Lo ataja!");
                        break;
                    }
                }
            }
        }
        // Whether the strike hits or is defended, the notice carries a link tagged with the target
        // as "x_y".
        if (rato) {
            ExplodeBomb(xd, yd, 2);
            ControlSc.Sonar(11);
            ControlSc.AvisarArriba(ControlSc.Remplazador(Localization.Get("ibombDrop"), fuerza.ToString(), "", "", "", "") + ". <b><u><LINK=" + (xd).ToString() + "_" + (yd).ToString() + ">"+Localization.Get("iir")+"</LINK></u></b>", 5, "CA3030");
        } else {
            ControlSc.Sonar(12);
            ControlSc.AvisarArriba(ControlSc.Remplazador(Localization.Get("ibombDefended"), fuerza.ToString(), "", "", "", "") + ". <b><u><LINK=" + (xd).ToString() + "_" + (yd).ToString() + ">" + Localization.Get("iir") + "</LINK></u></b>", 5, "30CA30");
        }
    }
    /// <summary>
    /// Maps a tick count to a strength from 1 to 5 using the SubidaTech thresholds multiplied by 60
    /// / bombaFuerza. With bombaFuerza = 1, the strength is 1 up to tick 300, 2 up to 1200, 3 up to
    /// 2700, 4 up to 4500, and 5 after that.
    /// </summary>
    public int FuerzaBomba (float contas) {
        float rafagas = 60 / (DatosEternos.Instance.bombaFuerza);
        if (contas <= rafagas*SubidaTech()[0]) {
            return 1;
        } else if (contas <= rafagas * SubidaTech()[1]) {
            return 2;
        } else if (contas <= rafagas * SubidaTech()[2]) {
            return 3;
        } else if (contas <= rafagas * SubidaTech()[3]) {
            return 4;
        } else {
            return 5;
        }
    }
    public int[] SubidaTech() {
        return new int[] { 5, 20, 45, 75 };
    }
    /// <summary>
    /// Returns the ticks until strength rises, or -1 at the top level. Otherwise it takes the
    /// current level's upper threshold times 60 / bombaFuerza, matching FuerzaBomba's limit, and
    /// subtracts the rounded tick count. Example with bombaFuerza = 1 at tick 250: strength is 1,
    /// the limit is 5 * 60 = 300, so the result is 50.
    /// </summary>
    public int ProximaSubidaTech() {
        if (FuerzaBomba (ControlSc.contador) == 5) return -1;
        return (int)Mathf.Floor((SubidaTech()[FuerzaBomba(ControlSc.contador)-1])*12*5/DatosEternos.Instance.bombaFuerza) - (int)Mathf.Round(ControlSc.contador);

    }
    /// <summary>
    /// Returns the ticks left until nextActionTimeBombing + stepBombing, the point past which
    /// Update drops the next bomb.
    /// </summary>
    public int ProximoBombardeo() {
        return (int)Mathf.Round(-ControlSc.contador + stepBombing + nextActionTimeBombing);
    }
    /// <summary>
    /// Spawns a random bomb effect at the tile centre and affects the square of side 2*radio+1
    /// around it, skipping tiles off the map; radius 2 covers 5 x 5 tiles. Road tiles go through
    /// ConstruirAlto with their raiz, and constructions not already abandoned are abandoned. Patio
    /// tiles are not handled here.
    /// </summary>
    public void ExplodeBomb(int i, int j, int radio) {
        Instantiate(bombs[UnityEngine.Random.Range(0,bombs.Length)], new Vector3(itox(i),0.1f,itox(j)), Quaternion.Euler(0,0,0));
        for (int ii = i - radio; ii <= i + radio; ii++)        {
            for (int jj = j - radio; jj <= j + radio; jj++)            {
                if (Fuera(ii, jj) == false)                    
                {
                    if (mapa[ii, jj].tipoEsc == TipoEscaque.camino) {
                        ConstruirAlto(mapa[ii, jj].constru.raiz, ii, jj);
                    } else if(mapa[ii, jj].tipoEsc == TipoEscaque.construccion && !EstaAbandonado(ii, jj)){
                        Abandona(ii, jj);
                    }                    
                }
            }
        }
    }
    /// <summary>
    /// A tile counts as abandoned when its construction's code, compared in upper case, contains
    /// ABAND. A patio tile is judged by the construction it belongs to, and every other tile type
    /// returns false.
    /// </summary>
    public bool EstaAbandonado (int i, int j) {
        if (mapa[i, j].tipoEsc == TipoEscaque.construccion && mapa[i, j].constru.noCod.ToUpper().Contains("ABAND")) return true;
        if (mapa[i, j].tipoEsc == TipoEscaque.patio) {
            int[] ijP = ijPatio2ijLonko(i, j);
            if (mapa[ijP[0], ijP[1]].constru.noCod.ToUpper().Contains("ABAND")) return true;
        }
        return false;
    }

    /// <summary>
    /// Only prints achievement keys to the log. Each condition is tested on its own, so higher
    /// tiers print together with lower ones: 400 green areas prints both GREEN_AREAS_1 and
    /// GREEN_AREAS_2.
    /// </summary>
    public void AlgunLogroSimulacion() {
        if (ControlSc.MiVG("verdes")>=20) print("GREEN_AREAS_1");
        if (ControlSc.MiVG("verdes")>=300) print("GREEN_AREAS_2");
        if (ControlSc.MiVG("verdes")>=1500) print("GREEN_AREAS_3");
        if (ControlSc.MiVG("deporte")>=20) print("SPORTS_1");
        if (ControlSc.MiVG("deporte")>=200) print("SPORTS_2");
        if (ControlSc.MiVG("deporte")>=1000) print("SPORTS_3");
        if (ControlSc.MiVG("cultura")>=20) print("CULTURE_1");
        if (ControlSc.MiVG("cultura")>=200) print("CULTURE_2");
        if (ControlSc.MiVG("cultura")>=1000) print("CULTURE_3");
        if (ControlSc.MiVG("fe")>=10) print("FAITH_1");
        if (ControlSc.MiVG("fe")>=150) print("FAITH_2");
        if (ControlSc.MiVG("fe")>=1000) print("FAITH_3");
        if (ControlSc.MiVG("bienestar")>=10) print("FELIZ_1");
        if (ControlSc.MiVG("bienestar")>=14) print("FELIZ_2");
        if (ControlSc.MiVG("bienestar")>=18) print("FELIZ_3");
        if (ControlSc.MiVG("bienestar")>=20) print("FELIZ_4");
        // The unhappiness keys also need at least 5000 inhabitants, and the two SINGAPUR keys only
        // apply when LReal is 50.
        if (ControlSc.MiVG("bienestar")<=5 && ControlSc.MiVG("poblacion")>=5000) print("FELIZ_01");
        if (ControlSc.MiVG("bienestar")<=0 && ControlSc.MiVG("poblacion")>=5000) print("FELIZ_02");
        if (ControlSc.MiVG("bienestar")<=-18 && ControlSc.MiVG("poblacion")>=5000) print("FELIZ_03");
        if (ControlSc.MiVG("vidaNocturna")>=20) print("NIGHT_LIFE_1");
        if (ControlSc.MiVG("vidaNocturna")>=200) print("NIGHT_LIFE_2");
        if (ControlSc.MiVG("vidaNocturna")>=1200) print("NIGHT_LIFE_3");
        if (ControlSc.MiVG("poblacion")>=1000) print("POPULATION_1");
        if (ControlSc.MiVG("poblacion")>=75000) print("POPULATION_2");
        if (ControlSc.MiVG("poblacion")>=200000) print("POPULATION_3");
        if (ControlSc.MiVG("poblacion")>=40000 && DatosEternos.Instance.LReal==50) print("SINGAPUR_1");
        if (ControlSc.MiVG("poblacion")>=70000 && DatosEternos.Instance.LReal==50) print("SINGAPUR_2");
        if (ControlSc.MiVG("contaminacion")>=1000) print("CONTAMINACION_1");
        if (ControlSc.MiVG("contaminacion")>=10000) print("CONTAMINACION_2");

        if (ControlSc.MiVG("vidaNocturna")>=200 && ControlSc.MiVG("verdes")>=200 && ControlSc.MiVG("autoorganizacion")>=200 && ControlSc.MiVG("bienestar")>=15) print("COOL_CITY");
        if (ControlSc.MiVG("cultura")>=100 && ControlSc.MiVG("deporte")>=200 && ControlSc.MiVG("fe")>=100 && ControlSc.MiVG("bienestar")>=14) print("FAITH_SPORT");
        if (ControlSc.MiVG("autoorganizacion")>=200 && ControlSc.MiVG("bienestar")>=12) print("ANARQUIA_1");
        if (ControlSc.MiVG("autoorganizacion")>=400 && ControlSc.MiVG("bienestar")>=13) print("ANARQUIA_2");

        if (cidString2Constru("villa",true).nHay>=10) print("VILLAS");
        // In these checks, the call with false is tested for null before the call with true reads
        // nHay.
        if (cidString2Constru("molinoAgua",false)!=null && cidString2Constru("molinoAgua",true).nHay>=10) print("MILLS");
        if (cidString2Constru("banco",false)!=null && cidString2Constru("banco",true).nHay>=20) print("BANCO_1");
        if (cidString2Constru("banco",false)!=null && cidString2Constru("banco",true).nHay>=100) print("BANCO_2");
        if (cidString2Constru("HLM0",false)!=null && cidString2Constru("HLM0",true).nHay>=40) {print("WELFARE_1");print("ça marche!");}
        if (cidString2Constru("HLM2",false)!=null && cidString2Constru("HLM2",true).nHay>=400) print("WELFARE_2");
        if (cidString2Constru("campo",false)!=null && cidString2Constru("campo",true).nHay>=4000) print("GRANJA_1");
        if (cidString2Constru("campo",false)!=null && cidString2Constru("campo",true).nHay>=7000) print("GRANJA_2");
        if (cidString2Constru("rebelde",false)!=null && cidString2Constru("rebelde",true).nHay>=20) print("REBELDES_1");
        if (cidString2Constru("rebelde",false)!=null && cidString2Constru("rebelde",true).nHay>=50) print("REBELDES_2");
        if (cidString2Constru("abandonado",false)!=null && cidString2Constru("abandonado",true).nHay>=100) print("CRISIS_1");
        if (cidString2Constru("abandonado",false)!=null && cidString2Constru("abandonado",true).nHay>=1000) print("CRISIS_2");
        if (cidString2Constru("muelle",false)!=null && cidString2Constru("pescadores",false)!=null && cidString2Constru("muelle",true).nHay>=10 && cidString2Constru("pescadores",true).nHay>=50) print("FISHING");
        if (cidString2Constru("panelSolar",false)!=null && cidString2Constru("eolica",false)!=null && cidString2Constru("panelSolar",true).nHay>=100 && cidString2Constru("eolica",true).nHay>=100) print("CLEAN");
        if (cidString2Constru("mall",false)!=null && cidString2Constru("pobla",false)!=null 
            && cidString2Constru("pechonhos",false)!=null && cidString2Constru("estacionamiento",false)!=null 
            && cidString2Constru("mall",true).nHay>=5 && cidString2Constru("pobla",true).nHay>=100 && cidString2Constru("pechonhos",true).nHay>=100 && cidString2Constru("estacionamiento",true).nHay>=50) print("MURICA_1");
        if (cidString2Constru("mall",false)!=null && cidString2Constru("pobla",false)!=null 
            && cidString2Constru("pechonhos",false)!=null && cidString2Constru("estacionamiento",false)!=null 
            && cidString2Constru("mall",true).nHay>=20 && cidString2Constru("pobla",true).nHay>=500 && cidString2Constru("pechonhos",true).nHay>=1000 && cidString2Constru("estacionamiento",true).nHay>=100) print("MURICA_2");

        if (misRecursosAcumulablesX[RecursosAcumulablesX[recursoAcumulableString2int("madera")]] >= 5000) print("MADERA_0");
        // The food keys read the gross rate dictionary and check that the key exists first.
        if (misRecursosAcumulablesTasaBruta.ContainsKey(RecursosAcumulablesX[recursoAcumulableString2int("comida")]) &&
                misRecursosAcumulablesTasaBruta[RecursosAcumulablesX[recursoAcumulableString2int("comida")]] >= 100000) print("COMIDA_1");
        if (misRecursosAcumulablesTasaBruta.ContainsKey(RecursosAcumulablesX[recursoAcumulableString2int("comida")]) &&
                misRecursosAcumulablesTasaBruta[RecursosAcumulablesX[recursoAcumulableString2int("comida")]] >= 200000) print("COMIDA_2");
        
    }

    /// <summary>
    /// Returns every tile coordinate of the L x L map in random order using a Fisher–Yates shuffle.
    /// Position i swaps with a random index from i to the end (integer Random.Range excludes the
    /// upper bound), so every order is equally likely.
    /// </summary>
    public List<int[]> OrdenActualizacion() {
        List<int[]> retor = new List<int[]>();
        for (int i = 0; i < L; i++) {
            for (int j = 0; j < L; j++) {
                retor.Add(new int[] { i, j });
            }
        }
        for (int i = 0; i < retor.Count; ++i) {
            int[] tmp = retor[i];
            int a = UnityEngine.Random.Range(i, retor.Count);
            retor[i] = retor[a];
            retor[a] = tmp;
        }
        return retor;
    }

    /// <summary>
    /// Builds a fresh N x N grid; the parameter L shadows the field of the same name. Each tile's
    /// biome is computed from its position and semilla, or copied from biomaCargado when one is
    /// given, in which case biomaCargado must cover N x N.
    /// </summary>
    EscaqueClass[,] MapaVacioEscaques (int L, int[,] biomaCargado = null) {
        int N = L;
        EscaqueClass[,] retor = new EscaqueClass[N, N];
        for (int i = 0; i < N; ++i) {
            for (int j = 0; j < N; ++j) {
                retor[i, j] = new EscaqueClass();
                if (biomaCargado == null) {
                    retor[i, j].bioma = InicSc.CalcularBioma (i, j,N, semilla);
                } else {
                    retor[i, j].bioma = biomaCargado[i, j];
                }
            }
        }
        return retor;
    }

    /// <summary>
    /// Seeds resources in three passes, each filling only tiles still of type nada.
    /// </summary>
    void AgregarRecursosEnMapa() {
        foreach (RecursosClass miRe in RecursosTodos) {            
            // For clustered resources, valorFrecuencia1 is the number of clusters, each started at
            // a random empty tile at least 2 tiles from the edge, and valorFrecuencia2 is the
            // cluster size. Further tiles come from a random walk of -1..1 steps per axis, clamped
            // by Limites, continuing from the last placed tile.
            if (!miRe.frecuenteOBolas) {
                for (int q = 0; q < miRe.valorFrecuencia1; q++) {
                    int ini = UnityEngine.Random.Range(2, L - 2);
                    int inj = UnityEngine.Random.Range(2, L - 2);
                    while (mapa[ini, inj].tipoEsc != TipoEscaque.nada) {
                        ini = UnityEngine.Random.Range(2, L - 2);
                        inj = UnityEngine.Random.Range(2, L - 2);
                    }
                    PonerRecurso(miRe.nombreCodigo, ini, inj);                    
                    for (int w = 0; w < (miRe.valorFrecuencia2-1); w++) {
                        ini = Limites(ini + UnityEngine.Random.Range(-1, 2)); inj = Limites(inj + UnityEngine.Random.Range(-1, 2));
                        while (mapa[ini, inj].tipoEsc != TipoEscaque.nada) {
                            ini = Limites(ini + UnityEngine.Random.Range(-1, 2)); inj = Limites(inj + UnityEngine.Random.Range(-1, 2));
                        }                        
                        PonerRecurso(miRe.nombreCodigo, ini, inj);                        
                    }
                }
            }
        }
        for (int i = 0; i < L; i++) {
            for (int j = 0; j < L; j++) {                
                foreach (RecursosClass miRe in RecursosTodos) {                   
                    // For scattered resources, valorFrecuencia1 is a per-tile probability: 0.02
                    // places the resource on about 2% of the tiles still empty when it is tried.
                    // Resources are tried in RecursosTodos order.
                    if (mapa[i,j].tipoEsc == TipoEscaque.nada && miRe.frecuenteOBolas) {
                        if (UnityEngine.Random.value < miRe.valorFrecuencia1) {
                            PonerRecurso(miRe.nombreCodigo, i, j);                            
                        }
                    }
                }
            }
        }
        for (int i = 0; i < L; i++) {
            for (int j = 0; j < L; j++) {
                foreach (RecursosClass miRe in RecursosTodos) {
                    // Every tile still empty gets the first resource in RecursosTodos marked
                    // fondo; the break stops later background resources from being tried.
                    if (mapa[i, j].tipoEsc == TipoEscaque.nada && miRe.fondo) {
                        PonerRecurso(miRe.nombreCodigo, i, j);                
                        break;
                    }
                }
            }
        }

    }
    /// <summary>
    /// Turns a tile into water. Any type other than "pond" sets aguaBase, and "salada" also marks
    /// the tile as salt. The two values CualAgua returns for the biome's water construction code
    /// become the first two arguments of the 1 x 1 placement used to build it. Adjacent water is
    /// updated after the build, and the tile's placement and miPaciencia are then cleared.
    /// </summary>
    public void PonerAgua(int x, int yp, string tipo) {
        if (tipo != "pond") {
            mapa[x, yp].aguaBase = true;
            if (tipo == "salada") mapa[x, yp].aguaSalada = true;
        }
        mapa[x, yp].tipoEsc = TipoEscaque.agua;
        int[] agui = CualAgua(x, yp, ConstruccionesTodas[biomizarConstrus("agua",x,yp)].noCod);
        EmplazamientoClass emplaAgua = new EmplazamientoClass(agui[0], agui[1], 1, 1, 0, 0, 1, 1);
        Construir(cidString2int("agua"), x, yp, emplaAgua,false, true);
        ActualizaAguasAdjyacentes(x, yp);
        mapa[x, yp].emplazamiento = null;
        mapa[x, yp].miPaciencia = 0;
    }
}
