using UnityEngine;

public class TooltipTrigger : MonoBehaviour
{
    //Lo que muestra el tooltip de este objeto de la interfaz
    public string header;
    public string content;
}
