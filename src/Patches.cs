/*
 * Harmony patches and per-run state that hook the game's text lookup, broadcast chat, purchase
 * interactions and logbook tooltips. Text lookups fall back to the mod's token table. Chat
 * broadcasts get the mod's death quote while VoidReflectDeathPatch is active, and SilentNewt can
 * drop them. Purchases on the server pick voice lines for the building mod's machines, the lunar
 * shop and the lunar cauldrons. PurifyHint resets at each run start and gives at most two hints
 * while some player holds a void item. Every patch catches and logs its own exceptions, so a fault
 * never stops the game's method.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using BepInEx;
using HarmonyLib;
using RoR2;

namespace NewtsBargain
{
    [HarmonyPatch(typeof(Language), nameof(Language.GetLocalizedStringByToken))]
    internal static class LanguagePatch
    {
        /// <summary>
        /// only a missing result or one equal to the key is replaced, so tokens the game already
        /// translates keep their own text.
        /// </summary>
        private static void Postfix(string __0, ref string __result)
        {
            // a fresh row reaches this with the key itself, not the line about it
            if (__0 != null && (__result == null || __result == __0)
                && Unlock.Tokens.TryGetValue(__0, out var translation)) __result = translation;
        }
    }

    [HarmonyPatch]
    internal static class ChatPatch
    {
        /// <summary>
        /// Harmony patches every method yielded here, so each broadcast overload gets the same
        /// prefix.
        /// </summary>
        private static IEnumerable<MethodBase> TargetMethods()
        {
            // every SendBroadcastChat overload shares the chat message type as its first parameter
            foreach (var m in typeof(Chat).GetMethods(BindingFlags.Public | BindingFlags.Static))
                if (m.Name == nameof(Chat.SendBroadcastChat)
                    && m.GetParameters() is var ps && ps.Length >= 1
                    && typeof(ChatMessageBase).IsAssignableFrom(ps[0].ParameterType))
                    yield return m;
        }

        /// <summary>
        /// returning false skips the broadcast; on an exception it returns true so the message
        /// still goes out as it was.
        /// </summary>
        private static bool Prefix(ChatMessageBase __0)
        {
            try
            {
                if (VoidReflectDeathPatch.active && __0 != null)
                {
                    // the field is reached by name through Traverse and swapped before the
                    // original runs, so the broadcast carries the mod's token.
                    var baseToken = Traverse.Create(__0).Field("baseToken");
                    var token = baseToken.GetValue<string>();
                    if (token != null && token.StartsWith("PLAYER_DEATH_QUOTE", StringComparison.Ordinal))
                        baseToken.SetValue("NEWTSBARGAIN_DEATH_QUOTE");
                }
                // runs after the swap, so SilentNewt sees the replaced token.
                return !SilentNewt.Blocked(__0);
            }
            catch (Exception e) { Plugin.Log.LogError(e); return true; }
        }
    }

    internal static class PurifyHint
    {
        internal static bool Unlocked;
        /// <summary>
        /// once true, TakeTurn gives no more hints until the next run starts.
        /// </summary>
        internal static bool purifiedThisRun;

        private static int hintsThisRun;
        private const float Chance = 0.25f;
        private const int MaxPerRun = 2;

        /// <summary>
        /// the handler clears all three fields at each run start so nothing carries over between
        /// runs.
        /// </summary>
        internal static void Init() => Run.onRunStartGlobal += _ =>
        {
            purifiedThisRun = false;
            hintsThisRun = 0;
            Unlocked = false;
        };

        internal static void NoteArrival()
        {
            if (SomeoneHasVoid()) Unlocked = true;
        }

        /// <summary>
        /// the first hint comes whenever the conditions hold; later ones pass a 25% roll. With
        /// Purify on and a void item held, the first call returns true, later calls about one in
        /// four until hintsThisRun reaches 2, then always false.
        /// </summary>
        internal static bool TakeTurn()
        {
            try
            {
                if (!Plugin.Purify.Value || purifiedThisRun || hintsThisRun >= MaxPerRun) return false;
                if (!SomeoneHasVoid()) return false;
                // Random.value lies in [0,1], so values of 0.25 and up fail, roughly three times
                // in four.
                if (hintsThisRun > 0 && UnityEngine.Random.value >= Chance) return false;
                hintsThisRun++;
                return true;
            }
            catch (Exception e) { Plugin.Log.LogError(e); return false; }
        }

        private static bool SomeoneHasVoid()
        {
            // Unity's bool check skips destroyed controllers and masters as well as null ones.
            foreach (var pcmc in PlayerCharacterMasterController.instances)
                if (pcmc && pcmc.master && Trade.HasVoidItem(pcmc.master.inventory)) return true;
            return false;
        }
    }

    [HarmonyPatch(typeof(PurchaseInteraction), nameof(PurchaseInteraction.OnInteractionBegin))]
    internal static class CauldronPatch
    {
        private static float nextAllowed, nextBud;

        /// <summary>
        /// as a prefix this runs before the cost is paid, so the affordability checks still see the
        /// player's funds.
        /// </summary>
        private static void Prefix(PurchaseInteraction __instance, Interactor __0)
        {
            try
            {
                // clients return at once, so lines are only chosen on the server.
                if (!UnityEngine.Networking.NetworkServer.active || !__instance || !__0) return;
                var name = __instance.gameObject.name;
                if (ConstructorCompat.manager != null && __instance.GetComponent(ConstructorCompat.manager)
                    && __instance.CanBeAffordedByInteractor(__0))
                {
                    // the Speaks result is passed along rather than gating the call, so OnUse runs
                    // on every affordable use.
                    ConstructorCompat.OnUse(EveryOther.Speaks(__instance.gameObject, 2));
                    return;
                }

                // a substring match ignores Unity's "(Clone)" suffix on spawned objects.
                if (name.IndexOf("LunarShopTerminal", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    if (__instance.available && __instance.CanBeAffordedByInteractor(__0)
                        && EveryOther.Speaks(__instance.gameObject, 3))
                        NewtVoice.Say(NewtVoice.Bud, 0.8f);
                    return;
                }

                // any other cauldron leaves lines null and stays silent.
                if (name.IndexOf("LunarCauldron", StringComparison.OrdinalIgnoreCase) < 0) return;
                if (!__instance.CanBeAffordedByInteractor(__0)) return;
                Line[] lines = null;
                if (name.IndexOf("WhiteToGreen", StringComparison.OrdinalIgnoreCase) >= 0) lines = NewtVoice.CauldronWhite;
                else if (name.IndexOf("GreenToRed", StringComparison.OrdinalIgnoreCase) >= 0) lines = NewtVoice.CauldronGreen;
                if (lines != null && EveryOther.Speaks(__instance.gameObject, 3))
                    NewtVoice.Say(lines, 0.8f);
            }
            catch (Exception e) { Plugin.Log.LogError(e); }
        }
    }

    // an unlockable without unlock text breaks the logbook tooltip; fill it in if it's missing.
    [HarmonyPatch(typeof(RoR2.UI.LogBook.LogBookController), "GetPickupTooltipContent")]
    internal static class TooltipGuard
    {
        private static void Prefix(ref RoR2.UI.LogBook.Entry __0)
        {
            try
            {
                if (__0 == null || !(__0.extraData is PickupIndex pickupIndex)) return;
                var pickupDef = PickupCatalog.GetPickupDef(pickupIndex);
                var unlockableDef = pickupDef?.unlockableDef;
                if (!unlockableDef) return;
                if (unlockableDef.getHowToUnlockString == null)
                {
                    Plugin.Log.LogWarning($"Unlockable '{unlockableDef.cachedName}' on {pickupDef.internalName} had no unlock text; filled it in so the logbook doesn't break.");
                    // the lambda looks the word up on each call, so it follows the current
                    // language.
                    unlockableDef.getHowToUnlockString = () => Language.GetString("UNIDENTIFIED");
                }
                if (unlockableDef.getUnlockedString == null)
                    unlockableDef.getUnlockedString = () => Language.GetString(unlockableDef.nameToken ?? "");
            }
            catch (Exception e) { Plugin.Log.LogError(e); }
        }
    }
}
