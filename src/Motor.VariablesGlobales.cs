using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.Networking;
using System;
using SimpleJSON;

using System.Collections.Generic;
using System.Linq;
using SpiffyBit.Localization;


public partial class Motor : MonoBehaviour
{

	#region Cálculo de variables globales


	public void ActualizaVariablesGlobales()
	{

		// Snapshot of the keys, so the loops below can assign misVariablesGlobales[vg] without
		// enumerating the dictionary they write to.
		VariableGlobalClass[] keyArray = new VariableGlobalClass[misVariablesGlobales.Count];
		misVariablesGlobales.Keys.CopyTo(keyArray, 0);

		//2022: Necesito guardar la población que hay, para que el bienestar calculado como el % sobre el total
		float poblacionTotal = 0;

		// 2022: suma total del incremento en felicidad de todas las construcciones
		float incrementoFelicidadTotal = 0;

		// 2022: Conto para cada construcción el incremento en felicidad que provoca:

		Dictionary<string, float> incrementoFelicidadPorConstru = new Dictionary<string, float>();


		// Reseteo el valor de todas las variables globales a cero
		foreach (VariableGlobalClass vg in keyArray)
		{
			// Values are rebuilt from zero on every call. Otherwise the sums below would
			// accumulate across calls.
			misVariablesGlobales[vg] = 0;
		}





		//Inicializo
		misOrigenesProductivos = new Dictionary<RecursosAcumulablesClass, Dictionary<int, float>>();
		// Origin maps are replaced, so tooltips reflect only the current map.
		misOrigenesVG = new Dictionary<VariableGlobalClass, Dictionary<int, float>>();




		poblacionTotal = 0;
		for (int i = 0; i < L; i++)
		{
			for (int j = 0; j < L; j++)
			{
				if (mapa[i, j].tipoEsc == TipoEscaque.construccion || mapa[i, j].tipoEsc == TipoEscaque.patio || mapa[i, j].tipoEsc == TipoEscaque.camino)
				{
					int urKx = i;
					int urKz = j;
					if (mapa[i, j].tipoEsc == TipoEscaque.patio)
					{
						// A patio cell is resolved to the cell named by celdaLonko, and the
						// building data is read from there.
						urKx = mapa[i, j].celdaLonko[0];
						urKz = mapa[i, j].celdaLonko[1];
					}

					// A patio cell whose building has porConstruccion set is skipped, so that
					// building adds its values once, from its construction cell. A patio of any
					// other building adds that building's values again for each of its cells.
					if (!(mapa[i, j].tipoEsc == TipoEscaque.patio && mapa[urKx, urKz].constru.porConstruccion))
					{

						foreach (VariableGlobalClass vg in keyArray)
						{


							if (mapa[urKx, urKz].constru.proVa.ContainsKey(vg.varLocal1) && vg.multiplica == false)
							{
								misVariablesGlobales[vg] += mapa[urKx, urKz].constru.proVa[vg.varLocal1];
							}


							// Multiplicative variables add varLocal1 × varLocal2 and collect
							// varLocal1 as population. The division below turns this into an
							// average weighted by varLocal1. Example: buildings with (10, 5) and
							// (30, 1) give 80 / 40 = 2.0.
							if (mapa[urKx, urKz].constru.proVa.ContainsKey(vg.varLocal1) && vg.multiplica == true && mapa[urKx, urKz].constru.proVa.ContainsKey(vg.varLocal2))
							{
								misVariablesGlobales[vg] += mapa[urKx, urKz].constru.proVa[vg.varLocal1] * mapa[urKx, urKz].constru.proVa[vg.varLocal2];
								// poblacionTotal is shared. It grows once for every multiplicative
								// variable a building matches, and that single total divides every
								// multiplicative variable below.
								poblacionTotal += mapa[urKx, urKz].constru.proVa[vg.varLocal1];

							}



							if (mapa[urKx, urKz].constru.proVa.ContainsKey(vg.varLocal1))
							{

								float delta;
								// In the tooltip origins, additive variables record their amount
								// and multiplicative ones record 1 per counted cell, so the figure
								// shown for them is a count.
								if (vg.multiplica == false)
								{
									delta = mapa[urKx, urKz].constru.proVa[vg.varLocal1];
								}
								else
								{
									delta = 1;
								}


								// Registra los productos

								//Producción
								if (misOrigenesVG.ContainsKey(vg))
								{ //para cuando lo hallamos
									// Origins are keyed by cid, so all buildings of one type merge
									// into a single tooltip line.
									if (misOrigenesVG[vg].ContainsKey(mapa[urKx, urKz].constru.cid))
									{ //para cuando lo hallamos en esa construcción
										misOrigenesVG[vg][mapa[urKx, urKz].constru.cid] += delta;
									}
									else
									{ //la primera vez que lo hallamos en esa construcción
										misOrigenesVG[vg][mapa[urKx, urKz].constru.cid] = delta;
									}
								}
								else
								{ // por si no se ha encontrado aún ninguna construcción que produzca la variable. Se crea la lista directamente con una entrada.
									misOrigenesVG[vg] = new Dictionary<int, float>();
									misOrigenesVG[vg][mapa[urKx, urKz].constru.cid] = delta;
								}
							}
						} //foreach

						// CÁLCULO DEL AUMENTO DE FELICIDAD


						// 2022: sumo la felicidad de la construccion
						if (mapa[urKx, urKz].constru.increasesHappiness > 0)
						{
							incrementoFelicidadTotal += mapa[urKx, urKz].constru.increasesHappiness;


							// Happiness is grouped by noCod for the bienestar tooltip, giving one
							// line per building type.
							if (!incrementoFelicidadPorConstru.ContainsKey(mapa[urKx, urKz].constru.noCod))
							{
								incrementoFelicidadPorConstru[mapa[urKx, urKz].constru.noCod] = mapa[urKx, urKz].constru.increasesHappiness; //cuando no estaba
							}
							else
							{
								incrementoFelicidadPorConstru[mapa[urKx, urKz].constru.noCod] += mapa[urKx, urKz].constru.increasesHappiness; //cuando ya estaba
							}

						}


						// Registra los productos
						if (mapa[urKx, urKz].constru.proAc != null)
						{
							foreach (KeyValuePair<RecursosAcumulablesClass, float> pair in mapa[urKx, urKz].constru.proAc)
							{
								//Producción
								if (misOrigenesProductivos.ContainsKey(pair.Key))
								{ //para cuando lo hallamos
									if (misOrigenesProductivos[pair.Key].ContainsKey(mapa[urKx, urKz].constru.cid))
									{ //para cuando lo hallamos en esa construcción
										misOrigenesProductivos[pair.Key][mapa[urKx, urKz].constru.cid] += pair.Value;
									}
									else
									{ //la primera vez que lo hallamos en esa construcción
										misOrigenesProductivos[pair.Key][mapa[urKx, urKz].constru.cid] = pair.Value;
									}
								}
								else
								{ // por si no se ha encontrado aún ninguna construcción que produzca el recurso. Se crea la lista directamente con una entrada.
									misOrigenesProductivos[pair.Key] = new Dictionary<int, float>();
									misOrigenesProductivos[pair.Key][mapa[urKx, urKz].constru.cid] = pair.Value;
								}
							}
						}
					} //por si es un patio de donde no viene producción

				} //si construcción

			}
		}



		// afecta a las tasas de origen
		AgregaPoliticaATasasOrigen();





		//normaliza la salida, mirando si es multiplicativa, y dividiéndola entre la constru que multiplica
		float nHayMultiplicativo = 0;
		foreach (VariableGlobalClass vg in keyArray)
		{
			if (vg.multiplica)
			{

				float variableVarIncrement = 0;
				// Bienestar also gets incrementoFelicidadTotal × 100 / max(poblacionTotal, 100).
				// Example: happiness 5 with population 40 gives 5, and with population 400 gives
				// 1.25.
				if (vg.nombreCodificado == "bienestar")
				{
					// 2022: Bienestar suma además el incremento de felicidad de las construcciones (en tantos por mil) sobre la población

					variableVarIncrement = (incrementoFelicidadTotal * 100 / Mathf.Max(poblacionTotal, 100)); // esto hace que se ignore la población por debajo de 100

					// Set only when a multiplicative "bienestar" exists. Otherwise it stays 0, and
					// PoneOrigenVG then divides by 100, the same floor used here.
					nHayMultiplicativo = poblacionTotal;


				}

				// With no population, every multiplicative variable is forced to 0, bienestar's
				// happiness increment included. This also keeps the division away from zero.
				if (poblacionTotal > 0)
				{
					misVariablesGlobales[vg] = misVariablesGlobales[vg] / poblacionTotal + variableVarIncrement;

				}
				else
				{
					misVariablesGlobales[vg] = 0;
				}

			}

			// Rounding happens before the policy correction, so Politicas2DeltaVG sees the rounded
			// value (3.46 becomes 3.5) and its delta is added unrounded.
			misVariablesGlobales[vg] = Mathf.Round(misVariablesGlobales[vg] * 10) / 10; // Redondeo a 1 decimal


			// POLITICAS2

			// Corrección política
			float deltaPol = Politicas2DeltaVG(vg.nombreCodificado, misVariablesGlobales[vg]);
			if (deltaPol != 0)
			{

				misVariablesGlobales[vg] += deltaPol;
				if (!misOrigenesVG.ContainsKey(vg))
				{
					misOrigenesVG[vg] = new Dictionary<int, float>();
				}
				// Negative keys are labelled as policies by PoneOrigenVG instead of being looked
				// up in ConstruccionesTodas.
				misOrigenesVG[vg][-1] = deltaPol;



			}



		} //foreach



		// Enuncia las variables globales
		ControlSc.PoneVariablesGlobales();

		// Actualiza el panel que muestra la descripción, y las variables globales
		ControlSc.TextoGlobales();

		// Calcula el origen y los valores de todos los recursos para mostrarlos por el tooltip
		PoneOrigenRecursos();

		// calcula el origen y los valores de todas las variables globales para mostrarlos por el tooltip
		PoneOrigenVG(incrementoFelicidadPorConstru, nHayMultiplicativo);

	}


	/// <summary>
	/// Fills one resource tooltip per shown resource. nrr advances only for shown resources, so
	/// listaCadaRecursoSlike must hold exactly those slots, in the order of RecursosAcumulablesX.
	/// </summary>
	public void PoneOrigenRecursos()
	{
		int nrr = 0;
		string antes;
		string despues;

		foreach (RecursosAcumulablesClass rr in RecursosAcumulablesX)
		{

			string mensaje; // El mensaje que genera sera pasado al tooltip de la cajita del recurso

			if (rr.nombreCodificado == "trabajo0")
			{
				mensaje = "<i><size=18>" + Localization.Get("resources_desc_" + rr.nombreCodificado) + "</size></i>";
			}
			else
			{
				mensaje = "<i><size=18>" + "</size></i>";
			}
			// con presentación en colores de los valores negativos
			string positivos = "";
			string negativos = "";
			float totalPositivos = 0;
			float totalNegativos = 0;
			// A resource with zero storage and zero rate gets no tooltip and takes no slot.
			if (misStorage[rr] != 0 || (misRecursosAcumulablesTasaX.ContainsKey(rr) && misRecursosAcumulablesTasaX[rr] != 0))
			{ // Sólo se muestran los recursos que en este momento de la partida son distintos de cero.


				float storageActual = 0;
				float tasaActual = 0;
				if (misStorage.ContainsKey(rr)) storageActual = misStorage[rr];
				if (misRecursosAcumulablesX.ContainsKey(rr)) tasaActual = misRecursosAcumulablesX[rr];


				if (misOrigenesProductivos.ContainsKey(rr))
				{

					// orden ascendente, para los negativos
					var sorted = from entry in misOrigenesProductivos[rr] orderby entry.Value select entry;



					//otras
					var sortedB = from x in misOrigenesProductivos[rr]
								  orderby x.Value descending
								  select x;

					int nl = 0;
					bool desborde = false;
					float toalOtros = 0;
					// Descending order puts positives first. nl counts every entry, so at most 20
					// positive lines are listed. The rest fold into one "iotros" line, which still
					// goes into totalPositivos.
					foreach (KeyValuePair<int, float> miOrigen in sortedB)
					{


						if (miOrigen.Value > 0)
						{
							if (nl < 20)
							{
								string nombre;
								// -1 and -2 are not building ids. They label policy and
								// train-station contributions.
								if (miOrigen.Key == -1)
								{
									nombre = "<i>" + Localization.Get("246").ToLower() + " </i>"; // políticas
								}
								else if (miOrigen.Key == -2)
								{
									nombre = "<i>" + Localization.Get("iTrainStation").ToLower() + " </i>"; // iTrainStation

								}
								else
								{

									nombre = ControlSc.NombreConstru(ConstruccionesTodas[miOrigen.Key].noCod);
								}

								if (miOrigen.Value < 0)
								{
									antes = "<color=#FF6969>";
									despues = "</color>";
									totalNegativos += miOrigen.Value;
									negativos = negativos + antes + ControlSc.Float2KMComas(miOrigen.Value, true, true) + despues + ":      " + nombre + "\n";
								}
								else
								{
									antes = " ";
									despues = "";
									totalPositivos += miOrigen.Value;
									positivos = positivos + antes + ControlSc.Float2KMComas(miOrigen.Value, true, true) + despues + ":      " + nombre + "\n";
								}

							}
							else
							{
								totalPositivos += miOrigen.Value;

								desborde = true;
								toalOtros += miOrigen.Value;
							}
						}
						nl++;
					} // foreach

					if (desborde)
					{
						positivos = positivos + " " + ControlSc.Float2KMComas(toalOtros, true, true) + ":      " + Localization.Get("iotros") + "\n";
					}


					nl = 0;
					desborde = false;
					toalOtros = 0;
					// Ascending order puts the largest losses first. The same 20-line cap applies,
					// with the remainder folded into a red "iotros" line.
					foreach (KeyValuePair<int, float> miOrigen in sorted)
					{

						if (miOrigen.Value < 0)
						{
							if (nl < 20)
							{
								string nombre2;
								if (miOrigen.Key < 0)
								{
									nombre2 = "<i>" + Localization.Get("246").ToLower() + " </i>"; // políticas

								}
								else
								{
									nombre2 = ControlSc.NombreConstru(ConstruccionesTodas[miOrigen.Key].noCod);
								}

								if (miOrigen.Value < 0)
								{
									antes = "<color=#FF6969>";
									despues = "</color>";
									totalNegativos += miOrigen.Value;
									negativos = negativos + antes + ControlSc.Float2KMComas(miOrigen.Value, true, true) + despues + ":      " + nombre2 + "\n";
								}
								else
								{
									antes = " ";
									despues = "";
									totalPositivos += miOrigen.Value;
									positivos = positivos + antes + ControlSc.Float2KMComas(miOrigen.Value, true, true) + despues + ":      " + nombre2 + "\n";
								}

							}
							else
							{
								totalNegativos += miOrigen.Value;
								desborde = true;
								toalOtros += miOrigen.Value;
							}
						}

						nl++;
					} //foreach
					if (desborde)
					{
						negativos = negativos + "<color=#FF6969>" + ControlSc.Float2KMComas(toalOtros, true, true) + "</color>:      " + Localization.Get("iotros") + "\n";
					}



				}



				// Section totals are rounded to whole units while each line keeps Float2KMComas
				// formatting, so the listed lines need not add up exactly to the total shown.
				mensaje = mensaje + "\n<b>" + Localization.Get("209") + ": " + storageActual + " \n<b>"
				+ Localization.Get("211") + ": " + Mathf.Round(totalPositivos) + "</b>\n"
				+ positivos
				+ "\n<b>" + Localization.Get("210") + ": " + Mathf.Round(totalNegativos) + "</b>\n" + negativos;


				// The header shows misRecursosAcumulablesX for the resource, or 0 when it has no
				// entry.
				ControlSc.listaCadaRecursoSlike[nrr].GetComponent<TooltipTrigger>().header = Localization.Get("resources_" + rr.nombreCodificado) + ": " + tasaActual;
				ControlSc.listaCadaRecursoSlike[nrr].GetComponent<TooltipTrigger>().content = mensaje;
				nrr++;

			}
		} //foreach
	} //PoneOrigenRecursos

	/// <summary>
	/// poblacionTotal here is nHayMultiplicativo from ActualizaVariablesGlobales, which is 0 unless
	/// bienestar is multiplicative.
	/// </summary>
	public void PoneOrigenVG(Dictionary<string, float> incrementoFelicidadPorConstru, float poblacionTotal)
	{
		int nvg = 0;
		string antes;
		string despues;


		// nvg advances only for shown variables, so listaCadaVGSlike slots follow the dictionary's
		// enumeration order of the variables that are non-zero or mostrarSiempre.
		foreach (KeyValuePair<VariableGlobalClass, float> vg in misVariablesGlobales)
		{
			if (vg.Value != 0 || vg.Key.mostrarSiempre)
			{ // Sólo se muestran valor no nulo

				string detalles = "";

				if (misOrigenesVG.ContainsKey(vg.Key))
				{

					detalles = detalles + "\n";



					var sortedB = from x in misOrigenesVG[vg.Key]
								  orderby x.Value descending
								  select x;

					foreach (KeyValuePair<int, float> miOrigen in sortedB)
					{

						if (miOrigen.Value < 0)
						{
							antes = "<color=#FF6969>";
							despues = "</color>";

						}
						else
						{
							antes = " ";
							despues = "";
						}
						// Negative keys are policies and are not indexed into ConstruccionesTodas.
						// For multiplicative variables, the building's varLocal2 value is appended
						// in parentheses.
						if (miOrigen.Key < 0)
						{
							detalles = detalles + antes + ControlSc.Float2KMComas(miOrigen.Value, true, false) + despues + ":      " + "<i>" + Localization.Get("246").ToLower() + "</i>" + "\n"; // políticas
						}
						else if (vg.Key.multiplica && ConstruccionesTodas[miOrigen.Key].proVa.ContainsKey(vg.Key.varLocal2))
						{
							// muestra el valor de la variable local asociada a la variable global multiplicativa
							detalles = detalles + antes + ControlSc.Float2KMComas(miOrigen.Value, true, false) + despues + ":      " + ControlSc.NombreConstru(ConstruccionesTodas[miOrigen.Key].noCod) + " (" + ConstruccionesTodas[miOrigen.Key].proVa[vg.Key.varLocal2].ToString() + ")" + "\n";
						}
						else
						{
							detalles = detalles + antes + ControlSc.Float2KMComas(miOrigen.Value, true, false) + despues + ":      " + ControlSc.NombreConstru(ConstruccionesTodas[miOrigen.Key].noCod) + "\n";
						}
					}
				}

				// 2022: Muestra las construcciones que producen bienestar (están en incrementoFelicidadPorConstru) con la misma apariencia que el resto de variables globales
				if (vg.Key.nombreCodificado == "bienestar" && incrementoFelicidadPorConstru != null)
				{
					foreach (KeyValuePair<string, float> pair in incrementoFelicidadPorConstru)
					{
						// Same formula as bienestar's increment in ActualizaVariablesGlobales,
						// applied per building type, so these lines add up to the happiness part
						// of the value.
						float variableVarIncrement = pair.Value * 100 / Mathf.Max(poblacionTotal, 100); // esto hace que se ignore la población por debajo de 100

						// el 'x' + 'no. edificios' indica que es una producción variable, que depende del número de edificios
						detalles += "+" + ControlSc.Float2KMComas(variableVarIncrement, true, false) + ":      " + ControlSc.NombreConstru(pair.Key) + " (x" + cidString2Constru(pair.Key, true).nHay + ") (+" + cidString2Constru(pair.Key, true).increasesHappiness + " " + Localization.Get("per1000") + ")\n";


					}

				}



				ControlSc.listaCadaVGSlike[nvg].GetComponent<TooltipTrigger>().header = Localization.Get("gv_" + vg.Key.nombreCodificado);



				ControlSc.listaCadaVGSlike[nvg].GetComponent<TooltipTrigger>().content = detalles + " ";
				nvg++;
			}
		} //foreach


	}


	// destruye y reemplaza lo que haya con plazonAbandonado
	public void Abandona(int i, int j, bool soloDestruye = false)
	{
		bool agua = false;

		// el string b servirá para ver si hay que usar un constru alternativo en lugar del string c
		// depende del campo abandonaRapido
		string b = "";

		// en principio se inhuma con plazonAbandonado
		string c = "abandonado";

		bool esCamino = false;
		int cidQueEraMiro = -1;

		if (mapa[i, j].tipoEsc == TipoEscaque.construccion)
		{
			cidQueEraMiro = mapa[i, j].constru.cid;
		}

		if (mapa[i, j].tipoEsc == TipoEscaque.patio)
		{

			int[] ijLon = ijPatio2ijLonko(i, j);

			cidQueEraMiro = mapa[ijLon[0], ijLon[1]].constru.cid;

		}

		// se analiza si tiene constru alternativa a la encontrada c - hay que mirarlo antes de llamar a "Destruir()" más abajo cuando la encuentra

		if (mapa[i, j].tipoEsc == TipoEscaque.construccion && mapa[i, j].constru.modeloAbandonado != null)
		{

			// The replacement model must be read before Destruir changes the cell. An unknown name
			// keeps "abandonado".
			if (cidString2int(mapa[i, j].constru.modeloAbandonado) >= 0)
			{
				c = mapa[i, j].constru.modeloAbandonado;
			}
			else
			{
				print("ERROR: No existe la construcción " + mapa[i, j].constru.modeloAbandonado);

			}

		}


		// Antes de destruir, calculo qué escaques se verán afectados
		List<int[]> ijEscaques = EscaquesAfectados(i, j, mapa[i, j].emplazamiento);


		// Footprint size is read before Destruir for the same reason.
		int Eix = 0;
		int Eiz = 0;
		if (mapa[i, j].emplazamiento != null)
		{
			Eix = mapa[i, j].emplazamiento.patioX;
			Eiz = mapa[i, j].emplazamiento.patioZ;
		}

		if ((mapa[i, j].tipoEsc == TipoEscaque.camino) && mapa[i, j].tipoEsc != TipoEscaque.puente)
		{
			esCamino = true;
		}

		if (mapa[i, j].tipoEsc == TipoEscaque.construccion && mapa[i, j].constru.maritime > 0)
		{ // las construccio-nes navegables solo sustituyen con agua
			agua = true;
		}


		// Si tiene especificado "abandonaRapido" sustituirá la construcción con la versión intacta
		if (mapa[i, j].tipoEsc == TipoEscaque.construccion && mapa[i, j].constru.abandonaRapido)
		{
			b = mapa[i, j].constru.raiz;
		}


		// Bridges and maritime buildings are replaced by water, and below they are never rebuilt.
		if (mapa[i, j].tipoEsc == TipoEscaque.puente | agua)
		{  // cuando la construcción es agua o puente, al abandonarla, se sustituye directamente por agua, se llama a destruir con el flag enVez de plazón
			Destruir(i, j, true, true); //flag enVez de plazón == true
		}
		else
		{ // el resto de construcciones (usualmente las de tierra) 
			Destruir(i, j, true, false); //flag enVez de plazón == false
		}



		if (soloDestruye == false && !agua)
		{ // Si soloDestruye==false, hay que rehacer la construcción en terreno de tierra, los agua quedan anegados



			if (b == "")
			{
				if (esCamino)
				{

					int cid = cidString2int("camino");
					int[] codigoHV = CualCamino(i, j, ConstruccionesTodas[biomizarConstrus(ConstruccionesTodas[cid].noCod, i, j)].noCod, true);
					EmplazamientoClass emp = new EmplazamientoClass(codigoHV[0], codigoHV[1], 1, 1, 0, 0, 1, 1);
					Construir(cid, i, j, emp, true, false, false);
					ActualizaCaminosAdjyacentes(i, j); // mira si con el cambio se cambia la conectividad en uno de los cuatro lados de los caminos adyacentes
				}
				else
				{

					// A 2×2 patio footprint is rebuilt as one abandoned piece anchored at (i, j).
					// Any other footprint gets a one-cell piece on every affected cell.
					if (Eix == 2 && Eiz == 2)
					{
						Construir(cidString2int(c), i, j, cid2figura(c, i, j, 2), false, false, false);
						mapa[i, j].historia = QueEra(i, j, cidQueEraMiro);
					}
					else
					{

						foreach (int[] ij in ijEscaques)
						{
							Construir(cidString2int(c), ij[0], ij[1], cid2figura(c, ij[0], ij[1], 1), false, false, false);
							mapa[ij[0], ij[1]].historia = QueEra(ij[0], ij[1], cidQueEraMiro);
						}
					}

				}
			}
			else
			{
				// With abandonaRapido the cell gets the raiz model instead of an abandoned one,
				// placed only at (i, j).
				Construir(cidString2int(b), i, j, cid2figura(b, i, j, 0), false, false, false);
				mapa[i, j].historia = QueEra(i, j, cidQueEraMiro);
			}
		}



	} // Abandona

	/// <summary>
	/// Returns the building id a cell should remember. A cell with no history (-1) takes que. If
	/// que is itself an abandoned variant (noCod contains "ABAND" in any case), the earlier history
	/// is kept. So a cell that held building 12, was abandoned and is abandoned again still reports
	/// 12.
	/// </summary>
	public int QueEra(int i, int j, int que)
	{

		if (mapa[i, j].historia == -1)
		{
			return que;
		}
		else if (ConstruccionesTodas[que].noCod.ToUpper().Contains("ABAND"))
		{ // la plaza avanza un sustituto abandonado, por tanto mantiene su identidad
			return mapa[i, j].historia;
		}
		else
		{
			return que;
		}





	}


	/// <summary>
	/// radio 0 counts every building of that type on the map via nHay, adding listed variants, some
	/// only when biomaElecto is 5 or 6. Any other radius scans from (i - radio, j - radio) to (i +
	/// radio + width - 1, j + radio + depth - 1) through Limites. Example: radio 2 and a 3×3 model
	/// at i = 10 scan k from 8 to 14.
	/// </summary>
	public int ConstrusEnUnRadio(int i, int j, string cidPrincipal, string cid, int radio)
	{ // cuenta el número de construcciones de tipo cid dentro de un radio de radio casas
		if (radio == 0)
		{
			if (cidString2Constru(cid, true).noCod == "bombaAgua")
			{
				return ConstruccionesTodas[cidString2int(cid)].nHay + ConstruccionesTodas[cidString2int("bombaAguaSalada")].nHay;
			}
			else if (cidString2Constru(cidPrincipal, true).noCod == "feria" && DatosEternos.Instance.biomaElecto == 5)
			{
				return ConstruccionesTodas[cidString2int(cid)].nHay + ConstruccionesTodas[cidString2int("cazador2")].nHay;
			}
			else if (DatosEternos.Instance.biomaElecto == 6 && cidString2Constru(cid, true).noCod == "campamentoMilitar")
			{
				return ConstruccionesTodas[cidString2int(cid)].nHay + ConstruccionesTodas[cidString2int("campamentoMilitarAdvanced")].nHay;
			}
			else if (DatosEternos.Instance.biomaElecto == 6 && cidString2Constru(cid, true).noCod == "campamentoMilitar2")
			{
				return ConstruccionesTodas[cidString2int(cid)].nHay + ConstruccionesTodas[cidString2int("campamentoMilitar2Advanced")].nHay;
			}
			else
			{
				return ConstruccionesTodas[cidString2int(cid)].nHay;
			}
		}
		else
		{

			List<string> codCreditados = new List<string>();


			//calcula el tamaño de lo que queremos contar
			int[] eTaille = ControlSc.CalcularTailleModelo(ConstruccionesTodas[cidString2int(cidPrincipal)].noCod);


			int hay = 0;

			// calculo el área de influencia
			for (int k = Limites(i - radio); k <= Limites(i + radio + eTaille[0] - 1); k++)
			{
				for (int l = Limites(j - radio); l <= Limites(j + radio + eTaille[1] - 1); l++)
				{

					// The anchor cell is skipped here. It is skipped again once a patio is
					// resolved to its main cell, so a building never counts itself.
					if (k != i || l != j)
					{
						if (mapa[k, l].tipoEsc == TipoEscaque.patio || mapa[k, l].tipoEsc == TipoEscaque.construccion || mapa[k, l].tipoEsc == TipoEscaque.camino)
						{

							// averigua el corazón de la construcción, por si es la de en medio
							int kk = k;
							int ll = l;
							if (mapa[k, l].tipoEsc == TipoEscaque.patio)
							{ // el patio de la construcción 3x3x3
								kk = mapa[k, l].celdaLonko[0];
								ll = mapa[k, l].celdaLonko[1];
							}

							bool okey; //sí queremos realmente hacerlo
							if (cidString2Constru(cid, true).noCod == "campo")
							{ // entonces el campo es cualquier cosa plantada
								if (mapa[kk, ll].constru.noCod == "protoCampo" || mapa[kk, ll].constru.noCod == "campoCalabaza" || mapa[kk, ll].constru.noCod == "espantapajaros")
								{
									okey = true;
								}
								else
								{
									okey = false;
								}
							}
							else
							{
								okey = false;
							}

							if (mapa[kk, ll].constru.noCod == cid) okey = true;
							if (cidString2Constru(cid, true).noCod == "bombaAgua" && mapa[kk, ll].constru.noCod == "bombaAguaSalada") okey = true;
							if (DatosEternos.Instance.biomaElecto == 6 && cidString2Constru(cid, true).noCod == "campamentoMilitar" && mapa[kk, ll].constru.noCod == "campamentoMilitarAdvanced") okey = true;
							if (DatosEternos.Instance.biomaElecto == 6 && cidString2Constru(cid, true).noCod == "campamentoMilitar2" && mapa[kk, ll].constru.noCod == "campamentoMilitar2Advanced") okey = true;
							if (DatosEternos.Instance.biomaElecto == 5 && cidString2Constru(cidPrincipal, true).noCod == "mercadoPescados" && cidString2Constru(cid, true).noCod == "pescaCongelada" && mapa[kk, ll].constru.noCod == "pescaCongelada2") okey = true;
							if (cidString2Constru(cidPrincipal, true).noCod == "feria" && mapa[kk, ll].constru.noCod == "cazador2" && DatosEternos.Instance.biomaElecto == 5) okey = true;

							if (okey)
							{
								// solo se acreditan las construcciones compuestas por varios escaques una vez 
								// (para acreditarlo solo una vez la primera vez guardo su nombre en la lista codCreditados, para no acreditarlo más)
								if (!mapa[kk, ll].constru.porConstruccion || !codCreditados.Contains(kk.ToString() + "-" + ll.ToString()))
								{

									//no se trata de uno mismo
									if (kk != i || ll != j)
									{
										// A building with porConstruccion is credited once through
										// its "kk-ll" key. Other buildings count once per cell of
										// theirs in the area.
										hay++;
										codCreditados.Add(kk.ToString() + "-" + ll.ToString());

									}


								}


							}
						}


					}






				}
			}


			return hay;
		}


	}


	// Comprueba si en un radio creado a partir de la construcción hay caminos
	// cuenta todos los escaques que hay alrededor
	public bool CaminosEnUnRadio(int i2, int j2, int radio, EmplazamientoClass figura, int cid)
	{


		//calcula el tamaño del modelo
		int[] eTaille = ControlSc.CalcularTailleModelo(ConstruccionesTodas[cid].noCod);


		// calcula el escaquePivote (esquina inferior izquierda del modelo a colocar)
		List<int[]> ijEscaques = EscaquesAfectados(i2, j2, figura); // como no hay emplazamiento, calcula el escaquePivote

		int i = i2;
		int j = j2;

		// calculo el área de influencia
		for (int k = Limites(i - radio); k <= Limites(i + radio + eTaille[0] - 1); k++)
		{
			for (int l = Limites(j - radio); l <= Limites(j + radio + eTaille[1] - 1); l++)
			{

				if (k != i || l != j)
				{
					// Returns on the first road cell in the area, or on the first construction
					// with fusionaCaminos and conectividad 1. The anchor cell never counts.
					if (mapa[k, l].tipoEsc == TipoEscaque.camino || (mapa[k, l].tipoEsc == TipoEscaque.construccion && mapa[k, l].constru.fusionaCaminos && mapa[k, l].conectividad == 1))
					{
						return true;


					}
				}
			}
		}


		return false;


	}


	// Hay que contar cuántos escaques del tipo naturaleza de cada tipo hay formarHay
	public int RecursosEnUnRadio(int i, int j, RecursosAcumulablesClass rec, int radio, int cid)
	{

		//calcula el tamaño de lo que queremos contar
		int[] eTaille = ControlSc.CalcularTailleModelo(ConstruccionesTodas[cid].noCod);
		int hay = 0;

		// calculo el área de influencia
		for (int k = Limites(i - radio); k <= Limites(i + radio + eTaille[0] - 1); k++)
		{
			for (int l = Limites(j - radio); l <= Limites(j + radio + eTaille[1] - 1); l++)
			{

				// Unlike the building counts, the anchor cell is included here.
				if (mapa[k, l].tipoEsc == TipoEscaque.naturaleza && mapa[k, l].recurso.recurso == rec)
				{
					hay++;
				}

			}
		}

		return hay;



	}


	// Proporción de escaques agua en un radio
	public float MaresEnUnRadio(int i, int j, int radio)
	{

		// calculo el área de influencia
		float hayAgua = 0;
		float nEscaques = 0;
		for (int k = Limites(i - radio); k <= Limites(i + radio); k++)
		{
			for (int l = Limites(j - radio); l <= Limites(j + radio); l++)
			{

				if (mapa[k, l].tipoEsc == TipoEscaque.agua)
				{
					hayAgua++;
				}
				nEscaques++;
			}
		}

		// Fraction of water cells in the square, ignoring model size. Radius 1 fully inside the
		// map with 3 water cells gives 3 / 9 ≈ 0.33.
		return hayAgua / nEscaques;



	}

	// Devuelve una lista de construcciones proxilamtes con su número de edificios
	public Dictionary<string, int> EdificiosEnUnRadio(int i, int j, int radio, int cid)
	{



		// Crear el diccionario
		Dictionary<string, int> diccionarioDeEdificios = new Dictionary<string, int>();


		//calcula el tamaño de lo que queremos contar
		int[] eTaille = new int[2];
		eTaille = ControlSc.CalcularTailleModelo(ConstruccionesTodas[cid].noCod);

		for (int k = Limites(i - radio); k <= Limites(i + radio + eTaille[0] - 1); k++)
		{
			for (int l = Limites(j - radio); l <= Limites(j + radio + eTaille[1] - 1); l++)
			{
				// Only construction cells are counted, not patios, and the anchor cell is
				// included.
				if (mapa[k, l].tipoEsc == TipoEscaque.construccion)
				{
					string constritoAlli = mapa[k, l].constru.noCod;
					if (!diccionarioDeEdificios.ContainsKey(constritoAlli))
					{
						diccionarioDeEdificios.Add(constritoAlli, 1);
					}
					else
					{
						diccionarioDeEdificios[constritoAlli]++;
					}




				}
			}
		}



		return diccionarioDeEdificios;

	}


	public int ProduccionEnUnRadio(int i, int j, string recurso, int radio, int cid)
	{

		//calcula el tamaño de lo que queremos contar
		int[] eTaille = new int[2];
		eTaille = ControlSc.CalcularTailleModelo(ConstruccionesTodas[cid].noCod);

		float hay = 0;



		bool okey;
		int kk;
		int ll;

		List<string> codCreditados = new List<string>();
		bool mirarATodos = false; // esta variable se activa en comedor social desde la línea con "$%"

		for (int k = Limites(i - radio); k <= Limites(i + radio + eTaille[0] - 1); k++)
		{
			for (int l = Limites(j - radio); l <= Limites(j + radio + eTaille[1] - 1); l++)
			{

				okey = false;
				kk = k;
				ll = l;
				if (mapa[k, l].tipoEsc == TipoEscaque.patio
					|| mapa[k, l].tipoEsc == TipoEscaque.construccion
					|| mapa[k, l].tipoEsc == TipoEscaque.camino)
				{ // el patio de la construcción 3x3x3
					if (mapa[k, l].tipoEsc == TipoEscaque.patio)
					{
						kk = mapa[k, l].celdaLonko[0];
						ll = mapa[k, l].celdaLonko[1];
					}



					// solo se acreditan las construcciones compuestas por varios escaques una vez 
					// (para acreditarlo solo una vez la primera vez guardo su nombre en la lista codCreditados, para no acreditarlo más)
					if (!mapa[kk, ll].constru.porConstruccion || !codCreditados.Contains(kk.ToString() + "-" + ll.ToString()))
					{

						//no se trata de uno mismo
						if (kk != i || ll != j)
						{
							okey = true;
							codCreditados.Add(kk.ToString() + "-" + ll.ToString());
						}


					}

					if (mirarATodos)
					{  // $% puesto en comedor social
						okey = true;
					}

				}

				int uRecId = recursoAcumulableString2int(recurso);
				if (uRecId > 0)
				{
					RecursosAcumulablesClass losRecursosAcumulablesXRecu = RecursosAcumulablesX[uRecId];

					if (okey)
					{

						// superimportante: ver si la construccion mata el recurso, en cuyo caso no debe añadirse la producción
						if (mapa[kk, ll].constru.proAc.ContainsKey(losRecursosAcumulablesXRecu))
						{
							// Only positive production is summed, and the cast on return drops
							// fractions: 2.7 becomes 2.
							if (mapa[kk, ll].constru.proAc[losRecursosAcumulablesXRecu] > 0)
							{
								hay += mapa[kk, ll].constru.proAc[losRecursosAcumulablesXRecu];
							}
						}
					}
				}



			}
		}



		return (int)hay;




	} // ProduccionEnUnRadio


	public float VariablesEnUnRadio(int i, int j, VariablesLocalesClass va, int radio, float umbral, int cid, bool consideraTaille = true)
	{

		//calcula el tamaño de lo que queremos contar
		int[] eTaille = new int[2];
		// With consideraTaille false, the area is the plain square around (i, j), without the
		// model size.
		if (!consideraTaille)
		{ // esto se usa para cuando basta con contar 1x1 (por ejemplo en bienestar)
			eTaille[0] = 1;
			eTaille[1] = 1;
		}
		else
		{
			eTaille = ControlSc.CalcularTailleModelo(ConstruccionesTodas[cid].noCod);
		}

		float hay = 0;



		bool okey;
		int kk;
		int ll;

		List<string> codCreditados = new List<string>();
		bool mirarATodos = false; // esta variable se activa en comedor social desde la línea con "$%"

		// 2022: si la construcción vale además contribuye a sí misma
		bool soyTambienMiVecino = false;
		if (ConstruccionesTodas[cid].seCuentaASiMisma)
		{
			soyTambienMiVecino = true;
		}

		for (int k = Limites(i - radio); k <= Limites(i + radio + eTaille[0] - 1); k++)
		{
			for (int l = Limites(j - radio); l <= Limites(j + radio + eTaille[1] - 1); l++)
			{

				okey = false;
				kk = k;
				ll = l;
				if (mapa[k, l].tipoEsc == TipoEscaque.patio
					|| mapa[k, l].tipoEsc == TipoEscaque.construccion
					|| mapa[k, l].tipoEsc == TipoEscaque.camino)
				{ // el patio de la construcción 3x3x3
					if (mapa[k, l].tipoEsc == TipoEscaque.patio)
					{
						kk = mapa[k, l].celdaLonko[0];
						ll = mapa[k, l].celdaLonko[1];
					}



					// solo se acreditan las construcciones compuestas por varios escaques una vez 
					// (para acreditarlo solo una vez la primera vez guardo su nombre en la lista codCreditados, para no acreditarlo más)
					if (!mapa[kk, ll].constru.porConstruccion || !codCreditados.Contains(kk.ToString() + "-" + ll.ToString()))
					{

						//no se trata de uno mismo
						if (kk != i || ll != j)
						{
							okey = true;
							codCreditados.Add(kk.ToString() + "-" + ll.ToString());
						}


					}

					// With seCuentaASiMisma, the building's own cell is credited once, which the
					// self check above otherwise prevents.
					if (soyTambienMiVecino && kk == i && ll == j && !codCreditados.Contains(kk.ToString() + "-" + ll.ToString()))
					{
						okey = true;
						codCreditados.Add(kk.ToString() + "-" + ll.ToString());
					}

					if (mirarATodos)
					{  // $% puesto en comedor social
						okey = true;
					}


				}

				// 2021: si es ocio o festivita añado represión
				if (umbral == 0)
				{
					if (okey && mapa[kk, ll].constru.proVa.ContainsKey(va))
					{
						hay += mapa[kk, ll].constru.proVa[va];
					}

					// For "ocio", a building's "represion" value is added on top of its ocio
					// value.
					if (okey && va.nombreCodificado == "ocio" && mapa[kk, ll].constru.proVa.ContainsKey(VariableLocalStrging2VL("represion")))
					{
						// en la figura de ocio se añade la represión. Solo se añade una variable nueva a cada construccion
						hay += mapa[kk, ll].constru.proVa[VariableLocalStrging2VL("represion")];
					}
				}
				else
				{ // si existe umbral, se cuenta un 1 solo si supera el umbral
					// With a non-zero umbral, the result counts the buildings reaching it instead
					// of summing values.
					if (okey && mapa[kk, ll].constru.proVa.ContainsKey(va) && mapa[kk, ll].constru.proVa[va] >= umbral)
					{
						hay++;

					}

				}





			}
		}



		// Rounded to two decimals: 3.456 becomes 3.46.
		return Mathf.Round(hay * 100) / 100; //dos decimales




	} // VariablesEnUnRadio


	public bool TieneMantieneLosRecursos(int cid, bool verba = false)
	{ // mira si los recursos pasados por construccion.proAc, que son los negativos necesarios para construir, existen en la cantidad solicitada, o su tasa de variacion hacia arriba es compatible

		foreach (KeyValuePair<RecursosAcumulablesClass, float> pair in ConstruccionesTodas[cid].proAc)
		{

			if (pair.Value < 0)
			{
				// A negative proAc entry fails only when its stock is zero or below (or absent)
				// and its rate is negative (or absent). gratis overrides the failure. Zero and
				// positive entries are never checked.
				if ( // queda alguno por debajo de su mínimo y además su tasa (proveniente de políticas y recursos) no revertirá este hecho
					((misRecursosAcumulablesX.ContainsKey(pair.Key) && misRecursosAcumulablesX[pair.Key] <= 0) || !misRecursosAcumulablesX.ContainsKey(pair.Key))
					&&
					((misRecursosAcumulablesTasaX.ContainsKey(pair.Key) && misRecursosAcumulablesTasaX[pair.Key] < 0) || !misRecursosAcumulablesTasaX.ContainsKey(pair.Key)))
				{
					if (gratis == false)
					{
						return false;
					}
				}
			}

		}
		return true;

	} // TieneMantieneLosRecursos

	#endregion

}
