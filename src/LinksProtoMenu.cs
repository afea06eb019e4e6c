/*
 * Opens an external web page when a link in the text is clicked. Link ID "1" opens the community
 * invite address, and any other ID opens the store page, both through Application.OpenURL in ira.
 */
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;


[RequireComponent(typeof(TMP_Text))]
public class LinksProtoMenu : MonoBehaviour, IPointerClickHandler
{
	public void OnPointerClick(PointerEventData eventData)
	{
		TMP_Text pTextMeshPro = GetComponent<TMP_Text>();

		
		int wordIndex = TMP_TextUtilities.FindIntersectingLink (pTextMeshPro, eventData.position, null);
		
		if (wordIndex != -1) {
			TMP_LinkInfo linkInfo = pTextMeshPro.textInfo.linkInfo[wordIndex];
			if(linkInfo.GetLinkID()=="1")
				ira("https://chat.example/invite/community");
			else
			ira("https://store.example/app/city-builder/");

		}
	}
	public void ira(string onde)
	{
		Application.OpenURL(onde);
	}
}
