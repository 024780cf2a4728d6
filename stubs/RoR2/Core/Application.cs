/* Stand-in for the game (RoR2): RoR2Application, which loads the game's content when the game starts.
 *
 * How a host drives the game (example/ and tests):
 *   NetworkServer.active = true;
 *   new GameObject("BepInEx").AddComponent<Plugin>();                    // the loader starts the plug-in
 *   new GameObject("RoR2Application").AddComponent<RoR2Application>();   // Awake: the content packs (the game's own
 *       // and ContentManager.collectContentPackProviders') load, the catalogs fill, prefabs are registered with
 *       // Addressables, the local user signs in with their achievements installed, then RoR2Application.onLoad.
 *   var run = new GameObject("Run").AddComponent<Run>();  Time.Advance(0);   // Start: Run.instance, drop lists,
 *       // Run.onRunStartGlobal (run.seed and run.enabledExpansions may be changed before the Advance)
 *   var user = new GameObject("NetworkUser").AddComponent<NetworkUser>();   // the first user is the local player
 *   var masterGo = Object.Instantiate(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Core/PlayerMaster.prefab")
 *       .WaitForCompletion());  NetworkServer.Spawn(masterGo);
 *   var master = masterGo.GetComponent<CharacterMaster>();
 *   master.playerCharacterMasterController.networkUser = user;           // links master and user both ways
 *   master.bodyPrefab = BodyCatalog.FindBodyPrefab("CommandoBody");
 *   var body = master.SpawnBody(Vector3.zero, Quaternion.identity);
 *   master.inventory.GiveItemPermanent(RoR2Content.Items.Pearl, 2);  user.AwardLunarCoins(5);
 *   var stage = new GameObject("Stage").AddComponent<Stage>();  stage.sceneDef = SceneCatalog.FindSceneDef("bazaar");
 *   Time.Advance(0);   // Stage.Start: Stage.instance, the current scene, Stage.onServerStageBegin
 *   var newt = Object.Instantiate(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Shopkeeper/ShopkeeperBody.prefab")
 *       .WaitForCompletion());  NetworkServer.Spawn(newt);
 *   body.GetComponent<Interactor>().AttemptInteraction(newt);  Time.Advance(seconds);
 *   Chat.readOnlyLog is what players read; Object.FindObjectsOfType<PickupDropletController>() what dropped;
 *   an exit: SceneExitController.Begin() (the next stage begins after its teleport-out).
 */
using System;
using UnityEngine;

namespace RoR2;

public class RoR2Application : MonoBehaviour
{
    public static RoR2Application instance { get; private set; }
    public static event Action onLoad;

    void Awake()
    {
        if (instance) return;   // the game loads once per process
        instance = this;
        ContentManagement.ContentManager.LoadContent();
        LocalUserManager.SignInFirstUser();
        onLoad?.Invoke();
    }
}
