using System.IO;
using System.Collections.Generic;
using UnityEngine;
using Steamworks;

public class SteamWorkshopDownload : MonoBehaviour
{
    //Cada mod del workshop al que estoy suscrito, con el nombre del mod (el title.txt que sube SteamWorkshop).
    //Se lee cada vez: al subir un mod uno queda suscrito a él antes de que llegue la respuesta de Steam
    public Dictionary<PublishedFileId_t, string> modNombreID
    {
        get
        {
            Dictionary<PublishedFileId_t, string> nombres = new Dictionary<PublishedFileId_t, string>();
            uint numSubs = SteamUGC.GetNumSubscribedItems();
            PublishedFileId_t[] subbedItems = new PublishedFileId_t[numSubs];
            SteamUGC.GetSubscribedItems(subbedItems, numSubs);

            foreach (PublishedFileId_t item in subbedItems)
            {
                ulong tamanio;
                string carpeta;
                uint cuando;
                string nombre = "";
                if (SteamUGC.GetItemInstallInfo(item, out tamanio, out carpeta, 1024, out cuando) && File.Exists(carpeta + "/title.txt"))
                {
                    nombre = File.ReadAllText(carpeta + "/title.txt");
                }
                nombres[item] = nombre;
            }
            return nombres;
        }
    }
}
