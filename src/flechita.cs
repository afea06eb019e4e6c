/*
 * Bobs an arrow between 0 and 60 units from its start position once every 2 seconds, vertically by
 * default or horizontally after Girar(false), which also turns it 90 degrees about z.
 */
using UnityEngine;

public class flechita : MonoBehaviour
{
    public Vector3 posInicial;
    public bool horizontal;

    void Start()
    {
        posInicial = transform.position;
        this.horizontal = false;

    }

    void FixedUpdate()
    {
        if (!horizontal)
        {
            transform.position = posInicial + new Vector3(0, 30*(1+Mathf.Sin(Mathf.PI*Time.time)), 0);
        }
        else {
            transform.position = posInicial + new Vector3(30 * (1 + Mathf.Sin(Mathf.PI * Time.time)), 0, 0);
        }
    }

    public void Girar(bool vertical) {
    	horizontal = (!vertical);
    	if (horizontal) {
            transform.rotation = Quaternion.Euler(0f, 0f, 90f);
        }
        else {
            transform.rotation = Quaternion.Euler(0f, 0f, 0f);
        }
    }
}
