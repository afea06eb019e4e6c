using UnityEngine;
public class Arbol : MonoBehaviour {
    public float edad;    // de 0 a 100, a los 100 el arbol es el maximo posible
    float escalai; // escala inicial
                   // Start is called before the first frame update
    
    void Start() {
        // Read once, before the first Update starts overwriting the scale.
        escalai = transform.localScale.y;
    }

    // Update is called once per frame
    void Update() {
        // Height equals the initial height at edad 10 and is ten times it at 100.
        transform.localScale = new Vector3(.1f, escalai * edad / 10f, .1f);
        transform.position = new Vector3(transform.position.x, .12f - .2f * edad / 100f, transform.position.z);
    }
}
