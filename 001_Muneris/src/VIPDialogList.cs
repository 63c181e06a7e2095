/*
 * Deserialized list entry holding one VIP ID, whose value is used as a VIPDatas key.
 */
using UnityEngine;

public class VIPDialogList {
    public string vipID;
}
