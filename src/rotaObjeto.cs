/*
 * Animates loRoto in one of two modes. With avanzar set, a six-state cycle in va follows the phase
 * t = (Time.time - nacio) mod 2π: loRoto sinks and rises along its up axis, squashes, hides for
 * several cycles, regrows and pauses before starting again. Otherwise it spins about y by vitesse
 * degrees each frame, or, with parcial set, swings its yaw on a sine.
 */
using UnityEngine;

public class rotaObjeto : MonoBehaviour
{
    public GameObject loRoto;
    public float vitesse;
    public bool aleatorio;
    public int cambia;
    public bool parcial;
    public bool avanzar;
    public int va;
    public float maxo;
    public Vector3 posInicial;
    public float nacio;
    public int timer;
    public bool abre;


    // Start is called before the first frame update
    void Start()
    {
        // vitesse is always randomised here, between 0.6 and 0.9, replacing any Inspector value.
        vitesse = UnityEngine.Random.Range(0.6f,0.9f);
        cambia = 0;

        if (avanzar) {

            va = 0;
            maxo = 3.5f;
            nacio = Time.time;

            timer = 0;

        }
    }

    // Update is called once per frame
    void Update()
    {

        if (avanzar) {

            if (va == 0)
            {
                // sin(t - π/2) is -cos t, so the offset is (1 - cos t)·maxo down the up axis: 0 at
                // phase 0, 7 units at phase π.
                loRoto.transform.position = posInicial + -(Mathf.Sin(1f * (Time.time - nacio - (Mathf.PI / 2.0f))) + 1) * maxo * loRoto.transform.up;

                if (1 * (Time.time - nacio) % (2 * Mathf.PI)>(Mathf.PI/2) && 1 * (Time.time - nacio) % (2 * Mathf.PI) <(3*Mathf.PI/2)) {
                    va = 1;

                }


            }
            else if (va == 1)
            {
                // Y scale follows sin t, falling from 1 at π/2 to 0 at π; between phase π and 3π/2
                // the state moves to hidden.
                loRoto.transform.localScale = new Vector3(1f, Mathf.Sin(1f * (Time.time - nacio)), 1f);
                loRoto.transform.position = posInicial + -(Mathf.Sin(1f * (Time.time - nacio - (Mathf.PI / 2.0f))) + 1) * maxo * loRoto.transform.up;


                if (1 * (Time.time - nacio) % (2 * Mathf.PI) > (Mathf.PI) && 1 * (Time.time - nacio) % (2 * Mathf.PI) < (3 * Mathf.PI / 2))
                {
                    va = 2;
                    abre = true; 
                    timer = 0;
                }

            }
            else if (va == 2)
            {
                // Hidden: abre is re-armed whenever the phase is below π and spent on the next
                // pass above π, so timer counts cycles; the fifth such pass, about four cycles
                // later, shows loRoto again.
                loRoto.SetActive(false);

                if (1 * (Time.time - nacio) % (2 * Mathf.PI) < (Mathf.PI)) {
                    abre = true;
                }

                if (1 * (Time.time - nacio) % (2 * Mathf.PI) > (Mathf.PI)) {
                    if (timer > 3)
                    {
                        va = 3;
                        loRoto.SetActive(true);
                        timer = 0;
                        


                    }
                    else { 
                    if (abre)
                    {
                        timer++;
                        abre = false;
                    }
                    }
                }

            }
            else if (va == 3)
            {
                // Y scale sin(t + π) is -sin t, growing from 0 back to 1 between phase π and 3π/2,
                // where state 4 takes over and leaves the scale as it is.
                loRoto.transform.localScale = new Vector3(1f, Mathf.Sin(1f * (Time.time - nacio)+Mathf.PI), 1f);
                loRoto.transform.position = posInicial + -(Mathf.Sin(1f * (Time.time - nacio - (Mathf.PI / 2.0f))) + 1) * maxo * loRoto.transform.up;
                if (1 * (Time.time - nacio) % (2 * Mathf.PI) > (3 * Mathf.PI / 2))
                {
                    va = 4;

                }
            }
            else if (va == 4)
            {
                loRoto.transform.position = posInicial + -(Mathf.Sin(1f * (Time.time - nacio - (Mathf.PI / 2.0f))) + 1) * maxo * loRoto.transform.up;

                if (1 * (Time.time - nacio) % (2 * Mathf.PI) > (0) && 1 * (Time.time - nacio) % (2 * Mathf.PI) < Mathf.PI/2)
                {
                    va = 5;
                    abre = true;
                    timer = 0;
                }


            }
            else if (va == 5)
            {

                // Counts cycles like the hidden state, re-armed above π and counted in the first
                // quarter; loRoto keeps its last position meanwhile.
                if (1 * (Time.time - nacio) % (2 * Mathf.PI) > (Mathf.PI))
                {
                    abre = true;
                }

                if (1 * (Time.time - nacio) % (2 * Mathf.PI) > (0) && 1 * (Time.time - nacio) % (2 * Mathf.PI) < Mathf.PI / 2)
                {
                    if (timer > 3)
                    {
                        va = 0;

                    }
                    else { 
                        if (abre)
                        {
                            timer++;
                            abre = false;
                        }
                    }
                }
            }


        }
        else { 
        if (!parcial)
        {
                // Rotates vitesse degrees per frame about local y.
                loRoto.transform.Rotate(new Vector3(0, vitesse, 0));
        }
        else
        {

            // Yaw swings between -20 and 30 degrees (sin·25 + 5) at vitesse + 0.4 radians per
            // second.
            loRoto.transform.localEulerAngles = new Vector3(loRoto.transform.localEulerAngles.x, Mathf.Sin(Time.time*(vitesse+0.4f)) * 25f+5f, loRoto.transform.localEulerAngles.z);
        }
        }
    }
}
