/*
 * Creates an unlockable for the LunarPortalOnUse equipment and registers it through a content pack
 * provider. Once the game has loaded, it sets the unlockable's display strings and links the
 * equipment and its pickup to it, so the equipment requires the unlock. Init must run before
 * content packs are collected, because the provider is added to that event.
 */
using System.Collections;
using System.Collections.Generic;

using HarmonyLib;

using RoR2;
using RoR2.ContentManagement;
using RoR2.UI;

using UnityEngine;

namespace NewtsBargain;

internal static class Unlock
{
    internal const string AchievementId = "EvrotorNewtsBargain";
    internal const string UnlockName = "Items.Evrotor.ElegyOfExtinction";
    internal const string NameToken = "ACHIEVEMENT_EVROTORNEWTSBARGAIN_NAME";
    internal const string DescToken = "ACHIEVEMENT_EVROTORNEWTSBARGAIN_DESCRIPTION";

    /// <summary>
    /// A single instance is shared by the provider, which adds it to the pack, and by Attach, which
    /// links it to the equipment.
    /// </summary>
    internal static UnlockableDef Def;

    internal static readonly Dictionary<string, string> Tokens = new()
    {
        [NameToken] = "Newt's Bargain",
        [DescToken] = "Trade a Pearl or an Irradiant Pearl to the Keeper of the Bazaar.",
        ["NEWTSBARGAIN_DEATH_QUOTE"] = "{0} was lost to the void at the hands of the Shopkeeper.",
    };

    internal static void Init()
    {
        Def = ScriptableObject.CreateInstance<UnlockableDef>();
        Def.cachedName = UnlockName;
        // Borrows the equipment's own name token.
        Def.nameToken = "EQUIPMENT_LUNARPORTALONUSE_NAME";
        ContentManager.collectContentPackProviders += add => add(new Provider());
        RoR2Application.onLoad += Attach;
    }

    private class Provider : IContentPackProvider
    {
        public string identifier => "evrotor.newtsbargain";
        private readonly ContentPack pack = new();
        public System.Collections.IEnumerator LoadStaticContentAsync(LoadStaticContentAsyncArgs args)
        {
            // Def must already exist here; Init creates it before registering the provider.
            pack.unlockableDefs.Add(new[] { Unlock.Def });
            args.ReportProgress(1f);
            yield break;
        }
        public System.Collections.IEnumerator GenerateContentPackAsync(GetContentPackAsyncArgs args)
        {
            ContentPack.Copy(pack, args.output);
            args.ReportProgress(1f);
            yield break;
        }
        public System.Collections.IEnumerator FinalizeAsync(FinalizeAsyncArgs args)
        {
            args.ReportProgress(1f);
            yield break;
        }
    }

    private static void Attach()
    {
        try
        {
            // These are lambdas, so the strings are built each time they are shown, in the
            // language active at that moment.
            Def.getHowToUnlockString = () => Language.GetStringFormatted("UNLOCK_VIA_ACHIEVEMENT_FORMAT",
                Language.GetString(NameToken), Language.GetString(DescToken));
            Def.getUnlockedString = () => Language.GetStringFormatted("UNLOCKED_FORMAT",
                Language.GetString(NameToken), Language.GetString(DescToken));

            var idx = EquipmentCatalog.FindEquipmentIndex(Plugin.ElegyName);
            // When the equipment is not in the catalog, nothing is linked, but the unlock strings
            // are still set.
            if (idx != EquipmentIndex.None)
            {
                var def = EquipmentCatalog.GetEquipmentDef(idx);
                def.unlockableDef = Def;
                var pickup = PickupCatalog.GetPickupDef(PickupCatalog.FindPickupIndex(idx));
                if (pickup != null) pickup.unlockableDef = Def;
                if (def.pickupIconSprite)
                {
                    Def.achievementIcon = def.pickupIconSprite;
                    // The null-conditional skips the icon when no achievement with this id is
                    // registered.
                    AchievementManager.GetAchievementDef(AchievementId)?.SetAchievedIcon(def.pickupIconSprite);
                }
            }
        }
        catch (System.Exception e) { Plugin.Log.LogError(e); }
    }
}
