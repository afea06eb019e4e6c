/*
 * Keeps this object facing the main camera: in perspective it looks along the camera-to-object
 * ray, in orthographic it copies the camera's rotation. While ControlSc.airMode is on, the object
 * sits 15 units from its start toward the camera; otherwise its start position and scale are
 * restored every frame.
 */
using UnityEngine;

public class MiraDeFrente : MonoBehaviour
{

    public Vector3 posicionInicial;
    public Vector3 escalaInicial;
    public float valQ;
    public GameObject listenero;
    public Control ControlSc;

    void Start()
    {

        if (!Camera.main.orthographic)
        {
            transform.rotation = Quaternion.LookRotation(transform.position - Camera.main.transform.position);
        }
        else
        {

            transform.rotation = Camera.main.transform.rotation;

        }
         


        // Recorded before the offset below, so the stored base is the unshifted placement.
        posicionInicial = transform.position;
        escalaInicial = transform.localScale;

        if (gameObject.name != "Text")
            transform.position = posicionInicial + (Camera.main.transform.position - posicionInicial).normalized * 15;
    }


    // Update is called once per frame
    void Update()
    {
        // Objects named "Text" get no per-frame updates.
        if (gameObject.name == "Text") return;

        if (!Camera.main.orthographic)

        {

            transform.rotation = Quaternion.LookRotation(transform.position - Camera.main.transform.position);
            if (ControlSc.airMode)
            {
                transform.position = posicionInicial + (Camera.main.transform.position - posicionInicial).normalized * 15;

                transform.localScale = escalaInicial * .8f;
            }
        }
        else
        {
            transform.rotation = Camera.main.transform.rotation;
            // Direction runs from listenero, not this object, and scale is left unchanged.
            if (ControlSc.airMode) transform.position = posicionInicial + (Camera.main.transform.position - listenero.transform.position).normalized * 15;

        }
        if (!ControlSc.airMode)
        {
            transform.position = posicionInicial;
            transform.localScale = escalaInicial;

        }

        
    }
}
