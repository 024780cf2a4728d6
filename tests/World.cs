/*
 * The host's part for the tests: the loader loads Plugin once per test process and the game loads
 * its content once; each test then starts a new run, adds players, begins stages, spawns Newt and
 * has players use him, reading back what a player would see. Tests run one at a time since the
 * game's state is global.
 */
using System;
using System.IO;
using System.Linq;
using NewtsBargain;
using RoR2;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NewtsBargain.Tests
{
    internal static class World
    {
        internal static readonly string ConfigDir = Path.Combine(Path.GetTempPath(), "newtsbargain-tests-" + Environment.ProcessId);
        internal static string ConfigFile => Path.Combine(ConfigDir, "evrotor.newtsbargain.cfg");
        static GameObject loader, game;

        /// <summary>Loads the plug-in and the game once, with a config file left by an older version.</summary>
        internal static void Load()
        {
            if (loader) return;
            Directory.CreateDirectory(ConfigDir);
            File.WriteAllText(ConfigFile, "[Old]\nLeftOver = 1\n\n[Newt]\nNewt speaks = true\n");
            BepInEx.Paths.ConfigPath = ConfigDir;
            NetworkServer.active = true;
            loader = new GameObject("BepInEx");
            loader.AddComponent<Plugin>();
            game = new GameObject("RoR2Application");
            game.AddComponent<RoR2Application>();
        }

        /// <summary>Clears the last test's world and starts a new run on the server.</summary>
        internal static Run NewRun(int stageClearCount = 1)
        {
            Load();
            NetworkServer.active = true;
            foreach (GameObject go in Object.FindObjectsOfType<GameObject>())
                if (go != loader && go != game && !go.transform.parent) Object.DestroyImmediate(go);
            Time.Advance(0);
            Chat.Clear();
            Plugin.NewtSpeaks.Value = true;
            Plugin.Chatter.Value = true;
            Plugin.AlwaysTranslate.Value = false;
            UnityEngine.Random.InitState(7);
            var run = new GameObject("Run").AddComponent<Run>();
            run.stageClearCount = stageClearCount;
            Time.Advance(0);
            return run;
        }

        internal static CharacterBody AddPlayer(string bodyName = "CommandoBody")
        {
            var user = new GameObject("NetworkUser").AddComponent<NetworkUser>();
            var masterGo = Object.Instantiate(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Core/PlayerMaster.prefab").WaitForCompletion());
            NetworkServer.Spawn(masterGo);
            var master = masterGo.GetComponent<CharacterMaster>();
            master.playerCharacterMasterController.networkUser = user;
            master.bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
            return master.SpawnBody(Vector3.zero, Quaternion.identity);
        }

        internal static Stage Begin(string scene = "bazaar")
        {
            var stage = new GameObject("Stage").AddComponent<Stage>();
            stage.sceneDef = SceneCatalog.FindSceneDef(scene);
            Time.Advance(0);
            return stage;
        }

        internal static GameObject SpawnNewt()
        {
            var newt = Object.Instantiate(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Shopkeeper/ShopkeeperBody.prefab").WaitForCompletion(),
                                          new Vector3(0f, 0f, 3f), Quaternion.identity);
            NetworkServer.Spawn(newt);
            return newt;
        }

        /// <summary>A run in the Bazaar with one player, Newt there and his greeting over.</summary>
        internal static (CharacterBody player, GameObject newt) Bazaar(string bodyName = "CommandoBody")
        {
            NewRun();
            var player = AddPlayer(bodyName);
            Begin();
            var newt = SpawnNewt();
            Time.Advance(3f);
            Chat.Clear();
            return (player, newt);
        }

        internal static void Use(CharacterBody player, GameObject newt, float wait = 6f)
        {
            player.GetComponent<Interactor>().AttemptInteraction(newt);
            Time.Advance(wait);
        }

        /// <summary>Uses Newt once and returns the barter menu if that opened it.</summary>
        internal static RoR2.UI.PickupPickerPanel Menu(CharacterBody player, GameObject newt)
        {
            Use(player, newt, 1f);
            return Object.FindObjectOfType<RoR2.UI.PickupPickerPanel>();
        }

        /// <summary>Newt as the other mod builds him: its trader, offering its promise for the stone, in place of ours.</summary>
        internal static EnemiesReturns.Behaviors.Judgement.Newt.NewtTrader OtherModsTrader(GameObject newt)
        {
            Object.DestroyImmediate(newt.GetComponent<PearlTrader>());
            var trader = newt.AddComponent<EnemiesReturns.Behaviors.Judgement.Newt.NewtTrader>();
            trader.itemToTake = ItemCatalog.GetItemDef(ItemCatalog.FindItemIndex("TradableRock"));
            trader.itemToGive = ItemCatalog.GetItemDef(ItemCatalog.FindItemIndex("LunarFlower"));
            return trader;
        }

        internal static Inventory Inv(CharacterBody player) => player.master.inventory;

        /// <summary>Gives the player the four heresies, which make any body count as the Heretic.</summary>
        internal static void GiveHeresies(CharacterBody player)
        {
            foreach (var heresy in new[] { RoR2Content.Items.LunarPrimaryReplacement, RoR2Content.Items.LunarSecondaryReplacement,
                                           RoR2Content.Items.LunarUtilityReplacement, RoR2Content.Items.LunarSpecialReplacement })
                Inv(player).GiveItemPermanent(heresy, 1);
        }
        internal static string Log => string.Join("\n", Chat.readOnlyLog);

        /// <summary>Whether the chat holds one of the lines, in his tongue or in English, without the markup Send adds;
        /// case is ignored since his English capitalises "the void".</summary>
        internal static bool SaidAny(Line[] lines) => lines.Any(l => Plain(Log).Contains(Plain(l.Tongue), StringComparison.OrdinalIgnoreCase)
                                                                     || Plain(Log).Contains(Plain(l.English), StringComparison.OrdinalIgnoreCase));

        /// <summary>Drops the rich-text tags so a line can be compared with a table's text.</summary>
        internal static string Plain(string s) => System.Text.RegularExpressions.Regex.Replace(
            s.Replace("{v}", "").Replace("{/v}", ""), "<[^>]*>", "");

        internal static PickupIndex Pickup(ItemDef item) => PickupCatalog.FindPickupIndex(item.itemIndex);
        internal static PickupIndex Elegy => PickupCatalog.FindPickupIndex(EquipmentCatalog.FindEquipmentIndex("LunarPortalOnUse"));

        internal static PickupIndex[] Dropped() => Object.FindObjectsOfType<PickupDropletController>().Select(d => d.pickupState.pickupIndex).ToArray();
    }
}
