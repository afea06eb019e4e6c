/*
 * Backs one menu entry for a stored game file: loading stores its path and the merged mod list in
 * DatosEternos.Instance and hands off to mainMenuSc, while deleting hides the entry, shifts later
 * entries and removes both files.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using SpiffyBit.Localization;

public class cadaJuegoScripto : MonoBehaviour
{
    public string path;
    public MainMenu mainMenuSc;

    public List<string> modsUsados;
    public int k;


    public void CargarEstaPartida()
    {
    	DatosEternos.Instance.pathJuegoCargado = path;

        DatosEternos.Instance.modsActivados = ModsObligatoriosYOpcionales(modsUsados, DatosEternos.Instance.modsActivados);

    	mainMenuSc.CargarElJuego();
    }


     
    /// <summary>
    /// Mods from ciudad that ModNesekario accepts come first, then each activated mod not yet
    /// present; duplicates within ciudad are kept.
    /// </summary>
    public List<string> ModsObligatoriosYOpcionales(List<string> ciudad, List<string> activados)
    {
        List<string> final = new List<string>();

        foreach (string mod in ciudad)
        {
            if (mainMenuSc.ModNesekario(mod))
            {
                final.Add(mod);
            }
        }
        foreach (string mod in  activados) {
            if (!final.Contains(mod)) {
                final.Add(mod);

            }
        }


        return final;
    }
    

    public void EliminarEstaPartida()
    {
        GameObject[] todosLosGuardados = GameObject.FindGameObjectsWithTag("cadaJuego");

        foreach (GameObject caraIzq in todosLosGuardados) {
            if (caraIzq.GetComponent<cadaJuegoScripto>().k > this.k) {
                caraIzq.transform.position = caraIzq.transform.position + new Vector3(0, 37f, 0);
            }
        }
        
        this.gameObject.SetActive(false);


        // Both names come from path whether it holds the short or the full name: "xcorto.urk" and
        // "x.urk" each give "x.urk" and "xcorto.urk".
        string pathorg = path.Replace("corto.urk", ".urk");
        string pathcorto = pathorg.Replace(".urk", "corto.urk");


        File.Delete(pathorg);

        File.Delete(pathcorto);
    }
}
