/* Stand-in for the game (RoR2): the content definitions (items, equipment, pickups, scenes, unlockables,
 * expansions, item relationships), their indices, and the catalogs filled from the loaded content packs. */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RoR2
{
    public enum ItemIndex { None = -1 }
    public enum EquipmentIndex { None = -1 }
    public enum BodyIndex { None = -1 }
    public enum ItemTier { Tier1, Tier2, Tier3, Lunar, Boss, NoTier, VoidTier1, VoidTier2, VoidTier3, VoidBoss }
    public enum SceneType { Invalid = -1, Stage, Intermission }

    public class ItemDef : ScriptableObject
    {
        public ItemIndex itemIndex = ItemIndex.None;
        public ItemTier tier;
        public string nameToken, descriptionToken;
        public bool hidden;
        public Sprite pickupIconSprite;
        public ExpansionManagement.ExpansionDef requiredExpansion;

        public struct Pair { public ItemDef itemDef1, itemDef2; }
    }

    public class EquipmentDef : ScriptableObject
    {
        public EquipmentIndex equipmentIndex = EquipmentIndex.None;
        public string nameToken, descriptionToken;
        public bool isLunar, canDrop = true;
        public float cooldown = 45f;
        public Sprite pickupIconSprite;
        public UnlockableDef unlockableDef;
        public ExpansionManagement.ExpansionDef requiredExpansion;
    }

    public class UnlockableDef : ScriptableObject
    {
        public string cachedName, nameToken;
        public Sprite achievementIcon;
        public Func<string> getHowToUnlockString, getUnlockedString;
    }

    public class SceneDef : ScriptableObject
    {
        public string cachedName, nameToken;
        public SceneType sceneType;
        public int stageOrder;   // 1-5: its place in a loop; 0: the run never picks it as the next stage
        public ExpansionManagement.ExpansionDef requiredExpansion;
    }

    public class ItemRelationshipType : ScriptableObject { }

    public class ItemRelationshipProvider : ScriptableObject
    {
        public ItemRelationshipType relationshipType;
        public ItemDef.Pair[] relationships;
    }

    public class PickupDef
    {
        public PickupIndex pickupIndex;
        public string internalName, nameToken;
        public ItemIndex itemIndex = ItemIndex.None;
        public EquipmentIndex equipmentIndex = EquipmentIndex.None;
        public Sprite iconSprite;
        public Color darkColor;
        public bool isLunar;
        public UnlockableDef unlockableDef;
    }

    public struct PickupIndex : IEquatable<PickupIndex>
    {
        public readonly int value;
        public static readonly PickupIndex none = new PickupIndex(-1);
        public PickupIndex(int value) { this.value = value < 0 ? -1 : value; }
        public bool isValid => value >= 0 && value < PickupCatalog.pickupCount;
        public bool Equals(PickupIndex other) => value == other.value;
        public override bool Equals(object obj) => obj is PickupIndex p && p.value == value;
        public override int GetHashCode() => value;
        public static bool operator ==(PickupIndex a, PickupIndex b) => a.value == b.value;
        public static bool operator !=(PickupIndex a, PickupIndex b) => a.value != b.value;
    }

    public struct UniquePickup
    {
        public PickupIndex pickupIndex;
        public float decayValue;   // above 0 for a temporary item
        public static readonly UniquePickup none = new UniquePickup(PickupIndex.none);
        public UniquePickup(PickupIndex pickupIndex) { this.pickupIndex = pickupIndex; decayValue = 0f; }
    }

    public static class ItemCatalog
    {
        static ItemDef[] defs = new ItemDef[0];
        static readonly Dictionary<ItemRelationshipType, List<ItemDef.Pair>> pairs = new();
        public static ItemDef[] allItemDefs => defs;
        public static int itemCount => defs.Length;

        internal static void SetItemDefs(ItemDef[] all, IEnumerable<ItemRelationshipProvider> providers)
        {
            defs = all;
            for (int i = 0; i < all.Length; i++) all[i].itemIndex = (ItemIndex)i;
            foreach (var p in providers)
            {
                if (!pairs.TryGetValue(p.relationshipType, out var list)) pairs[p.relationshipType] = list = new();
                list.AddRange(p.relationships);
            }
        }

        public static ItemDef GetItemDef(ItemIndex index) => index >= 0 && (int)index < defs.Length ? defs[(int)index] : null;
        public static ItemIndex FindItemIndex(string name) => Array.Find(defs, d => d.name == name)?.itemIndex ?? ItemIndex.None;
        public static ItemDef.Pair[] GetItemPairsForRelationship(ItemRelationshipType type)
            => type && pairs.TryGetValue(type, out var list) ? list.ToArray() : new ItemDef.Pair[0];
    }

    public static class EquipmentCatalog
    {
        static EquipmentDef[] defs = new EquipmentDef[0];
        public static EquipmentDef[] equipmentDefs => defs;

        internal static void SetEquipmentDefs(EquipmentDef[] all)
        {
            defs = all;
            for (int i = 0; i < all.Length; i++) all[i].equipmentIndex = (EquipmentIndex)i;
        }

        public static EquipmentDef GetEquipmentDef(EquipmentIndex index) => index >= 0 && (int)index < defs.Length ? defs[(int)index] : null;
        public static EquipmentIndex FindEquipmentIndex(string name) => Array.Find(defs, d => d.name == name)?.equipmentIndex ?? EquipmentIndex.None;
    }

    // One pickup for each item, then one for each equipment.
    public static class PickupCatalog
    {
        static readonly List<PickupDef> defs = new();
        public static int pickupCount => defs.Count;

        static Color TierColor(ItemTier tier) => tier switch
        {
            ItemTier.Tier1 => Color.white,
            ItemTier.Tier2 => new Color32(0x77, 0xFF, 0x17, 0xFF),
            ItemTier.Tier3 => new Color32(0xE7, 0x54, 0x3A, 0xFF),
            ItemTier.Lunar => new Color32(0x30, 0x7F, 0xFF, 0xFF),
            ItemTier.Boss => new Color32(0xFF, 0xEB, 0x04, 0xFF),
            ItemTier.NoTier => Color.gray,
            _ => new Color32(0xED, 0x7F, 0xCD, 0xFF),   // the void tiers
        };

        static void Add(PickupDef def, Color color)
        {
            def.pickupIndex = new PickupIndex(defs.Count);
            def.darkColor = new Color(color.r * 0.6f, color.g * 0.6f, color.b * 0.6f, color.a);
            defs.Add(def);
        }

        internal static void Init()
        {
            foreach (var item in ItemCatalog.allItemDefs)
                Add(new PickupDef
                {
                    internalName = "ItemIndex." + item.name, nameToken = item.nameToken, itemIndex = item.itemIndex,
                    iconSprite = item.pickupIconSprite, isLunar = item.tier == ItemTier.Lunar,
                }, TierColor(item.tier));
            foreach (var eq in EquipmentCatalog.equipmentDefs)
                Add(new PickupDef
                {
                    internalName = "EquipmentIndex." + eq.name, nameToken = eq.nameToken, equipmentIndex = eq.equipmentIndex,
                    iconSprite = eq.pickupIconSprite, isLunar = eq.isLunar, unlockableDef = eq.unlockableDef,
                }, eq.isLunar ? TierColor(ItemTier.Lunar) : new Color32(0xFF, 0x80, 0x00, 0xFF));
        }

        public static PickupDef GetPickupDef(PickupIndex index) => index.value >= 0 && index.value < defs.Count ? defs[index.value] : null;
        public static PickupIndex FindPickupIndex(ItemIndex index) => index >= 0 && (int)index < ItemCatalog.itemCount ? new PickupIndex((int)index) : PickupIndex.none;
        public static PickupIndex FindPickupIndex(EquipmentIndex index)
            => index >= 0 && (int)index < EquipmentCatalog.equipmentDefs.Length ? new PickupIndex(ItemCatalog.itemCount + (int)index) : PickupIndex.none;
    }

    public static class BodyCatalog
    {
        static GameObject[] prefabs = new GameObject[0];

        internal static void SetBodyPrefabs(GameObject[] all)
        {
            prefabs = all;
            for (int i = 0; i < all.Length; i++) all[i].GetComponent<CharacterBody>().bodyIndex = (BodyIndex)i;
        }

        public static BodyIndex FindBodyIndex(string bodyName) => (BodyIndex)Array.FindIndex(prefabs, p => p.name == bodyName);
        public static GameObject GetBodyPrefab(BodyIndex index) => index >= 0 && (int)index < prefabs.Length ? prefabs[(int)index] : null;
        public static string GetBodyName(BodyIndex index) => GetBodyPrefab(index)?.name;
        public static GameObject FindBodyPrefab(string bodyName) => GetBodyPrefab(FindBodyIndex(bodyName));
    }

    public static class SceneCatalog
    {
        static SceneDef[] defs = new SceneDef[0];
        public static SceneDef[] allSceneDefs => defs;
        public static SceneDef mostRecentSceneDef { get; internal set; }   // the scene of the stage that began last

        internal static void SetSceneDefs(SceneDef[] all) { defs = all; }
        public static SceneDef FindSceneDef(string name) => Array.Find(defs, d => d.cachedName == name);
        /// <summary>
        /// This stub gives back the scene that Stage last recorded, unlike the game, which looks up
        /// the SceneDef of Unity's active scene.
        /// </summary>
        public static SceneDef GetSceneDefForCurrentScene() => mostRecentSceneDef;
    }

    public static class UnlockableCatalog
    {
        static UnlockableDef[] defs = new UnlockableDef[0];
        internal static void SetUnlockableDefs(UnlockableDef[] all) { defs = all; }
        public static UnlockableDef GetUnlockableDef(string name) => Array.Find(defs, d => d.cachedName == name);
    }
}

namespace RoR2.ExpansionManagement
{
    public class ExpansionDef : ScriptableObject { }

    public static class ExpansionCatalog
    {
        public static ExpansionDef[] expansionDefs { get; private set; } = new ExpansionDef[0];
        internal static void SetExpansionDefs(ExpansionDef[] all) { expansionDefs = all; }
    }
}

namespace RoR2.Items
{
    // Which void item corrupts which item, from the ContagiousItem relationship.
    public static class ContagiousItemManager
    {
        public struct TransformationInfo { public ItemIndex originalItem, transformedItem; }

        public static TransformationInfo[] transformationInfos { get; private set; } = new TransformationInfo[0];

        internal static void Init()
        {
            transformationInfos = Array.ConvertAll(ItemCatalog.GetItemPairsForRelationship(DLC1Content.ItemRelationshipTypes.ContagiousItem),
                pair => new TransformationInfo { originalItem = pair.itemDef1.itemIndex, transformedItem = pair.itemDef2.itemIndex });
        }
    }
}
