/*
 * Sets up the mod at load: Awake binds the config, registers the three network message types,
 * initialises the feature classes, applies each Harmony patch class separately, and finally runs
 * the setups that take the Harmony instance directly. Other code reads settings through static
 * fields and small nested classes whose Value mostly returns a fixed result; only the Elegy
 * placement ones read the config. Delay runs a callback later on the plugin's own coroutine and
 * logs any exception. EveryOther throttles repeated remarks per object, with counts reset each
 * stage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using R2API.Networking;
using RoR2;
using UnityEngine;

namespace NewtsBargain {
    [BepInPlugin("evrotor.newtsbargain", "Newt's Bargain", "1.3.1")]
    [BepInDependency("com.bepis.r2api.networking", BepInDependency.DependencyFlags.HardDependency)]
    [BepInDependency("com.bepis.r2api.prefab", BepInDependency.DependencyFlags.HardDependency)]
    [BepInDependency("com.Viliger.EnemiesReturns", BepInDependency.DependencyFlags.SoftDependency)]
    [BepInDependency("acanthi.LunarConstructor", BepInDependency.DependencyFlags.SoftDependency)]
    public class Plugin : BaseUnityPlugin {
        /// <summary>
        /// Set at the start of Awake; Delay does nothing while it is unset.
        /// </summary>
        internal static Plugin Instance;
        internal static ManualLogSource Log;
        internal static ConfigEntry<ElegyDrop> ElegyDrops;
        internal static ConfigEntry<bool> NewtSpeaks;
        internal const string ElegyName = "LunarPortalOnUse";
        internal static ConfigEntry<bool> AlwaysTranslate;
        internal static ConfigEntry<bool> Chatter;

        internal static int PearlCost => 1;
        internal static int RefineCost => 3;
        internal static int IrradiantCost => 1;

        // Features that are always on.
        internal static readonly On PearlTrade = Fixed.Yes;
        internal static readonly On UnkillableNewt = Fixed.Yes;
        internal static readonly On VoidReflect = Fixed.Yes;
        internal static readonly On TransmitterTranslates = Fixed.Yes;
        internal static readonly On Purify = Fixed.Yes;
        internal static readonly On Refine = Fixed.Yes;
        internal static readonly On WavyText = Fixed.Yes;

        void Awake() {
            Instance = this;
            Log = Logger;
            // Defaults to LunarPods; the nested LunarPods and Everywhere classes compare against
            // this entry.
            ElegyDrops = Config.Bind("Elegy of Extinction", "Where Elegy drops", ElegyDrop.LunarPods,
                                     "NewtOnly: only Newt's barter (and Recyclers, once unlocked). LunarPods: once unlocked, also Lunar Pods on stages (never the Bazaar's). Everywhere: once unlocked, anywhere lunar equipment can drop.");
            NewtSpeaks = Config.Bind("Newt", "Newt speaks", true,
                                     "Newt talks in his own tongue in the Bazaar and can be talked to. Other mods' chat lines for him stay silent either way.");
            Chatter = Config.Bind("Newt", "Newt comments on the Bazaar", true,
                                  "Newt remarks on what happens in his shop: greetings, cauldrons, Lunar Buds, portals, being shot, kicking you out and so on. Off: he only speaks when you talk to him, when you barter, and to hint at purifying void items or at Brother's Promise (Enemies Returns).");
            AlwaysTranslate = Config.Bind("Translation", "Always translate Newt", false,
                                          "Everyone understands Newt at all times. Set by the host.");

            // Drop entries left over from older versions.
            try {
                // Runs after the Binds above, so the keys bound here are kept and any other
                // entries the file still holds are dropped on save.
                IDictionary orphans = Traverse.Create(Config).Property("OrphanedEntries").GetValue() as IDictionary;
                if (orphans != null && orphans.Count > 0) {
                    orphans.Clear();
                    Config.Save();
                }
            } catch (Exception e) {
                Log.LogWarning("Couldn't tidy old config entries: " + e.Message);
            }

            // Registered before any of these messages can be sent or received; NewtChatMessage is
            // handled by its OnReceived.
            NetworkingAPI.RegisterMessageType<NewtFxMessage>();
            NetworkingAPI.RegisterMessageType<NewtChatMessage>();
            NetworkingAPI.RegisterMessageType<NewtTalkState>();

            TradeMenu.Init();
            Unlock.Init();
            PurifyHint.Init();
            RockHint.Init();
            EveryOther.Init();
            Talk.Init();

            Harmony harmony = new Harmony("evrotor.newtsbargain");
            // Each patch class is applied on its own, so one failing target logs an error without
            // stopping the rest.
            foreach (Type type in typeof(Plugin).Assembly.GetTypes()) {
                if (type.GetCustomAttributes(typeof(HarmonyPatch), false).Length == 0) {
                    continue;
                }
                try {
                    harmony.CreateClassProcessor(type).Patch();
                } catch (Exception e) {
                    Log.LogError("Patch " + type.Name + " failed: " + e);
                }
            }

            // These run after the attribute patches and take the Harmony instance to patch by
            // hand; ConstructorCompat patches only when the other mod's type is found.
            Trade.Setup(harmony);
            NewtEvents.Init(harmony);
            ConstructorCompat.Init(harmony);
        }

        /// <summary>
        /// If Instance isn't set the action is dropped and never runs.
        /// </summary>
        internal static void Delay(float seconds, Action action) {
            if (Instance) {
                Instance.StartCoroutine(DelayRoutine(seconds, action));
            }
        }

        static IEnumerator DelayRoutine(float seconds, Action action) {
            // WaitForSeconds counts scaled time, so pausing or slowing the game stretches the
            // wait.
            yield return new WaitForSeconds(seconds);
            try {
                action();
            } catch (Exception e) {
                Log.LogError(e);
            }
        }

        internal static class Fixed {
            /// <summary>
            /// An On whose Value is always true, letting always-on features be read with the same
            /// .Value as config entries.
            /// </summary>
            internal static readonly On Yes = new On();
        }

        internal class On {
            internal bool Value => true;
        }

        internal static class LoreChance {
            internal static int Value => 50;
        }

        internal static class TalkFade {
            /// <summary>
            /// Seconds before a non-kept Newt chat line is removed; NewtChatMessage schedules
            /// removal only when this is above zero.
            /// </summary>
            internal static float Value => 12f;
        }

        internal static class OnlyFromNewt {
            internal static bool Value => true;
        }

        internal static class LunarPods {
            /// <summary>
            /// True only for the LunarPods setting; NewtOnly makes both this and Everywhere false.
            /// </summary>
            internal static bool Value => Plugin.ElegyDrops.Value == Plugin.ElegyDrop.LunarPods;
        }

        internal static class Everywhere {
            internal static bool Value => Plugin.ElegyDrops.Value == Plugin.ElegyDrop.Everywhere;
        }

        internal static class SilentNewt {
            internal static bool Value => true;
        }

        internal static class TradesPerVisit {
            internal static int Value => 1;
        }

        internal static class ElegyNeedsLunar {
            internal static bool Value => false;
        }

        internal enum ElegyDrop {
            NewtOnly = 0,
            LunarPods = 1,
            Everywhere = 2,
        }
    }

    // Lets a thing speak on its first use and then every so many uses, counted per stage.
    internal static class EveryOther {
        /// <summary>
        /// Use counts keyed by Unity instance id, cleared whenever a stage begins on the server.
        /// </summary>
        static readonly Dictionary<int, int> uses = new();

        internal static void Init() {
            Stage.onServerStageBegin += stage => uses.Clear();
        }

        internal static bool Speaks(UnityEngine.Object thing, int every = 3) {
            // A null or destroyed object never speaks and isn't counted.
            if (!thing) {
                return false;
            }
            int id = thing.GetInstanceID();
            uses.TryGetValue(id, out int count);
            uses[id] = count + 1;
            // Speaks at counts 0, every, 2 × every and so on; with every = 3 the 1st, 4th and 7th
            // uses speak. Values below 1 become 1, so every use speaks.
            return count % Math.Max(1, every) == 0;
        }
    }
}
