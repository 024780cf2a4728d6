/* Stand-in for the game (RoR2): the run (Run with its drop lists, rng, stage count and event flags), stages
 * (Stage, SceneExitController), drop tables, pickup droplets, effects and the master's notification queue. */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using RoR2.ExpansionManagement;
using UnityEngine;
using UnityEngine.Networking;

namespace RoR2;

public class Xoroshiro128Plus
{
    ulong s0, s1;

    public Xoroshiro128Plus(ulong seed)
    {
        s0 = SplitMix(ref seed);
        s1 = SplitMix(ref seed);
    }

    static ulong SplitMix(ref ulong x)
    {
        ulong z = x += 0x9E3779B97F4A7C15UL;
        z = (z ^ (z >> 30)) * 0xBF58476D1CE4E5B9UL;
        z = (z ^ (z >> 27)) * 0x94D049BB133111EBUL;
        return z ^ (z >> 31);
    }

    public ulong nextUlong
    {
        get
        {
            ulong a = s0, b = s1, result = a + b;
            b ^= a;
            s0 = ((a << 24) | (a >> 40)) ^ b ^ (b << 16);
            s1 = (b << 37) | (b >> 27);
            return result;
        }
    }
    public float nextNormalizedFloat => (nextUlong >> 40) / (float)(1 << 24);
    public int RangeInt(int minInclusive, int maxExclusive) => minInclusive + (int)(nextUlong % (ulong)(maxExclusive - minInclusive));
    public T NextElementUniform<T>(List<T> list) => list[RangeInt(0, list.Count)];
}

public class Run : MonoBehaviour
{
    public const int stagesPerLoop = 5;
    public static Run instance { get; private set; }
    public static event Action<Run> onRunStartGlobal;

    public ulong seed;
    public Xoroshiro128Plus runRNG, nextStageRng, treasureRng;
    public int stageClearCount;
    public SceneDef nextStageScene;
    public List<ExpansionDef> enabledExpansions;
    readonly HashSet<string> eventFlags = new();
    readonly HashSet<ItemIndex> availableItems = new();
    readonly HashSet<EquipmentIndex> availableEquipment = new();

    public List<PickupIndex> availableTier1DropList = new(), availableTier2DropList = new(),
        availableTier3DropList = new(), availableBossDropList = new(),
        availableLunarItemDropList = new(), availableLunarEquipmentDropList = new(),
        availableLunarCombinedDropList = new(), availableEquipmentDropList = new(),
        availableVoidTier1DropList = new(), availableVoidTier2DropList = new(),
        availableVoidTier3DropList = new(), availableVoidBossDropList = new(),
        availableHexTierDropList = new();   // the stand-in's catalog has no hex-tier items

    // The host may change seed and enabledExpansions before Start.
    void Awake()
    {
        seed = (ulong)UnityEngine.Random.Range(0, int.MaxValue);
        enabledExpansions = new List<ExpansionDef>(ExpansionCatalog.expansionDefs);
    }

    void Start()
    {
        instance = this;
        runRNG = new Xoroshiro128Plus(seed);
        nextStageRng = new Xoroshiro128Plus(runRNG.nextUlong);
        treasureRng = new Xoroshiro128Plus(runRNG.nextUlong);
        foreach (var item in ItemCatalog.allItemDefs)
            if (IsAvailable(item.requiredExpansion, null)) availableItems.Add(item.itemIndex);
        foreach (var eq in EquipmentCatalog.equipmentDefs)
            if (IsAvailable(eq.requiredExpansion, eq.unlockableDef)) availableEquipment.Add(eq.equipmentIndex);
        BuildDropTable();
        PickupDropTable.RegenerateAll(this);
        PickNextStageScene(1);
        onRunStartGlobal?.Invoke(this);
    }

    void OnDestroy() { if (instance == this) instance = null; }

    // Content is in the run when its expansion is enabled and a player here has unlocked it.
    bool IsAvailable(ExpansionDef expansion, UnlockableDef unlockable)
    {
        if (expansion && !IsExpansionEnabled(expansion)) return false;
        if (!unlockable) return true;
        foreach (var user in LocalUserManager.readOnlyLocalUsersList) if (user.userProfile.HasUnlockable(unlockable)) return true;
        return false;
    }

    public bool IsExpansionEnabled(ExpansionDef expansionDef) => expansionDef && enabledExpansions.Contains(expansionDef);
    public bool IsItemAvailable(ItemIndex itemIndex) => availableItems.Contains(itemIndex);
    public bool IsEquipmentAvailable(EquipmentIndex equipmentIndex) => availableEquipment.Contains(equipmentIndex);

    public bool GetEventFlag(string name) => eventFlags.Contains(name);

    List<PickupIndex> DropListFor(ItemTier tier) => tier switch
    {
        ItemTier.Tier1 => availableTier1DropList, ItemTier.Tier2 => availableTier2DropList, ItemTier.Tier3 => availableTier3DropList,
        ItemTier.Boss => availableBossDropList, ItemTier.Lunar => availableLunarItemDropList,
        ItemTier.VoidTier1 => availableVoidTier1DropList, ItemTier.VoidTier2 => availableVoidTier2DropList,
        ItemTier.VoidTier3 => availableVoidTier3DropList, ItemTier.VoidBoss => availableVoidBossDropList, _ => null,
    };

    // Fills the drop lists from the items and equipment available in this run.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void BuildDropTable()
    {
        foreach (var list in new[] { availableTier1DropList, availableTier2DropList, availableTier3DropList, availableBossDropList,
            availableLunarItemDropList, availableLunarEquipmentDropList, availableLunarCombinedDropList, availableEquipmentDropList,
            availableVoidTier1DropList, availableVoidTier2DropList, availableVoidTier3DropList, availableVoidBossDropList, availableHexTierDropList })
            list.Clear();
        foreach (var item in ItemCatalog.allItemDefs)
        {
            if (item.hidden || !IsItemAvailable(item.itemIndex)) continue;
            var pickup = PickupCatalog.FindPickupIndex(item.itemIndex);
            DropListFor(item.tier)?.Add(pickup);
            if (item.tier == ItemTier.Lunar) availableLunarCombinedDropList.Add(pickup);
        }
        foreach (var eq in EquipmentCatalog.equipmentDefs)
        {
            if (!eq.canDrop || !IsEquipmentAvailable(eq.equipmentIndex)) continue;
            var pickup = PickupCatalog.FindPickupIndex(eq.equipmentIndex);
            if (eq.isLunar) { availableLunarEquipmentDropList.Add(pickup); availableLunarCombinedDropList.Add(pickup); }
            else availableEquipmentDropList.Add(pickup);
        }
    }

    // Picks the scene a stage-advancing exit leads to: one of the stages of that place in the loop.
    internal void PickNextStageScene(int stageOrder)
    {
        var choices = new List<SceneDef>();
        foreach (var scene in SceneCatalog.allSceneDefs)
            if (scene.sceneType == SceneType.Stage && scene.stageOrder == stageOrder && (!scene.requiredExpansion || IsExpansionEnabled(scene.requiredExpansion)))
                choices.Add(scene);
        if (choices.Count > 0) nextStageScene = nextStageRng.NextElementUniform(choices);
    }

    // Leaves the current stage for the next scene, which begins as the new stage; a cleared stage counts.
    public void AdvanceStage(SceneDef nextScene)
    {
        if (!nextScene) return;
        var current = Stage.instance;
        // This stub swaps a Stage object within the same scene. The game instead has the server
        // load the next scene, which brings its own Stage.
        if (current && current.sceneDef && current.sceneDef.sceneType == SceneType.Stage) stageClearCount++;
        if (current) Destroy(current.gameObject);
        new GameObject("Stage").AddComponent<Stage>().sceneDef = nextScene;
    }
}

public class Stage : MonoBehaviour
{
    public static Stage instance { get; private set; }
    public static event Action<Stage> onServerStageBegin;
    public SceneDef sceneDef;

    void Start()
    {
        instance = this;
        SceneCatalog.mostRecentSceneDef = sceneDef;
        var run = Run.instance;
        // This stub picks the next stage by stage order from the clear count. For example, 1 clear
        // gives (1+1)%5+1 = 3 and 4 clears give 5%5+1 = 1. The game picks from the current scene's
        // list of destinations.
        if (run && sceneDef && sceneDef.sceneType == SceneType.Stage) run.PickNextStageScene((run.stageClearCount + 1) % Run.stagesPerLoop + 1);
        if (NetworkServer.active) onServerStageBegin?.Invoke(this);
    }

    void OnDestroy() { if (instance == this) instance = null; }
}

public class SceneExitController : MonoBehaviour
{
    /// <summary>
    /// This stub has no TeleportOut state between ExtractExp and Finished. After
    /// teleportOutDuration seconds in ExtractExp, FixedUpdate goes straight to Finished.
    /// </summary>
    public enum ExitState { Idle, ExtractExp, Finished }
    public static event Action<SceneExitController> onBeginExit;

    public SceneDef destinationScene;
    public bool useRunNextStageScene;
    public float teleportOutDuration = 4f;
    public ExitState exitState { get; private set; }
    float stateTimer;

    public void Begin()
    {
        if (NetworkServer.active && exitState == ExitState.Idle) SetState(ExitState.ExtractExp);
    }

    // ExtractExp raises onBeginExit; Finished takes the run to the destination.
    public void SetState(ExitState state)
    {
        exitState = state;
        stateTimer = 0f;
        if (state == ExitState.ExtractExp) onBeginExit?.Invoke(this);
        if (state == ExitState.Finished && Run.instance)
            Run.instance.AdvanceStage(useRunNextStageScene && Run.instance.nextStageScene ? Run.instance.nextStageScene : destinationScene);
    }

    void FixedUpdate()
    {
        if (exitState != ExitState.ExtractExp) return;
        stateTimer += Time.fixedDeltaTime;
        if (stateTimer >= teleportOutDuration) SetState(ExitState.Finished);
    }
}

public abstract class PickupDropTable : ScriptableObject
{
    static readonly List<PickupDropTable> instancesList = new();

    void OnEnable() { instancesList.Add(this); }
    void OnDisable() { instancesList.Remove(this); }

    protected abstract void Regenerate(Run run);
    public abstract PickupIndex GenerateDrop(Xoroshiro128Plus rng);

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void RegenerateAll(Run run)
    {
        foreach (var table in instancesList) table.Regenerate(run);
    }
}

// Drops from the run's lists, each list weighted as a whole.
public class BasicPickupDropTable : PickupDropTable
{
    /// <summary>
    /// This stub has only these eight weights. The game's BasicPickupDropTable also weighs the void
    /// tiers and filters items by required and banned tags.
    /// </summary>
    public float tier1Weight, tier2Weight, tier3Weight, bossWeight, lunarItemWeight, lunarEquipmentWeight, lunarCombinedWeight, equipmentWeight;
    readonly List<(PickupIndex pickup, float weight)> choices = new();
    bool generated;

    protected override void Regenerate(Run run)
    {
        choices.Clear();
        Add(run.availableTier1DropList, tier1Weight); Add(run.availableTier2DropList, tier2Weight);
        Add(run.availableTier3DropList, tier3Weight); Add(run.availableBossDropList, bossWeight);
        Add(run.availableLunarItemDropList, lunarItemWeight); Add(run.availableLunarEquipmentDropList, lunarEquipmentWeight);
        Add(run.availableLunarCombinedDropList, lunarCombinedWeight); Add(run.availableEquipmentDropList, equipmentWeight);
        generated = true;
    }

    void Add(List<PickupIndex> list, float weight)
    {
        if (weight > 0f) foreach (var p in list) choices.Add((p, weight / list.Count));
    }

    // A table made during a run fills itself from the run on first use.
    public override PickupIndex GenerateDrop(Xoroshiro128Plus rng)
    {
        if (!generated && Run.instance) Regenerate(Run.instance);
        float total = 0f;
        foreach (var c in choices) total += c.weight;
        float roll = rng.nextNormalizedFloat * total;
        foreach (var c in choices) if ((roll -= c.weight) < 0f) return c.pickup;
        return choices.Count > 0 ? choices[choices.Count - 1].pickup : PickupIndex.none;
    }
}

// A pickup in flight; the host finds them with Object.FindObjectsOfType<PickupDropletController>().
public class PickupDropletController : MonoBehaviour
{
    public UniquePickup pickupState;

    /// <summary>
    /// This stub ignores velocity and isTemporary: the droplet stays where it is made and never
    /// turns into a pickup. In the game it flies off with the velocity and becomes a pickup when it
    /// lands.
    /// </summary>
    public static void CreatePickupDroplet(UniquePickup pickup, Vector3 position, Vector3 velocity, bool isTemporary)
    {
        var go = new GameObject("PickupDroplet");
        go.transform.position = position;
        var droplet = go.AddComponent<PickupDropletController>();
        droplet.pickupState = pickup;
        go.AddComponent<NetworkIdentity>();
        NetworkServer.Spawn(go);
    }
}

public class EffectData
{
    public Vector3 origin;
    public Quaternion rotation = Quaternion.identity;
    public float scale = 1f;
}

public static class EffectManager
{
    // Every client shares this process's world, so the effect is made once.
    public static void SpawnEffect(GameObject effectPrefab, EffectData effectData, bool transmit)
    {
        if (!effectPrefab) return;
        var go = UnityEngine.Object.Instantiate(effectPrefab, effectData.origin, effectData.rotation);
        go.transform.localScale = effectPrefab.transform.localScale * effectData.scale;
    }
}

// The pop-ups a player's master queues, such as "item A became item B"; the stand-in shows none.
public class CharacterMasterNotificationQueue : MonoBehaviour
{
    public enum TransformationType { Default, ContagiousVoid, CloverVoid }

    public static void SendTransformNotification(CharacterMaster characterMaster, ItemIndex oldIndex, ItemIndex newIndex, TransformationType transformationType) { }

    public static void SendTransformNotification(CharacterMaster characterMaster, EquipmentIndex oldIndex, EquipmentIndex newIndex, TransformationType transformationType) { }
}
