/*
 * The start: plays the host's part, the loader's and the game's, for one barter with Newt. It loads
 * the plug-in as the loader does, loads the game's content, starts a run, begins the Bazaar on the
 * server with one player holding two Pearls and Newt spawned from his prefab, lets the player use
 * Newt until the barter menu opens, picks the Elegy, advances time and prints the chat log and what
 * dropped.
 */
using System;
using NewtsBargain;
using RoR2;
using RoR2.UI;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;
using Object = UnityEngine.Object;

NetworkServer.active = true;
new GameObject("BepInEx").AddComponent<Plugin>();
new GameObject("RoR2Application").AddComponent<RoR2Application>();
new GameObject("Run").AddComponent<Run>();
Time.Advance(0);

var user = new GameObject("NetworkUser").AddComponent<NetworkUser>();
var masterGo = Object.Instantiate(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Core/PlayerMaster.prefab").WaitForCompletion());
NetworkServer.Spawn(masterGo);
var master = masterGo.GetComponent<CharacterMaster>();
master.playerCharacterMasterController.networkUser = user;
master.bodyPrefab = BodyCatalog.FindBodyPrefab("CommandoBody");
var body = master.SpawnBody(Vector3.zero, Quaternion.identity);
master.inventory.GiveItemPermanent(RoR2Content.Items.Pearl, 2);

var stage = new GameObject("Stage").AddComponent<Stage>();
stage.sceneDef = SceneCatalog.FindSceneDef("bazaar");
Time.Advance(0);
var newt = Object.Instantiate(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Shopkeeper/ShopkeeperBody.prefab").WaitForCompletion(),
                              new Vector3(0f, 0f, 3f), Quaternion.identity);
NetworkServer.Spawn(newt);
Time.Advance(3f);

// The intro, the visit's first talk, then the barter menu.
var interactor = body.GetComponent<Interactor>();
PickupPickerPanel panel = null;
for (int i = 0; i < 3 && !panel; i++)
{
    interactor.AttemptInteraction(newt);
    Time.Advance(5f);
    panel = Object.FindObjectOfType<PickupPickerPanel>();
}
if (!panel)
{
    Console.WriteLine("The barter menu did not open.");
    return 1;
}
PickupIndex elegy = PickupCatalog.FindPickupIndex(EquipmentCatalog.FindEquipmentIndex("LunarPortalOnUse"));
var options = panel.pickerController.options;
panel.pickerController.SubmitChoice(Array.FindIndex(options, o => o.pickup.pickupIndex == elegy));
Time.Advance(3f);

Console.WriteLine("Chat:");
foreach (string line in Chat.readOnlyLog) Console.WriteLine("  " + line);
Console.WriteLine("Dropped:");
foreach (var drop in Object.FindObjectsOfType<PickupDropletController>())
    Console.WriteLine("  " + Language.GetString(PickupCatalog.GetPickupDef(drop.pickupState.pickupIndex).nameToken));
Console.WriteLine("Pearls left: " + master.inventory.GetItemCountPermanent(RoR2Content.Items.Pearl));
return 0;
