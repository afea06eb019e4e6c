/*
 * Places and removes things on the tile grid `mapa`. Construir stamps a building over every tile
 * of its footprint, spawns its model with lights, rotating parts and a minimap square, and adds
 * its counts, storage and production rates. Destruir goes from any footprint tile back to the
 * anchor tile, takes those counts and rates back off, and then restores water, a root building or
 * bare ground. PonerNada and PonerRecurso fill one tile with ground or a natural resource.
 * Destruir calls Construir and PonerNada to refill the tiles it clears, and PonerRecurso calls
 * Destruir before placing anything.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using EPOOutline;
using SpiffyBit.Localization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;

public partial class Motor : MonoBehaviour
{
public void Construir(int cidInt, int i, int j, Motor.EmplazamientoClass figura, bool conBoton = false, bool gratisSinRaiz = false, bool sinAnimacion = false)
{
// A negative model index means no placement was chosen, so one is worked out from the building's
// code at (i, j).
if (figura.figura < 0)
{
figura = cid2figuraX(ConstruccionesTodas[cidInt].noCod, i, j, false, true);
}
bool borraAnterior = false;
// Only the first placement of a building type adds it to construsHechas and refreshes the control
// buttons.
if (!construsHechas.Contains(ConstruccionesTodas[cidInt]))
{
construsHechas.Add(ConstruccionesTodas[cidInt]);
ControlSc.ActualizaBotones(true);
}
// Buildings counted per construction add 1 to nHay and nHechas. Others add one per footprint tile,
// so a 2x3 footprint adds 6 to each.
if (ConstruccionesTodas[cidInt].porConstruccion)
{
ConstruccionesTodas[cidInt].nHay++;
ConstruccionesTodas[cidInt].nHechas++;
}
else
{
ConstruccionesTodas[cidInt].nHay += figura.patioX * figura.patioZ;
ConstruccionesTodas[cidInt].nHechas += figura.patioX * figura.patioZ;
}
ActivaPoliticaAsociadaConstruccion(cidInt);
ControlSc.ModificaLogro(cidInt);
// Every tile of the footprint is visited, including the anchor (i, j).
foreach (int[] escaque in EscaquesAfectados(i, j, figura))
{
// The "x,y" tile key is recorded only when biomaElecto is 6, and only for land buildings that are
// not roads. "abandonado" is never recorded.
if (!ConstruccionesTodas[cidInt].agua && !ConstruccionesTodas[cidInt].esCamino && DatosEternos.Instance.biomaElecto == 6)
{
string clave = escaque[0].ToString() + "," + escaque[1].ToString();
if (!escaquesConstruidos.Contains(clave) && ConstruccionesTodas[cidInt].noCod != "abandonado")
{
escaquesConstruidos.Add(clave);
}
}
// The old object is kept only for a maritime building placed with conBoton. In that case
// borraAnterior stays false and the new model is parented under the old one further down. Roads,
// connected pieces, proto fields, water and maritime buildings drop the old model at once. Any
// other building delays the drop by tiempoTransicion, so the old model stays visible while the new
// one rises.
if (ConstruccionesTodas[cidInt].maritime <= 0 || !conBoton)
{
borraAnterior = true;
if (ConstruccionesTodas[cidInt].esCamino || ConstruccionesTodas[cidInt].conectaCon.Count > 0 || ConstruccionesTodas[cidInt].noCod == "protoCampo" || ConstruccionesTodas[cidInt].noCod == "protoCampoDesertico" || ConstruccionesTodas[cidInt].agua || ConstruccionesTodas[cidInt].maritime > 0)
{
if (ConstruccionesTodas[cidInt].maritime > 0)
{
UnityEngine.Object.Destroy(this.mapa[escaque[0], escaque[1]].Objeto);
}
else
{
UnityEngine.Object.Destroy(this.mapa[escaque[0], escaque[1]].Objeto);
}
}
else
{
UnityEngine.Object.Destroy(this.mapa[escaque[0], escaque[1]].Objeto, tiempoTransicion);
}
}
// The anchor tile holds the building record, placement and starting state. Every other footprint
// tile becomes a patio whose celdaLonko points back to (i, j); ijPatio2ijLonko follows that
// pointer.
if (escaque[0] == i && escaque[1] == j)
{
this.mapa[escaque[0], escaque[1]].constru = ConstruccionesTodas[cidInt];
this.mapa[escaque[0], escaque[1]].tipoEsc = Motor.TipoEscaque.construccion;
this.mapa[escaque[0], escaque[1]].emplazamiento = figura;
// A building with a connection reach starts unconnected (0). Any other building counts as
// connected (1) from the start.
if (ConstruccionesTodas[cidInt].alcanceConexion > 0)
{
this.mapa[escaque[0], escaque[1]].conectividad = 0;
}
else
{
this.mapa[escaque[0], escaque[1]].conectividad = 1;
}
this.mapa[escaque[0], escaque[1]].historia = -1;
this.mapa[escaque[0], escaque[1]].frustracion = frustracionMax;
}
else
{
this.mapa[escaque[0], escaque[1]].tipoEsc = Motor.TipoEscaque.patio;
this.mapa[escaque[0], escaque[1]].celdaLonko = new int[]
{
i,
j
};
}
// These type overrides apply to every tile, the anchor included, and later checks win. A tile that
// is both road and bridge ends as puente, and one that is also water ends as agua.
if (ConstruccionesTodas[cidInt].esCamino)
{
this.mapa[escaque[0], escaque[1]].tipoEsc = Motor.TipoEscaque.camino;
}
if (ConstruccionesTodas[cidInt].esPuente)
{
this.mapa[escaque[0], escaque[1]].tipoEsc = Motor.TipoEscaque.puente;
}
if (ConstruccionesTodas[cidInt].agua)
{
this.mapa[escaque[0], escaque[1]].tipoEsc = Motor.TipoEscaque.agua;
}
}
GameObject objetoAnterior = this.mapa[i, j].Objeto;
float hundimiento = 0f;
// Water and maritime models sit 0.2 below ground, and coastal ones sit 0.1998 below.
if (ConstruccionesTodas[cidInt].agua || ConstruccionesTodas[cidInt].maritime > 0)
{
hundimiento = -0.2f;
}
else if (ConstruccionesTodas[cidInt].costero)
{
hundimiento = -0.1998f;
}
// A random offset under 0.001 in x and z keeps two placements on the same tile from landing at
// exactly the same coordinates.
float x = UnityEngine.Random.Range(-0.001f, 0.001f);
float z = UnityEngine.Random.Range(-0.001f, 0.001f);
// The start position is 2 units below the final one. Only the rise animation uses it; the model
// itself is spawned at the final position.
Vector3 posicionInicial = new Vector3(this.itox(i) + figura.degalageX + x, -0.02f * escala + hundimiento - 2f, this.itox(j) + figura.degalageZ + z);
Vector3 posicionFinal = new Vector3(this.itox(i) + figura.degalageX + x, -0.02f * escala + hundimiento, this.itox(j) + figura.degalageZ + z);
GameObject nuevoObjeto = UnityEngine.Object.Instantiate<GameObject>(this.Figuras3D[figura.figura], posicionFinal, Quaternion.Euler(0f, figura.rotacion, 0f));
// Light overlays are children of the model, so they are destroyed with it. They are visible only
// while noche is set.
if (this.figura2luces.ContainsKey(figura.figura))
{
GameObject luces = UnityEngine.Object.Instantiate<GameObject>(this.Figuras3D[this.figura2luces[figura.figura]], posicionFinal, Quaternion.Euler(0f, figura.rotacion, 0f));
luces.transform.parent = nuevoObjeto.transform;
luces.GetComponent<MeshRenderer>().enabled = this.noche;
}
if (this.figura2lucesRojas.ContainsKey(figura.figura))
{
GameObject lucesRojas = UnityEngine.Object.Instantiate<GameObject>(this.Figuras3D[this.figura2lucesRojas[figura.figura]], posicionFinal, Quaternion.Euler(0f, figura.rotacion, 0f));
lucesRojas.transform.parent = nuevoObjeto.transform;
lucesRojas.GetComponent<MeshRenderer>().enabled = this.noche;
}
GameObject cuadro = UnityEngine.Object.Instantiate<GameObject>(this.cuadroMiniMapa, posicionFinal - hundimiento * Vector3.up, Quaternion.Euler(90f, figura.rotacion, 0f));
cuadro.transform.parent = nuevoObjeto.transform;
// Each of these building codes gets its own rotating part from Rotadores (indices 0 to 3), with
// its own flags set on rotaObjeto.
if (ConstruccionesTodas[cidInt].noCod == "eolica")
{
GameObject rotador = UnityEngine.Object.Instantiate<GameObject>(this.Rotadores[0], posicionFinal - hundimiento * Vector3.up, Quaternion.Euler(90f, figura.rotacion, 0f));
rotador.transform.parent = nuevoObjeto.transform;
rotador.GetComponent<rotaObjeto>().aleatorio = true;
}
if (ConstruccionesTodas[cidInt].noCod == "molinoAgua")
{
GameObject rotador = UnityEngine.Object.Instantiate<GameObject>(this.Rotadores[1], posicionFinal - hundimiento * Vector3.up, Quaternion.Euler(90f, figura.rotacion, 0f));
rotador.transform.parent = nuevoObjeto.transform;
}
if (ConstruccionesTodas[cidInt].noCod == "petrolera")
{
GameObject rotador = UnityEngine.Object.Instantiate<GameObject>(this.Rotadores[2], posicionFinal - hundimiento * Vector3.up, Quaternion.Euler(90f, figura.rotacion, 0f));
rotador.transform.parent = nuevoObjeto.transform;
rotador.GetComponent<rotaObjeto>().parcial = true;
}
if (ConstruccionesTodas[cidInt].noCod == "metroBase")
{
GameObject rotador = UnityEngine.Object.Instantiate<GameObject>(this.Rotadores[3], posicionFinal - hundimiento * Vector3.up, Quaternion.Euler(90f, figura.rotacion, 0f));
rotador.transform.parent = nuevoObjeto.transform;
rotador.GetComponent<rotaObjeto>().avanzar = true;
// The metro part stores its starting world position, read from loRoto after it has been parented.
rotador.GetComponent<rotaObjeto>().posInicial = rotador.GetComponent<rotaObjeto>().loRoto.transform.position;
}
Color color;
// The building's color field is tried as a hex string with "#" in front. If it does not parse,
// Constru2Color supplies the color.
if (ColorUtility.TryParseHtmlString("#" + ConstruccionesTodas[cidInt].color, out color))
{
cuadro.GetComponent<SpriteRenderer>().color = color;
}
else
{
cuadro.GetComponent<SpriteRenderer>().color = this.Constru2Color(cidInt);
}
// Dividing by the model's x scale cancels that scale for the child square, so each tile of the
// footprint spans 4 units. A model scale of 2 gives 2 per tile.
float escalaCuadro = 4f / nuevoObjeto.transform.localScale.x;
// A quarter turn swaps the footprint axes. Rotation 90 gives 9090 % 180 = 90, so a 2x3 footprint
// is drawn 3 by 2. Rotation 180 gives 0, so it stays 2 by 3.
if ((figura.rotacion + 9000f) % 180f != 0f)
{
cuadro.transform.localScale = new Vector3(figura.patioZ * escalaCuadro, figura.patioX * escalaCuadro, escalaCuadro);
}
else
{
cuadro.transform.localScale = new Vector3(figura.patioX * escalaCuadro, figura.patioZ * escalaCuadro, escalaCuadro);
}
// Connected pieces always skip the rise animation.
if (ConstruccionesTodas[cidInt].conectaCon.Count > 0)
{
sinAnimacion = true;
}
// Both branches store the model on the anchor and multiply its own x and z scale by the
// placement's factors. Only the second branch starts the rise coroutine, so roads, proto fields,
// water, sinAnimacion and kept old objects appear in place.
if (ConstruccionesTodas[cidInt].esCamino || ConstruccionesTodas[cidInt].noCod == "protoCampo" || ConstruccionesTodas[cidInt].noCod == "protoCampoDesertico" || ConstruccionesTodas[cidInt].agua || (sinAnimacion || !borraAnterior))
{
this.mapa[i, j].Objeto = nuevoObjeto;
this.mapa[i, j].Objeto.transform.localScale = new Vector3(this.mapa[i, j].Objeto.transform.localScale.x * figura.escalamientoX, this.mapa[i, j].Objeto.transform.localScale.y, this.mapa[i, j].Objeto.transform.localScale.z * figura.escalamientoZ);
}
else
{
this.mapa[i, j].Objeto = nuevoObjeto;
this.mapa[i, j].Objeto.transform.localScale = new Vector3(this.mapa[i, j].Objeto.transform.localScale.x * figura.escalamientoX, this.mapa[i, j].Objeto.transform.localScale.y, this.mapa[i, j].Objeto.transform.localScale.z * figura.escalamientoZ);
base.StartCoroutine(this.animacionConstruir(posicionInicial, posicionFinal, this.mapa[i, j].Objeto));
}
// objetoAnterior was read before the anchor's Objeto was replaced, so the kept old model becomes
// the parent of the new one.
if (!borraAnterior)
{
this.mapa[i, j].Objeto.transform.parent = objetoAnterior.transform;
}
// Storage and rates are added once for per-construction buildings and once per footprint tile
// otherwise. A 3x3 field adds its proAc nine times.
int unidades;
if (ConstruccionesTodas[cidInt].porConstruccion)
{
unidades = 1;
}
else
{
unidades = figura.patioX * figura.patioZ;
}
for (int k = 0; k < unidades; k++)
{
ConstruccionesTodas[cidInt].proAc.ContainsKey(this.RecursosAcumulablesX[4]);
this.SumarRecursosX(ConstruccionesTodas[cidInt].guarda, this.misStorage, true, true);
this.SumarRecursosX(ConstruccionesTodas[cidInt].proAc, this.misRecursosAcumulablesTasaX, true, true);
this.SumarRecursosXAbs(ConstruccionesTodas[cidInt].proAc, this.misRecursosAcumulablesTasaBruta, true);
}
// Free placements skip the cost. The cost uses the same false flag that Destruir passes when it
// takes rates back off.
if (!gratisSinRaiz)
{
this.SumarRecursosX(ConstruccionesTodas[cidInt].pre, this.misRecursosAcumulablesX, false, false);
}
// Extractors register their anchor with the resource picked by RecursoAExplotar, which can be
// null, and with their extraction amount.
if (ConstruccionesTodas[cidInt].extrae != null)
{
this.misNaturalezaExplotada2.Add(new Motor.Coordenadas(i, j), new Motor.RecursosExplotando(this.RecursoAExplotar(i, j, ConstruccionesTodas[cidInt]), ConstruccionesTodas[cidInt].cuantoExtrae));
}
if (this.mapa[i, j].Objeto != null)
{
this.mapa[i, j].Objeto.transform.tag = "bloque";
}
// UI refreshes run only once empezamos is set, so placements made before then update no panels.
if (this.empezamos)
{
this.ControlSc.PoneCuadroRecursos();
this.ControlSc.TextoRecursos2();
this.ControlSc.actualizaTutorial(false, false);
}
// The coordinates of the first road that is not a rail are remembered, and later roads leave them
// unchanged.
if (!this.haConstruidoUnCamino && ConstruccionesTodas[cidInt].esCamino && !ConstruccionesTodas[cidInt].isRail)
{
this.haConstruidoUnCamino = true;
this.caminoReali = i;
this.caminoRealj = j;
}
// A sound emitter is attached to the anchor model only when sound is on and a roll falls under
// SE_probability. Its clips are resolved by name, and a missing name leaves a null entry.
if (ConstruccionesTodas[cidInt].SE_probability > 0f && UnityEngine.Random.value < ConstruccionesTodas[cidInt].SE_probability && this.conSonido)
{
GameObject chincol = UnityEngine.Object.Instantiate<GameObject>(this.Chincol, Vector3.zero, Quaternion.Euler(0f, 0f, 0f));
chincol.transform.parent = this.mapa[i, j].Objeto.transform;
chincol.transform.localPosition = Vector3.zero;
chincol.GetComponent<efectosSonido>().espera = ConstruccionesTodas[cidInt].SE_delay;
chincol.GetComponent<efectosSonido>().clips = new AudioClip[ConstruccionesTodas[cidInt].SE_list.Count];
for (int l = 0; l < ConstruccionesTodas[cidInt].SE_list.Count; l++)
{
chincol.GetComponent<efectosSonido>().clips[l] = this.RuidosString2Clip(this.InicSc.ruiditos, ConstruccionesTodas[cidInt].SE_list[l]);
}
}
// The politics level only rises, taking the highest level of any building placed.
if (ConstruccionesTodas[cidInt].nivelPolitica > this.nivelPoliticas)
{
this.nivelPoliticas = ConstruccionesTodas[cidInt].nivelPolitica;
this.ControlSc.AgregaMenuPolitica(this.nivelPoliticas);
}
if (ConstruccionesTodas[cidInt].noCod == "minimercado" || ConstruccionesTodas[cidInt].noCod == "feria")
{
this.ControlSc.PasaTutorial("servicios");
}
if (ConstruccionesTodas[cidInt].noCod == "vulcanizacion" || ConstruccionesTodas[cidInt].noCod == "ferreteria")
{
this.ControlSc.PasaTutorial("ferramentas");
}
// Station buildings feed their station first and then run the update for the anchor.
if (ConstruccionesTodas[cidInt].stationRange > 0)
{
this.AlimentaEstacion(i, j);
this.ActualizaConstruccion(0, i, j, false, null);
}
}
/// <summary>
/// Returns the first clip whose name matches exactly. If none matches, it prints an error and
/// returns null.
/// </summary>
public AudioClip RuidosString2Clip(AudioClip[] ruiditos, string cualRuido)
{
for (int i = 0; i < ruiditos.Length; i++)
{
if (ruiditos[i].name == cualRuido)
{
return ruiditos[i];
}
}
print("ERROR: No encontré " + cualRuido);
return null;
}
/// <summary>
/// Searches square rings around the footprint, from distance 1 out to distanciaExtraccion, and
/// returns the first tile resource that matches extrae, is not yet in misNaturalezaExplotada and is
/// older than edadMinimaParaExplotar. eTaille gives the model size, which pushes the far sides
/// outward. For a 2x2 at (10,10) with k=1 and l=-1, it checks (12,9), (9,10), (10,12) and (9,9) in
/// that order. It returns null when constru or extrae is null or nothing qualifies.
/// </summary>
public Motor.RecursosClass RecursoAExplotar(int i, int j, Motor.ConstruClass constru)
{
if (constru != null && constru.extrae != null)
{
int[] eTaille = this.ControlSc.CalcularTailleModelo(constru.noCod);
for (int k = 1; k <= constru.distanciaExtraccion; k++)
{
for (int l = -k; l <= k; l++)
{
int i2 = this.Limites(i + k + eTaille[0] - 1);
int j2 = this.Limites(j + l);
if (this.mapa[i2, j2].recurso != null && this.mapa[i2, j2].recurso.recurso != null && !this.misNaturalezaExplotada.ContainsKey(this.mapa[i2, j2].recurso) && this.mapa[i2, j2].recurso.recurso == constru.extrae && this.mapa[i2, j2].edad > this.edadMinimaParaExplotar)
{
return this.mapa[i2, j2].recurso;
}
i2 = this.Limites(i - k);
j2 = this.Limites(j + l + 1);
if (this.mapa[i2, j2].recurso != null && this.mapa[i2, j2].recurso.recurso != null && !this.misNaturalezaExplotada.ContainsKey(this.mapa[i2, j2].recurso) && this.mapa[i2, j2].recurso.recurso == constru.extrae && this.mapa[i2, j2].edad > this.edadMinimaParaExplotar)
{
return this.mapa[i2, j2].recurso;
}
i2 = this.Limites(i + l + 1);
j2 = this.Limites(j + k + eTaille[1] - 1);
if (this.mapa[i2, j2].recurso != null && this.mapa[i2, j2].recurso.recurso != null && !this.misNaturalezaExplotada.ContainsKey(this.mapa[i2, j2].recurso) && this.mapa[i2, j2].recurso.recurso == constru.extrae && this.mapa[i2, j2].edad > this.edadMinimaParaExplotar)
{
return this.mapa[i2, j2].recurso;
}
i2 = this.Limites(i + l);
j2 = this.Limites(j - k);
if (this.mapa[i2, j2].recurso != null && this.mapa[i2, j2].recurso.recurso != null && !this.misNaturalezaExplotada.ContainsKey(this.mapa[i2, j2].recurso) && this.mapa[i2, j2].recurso.recurso == constru.extrae && this.mapa[i2, j2].edad > this.edadMinimaParaExplotar)
{
return this.mapa[i2, j2].recurso;
}
}
}
}
return null;
}
/// <summary>
/// Puts the ground resource "pasto" plus the tile's biome number on (i, j), with a fresh copy of
/// that resource stamped with its origin. It spawns a new model but destroys no existing one;
/// Destruir removes the old object before calling here. A background (fondo) ground makes the tile
/// nada, and any other ground makes it naturaleza.
/// </summary>
public void PonerNada(int i, int j)
{
string pasto = "pasto" + this.mapa[i, j].bioma.ToString();
Motor.EmplazamientoClass emplazamientoClass = this.cid2figura(pasto, i, j, 0);
this.mapa[i, j].Objeto = UnityEngine.Object.Instantiate<GameObject>(this.Figuras3D[emplazamientoClass.figura], new Vector3(this.itox(i), -0.02f * this.escala, this.itox(j)), Quaternion.Euler(0f, 0f, 0f));
if (!this.RecursosTodos[this.recursoString2int(pasto)].fondo)
{
this.mapa[i, j].tipoEsc = Motor.TipoEscaque.naturaleza;
}
else
{
this.mapa[i, j].tipoEsc = Motor.TipoEscaque.nada;
}
this.mapa[i, j].emplazamiento = emplazamientoClass;
this.mapa[i, j].constru = null;
this.mapa[i, j].recurso = this.CopiarRecursoClass(this.RecursosTodos[this.recursoString2int(pasto)]);
this.mapa[i, j].recurso.xo = i;
this.mapa[i, j].recurso.yo = j;
GameObject cuadro = UnityEngine.Object.Instantiate<GameObject>(this.cuadroMiniMapa, this.mapa[i, j].Objeto.transform.position, Quaternion.Euler(90f, emplazamientoClass.rotacion, 0f));
cuadro.transform.parent = this.mapa[i, j].Objeto.transform;
Color color;
if (ColorUtility.TryParseHtmlString("#" + this.RecursosTodos[this.recursoString2int(pasto)].color, out color))
{
cuadro.GetComponent<SpriteRenderer>().color = color;
return;
}
// If the resource color does not parse, the same fallback as for unknown constructions (-2) is
// used.
cuadro.GetComponent<SpriteRenderer>().color = this.Constru2Color(-2);
}
/// <summary>
/// Copies this tile's biome onto the four neighbours that hold base or salt water. Other neighbours
/// are unchanged. Each neighbour index passes through Limites first.
/// </summary>
public void BiomizaAguasAdyacentes(int i, int j)
{
int right = this.Limites(i + 1);
int left = this.Limites(i - 1);
int up = this.Limites(j + 1);
int down = this.Limites(j - 1);
this.BiomizaAgua(right, j, this.mapa[i, j].bioma);
this.BiomizaAgua(left, j, this.mapa[i, j].bioma);
this.BiomizaAgua(i, up, this.mapa[i, j].bioma);
this.BiomizaAgua(i, down, this.mapa[i, j].bioma);
}
public void BiomizaAgua(int i, int j, int biomac)
{
if (this.mapa[i, j].aguaBase || this.mapa[i, j].aguaSalada)
{
this.mapa[i, j].bioma = biomac;
}
}
/// <summary>
/// Places resource recString on a tile. With an empty recBuilding, the model comes from the
/// resource. Otherwise the model and a building record come from recBuilding, while the tile's
/// resource is still recString. cidInt stays -100 unless a building is given.
/// </summary>
public void PonerRecurso(string recString, int i, int j, string recBuilding = "")
{
bool conConstruccion = false;
int cidInt = -100;
if (recBuilding == "")
{
recBuilding = recString;
}
else
{
conConstruccion = true;
cidInt = this.cidString2int(recBuilding);
}
// Destruir with construyeNada true can leave fresh ground here through PonerNada, so the tile's
// current object is destroyed again before the new model is spawned.
this.Destruir(i, j, true, true);
this.mapa[i, j].constru = null;
Motor.EmplazamientoClass emplazamientoClass = this.cid2figura(recBuilding, i, j, 0);
// Range with int bounds excludes the top, so rotation is 0, 90, 180 or 270. The mirror is -1 or +1
// on x.
float rotacion = UnityEngine.Random.Range(0, 4) * 90;
float espejo = UnityEngine.Random.Range(0, 2) * 2 - 1;
UnityEngine.Object.Destroy(this.mapa[i, j].Objeto);
this.mapa[i, j].Objeto = UnityEngine.Object.Instantiate<GameObject>(this.Figuras3D[emplazamientoClass.figura], new Vector3(this.itox(i), -0.02f * this.escala, this.itox(j)), Quaternion.Euler(0f, rotacion, 0f));
this.mapa[i, j].Objeto.transform.localScale = new Vector3(this.mapa[i, j].Objeto.transform.localScale.x * espejo, this.mapa[i, j].Objeto.transform.localScale.y, this.mapa[i, j].Objeto.transform.localScale.z);
this.mapa[i, j].Objeto.transform.tag = "bloque";
this.mapa[i, j].emplazamiento = emplazamientoClass;
// Edad is set to 100 so the new resource starts fully grown.
this.mapa[i, j].edad = 100f;
if (conConstruccion)
{
this.mapa[i, j].constru = ConstruccionesTodas[cidInt];
this.mapa[i, j].tipoEsc = Motor.TipoEscaque.construccion;
this.mapa[i, j].emplazamiento = emplazamientoClass;
if (ConstruccionesTodas[cidInt].alcanceConexion > 0)
{
this.mapa[i, j].conectividad = 0;
}
else
{
this.mapa[i, j].conectividad = 1;
}
this.mapa[i, j].historia = -1;
this.mapa[i, j].frustracion = frustracionMax;
}
else if (!this.RecursosTodos[this.recursoString2int(recString)].fondo)
{
this.mapa[i, j].tipoEsc = Motor.TipoEscaque.naturaleza;
}
else
{
this.mapa[i, j].tipoEsc = Motor.TipoEscaque.nada;
}
this.mapa[i, j].recurso = this.CopiarRecursoClass(this.RecursosTodos[this.recursoString2int(recString)]);
this.mapa[i, j].recurso.xo = i;
this.mapa[i, j].recurso.yo = j;
GameObject cuadro = UnityEngine.Object.Instantiate<GameObject>(this.cuadroMiniMapa, this.mapa[i, j].Objeto.transform.position, Quaternion.Euler(90f, emplazamientoClass.rotacion, 0f));
cuadro.transform.parent = this.mapa[i, j].Objeto.transform;
Color color;
if (ColorUtility.TryParseHtmlString("#" + this.RecursosTodos[this.recursoString2int(recString)].color, out color))
{
cuadro.GetComponent<SpriteRenderer>().color = color;
}
else
{
cuadro.GetComponent<SpriteRenderer>().color = this.Constru2Color(-2);
}
// The tile stops counting as base or salt water, whatever was there before.
this.mapa[i, j].aguaBase = false;
this.mapa[i, j].aguaSalada = false;
}
/// <summary>
/// Returns the anchor coordinates for a patio tile and the input coordinates for any other tile. An
/// out-of-range pair is only printed, not rejected.
/// </summary>
public int[] ijPatio2ijLonko(int i, int j)
{
if (this.Fuera(i, j))
{
print(i.ToString() + " y " + j.ToString() + " están fuera!");
}
if (this.mapa[i, j].tipoEsc == Motor.TipoEscaque.patio)
{
int iLonko = this.mapa[i, j].celdaLonko[0];
j = this.mapa[i, j].celdaLonko[1];
i = iLonko;
}
return new int[]
{
i,
j
};
}
/// <summary>
/// Clears a tile. Built tiles are resolved to their anchor, and their whole footprint is undone.
/// Natural tiles and added water are cleared one tile at a time. construyeNada decides whether bare
/// ground is put back, and conBoton marks removal by the player.
/// </summary>
public void Destruir(int i, int j, bool construyeNada = true, bool conBoton = false)
{
bool maritima = false;
int nEscaques = 1;
if (this.Fuera(i, j))
{
Debug.Log("Chucha: " + i.ToString() + ", " + j.ToString() + " está fuera del mundo");
}
else
{
if (this.mapa[i, j].tipoEsc == Motor.TipoEscaque.construccion && this.mapa[i, j].constru.maritime > 0)
{
maritima = true;
}
if (this.mapa[i, j].tipoEsc == Motor.TipoEscaque.construccion || this.mapa[i, j].tipoEsc == Motor.TipoEscaque.patio || this.mapa[i, j].tipoEsc == Motor.TipoEscaque.camino || this.mapa[i, j].tipoEsc == Motor.TipoEscaque.puente)
{
int[] lonko = this.ijPatio2ijLonko(i, j);
i = lonko[0];
j = lonko[1];
// Indestructible buildings end the call before anything is changed.
if (this.mapa[i, j].constru.indestructible)
{
return;
}
// Only a building anchor counts its whole footprint. Roads and bridges count as 1.
if (this.mapa[i, j].tipoEsc == Motor.TipoEscaque.construccion)
{
nEscaques = this.mapa[i, j].emplazamiento.patioX * this.mapa[i, j].emplazamiento.patioZ;
}
// The model is removed with a delay only for ordinary buildings while a building is selected
// (whichBuilding is not -1). A maritime building keeps its base object and loses only its children
// not tagged "alerta". Connected pieces, proto fields removed with construyeNada, water, and
// removal with no selection all drop the model at once.
if (this.mapa[i, j].tipoEsc == Motor.TipoEscaque.construccion && (this.mapa[i, j].constru == null || (!((this.mapa[i, j].constru.noCod == "protoCampo" || this.mapa[i, j].constru.noCod == "protoCampoDesertico") & construyeNada) && !this.mapa[i, j].constru.agua)) && this.ControlSc.whichBuilding != -1)
{
if (maritima)
{
foreach (object obj in this.mapa[i, j].Objeto.transform)
{
Transform hijo = (Transform)obj;
if (hijo.transform.tag != "alerta")
{
UnityEngine.Object.Destroy(hijo.gameObject, tiempoTransicion);
}
}
}
else if (this.mapa[i, j].tipoEsc == Motor.TipoEscaque.construccion && this.mapa[i, j].constru.conectaCon.Count > 0)
{
UnityEngine.Object.Destroy(this.mapa[i, j].Objeto);
}
else
{
UnityEngine.Object.Destroy(this.mapa[i, j].Objeto, tiempoTransicion);
}
}
else
{
UnityEngine.Object.Destroy(this.mapa[i, j].Objeto);
}
int cidInt = this.cidString2int(this.mapa[i, j].constru.noCod);
if (cidInt < 0)
{
Debug.Log("Chucha: " + this.mapa[i, j].constru.noCod + " no existe");
}
else
{
// nHay goes down by 1 or by the footprint size, mirroring Construir. nHechas is left as a running
// total of everything ever built.
if (ConstruccionesTodas[cidInt].porConstruccion)
{
ConstruccionesTodas[cidInt].nHay--;
}
else
{
ConstruccionesTodas[cidInt].nHay -= nEscaques;
}
this.ActivaPoliticaAsociadaConstruccion(cidInt);
this.ControlSc.ModificaLogro(cidInt);
Motor.EmplazamientoClass emplazamiento = this.mapa[i, j].emplazamiento;
// Reverses the rates and storage once per footprint tile. The loop breaks after the first pass for
// per-construction and station buildings, which were added once. A station also loses its own
// produce from the rates and is removed from estaciones.
for (int k = 0; k < emplazamiento.patioX * emplazamiento.patioZ; k++)
{
ConstruccionesTodas[cidInt].proAc.ContainsKey(this.RecursosAcumulablesX[4]);
this.SumarRecursosX(ConstruccionesTodas[cidInt].proAc, this.misRecursosAcumulablesTasaX, false, true);
this.SumarRecursosXAbs(ConstruccionesTodas[cidInt].proAc, this.misRecursosAcumulablesTasaBruta, false);
ConstruccionesTodas[cidInt].proAc.ContainsKey(this.RecursosAcumulablesX[4]);
this.SumarRecursosX(ConstruccionesTodas[cidInt].guarda, this.misStorage, false, true);
if (ConstruccionesTodas[cidInt].stationRange > 0)
{
Motor.EstacionClase estacionClase = this.SeleccionarEstacion(i, j);
if (estacionClase != null && estacionClase.produce != null)
{
this.SumarRecursosX(estacionClase.produce, this.misRecursosAcumulablesTasaX, false, true);
this.SumarRecursosXAbs(estacionClase.produce, this.misRecursosAcumulablesTasaBruta, false);
}
this.estaciones.Remove(estacionClase);
this.EliminaEstacion(estacionClase);
}
if (ConstruccionesTodas[cidInt].porConstruccion || ConstruccionesTodas[cidInt].stationRange > 0)
{
break;
}
}
// Removing a bridge or maritime building by button turns its tiles back into free water through
// Construir, using a placement built from CualAgua's result. The neighbouring water is refreshed,
// and the placement is cleared afterwards.
if ((this.mapa[i, j].tipoEsc == Motor.TipoEscaque.puente || (this.mapa[i, j].tipoEsc == Motor.TipoEscaque.construccion && this.mapa[i, j].constru.maritime > 0)) & conBoton)
{
// For an offshore oil platform, a square of patioX by patioX tiles from the anchor is reset, so
// patioZ is not used here.
if (this.mapa[i, j].tipoEsc == Motor.TipoEscaque.construccion && this.mapa[i, j].constru.noCod == "petroleraMarina")
{
int patioX = this.mapa[i, j].emplazamiento.patioX;
for (int l = i; l < i + patioX; l++)
{
for (int m = j; m < j + patioX; m++)
{
this.mapa[l, m].tipoEsc = Motor.TipoEscaque.agua;
int[] agui = this.CualAgua(l, m, ConstruccionesTodas[this.biomizarConstrus("agua", l, m)].noCod);
Motor.EmplazamientoClass figura = new Motor.EmplazamientoClass(agui[0], agui[1], 1f, 1f, 0f, 0f, 1, 1);
this.Construir(this.cidString2int("agua"), l, m, figura, false, true, false);
this.ActualizaAguasAdjyacentes(l, m);
this.mapa[l, m].emplazamiento = null;
this.mapa[l, m].miPaciencia = 0;
}
}
}
else
{
this.mapa[i, j].tipoEsc = Motor.TipoEscaque.agua;
int[] agui = this.CualAgua(i, j, ConstruccionesTodas[this.biomizarConstrus("agua", i, j)].noCod);
Motor.EmplazamientoClass figura = new Motor.EmplazamientoClass(agui[0], agui[1], 1f, 1f, 0f, 0f, 1, 1);
this.Construir(this.cidString2int("agua"), i, j, figura, false, true, false);
this.ActualizaAguasAdjyacentes(i, j);
this.mapa[i, j].emplazamiento = null;
this.mapa[i, j].miPaciencia = 0;
}
}
else
{
// For each footprint tile removed by button outside the area, when the building has a root
// building, the root is rebuilt there for free and without animation. This happens only if its
// placement is a single tile. Every other tile is emptied and, with construyeNada, given ground.
// In biome 6, ground that is put back also removes the tile's key from escaquesConstruidos.
foreach (int[] escaque in this.EscaquesAfectados(i, j, this.mapa[i, j].emplazamiento))
{
if (conBoton && !this.ControlSc.DentroDelArea(escaque[0], escaque[1]) && ConstruccionesTodas[cidInt].raiz != null)
{
Motor.EmplazamientoClass emplazamientoClass = this.cid2figuraX(ConstruccionesTodas[cidInt].raiz, escaque[0], escaque[1], true, true);
if (emplazamientoClass != null && emplazamientoClass.patioZ == 1 && emplazamientoClass.patioX == 1)
{
this.Construir(this.cidString2int(ConstruccionesTodas[cidInt].raiz), escaque[0], escaque[1], emplazamientoClass, false, true, true);
}
else
{
this.mapa[escaque[0], escaque[1]].tipoEsc = Motor.TipoEscaque.nada;
this.mapa[escaque[0], escaque[1]].emplazamiento = null;
this.mapa[escaque[0], escaque[1]].constru = null;
this.mapa[escaque[0], escaque[1]].miPaciencia = 0;
this.mapa[escaque[0], escaque[1]].edad = 0f;
if (construyeNada)
{
this.PonerNada(escaque[0], escaque[1]);
if (DatosEternos.Instance.biomaElecto == 6)
{
string clave = escaque[0].ToString() + "," + escaque[1].ToString();
if (this.escaquesConstruidos.Contains(clave))
{
this.escaquesConstruidos.Remove(clave);
}
}
}
}
}
else
{
this.mapa[escaque[0], escaque[1]].tipoEsc = Motor.TipoEscaque.nada;
this.mapa[escaque[0], escaque[1]].emplazamiento = null;
this.mapa[escaque[0], escaque[1]].constru = null;
this.mapa[escaque[0], escaque[1]].miPaciencia = 0;
this.mapa[escaque[0], escaque[1]].edad = 0f;
if (construyeNada)
{
this.PonerNada(escaque[0], escaque[1]);
if (DatosEternos.Instance.biomaElecto == 6)
{
string clave = escaque[0].ToString() + "," + escaque[1].ToString();
if (this.escaquesConstruidos.Contains(clave))
{
this.escaquesConstruidos.Remove(clave);
}
}
}
}
}
}
}
}
else
{
if (this.mapa[i, j].tipoEsc == Motor.TipoEscaque.naturaleza)
{
// Natural tiles are cleared unless a button removal hits an indestructible resource. Map editing
// overrides that protection.
if (!conBoton || !this.RecursosTodos[this.recursoString2int(this.mapa[i, j].recurso.nombreCodigo)].indestructible || this.editaMapas)
{
UnityEngine.Object.Destroy(this.mapa[i, j].Objeto);
this.mapa[i, j].tipoEsc = Motor.TipoEscaque.nada;
this.mapa[i, j].emplazamiento = null;
// The amount is zeroed before the reference is dropped, so any other reference to the same
// resource object sees it as empty.
this.mapa[i, j].recurso.cantidad = 0f;
this.mapa[i, j].recurso = null;
this.mapa[i, j].edad = 0f;
if (construyeNada)
{
this.PonerNada(i, j);
return;
}
return;
}
}
// Only added water is removed. Base water stays as it is.
if (this.mapa[i, j].tipoEsc == Motor.TipoEscaque.agua && !this.mapa[i, j].aguaBase)
{
UnityEngine.Object.Destroy(this.mapa[i, j].Objeto);
this.mapa[i, j].tipoEsc = Motor.TipoEscaque.nada;
this.mapa[i, j].emplazamiento = null;
if (this.mapa[i, j].recurso != null)
{
this.mapa[i, j].recurso.cantidad = 0f;
}
this.mapa[i, j].recurso = null;
if (construyeNada)
{
this.PonerNada(i, j);
}
}
}
}
}
/// <summary>
/// Returns the index of the first building whose code matches, or -1 if none matches.
/// </summary>
public int cidString2int(string cid)
{
int num = 0;
foreach (Motor.ConstruClass construClass in ConstruccionesTodas)
{
if (cid == construClass.noCod)
{
return num;
}
num++;
}
return -1;
}
/// <summary>
/// Returns null for unknown codes. It prints the missing code unless habla is false or the code is
/// empty.
/// </summary>
public Motor.ConstruClass cidString2Constru(string cid, bool habla = true)
{
if (this.cidString2int(cid) < 0)
{
if (habla && cid != "")
{
print("No encontró " + cid);
}
return null;
}
return ConstruccionesTodas[this.cidString2int(cid)];
}
/// <summary>
/// Returns the index of the first matching resource. When nothing matches it returns 0, not -1, so
/// an unknown name silently resolves to the first resource.
/// </summary>
public int recursoString2int(string cid)
{
int num = 0;
foreach (Motor.RecursosClass recursosClass in this.RecursosTodos)
{
if (cid == recursosClass.nombreCodigo)
{
return num;
}
num++;
}
return 0;
}
}
