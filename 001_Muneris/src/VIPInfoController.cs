/*
 * Fills the VIP info dialog from one VIPData: the wrapped description, thumbnail, name, and up to
 * five stat bars. Each check method shows its bar only when the stat differs from its neutral
 * value. Shown bars stack into the genInfoPos slots in call order: tips first, then exp, customer
 * frequency, eating speed and refill quantity. currentPlacePos is reset on each call and advanced
 * by every shown bar, so genInfoPos needs one slot for each bar that can appear at the same time.
 */
using UnityEngine;

public class VIPInfoController : MonoBehaviour {
    public TextMesh descirptionText;
    public Renderer vipIcon;
    public TextMesh vipName;

    public GameObject expBar;
    public GameObject tipsBar;
    public GameObject customerFreqBar;
    public GameObject refillFoodBar;
    public GameObject eatingSpeedBar;

    public Material increaseMat;
    public Material decreaseMat;

    public GameObject[] genInfoPos;
    /// <summary>
    /// Next free slot in genInfoPos, shared by the check methods within one initVIPInfo call.
    /// </summary>
    private int currentPlacePos;

    public void initVIPInfo(VIPData vd) {
        currentPlacePos = 0;
        GameController.ShowManagePanel(GameDialogPanelType.VIPInfoDialog);

        descirptionText.text = TextUtils.WordWrap(vd.description, 30);
        vipIcon.material.mainTexture = (Texture2D)Resources.Load(vd.thumbnailPath);
        vipName.text = vd.vipName;

        checkTips(vd);
        checkExp(vd);
        checkCustomerGenFreq(vd);
        checkCustomerUseProductTime(vd);
        checkQuantity(vd);
    }

    private void checkTips(VIPData vd) {
        // Zero or negative tips hide the bar and leave the slot free for the next bar.
        if (vd.productBuyTips > 0) {
            tipsBar.SetActiveRecursively(true);
            VIPInfoDisplay vid = tipsBar.GetComponent<VIPInfoDisplay>();
            vid.theDisplayValueText.text = "+" + vd.productBuyTips;

            tipsBar.transform.position = genInfoPos[currentPlacePos].transform.position;
            currentPlacePos++;
        }
        else {
            tipsBar.SetActiveRecursively(false);
        }
    }

    private void checkExp(VIPData vd) {
        if (vd.expReward > 0) {
            expBar.SetActiveRecursively(true);
            VIPInfoDisplay vid = expBar.GetComponent<VIPInfoDisplay>();
            vid.theDisplayValueText.text = vd.expReward.ToString();

            expBar.transform.position = genInfoPos[currentPlacePos].transform.position;
            currentPlacePos++;
        }
        else {
            expBar.SetActiveRecursively(false);
        }
    }

    private void checkCustomerGenFreq(VIPData vd) {
        // A multiplier above 1 is shown as an increase: 1.25 gives +25%.
        if (vd.customerGenerationFreqMultiplier > 1.0f) {
            customerFreqBar.SetActiveRecursively(true);
            VIPInfoDisplay vid = customerFreqBar.GetComponent<VIPInfoDisplay>();
            Renderer r = vid.theDisplayValueText.GetComponent<Renderer>();
            r.material = increaseMat;

            int percentageValue = (int)Mathf.Round((vd.customerGenerationFreqMultiplier - 1.0f) * 100.0f);
            vid.theDisplayValueText.text = "+" + percentageValue.ToString() + "%";

            customerFreqBar.transform.position = genInfoPos[currentPlacePos].transform.position;
            currentPlacePos++;
        }
        else if (vd.customerGenerationFreqMultiplier < 0) {
            customerFreqBar.SetActiveRecursively(true);
            VIPInfoDisplay vid = customerFreqBar.GetComponent<VIPInfoDisplay>();
            Renderer r = vid.theDisplayValueText.GetComponent<Renderer>();
            r.material = decreaseMat;
            vid.theDisplayValueText.text = "-100%";

            customerFreqBar.transform.position = genInfoPos[currentPlacePos].transform.position;
            currentPlacePos++;
        }
        else {
            customerFreqBar.SetActiveRecursively(false);
        }


    }

    private void checkCustomerUseProductTime(VIPData vd) {
        // A shorter use time counts as an increase: 0.8 gives +20%.
        if (vd.customerUseProductTimeMutliplier < 1.0f) {
            eatingSpeedBar.SetActiveRecursively(true);
            VIPInfoDisplay vid = eatingSpeedBar.GetComponent<VIPInfoDisplay>();
            Renderer r = vid.theDisplayValueText.GetComponent<Renderer>();
            r.material = increaseMat;

            int percentageValue = (int)Mathf.Round((1.0f - vd.customerUseProductTimeMutliplier) * 100.0f);
            vid.theDisplayValueText.text = "+" + percentageValue.ToString() + "%";

            eatingSpeedBar.transform.position = genInfoPos[currentPlacePos].transform.position;
            currentPlacePos++;
        }
        else if (vd.customerUseProductTimeMutliplier > 1.0f) {
            eatingSpeedBar.SetActiveRecursively(true);
            VIPInfoDisplay vid = eatingSpeedBar.GetComponent<VIPInfoDisplay>();
            Renderer r = vid.theDisplayValueText.GetComponent<Renderer>();
            r.material = decreaseMat;

            int percentageValue = (int)Mathf.Round((vd.customerUseProductTimeMutliplier - 1.0f) * 100.0f);
            vid.theDisplayValueText.text = "-" + percentageValue.ToString() + "%";

            eatingSpeedBar.transform.position = genInfoPos[currentPlacePos].transform.position;
            currentPlacePos++;
        }
        else if (vd.customerUseProductTimeMutliplier == 1.0f) {
            eatingSpeedBar.SetActiveRecursively(false);
        }
    }

    private void checkQuantity(VIPData vd) {
        // Only increases are shown, with 1.5 giving +50%; 1.0 or lower hides the bar. The text
        // material is not set here.
        if (vd.productPoolQuantityMultiplier > 1.0f) {
            refillFoodBar.SetActiveRecursively(true);
            VIPInfoDisplay vid = refillFoodBar.GetComponent<VIPInfoDisplay>();
            int percentageValue = (int)Mathf.Round((vd.productPoolQuantityMultiplier - 1.0f) * 100.0f);
            vid.theDisplayValueText.text = "+" + percentageValue + "%";

            refillFoodBar.transform.position = genInfoPos[currentPlacePos].transform.position;
            currentPlacePos++;
        }
        else {
            refillFoodBar.SetActiveRecursively(false);
        }
    }

    public void closeVIPInfo() {
        GameController.CloseManagePanel(GameDialogPanelType.VIPInfoDialog);
    }
}
