/*
 * Handles clicks on links in an info panel's text. A link ID is either a building code or "atras",
 * which steps back through a click history kept on Control. The code is resolved through
 * MotorSc.cidString2Constru, and the result drives the preview sprite, the range cubes, the info
 * text and the tutorial steps. The back text is shown only when a building is found and the
 * history holds more than one entry.
 */
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;
using System;



[RequireComponent(typeof(TMP_Text))]
public class LinksInfoPost : MonoBehaviour, IPointerClickHandler
{
	public Control ControlSc;

	public void OnPointerClick(PointerEventData eventData)
	{
		
		TMP_Text pTextMeshPro = GetComponent<TMP_Text>();

		int wordIndex = TMP_TextUtilities.FindIntersectingLink (pTextMeshPro, eventData.position, null);
		if (wordIndex != -1) {
			TMP_LinkInfo linkInfo = pTextMeshPro.textInfo.linkInfo[wordIndex];
			// These two values are read before anything changes and are later passed to
			// TextoInformativoYeyuna as the info position.
			int k=ControlSc.iInfo;
			int m=ControlSc.jInfo;
			string hizo1 = linkInfo.GetLinkID ();
			// Going back with history [a, b, c] selects b and removes c, leaving [a, b]. With one
			// entry or fewer, "atras" is pushed as an ordinary entry.
			if (hizo1 == "atras" && ControlSc.historiaClics.Count > 1) {
				hizo1 = ControlSc.historiaClics [ControlSc.historiaClics.Count - 2];
				ControlSc.historiaClics.RemoveAt (ControlSc.historiaClics.Count - 1);
			} else {
			
				ControlSc.historiaClics.Add (hizo1);
			}
				

			// The preview sprite comes from the building named by muestraConstruible when that is
			// set, and otherwise from the building itself. The image is hidden when the building
			// is not found or the chosen sprite is null.
			if(ControlSc.MotorSc.cidString2Constru(hizo1,true)!=null && (
			    ((ControlSc.MotorSc.cidString2Constru(hizo1,true)).muestraConstruible!=null && (ControlSc.MotorSc.cidString2Constru(ControlSc.MotorSc.cidString2Constru(hizo1,true).muestraConstruible,true)).preview!=null) ||
			    ((ControlSc.MotorSc.cidString2Constru(hizo1,true)).muestraConstruible==null && (ControlSc.MotorSc.cidString2Constru(hizo1,true)).preview!=null) 
			   ))

			{ControlSc.prevInfo.sprite = (ControlSc.MotorSc.cidString2Constru(hizo1,true)).muestraConstruible!=null ? (ControlSc.MotorSc.cidString2Constru(ControlSc.MotorSc.cidString2Constru(hizo1,true).muestraConstruible,true)).preview : (ControlSc.MotorSc.cidString2Constru(hizo1,true)).preview;
				ControlSc.prevInfo.gameObject.SetActive (true);}
			else
				{ControlSc.prevInfo.gameObject.SetActive (false);}

			if (ControlSc.MotorSc.cidString2Constru (hizo1, true) != null) {
				
					ControlSc.MataCubosAlcance ();
					ControlSc.PonerAlcance (ControlSc.MotorSc.itox (ControlSc.xInforma), ControlSc.MotorSc.itox (ControlSc.yInforma), ControlSc.MotorSc.cidString2Constru (hizo1,true).alcance, ControlSc.MotorSc.cidString2Constru (hizo1,true).alcance2,ControlSc.MotorSc.cidString2Constru (hizo1,true).cid,true);
				
				ControlSc.TextoInformativoYeyuna (k,m, true, ControlSc.MotorSc.cidString2Constru (hizo1,true).cid, true);
				ControlSc.PasaTutorial ("clickCabanha");
				if (ControlSc.MotorSc.cidString2Constru (hizo1,true).noCod == "villa2") {
					ControlSc.PasaTutorial ("clickMansion");
				}
				if (ControlSc.MotorSc.cidString2Constru (hizo1,true).noCod == "pueblo") {
					ControlSc.PasaTutorial ("clickWealthy");
				}
				if (ControlSc.MotorSc.cidString2Constru (hizo1,true).noCod == "poblaPobre") {
					ControlSc.PasaTutorial ("clickSuburb");
				}
				if (ControlSc.MotorSc.cidString2Constru (hizo1,true).noCod == "ciudad2") {
					ControlSc.PasaTutorial ("clickciudad2");
				}
				if (ControlSc.MotorSc.cidString2Constru (hizo1,true).noCod == "mixta") {
					ControlSc.PasaTutorial ("clickMixta");
				}
				if (ControlSc.MotorSc.cidString2Constru (hizo1,true).noCod == "edificio5") {
					ControlSc.PasaTutorial ("clickEdificio5");
				}
				// Sets the deadline 700 seconds past the current Time.time.
				ControlSc.tiempoMuestraInfo = Time.time + 700;
				ControlSc.textoHistoricoAtras.SetActive (true);
				}else{
				ControlSc.textoHistoricoAtras.SetActive (false);
			}
			// Overrides the earlier SetActive(true), so the back text stays hidden while there is
			// nothing to go back to.
			if (ControlSc.historiaClics.Count <= 1) {
				ControlSc.textoHistoricoAtras.SetActive (false);
			}
		}
	}



}
