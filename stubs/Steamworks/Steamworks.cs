// Stand-in for Steamworks.NET and its SteamManager: a plain Steam client that is always up, owns no DLC
// (only a test's own call adds one), records achievements, and keeps workshop items in a folder under
// persistentDataPath ("workshop/<id>/" with the uploaded content and title.txt), delivering each
// CallResult on a later frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class SteamManager
{
    /// <summary>
    /// Always true here; in Steamworks.NET this stays false until the Steam API has started.
    /// </summary>
    public static bool Initialized => true;
}

namespace Steamworks
{
    public struct AppId_t { public uint m_AppId; public AppId_t(uint v) { m_AppId = v; } public override string ToString() => m_AppId.ToString(); }
    public struct PublishedFileId_t
    {
        public ulong m_PublishedFileId;
        public PublishedFileId_t(ulong v) { m_PublishedFileId = v; }
        public override string ToString() => m_PublishedFileId.ToString();
    }
    public struct SteamAPICall_t { public ulong m_SteamAPICall; }
    public struct UGCUpdateHandle_t { public ulong m_UGCUpdateHandle; }
    public struct CreateItemResult_t
    {
        public PublishedFileId_t m_nPublishedFileId;
        public bool m_bUserNeedsToAcceptWorkshopLegalAgreement;
    }
    public enum EResult { k_EResultOK = 1, k_EResultFileNotFound = 9, k_EResultLimitExceeded = 25 }
    public struct SubmitItemUpdateResult_t
    {
        public EResult m_eResult;
    }
    public enum EWorkshopFileType { k_EWorkshopFileTypeCommunity = 0 }
    public enum ERemoteStoragePublishedFileVisibility { k_ERemoteStoragePublishedFileVisibilityPublic = 0, k_ERemoteStoragePublishedFileVisibilityPrivate = 2 }
    public enum EActivateGameOverlayToWebPageMode { k_EActivateGameOverlayToWebPageMode_Default = 0 }

    public class CallResult<T>
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);
        APIDispatchDelegate funcion;
        public static CallResult<T> Create(APIDispatchDelegate funcion = null) => new CallResult<T> { funcion = funcion };
        /// <summary>The call's result reaches the handler on the next frame.</summary>
        public void Set(SteamAPICall_t llamada, APIDispatchDelegate funcion = null)
        {
            APIDispatchDelegate f = funcion ?? this.funcion;
            object r = SteamUGC.resultados[llamada.m_SteamAPICall];
            // Results come through Bucle.Luego rather than SteamAPI.RunCallbacks, and bIOFailure
            // is always false.
            Bucle.Luego(() => f((T)r, false));
        }
    }

    public class SteamApps
    {
        static readonly HashSet<uint> dlcs = new HashSet<uint>();
        public static bool BIsDlcInstalled(AppId_t app) => dlcs.Contains(app.m_AppId);
        /// <summary>For a test's own use only: the player owns this DLC.</summary>
        public static void ComprarDlcDePrueba(AppId_t app) => dlcs.Add(app.m_AppId);
        public static void OlvidarDlcs() => dlcs.Clear();
    }

    public class SteamUtils
    {
        /// <summary>
        /// Always app ID 0, unlike Steam, which returns the running game's ID.
        /// </summary>
        public static AppId_t GetAppID() => new AppId_t(0u);
    }

    public class SteamFriends
    {
        /// <summary>
        /// Only prints the URL; no overlay opens.
        /// </summary>
        public static void ActivateGameOverlayToWebPage(string url, EActivateGameOverlayToWebPageMode modo) => Console.WriteLine("Steam overlay: " + url);
    }

    public class SteamUserStats
    {
        public static readonly HashSet<string> logros = new HashSet<string>();
        public static bool SetAchievement(string id) { logros.Add(id); return true; }
        public static bool StoreStats()
        {
            // Writes the achievement IDs to a local text file instead of sending them to Steam.
            File.WriteAllLines(Path.Combine(Application.persistentDataPath, "steam_achievements.txt"), logros.OrderBy(l => l));
            return true;
        }
    }

    public class SteamUGC
    {
        internal static readonly Dictionary<ulong, object> resultados = new Dictionary<ulong, object>();
        static readonly Dictionary<ulong, Dictionary<string, string>> pendientes = new Dictionary<ulong, Dictionary<string, string>>();
        static ulong llamadas;

        static string Taller => Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "workshop")).FullName;
        static string Item(ulong id) => Path.Combine(Taller, id.ToString());
        static List<ulong> Items() => Directory.GetDirectories(Taller).Select(d => ulong.Parse(Path.GetFileName(d))).OrderBy(i => i).ToList();

        static SteamAPICall_t Llamada(object resultado)
        {
            resultados[++llamadas] = resultado;
            return new SteamAPICall_t { m_SteamAPICall = llamadas };
        }

        /// <summary>A new item, to which its author is subscribed.</summary>
        public static SteamAPICall_t CreateItem(AppId_t app, EWorkshopFileType tipo)
        {
            // IDs are the highest folder number plus one, 1000001 for an empty folder; Steam
            // assigns its own.
            ulong id = Items().DefaultIfEmpty(1000000UL).Max() + 1;
            Directory.CreateDirectory(Item(id));
            return Llamada(new CreateItemResult_t { m_nPublishedFileId = new PublishedFileId_t(id) });
        }
        public static SteamAPICall_t DeleteItem(PublishedFileId_t item)
        {
            if (Directory.Exists(Item(item.m_PublishedFileId))) Directory.Delete(Item(item.m_PublishedFileId), true);
            return Llamada(null);
        }
        public static uint GetNumSubscribedItems() => (uint)Items().Count;
        public static uint GetSubscribedItems(PublishedFileId_t[] items, uint max)
        {
            List<ulong> ids = Items();
            uint n = (uint)Math.Min(Math.Min(max, items.Length), ids.Count);
            for (int i = 0; i < n; i++) items[i] = new PublishedFileId_t(ids[i]);
            return n;
        }
        /// <summary>
        /// largo is ignored, so the path is never cut to that length as Steam does.
        /// </summary>
        public static bool GetItemInstallInfo(PublishedFileId_t item, out ulong tamanio, out string carpeta, uint largo, out uint fecha)
        {
            carpeta = Item(item.m_PublishedFileId);
            bool hay = Directory.Exists(carpeta);
            tamanio = hay ? (ulong)new DirectoryInfo(carpeta).EnumerateFiles("*", SearchOption.AllDirectories).Sum(f => f.Length) : 0;
            fecha = hay ? (uint)new DateTimeOffset(Directory.GetLastWriteTimeUtc(carpeta)).ToUnixTimeSeconds() : 0;
            return hay;
        }

        public static UGCUpdateHandle_t StartItemUpdate(AppId_t app, PublishedFileId_t item)
        {
            pendientes[item.m_PublishedFileId] = new Dictionary<string, string>();
            return new UGCUpdateHandle_t { m_UGCUpdateHandle = item.m_PublishedFileId };
        }
        static bool Poner(UGCUpdateHandle_t h, string clave, string valor)
        {
            if (!pendientes.TryGetValue(h.m_UGCUpdateHandle, out var p)) return false;
            p[clave] = valor;
            return true;
        }
        public static bool SetItemTitle(UGCUpdateHandle_t h, string v) => Poner(h, "title", v);
        public static bool SetItemDescription(UGCUpdateHandle_t h, string v) => Poner(h, "description", v);
        public static bool SetItemContent(UGCUpdateHandle_t h, string carpeta) => Poner(h, "content", carpeta);
        public static bool SetItemPreview(UGCUpdateHandle_t h, string archivo) => Poner(h, "preview", archivo);
        public static bool SetItemVisibility(UGCUpdateHandle_t h, ERemoteStoragePublishedFileVisibility v) => Poner(h, "visibility", v.ToString());

        static EResult proximoEnvio = EResult.k_EResultOK;
        /// <summary>For a test's own use only: the next upload fails with this result and uploads nothing (a full Steam Cloud gives k_EResultLimitExceeded).</summary>
        public static void FallarProximoEnvioDePrueba(EResult r) => proximoEnvio = r;

        /// <summary>Uploads the item: its content folder's files, and its title as title.txt; the result tells whether it did (an unknown item is k_EResultFileNotFound).</summary>
        public static SteamAPICall_t SubmitItemUpdate(UGCUpdateHandle_t h, string nota)
        {
            // Only title and content are used; the note, description, preview and visibility are
            // dropped, though Steam stores them.
            ulong id = h.m_UGCUpdateHandle;
            string destino = Item(id);
            EResult r = proximoEnvio;
            proximoEnvio = EResult.k_EResultOK;
            if (!pendientes.Remove(id, out var p) || !Directory.Exists(destino)) r = EResult.k_EResultFileNotFound;
            if (r == EResult.k_EResultOK)
            {
                if (p.TryGetValue("content", out string fuente) && Directory.Exists(fuente))
                    foreach (string a in Directory.GetFiles(fuente, "*", SearchOption.AllDirectories))
                    {
                        string d = Path.Combine(destino, Path.GetRelativePath(fuente, a));
                        Directory.CreateDirectory(Path.GetDirectoryName(d));
                        File.Copy(a, d, true);
                    }
                if (p.TryGetValue("title", out string titulo)) File.WriteAllText(Path.Combine(destino, "title.txt"), titulo);
            }
            return Llamada(new SubmitItemUpdateResult_t { m_eResult = r });
        }
    }
}
