/*
 * Moves a pedestrian cell by cell over MotorSc's grid, tracking grid cell posi/posj and heading
 * dirx/dirz. Each frame Update derives the game-speed multiplier, copies it to the Animator, and
 * moves toward target straight or by rotating about targetRot. Within 0.05 of target it fills
 * libres from "peaton" esRecorrible checks and lets Direcciones2Direccion pick straight or a turn;
 * -1 or an elapsed lifespan destroys it.
 */
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine;
using SpiffyBit.Localization;

public class peaton : MonoBehaviour
{
    public int dirx;
    public int dirz;
    public int posi;
    public int posj;
    public bool giro;
    public Motor MotorSc;
    private float speed = 0.85f;
    private float dist;
    private float minDist;
    public Vector3 target;
    public Vector3 targetRot;
    public float d;
    public Vector3 sentidoRota;
    private float radioc;
    private float muereEn;
    public float vitesseDuJeu;
    /// <summary>
    /// Multiplier last pushed to the Animator, so the Animator's speed is set only when the
    /// multiplier changes.
    /// </summary>
    public float miVitesse;

	
    void Start () {
    radioc = 2.6f;
    d = 1.7f;


    // Lifespan is 60 seconds when step equals stepInicial and grows in proportion to step, then
    // becomes an absolute time.
    muereEn = 60f* MotorSc.step / MotorSc.stepInicial;

    muereEn += Time.time;

    
	}
       

    void Update()
    {   
        if (MotorSc.step == 0f)
        {
            vitesseDuJeu = 0f;
        }
        else
        {
            // A multiplier of 0 also freezes the Animator below.
            vitesseDuJeu = (MotorSc.stepInicial / MotorSc.step);
        }

        if (miVitesse != vitesseDuJeu)
        {
            // The Animator sits on this object or, failing that, on its first child.
            if (gameObject.GetComponent<Animator>())
            {
                gameObject.GetComponent<Animator>().speed = vitesseDuJeu;
            }
            else {
                gameObject.transform.GetChild(0).GetComponent<Animator>().speed = vitesseDuJeu;
            }
            miVitesse = vitesseDuJeu;
        }
        

        if (Time.time > muereEn) {
            Destroy(gameObject);
        }


        Collider[] hitColliders = Physics.OverlapBox(transform.position - radioc*(1*transform.forward+transform.right), new Vector3(radioc, radioc, radioc));        
        minDist = radioc * 50f;

        foreach (Collider nearbyObject in hitColliders)
        {
            if (nearbyObject.transform.tag=="auto")
            {
                dist = Vector3.Distance(nearbyObject.transform.position, transform.position);
                if (dist < minDist && dist != 0)
                {
                    minDist = dist;
                }
            }
        }


            // Straight moves and arcs both end only within 0.05 of target, so a turn's arc around
            // targetRot has to pass through target.
            if (Vector3.Distance(transform.position, target) > 0.05f)
            {

            if (!giro) {
                    transform.position = Vector3.MoveTowards(transform.position, target, Time.deltaTime * speed*vitesseDuJeu);
                }
                else {
                    // The arc turns 15 degrees per second per unit of speed: 0.85 gives 12.75
                    // degrees per second at multiplier 1.
                    transform.RotateAround(targetRot,sentidoRota,15 * speed * Time.deltaTime*vitesseDuJeu);
            }

            }
            else
            {
             // Slots 1 and 2 need the cell ahead plus two side cells, slot 0 needs two cells
             // straight ahead, and slot 3 is never set.
             int[] libres = new int[4];
            if (MotorSc.esRecorrible(posi + dirx, posj + dirz, "peaton"))
            {
                    if (MotorSc.esRecorrible(posi + dirz + dirx, posj + dirx + dirz, "peaton") && MotorSc.esRecorrible(posi + 2 * dirz + dirx, posj + 2 * dirx + dirz, "peaton"))
                    {
                        libres[1] = 1;
                    }
                    if (MotorSc.esRecorrible(posi - dirz + dirx, posj - dirx + dirz, "peaton") && MotorSc.esRecorrible(posi - 2 * dirz + dirx, posj - 2 * dirx + dirz, "peaton"))
                    {
                        libres[2] = 1;
                    }
            }
            if (MotorSc.esRecorrible(posi + dirx, posj + dirz,"peaton") && MotorSc.esRecorrible(posi + dirx * 2, posj + dirz * 2, "peaton"))
            {
                libres[0] = 1;
            }
            // Any result other than 0, 1, 2 or -1 leaves target where it is, so the choice is made
            // again next frame.
            int tiro = MotorSc.Direcciones2Direccion(libres,false);
                if (tiro == 0)
                {
                    target = new Vector3(transform.position.x + dirx * MotorSc.escala, transform.position.y, transform.position.z + dirz * MotorSc.escala);
                    posi = posi + dirx;
                    posj = posj + dirz;
                    giro = false;
                }
                else if (tiro == 1)
                {

                    
                    // Turn 1 example: heading (1,0) gives mul 1, pivot offset (0, escala + 1.7),
                    // target offset (escala + 1.7, escala + 1.7) and new heading (0,1), rotating
                    // about down.
                    int mul = dirx + dirz;
                    if (dirx ==0) {
                        mul = -1 * mul;
                    }

                    targetRot = new Vector3(transform.position.x + dirz * MotorSc.escala + d * dirz * mul * (dirx + dirz), transform.position.y, transform.position.z + dirx * MotorSc.escala + d * dirx * mul * (dirx + dirz));
                    target = new Vector3(transform.position.x + (dirx+dirz)*MotorSc.escala + d*mul, transform.position.y, transform.position.z + (dirx + dirz) * MotorSc.escala + d * mul);

                    posi = posi + dirx + dirz;
                    posj = posj + dirz + dirx;
                    int aux = dirz;
                    dirz = dirx;
                    dirx = aux;

                    giro = true;
                    if (dirx == 0)
                    {
                        sentidoRota = Vector3.down;
                    }
                    else
                    {
                        sentidoRota = Vector3.up;
                    }


                }
                else if (tiro == 2)
                {

                    // Turn 2 example: heading (1,0) gives mul -1 and mul2 -1, pivot offset (0,
                    // -escala + 1.7), target offset (escala - 1.7, -escala + 1.7) and new heading
                    // (0,-1).
                    int mul = dirx + dirz;
                    int mul2 = -dirx - (dirz);
                    if (dirz == 0)
                    {
                        mul = -1 * mul;
                    }

                    targetRot = new Vector3(transform.position.x - dirz * MotorSc.escala + d * dirz * mul * (dirx-dirz), transform.position.y, transform.position.z - dirx * MotorSc.escala + d * dirx * mul * (-(dirx)+(dirz)));
                    target = new Vector3(transform.position.x + (dirx-dirz) * MotorSc.escala + d * mul2, transform.position.y, transform.position.z + (-dirx+dirz) * MotorSc.escala - d*mul2);

                    posi = posi + dirx - dirz;
                    posj = posj + dirz - dirx;
                    int aux = dirz;
                    dirz = -dirx;
                    dirx = -aux;

                    giro = true;
                    if (dirz == 0)
                    {

                        sentidoRota = Vector3.down;
                    }
                    else
                    {
                        sentidoRota = Vector3.up;
                    }

                }

            if (tiro == -1)
            {
                    Destroy(gameObject);
            }
        }
    }
}
