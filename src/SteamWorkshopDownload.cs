using System.IO;
using System.Collections.Generic;
using UnityEngine;
using Steamworks;

public class SteamWorkshopDownload : MonoBehaviour
{
    //Cada mod del workshop al que estoy suscrito, con el nombre del mod (su title.txt)
    public Dictionary<PublishedFileId_t, string> modNombreID = new Dictionary<PublishedFileId_t, string>();

    void Update()
    {
        if (SteamManager.Initialized && SteamUGC.GetNumSubscribedItems() != modNombreID.Count)
        {
            LeerSuscritos();
        }
    }

    private void LeerSuscritos()
    {
        modNombreID = new Dictionary<PublishedFileId_t, string>();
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
            modNombreID[item] = nombre;
        }
    }
}
