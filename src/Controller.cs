using UnityEngine;

public class Controller : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // GetKey is true on every frame while the key is held, so each message repeats once per
        // frame, not once per press.
        if (Input.GetKey(GameManager.GM.forward))
        {
            print("agac");
            
        }
        if (Input.GetKey(GameManager.GM.backward))
        {
            print("bagac");
        }
    }
}
