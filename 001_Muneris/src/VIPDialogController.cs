/*
 * Runs the paged VIP selection dialog and hands off to the info dialog. Awake keeps a single
 * instance. It then loads the VIP list and VIP data from XML into static collections, but only on
 * the first Awake, because the guard flag is static. Opening the dialog rebuilds the
 * page-indicator icons and fills each selection button from the current page's slice of the list.
 * VIPs that VIPSystem has seen get a thumbnail; the rest get a lock. The page arrows are then
 * shown or hidden. Button presses arrive through clickedBtn and clickedSelectionBtn.
 */
using UnityEngine;
using System.Collections.Generic;

public class VIPDialogController : MonoBehaviour {
    public VIPInfoController vipInfoController;

    public GameObject vipSelectionDialog;
    public GameObject vipInfoDialog;
    
    /// <summary>
    /// Static, so every later controller instance skips XML loading in initXML, even after this one
    /// is destroyed.
    /// </summary>
    private static bool _IsInited = false;
    public static VIPDialogController _Instance;
    
    public GameObject prevPageBtn;
    public GameObject nextPageBtn;
    public GameObject[] vipSelectionBtn;

    public GameObject displayPageIcon;
    public GameObject displaySelectPageIcon;
    public GameObject displayBar;

    public Material tranMat;
    public Material vipMat;

    public int currentPage;
    public static int numOfVIPPage;
    /// <summary>
    /// Horizontal spacing between page-indicator icons, in the display bar's local units.
    /// </summary>
    private float btnDistance = 0.03f;

    /// <summary>
    /// Ordered VIP IDs; the index order decides which page and which slot each VIP lands on.
    /// </summary>
    public static List<VIPDialogList> VIPDialogList = new List<VIPDialogList>();
    public static Dictionary<string, VIPData> VIPDatas = new Dictionary<string, VIPData>();
    public static SerializableDictionary<string, bool> VIPUnlockStats = new SerializableDictionary<string, bool>();

    public void Awake() {
        // A duplicate destroys its own GameObject at once and returns before touching _Instance or
        // loading XML.
        if (FindObjectsOfType(typeof(VIPDialogController)).Length > 1) {
            Debug.LogWarning("More than 1 VIPDialog Controller");
            DestroyImmediate(this.gameObject);
            return;
        }
        else {
            _Instance = this;
        }

        initXML();
        _IsInited = true;
    }

    public void initXML() {
        if (_IsInited)
            return;

        TextAsset xml = (TextAsset)Resources.Load("XML/VIPDialogListData");
        VIPDialogList = new List<VIPDialogList>(GameSerializer.DeserializeObject2<VIPDialogList[]>(xml.text));
        // Example: 13 list entries and 6 buttons give ceil(13/6) = 3 pages.
        numOfVIPPage = (int)Mathf.Ceil((float)VIPDialogList.Count / (float)vipSelectionBtn.Length);


        xml = (TextAsset)Resources.Load("XML/VIPData");
        List<VIPData> vipdatas = new List<VIPData>(GameSerializer.DeserializeObject2<VIPData[]>(xml.text));
        for (int i = 0; i < vipdatas.Count; i++) {
            // Keyed by assetPath, and a repeated path keeps the first entry. updateVIPBtn looks
            // entries up by the list's vipID, so each vipID must match an assetPath or the lookup
            // throws.
            if (!VIPDatas.ContainsKey(vipdatas[i].assetPath)) {
                VIPDatas.Add(vipdatas[i].assetPath, vipdatas[i]);
            }
        }
    }

    /// <summary>
    /// Static entry point that resets to the first page before opening; it needs an earlier Awake
    /// to have set _Instance.
    /// </summary>
    public static void InitVipDialog() {
        _Instance.currentPage = 0;
        _Instance.OpenVIPDialog();
    }

    public void OpenVIPDialog() {
        GameController.ShowManagePanel(GameDialogPanelType.VIPSelectionDialog);
        _Instance.updateVIPBtn();
    }

    public void updateVIPBtn() {
        createPageDisplay();

        for (int i = 0; i < vipSelectionBtn.Length; i++) {
            // Maps a slot to a list position: with 6 buttons, slot 2 on page 1 is entry 8. Slots
            // past the end of the list are hidden.
            int realIndex = i + (currentPage * vipSelectionBtn.Length);
            if (realIndex < VIPDialogList.Count) {
                vipSelectionBtn[i].SetActiveRecursively(true);
                VIPDialogSelectionBtn vdsb = vipSelectionBtn[i].GetComponent<VIPDialogSelectionBtn>();
                VIPData viewVipData = VIPDatas[VIPDialogList[realIndex].vipID];

                // Stores the asset path as the button's vipName; clickedSelectionBtn later uses it
                // as the VIPDatas key.
                vdsb.vipName = viewVipData.assetPath;

                if (VIPSystem.DidVIPEverAppear(viewVipData.assetPath)) {
                    vdsb.lockIcon.SetActiveRecursively(false);
                    vdsb.btnIcon.material = vipMat;
                    vdsb.btnIcon.material.mainTexture = ((Texture2D)Resources.Load(viewVipData.thumbnailPath));
                }
                else {
                    vdsb.lockIcon.SetActiveRecursively(true);
                    vdsb.btnIcon.material = tranMat;
                }
            }
            else {
                vipSelectionBtn[i].SetActiveRecursively(false);
            }
        }
        checkPage();
    }

    private void createPageDisplay() {
        // Offset of the first indicator icon; later icons step leftward by btnDistance. Example: 3
        // pages at 0.03 place icons at 0.045, 0.015 and -0.015.
        float firstIconPos = numOfVIPPage * btnDistance / 2;
        if (displayBar.transform.childCount > 0) {
            // Old icons are destroyed immediately, so they are gone before the new set is added
            // later in this call.
            DisplayPageIcon[] dpis = displayBar.GetComponentsInChildren<DisplayPageIcon>();
            for (int i = 0; i < dpis.Length; i++)
                DestroyImmediate(dpis[i].gameObject);
        }

        for (int i = 0; i < numOfVIPPage; i++) {
            GameObject icon;
            // The current page gets the highlighted icon; every other page gets the plain one.
            if (i == currentPage) {
                icon = displaySelectPageIcon;
            }
            else {
                icon = displayPageIcon;
            }

            GameObject temp = (GameObject)Instantiate(icon);
            temp.transform.parent = displayBar.transform;
            temp.transform.localPosition = new Vector3(firstIconPos - (i * btnDistance), displayBar.transform.localPosition.y, .5f);
        }
    }

    private void checkPage() {
        Debug.Log(currentPage + "       " + numOfVIPPage);
        // The next arrow hides on the last page and the previous arrow hides on the first, so a
        // single page hides both.
        if (currentPage == numOfVIPPage - 1) {
            nextPageBtn.SetActiveRecursively(false);
        }
        else {
            nextPageBtn.SetActiveRecursively(true);
        }

        if (currentPage > 0) {
            prevPageBtn.SetActiveRecursively(true);
        }
        else {
            prevPageBtn.SetActiveRecursively(false);
        }
    }

    public void turnNextPage() {
        // Clamped at both ends; the buttons and page display are rebuilt even when the page does
        // not change.
        if (currentPage != numOfVIPPage - 1) {
            currentPage++;
        }

        updateVIPBtn();
    }

    public void turnPrevPage() {
        if (currentPage > 0) {
            currentPage--;
        }

        updateVIPBtn();
    }

    public void closeVIPSelectionDialog() {
        GameController.CloseManagePanel(GameDialogPanelType.VIPSelectionDialog);
    }

    public void backMainMenu() {
        closeVIPSelectionDialog();
        MainMenuController.InitMainMenuPage();
    }

    /// <summary>
    /// Close buttons use the close sound: InfoPageClose returns to the selection dialog and
    /// SelectionPageClose goes back to the main menu. Any other type does nothing.
    /// </summary>
    public void clickedBtn(VIPDialogBtnType vdt) {
        switch (vdt) {
            case VIPDialogBtnType.NextPage:
                AudioController.PlayOneShot(AudioController.BUTTON_CLICKED);
                turnNextPage();
                break;
            case VIPDialogBtnType.PreviousPage:
                AudioController.PlayOneShot(AudioController.BUTTON_CLICKED);
                turnPrevPage();
                break;
            case VIPDialogBtnType.InfoPageClose:
                AudioController.PlayOneShot(AudioController.BUTTON_CLOSE);
                returnVIPSelectionDialog();
                break;
            case VIPDialogBtnType.SelectionPageClose:
                AudioController.PlayOneShot(AudioController.BUTTON_CLOSE);
                backMainMenu();
                break;
        }
    }

    public void returnVIPSelectionDialog() {
        closeVIPInfoDialog();
        OpenVIPDialog();
    }

    public void closeVIPInfoDialog() {
        vipInfoController.closeVIPInfo();
    }

    /// <summary>
    /// vipID is the asset path stored in updateVIPBtn. The selection dialog closes before the info
    /// dialog opens for that VIP.
    /// </summary>
    public void clickedSelectionBtn(string vipID) {
        closeVIPSelectionDialog();
        AudioController.PlayOneShot(AudioController.BUTTON_CLICKED);
        vipInfoController.initVIPInfo(VIPDatas[vipID]);
    }
}
