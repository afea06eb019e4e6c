/*
 * Drives a train over rail tiles. The engine (esMaquina) picks its next tile each time it reaches
 * its target and appends that target to recorrido. Each car walks the same list behind it through
 * miMaquina, at the engine's speed. Speed scales inversely with MotorSc.step and is zero while
 * step is zero. The engine destroys itself and its cars, lowers trenesActivos and frees its
 * station when it reaches another station, finds no way on, or outlives its time.
 */
using System.Collections.Generic;
using UnityEngine;

public class Tren : MonoBehaviour
{
    public int dirx;
    public int dirz;
    public int posi;
    public int posj;
    public int id;
    public bool esMaquina;
    public float largo;
    public Motor MotorSc;
    public Motor.EstacionClase miEstacion;
    public GameObject siguiente;
    public GameObject miMaquina;
    public List<GameObject> misCarros = new List<GameObject>();
    public Vector3 target;

    private float speed;
    private float speedFix = 4f;
    private float carril = 0.98f;
    private float muereEn;
    private bool visible;
    private List<Vector3> recorrido = new List<Vector3>(); //los target de la máquina, que siguen los carros
    private int iRecorrido;

    void Start()
    {
        // Lifetime is 120 s scaled by step over stepInicial: with step twice stepInicial the train
        // lasts 240 s.
        muereEn = Time.time + 120f * MotorSc.step / MotorSc.stepInicial;
        // Cars start hidden and only show once they leave the station onto rail.
        visible = esMaquina;
        if (esMaquina)
        {
            // The engine's first target opens recorrido, so cars head for the same point first.
            recorrido.Add(target);
        }
    }

    void Update()
    {
        if (!esMaquina)
        {
            SigueALaMaquina();
            return;
        }

        if (MotorSc.step == 0f)
        {
            speed = 0f;
        }
        else
        {
            // With step equal to stepInicial this gives 4 units a second; with step doubled, 2.
            speed = speedFix * MotorSc.stepInicial / MotorSc.step;
        }

        // No new decision is taken until the engine is within 0.01 of its target.
        if (Avanzar(speed))
        {
            return;
        }

        posi = MotorSc.xtoi(target.x);
        posj = MotorSc.xtoi(target.z);

        if (Time.time > muereEn || LlegoAOtraEstacion())
        {
            Llegar();
            return;
        }

        //Adelante, a un lado o al otro; nunca para atrás
        int[] nx = new int[3] { dirx, dirz, -dirz };
        // Slot 0 is straight on, slots 1 and 2 are the two turns. Heading (1,0) gives (1,0), (0,1)
        // and (0,-1). The fourth slot of libres stays 0, so going back is never offered.
        int[] nz = new int[3] { dirz, dirx, -dirx };
        int[] libres = new int[4];
        for (int k = 0; k < 3; k++)
        {
            if (MotorSc.EsRiel(posi + nx[k], posj + nz[k]))
            {
                libres[k] = 1;
            }
        }
        int tiro = MotorSc.Direcciones2Direccion(libres, false);
        // A negative choice means no way on, and the trip ends here.
        if (tiro < 0)
        {
            Llegar();
            return;
        }
        dirx = nx[tiro];
        dirz = nz[tiro];

        //Por la derecha, como lo pone PonerTren
        target = new Vector3(MotorSc.itox(posi + dirx) + dirz * carril, target.y, MotorSc.itox(posj + dirz) - dirx * carril);
        recorrido.Add(target);
    }

    private void SigueALaMaquina()
    {
        Tren maquina = miMaquina.GetComponent<Tren>();
        // A car only takes the next recorrido point after reaching its current one, and waits when
        // it has used them all.
        if (!Avanzar(maquina.speed) && iRecorrido < maquina.recorrido.Count)
        {
            target = maquina.recorrido[iRecorrido];
            iRecorrido++;
        }

        //El carro se ve cuando sale de la estación a la línea
        if (!visible && MotorSc.EsRiel(MotorSc.xtoi(transform.position.x), MotorSc.xtoi(transform.position.z)))
        {
            visible = true;
            foreach (Transform hijo in transform)
            {
                hijo.gameObject.SetActive(true);
            }
        }
    }

    private bool Avanzar(float velocidad)
    {
        // Counting as arrived returns false, which lets the caller pick or take the next target.
        if (Vector3.Distance(transform.position, target) < 0.01f)
        {
            return false;
        }
        Vector3 mira = target - transform.position;
        // The turn uses only the horizontal part of the path, so height changes don't tilt the
        // model.
        transform.rotation = Quaternion.LookRotation(new Vector3(mira.x, 0f, mira.z));
        transform.position = Vector3.MoveTowards(transform.position, target, Time.deltaTime * velocidad);
        return true;
    }

    private bool LlegoAOtraEstacion()
    {
        int[] vx = new int[4] { 1, -1, 0, 0 };
        int[] vz = new int[4] { 0, 0, 1, -1 };
        // Checks the four side neighbours. Tiles off the map are skipped, and only a station other
        // than miEstacion counts.
        for (int k = 0; k < 4; k++)
        {
            if (MotorSc.Fuera(posi + vx[k], posj + vz[k]))
            {
                continue;
            }
            int[] lonko = MotorSc.ijPatio2ijLonko(posi + vx[k], posj + vz[k]);
            Motor.EstacionClase estacion = MotorSc.SeleccionarEstacion(lonko[0], lonko[1]);
            if (estacion != null && estacion != miEstacion)
            {
                return true;
            }
        }
        return false;
    }

    private void Llegar()
    {
        foreach (GameObject carro in misCarros)
        {
            Destroy(carro);
        }
        Destroy(gameObject);
        MotorSc.trenesActivos--;
        miEstacion.tieneTren = false;
    }
}
