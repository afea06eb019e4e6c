/*
 * Drives one vehicle cell by cell over MotorSc's grid, keeping grid cell posi/posj and heading
 * dirx/dirz in step with its world position. Each frame Update scales speed by MotorSc's step
 * ratio, stops while another "auto" collider overlaps a box offset from it, and moves toward
 * target either straight or by rotating about targetRot. On arrival it either runs the next leg of
 * a three-leg turn held in etapaGiro, or fills libres from esRecorrible checks and lets
 * Direcciones2Direccion choose straight, a turn or a U-turn. It destroys itself when its lifespan
 * ends, when it is blocked and still for five samples, or when no move is possible.
 */
using System;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine;
using SpiffyBit.Localization;

public class Vehiculo : MonoBehaviour
{
    /// <summary>
    /// Heading in grid cells per move; tiro 1 swaps the two values, tiro 2 swaps and negates them,
    /// and the U-turn negates both.
    /// </summary>
    public int dirx;
    public int dirz;
    /// <summary>
    /// Grid cell being driven to; it is updated when a move is chosen, before the vehicle arrives.
    /// </summary>
    public int posi;
    public int posj;
    public bool giro;
    public Motor MotorSc;
    private float dist;
    private float minDist;
    public Vector3 target;
    public Vector3 targetRot;
    /// <summary>
    /// Yaw when a turn starts; the arc leg ends once the yaw is 90 degrees away from it.
    /// </summary>
    public float rotacionInicial;
    public Vector3 sentidoRota;
    private float radioc;
    private float miraDerecha;
    private float miraAdelante;
    private float distMax;
    private Vector3 puntoA;
    private Vector3 puntoB;
    private Vector3 puntoC;
    private float suave;
    /// <summary>
    /// Offset along -forward and -right, and half-extents, of the box checked each frame for
    /// blocking vehicles.
    /// </summary>
    private float x0;
    private float y0;
    private float w;
    private float h;

    private float x1;
    private float y1;
    private float w1;
    private float h1;
    private float radioc1;

    public int vecesQuieto;
    private float speed = 3f;
    private float speedFix = 3f;
    private float nextActionTime;
    private Vector3 posicionAntigua = new Vector3(0, 10000,0);

    private float stepQuieto = 1f;
    /// <summary>
    /// 0 while no turn is running; 1, 2 and 3 select the legs toward puntoA, around targetRot to
    /// puntoB, and toward puntoC.
    /// </summary>
    private float etapaGiro;

    private float muereEn;
    public float vitesseDuJeu;
    public float d = 0.62f;
    public int devueltas;

    public string tipo;
    public bool verbose;

    /// <summary>
    /// Number of straight moves chosen so far; for "avion" it drives climb and pitch.
    /// </summary>
    public int despegando;

    public Vector3 rotamInicial;
    void Start () {
    radioc = 1;
    despegando = 0;


    if (tipo == "avion") {
    	speedFix = UnityEngine.Random.Range(8.0f, 10.0f);
    }
    else{
    	speedFix = UnityEngine.Random.Range(2.5f, 5.0f);
    }
    


    suave = 1f;
    x0 = 1.7f;
    y0 = 0.6f;
    w = 0.6f;
    h = 1f;



    radioc1 = 1;
    x1 = 2.1f;
    y1 = -0.3f;
    w1 = 1.2f;
    h1 = 1.2f;




    // Lifespan scales with MotorSc.step: 60 seconds when step equals stepInicial, 120 when step is
    // twice stepInicial, then made absolute by adding Time.time.
    muereEn = 60f* MotorSc.step / MotorSc.stepInicial;
     
    

    // The stillness sampling interval scales the same way, so a vehicle at its set speed covers
    // the same distance per sample at any step.
    stepQuieto = stepQuieto* MotorSc.step / MotorSc.stepInicial;

    muereEn += Time.time;

    miraAdelante = 1.59f;
    distMax = w + h + radioc + x0 + y0;
    devueltas = 0;

    verbose = false;

    rotamInicial = transform.rotation.eulerAngles;


	}
	/// <summary>
	/// Reports whether any collider tagged "auto" overlaps a box 2.1 units along -forward, 0.3
	/// along +right (y1 is negative) and 4 below, with half-extents 1.2, 1, 1.2; a collider exactly
	/// at this position is skipped.
	/// </summary>
	private bool hayAlgoIzquierda(){
		Collider[] hitColliders = Physics.OverlapBox(transform.position - transform.forward* x1- transform.right*y1 + new Vector3(0, -4f, 0), new Vector3(w1, radioc1, h1), transform.rotation);
        minDist = 1000f;
        foreach (Collider nearbyObject in hitColliders)
        {
            if (nearbyObject.transform.tag == "auto")
            {
                dist = Vector3.Distance(nearbyObject.transform.position, transform.position);
                if (dist < minDist&& dist!=0)
                {
                    minDist = dist;
                }
            }

        }
        if (minDist == 1000f) {
        	return false;
        }
        return true;
	}
	/// <summary>
	/// Returns true when no other "auto" overlaps the spot the U-turn jumps to: heading (1,0)
	/// checks 2d = 1.24 units toward +z, heading (0,1) checks 1.24 toward -x, both 4 units below.
	/// </summary>
	private bool puedoVirarEnU(){
		int mul = 1;
		if (dirx!=0) {
			mul = -1;
		}
		Collider[] hitColliders = Physics.OverlapBox(new Vector3(transform.position.x - dirz *2*d, transform.position.y, transform.position.z - dirx*2*d*mul) + new Vector3(0, -4f, 0), new Vector3(w1, radioc1, h1), transform.rotation);
        minDist = 1000f;
        foreach (Collider nearbyObject in hitColliders)
        {
            if (nearbyObject.transform.tag == "auto")
            {
                dist = Vector3.Distance(nearbyObject.transform.position, transform.position);
                if (dist < minDist&& dist!=0)
                {
                    minDist = dist;
                }
            }

        }
        if (minDist == 1000f) {
        	return true;
        }
        return false;
	}
    void Update()
    {   


        if (MotorSc.step == 0f)
        {
            vitesseDuJeu = 0f;

        }
        else
        {
            // Speed multiplier: stepInicial 1 and step 0.5 give 2, so the vehicle moves twice as
            // fast; a step of 0 gives 0 and freezes it.
            vitesseDuJeu = (MotorSc.stepInicial / MotorSc.step);
        }


        // Every stepQuieto seconds, check how far the vehicle moved since the last sample and
        // whether its lifespan is over.
        if (Time.time > nextActionTime)
        {
            devueltas = 0;
            if (Vector3.Distance(posicionAntigua, transform.position) < 0.2)
            {
                vecesQuieto++;
            }
            else {
                vecesQuieto = 0;
            }
            posicionAntigua = new Vector3(transform.position.x, transform.position.y, transform.position.z);
            nextActionTime = Time.time + stepQuieto;

            if (Time.time > muereEn) {
                if (verbose) {
                    print("aduvo mucho");
                }
                Destroy(gameObject);
            }
        }
        // Reached after five samples in a row under 0.2 units of movement; a clear path resets
        // vecesQuieto every frame, so the count only grows while the vehicle is blocked.
        if (vecesQuieto > 4) {
            if (verbose) {
                print("lenton rq");
            }
            Destroy(gameObject);
        }


        // Box 1.7 units along -forward, 0.6 along -right and 4 below, with half-extents 0.6, 1, 1;
        // any other "auto" in it nearer than 50 units stops the vehicle.
        Collider[] hitColliders = Physics.OverlapBox(transform.position - transform.forward*x0 -transform.right*y0 + new Vector3(0,-4f,0), new Vector3(w, radioc, h), transform.rotation);         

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

        if (minDist < radioc * 50f)
            {
               
                speed = 0f;

            }
            else

            {      
                speed = speedFix;
                vecesQuieto = 0;
            }


        // The turn stage overrides target every frame, so the target set when a turn is chosen is
        // only reached again as puntoC.
        if (etapaGiro==1) {
            giro = false;
            target = puntoA;
        }
        else if (etapaGiro==2) {
            giro = true;
            target = puntoB;
        }
        else if (etapaGiro == 3) {
            giro = false;
            target = puntoC;
        }




            if ((!giro && Vector3.Distance(transform.position, target) > 0.2f) || (giro && Mathf.Abs(Mathf.DeltaAngle(transform.eulerAngles.y, rotacionInicial)) < 90f))
            {
              
                if (!giro)
                {
                    transform.position = Vector3.MoveTowards(transform.position, target, Time.deltaTime * speed * vitesseDuJeu);
                }
                else
                {
                    // The arc turns 20 degrees per second per unit of speed, scaled by the
                    // multiplier: speed 3 at multiplier 1 turns 60 degrees per second.
                    transform.RotateAround(targetRot, sentidoRota, 20 * speed * Time.deltaTime * vitesseDuJeu);
                }
            }
            else
            {

                // On arrival, snap to target and round yaw to the nearest 90 degrees (89.6 becomes
                // 90) so that drift does not build up over turns.
                transform.position = new Vector3(target.x, target.y, target.z);
                transform.eulerAngles = new Vector3(transform.eulerAngles.x, Mathf.Round(transform.eulerAngles.y / 90f) * 90f, transform.eulerAngles.z);


               

                // Advance the turn stage 1 to 2 and 2 to 3; 3 runs past the end back to 0, which
                // falls through to choosing a new move on the same frame.
                if (etapaGiro >= 1)
                {
                    etapaGiro++;
                }
                if (etapaGiro > 3)
                {
                    etapaGiro = 0;
                }
                if (etapaGiro > 0 && etapaGiro <= 3) { 

                }
                else {

                // libres slots: 0 straight, 1 and 2 the two side turns, 3 back; each needs two
                // cells that pass esRecorrible for tipo, and none is set unless the cell straight
                // ahead passes.
                int[] libres = new int[4];

                if (MotorSc.esRecorrible(posi + dirx, posj + dirz,tipo))
                {

                    if (MotorSc.esRecorrible(posi + dirx, posj + dirz, tipo) && MotorSc.esRecorrible(posi + dirx * 2, posj + dirz * 2, tipo))
                    {
                        libres[0] = 1;
                    }
                    if (MotorSc.esRecorrible(posi - dirx, posj - dirz, tipo) && MotorSc.esRecorrible(posi - dirx * 2, posj - dirz * 2, tipo))
                    {
                        libres[3] = 1;
                    }
                    if (MotorSc.esRecorrible(posi + dirz + dirx, posj + dirx + dirz, tipo) && MotorSc.esRecorrible(posi + 2 * dirz + dirx, posj + 2 * dirx + dirz, tipo))
                    {
                        // When heading along x with straight also open, this turn is offered only
                        // if hayAlgoIzquierda finds no vehicle.
                        if (dirz==0 && libres[0]==1) {
                            if (!hayAlgoIzquierda()) {
                                libres[1] = 1;
                            }
                        }
                        else {
                                libres[1] = 1;
                        }
                    }
                    // Slot 2 mirrors slot 1: for heading (1,0) it checks cells (i+1, j-1) and
                    // (i+1, j-2), and the extra hayAlgoIzquierda test applies when heading along
                    // z.
                    if (MotorSc.esRecorrible(posi - dirz + dirx, posj - dirx + dirz, tipo) && MotorSc.esRecorrible(posi - 2 * dirz + dirx, posj - 2 * dirx + dirz, tipo))
                    {
                        if (dirx == 0 && libres[0] == 1) {
                            if (!hayAlgoIzquierda()) {
                                libres[2] = 1;
                            }
                        }
                        else{
                                libres[2] = 1;
                        }
                    }



                }
                // "avion" always goes straight; "bote" passes true to Direcciones2Direccion, every
                // other tipo passes false.
                int tiro;
                if (tipo=="bote") {
                    tiro = MotorSc.Direcciones2Direccion(libres, true);
                }
                else if (tipo == "avion") {
                    tiro = 0;
                }
                else{
                    tiro = MotorSc.Direcciones2Direccion(libres, false);
                }
                if (tiro == 0)
                {
                    float alturaAvion = transform.position.y;
                    if (tipo=="avion"){
                        // From the third straight move on, an "avion" climbs 1.6 per cell, up to a
                        // height of 20.
                        if (despegando > 1)
                        {
                            alturaAvion = Mathf.Min(20, transform.position.y + 1.6f);
                            if (despegando < 7)
                            {
                                // despegando/2 is integer division, so despegando 2 and 3 add 5
                                // degrees of pitch to rotamInicial, 4 and 5 add 10, 6 adds 15, and
                                // from 7 on it is 0.
                                transform.eulerAngles = rotamInicial + new Vector3((Mathf.Min(Mathf.Round(despegando / 2) * 5,20f)), 0, 0);
                            }
                            else {
                                transform.eulerAngles = rotamInicial + new Vector3((Mathf.Max(Mathf.Round((8-despegando) / 2) * 5,0f)), 0, 0);
                            }
                        }
                        
                    }
                    despegando++;
                    
                    target = new Vector3(transform.position.x + dirx * MotorSc.escala, alturaAvion, transform.position.z + dirz * MotorSc.escala);
                    posi = posi + dirx;
                    posj = posj + dirz;
                    giro = false;
                    etapaGiro = 0;
                }
                else if (tiro == 1)
                {

                    // Turn 1 example: heading (1,0) gives mul 1, a target offset of (escala + d,
                    // escala + d) and new heading (0,1); heading (0,1) gives mul -1 and offset
                    // (escala - d, escala - d).
                    int mul = dirx + dirz;
                    if (dirx == 0)
                    {
                        mul = -1 * mul;
                    }

                    rotacionInicial = transform.rotation.eulerAngles.y;

                    target = new Vector3(transform.position.x + (dirx + dirz) * MotorSc.escala + d * mul, transform.position.y, transform.position.z + (dirx + dirz) * MotorSc.escala + d * mul);

                    // puntoA is suave (1 unit) ahead on the old heading, puntoB 1 unit short of
                    // target on the new heading, and targetRot the pivot of the arc between them.
                    puntoA = new Vector3(transform.position.x + dirx * suave, transform.position.y, transform.position.z + dirz * suave);
                    puntoB = new Vector3(target.x - dirz * suave, target.y, target.z - dirx * suave);
                    puntoC = target;

                    targetRot = new Vector3(puntoA.x + dirz * MotorSc.escala + d * dirz * mul * (dirx + dirz) - dirz * suave, puntoA.y, puntoA.z + dirx * MotorSc.escala + d * dirx * mul * (dirx + dirz) - dirx * suave);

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

                    etapaGiro = 1;

                }
                else if (tiro == 2)
                {

                    // Turn 2 example: heading (1,0) gives mul -1 and mul2 -1, a target offset of
                    // (escala - d, -escala + d), grid step (i+1, j-1) and new heading (0,-1).
                    int mul = dirx + dirz;
                    int mul2 = -dirx - (dirz);
                    if (dirz == 0)
                    {
                        mul = -1 * mul;
                    }

                    rotacionInicial = transform.rotation.eulerAngles.y;

                    target = new Vector3(transform.position.x + (dirx - dirz) * MotorSc.escala + d * mul2, transform.position.y, transform.position.z + (-dirx + dirz) * MotorSc.escala - d * mul2);


                    puntoA = new Vector3(transform.position.x + dirx * suave, transform.position.y, transform.position.z + dirz * suave);
                    puntoB = new Vector3(target.x + dirz * suave, target.y, target.z + dirx * suave);


                    targetRot = new Vector3(puntoA.x - dirz * MotorSc.escala + d * dirz * mul * (dirx - dirz) + dirz * suave, puntoA.y, puntoA.z - dirx * MotorSc.escala + d * dirx * mul * (-(dirx) + (dirz)) + dirx * suave);
                    puntoC = target;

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

                    etapaGiro = 1;

                }


                // U-turn: when allowed, the vehicle jumps sideways by the offset puedoVirarEnU
                // checked, turns 180 degrees in place, steps one cell back on the grid and
                // reverses its heading.
                if (tiro == 3 && puedoVirarEnU())
                {
                    int mul2 = 1;
                    if (dirx!=0)
                    {
                        mul2 = -1;
                    }

                    target = new Vector3(transform.position.x - dirx * MotorSc.escala - dirz *2*d, transform.position.y, transform.position.z - dirz * MotorSc.escala - dirx * 2 * d * mul2);
                    transform.position = new Vector3(transform.position.x - dirz * 2 * d, transform.position.y, transform.position.z - dirx * 2 * d * mul2);

                    transform.RotateAround(transform.position, transform.up, 180);

                    posi = posi  - dirx;
                    posj = posj  - dirz;

                    giro = false;
                    etapaGiro = 0;

                    dirx = -dirx;
                    dirz = -dirz;
                    devueltas += 1;


                    return;
                }
                else if (tiro==-1 || devueltas>3 || (tiro == 3 && !puedoVirarEnU())) {
                        if (verbose) {
                            print("giró mal" + tiro + ": " + devueltas + ": " + (tiro == 3 && !puedoVirarEnU()));

                        }
                        Destroy(gameObject);


                }
            }
            }
    }
}
