/*
 * Toggles the mod named cual in DatosEternos.Instance.modsActivados and stores the choice as 1 or
 * 0 under PlayerPrefs key "mod_" + cual; MuestraTodo prints a list joined with ", ".
 */
using System;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine;
using System.Collections.Generic;
using SpiffyBit.Localization;

public class modScripto : MonoBehaviour
{
    public string cual;
    public void Activame(bool si) {
    	ActivarMod(cual, si);
    }

    public void ActivarMod(string cual, bool si)
    {
        if (si)
        {

            if (!DatosEternos.Instance.modsActivados.Contains(cual))
            {
                DatosEternos.Instance.modsActivados.Add(cual);
                PlayerPrefs.SetInt("mod_" + cual, 1);

            }
        }
        else
        {
            
            if (DatosEternos.Instance.modsActivados.Contains(cual))
            {
                // List.Remove drops only the first match, so this loops until every copy is gone.
                while (DatosEternos.Instance.modsActivados.Contains(cual))
                {
                    DatosEternos.Instance.modsActivados.Remove(cual);
                }
                PlayerPrefs.SetInt("mod_" + cual, 0);
            }
        }
    }

    public void MuestraTodo(List<string> caca) {
        string todo = "";
        foreach(string ca in caca) { 
            todo +=(ca + ", ");
        }
        print(todo);

    }
}
