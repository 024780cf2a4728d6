/* Stand-in for the game (RoR2): characters and players: Inventory, CharacterMaster, PlayerCharacterMasterController,
 * NetworkUser, LocalUser, LocalUserManager, UserProfile, CharacterBody, HealthComponent, damage and death
 * (DamageInfo, DamageType, DamageReport, GlobalEventManager) and Util. */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Networking;

namespace RoR2;

public class Inventory : MonoBehaviour
{
    int[] stacks, tempStacks;   // counts by ItemIndex, made on first use
    EquipmentIndex equipment = EquipmentIndex.None;
    public List<ItemIndex> itemAcquisitionOrder = new();

    public EquipmentIndex currentEquipmentIndex => equipment;

    static bool Valid(ItemIndex index) => index >= 0 && (int)index < ItemCatalog.itemCount;
    public int GetItemCountPermanent(ItemIndex index) => Valid(index) && stacks != null ? stacks[(int)index] : 0;
    public int GetItemCountPermanent(ItemDef def) => def ? GetItemCountPermanent(def.itemIndex) : 0;

    public void GiveItemPermanent(ItemIndex index, int count = 1)
    {
        if (!Valid(index) || count <= 0) return;
        stacks ??= new int[ItemCatalog.itemCount];
        if (stacks[(int)index] == 0) itemAcquisitionOrder.Add(index);
        stacks[(int)index] += count;
        Discover(PickupCatalog.FindPickupIndex(index));
    }
    public void GiveItemPermanent(ItemDef def, int count = 1) { if (def) GiveItemPermanent(def.itemIndex, count); }

    public void RemoveItemPermanent(ItemIndex index, int count = 1)
    {
        int have = GetItemCountPermanent(index);
        if (have == 0 || count <= 0) return;
        stacks[(int)index] = Math.Max(0, have - count);
        if (stacks[(int)index] == 0) itemAcquisitionOrder.Remove(index);
    }
    public void RemoveItemPermanent(ItemDef def, int count = 1) { if (def) RemoveItemPermanent(def.itemIndex, count); }

    // Temporary items are counted apart from the permanent ones.
    public void GiveItemTemp(ItemIndex index, float decayValue)
    {
        if (!Valid(index)) return;
        tempStacks ??= new int[ItemCatalog.itemCount];
        tempStacks[(int)index]++;
        Discover(PickupCatalog.FindPickupIndex(index));
    }

    public void SetEquipmentIndex(EquipmentIndex index)
    {
        equipment = index;
        Discover(PickupCatalog.FindPickupIndex(index));
    }

    // A local player's profile remembers the pickups they have had.
    void Discover(PickupIndex pickup)
    {
        var pcmc = GetComponent<PlayerCharacterMasterController>();
        var user = pcmc && pcmc.networkUser ? pcmc.networkUser.localUser : null;
        if (user != null && pickup.isValid) user.userProfile.DiscoverPickup(pickup);
    }
}

public class CharacterMaster : MonoBehaviour
{
    public GameObject bodyPrefab;
    public bool isBoss;
    GameObject bodyInstanceObject;

    public Inventory inventory => GetComponent<Inventory>();
    public PlayerCharacterMasterController playerCharacterMasterController => GetComponent<PlayerCharacterMasterController>();
    public CharacterBody GetBody() => bodyInstanceObject ? bodyInstanceObject.GetComponent<CharacterBody>() : null;

    public CharacterBody SpawnBody(Vector3 position, Quaternion rotation)
    {
        if (!bodyPrefab) return null;
        bodyInstanceObject = Instantiate(bodyPrefab, position, rotation);
        var body = bodyInstanceObject.GetComponent<CharacterBody>();
        body.masterObject = gameObject;
        NetworkServer.Spawn(bodyInstanceObject);
        return body;
    }
}

public class PlayerCharacterMasterController : MonoBehaviour
{
    static readonly List<PlayerCharacterMasterController> instancesList = new();
    public static readonly ReadOnlyCollection<PlayerCharacterMasterController> instances = instancesList.AsReadOnly();

    public string finalMessageTokenServer;
    NetworkUser user;

    public CharacterMaster master => GetComponent<CharacterMaster>();

    // Setting it links the user back to this controller.
    public NetworkUser networkUser
    {
        get => user;
        set
        {
            if (user && user.masterController == this) user.masterController = null;
            user = value;
            if (value) value.masterController = this;
        }
    }

    void OnEnable() { instancesList.Add(this); }
    void OnDisable() { instancesList.Remove(this); }
}

[RequireComponent(typeof(NetworkIdentity))]
public class NetworkUser : NetworkBehaviour
{
    static readonly List<NetworkUser> localPlayers = new();
    public static readonly ReadOnlyCollection<NetworkUser> readOnlyLocalPlayersList = localPlayers.AsReadOnly();

    public PlayerCharacterMasterController masterController;
    public LocalUser localUser { get; private set; }
    uint netLunarCoins;
    string nameOverride;

    public uint lunarCoins => netLunarCoins;
    public string userName
    {
        get => nameOverride ?? (localUser != null ? localUser.userProfile.name : "Player");
        set => nameOverride = value;
    }

    public void AwardLunarCoins(uint count) { netLunarCoins += count; }
    public void DeductLunarCoins(uint count) { netLunarCoins -= Math.Min(count, netLunarCoins); }

    // In one process every user is made here; those that find a local user without one are its local players.
    void OnEnable()
    {
        foreach (var local in LocalUserManager.readOnlyLocalUsersList)
            if (!local.currentNetworkUser)
            {
                localUser = local;
                local.currentNetworkUser = this;
                localPlayers.Add(this);
                break;
            }
    }

    void OnDisable()
    {
        localPlayers.Remove(this);
        if (localUser != null && localUser.currentNetworkUser == this) localUser.currentNetworkUser = null;
        localUser = null;
    }
}

public class UserProfile
{
    public string name = "Player";
    readonly HashSet<string> unlockables = new();
    readonly HashSet<string> achievements = new();
    readonly HashSet<PickupIndex> discoveredPickups = new();

    public bool HasUnlockable(UnlockableDef def) => def && unlockables.Contains(def.cachedName);
    public void GrantUnlockable(UnlockableDef def) { if (def) unlockables.Add(def.cachedName); }
    public bool HasAchievement(string id) => achievements.Contains(id);
    public void AddAchievement(string id) { achievements.Add(id); }
    public bool HasDiscoveredPickup(PickupIndex pickup) => discoveredPickups.Contains(pickup);
    public void DiscoverPickup(PickupIndex pickup) { discoveredPickups.Add(pickup); }
}

public class LocalUser
{
    public UserProfile userProfile;
    public NetworkUser currentNetworkUser;
    public PlayerCharacterMasterController cachedMasterController => currentNetworkUser ? currentNetworkUser.masterController : null;
    public GameObject cachedMasterObject => cachedMasterController ? cachedMasterController.gameObject : null;
}

public static class LocalUserManager
{
    static readonly List<LocalUser> users = new();
    public static readonly ReadOnlyCollection<LocalUser> readOnlyLocalUsersList = users.AsReadOnly();
    public static LocalUser GetFirstLocalUser() => users.Count > 0 ? users[0] : null;

    // At start the one player at this machine signs in with their profile; their achievements start tracking.
    internal static void SignInFirstUser()
    {
        if (users.Count > 0) return;
        var user = new LocalUser { userProfile = new UserProfile() };
        users.Add(user);
        AchievementManager.OnUserSignIn(user);
    }
}

public class CharacterBody : MonoBehaviour
{
    static readonly List<CharacterBody> instancesList = new();
    public static readonly ReadOnlyCollection<CharacterBody> readOnlyInstancesList = instancesList.AsReadOnly();

    public BodyIndex bodyIndex = BodyIndex.None;
    public float baseMaxHealth = 100f, baseMaxShield;
    public GameObject masterObject;

    public CharacterMaster master => masterObject ? masterObject.GetComponent<CharacterMaster>() : null;
    public Inventory inventory => master ? master.inventory : null;
    public bool isPlayerControlled => master && master.playerCharacterMasterController;
    public HealthComponent healthComponent => GetComponent<HealthComponent>();
    public ModelLocator modelLocator => GetComponent<ModelLocator>();
    public InputBankTest inputBank => GetComponent<InputBankTest>();
    public HurtBoxGroup hurtBoxGroup => modelLocator && modelLocator.modelTransform ? modelLocator.modelTransform.GetComponent<HurtBoxGroup>() : null;
    public HurtBox mainHurtBox => hurtBoxGroup ? hurtBoxGroup.mainHurtBox : null;
    public Vector3 corePosition => transform.position;

    public bool isBoss
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get => master && master.isBoss;
    }

    void OnEnable() { instancesList.Add(this); }
    void OnDisable() { instancesList.Remove(this); }
}

[Flags]
public enum DamageType : uint
{
    Generic = 0,
    VoidDeath = 1 << 16,
}

public class DamageInfo
{
    public float damage;
    public GameObject attacker, inflictor;
    public Vector3 position;
    public DamageType damageType;
}

public class DamageReport
{
    public readonly DamageInfo damageInfo;
    public readonly HealthComponent victim;
    public readonly CharacterBody victimBody, attackerBody;
    public readonly CharacterMaster victimMaster;
    public readonly GameObject attacker;
    public readonly float damageDealt;

    public DamageReport(DamageInfo damageInfo, HealthComponent victim, float damageDealt)
    {
        this.damageInfo = damageInfo;
        this.victim = victim;
        this.damageDealt = damageDealt;
        attacker = damageInfo.attacker;
        attackerBody = attacker ? attacker.GetComponent<CharacterBody>() : null;
        victimBody = victim ? victim.body : null;
        victimMaster = victimBody ? victimBody.master : null;
    }
}

public class HealthComponent : MonoBehaviour
{
    public CharacterBody body;
    public float health, shield;
    bool deathReported;

    public float fullHealth => body ? body.baseMaxHealth : 0f;
    public float fullShield => body ? body.baseMaxShield : 0f;
    public float fullCombinedHealth => fullHealth + fullShield;
    public float combinedHealth => health + shield;
    public bool alive => health > 0f;

    public float Networkhealth
    {
        get => health;
        [MethodImpl(MethodImplOptions.NoInlining)]
        set => health = value;
    }
    public float Networkshield { get => shield; set => shield = value; }

    void Awake()
    {
        body = GetComponent<CharacterBody>();
        if (health <= 0f && !deathReported) health = fullHealth;   // a new body starts at full health
    }

    // Shield takes the hit first, then health; a hit flagged VoidDeath takes everything from a body that is no boss.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void TakeDamage(DamageInfo damageInfo)
    {
        // This stub runs on clients too and applies no armor, barrier or damage-changing items,
        // unlike the game, which returns early unless NetworkServer.active and reduces the hit by
        // armor first.
        if (damageInfo == null || !alive) return;
        float damage = damageInfo.damage;
        if ((damageInfo.damageType & DamageType.VoidDeath) != 0 && !(body && body.isBoss)) damage = combinedHealth;
        float fromShield = Mathf.Min(shield, damage);
        if (fromShield > 0f) Networkshield = shield - fromShield;
        float toHealth = damage - fromShield;
        if (toHealth > 0f) Networkhealth = Mathf.Max(0f, health - toHealth);
        if (!alive) Die(damageInfo, damage);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Suicide(GameObject killerOverride = null, GameObject inflictorOverride = null, DamageType damageType = DamageType.Generic)
        => Kill(killerOverride, inflictorOverride, damageType);

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void TrueKill(GameObject killerOverride = null, GameObject inflictorOverride = null, DamageType damageType = DamageType.Generic)
        => Kill(killerOverride, inflictorOverride, damageType);

    void Kill(GameObject killer, GameObject inflictor, DamageType damageType)
    {
        if (alive) Die(new DamageInfo { attacker = killer, inflictor = inflictor, damage = combinedHealth, damageType = damageType, position = transform.position }, combinedHealth);
    }

    // Health and shield go to zero and the death is reported once.
    [MethodImpl(MethodImplOptions.NoInlining)]
    void Die(DamageInfo damageInfo, float damageDealt)
    {
        Networkshield = 0f;
        Networkhealth = 0f;
        if (alive || deathReported) return;
        deathReported = true;
        GlobalEventManager.OnCharacterDeath(new DamageReport(damageInfo, this, damageDealt));
    }
}

public static class GlobalEventManager
{
    const int deathQuoteCount = 3;

    /// <summary>
    /// Only a player's death does anything in this stub; the game's handler also runs on-kill item
    /// effects and raises GlobalEventManager.onCharacterDeathGlobal.
    /// </summary>
    public static void OnCharacterDeath(DamageReport damageReport)
    {
        var pcmc = damageReport.victimMaster ? damageReport.victimMaster.playerCharacterMasterController : null;
        if (pcmc && pcmc.networkUser) OnPlayerCharacterDeath(damageReport, pcmc.networkUser);
    }

    // The player's death quote goes to everyone and is kept as their final message.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void OnPlayerCharacterDeath(DamageReport damageReport, NetworkUser victimNetworkUser)
    {
        string token = "PLAYER_DEATH_QUOTE_" + UnityEngine.Random.Range(0, deathQuoteCount);
        if (victimNetworkUser.masterController) victimNetworkUser.masterController.finalMessageTokenServer = token;
        Chat.SendBroadcastChat(new Chat.PlayerDeathChatMessage
        {
            baseToken = token,
            paramTokens = new[] { victimNetworkUser.userName },
        });
    }
}

/// <summary>
/// CheckRoll ignores effectOriginMaster in this stub, so luck never changes a roll, unlike the
/// game, which rerolls by the master's luck.
/// </summary>
public static class Util
{
    // Rolls a percentage: true with percentChance in 100.
    public static bool CheckRoll(float percentChance, CharacterMaster effectOriginMaster = null)
        => percentChance > 0f && UnityEngine.Random.Range(0f, 100f) < percentChance;

    public static GameObject FindNetworkObject(NetworkInstanceId networkInstanceId)
        => NetworkServer.active ? NetworkServer.FindLocalObject(networkInstanceId) : ClientScene.FindLocalObject(networkInstanceId);

    // The stand-in has no sound engine: nothing plays and no playing id comes back.
    public static uint PlaySound(string soundString, GameObject gameObject) => 0;

    public static Quaternion QuaternionSafeLookRotation(Vector3 forward, Vector3 upwards)
        => forward == Vector3.zero ? Quaternion.identity : Quaternion.LookRotation(forward, upwards);
}
