/*
 * Schedules VIP guest appearances and keeps a saved count of how often each VIP has appeared.
 * Awake picks a random start delay and loads the VIP definitions from XML. It then loads the save:
 * the versioned file if present, else the legacy file, else the bundled default. If that load
 * yields null, it falls back to the default and sets a corruption flag. canGenerateVIP gates
 * spawning on game state, a free chair, the saved next-VIP time, the start delay and the
 * simultaneous limit. genVIP counts the appearance, schedules and saves the next time, and on the
 * host's first sighting of a VIP runs a camera focus sequence that disableVIPSetting undoes.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;

public class VIPSystem : MonoBehaviour {
    public static string VIPDefaultSaveDataPath = "XML/DefaultVIPSaveData";
    public static string VIPDataPath = "XML/VIPData";

    public static VIPSaveData VIPSave;
    public static List<VIPData> VIPDatas = new List<VIPData>();

    //for vip view use
    public static bool IsVIPViewOn = false;
    /// <summary>
    /// canGenerateVIP blocks new VIPs while this many are listed in CurrentVIPDatasInEffect.
    /// </summary>
    public static int MaxSimultaneousVIP = 1;
    public static List<VIPData> CurrentVIPDatasInEffect = new List<VIPData>(); // which vip is on the view display.
    public TextMesh[] tm_vipNames;
    /// <summary>
    /// Bounds for the gap before the next VIP; setNextVIPTime rounds the random draw to an int
    /// before passing it to TimeManager.
    /// </summary>
    public float minIntervalToGenNextVIP = 5.0f;
    public float maxIntervalToGenNextVIP = 6.0f;
    /// <summary>
    /// Bounds for a one-off delay drawn in Awake and compared against Time.time since the game
    /// started.
    /// </summary>
    public float minAdditionalTimeToGenVIPFromStart = 15.0f;
    public float maxAdditionalTimeToGenVIPFromStart = 60.0f;
    private float _additionalTimeToGenVIPFromStart;
    public float focusHeight = 0.2f;
    /// <summary>
    /// Camera orbit distance and angles captured before the focus sequence; disableVIPSetting
    /// restores them.
    /// </summary>
    private float _camDistBeforeVIP;
    private float _camXBeforeVIP;
    private float _camYBeforeVIP;
    public Transform focusCam;

    /// <summary>
    /// Clears the in-effect list and the view flag; the save is left untouched.
    /// </summary>
    public static void Reset() {
        CurrentVIPDatasInEffect = new List<VIPData>();
        IsVIPViewOn = false;
    }

    private void Awake() {
        _additionalTimeToGenVIPFromStart = Random.Range(minAdditionalTimeToGenVIPFromStart, maxAdditionalTimeToGenVIPFromStart);

        // Replaces the static list on each Awake; GetRandomVIPData draws from this list.
        VIPDatas = GameSerializer.DeserializeObject2<List<VIPData>>(((TextAsset)Resources.Load(VIPDataPath)).text);
        init();
    }

    public static bool DidVIPEverAppear(string filePath) {
        // True once a VIP has an appearance entry, which increaseVIPAppearanceNum adds before any
        // count is read. The selection dialog uses this to unlock thumbnails.
        return VIPSave.numAppearances != null && VIPSave.numAppearances.ContainsKey(filePath) ? true : false;
    }

    private void init() {
        // Load order: the versioned save, then the legacy VIPSave.xml only if no versioned file
        // exists. With neither file, the bundled default is loaded and written out as the
        // versioned file.
        if (File.Exists(CrossPlatformManager.DocumentRoot() + "VIPSave_versioned.xml")) {
            VIPSave = ServerSyncController.GetInstanceFromVersionedSave <VIPSaveData>("VIPSave_versioned.xml");
        }
        else if (!File.Exists(CrossPlatformManager.DocumentRoot() + "VIPSave.xml")) {
            VIPSave = GameSerializer.DeserializeObject2<VIPSaveData>(((TextAsset)Resources.Load(VIPDefaultSaveDataPath)).text);
            GameSerializer.SerializeObject<VIPSaveData>(VIPSave, CrossPlatformManager.DocumentRoot() + "VIPSave_versioned.xml", true);
        }
        else {
            VIPSave = GameSerializer.DeserializeObject<VIPSaveData>(CrossPlatformManager.DocumentRoot() + "VIPSave.xml", true, true);
        }

        // checks data corruption, if so replenish data
        if (VIPSave == null) {
            // Handles a null result from any of the three loads: it flags critical corruption,
            // marks the versioned save dirty for server sync, and rewrites that save from the
            // default.
            GameData.IsCriticalDataCorrupted = true;

            ServerSyncController.MarkVersionedSaveAsDirty("VIPSave_versioned.xml");

            VIPSave = GameSerializer.DeserializeObject2<VIPSaveData>(((TextAsset)Resources.Load(VIPDefaultSaveDataPath)).text);
            GameSerializer.SerializeObject<VIPSaveData>(VIPSave, CrossPlatformManager.DocumentRoot() + "VIPSave_versioned.xml", true);

            FlurryController.LogEvent("Data Recovery", "Data Type", "VIPSave");
            Debug.LogWarning("Data Recovery: VIPSave");
        }
    }

    /// <summary>
    /// Only guests with unlockedLevel at or below playerLevel qualify. Returns null when none
    /// qualify.
    /// </summary>
    public static VIPData GetRandomVIPData(int playerLevel) {
        List<VIPData> availableVips = new List<VIPData>();

        foreach (VIPData data in VIPDatas) {
            if (data.unlockedLevel <= playerLevel)
                availableVips.Add(data);
        }

        if (availableVips.Count > 0) {
            // The int overload of Random.Range excludes the maximum, so every qualifying VIP is
            // equally likely.
            return availableVips[Random.Range(0, availableVips.Count)];
        }

        return null;
    }

    public bool canGenerateVIP() {
        // All five conditions must hold, so no VIP appears before the start delay even when the
        // saved next time has passed.
        return GameController.State == GameState.Normal &&
                    Store.CurrentStore.availableChairs.Count > 0 &&
                    TimeManager.GetRemainingTime(VIPSave.nextVIPTime) <= 0 &&
                    Time.time > _additionalTimeToGenVIPFromStart &&
                    CurrentVIPDatasInEffect.Count < MaxSimultaneousVIP;
    }

    public void genVIP(Transform vip, VIPData vipData) {
        TutorSystem.ShowGameTips(TipsType.VIPAppearance);

        // The count is raised before enableVIPSetting starts, so a first appearance reads exactly
        // 1 there; both this step and setNextVIPTime save the file.
        increaseVIPAppearanceNum(vipData);
        setNextVIPTime();
        StartCoroutine(enableVIPSetting(vip, vipData));
        CurrentVIPDatasInEffect.Add(vipData);

        if (OnVIPAppeared != null)
            OnVIPAppeared();
    }

    public void removeVIP(VIPData vip) {
        disableVIPSetting();
        CurrentVIPDatasInEffect.Remove(vip);

        if (OnVIPDisappeared != null)
            OnVIPDisappeared();
    }

    private void setNextVIPTime() {
        // Example: bounds 5 and 6 may draw 5.4, which rounds to 5.
        VIPSave.nextVIPTime = TimeManager.GetTargetDateTime((int)Mathf.Round(Random.Range(minIntervalToGenNextVIP, maxIntervalToGenNextVIP)));

        GameSerializer.SerializeObject<VIPSaveData>(VIPSave, CrossPlatformManager.DocumentRoot() + "VIPSave_versioned.xml", true);
    }

    private void increaseVIPAppearanceNum(VIPData vip) {
        if (VIPSave.numAppearances == null)
            VIPSave.numAppearances = new SerializableDictionary<string, int>();
        // A first appearance adds the key at 0, so the increment below gives 1.
        if (!VIPSave.numAppearances.ContainsKey(vip.assetPath))
            VIPSave.numAppearances.Add(vip.assetPath, 0);
        int numAppearance;
        numAppearance = VIPSave.numAppearances[vip.assetPath];

        VIPSave.numAppearances[vip.assetPath] = ++numAppearance;

        GameSerializer.SerializeObject<VIPSaveData>(VIPSave, CrossPlatformManager.DocumentRoot() + "VIPSave_versioned.xml", true);
    }


    IEnumerator enableVIPSetting(Transform vip, VIPData vipData) {
        // Non-host players and repeat appearances skip the whole camera sequence.
        if (GameData.IsHostPlayer) {
            // display vip if first time
            if (DidVIPEverAppear(vipData.assetPath) && VIPSave.numAppearances[vipData.assetPath] == 1) {
                IsVIPViewOn = true;
                GameController.GetInstance().gameView.showNormalGamePanels(false);
                GameController.GetInstance().gameView.showVIPTAlert(true);
                // Camera-edit saving stays off during the sequence until disableVIPSetting turns
                // it back on.
                FreeCamController.SaveAfterEdit = false;
                // Captured before reset so disableVIPSetting can restore the player's previous
                // view.
                _camDistBeforeVIP = GameController.GetInstance().touchOrbit.distance;
                _camXBeforeVIP = GameController.GetInstance().touchOrbit.x;
                _camYBeforeVIP = GameController.GetInstance().touchOrbit.y;

                TouchOrbit.NavigationSpeedScaler = 0.3f;
                GameController.GetInstance().touchOrbit.reset();
                GameController.GetInstance().touchOrbit.setDistance(4.9f);
                TouchLocalMovement panAgent = GameController.GetInstance().touchOrbit.cameraPanAgent;
                // The pan agent follows focusCam, which is parented to the VIP at focusHeight so
                // the camera tracks the VIP as it moves.
                panAgent.setReferenceDestination(focusCam);
                focusCam.parent = vip;
                focusCam.localPosition = new Vector3(0.0f, focusHeight, 0.0f);

                // Timeline: 5 seconds focused at reduced navigation speed, then the name appears,
                // then the OK button 3 seconds later.
                yield return new WaitForSeconds(5);

                TouchOrbit.NavigationSpeedScaler = 1.0f;

                foreach (TextMesh tm in tm_vipNames) {
                    tm.text = vipData.vipName;
                }

                GameController.GetInstance().gameView.showVIPName(true);

                yield return new WaitForSeconds(3);

                GameController.GetInstance().gameView.showVIPOKBtn(true);
            }
        }
    }

    public void disableVIPSetting() {
        if (IsVIPViewOn) {
            IsVIPViewOn = false;
            // removeVIP calls this before removing the VIP, so entry 0 is still in the list here;
            // with MaxSimultaneousVIP at 1 it is the only entry.
            VIPData tmpVIP = CurrentVIPDatasInEffect[0];
            // Repeats the first-appearance test so that only a sequence enableVIPSetting would
            // have started gets undone.
            if (DidVIPEverAppear(tmpVIP.assetPath) && VIPSave.numAppearances[tmpVIP.assetPath] == 1) {
                if (GameController.State == GameState.Normal) {
                    GameController.EnableCamInteraction(true);
                }
                FreeCamController.SaveAfterEdit = true;
                focusCam.localPosition = new Vector3(0, 0, 0);
                focusCam.parent = null;
                GameController.GetInstance().touchOrbit.cameraPanAgent.setReferenceDestination(null);
                GameController.GetInstance().gameView.showVIPName(false);
                GameController.GetInstance().gameView.showVIPOKBtn(false);
                GameController.GetInstance().gameView.showVIPTAlert(false);
                // In photo mode, the saved camera values and the normal panels are not restored.
                if (!GameController.IsInPhotoMode) {

                    GameController.GetInstance().touchOrbit.setDistance(_camDistBeforeVIP);
                    GameController.GetInstance().touchOrbit.x = _camXBeforeVIP;
                    GameController.GetInstance().touchOrbit.y = _camYBeforeVIP;

                    GameController.GetInstance().gameView.showNormalGamePanels(true);
                }
            }
        }
    }
    /// <summary>
    /// Raised after genVIP or removeVIP has updated the in-effect list.
    /// </summary>
    public static event System.Action OnVIPAppeared;
    public static event System.Action OnVIPDisappeared;

    void onTimeScaleUpdate(float v) {
        Time.timeScale = v;
    }
}
