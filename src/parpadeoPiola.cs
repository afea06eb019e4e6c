using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine;
using SpiffyBit.Localization;

public class parpadeoPiola : MonoBehaviour
{

	private float delta;
    // Start is called before the first frame update
    void Start()
    {
        delta = 3.8f;
    }

    // Update is called once per frame
    void Update()
    {
        // Alpha cycles from 0 to 1 with a period of 2π / 3.8 ≈ 1.65 s. RGB is always reset to
        // white.
        GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.5f+0.5f*Mathf.Sin(Time.time *delta));
    }

}
