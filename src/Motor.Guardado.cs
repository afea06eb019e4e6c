/*
 * Checks whether a building type may sit on a grid tile, keeps the L×L tile grid in bounds, adds
 * and removes alert markers on tiles, tells which tiles cars, boats or trains can use, saves and
 * loads the game, checks the desert unlock and the prologue win, and sets audio volume. The
 * placement check looks at water, then at nearby buildings, local variables, resources and road
 * access. It stops at the first rule that fails. When asked, it adds the reason as a new line to
 * ControlSc.ayuya. Saving writes a short record and a full Game record that share one timestamp
 * string. Loading reads that data back into DatosEternos.Instance, calls Init(game), rebuilds each
 * tile's building with Construir, and then restores storage, policies and unlocks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;
using System.Linq;
using SpiffyBit.Localization;
using Steamworks;
public partial class Motor : MonoBehaviour {
	/// <summary>
	/// Returns false at the first rule that fails and true only if all pass. Setting tolerante
	/// loosens each count by tolerancia and skips soloMejora entries in the first two loops.
	/// Setting paraConstruir lets caminoIrresponsable skip the road check.
	/// </summary>
	public bool SatisfaceRestricciones(int cid, int i, int j, EmplazamientoClass figura, bool tolerante, bool verba=false, bool consideraTaille=true, bool paraConstruir=false){
		float valorEnEseRadio;
		string n;
		if(!consideraTaille){
			return true;
		}
		// Builds n, the localized list of water kinds this building accepts, for the message only.
		// For example, with sea and river accepted but not artificial water, n is the localized
		// "sea or river". When river and artificial are both accepted, the three-way text replaces
		// the two-way one.
		if(ConstruccionesTodas[cid].costero || ConstruccionesTodas[cid].riverside){
			n = "";
			if(ConstruccionesTodas[cid].canWaterSea){
				n = Localization.Get("isea").ToLower();
				if(ConstruccionesTodas[cid].canWaterRiver){
					n = n + " " + Localization.Get("ior").ToLower()+ " " + Localization.Get("iriver").ToLower();
				}else if(ConstruccionesTodas[cid].canWaterArtificial){
					n = n + " " + Localization.Get("ior").ToLower()+ " " + Localization.Get("iartif").ToLower();
				}
				if(ConstruccionesTodas[cid].canWaterRiver && ConstruccionesTodas[cid].canWaterArtificial){
					n = Localization.Get("isea").ToLower() + " " + Localization.Get("ior").ToLower()+ " " + Localization.Get("iriver").ToLower() + " " + Localization.Get("ior").ToLower() + " " + Localization.Get("iartif").ToLower();
				}
			}else{
				if(ConstruccionesTodas[cid].canWaterRiver){
					n = Localization.Get("iriver").ToLower();
				}else if(ConstruccionesTodas[cid].canWaterArtificial){
					n = Localization.Get("iartif").ToLower();
				}
				if(ConstruccionesTodas[cid].canWaterRiver && ConstruccionesTodas[cid].canWaterArtificial){
					n = Localization.Get("iriver").ToLower() + " " + Localization.Get("ior").ToLower() + " " + Localization.Get("iartif").ToLower();
				}
			}
			// Each nested test passes on to the next only when that water kind is not accepted or
			// none of it is adjacent. The building therefore fails only when no accepted kind of
			// water borders (i, j).
			if(!ConstruccionesTodas[cid].canWaterArtificial || !VecinoAguaArtificial(i, j)){
				if(!ConstruccionesTodas[cid].canWaterRiver || !VecinoAguaRio(i, j)){
					if(!ConstruccionesTodas[cid].canWaterSea || !VecinoAguaMar(i, j)){
						// A sea-accepting building gets one more chance when
						// ControlSc.CalcularMenorTailleModelo for it is not 1. It then passes if
						// sea borders (i+1, j), (i, j+1) or (i+1, j+1).
						if(
							!ConstruccionesTodas[cid].canWaterSea || 
							ControlSc.CalcularMenorTailleModelo(ConstruccionesTodas[cid].noCod) == 1 || (!VecinoAguaMar(i+1, j+1) && !VecinoAguaMar(i+1, j) && !VecinoAguaMar(i, j+1))
						){
							if(verba){
								ControlSc.ayuya = ControlSc.ayuya + "\n" + ControlSc.Remplazador(Localization.Get("icloseWater"), ControlSc.NombreConstru(ConstruccionesTodas[cid].noCod), n, "", "", "");
							}
							return false;
						}
					}
				}
			}
		}
		// Each construRadio entry keys another building to a RadioClass. If masQue is true, cuanto
		// is a minimum; otherwise it is a maximum. With tolerance 0.2 and cuanto 10, the minimum
		// becomes ceil(8)=8 and the maximum ceil(12)=12. A minimum of 3 gives ceil(2.4)=3, so
		// small minimums may not drop.
		float cant = 0f;
		foreach(KeyValuePair<string, RadioClass> kvp in ConstruccionesTodas[cid].construRadio)
		{
			cant = kvp.Value.cuanto;
			if(!tolerante || !kvp.Value.soloMejora){
				if(tolerante && kvp.Value.masQue){
					cant = Mathf.Ceil(cant * (1-tolerancia));
				}else if(tolerante && !kvp.Value.masQue){
					cant = Mathf.Ceil(cant * (1+tolerancia));
				}
				valorEnEseRadio  = ConstrusEnUnRadio(i, j, ConstruccionesTodas[cid].noCod, kvp.Key, kvp.Value.radio);
				if(valorEnEseRadio < cant && kvp.Value.masQue){
					if(verba){
						// A radio of 0 uses a different localization key, one with no radius
						// number. The message shows the original cuanto, not the loosened cant.
						if(kvp.Value.radio>0){
							ControlSc.ayuya = ControlSc.ayuya + "\n" + ControlSc.Mayuscula(Localization.Get("iyouHave"))+ " " + valorEnEseRadio.ToString() + " / " + kvp.Value.cuanto.ToString() + " " +ControlSc.NombreConstru(cidString2Constru(kvp.Key, true).noCod) + " " + ControlSc.Remplazador(Localization.Get("iradioY"), kvp.Value.radio.ToString(), "", "", "","");
						}else{
							ControlSc.ayuya = ControlSc.ayuya + "\n" + ControlSc.Mayuscula(Localization.Get("iyouHave"))+ " " + valorEnEseRadio.ToString() + " / " + kvp.Value.cuanto.ToString() + " " +ControlSc.NombreConstru(cidString2Constru(kvp.Key, true).noCod) + " " + Localization.Get("iradioYCidade");
						}
					}
					return false;
				}
				if(valorEnEseRadio > cant && !kvp.Value.masQue){
					if(verba){
						string ndia = "";
						// For maximums, a radio of 0 adds "Cidade" to the key. When cuanto is 0,
						// the trailing ioMenos word is left out.
						if(kvp.Value.radio==0){
							ndia = "Cidade";
						}
						if(kvp.Value.cuanto==0){
							ControlSc.ayuya = ControlSc.ayuya + "\n" + ControlSc.Mayuscula(Localization.Get("iyouHave"))+ " " + valorEnEseRadio.ToString() + "  " + ControlSc.NombreConstru(cidString2Constru(kvp.Key, true).noCod)  + " " + ControlSc.Remplazador(Localization.Get("iradioY"+ndia), kvp.Value.radio.ToString(), "", "", "","") +", " + Localization.Get("iyouNeed") + " " + kvp.Value.cuanto.ToString();
						}else{
							ControlSc.ayuya = ControlSc.ayuya + "\n" + ControlSc.Mayuscula(Localization.Get("iyouHave"))+ " " + valorEnEseRadio.ToString() + "  " + ControlSc.NombreConstru(cidString2Constru(kvp.Key, true).noCod)  + " " + ControlSc.Remplazador(Localization.Get("iradioY"+ndia), kvp.Value.radio.ToString(), "", "", "","") +", " + Localization.Get("iyouNeed") + " " + kvp.Value.cuanto.ToString() + " " + Localization.Get("ioMenos");
						}
					}
					return false;
				}
			}
		}
		float val2;
		// Local variables are measured with the entry's umbral. Under tolerante, the whole check
		// is skipped for buildings whose stationRange is above 0. val2 is still computed in that
		// case.
		foreach(KeyValuePair<VariablesLocalesClass, RadioClass> kvp in ConstruccionesTodas[cid].necVa)
		{
			val2 = VariablesEnUnRadio(i, j, kvp.Key, kvp.Value.radio, kvp.Value.umbral, cid, consideraTaille); 
			cant = kvp.Value.cuanto;
			if(!tolerante || !kvp.Value.soloMejora){
				if(!tolerante || ConstruccionesTodas[cid].stationRange <=0){
					if(tolerante && kvp.Value.masQue){
						cant = Mathf.Ceil(cant * (1-tolerancia));
					}else if(tolerante && !kvp.Value.masQue){
						cant = Mathf.Ceil(cant * (1+tolerancia));
					}
					if(val2 < cant && kvp.Value.masQue){
						if(verba){
							ControlSc.ayuya = ControlSc.ayuya + "\n" + ControlSc.Mayuscula(Localization.Get("iyouHave"))+ " " + val2.ToString() + " / " + kvp.Value.cuanto.ToString() + " " + Localization.Get("lv_" + kvp.Key.nombreCodificado) + " " + ControlSc.Remplazador(Localization.Get("iradioY"), kvp.Value.radio.ToString(), "", "", "","");
						}
						return false;
					}
					if(val2 > cant && !kvp.Value.masQue){
						if(verba){
							ControlSc.ayuya = ControlSc.ayuya + "\n" + ControlSc.Mayuscula(Localization.Get("iyouHave"))+ " " + val2.ToString() + " " + Localization.Get("lv_" + kvp.Key.nombreCodificado) + " " + ControlSc.Remplazador(Localization.Get("iradioY"), kvp.Value.radio.ToString(), "", "", "","") +", " + Localization.Get("iyouNeed") + " " + kvp.Value.cuanto.ToString() + " " + Localization.Get("ioMenos");
						}
						return false;
					}	
				}
			}
		}
		// This resource loop does not check soloMejora, so under tolerante every entry is loosened
		// and none is skipped.
		foreach(KeyValuePair<RecursosAcumulablesClass, RadioClass> kvp in ConstruccionesTodas[cid].necRec)
		{
			valorEnEseRadio  = RecursosEnUnRadio(i, j, kvp.Key, kvp.Value.radio, cid);
			cant = kvp.Value.cuanto;
			if(tolerante && kvp.Value.masQue){
				cant = Mathf.Ceil(cant * (1-tolerancia));
			}else if(tolerante && !kvp.Value.masQue){
				cant = Mathf.Ceil(cant * (1+tolerancia));
			}
			if(valorEnEseRadio < cant && kvp.Value.masQue){
				if(verba){
					ControlSc.ayuya = ControlSc.ayuya + "\n" + ControlSc.Mayuscula(Localization.Get("iyouHave"))+ " " + valorEnEseRadio.ToString() + " / " + kvp.Value.cuanto.ToString() + " " + Localization.Get("resources_" + kvp.Key.nombreCodificado) + " " + ControlSc.Remplazador(Localization.Get("iradioY"), kvp.Value.radio.ToString(), "", "", "","");
				}
				return false;
			}
			if(valorEnEseRadio > cant && !kvp.Value.masQue){
				if(verba){
					ControlSc.ayuya = ControlSc.ayuya + "\n" + ControlSc.Mayuscula(Localization.Get("iyouHave"))+ " " + valorEnEseRadio.ToString() + " " + Localization.Get("resources_" + kvp.Key.nombreCodificado) + " " + ControlSc.Remplazador(Localization.Get("iradioY"), kvp.Value.radio.ToString(), "", "", "","") +", " + Localization.Get("iyouNeed") + " " + kvp.Value.cuanto.ToString() + " " + Localization.Get("ioMenos");
				}
				return false;
			}		
		}
		// Only buildings with conexion above 0 need a road within that range, checked by
		// CaminosEnUnRadio for this footprint.
		if(ConstruccionesTodas[cid].conexion > 0 && !(caminoIrresponsable && paraConstruir)){
			if(!CaminosEnUnRadio(i, j, ConstruccionesTodas[cid].conexion, figura, cid)){
				if(verba){
					ControlSc.ayuya = ControlSc.ayuya + "\n" + ControlSc.NombreConstru(ConstruccionesTodas[cid].noCod) + " " + ControlSc.Remplazador(Localization.Get("icaminos"), ConstruccionesTodas[cid].conexion.ToString(), "", "", "","");
				}
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Clamps an index into 0..L-1. With L=64, -3 gives 0, 64 gives 63 and 10 stays 10.
	/// </summary>
	public int Limites(int x){
		if(x<0){
			return 0;
		}
		if(x>=L){
			return L-1;
		}
		return x;
	}
	/// <summary>
	/// True when either coordinate is outside the L×L grid.
	/// </summary>
	public bool Fuera(int x, int y){
		if(x<0 || y<0){
			return true;		
		}
		if(x>=L || y>=L){
			return true;		
		}
		return false;
	}
	/// <summary>
	/// Clamps into 0..L, one wider than Limites. With L=64, 70 gives 64.
	/// </summary>
	public int LimitesExt(int x){
		if(x<0){
			return 0;
		}
		if(x>=L+1){
			return L;
		}
		return x;
	}
	/// <summary>
	/// Buildings marked abandonaRapido never get an alert.
	/// </summary>
	public void PonerAlerta(int i, int j){
		GameObject alert;
		if(mapa[i, j].tipoEsc == TipoEscaque.construccion && mapa[i, j].constru.abandonaRapido){
			return;
		}
		// Roads alert at patience 0 or less. Other tiles alert only at -pacienciaMostrar or less.
		// With pacienciaMostrar 5, a house at -4 gets no alert and one at -5 does.
		if((mapa[i, j].miPaciencia <= -pacienciaMostrar && mapa[i, j].tipoEsc != TipoEscaque.camino) || (mapa[i, j].miPaciencia <= 0 && mapa[i, j].tipoEsc == TipoEscaque.camino)){
			// Stops a second marker being stacked on a tile that already has one.
			if(!TieneAlerta(i, j)){
				// The marker is placed 5 units above the tile object and parented to it.
				// TieneAlerta and SacarAlerta look for it among that object's children tagged
				// "alerta".
				alert = Instantiate(alerta, new Vector3(mapa[i, j].Objeto.transform.position.x, mapa[i, j].Objeto.transform.position.y + 5, mapa[i, j].Objeto.transform.position.z ), Quaternion.identity, mapa[i, j].Objeto.transform);
				// When the parent's x scale is exactly ±1, the marker shrinks to a tenth. Its x
				// scale is used for all three axes.
				if(Mathf.Abs(mapa[i, j].Objeto.transform.localScale.x) == 1f){
					alert.transform.localScale = new Vector3(alert.transform.localScale.x*.1f, alert.transform.localScale.x*.1f, alert.transform.localScale.x*.1f);
				}
				alert.GetComponent<MiraDeFrente>().listenero = Listeneros;
				alert.GetComponent<MiraDeFrente>().ControlSc = this.ControlSc;
				// The marker is always created. It is shown only when verAlertas and
				// ControlSc.airMode are both true.
				alert.SetActive(verAlertas && ControlSc.airMode);
			}

		}
	}
	/// <summary>
	/// Returns false when the tile has no object or no children.
	/// </summary>
	public bool TieneAlerta(int i, int j){
		if(mapa[i, j].Objeto!=null && mapa[i, j].Objeto.transform.childCount>0){
			foreach (Transform child in mapa[i, j].Objeto.transform){
				if(child.tag == "alerta"){
					return true;
				}
			}
		}
		return false;
	}
	/// <summary>
	/// Removes every child tagged "alerta". Unity's Destroy takes effect at the end of the frame,
	/// so TieneAlerta may still see the marker until then.
	/// </summary>
	public void SacarAlerta(int i, int j){
		if(mapa[i, j].Objeto!=null && mapa[i, j].Objeto.transform.childCount>0){
			foreach (Transform child in mapa[i, j].Objeto.transform){
				if(child.tag == "alerta"){
					Destroy(child.gameObject);
				}
			}
		}
	}
	/// <summary>
	/// For "bote", only water tiles count. For "auto", a tile must pass EsCaminoParaAutos and be a
	/// non-rail road or bridge. For "tren", a construction, road or bridge tile counts only if it
	/// isRail. For example, "tren" on a non-rail road skips the road branch and fails the rail
	/// test, so it returns false. Other tipo values use only the road and bridge branch.
	/// </summary>
	public bool esRecorrible(int i, int j, string tipo="auto"){//tipo "auto" o "bote"
		if(Fuera(i, j)){
			return false;
		}
		if(tipo == "bote" && mapa[i,j].tipoEsc == TipoEscaque.agua){
			return true;
		}else if(tipo == "bote" && mapa[i,j].tipoEsc != TipoEscaque.agua){
			return false;
		}
		if(!EsCaminoParaAutos(i, j) && tipo=="auto"){
			return false;
		}
		if(mapa[i,j].tipoEsc == TipoEscaque.camino || mapa[i,j].tipoEsc == TipoEscaque.puente){
			if(tipo != "tren" && !mapa[i, j].constru.isRail){
				return true;
			}
		}
		if(tipo == "tren"){
			if(mapa[i, j].tipoEsc == TipoEscaque.construccion || mapa[i, j].tipoEsc == TipoEscaque.camino || mapa[i, j].tipoEsc == TipoEscaque.puente){
				if(mapa[i, j].constru.isRail){
					return true;
				}
			}
		}
		return false;
	}
	/// <summary>
	/// The forbidden list wins first, then the allowed list. A non-empty allowed list that lacks
	/// the biome rejects the tile. With biomasPode {2,3}, biome 4 is rejected. With both lists
	/// empty, every biome is allowed.
	/// </summary>
	public bool BiomaPermite(int cidInt, int i, int j){
		int elbioma = mapa[i, j].bioma;
		if(ConstruccionesTodas[cidInt].biomasNoPode.Contains(elbioma)){
			return false;
		}
		if(ConstruccionesTodas[cidInt].biomasPode.Contains(elbioma)){
			return true;
		}
		if(ConstruccionesTodas[cidInt].biomasPode.Count > 0){
			return false;
		}
		return true;
	}
	/// <summary>
	/// Works on a new dictionary, so tasas keeps its entries. The "trabajo0" rate is raised to at
	/// least minimoTrabajoTasa only if that key exists. With a rate of 0.1 and a minimum of 0.5,
	/// the result is 0.5.
	/// </summary>
	public Dictionary<RecursosAcumulablesClass, float> AgregaTrabajoMinimo(Dictionary<RecursosAcumulablesClass, float> tasas){
		RecursosAcumulablesClass obtenedorDeTrabajo = InicSc.string2recursoAcumulable(RecursosAcumulablesX, "trabajo0");
		Dictionary<RecursosAcumulablesClass, float> returnable = new Dictionary<RecursosAcumulablesClass, float>(tasas);
		if(returnable.ContainsKey(obtenedorDeTrabajo)){
			returnable[obtenedorDeTrabajo] = Mathf.Max(returnable[obtenedorDeTrabajo], minimoTrabajoTasa);
		}
		return returnable;
	}
	/// <summary>
	/// A coroutine that moves the object from startPos to destinationtPos over tiempoTransicion
	/// seconds. The last pass can have percentComplete above 1, but Vector3.Lerp clamps t, so the
	/// object ends exactly at the destination. The null check covers an object destroyed mid-move.
	/// </summary>
	private IEnumerator animacionConstruir(Vector3 startPos, Vector3 destinationtPos, GameObject construObjetoc){ 
	    float startTime = Time.time;
	    float percentComplete = 0;

	    while (percentComplete <= 1) {
	        percentComplete = (Time.time - startTime) / tiempoTransicion;
			if(construObjetoc != null){
				construObjetoc.transform.position = Vector3.Lerp(startPos, destinationtPos, percentComplete);
			}
	        yield return null;
	    }
	}
	public void GanarTodosLosRecursos(){
		SumarRecursosX(misStorage, misRecursosAcumulablesX, true, true);
	}
	private float movimientoAparecenConstrus(float x){
		return x;
	}
	/// <summary>
	/// Destroys every object tagged "bloque". The removal happens at the end of the frame.
	/// </summary>
	public void BorrarTodoElMapa(){
		GameObject[] bloques= GameObject.FindGameObjectsWithTag("bloque");
		foreach(GameObject g in bloques){
			Destroy(g);
		}
	}
	/// <summary>
	/// Writes the summary record. The fecha passed in names the save, while game.fecha stores the
	/// current time as DateTime.ToBinary text.
	/// </summary>
	public void SavePlayerCorto(string fecha, bool autosave = false){
		GameCorto game =new GameCorto();
		game.modsUsados = DatosEternos.Instance.modsActivados.ToArray();
		game.contador = ControlSc.contador;
		game.queMapaCargar = DatosEternos.Instance.biomaElecto;
		game.punteada = DatosEternos.Instance.punteada;
		game.nombreCiudad = DatosEternos.Instance.nombreCiudad;
		game.fecha = System.DateTime.Now.ToBinary().ToString();
		GuardaCarga.SavePlayerCorto(game, fecha, autosave);
	}
	public void SavePlayer(bool autosave = false){

		Game game =new Game();
		game.newRulesTrain = DatosEternos.Instance.newRulesTrain;
		game.regionElecta = DatosEternos.Instance.regionElecta;
		game.bombFrec = DatosEternos.Instance.bombaFrecuencia;
		game.bombForza = DatosEternos.Instance.bombaFuerza;
		game.bombProx = this.nextActionTimeBombing;
		game.modsUsados = DatosEternos.Instance.modsActivados.ToArray();
		game.contador = ControlSc.contador;
		game.queMapaCargar = DatosEternos.Instance.biomaElecto;
		game.recursosIniciales = DatosEternos.Instance.recIniciales;
		game.marElecto = DatosEternos.Instance.marElecto;
		game.rioElecto = DatosEternos.Instance.rioElecto;
		game.sinDesierto = DatosEternos.Instance.sinDesierto;
		game.sinNieve = DatosEternos.Instance.sinNieve;

		game.sinLimo = DatosEternos.Instance.sinLimo;
		game.path = this.pathTipo;
		game.estrellas = this.pathEstrellas;

		game.LCargar = L;
		game.punteada = DatosEternos.Instance.punteada;
		// In air mode the live transform is saved. Otherwise ControlSc's stored aerial pose is
		// saved, so the file always holds the aerial camera.
		if(ControlSc.airMode){
			game.posCamaraCargar[0] = transform.position.x;
			game.posCamaraCargar[1] = transform.position.y;
			game.posCamaraCargar[2] = transform.position.z;
			game.rotCamaraCargar[0] = transform.eulerAngles.x;
			game.rotCamaraCargar[1] = transform.eulerAngles.y;
			game.rotCamaraCargar[2] = transform.eulerAngles.z;
		}else{
			game.posCamaraCargar[0] = ControlSc.posCamaraAerea.x;
			game.posCamaraCargar[1] = ControlSc.posCamaraAerea.y;
			game.posCamaraCargar[2] = ControlSc.posCamaraAerea.z;
			game.rotCamaraCargar[0] = ControlSc.rotCamaraAerea.eulerAngles.x;
			game.rotCamaraCargar[1] = ControlSc.rotCamaraAerea.eulerAngles.y;
			game.rotCamaraCargar[2] = ControlSc.rotCamaraAerea.eulerAngles.z;
		}
		game.tutorialViendoCargar = ControlSc.tutorialViendo;
		// Counts completed tutorials from the start up to the first one not done. With done, done,
		// not done, the count is 2, and LoadPlayer marks the first 2 as done.
		int contaTutoriales = 0;
		foreach(tutorialClase tt1 in InicSc.tutorial){
			if(!tt1.done){
				game.tutorialHechoCargar = contaTutoriales;
				break;
			}
			contaTutoriales++;
		}
		game.tutorialHechoCargar = contaTutoriales;
		game.caminoReali = this.caminoReali;
		game.caminoRealj = this.caminoRealj;
		game.construyoCamino = this.haConstruidoUnCamino;
		// The slots follow the order of RecursosAcumulablesX, and LoadPlayer reads them back in
		// the same order. That order must stay the same between save and load, and there can be at
		// most 20 resources. Missing keys are saved as 0.
		float[] cargarRecs = new float[20];
		float[] cargarRecsTasa = new float[20];
		float[] cargarmisStorage = new float[20];
		int cconta = 0;
		foreach(RecursosAcumulablesClass r in RecursosAcumulablesX){
			if(misRecursosAcumulablesX.ContainsKey(r)){
				cargarRecs[cconta] = misRecursosAcumulablesX[r];
			}else{
				cargarRecs[cconta] = 0;
			}
			if(misRecursosAcumulablesTasaX.ContainsKey(r)){
				cargarRecsTasa[cconta] = misRecursosAcumulablesTasaX[r];
			}else{
				cargarRecsTasa[cconta] = 0;
			}
			if(misStorage.ContainsKey(r)){
				cargarmisStorage[cconta] = misStorage[r];
			}else{
				cargarmisStorage[cconta] = 0;
			}
			cconta++;
		}
		game.misRecursosAcumulablesCargar = cargarRecs;
		game.misRecursosAcumulablesTasaCargar = cargarRecsTasa;
		game.mismisStorageCargar = cargarmisStorage;
		// Only active policies are stored, packed from slot 0 with no gaps.
		int contapol = 0;
		foreach(politicaClase pol in InicSc.politicas){
			if(pol.activate){
				game.politicas[contapol] = pol.codeName;
				contapol++;
			}
		}
		// Patio tiles get no construction entry. A tile with no resource saves an empty name and
		// leaves its quantity unset. The figure is saved as a string, which LoadPlayer turns back
		// into an int.
		for(int i = 0; i < L; i+=1){
			for(int j = 0; j < L; j+=1){
				game.biomasCargar[i, j] = mapa[i, j].bioma;
				game.agua[i, j] = mapa[i, j].aguaBase;
				game.aguaSalada[i, j] = mapa[i, j].aguaSalada;
				if(mapa[i, j].recurso != null){
					game.recursoCargar[i, j] = mapa[i, j].recurso.nombreCodigo;
					game.qrecursoCargar[i, j] = mapa[i, j].recurso.cantidad;
				}else{
					game.recursoCargar[i, j] = "";
				}
				ConstruClaseCargar construCargar = new ConstruClaseCargar();
				if(mapa[i, j].constru != null && mapa[i, j].tipoEsc != TipoEscaque.patio){
					construCargar.construString = mapa[i, j].constru.noCod;
				}
				construCargar.emplazamiento = mapa[i, j].emplazamiento;
				if(mapa[i, j].emplazamiento != null){
					construCargar.emplazamiento.figuraString = FiguraInt2string(construCargar.emplazamiento.figura);
				}
				if(mapa[i, j].tipoEsc != TipoEscaque.patio){
					game.construsCargar[i, j] = construCargar;
				}
			}
		}

		// Joins unlocked buildings as ";a;b". The leading ';' creates an empty piece that
		// LoadPlayer skips.
		string ydesb="";
		for(int i2 = 0; i2 < construsYaDesbloqueadas.Count; i2+=1){
			ydesb = ydesb + ";" + ConstruccionesTodas[construsYaDesbloqueadas[i2]].noCod;
		}
		game.yaDesblos = ydesb;
		
		game.nombreCiudad = DatosEternos.Instance.nombreCiudad;
		game.fecha = System.DateTime.Now.ToBinary().ToString();
		game.conTutorialTrenes = DatosEternos.Instance.conTutorialTrenes;
		// The same timestamp string goes to both the short and the full save, so the two files are
		// written under one name.
		string fecha = System.DateTime.Now.ToString("yyyyMMddHHmmssfff");
		SavePlayerCorto(fecha, autosave);
		// Shows the saved message for 3 seconds after an autosave or 5 seconds after a manual
		// save. cuandoEliminaMG holds the real-time deadline.
		float timeM = 0f;
	    if(autosave){
		    mensajeAutoGuardado.SetActive(true);
		    timeM = 3f;
	    }else{
		    mensajeGuardado.SetActive(true);
		    timeM = 5f;
	    }
	    GuardaCarga.SavePlayer(game, fecha, autosave);
	    this.cuandoEliminaMG = Time.realtimeSinceStartup + timeM;
	}
	public void LoadPlayer(){
		Game game = GuardaCarga.LoadPlayer(DatosEternos.Instance.pathJuegoCargado);
		DatosEternos.Instance.regionElecta = game.regionElecta;
		DatosEternos.Instance.newRulesTrain = game.newRulesTrain;
		DatosEternos.Instance.bombaFrecuencia = game.bombFrec;
		DatosEternos.Instance.bombaFuerza = game.bombForza;
		this.nextActionTimeBombing = game.bombProx;
		ControlSc.contador = game.contador;
		DatosEternos.Instance.nombreCiudad = game.nombreCiudad;
		DatosEternos.Instance.biomaElecto = game.queMapaCargar;
		DatosEternos.Instance.recIniciales = game.recursosIniciales;
		DatosEternos.Instance.marElecto = game.marElecto;
		DatosEternos.Instance.rioElecto = game.rioElecto;
		DatosEternos.Instance.sinDesierto = game.sinDesierto;
		DatosEternos.Instance.sinNieve = game.sinNieve;
		DatosEternos.Instance.sinLimo = game.sinLimo;
		// When juegoNuevo is false, the three values just read are replaced with 1, 1 and 2.
		if(!game.juegoNuevo){
			DatosEternos.Instance.recIniciales = 1;
			DatosEternos.Instance.marElecto = 1;
			DatosEternos.Instance.rioElecto = 2;
		}
		DatosEternos.Instance.conTutorialTrenes = game.conTutorialTrenes;

		// L must be set before Init and the rebuild loops, because both depend on the grid size.
		DatosEternos.Instance.LReal = game.LCargar;
		this.L = DatosEternos.Instance.LReal;
		this.pathTipo = game.path;
		this.pathEstrellas = game.estrellas;
		DatosEternos.Instance.punteada = game.punteada;
		this.transform.position = new Vector3(game.posCamaraCargar[0],game.posCamaraCargar[1],game.posCamaraCargar[2]);
		this.transform.eulerAngles = new Vector3(game.rotCamaraCargar[0],game.rotCamaraCargar[1],game.rotCamaraCargar[2]);
		ControlSc.tutorialViendo = game.tutorialViendoCargar;
		int contaTutoriales = 0;
		foreach(tutorialClase tt1 in InicSc.tutorial){
			if(contaTutoriales < game.tutorialHechoCargar){
				tt1.done=true;
			}else{
				tt1.done=false;
			}
			contaTutoriales++;
		}
		// Amounts are restored before Init, and every rate is reset to 0.
		int cconta = 0;
		foreach(RecursosAcumulablesClass r in RecursosAcumulablesX){
			misRecursosAcumulablesX[r] = game.misRecursosAcumulablesCargar[cconta];
			misRecursosAcumulablesTasaX[r] = 0;
			cconta++;
		}
		haConstruidoUnCamino = game.construyoCamino;
		// Init(game) must run before the rebuild loop below.
		Init(game);

		for(int i = 0; i < L; i+=1){
			for(int j = 0; j < L; j+=1){
				if(game.construsCargar[i,j] != null){
					if(game.construsCargar[i,j].emplazamiento != null){
						if(game.construsCargar[i,j].emplazamiento.figuraString != null){
							game.construsCargar[i,j].emplazamiento.figura = FiguraString2int(game.construsCargar[i,j].emplazamiento.figuraString);
						}
						if(game.construsCargar[i,j].construString != null){	
							
							// Only tiles with both an emplazamiento and a building name are
							// rebuilt, each with its saved figure.
							Construir(cidString2int(game.construsCargar[i,j].construString), i, j,  game.construsCargar[i,j].emplazamiento,false, true, true);
						}
					}
				}
				
			}
		}

		// Storage is written after the rebuild, so after this loop each resource's storage equals
		// the saved value.
		cconta = 0;
		foreach(RecursosAcumulablesClass r in RecursosAcumulablesX){
			misStorage[r] = game.mismisStorageCargar[cconta];
			cconta++;
		}
		// The saved road coordinates are used only when a road had been built.
		if(game.construyoCamino){
			caminoReali = game.caminoReali;
			caminoRealj = game.caminoRealj;
		}
		if(game.politicas!=null){
			foreach(string pol in game.politicas){
				// Empty slots are skipped. Policies that are already active are not changed again.
				if(pol!=null && !InicSc.politicas[string2Polint(pol)].activate){
					ControlSc.CambiarPolitica(pol, false);
				}
			}
		}

		if(game.yaDesblos != null){
			string[] cadaD = game.yaDesblos.Split(';');
			foreach(string cade in cadaD){
				if(cade.Length>0){
					// Pieces that give a negative index are ignored.
					int elQue = cidString2int(cade);
					if(elQue>=0){
						construsYaDesbloqueadas.Add(elQue);
					}
				}
			}
		}
		// Refreshes the UI once all state has been restored.
		ControlSc.PoneVariablesGlobales();
		ControlSc.PoneCuadroRecursos();
		ControlSc.TextoRecursos2();
		ControlSc.TextoGlobales();

	}
	/// <summary>
	/// Both the population (5000 or more) and the verdes value (100 or more) must be met before the
	/// flag is written. The flag is written, and the notice shown, on every call while both hold.
	/// </summary>
	public void DesbloqueaDesierto(){
		int timesI = 0;
		foreach(KeyValuePair<VariableGlobalClass, float> kvp in misVariablesGlobales)
		{
			if((kvp.Key.nombreCodificado == "poblacion" && kvp.Value>=5000)){
				timesI+=1;
			}
			if((kvp.Key.nombreCodificado == "verdes" && kvp.Value>=100)){
				timesI+=1;
			}
		}
		if(timesI == 2){
			PlayerPrefs.SetInt("DesiertoDesbloqueado",1);
			ControlSc.AvisarArriba("Desert map unlocked", 5f, null, true);
		}
	}
	/// <summary>
	/// Only in prologue mode, a population at or above poblacionLimite plays sound 7 and calls
	/// Victoria. This repeats on every call while it holds.
	/// </summary>
	public void TerminaPrologue(){
		if(prologue){
			foreach(KeyValuePair<VariableGlobalClass, float> kvp in misVariablesGlobales)
			{
				if((kvp.Key.nombreCodificado == "poblacion" && kvp.Value>=poblacionLimite)){
					ControlSc.Sonar(7);
					ControlSc.Victoria(true);
				}
			}
		}

	}
	/// <summary>
	/// A linear search by coded name. It returns null when no entry matches.
	/// </summary>
	public VariablesLocalesClass VariableLocalStrging2VL(string variable){
		foreach(VariablesLocalesClass g in VariablesLocalesX){
			if(g.nombreCodificado == variable){
				return g;
			}
		}
		return null;
	}
	/// <summary>
	/// The effective volume is the stored level times the master level. For example, 0.8 × 0.5
	/// gives 0.4.
	/// </summary>
	public void SetVolume(float quoi){
		PlayerPrefs.SetFloat("Volumen", quoi);
		GetComponent<AudioSource>().volume = quoi * PlayerPrefs.GetFloat("VolumenMaestro");
		FijarVolumenEfectosAmbiente();
	}
	public void SetVolumeMusica(float quoi){
		PlayerPrefs.SetFloat("VolumenMusica", quoi);
		// Music gets an extra half factor, so 0.8 with a master of 0.5 gives 0.2.
		MusicaObj.GetComponent<AudioSource>().volume = quoi * PlayerPrefs.GetFloat("VolumenMaestro") * .5f;
	}
	/// <summary>
	/// Re-applies both stored levels under the new master so that each source updates at once.
	/// </summary>
	public void SetVolumeMaestro(float quoi){
		PlayerPrefs.SetFloat("VolumenMaestro", quoi);
		GetComponent<AudioSource>().volume = PlayerPrefs.GetFloat("Volumen") * quoi;
		MusicaObj.GetComponent<AudioSource>().volume = PlayerPrefs.GetFloat("VolumenMusica") * quoi * .5f;
		FijarVolumenEfectosAmbiente();
	}
}
