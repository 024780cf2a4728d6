/*
 * Before each write to networked health, the server raises Newt's new value to at least 1, so no
 * damage can bring him to zero.
 */
using HarmonyLib;
using RoR2;
using RoR2.UI;
using UnityEngine;
using UnityEngine.Networking;
using TMPro;

namespace NewtsBargain {
    // Newt mustnt die.
    [HarmonyPatch(typeof(HealthComponent), nameof(HealthComponent.Networkhealth), MethodType.Setter)]
    internal static class NewtHealthFloorPatch {
        static void Prefix(HealthComponent __instance, ref float value) {
            if (value < 1f && NetworkServer.active && Unkillable.IsNewt(__instance)) {
                value = 1f;
            }
        }
    }
}
