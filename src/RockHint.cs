/*
 * Decides, at most once per run, whether a hint about the TradableRock item fires for an
 * inventory. Rolls tests the conditions and rolls a chance, Said marks the hint as used until the
 * next run starts, and CarriedNow reports whether any player holds the item. Items are looked up
 * by name, so every check returns false when TradableRock is not in the catalog.
 */
using System;

using HarmonyLib;

using RoR2;

using UnityEngine;

namespace NewtsBargain;

internal static class RockHint
{
    private static bool hinted;
    private const float Chance = 0.35f;

    internal static void Init()
    {
        Run.onRunStartGlobal += (_) => hinted = false;
    }

    private static ItemIndex Find(string name) => ItemCatalog.FindItemIndex(name);
    private static bool Installed() => Find("TradableRock") != ItemIndex.None;
    private static bool SomeoneHas(ItemIndex i)
    {
        if (i == ItemIndex.None) return false;
        foreach (var c in PlayerCharacterMasterController.instances)
            if (c && c.master && c.master.inventory && c.master.inventory.GetItemCountPermanent(i) > 0) return true;
        return false;
    }

    internal static bool CarriedNow()
    {
        try { return Installed() && SomeoneHas(Find("TradableRock")); }
        catch (Exception e) { Plugin.Log.LogError(e); return false; }
    }

    internal static bool Rolls(Inventory inv)
    {
        try
        {
            // Requires at least 5 cleared stages and a hint not yet given this run.
            if (hinted || !inv || !Installed() || !Run.instance || Run.instance.stageClearCount < 5) return false;
            if (Run.instance.GetEventFlag("ER_PileOfDirtDropped")) return false;
            if (SomeoneHas(Find("TradableRock")) || SomeoneHas(Find("LunarFlower")) || SomeoneHas(Find("VoidFlower"))) return false;
            // A heretic inventory skips the random roll.
            if (IsHeretic(inv)) return true;
            int lunars = 0;
            foreach (var i in inv.itemAcquisitionOrder)
            {
                var def = ItemCatalog.GetItemDef(i);
                if (def && def.tier == ItemTier.Lunar) lunars += inv.GetItemCountPermanent(i);
            }
            // Each permanent lunar item adds 8 percent to a 10 percent base. For example, 3 lunars
            // give 0.34, and 10 or more reach the 0.85 cap.
            float chance = Mathf.Min(0.85f, 0.1f + 0.08f * lunars);
            return UnityEngine.Random.value < chance;
        }
        catch (Exception e) { Plugin.Log.LogError(e); return false; }
    }

    internal static void Said() => hinted = true;

    private static bool IsHeretic(Inventory inv)
    {
        var master = inv.GetComponent<CharacterMaster>();
        var body = master ? master.GetBody() : null;
        var name = body ? BodyCatalog.GetBodyName(body.bodyIndex) ?? "" : "";
        // True when the body name contains Heretic, ignoring case, or when
        // NewtVoice.HasAllHeresies accepts the inventory.
        return name.IndexOf("Heretic", StringComparison.OrdinalIgnoreCase) >= 0 || NewtVoice.HasAllHeresies(inv);
    }
}
