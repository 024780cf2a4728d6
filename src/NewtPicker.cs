/*
 * LoreLine pairs a voice line with an optional dlc string and a needsArtificerFree flag.
 * NewtPickerJanitor destroys its own object on the server after 120 seconds, once the scene is no
 * longer the bazaar, or once the picker is opened and its prompt has no participant master.
 */
using System;

using BepInEx.Logging;

using HarmonyLib;

using RoR2;

using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Object = UnityEngine.Object;

using RoR2.UI;

using TMPro;

namespace NewtsBargain;

internal struct LoreLine
{
    public Line line;
    public string dlc;
    public bool needsArtificerFree;
    public LoreLine(Line line, string dlc = null, bool needsArtificerFree = false)
        => (this.line, this.dlc, this.needsArtificerFree) = (line, dlc, needsArtificerFree);
}

public class NewtPickerJanitor : UnityEngine.MonoBehaviour
{
    internal bool opened;
    private float age;
    private NetworkUIPromptController prompt;
    private void Awake() => prompt = GetComponent<NetworkUIPromptController>();
    private void FixedUpdate()
    {
        if (!NetworkServer.active) return;
        age += Time.fixedDeltaTime;
        // age counts from the object's first server FixedUpdate, not from when opened was set.
        bool userGone = (opened && age > 0.5f) && prompt && !prompt.currentParticipantMaster;
        if (userGone || age > 120f || !NewtEvents.IsBazaar())
            NetworkServer.Destroy(gameObject);
    }
}
