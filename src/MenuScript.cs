/*
 * Drives the key-rebinding menu. It shows GameManager.GM's current bindings on labels under
 * menuPanel, captures a new key for one binding at a time, and can restore the defaults. A button
 * passes its label through SendText and then calls StartAssignment with a binding name. AssignKey
 * raises waitingForKey, OnGUI copies the next keyboard event's KeyCode into newKey, and WaitForKey
 * holds the coroutine until a key event is seen. The coroutine then writes the key into GM, onto
 * the label and into PlayerPrefs, and calls controlSc.PoneAtajos. reiniciarKeys deletes the saved
 * strings and reloads GM, so CargarLetritas's defaults apply.
 */
using TMPro;
using UnityEngine;
using System.Collections;
using System.Runtime;

public class MenuScript : MonoBehaviour
{
    //Lugar donde serán posicionables los botones de las teclas para cambiarlas
    public Transform menuPanel;
    /// <summary>
    /// Last IMGUI event seen by OnGUI. WaitForKey polls this field, so it stays null until OnGUI
    /// has run at least once.
    /// </summary>
    private Event keyEvent;
    //Texto del botón que toquemos, nos servirá como referencia para asignar la tecla al nuevo KeyCode
    private TMP_Text buttonText;
    //Nueva key que se asignará
    private KeyCode newKey;
    /// <summary>
    /// May be left unassigned. When it is set, AssignKey calls its PoneAtajos after each request
    /// with a non-empty keyName.
    /// </summary>
    public Control controlSc;
    /// <summary>
    /// Raised at the start of AssignKey and cleared by OnGUI when a key event arrives. While it is
    /// true, StartAssignment starts no new coroutine, and OnGUI stores only the first key event
    /// that comes in.
    /// </summary>
    private bool waitingForKey;
    // Start is called before the first frame update
    void Start()
    {
        //Variable de control para que no se puedan editar varias teclas al mismo tiempo y así evitar conflictos
        waitingForKey = false;
        //Metodo para actualizar los valores de los textos en el menú y como reflejo de los valores en memoria
        PonerPorDefecto();
    }

    //metodo para actualizar los valores de los textos en el menú y como reflejo de los valores en memoria
    private void PonerPorDefecto()
    {
        // Labels are found by the exact, case-sensitive name of each direct child of menuPanel.
        // Children whose names match no branch keep their current text. A matching child gets the
        // KeyCode name, for example "W" for the default forward binding.
        for (int i = 0; i < menuPanel.childCount; i++)
        {
            // These child names are not the keyName strings AssignKey switches on, for example
            // "ForwardKey" here against "forward" there. Renaming a button object therefore
            // affects only this refresh.
            if (menuPanel.GetChild(i).name == "ForwardKey")
            {
                // GetComponentInChildren checks the child itself first and then its descendants,
                // returning the first active TMP_Text it finds.
                menuPanel.GetChild(i).GetComponentInChildren<TMP_Text>().text = GameManager.GM.forward.ToString(); 
            }
            else if (menuPanel.GetChild(i).name == "BackwardKey")
            {
                menuPanel.GetChild(i).GetComponentInChildren<TMP_Text>().text = GameManager.GM.backward.ToString();
            }
            else if (menuPanel.GetChild(i).name == "LeftKey")
            {
                menuPanel.GetChild(i).GetComponentInChildren<TMP_Text>().text = GameManager.GM.left.ToString();
            }
            else if (menuPanel.GetChild(i).name == "RightKey")
            {
                menuPanel.GetChild(i).GetComponentInChildren<TMP_Text>().text = GameManager.GM.right.ToString();
            }
            else if (menuPanel.GetChild(i).name == "JumpKey")
            {
                menuPanel.GetChild(i).GetComponentInChildren<TMP_Text>().text = GameManager.GM.jump.ToString();
            }
            else if (menuPanel.GetChild(i).name == "rotaLeft")
            {
                menuPanel.GetChild(i).GetComponentInChildren<TMP_Text>().text = GameManager.GM.rotaLeft.ToString();
            }
            else if (menuPanel.GetChild(i).name == "rotaRight")
            {
                menuPanel.GetChild(i).GetComponentInChildren<TMP_Text>().text = GameManager.GM.rotaRight.ToString();
            }
            else if (menuPanel.GetChild(i).name == "minimapKey")
            {
                menuPanel.GetChild(i).GetComponentInChildren<TMP_Text>().text = GameManager.GM.minimap.ToString();
            }
            else if (menuPanel.GetChild(i).name == "layersKey")
            {
                menuPanel.GetChild(i).GetComponentInChildren<TMP_Text>().text = GameManager.GM.layers.ToString();
            }
            else if (menuPanel.GetChild(i).name == "masRapido")
            {
                menuPanel.GetChild(i).GetComponentInChildren<TMP_Text>().text = GameManager.GM.masRapido.ToString();
            }
            else if (menuPanel.GetChild(i).name == "masLento")
            {
                menuPanel.GetChild(i).GetComponentInChildren<TMP_Text>().text = GameManager.GM.masLento.ToString();
            }
            else if (menuPanel.GetChild(i).name == "avanzaLuz")
            {
                menuPanel.GetChild(i).GetComponentInChildren<TMP_Text>().text = GameManager.GM.avanzaLuz.ToString();
            }
            else if (menuPanel.GetChild(i).name == "pausar")
            {
                menuPanel.GetChild(i).GetComponentInChildren<TMP_Text>().text = GameManager.GM.pausarKey.ToString();
            }
            else if (menuPanel.GetChild(i).name == "politicas")
            {
                menuPanel.GetChild(i).GetComponentInChildren<TMP_Text>().text = GameManager.GM.politicasKey.ToString();
            }
            else if (menuPanel.GetChild(i).name == "logros")
            {
                menuPanel.GetChild(i).GetComponentInChildren<TMP_Text>().text = GameManager.GM.logrosKey.ToString();
            }
            else if (menuPanel.GetChild(i).name == "copy")
            {
                menuPanel.GetChild(i).GetComponentInChildren<TMP_Text>().text = GameManager.GM.copy.ToString();
            }
            else if (menuPanel.GetChild(i).name == "torre")
            {
                menuPanel.GetChild(i).GetComponentInChildren<TMP_Text>().text = GameManager.GM.torre.ToString();
            }
            else if (menuPanel.GetChild(i).name == "vistaInicial")
            {
                menuPanel.GetChild(i).GetComponentInChildren<TMP_Text>().text = GameManager.GM.vistaInicial.ToString();
            }
            else if (menuPanel.GetChild(i).name == "mostrarUI")
            {
                menuPanel.GetChild(i).GetComponentInChildren<TMP_Text>().text = GameManager.GM.mostrarUI.ToString();
            }
            else if (menuPanel.GetChild(i).name == "isometricar")
            {
                menuPanel.GetChild(i).GetComponentInChildren<TMP_Text>().text = GameManager.GM.isometricar.ToString();
            }
            else if (menuPanel.GetChild(i).name == "sobreconstru")
            {
                menuPanel.GetChild(i).GetComponentInChildren<TMP_Text>().text = GameManager.GM.sobreconstru.ToString();
            }
            else if (menuPanel.GetChild(i).name == "politicas")
            {
                menuPanel.GetChild(i).GetComponentInChildren<TMP_Text>().text = GameManager.GM.politicasKey.ToString();
            }
            else if (menuPanel.GetChild(i).name == "zoomIn")
            {
                menuPanel.GetChild(i).GetComponentInChildren<TMP_Text>().text = GameManager.GM.zoomIn.ToString();
            }
            else if (menuPanel.GetChild(i).name == "zoomOut")
            {
                menuPanel.GetChild(i).GetComponentInChildren<TMP_Text>().text = GameManager.GM.zoomOut.ToString();
            }
            else if (menuPanel.GetChild(i).name == "tiltA")
            {
                menuPanel.GetChild(i).GetComponentInChildren<TMP_Text>().text = GameManager.GM.tiltA.ToString();
            }
            else if (menuPanel.GetChild(i).name == "tiltB")
            {
                menuPanel.GetChild(i).GetComponentInChildren<TMP_Text>().text = GameManager.GM.tiltB.ToString();
            }
            else if (menuPanel.GetChild(i).name == "road")
            {
                menuPanel.GetChild(i).GetComponentInChildren<TMP_Text>().text = GameManager.GM.road.ToString();
            }
            else if (menuPanel.GetChild(i).name == "house")
            {
                menuPanel.GetChild(i).GetComponentInChildren<TMP_Text>().text = GameManager.GM.house.ToString();
            }
            else if (menuPanel.GetChild(i).name == "farm")
            {
                menuPanel.GetChild(i).GetComponentInChildren<TMP_Text>().text = GameManager.GM.farm.ToString();
            }
            else if (menuPanel.GetChild(i).name == "industria")
            {
                menuPanel.GetChild(i).GetComponentInChildren<TMP_Text>().text = GameManager.GM.industria.ToString();
            }
            else if (menuPanel.GetChild(i).name == "park")
            {
                menuPanel.GetChild(i).GetComponentInChildren<TMP_Text>().text = GameManager.GM.park.ToString();
            }
            else if (menuPanel.GetChild(i).name == "train")
            {
                menuPanel.GetChild(i).GetComponentInChildren<TMP_Text>().text = GameManager.GM.train.ToString();
            }
            else if (menuPanel.GetChild(i).name == "buldozer")
            {
                menuPanel.GetChild(i).GetComponentInChildren<TMP_Text>().text = GameManager.GM.buldozer.ToString();
            }
            else if (menuPanel.GetChild(i).name == "rotamela")
            {
                menuPanel.GetChild(i).GetComponentInChildren<TMP_Text>().text = GameManager.GM.rotamela.ToString();
            }
            else if (menuPanel.GetChild(i).name == "urbekopedia")
            {
                menuPanel.GetChild(i).GetComponentInChildren<TMP_Text>().text = GameManager.GM.urbekopedia.ToString();
            }
        }
    }
    //Método para asignar por defecto los valores del GameManager
    public void reiniciarKeys()
    {
        // Deleting each stored binding makes the GetString calls in CargarLetritas fall back to
        // their defaults. These strings must match the ones used for loading and saving, including
        // "trenKey" and the bare "rotamela" and "urbekopedia".
        PlayerPrefs.DeleteKey("jumpKey");
        PlayerPrefs.DeleteKey("forwardKey");
        PlayerPrefs.DeleteKey("backwardKey");
        PlayerPrefs.DeleteKey("leftKey");
        PlayerPrefs.DeleteKey("rightKey");
        PlayerPrefs.DeleteKey("rotaleftKey");
        PlayerPrefs.DeleteKey("rotarightKey");
        PlayerPrefs.DeleteKey("minimapKey");
        PlayerPrefs.DeleteKey("layersKey");
        PlayerPrefs.DeleteKey("masRapidoKey");
        PlayerPrefs.DeleteKey("masLentoKey");
        PlayerPrefs.DeleteKey("pausarKey");
        PlayerPrefs.DeleteKey("avanzaLuzKey");
        PlayerPrefs.DeleteKey("copyKey");
        PlayerPrefs.DeleteKey("torreKey");
        PlayerPrefs.DeleteKey("vistaInicialKey");
        PlayerPrefs.DeleteKey("mostrarUIKey");
        PlayerPrefs.DeleteKey("isometricarKey");
        PlayerPrefs.DeleteKey("sobreconstruKey");
        PlayerPrefs.DeleteKey("politicasKey");
        PlayerPrefs.DeleteKey("logrosKey");
        PlayerPrefs.DeleteKey("zoomInKey");
        PlayerPrefs.DeleteKey("zoomOutKey");
        PlayerPrefs.DeleteKey("tiltAKey");
        PlayerPrefs.DeleteKey("tiltBKey");
        PlayerPrefs.DeleteKey("roadKey");
        PlayerPrefs.DeleteKey("houseKey");
        PlayerPrefs.DeleteKey("farmKey");
        PlayerPrefs.DeleteKey("industriaKey");
        PlayerPrefs.DeleteKey("parkKey");
        PlayerPrefs.DeleteKey("trenKey");
        PlayerPrefs.DeleteKey("buldozerKey");
        PlayerPrefs.DeleteKey("rotamela");
        PlayerPrefs.DeleteKey("urbekopedia");
        // The reload must come after the deletions, or GM would read the old saved strings again.
        // It updates the shared GM instance, so later scenes also see the defaults.
        GameManager.GM.CargarLetritas();

        // Runs after the reload so the labels show the restored defaults instead of the bindings
        // that were just cleared.
        PonerPorDefecto();
    }

    /// <summary>
    /// Unity calls OnGUI for each IMGUI event, possibly several times in one frame, so keyboard
    /// events are seen here as they occur.
    /// </summary>
    private void OnGUI()
    {
        // Kept in a field so that WaitForKey, which runs in the coroutine and not in OnGUI, can
        // test whether the latest event was a key event.
        keyEvent = Event.current;
        //Mientras estemos esperando una nueva tecla para cambiar la que teníamos en memoria
        if (keyEvent.isKey && waitingForKey)
        {
            // isKey is true for both key-down and key-up events, so whichever of them comes first
            // while waiting sets the new binding.
            newKey = keyEvent.keyCode;
            //Guardamos la nueva tecla y dejamos de estar a la espera
            waitingForKey = false;
        }
    }

    //Método para ser llamado desde el botón para asignar la tecla que queramos
    public void StartAssignment(string keyName)
    {
        //Si no estamos esperando por teclas, iniciamos corutina para cambiar KeyCode
        if (!waitingForKey)
            
            StartCoroutine(AssignKey(keyName));
    }

    //Uso para que el botón que pulsemos se quede como referencia
    public void SendText(TMP_Text text)
    {
        // AssignKey writes the captured key's name to this label, so a button must call SendText
        // with its own text before its key is captured. The reference stays until another button
        // replaces it.
        buttonText = text;
    }
    
    //Coprrutina para poder capturar la nueva tecla seleccionada
    private IEnumerator WaitForKey()
    {
        // Checks the event last stored by OnGUI once per frame and ends as soon as that event is a
        // key event, normally the one OnGUI has just copied into newKey.
        while (!keyEvent.isKey)
        {
            // Returning null suspends the coroutine until the next frame.
            yield return null;
        }
    }

    //Corutina que cambia el KeyCode seleccionado al valor de newKey
    public IEnumerator AssignKey(string keyName)
    {
        //Marcamos que estamos a la espera de una tecla
        waitingForKey = true;
        //Esperando hasta que recibamos una tecla
        yield return WaitForKey();

        //Dependiendo del key que hayamos pasado al StartAssignment, cambiaremos la tecla del GameManager
        //Cambiamos el valor del texto del botón también
        //Por último, guardamos en la memoria el valor del KeyCode
        switch (keyName)
        {
            // Each case stores newKey in the GM property, shows its name on the pressed button and
            // saves that name under the PlayerPrefs key CargarLetritas reads. For example,
            // capturing Z for "zoomIn" sets GM.zoomIn to KeyCode.Z, the label to "Z" and
            // "zoomInKey" to "Z". A keyName that matches no case changes nothing in this switch.
            case "forward":
                GameManager.GM.forward = newKey;
                buttonText.text = GameManager.GM.forward.ToString();
                // PlayerPrefs keeps the value in memory, and Unity writes it to disk when the
                // application quits or PlayerPrefs.Save is called.
                PlayerPrefs.SetString("forwardKey", GameManager.GM.forward.ToString());
                break;
            case "backward":
                GameManager.GM.backward = newKey;
                buttonText.text = GameManager.GM.backward.ToString();
                PlayerPrefs.SetString("backwardKey", GameManager.GM.backward.ToString());
                break;
            case "left":
                GameManager.GM.left = newKey;
                buttonText.text = GameManager.GM.left.ToString();
                PlayerPrefs.SetString("leftKey", GameManager.GM.left.ToString());
                break;
            case "right":
                GameManager.GM.right = newKey;
                buttonText.text = GameManager.GM.right.ToString();
                PlayerPrefs.SetString("rightKey", GameManager.GM.right.ToString());
                break;
            // The jump, tiltA and tiltB cases also print a short marker to the Unity console
            // before saving.
            case "jump":
                print("j");
                GameManager.GM.jump = newKey;
                buttonText.text = GameManager.GM.jump.ToString();
                PlayerPrefs.SetString("jumpKey", GameManager.GM.jump.ToString());
                break;
            // The rotation bindings are saved as lowercase "rotarightKey" and "rotaleftKey", which
            // differ from their case labels.
            case "rotaRight":
                GameManager.GM.rotaRight = newKey;
                buttonText.text = GameManager.GM.rotaRight.ToString();
                PlayerPrefs.SetString("rotarightKey", GameManager.GM.rotaRight.ToString());
                break;
            case "rotaLeft":
                GameManager.GM.rotaLeft = newKey;
                buttonText.text = GameManager.GM.rotaLeft.ToString();
                PlayerPrefs.SetString("rotaleftKey", GameManager.GM.rotaLeft.ToString());
                break;
            case "minimap":
                GameManager.GM.minimap = newKey;
                buttonText.text = GameManager.GM.minimap.ToString();
                PlayerPrefs.SetString("minimapKey", GameManager.GM.minimap.ToString());
                break;
            case "layers":
                GameManager.GM.layers = newKey;
                buttonText.text = GameManager.GM.layers.ToString();
                PlayerPrefs.SetString("layersKey", GameManager.GM.layers.ToString());
                break;
            case "masRapido":
                GameManager.GM.masRapido = newKey;
                buttonText.text = GameManager.GM.masRapido.ToString();
                PlayerPrefs.SetString("masRapidoKey", GameManager.GM.masRapido.ToString());
                break;
            case "masLento":
                GameManager.GM.masLento = newKey;
                buttonText.text = GameManager.GM.masLento.ToString();
                PlayerPrefs.SetString("masLentoKey", GameManager.GM.masLento.ToString());
                break;
            // The case label "pausar" maps to the pausarKey property and is saved under
            // "pausarKey".
            case "pausar":
                GameManager.GM.pausarKey = newKey;
                buttonText.text = GameManager.GM.pausarKey.ToString();
                PlayerPrefs.SetString("pausarKey", GameManager.GM.pausarKey.ToString());
                break;
            case "avanzaLuz":
                GameManager.GM.avanzaLuz = newKey;
                buttonText.text = GameManager.GM.avanzaLuz.ToString();
                PlayerPrefs.SetString("avanzaLuzKey", GameManager.GM.avanzaLuz.ToString());
                break;
            case "copy":
                GameManager.GM.copy = newKey;
                buttonText.text = GameManager.GM.copy.ToString();
                PlayerPrefs.SetString("copyKey", GameManager.GM.copy.ToString());
                break;
            case "torre":
                GameManager.GM.torre = newKey;
                buttonText.text = GameManager.GM.torre.ToString();
                PlayerPrefs.SetString("torreKey", GameManager.GM.torre.ToString());
                break;
            case "vistaInicial":
                GameManager.GM.vistaInicial = newKey;
                buttonText.text = GameManager.GM.vistaInicial.ToString();
                PlayerPrefs.SetString("vistaInicialKey", GameManager.GM.vistaInicial.ToString());
                break;
            case "mostrarUI":
                GameManager.GM.mostrarUI = newKey;
                buttonText.text = GameManager.GM.mostrarUI.ToString();
                PlayerPrefs.SetString("mostrarUIKey", GameManager.GM.mostrarUI.ToString());
                break;
            case "isometricar":
                GameManager.GM.isometricar = newKey;
                buttonText.text = GameManager.GM.isometricar.ToString();
                PlayerPrefs.SetString("isometricarKey", GameManager.GM.isometricar.ToString());
                break;
            case "sobreconstru":
                GameManager.GM.sobreconstru = newKey;
                buttonText.text = GameManager.GM.sobreconstru.ToString();
                PlayerPrefs.SetString("sobreconstruKey", GameManager.GM.sobreconstru.ToString());
                break;
            case "politicas":
                GameManager.GM.politicasKey = newKey;
                buttonText.text = GameManager.GM.politicasKey.ToString();
                PlayerPrefs.SetString("politicasKey", GameManager.GM.politicasKey.ToString());
                break;
            case "logros":
                GameManager.GM.logrosKey = newKey;
                buttonText.text = GameManager.GM.logrosKey.ToString();
                PlayerPrefs.SetString("logrosKey", GameManager.GM.logrosKey.ToString());
                break;
            case "zoomIn":
                GameManager.GM.zoomIn = newKey;
                buttonText.text = GameManager.GM.zoomIn.ToString();
                PlayerPrefs.SetString("zoomInKey", GameManager.GM.zoomIn.ToString());
                break;
            case "zoomOut":
                GameManager.GM.zoomOut = newKey;
                buttonText.text = GameManager.GM.zoomOut.ToString();
                PlayerPrefs.SetString("zoomOutKey", GameManager.GM.zoomOut.ToString());
                break;
            case "tiltA":
                GameManager.GM.tiltA = newKey;
                buttonText.text = GameManager.GM.tiltA.ToString();
                print("tiltA");
                PlayerPrefs.SetString("tiltAKey", GameManager.GM.tiltA.ToString());
                break;
            case "tiltB":
                GameManager.GM.tiltB = newKey;
                buttonText.text = GameManager.GM.tiltB.ToString();
                print("tiltB");
                PlayerPrefs.SetString("tiltBKey", GameManager.GM.tiltB.ToString());
                break;
            case "road":
                GameManager.GM.road = newKey;
                buttonText.text = GameManager.GM.road.ToString();
                PlayerPrefs.SetString("roadKey", GameManager.GM.road.ToString());
                break;
            case "house":
                GameManager.GM.house = newKey;
                buttonText.text = GameManager.GM.house.ToString();
                PlayerPrefs.SetString("houseKey", GameManager.GM.house.ToString());
                break;
            case "farm":
                GameManager.GM.farm = newKey;
                buttonText.text = GameManager.GM.farm.ToString();
                PlayerPrefs.SetString("farmKey", GameManager.GM.farm.ToString());
                break;
            case "industria":
                GameManager.GM.industria = newKey;
                buttonText.text = GameManager.GM.industria.ToString();
                PlayerPrefs.SetString("industriaKey", GameManager.GM.industria.ToString());
                break;
            case "park":
                GameManager.GM.park = newKey;
                buttonText.text = GameManager.GM.park.ToString();
                PlayerPrefs.SetString("parkKey", GameManager.GM.park.ToString());
                break;
            // The case label is "train" but the saved key is "trenKey", the same string
            // CargarLetritas reads and reiniciarKeys deletes.
            case "train":
                GameManager.GM.train = newKey;
                buttonText.text = GameManager.GM.train.ToString();
                PlayerPrefs.SetString("trenKey", GameManager.GM.train.ToString());
                break;
            case "buldozer":
                GameManager.GM.buldozer = newKey;
                buttonText.text = GameManager.GM.buldozer.ToString();
                PlayerPrefs.SetString("buldozerKey", GameManager.GM.buldozer.ToString());
                break;
            // rotamela and urbekopedia are saved under their bare names, matching CargarLetritas.
            case "rotamela":
                GameManager.GM.rotamela = newKey;
                buttonText.text = GameManager.GM.rotamela.ToString();
                PlayerPrefs.SetString("rotamela", GameManager.GM.rotamela.ToString());
                break;
            case "urbekopedia":
                GameManager.GM.urbekopedia = newKey;
                buttonText.text = GameManager.GM.urbekopedia.ToString();
                PlayerPrefs.SetString("urbekopedia", GameManager.GM.urbekopedia.ToString());
                break;
        }

        // Runs for any non-empty keyName, even one that matched no case, and is skipped when
        // controlSc is null.
        if(keyName.Length >0 && controlSc != null)
        {
            // Called only after GM already holds the new binding, so anything PoneAtajos reads
            // from GM has the updated value.
            controlSc.PoneAtajos();
        }
        // Ends the coroutine one frame later. waitingForKey was already cleared in OnGUI when the
        // key arrived, not here.
        yield return null;
    }

}
