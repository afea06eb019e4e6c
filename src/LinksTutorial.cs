/*
 * Steps the tutorial from clicked text links. Link ID "1" advances it through
 * actualizaTutorial(true, true), and any other ID moves it back. The minimap position is refreshed
 * after either choice.
 */
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;


[RequireComponent(typeof(TMP_Text))]
public class LinksTutorial : MonoBehaviour, IPointerClickHandler
{
	public Control ControlSc;

	public void OnPointerClick(PointerEventData eventData)
	{
		TMP_Text pTextMeshPro = GetComponent<TMP_Text>();
		int wordIndex = TMP_TextUtilities.FindIntersectingLink (pTextMeshPro, eventData.position, null);
		
		if (wordIndex != -1) {
			TMP_LinkInfo linkInfo = pTextMeshPro.textInfo.linkInfo[wordIndex];
			
			if (linkInfo.GetLinkID() == "1") 
			{
				
				ControlSc.actualizaTutorial(true,true);
			}else
			{
				ControlSc.retrocedeTutorial();
			}
			ControlSc.actualizaPosicionMiniMapa();
			
		}
	}

}
