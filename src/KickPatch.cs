/*
 * Keeps LunarPortalOnUse out of normal drops and stops the shopkeeper from dying. After a lunar
 * chest rolls outside the bazaar, the chest may swap in that equipment. The drop lists are
 * stripped after BuildDropTable and before each RegenerateAll. The health component's Suicide,
 * TrueKill and Die are skipped for him. KickPatch remarks on Newt's kick and notes that he kicked
 * this stage.
 */
using System;
using System.Collections.Generic;

using BepInEx;

using EntityStates.NewtMonster;

using R2API;
using R2API.Networking;
using R2API.Networking.Interfaces;

using RoR2;

using UnityEngine;
using UnityEngine.Networking;

namespace NewtsBargain;

[HarmonyLib.HarmonyPatch(typeof(RoR2.ChestBehavior), nameof(RoR2.ChestBehavior.Roll))]
internal static class LunarPodPatch
{
    private static readonly System.Reflection.MethodInfo setPickup =
        HarmonyLib.AccessTools.PropertySetter(typeof(RoR2.ChestBehavior), "currentPickup");

    private static void Postfix(RoR2.ChestBehavior __instance)
    {
        try
        {
            // Acts only on the server, with LunarPods and OnlyFromNewt on and Everywhere off, and
            // only for objects whose name contains LunarChest.
            if (!NetworkServer.active || !Plugin.LunarPods.Value || !Plugin.OnlyFromNewt.Value
                || Plugin.Everywhere.Value || !__instance || __instance.gameObject.name.IndexOf("LunarChest", System.StringComparison.OrdinalIgnoreCase) < 0) return;
            var scene = RoR2.SceneCatalog.GetSceneDefForCurrentScene();
            if (!scene || scene.cachedName == "bazaar") return;
            var run = Run.instance;
            var equip = RoR2.EquipmentCatalog.FindEquipmentIndex(Plugin.ElegyName);
            if (!run || equip == RoR2.EquipmentIndex.None || !run.IsEquipmentAvailable(equip)) return;
            int pool = run.availableLunarCombinedDropList != null ? run.availableLunarCombinedDropList.Count : 0;
            // The swap chance is 1/(pool+1). With 9 lunar options, the roll must fall below 0.1.
            // With an empty list, the threshold is 1, so the swap always happens.
            if (run.treasureRng.nextNormalizedFloat >= 1f / (pool + 1)) return;
            // The currentPickup setter is reached by reflection; if it was not found, the
            // null-conditional skips the swap.
            setPickup?.Invoke(__instance, new object[] { new RoR2.UniquePickup(RoR2.PickupCatalog.FindPickupIndex(equip)) });
        }
        catch (Exception e) { Plugin.Log.LogError(e); }
    }
}

[HarmonyLib.HarmonyPatch(typeof(Run), nameof(Run.BuildDropTable))]
internal static class DropTablePatch
{
    private static readonly System.Reflection.MethodInfo regenAll =
        HarmonyLib.AccessTools.Method(typeof(RoR2.PickupDropTable), "RegenerateAll");
    private static void Postfix(Run __instance)
    {
        try
        {
            ElegyLists.Strip(__instance);
            // The tables are regenerated after stripping so they are rebuilt from the stripped
            // lists. The regeneration prefix then strips once more before it runs.
            if (regenAll != null && Plugin.OnlyFromNewt.Value) regenAll.Invoke(null, new object[] { __instance });
        }
        catch (Exception e) { Plugin.Log.LogError(e); }
    }
}

[HarmonyLib.HarmonyPatch(typeof(RoR2.PickupDropTable), "RegenerateAll")]
internal static class DropTableRegenPatch
{
    private static void Prefix(Run __0)
    {
        try { ElegyLists.Strip(__0); } catch (Exception e) { Plugin.Log.LogError(e); }
    }
}

[HarmonyLib.HarmonyPatch]
internal static class NewtSuicidePatch
{
    /// <summary>
    /// Yields every overload named Suicide, TrueKill or Die that is declared on HealthComponent
    /// itself, so one prefix guards them all.
    /// </summary>
    private static System.Collections.Generic.IEnumerable<System.Reflection.MethodBase> TargetMethods()
    {
        var methods = typeof(RoR2.HealthComponent).GetMethods(System.Reflection.BindingFlags.Public |
            System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        foreach (var m in methods)
            if (m.Name == "Suicide" || m.Name == "TrueKill" || m.Name == "Die")
                if (m.DeclaringType == typeof(RoR2.HealthComponent))
                    yield return m;
    }

    /// <summary>
    /// Returning false skips the original call whenever Unkillable.IsNewt accepts the component.
    /// </summary>
    private static bool Prefix(RoR2.HealthComponent __instance) => !Unkillable.IsNewt(__instance);
}

[HarmonyLib.HarmonyPatch(typeof(KickFromShop), nameof(KickFromShop.OnEnter))]
internal static class KickPatch
{
    /// <summary>
    /// Cleared at each stage begin; once set, leaving the Bazaar gets no farewell.
    /// </summary>
    internal static bool kickedThisStage;
    /// <summary>
    /// Set by the tricorn just before it queues the kick, as Newt has already laughed.
    /// </summary>
    internal static bool quietOnce;

    private static void Postfix()
    {
        if (!NetworkServer.active) return;
        kickedThisStage = true;
        if (!quietOnce) NewtVoice.Say(NewtVoice.Kick, 0.5f);
        quietOnce = false;
    }
}
