/*
 * When the other mod's manager type is loaded, hooks its accident method and its direct pickup
 * grant so Newt reacts to each use of that machine. The accident prefix opens a window by setting
 * inAccident and clearing granted; the first grant inside that window picks a line from what was
 * given, and the accident postfix speaks a "nothing" line if no grant came. OnUse must be called
 * at each use to set whether this use may speak and to schedule a fallback line if no accident
 * starts around it.
 */
using System;
using HarmonyLib;
using RoR2;
using UnityEngine;

namespace NewtsBargain {
    // Lunar Constructor: his lunar use (may grant a pickup)
    internal static class ConstructorCompat {
        /// <summary>
        /// Null when the other mod isn't loaded; Init then patches nothing and the hooks never run.
        /// </summary>
        internal static Type manager;

        private static bool inAccident;
        private static bool granted;
        /// <summary>
        /// Starts far in the past so the first use never looks as if it already had an accident.
        /// </summary>
        private static float lastAccident = -100f;
        private static bool speakThisUse = true;
        private static float nextAllowed;

        internal static void Init(Harmony harmony) {
            manager = AccessTools.TypeByName("LunarConstructor.ConstructorManager");
            if (manager == null) {
                return;
            }
            try {
                harmony.Patch(AccessTools.Method(manager, "DoAccident"),
                              prefix: new HarmonyMethod(typeof(ConstructorCompat), nameof(AccidentPrefix)),
                              postfix: new HarmonyMethod(typeof(ConstructorCompat), nameof(AccidentPostfix)));
                harmony.Patch(AccessTools.Method(manager, "AttemptGrantPickupDirectly"),
                              postfix: new HarmonyMethod(typeof(ConstructorCompat), nameof(GrantPostfix)));
                Plugin.Log.LogInfo("Lunar Constructor found: Newt will comment on it.");
            } catch (Exception e) {
                Plugin.Log.LogError("Lunar Constructor hook failed: " + e);
            }
        }

        static void AccidentPrefix() {
            inAccident = true;
            granted = false;
            lastAccident = Time.time;
        }

        static void AccidentPostfix() {
            if (inAccident && !granted && speakThisUse) {
                NewtVoice.Say(NewtVoice.ConstructorNone, 1f);
            }
            inAccident = false;
        }

        static void GrantPostfix(UniquePickup __0) {
            try {
                // Only the first grant within an accident counts; later grants in the same
                // accident, and grants outside any accident, are ignored.
                if (!(inAccident && !granted)) {
                    return;
                }
                granted = true;
                PickupDef def = PickupCatalog.GetPickupDef(__0.pickupIndex);
                Run run = Run.instance;
                // Checks run in order: a positive decay value gives the temporary line, then a
                // lunar pickup, then one found in the run's hex tier drop list, and anything else
                // gets the void line.
                Line[] lines = __0.decayValue > 0 ? NewtVoice.ConstructorTemp : def is { isLunar: true }
                                          ? NewtVoice.ConstructorLunar : run && run.availableHexTierDropList != null && run.availableHexTierDropList.Contains(__0.pickupIndex) ? NewtVoice.ConstructorHex : NewtVoice.ConstructorVoid;
                // The void line is spoken even on a use chosen to stay quiet.
                if (lines == NewtVoice.ConstructorVoid || speakThisUse) {
                    NewtVoice.Say(lines, 1f);
                }
            } catch (Exception e) {
                Plugin.Log.LogError(e);
            }
        }

        internal static void OnUse(bool speaks) {
            speakThisUse = speaks;
            float used = Time.time;
            Plugin.Delay(1.2f, () => {
                // Speaks only if no accident began from 0.1 seconds before the use onward; e.g. a
                // use at 10.0 and an accident at 10.5 set lastAccident to 10.5, which is not below
                // 9.9, so this line is skipped.
                if (speaks && lastAccident < used - 0.1f) {
                    NewtVoice.Say(NewtVoice.ConstructorUse, 0f);   // nothing came of this 
                }
            });
        }
    }
}
