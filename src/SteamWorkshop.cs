/*
 * Publishes a local mod folder to the Steam Workshop through the Steamworks SteamUGC API.
 * SubmitToWorkshop checks that Steam is initialized, writes title.txt, and validates preview.png.
 * It then looks for nombreMod among the names known to the SteamWorkshopDownload component on the
 * same GameObject. If no match is found, it creates a new item asynchronously and continues in
 * OnCreateItem. Otherwise it updates the found id in OnCreateUpdateItem. Both paths stage title,
 * description, content from pathSource and the preview on an update handle, submit it, and hand
 * the result to OnSubmitItem, which shows a message that FixedUpdate hides about five seconds
 * later.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Steamworks;
using TMPro;

public class SteamWorkshop : MonoBehaviour
{
    // Steam app id of the game (placeholder)
    private const uint SteamAppId = 0u;
    public InputField title;
    public InputField description;
    /// <summary>
    /// Call handle returned by CreateItem; it is bound to createCallRes so the result reaches the
    /// delegate built in SubmitToWorkshop.
    /// </summary>
    private SteamAPICall_t createItemCall;
    private CallResult<CreateItemResult_t> createCallRes;
    /// <summary>
    /// Call handle from SubmitItemUpdate; both upload paths bind it to submitCallRes.
    /// </summary>
    private SteamAPICall_t submitItemCall;
    private CallResult<SubmitItemUpdateResult_t> submitCallRes;
    /// <summary>
    /// Handle shared by the Set* calls and SubmitItemUpdate. Nothing staged on it is sent until the
    /// submit call.
    /// </summary>
    private UGCUpdateHandle_t updateHandle;
    private string path;
    public AudioSource click, negativeTone;
    public string previewImagePath;
    public Button findImageButton;
    private bool klikd, properImageSelected;
    protected string m_textPath;
    public Animator animationBoi;
    public string descripcionMod;
    public string nombreMod;
    public string pathSource;
    /// <summary>
    /// Realtime deadline for hiding the message panels; Mathf.Infinity means nothing is pending.
    /// Its default of 0 makes the first FixedUpdate hide both panels and set it to Infinity.
    /// </summary>
    public float cuandoEliminaMG;
    public GameObject mensajeError, mensajeExito;
    /// <summary>
    /// True when a subscribed item's name equals nombreMod. Its only effect here is choosing the
    /// change note on submit.
    /// </summary>
    public bool existe;
    /// <summary>
    /// Published file id found by TengoEsteModCual; 0 means no existing mod, which selects the
    /// create path.
    /// </summary>
    public ulong elMod;
    [SerializeField] protected Texture2D m_directoryImage, m_fileImage;
    // Start is called before the first frame update
    void Start()
    {
        klikd = false;
        existe = false;
        // Created once here and reused by both upload paths through Set, so Start must run before
        // any submission.
        submitCallRes = CallResult<SubmitItemUpdateResult_t>.Create(OnSubmitItem);
    }
    public void TaskOnClick()
    {
        klikd = true;
        click.Play();
    }
    protected void OnGUI()
    {
    }
    protected void OnGUIMain()
    {
        GUILayout.BeginHorizontal(new GUILayoutOption[0]);
        GUILayout.FlexibleSpace();
        if (klikd)
        {
            GUILayout.ExpandWidth(false);
        }
        klikd = false;
        GUILayout.EndHorizontal();
    }
    public string PreviewMuyGrande(string path)
    {
        m_textPath = path;
        // Limit is in bytes: a 1,200,000-byte file returns the error, while exactly 1,000,000
        // passes. An empty string means acceptable. SubmitToWorkshop checks that the file exists
        // before calling this.
        if (new FileInfo(path).Length > 1000000L)
        {
            return "ERROR: Preview image can not be over 1MB";
        }
        return "";
    }
    public void SubmitToWorkshop(string nomFolder)
    {
        bool bio;
        path = Application.streamingAssetsPath + "/" + nombreMod;

        if (SteamManager.Initialized)
        {
            // Written before the preview checks, so title.txt exists even when the upload stops on
            // a missing or oversized preview.
            System.IO.File.WriteAllText(nomFolder + "/title.txt", nombreMod);
            if (!System.IO.File.Exists(nomFolder + "/preview.png"))
            {
                ErrorCargarMod(SpiffyBit.Localization.Localization.Get("703"));
                return;
            }
            string text = PreviewMuyGrande(nomFolder + "/preview.png");
            if (text.Length > 0)
            {
                ErrorCargarMod(text);
                return;
            }
            // Captured by the delegate below and passed as OnCreateItem's bIOFailure argument.
            bio = false;

            elMod = TengoEsteModCual(nombreMod);
            
            if (elMod==0)
            {
                // CreateItem returns at once. The delegate runs later, when Steam reports the
                // result for this call handle.
                createItemCall = SteamUGC.CreateItem(SteamUtils.GetAppID(), EWorkshopFileType.k_EWorkshopFileTypeCommunity);

                createCallRes = CallResult<CreateItemResult_t>.Create(delegate (CreateItemResult_t handle, bool fail)
                {
                    if (fail)
                    {
                        print("Failed to create a new workshop item: ");
                        ErrorCargarMod(SpiffyBit.Localization.Localization.Get("703"));
                        return;
                    }

                    OnCreateItem(handle, bio);
                });
                createCallRes.Set(createItemCall, null);
            }
            else
            {
                OnCreateUpdateItem();
            }
        }
        else
        {
            print("no está inicializado");
        }

    }
    public bool TengoEsteMod(string cual)
    {
        foreach (var modace in GetComponent<SteamWorkshopDownload>().modNombreID)
        {
            // Compares against the nombreMod field, not the cual argument.
            if (modace.Value == nombreMod)
            {
                print("Wn, el " + modace + " ya lo subiste y te suscribiste (" + nombreMod + ")");
                print("x " + existe);
                return true;
            }
        }
        return false;
    }
    public ulong TengoEsteModCual(string cual)
    {
        ulong nomoles = 0;
        foreach (var modace in GetComponent<SteamWorkshopDownload>().modNombreID)
        {
            if (modace.Value == nombreMod)
            {
                print("Wn, el " + modace + " ya lo subiste y te suscribiste (" + nombreMod + ")");

                print("x " + existe);

                string idMod = modace.Key.ToString();
                // TryParse leaves nomoles at 0 when parsing fails, which callers read the same as
                // no match.
                UInt64.TryParse(idMod, out nomoles);
                return nomoles;
            }
        }
        return nomoles;
    }
    private void OnCreateItem(CreateItemResult_t pCallback, bool bIOFailure)
    {
        existe = false;
        if (!pCallback.m_bUserNeedsToAcceptWorkshopLegalAgreement)
        {
            
            // If a subscribed item already carries this name, the item just created is deleted and
            // the existing id is used instead, so the update below lands on the older item.
            uint numSubs = SteamUGC.GetNumSubscribedItems();
            if (numSubs > 0)
            {
                var subbedItems = new PublishedFileId_t[numSubs];
                SteamUGC.GetSubscribedItems(subbedItems, numSubs);

                foreach (PublishedFileId_t item in subbedItems)
                {
                    if (GetComponent<SteamWorkshopDownload>().modNombreID[item] == nombreMod)
                    {
                        existe = true;
                        SteamUGC.DeleteItem(pCallback.m_nPublishedFileId);
                        pCallback.m_nPublishedFileId = item;
                        break;
                    }
                }


            }
            
            
            // Only the Set* calls and the submit use this handle; SetItemContent uploads the
            // pathSource folder, and the preview is read from that folder too.
            updateHandle = SteamUGC.StartItemUpdate(new AppId_t(SteamAppId), pCallback.m_nPublishedFileId);
            SteamUGC.SetItemTitle(updateHandle, nombreMod);
            SteamUGC.SetItemDescription(updateHandle, descripcionMod);
            SteamUGC.SetItemContent(updateHandle, pathSource);
            SteamUGC.SetItemPreview(updateHandle, pathSource + "/preview.png");
            SteamUGC.SetItemVisibility(updateHandle, ERemoteStoragePublishedFileVisibility.k_ERemoteStoragePublishedFileVisibilityPublic);

            if (!existe)
            {
                submitItemCall = SteamUGC.SubmitItemUpdate(updateHandle, "New workshop item");
            }
            else
            {
                submitItemCall = SteamUGC.SubmitItemUpdate(updateHandle, "Updated item");
            }

            

            // The page opens in the overlay and the browser before the submit result arrives, so
            // it may show the item before the upload completes.
            SteamFriends.ActivateGameOverlayToWebPage("steam://url/CommunityFilePage/" + pCallback.m_nPublishedFileId, EActivateGameOverlayToWebPageMode.k_EActivateGameOverlayToWebPageMode_Default);
            Application.OpenURL("https://steamcommunity.com/sharedfiles/filedetails/?id=" + pCallback.m_nPublishedFileId);
            submitCallRes.Set(submitItemCall);

        }
        else
        {
            print("cagamos");
            redirectToLegal();
        }
    }
    private void OnCreateUpdateItem()
    {
        existe = false;
        print("creando");

        PublishedFileId_t nomoles = new PublishedFileId_t(elMod);

        uint numSubs = SteamUGC.GetNumSubscribedItems();
        if (numSubs > 0)
        {
            var subbedItems = new PublishedFileId_t[numSubs];
            SteamUGC.GetSubscribedItems(subbedItems, numSubs);

            // This loop only sets existe to choose the change note; the item updated stays elMod.
            foreach (PublishedFileId_t item in subbedItems)
            {
                print(GetComponent<SteamWorkshopDownload>().modNombreID[item] + " == " + nombreMod);
                if (GetComponent<SteamWorkshopDownload>().modNombreID[item] == nombreMod)
                {
                    print("Wn, el " + item + " ya lo subiste y te suscribiste (" + nombreMod + ")");
                    existe = true;

                    print("x " + existe);
                    print(nomoles);
                    print(nomoles);
                    break;
                }
            }


        }


        updateHandle = SteamUGC.StartItemUpdate(new AppId_t(SteamAppId), nomoles);
        SteamUGC.SetItemTitle(updateHandle, nombreMod);
        SteamUGC.SetItemDescription(updateHandle, descripcionMod);
        SteamUGC.SetItemContent(updateHandle, pathSource);
        SteamUGC.SetItemPreview(updateHandle, pathSource + "/preview.png");
        SteamUGC.SetItemVisibility(updateHandle, ERemoteStoragePublishedFileVisibility.k_ERemoteStoragePublishedFileVisibilityPublic);

        if (!existe)
        {
            submitItemCall = SteamUGC.SubmitItemUpdate(updateHandle, "New workshop item");
        }
        else
        {
            submitItemCall = SteamUGC.SubmitItemUpdate(updateHandle, "Updated item");
        }
        SteamFriends.ActivateGameOverlayToWebPage("steam://url/CommunityFilePage/" + nomoles, EActivateGameOverlayToWebPageMode.k_EActivateGameOverlayToWebPageMode_Default);
        Application.OpenURL("https://steamcommunity.com/sharedfiles/filedetails/?id=" + nomoles);
        print("y " + existe);
        submitCallRes.Set(submitItemCall);

    }
    private void OnSubmitItem(SubmitItemUpdateResult_t pCallback, bool bIOFailure)
    {
        // Either an I/O failure or any result other than OK shows the same localized error.
        if (bIOFailure || pCallback.m_eResult != EResult.k_EResultOK)
        {
            ErrorCargarMod(SpiffyBit.Localization.Localization.Get("703"));
            return;
        }
        CargarModExito();
    }
    public void ErrorCargarMod(string quoi)
    {
        mensajeError.SetActive(true);
        mensajeError.transform.GetChild(0).GetComponent<TMP_Text>().text = quoi;
        // Uses realtime, so the five-second display is unaffected by Time.timeScale.
        cuandoEliminaMG = Time.realtimeSinceStartup + 5f;
    }
    public void CargarModExito()
    {
        mensajeExito.SetActive(true);
        cuandoEliminaMG = Time.realtimeSinceStartup + 5f;
    }
    private void FixedUpdate()
    {
        // Setting Infinity afterwards makes the hide happen once per message instead of every
        // fixed step.
        if(Time.realtimeSinceStartup > cuandoEliminaMG)
        {
            mensajeError.SetActive(false);
            mensajeExito.SetActive(false);
            cuandoEliminaMG = Mathf.Infinity;
        }
    }
    public void redirectToLegal()
    {
        SteamFriends.ActivateGameOverlayToWebPage("https://steamcommunity.com/sharedfiles/workshoplegalagreement", EActivateGameOverlayToWebPageMode.k_EActivateGameOverlayToWebPageMode_Default);
    }


}
