/*
 * Handles clicks on TextMeshPro links whose ID is two integers joined by an underscore, and passes
 * the two numbers to ControlSc.irA.
 */
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;
using System;


[RequireComponent(typeof(TMP_Text))]
public class LinksGOTO : MonoBehaviour, IPointerClickHandler
{
	public Control ControlSc;

	public void OnPointerClick(PointerEventData eventData)
	{
		TMP_Text pTextMeshPro = GetComponent<TMP_Text>();

		
	int wordIndex = TMP_TextUtilities.FindIntersectingLink (pTextMeshPro, eventData.position, null);
		
		if (wordIndex != -1) {
			TMP_LinkInfo linkInfo = pTextMeshPro.textInfo.linkInfo[wordIndex];
			string[] words=linkInfo.GetLinkID().Split('_');
			// For the ID "12_40", x is 12 and z is 40. Any segments after the second are ignored.
			int x=int.Parse(words[0]);
			int z=int.Parse(words[1]);
			ControlSc.irA (x,z);
				
		}
	}
}
