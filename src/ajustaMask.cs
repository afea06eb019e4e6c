using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine;
using SpiffyBit.Localization;

public class ajustaMask : MonoBehaviour
{
    
    public GameObject queMiro;
    public GameObject queMato;
    public float maxH;
    private float w;
    private float h;
    // Start is called before the first frame update
    void Start()
    {
       
    }

    // Update is called once per frame
    void Update()
    {
        // h is capped at maxH, so queMato switches on when queMiro's height reaches maxH while
        // queMiro is active, and switches off otherwise.
        h = Mathf.Min(maxH,queMiro.transform.GetComponent<RectTransform>().sizeDelta.y);

        if (h >= maxH && queMiro.activeSelf && !queMato.activeSelf) { queMato.SetActive(true); }
        else if (h < maxH || !queMiro.activeSelf) {
            if (queMato.activeSelf) { queMato.SetActive(false); }
        }
    }
}
