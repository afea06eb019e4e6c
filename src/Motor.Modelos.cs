/*
 * Picks a 3D model for a building or train car on a grid cell, and works out its rotation,
 * mirroring, offset and footprint. cid2figuraX, cid2figuraXTren and cid2figuraVagon each get
 * candidate models, for buildings from Modelos2cidOrdenados, which groups them and shuffles each
 * group with ShuffleModelos. They test each candidate through SatisfacePosicion, which first uses
 * EscaquesAfectadosAntes to check that the footprint fits. The first accepted candidate becomes an
 * EmplazamientoClass. The code shares the catalogues ModelosTodos, ConstruccionesTodas and
 * trenesLista, the map, escala and ControlSc.rotalo, and cid2figuraVagon also advances
 * nCarrosProbando. UnityEngine.Random is used throughout, so repeated calls with the same input
 * can return different models and orientations.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Security.Cryptography;
using System.Linq;
using Random = UnityEngine.Random;

public partial class Motor : MonoBehaviour {
	
/// <summary>
/// Returns the position of the first RecursosAcumulablesX entry whose nombreCodificado equals cid.
/// An unknown cid also returns 0, so it can't be told apart from a match on the first entry.
/// </summary>
public int recursoAcumulableString2int(string cid)
	{
		int countInt = 0;
		foreach(RecursosAcumulablesClass recursoA in RecursosAcumulablesX)
		{
			if (cid == recursoA.nombreCodificado)
			{
				return countInt;
			}
			countInt++;
		}
		return 0;
	}
	
	
/// <summary>
/// Returns {porteX, porteY} of the first model in ModelosTodos whose noCodCon equals cid, and falls
/// back to a 1x1 footprint when none matches.
/// </summary>
public int[] cid2size(string cid)
	{
		foreach(ModeloClass modeloX in ModelosTodos)
		{
			if (cid == modeloX.noCodCon)
			{
				return new int[2] {modeloX.porteX, modeloX.porteY};
			}
		}
		return new int[2] {1,1};
	}
	
	
/// <summary>
/// Shuffles the list in place with Fisher–Yates and returns the same list object.
/// UnityEngine.Random.Range with ints excludes its max, so r runs from t to Count-1 and each
/// element can stay where it is. An empty list is returned unchanged.
/// </summary>
public List<ModeloClass> ShuffleModelos(List<ModeloClass> modelos) {
	for (int t = 0; t < modelos.Count; t++) 
	{
		ModeloClass tmp = modelos[t];
		int r = UnityEngine.Random.Range(t, modelos.Count);
		modelos[t] = modelos[r];
		modelos[r] = tmp;
	}
	return modelos;
}


/// <summary>
/// True when at least one catalogue model with this code is flagged soloInterno. SatisfacePosicion
/// uses this to keep cells with no flagged neighbour free for such models.
/// </summary>
public bool HayModeloDelTipoSI(string cid)
{
	int cidi = cidString2int(cid);
	foreach (ModeloClass modelo in ModelosTodos)
	{
		if (cid==modelo.noCodCon)
		{
			if (modelo.soloInterno)
			{
				return true;

			}
		}
	}
	return false;
}

/// <summary>
/// Sorts the unblocked models for cid into buckets, and each model lands in the first bucket whose
/// test it passes. The order is: 1x1 corner, corner, antiEsquina, dobleAntiEsquina, dobleEsquina,
/// 1x1 plain, plain, soloInterno. When unoXuno is true, corner and plain models larger than 1x1
/// skip their buckets and can only reach a later one whose flag they carry. The returned order is
/// soloInterno, dobleEsquina, corners, plain, dobleAntiEsquina, then antiEsquina, and each group is
/// shuffled.
/// </summary>
public List<ModeloClass> Modelos2cidOrdenados(List<ModeloClass> ModelosTodos, string cid, bool unoXuno)
{
	int cidi = cidString2int(cid);
	
	List<ModeloClass> Busquedaida = new List<ModeloClass>();
	List<ModeloClass> Busquedaida2 = new List<ModeloClass>();
	List<ModeloClass> Busquedaida3 = new List<ModeloClass>();
	List<ModeloClass> sueltosEsquia = new List<ModeloClass>();
	List<ModeloClass> sueltosEsquia3 = new List<ModeloClass>();
	List<ModeloClass> estabinSueltos = new List<ModeloClass>();
	List<ModeloClass> estabinSueltos2 = new List<ModeloClass>();
	List<ModeloClass> estabinSueltos3 = new List<ModeloClass>();
	foreach (ModeloClass modelo in ModelosTodos)
	{
		if (cid==modelo.noCodCon && !modelo.bloqueado)
		{
			if (modelo.esquina && modelo.porteX ==1 && modelo.porteY ==1)
			{
				Busquedaida3.Add(modelo);
			}
			else if (modelo.esquina && !unoXuno)
			{
				Busquedaida.Add(modelo);
			}
			else if (modelo.antiEsquina)
			{
				sueltosEsquia.Add(modelo);
			}
			else if (modelo.dobleAntiEsquina)
			{
				estabinSueltos.Add(modelo);
			}
			else if (modelo.dobleEsquina)
			{
				estabinSueltos3.Add(modelo);
			}
			else if (!modelo.esquina && modelo.porteX ==1 && modelo.porteY ==1)
			{
				sueltosEsquia3.Add(modelo);
			}
			else if (!modelo.esquina && !unoXuno)
			{
				Busquedaida2.Add(modelo);
			}
			else if (modelo.soloInterno)
			{
				estabinSueltos2.Add(modelo);
			}
		}
	}
	
	// Fallback when 1x1 was asked for but none exists. It takes the larger corner and plain models
	// again. This pass checks only noCodCon and not bloqueado.
	if ((Busquedaida3.Count==0 && sueltosEsquia3.Count==0) && unoXuno)
	{
		foreach (ModeloClass modelo in ModelosTodos)
		{
			if (cid==modelo.noCodCon)
			{
				if (modelo.esquina)
				{
					Busquedaida.Add(modelo);
				}
				else if (!modelo.antiEsquina && !modelo.dobleAntiEsquina 
					&& !modelo.dobleEsquina && !modelo.esquina)
				{
					Busquedaida2.Add(modelo);
				}
			}
		}
	}


	List<ModeloClass> Finail = new List<ModeloClass>();
	List<ModeloClass> Candi = new List<ModeloClass>();
	
	// cidi comes from cidString2int and must be a valid index into ConstruccionesTodas. With
	// evita1x1, the plain non-1x1 models are shuffled on their own and the 1x1 plain ones are
	// appended after them, so they are tried last. Otherwise both kinds are shuffled together.
	if (ConstruccionesTodas[cidi].evita1x1)
	{
		Busquedaida.AddRange(Busquedaida3);
		Busquedaida = ShuffleModelos(Busquedaida);
		
		Busquedaida2 = ShuffleModelos(Busquedaida2);
		sueltosEsquia3 = ShuffleModelos(sueltosEsquia3);
		
		Busquedaida2.AddRange(sueltosEsquia3);
		Busquedaida.AddRange(Busquedaida2);
	}
	else
	{

		Busquedaida.AddRange(Busquedaida3);
		Busquedaida = ShuffleModelos(Busquedaida);

		Busquedaida2.AddRange(sueltosEsquia3);
		Busquedaida2 = ShuffleModelos(Busquedaida2);
		Busquedaida.AddRange(Busquedaida2);
	}
	
	
	estabinSueltos3 = ShuffleModelos(estabinSueltos3);
	Finail.AddRange(estabinSueltos3);

	Finail.AddRange(Busquedaida);

	estabinSueltos = ShuffleModelos(estabinSueltos);
	Finail.AddRange(estabinSueltos);

	sueltosEsquia = ShuffleModelos(sueltosEsquia);
	Finail.AddRange(sueltosEsquia);

	estabinSueltos2 = ShuffleModelos(estabinSueltos2);
	// InsertRange(0) puts the soloInterno models ahead of every other group, so callers try them
	// first.
	Finail.InsertRange(0,estabinSueltos2);

	
	
	return Finail;
}




/// <summary>
/// Lists the cells covered by a figure whose first corner is at (i,j). posHorizontal 1 lays porteX
/// along i and porteY along j, and any other value swaps them. Example: a 2x3 figure at (4,5) with
/// posHorizontal 1 covers i 4..5 and j 5..7, which is 6 cells. Returns null when Limites changes
/// either far edge.
/// </summary>
public List<int[]> EscaquesAfectadosAntes(int i, int j, ModeloClass figura, int posHorizontal)
{
	List<int[]> EscaquesAfectados = new List<int[]>();
	if (posHorizontal == 1)
	{
		for (int k = i; k < Limites(figura.porteX+i-1) +1; k++)
		{
			for (int h = j; h < Limites(figura.porteY+j-1) +1; h++)
			{
				EscaquesAfectados.Add(new int[2]{k,h});
			}
		}
		// The list is built first and then thrown away if Limites altered an edge, so a partly
		// clamped footprint is never returned.
		if (Limites(figura.porteX+i-1) != figura.porteX+i-1 || Limites(figura.porteY+j-1) != figura.porteY+j-1)
		{
			return null;
		}
	}
	else
	{
		for (int k = i; k < Limites(figura.porteY+i-1) +1; k++)
		{
			for (int h = j; h < Limites(figura.porteX+j-1) +1; h++)
			{
				EscaquesAfectados.Add(new int[2] {k,h});
			}
		}
		if (Limites(figura.porteY+i-1) != figura.porteY+i-1  
		|| Limites(figura.porteX+j-1) != figura.porteX+j-1 )
		{
			return null;
		}
	}
	return EscaquesAfectados;
}



/// <summary>
/// Returns null when the footprint doesn't fit. Otherwise it returns {accepted 0/1, rotation in
/// degrees, mirrorX, mirrorY, offsetX, offsetY, footprintX, footprintY}. Cells are examined in
/// order, and the first one that accepts a placement ends the loop. If no cell accepts, the values
/// from the last cell examined are returned.
/// </summary>
public float[] SatisfacePosicion(ModeloClass figura, int posHorizontal, int i0, int j0, bool esquina, bool frustrado, bool primero, bool esCostero, int profundidadCostera, bool antiEsquina, bool dobleAntiEsquina, bool dobleEsquina, bool consideroParques, bool soloInterno, bool indestructible)
{
	float dezX = 0;
	float dezY = 0;
	float rota = 0;
	float orientaX = 1;
	float orientaY = 1;
	float porteX = 0;
	float porteY = 0;
	
	float casi = 0;


	List<int[]> EscaquesAfectados = EscaquesAfectadosAntes(i0, j0, figura, posHorizontal);
	if (EscaquesAfectados==null)
	{
		return null;
	}
	
	foreach (int[] par in EscaquesAfectados)
	{
		// Acceptance is reset for every cell, so one cell's rejection doesn't carry over to the
		// next.
		casi = 1;
		int i = par[0];
		int j = par[1];
		// Side flags are indexed 0 = i-1, 1 = j-1, 2 = i+1, 3 = j+1. Diagonal flags are 0 =
		// (i-1,j-1), 1 = (i+1,j-1), 2 = (i+1,j+1), 3 = (i-1,j+1).
		bool[] bornScare = new bool[4];
		bool[] bornScareDiag = new bool[4];
		if (esCostero)
		{

			// At depth above 1, a side counts only if a two-cell-deep strip of water lies there
			// and both cells flanking the adjacent one are water too.
			if (profundidadCostera>1)
			{
				bornScare[0] = (EsAgua(i-1,j  ) && EsAgua(i-2,j  ) && EsAgua(i-1,j+1) && EsAgua(i-1,j-1)); 
				bornScare[1] = (EsAgua(i  ,j-1) && EsAgua(i,j-2  ) && EsAgua(i-1,j-1) && EsAgua(i+1,j-1)); 
				bornScare[2] = (EsAgua(i+1,j  ) && EsAgua(i+2,j  ) && EsAgua(i+1,j+1) && EsAgua(i+1,j-1)); 
				bornScare[3] = (EsAgua(i  ,j+1) && EsAgua(i,j+2  ) && EsAgua(i-1,j+1) && EsAgua(i+1,j+1)); 
			}
			else
			{
			bornScare[0] = EsAgua(i-1,j);
			bornScare[1] = EsAgua(i,j-1);
			bornScare[2] = EsAgua(i+1,j);
			bornScare[3] = EsAgua(i,j+1);
			
			}
			// Diagonal flags are filled only for coastal buildings with depth below 1. In every
			// other case they stay false, so the antiEsquina and dobleAntiEsquina branches reject
			// each cell.
			if (profundidadCostera<1)
			{
			bornScareDiag[0] = EsAgua(i-1,j-1);
			bornScareDiag[1] = EsAgua(i+1,j-1);
			bornScareDiag[2] = EsAgua(i+1,j+1);
			bornScareDiag[3] = EsAgua(i-1,j+1);				
			}

			
		}
		else
		{
			// consideroParques is the callers' miraCamino, which is true when no road touches the
			// anchor cell. In that case EsFachable replaces EsCamino as the side test.
			if (consideroParques)
			{
				bornScare[0] = EsFachable(i-1,j);
				bornScare[1] = EsFachable(i,j-1);
				bornScare[2] = EsFachable(i+1,j);
				bornScare[3] = EsFachable(i,j+1);				
			}
			else
			{
				bornScare[0] = EsCamino(i-1,j);
				bornScare[1] = EsCamino(i,j-1);
				bornScare[2] = EsCamino(i+1,j);
				bornScare[3] = EsCamino(i,j+1);
			}
		}
		
		// Indestructible buildings clear every side flag and force frustrado. The generic branch
		// then always accepts, while the corner branch rejects.
		if (indestructible)
		{
			bornScare[0]= false;
			bornScare[1]= false;
			bornScare[2]= false;
			bornScare[3]= false;
			frustrado = true;
		}


		// A corner model needs two adjacent flagged sides. The rotation and mirror chosen for each
		// pair also depend on posHorizontal.
		if (esquina)
		{
			if (bornScare[0] && bornScare[1]) // Arriba y derecha
			{
				rota = 90;
				orientaX = 1;
				orientaY = -1;
				if (posHorizontal == 1)
				{
					orientaX = 1;
					orientaY = 1;
					rota = 180;
				}
			}
			else if (bornScare[2] && bornScare[1]) // Abajo y derecha
			{
				rota = 90;
				orientaX = 1;
				orientaY = 1;
				if (posHorizontal == 1)
				{
					rota = 180;
					orientaX = -1;
					orientaY = 1;
				}
			}
			else if (bornScare[2] && bornScare[3]) // Abajo e Izquierda
			{
				rota = 90;
				orientaX = -1;
				orientaY = 1;
				if (posHorizontal == 1)
				{
					orientaX = 1;
					orientaY = 1;
					rota = 0;
				}
			}
			else if (bornScare[0] && bornScare[3]) // Arriba y Izquierda
			{
				rota = 270;
				orientaX = 1;
				orientaY = 1;
				if (posHorizontal == 1)
				{
					orientaX = -1;
					rota = 0;
				}
			}
			else // No es esquina
			{
				casi = 0;
			}
		}
		else if (antiEsquina)
		{
			if (bornScareDiag[0]) // Cerca de Arriba y derecha
			{
				rota = 90;
				orientaX = 1;
				orientaY = -1;
				if (posHorizontal == 1)
				{
					orientaX = 1;
					orientaY = 1;
					rota = 180;
				}
			}
			else if (bornScareDiag[1]) 
			{
				rota = 90;
				orientaX = 1;
				orientaY = 1;
				if (posHorizontal == 1)
				{
					rota = 180;
					orientaX = -1;
					orientaY = 1;
				}
			}
			else if (bornScareDiag[2]) 
			{
				rota = 90;
				orientaX = -1;
				orientaY = 1;
				if (posHorizontal == 1)
				{
					orientaX = 1;
					orientaY = 1;
					rota = 0;
				}
			}
			else if (bornScareDiag[3]) 
			{
				rota = 270;
				orientaX = 1;
				orientaY = 1;
				if (posHorizontal == 1)
				{
					orientaX = -1;
					rota = 0;
				}
			}
			else // No es esquina
			{
				casi = 0;
			}

		}
		else if (dobleAntiEsquina)
		{
			// Random.Range(0,2)*2-1 gives -1 or 1, and Random.Range(0,4)*90 gives 0, 90, 180 or
			// 270. In rota = 270 - 180*(1-orientaY)/2, orientaY 1 gives 270 and orientaY -1 gives
			// 90, so the mirrored case is rotated by 180 degrees.
			orientaX = Random.Range(0,2)*2-1;
			orientaY = Random.Range(0,2)*2-1;
			rota = Random.Range(0,4)*90;
	
			if (bornScareDiag[0] && bornScareDiag[3]) { rota = 270 - 180*(1-orientaY)/2 ; }
			else if (bornScareDiag[0] && bornScareDiag[1]) { rota = 180 + 180*(1-orientaY)/2 ; }
			else if (bornScareDiag[1] && bornScareDiag[2]) { rota = 90 + 180*(1-orientaY)/2 ; }
			else if (bornScareDiag[2] && bornScareDiag[3]) { rota = 0 + 180*(1-orientaY)/2 ; }
			else // No es esquina
			{
				casi = 0;
			}	

		}
		else if (dobleEsquina)
		{
			orientaX = Random.Range(0,2)*2-1;
			orientaY = Random.Range(0,2)*2-1;
			rota = Random.Range(0,4)*90;
			
			// dobleEsquina needs three flagged sides, and the missing side picks the rotation.
			if (bornScare[0] && bornScare[1] && bornScare[3]) { rota = 270 - 180*(1-orientaY)/2 ; }
			else if (bornScare[1] && bornScare[2] && bornScare[0]) { rota = 180 + 180*(1-orientaY)/2 ; }
			else if (bornScare[2] && bornScare[1] && bornScare[3]) { rota = 90 + 180*(1-orientaY)/2 ; }
			else if (bornScare[3] && bornScare[2] && bornScare[0]) { rota = 0 + 180*(1-orientaY)/2 ; }
			else // No es esquina
			{
				casi = 0;
			}	

		}
		else if (soloInterno)
		{
			orientaX = Random.Range(0,2)*2-1;
			orientaY = Random.Range(0,2)*2-1;
			rota = Random.Range(0,4)*90;
			
			// soloInterno models are accepted only on cells with no flagged side.
			if (bornScare[0] || bornScare[1] || bornScare[2] || bornScare[3]) 
			{
				casi = 0;
			}
			else
			{
				casi = 1;
			}
		}
		else
		{
			orientaX = Random.Range(0,2)*2-1;
			orientaY = Random.Range(0,2)*2-1;
			rota = Random.Range(0,4)*90;
			
			// A coin flip picks whether sides are checked from 0 to 3 or from 3 to 0. When several
			// sides are flagged, this randomly favours the first or the last one. With no flagged
			// side, the cell is accepted only if frustrado.
			if (Random.Range(0,100) < 50)
			{
				if (bornScare[0]) { rota = 270 - 180*(1-orientaY)/2 ; }
				else if (bornScare[1]) { rota = 180 + 180*(1-orientaY)/2 ; }
				else if (bornScare[2]) { rota = 90 + 180*(1-orientaY)/2 ; }
				else if (bornScare[3]) { rota = 0 + 180*(1-orientaY)/2 ; }
				else
				{
					if (frustrado)
					{
						casi = 1;
					}
					else
					{
						casi = 0;
					}
				}
				
			}
			
			else
			{
				if (bornScare[3]) { rota = 0 + 180*(1-orientaY)/2 ; }
				else if (bornScare[2])  { rota = 90 + 180*(1-orientaY)/2 ; }
				else if (bornScare[1])  { rota = 180 + 180*(1-orientaY)/2 ; }
				else if (bornScare[0])  { rota = 270 - 180*(1-orientaY)/2 ; }
				else
				{
					if (frustrado)
					{
						casi = 1;
					}
					else
					{
						casi = 0;
					}
				}
			}
		}
		// If a non-soloInterno model sits on a cell with no flagged side, and the catalogue has
		// soloInterno models for this code, the whole call is rejected at once without trying the
		// remaining cells.
		if (soloInterno==false && !bornScare[0] && !bornScare[1] && !bornScare[2] && !bornScare[3])
		{
			if (HayModeloDelTipoSI(figura.noCodCon))
			{
				casi = 0;
				return new float[8]{casi, rota, orientaX, orientaY, dezX, dezY, porteX, porteY};
			}
		}

		if (casi==1)
		{
			
			// At 0 or 180 degrees the footprint keeps its axes, and at 90 or 270 they swap. The
			// offset is (size-1)*escala/2. For example, porteX 3 with escala 4 gives an offset of
			// 4.
			if (rota%180==0)
			{
				
				dezX = (figura.porteX-1)*escala/2;
				dezY = (figura.porteY-1)*escala/2;
				porteX = figura.porteX;
				porteY = figura.porteY;
			}
			else
			{
				
				dezY = (figura.porteX-1)*escala/2;
				dezX = (figura.porteY-1)*escala/2;
				porteY = figura.porteX;
				porteX = figura.porteY;
			}
			break;
		}
	}	
	// Coastal rejections are final. The primero fallback below never applies to them.
	if (casi == 0 & esCostero)
	{
		return new float[8]{casi, rota, orientaX, orientaY, dezX, dezY, porteX, porteY};
	}	
	
	// The first placement is forced to accept non-corner, non-soloInterno models. It keeps the
	// rotation left from the last cell examined and recomputes offset and footprint to match.
	if (casi==0 & primero && !esquina && !soloInterno)
		{
				casi = 1;
				if (rota%180==0)
				{
					
					dezX = (figura.porteX-1)*escala/2;
					dezY = (figura.porteY-1)*escala/2;
					porteX = figura.porteX;
					porteY = figura.porteY;
				}
				else
				{
					
					dezY = (figura.porteX-1)*escala/2;
					dezX = (figura.porteY-1)*escala/2;
					porteY = figura.porteX;
					porteX = figura.porteY;
				}

		}
	return new float[8]{casi, rota, orientaX, orientaY, dezX, dezY, porteX, porteY};
}


/// <summary>
/// Resolves the biome-adjusted building code. It then reads frustracion from the cell that
/// ijPatio2ijLonko maps (i,j) to. A negative frustration forces 1x1 models, and a value at or below
/// frustracionBordeMax marks the cell frustrated unless this is the first placement. Returns the
/// first model and orientation that SatisfacePosicion accepts, or null.
/// </summary>
public EmplazamientoClass cid2figuraX(string cid, int i, int j, bool unoXuno = false, bool primero = false)
{

	string noCod = ConstruccionesTodas[biomizarConstrus(cid, i, j)].noCod;
	int[] iyj = ijPatio2ijLonko( i, j);
	int iLim = iyj[0];
	int jLim = iyj[1];	
	if (mapa[iLim,jLim].frustracion<0)
	{
		unoXuno = true;
	}
	bool isFrustrado = false;
	if (mapa[iLim,jLim].frustracion<=frustracionBordeMax && !primero)
	{
		isFrustrado = true;		
	}
	
	bool miraCamino = false;
	// miraCamino is true only when none of the four neighbours counts as road under EsCamino with
	// false as its third argument.
	if ((EsCamino(i-1,j,false)?1:0)+(EsCamino(i,j-1,false)?1:0)+(EsCamino(i+1,j,false)?1:0)+(EsCamino(i,j+1,false)?1:0) == 0)
	{
		miraCamino = true;
	}
	
	List<ModeloClass> ModelosTodos2 = Modelos2cidOrdenados(ModelosTodos, noCod, unoXuno);

	foreach (ModeloClass figura in ModelosTodos2)
	{
		int[] ql;
		// Both orientations are tried for each model, in random order, before moving on to the
		// next model.
		if (Random.Range(0,2) == 0)
		{
			ql = new int[2]{0,1};
		}
		else
		{
			ql = new int[2]{1,0};
		}	
		foreach (int posHorizontal in ql)
		{
			// These building codes are always treated as frustrated, which lets the generic branch
			// accept cells with no flagged side.
			if (noCod=="cabanha" || noCod=="campo" || noCod=="bodega" || noCod=="campoDesertico" || noCod=="frutalesRojos")
			{
				isFrustrado = true;
			}
			// Coastal, depth and indestructible settings are read from the entry for cid itself,
			// while the model list comes from the biome-adjusted noCod.
			float[] aux = SatisfacePosicion(figura, posHorizontal, i, j, figura.esquina, isFrustrado, primero, 
				ConstruccionesTodas[cidString2int(cid)].costero
				, ConstruccionesTodas[cidString2int(cid)].profundidadCostera,
				(figura.antiEsquina), (figura.dobleAntiEsquina), (figura.dobleEsquina), miraCamino, (figura.soloInterno), 
				ConstruccionesTodas[cidString2int(cid)].indestructible);

			if (aux != null && aux[0] == 1)
			{
				if (cidString2int(cid)!=-1 && cidString2Constru(cid,true).miraElSol)
				{
					aux[1] = 90;
					aux[2] = 1;
					aux[3] = 1;
				}
				// When ControlSc.rotalo is 0 or more it takes priority over every other rotation;
				// otherwise miraElSol sets 90. Either way mirroring is cleared and offset and
				// footprint are rebuilt for the new angle.
				if (ControlSc.rotalo>=0 || cidString2int(cid)!=-1 && cidString2Constru(cid,true).miraElSol)
				{
					aux[1] = ControlSc.rotalo>=0 ? ControlSc.rotalo : 90;
					aux[2] = 1;
					aux[3] = 1;
					if (aux[1]%180==0)
					{
						aux[4] = (figura.porteX-1)*escala/2;
						aux[5] = (figura.porteY-1)*escala/2;
						aux[6] = figura.porteX;
						aux[7] = figura.porteY;
					}
					else
					{
						aux[5] = (figura.porteX-1)*escala/2;
						aux[4] = (figura.porteY-1)*escala/2;
						aux[7] = figura.porteX;
						aux[6] = figura.porteY;
					}

				}
				return new EmplazamientoClass(figura.mod3d, aux[1], aux[2],aux[3],aux[4],aux[5],(int) aux[6], (int) aux[7]);
			}
		}
	}
	
					
				return null;
}




/// <summary>
/// Like cid2figuraX, but it also filters the candidates by train metadata looked up in trenesLista
/// by modelo.archivo. Two passes run over the same filters. The first counts the eligible models
/// per level, EscogeNivel then picks the nearest available level, and the second pass places the
/// first eligible model of that level.
/// </summary>
public EmplazamientoClass cid2figuraXTren(string cid, int i, int j, string vagon, string categoria, string tipo, int posCarro, int totalCarros, int nivel, bool unoXuno = false, bool primero = false)
{

	string noCod = ConstruccionesTodas[biomizarConstrus(cid, i, j)].noCod;
	int[] iyj = ijPatio2ijLonko( i, j);
	int iLim = iyj[0];
	int jLim = iyj[1];	
	if (mapa[iLim,jLim].frustracion<0)
	{
		unoXuno = true;
	}
	bool isFrustrado = false;
	if (mapa[iLim,jLim].frustracion<=frustracionBordeMax && !primero)
	{
		isFrustrado = true;		
	}
	
	bool miraCamino = false;
	if ((EsCamino(i-1,j,false)?1:0)+(EsCamino(i,j-1,false)?1:0)+(EsCamino(i+1,j,false)?1:0)+(EsCamino(i,j+1,false)?1:0) == 0)
	{
		miraCamino = true;
	}
	
	List<ModeloClass> ModelosTodos2 = Modelos2cidOrdenados(ModelosTodos, noCod, unoXuno);
	
	// Filtrar categorias no existentes para el inicial //
	if (posCarro >= 1 && categoria.Length==0)
	{
		List<string> categoriasPosibles = new List<string>();
		List<ModeloClass> ModelosTodos3 = new List<ModeloClass>();
		foreach (ModeloClass modelo in ModelosTodos2)
		{
			if (trenesLista[modelo.archivo].esMaquina 
			&& !categoriasPosibles.Contains(trenesLista[modelo.archivo].categoria) 
			&& trenesLista[modelo.archivo].categoria.Length>0)
			{
				categoriasPosibles.Add(trenesLista[modelo.archivo].categoria);
			}
		}
		foreach (ModeloClass modelo in ModelosTodos2)
		{
			if (!categoriasPosibles.Contains(trenesLista[modelo.archivo].categoria))
			{
				ModelosTodos3.Add(modelo);
			}
		}
		ModelosTodos2 = ModelosTodos3;
	}
	
	bool hayPostLocomotora=false;
	// At the second position, finding a postLocomotive model in the category switches the wanted
	// car type to postLocomotive.
	if (posCarro==1)
	{
		foreach (ModeloClass modelo in ModelosTodos2)
		{
			if(categoria=="_any_" || trenesLista[modelo.archivo].categoria == categoria)
			{
				if (trenesLista[modelo.archivo].tipo == "postLocomotive")
				{
					hayPostLocomotora=true;
					vagon = "postLocomotive";
					break;
				}
			}
		}
	}
	
	if (posCarro==2 && categoria=="carbon")
	{
		categoria="_any_";
	}
	
	// hayMiCategoria records whether any model for this slot has the requested category. When none
	// does, the category filter below is relaxed instead of leaving nothing.
	bool hayMiCategoria = false;
	if (categoria!="_any_" && categoria.Length>0)
	{
		foreach (ModeloClass modelo in ModelosTodos2)
		{
			if ((posCarro==0 && tipo=="passenger" && Emplazamiento2Vagon(modelo.archivo) == "locomotiveP")
			|| (posCarro==0 && tipo!="passenger" && Emplazamiento2Vagon(modelo.archivo) == "locomotiveC")
			|| (Emplazamiento2Vagon(modelo.archivo) == vagon))
			{
				if (trenesLista[modelo.archivo].categoria == categoria)
				{
					hayMiCategoria = true;
					break;
				}
			}
		}
	}
	
	bool hayCaboose = false;
	// At the last position, finding a caboose in the category switches the wanted car type to
	// caboose.
	if (posCarro==totalCarros-1)
	{
		foreach (ModeloClass modelo in ModelosTodos2)
		{
			if(categoria=="_any_" || trenesLista[modelo.archivo].categoria == categoria)
			{
				if (trenesLista[modelo.archivo].tipo == "caboose")
				{
					hayCaboose=true;
					vagon = "caboose";
					break;
				}
			}
		}
	}
	
	// Levels are counted in five slots, so each eligible model's nivel must be between 0 and 4.
	int[] niveles = new int[5];
	foreach (ModeloClass modelo in ModelosTodos2)
	{
		// Position 0 accepts locomotiveP for passenger trains and locomotiveC otherwise. Any
		// position also accepts models whose car type equals vagon.
		if (
			(posCarro==0 && tipo=="passenger" && Emplazamiento2Vagon(modelo.archivo) == "locomotiveP")
			|| (posCarro==0 && tipo!="passenger" && Emplazamiento2Vagon(modelo.archivo) == "locomotiveC")
			|| (Emplazamiento2Vagon(modelo.archivo) == vagon))
		{
			if (!(categoria!="_any_" && trenesLista[modelo.archivo].categoria != categoria && hayMiCategoria))
			{
				// Models with a biome category stay only when the requested category is "bioma"
				// followed by the selected biome.
				if (!(categoria!="bioma"+DatosEternos.Instance.biomaElecto.ToString() && trenesLista[modelo.archivo].categoria.Contains("bioma")))
				{
					if (!(posCarro==1 && trenesLista[modelo.archivo].tipo != "postLocomotive" && hayPostLocomotora))
					{
						if (!(posCarro!=1 && trenesLista[modelo.archivo].tipo == "postLocomotive"))
						{
							if (!(posCarro!=totalCarros-1 && trenesLista[modelo.archivo].tipo == "caboose" && hayCaboose))
							{

								niveles[trenesLista[modelo.archivo].nivel]++;
							}
						}
					}
				}
			}
		} 
	}
	
	nivel = EscogeNivel(niveles, nivel);
	
	foreach (ModeloClass modelo in ModelosTodos2)
	{
		if (
			(posCarro==0 && tipo=="passenger" && Emplazamiento2Vagon(modelo.archivo) == "locomotiveP")
			|| (posCarro==0 && tipo!="passenger" && Emplazamiento2Vagon(modelo.archivo) == "locomotiveC")
			|| (Emplazamiento2Vagon(modelo.archivo) == vagon))
		{
			if (!(categoria!="_any_" && trenesLista[modelo.archivo].categoria != categoria && hayMiCategoria))
			{
				if (!(posCarro==1 && trenesLista[modelo.archivo].tipo != "postLocomotive" && hayPostLocomotora))
				{
					if (!(categoria!="bioma"+DatosEternos.Instance.biomaElecto.ToString() && trenesLista[modelo.archivo].categoria.Contains("bioma")))
					{
						if (!(posCarro!=1 && trenesLista[modelo.archivo].tipo == "postLocomotive"))
						{
							if (!(posCarro!=totalCarros-1 && trenesLista[modelo.archivo].tipo == "caboose" && hayCaboose))
							{							
								// The second pass repeats the filters and adds the level chosen by
								// EscogeNivel.
								if (trenesLista[modelo.archivo].nivel == nivel)
								{
								
								int[] ql;
								if (Random.Range(0,2) == 0)
								{
									ql = new int[2]{0,1};
								}
								else
								{
									ql = new int[2]{1,0};
								}	
								foreach (int posHorizontal in ql)
								{
									if (noCod=="cabanha" || noCod=="campo" || noCod=="bodega" || noCod=="campoDesertico" || noCod=="frutalesRojos")
									{
										isFrustrado = true;
									}
									float[] aux = SatisfacePosicion(modelo, posHorizontal, i, j, modelo.esquina, isFrustrado, primero, 
										ConstruccionesTodas[cidString2int(cid)].costero
										, ConstruccionesTodas[cidString2int(cid)].profundidadCostera,
										(modelo.antiEsquina), (modelo.dobleAntiEsquina), (modelo.dobleEsquina), miraCamino, (modelo.soloInterno), 
										ConstruccionesTodas[cidString2int(cid)].indestructible);

									if (aux != null && aux[0] == 1)
									{
										if (cidString2int(cid)!=-1 && cidString2Constru(cid,true).miraElSol)
										{
											aux[1] = 90;
											aux[2] = 1;
											aux[3] = 1;
										}
										// Only a non-negative ControlSc.rotalo rebuilds offset and
										// footprint here.
										if (ControlSc.rotalo>=0)
										{
											aux[1] = ControlSc.rotalo;
											aux[2] = 1;
											aux[3] = 1;
											if (aux[1]%180==0)
											{
												aux[4] = (modelo.porteX-1)*escala/2;
												aux[5] = (modelo.porteY-1)*escala/2;
												aux[6] = modelo.porteX;
												aux[7] = modelo.porteY;
											}
											else
											{
												aux[5] = (modelo.porteX-1)*escala/2;
												aux[4] = (modelo.porteY-1)*escala/2;
												aux[7] = modelo.porteX;
												aux[6] = modelo.porteY;
											}

										}
										return new EmplazamientoClass(modelo.mod3d, aux[1], aux[2],aux[3],aux[4],aux[5],(int) aux[6], (int) aux[7]);
									}
								}
							}
						}
						}
					}
				}
			}
		}
	}
	print("ERROR: No trains models for "+vagon);				
	return null;
}


// MULTIPLE CARRO //
public EmplazamientoClass cid2figuraVagon(string cid, int i, int j, string vagon, string categoria, int posCarro, int totalCarros, int nivel, bool unoXuno = false, bool primero = false)
{
	string noCod = ConstruccionesTodas[biomizarConstrus(cid, i, j)].noCod;
	int[] ql;

	int auxCarro = -1;
	List<ModeloClass> modelosCarros = new List<ModeloClass>();
	foreach (ModeloClass carro in ModelosTodos)
	{
		if (carro.noCodCon == "tren")
		{
			modelosCarros.Add(carro);
		}
	}
	foreach (ModeloClass modelo in modelosCarros)
	{
		auxCarro++;
		// The counter isn't reset here. Once it reaches the number of train models, every call
		// ends with the error message and null.
		if (auxCarro >= nCarrosProbando)
		{
			ql = new int[2]{1,0};
			foreach (int posHorizontal in ql)
			{
				float[] aux = SatisfacePosicion(modelo, posHorizontal, i, j, modelo.esquina, false, primero, 
					ConstruccionesTodas[cidString2int(cid)].costero
					, ConstruccionesTodas[cidString2int(cid)].profundidadCostera,
					(modelo.antiEsquina), (modelo.dobleAntiEsquina), (modelo.dobleEsquina), false, (modelo.soloInterno), 
					ConstruccionesTodas[cidString2int(cid)].indestructible);

				if (aux != null && aux[0] == 1)
				{
					aux[1] = 90;
					aux[2] = 1;
					aux[3] = 1;
					if (ControlSc.rotalo>=0)
					{
						aux[1] = ControlSc.rotalo;
						aux[2] = 1;
						aux[3] = 1;
					}
					if (aux[1]%180==0)
					{
						aux[4] = (modelo.porteX-1)*escala/2;
						aux[5] = (modelo.porteY-1)*escala/2;
						aux[6] = modelo.porteX;
						aux[7] = modelo.porteY;
					}
					else
					{
						aux[5] = (modelo.porteX-1)*escala/2;
						aux[4] = (modelo.porteY-1)*escala/2;
						aux[7] = modelo.porteX;
						aux[6] = modelo.porteY;
					}

					nCarrosProbando++;
					print(aux[1].ToString()+", "+aux[2].ToString()+", "+aux[3].ToString()+", "+aux[4].ToString()+", "+aux[5].ToString()+", "+((int)aux[6]).ToString()+", "+((int)aux[7]).ToString());
					return new EmplazamientoClass(modelo.mod3d, aux[1], aux[2],aux[3],aux[4],aux[5],(int) aux[6], (int) aux[7]);
	
				}
			}
		}
	}
	print("ERROR: No trains models for "+vagon);	
	return null;
}
			
			
/// <summary>
/// Searches downward from miNivel for the first level with any model, and if none is found,
/// searches upward. Returns -1 when every count is zero. miNivel must be between 0 and
/// niveles.Length-1. Example: counts {0,2,0,1,0} with miNivel 2 give 1, and counts {0,0,3,0,0} with
/// miNivel 0 give 2.
/// </summary>
public int EscogeNivel(int[] niveles, int miNivel)
{
	int sumiN = 0;
	for (int k2=miNivel; k2>=0; k2--)
	{
		sumiN += niveles[k2];
		if (niveles[k2] > 0)
		{
			return k2;
		}
	}
	// Reaching this point means every entry checked so far was zero, so sumiN is always 0 here.
	if (sumiN==0)
	{
		for (int k2=miNivel; k2<niveles.Length; k2++)
		{
			if (niveles[k2] > 0)
			{
				return k2;
			}			
		}

	}
	return -1;
}
		
}
