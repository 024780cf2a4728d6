/*
 * Harmony patches on the pickup picker panel. Panels that TradeMenu.IsOurPanel accepts are handed
 * to TradeMenu before and after SetPickupOptions, and after each button update. A getter postfix
 * also makes a body count as a boss while it is the body held in VoidReflectPatch.shielding.
 */
using System;

using HarmonyLib;

using RoR2;
using RoR2.UI;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

namespace NewtsBargain;

[HarmonyPatch(typeof(RoR2.UI.PickupPickerPanel), "UpdateButtonUI")]
internal static class TradeMenuButtonPatch
{
    private static void Postfix(RoR2.UI.PickupPickerPanel __instance, int __0)
    {
        // __0 is the patched method's first argument and is passed to Button unchanged. Exceptions
        // are logged so the panel update still completes.
        try { if (TradeMenu.IsOurPanel(__instance)) TradeMenu.Button(__instance, __0); }
        catch (System.Exception e) { Plugin.Log.LogError(e); }
    }
}

[HarmonyPatch(typeof(CharacterBody), "get_isBoss")]
internal static class BossShieldPatch
{
    private static void Postfix(CharacterBody __instance, ref bool __result)
    {
        // Only turns false into true, so a real boss never loses its flag.
        if (VoidReflectPatch.shielding != null && !__result && VoidReflectPatch.shielding.body == __instance)
            __result = true;
    }
}

[HarmonyPatch(typeof(PickupPickerPanel))]
[HarmonyPatch("SetPickupOptions")]
internal static class TradeMenuPaintPatch
{
    private static void Prefix(PickupPickerPanel __instance)
    {
        try { if (TradeMenu.IsOurPanel(__instance)) TradeMenu.BeforeSetup(__instance); }
        catch (Exception e) { Plugin.Log.LogError(e); }
    }
    private static void Postfix(PickupPickerPanel __instance)
    {
        try { if (TradeMenu.IsOurPanel(__instance)) TradeMenu.PaintPanel(__instance); }
        catch (Exception e) { Plugin.Log.LogError(e); }
    }
}
