/* Stand-in for the game (RoR2): the game's own content packs, RoR2Content and DLC1Content: expansions, items
 * (with what each void item corrupts), equipment, scenes and their English names, the body prefabs (players and
 * the shopkeeper Newt) and the player master prefab, registered with Addressables; and the static fields the
 * game fills from the loaded packs by name. */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using RoR2.ContentManagement;
using RoR2.ExpansionManagement;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;

namespace RoR2;

// Builds a pack from rows of text: "name|field|field...".
public abstract class GameContentPack : IContentPackProvider
{
    protected readonly ContentPack pack = new();
    static readonly Dictionary<string, ItemDef> itemsByName = new();
    public abstract string identifier { get; }
    protected abstract void Build();

    public IEnumerator LoadStaticContentAsync(LoadStaticContentAsyncArgs args) { Build(); args.ReportProgress(1f); yield break; }
    public IEnumerator GenerateContentPackAsync(GetContentPackAsyncArgs args) { ContentPack.Copy(pack, args.output); args.ReportProgress(1f); yield break; }
    public IEnumerator FinalizeAsync(FinalizeAsyncArgs args) { args.ReportProgress(1f); yield break; }

    protected static void English(string token, string text) => Language.english.SetStringByToken(token, text);
    static Sprite BlankIcon() => Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
    static T Asset<T>(string name) where T : ScriptableObject { var a = ScriptableObject.CreateInstance<T>(); a.name = name; return a; }

    protected ExpansionDef Expansion(string name)
    {
        var def = Asset<ExpansionDef>(name);
        pack.expansionDefs.Add(new[] { def });
        return def;
    }

    // name|tier|English ("" for a hidden item)|the items it corrupts, if it is a void item
    protected List<ItemDef.Pair> Items(ExpansionDef expansion, params string[] rows)
    {
        var corruptions = new List<ItemDef.Pair>();
        foreach (var row in rows)
        {
            var f = row.Split('|');
            var def = itemsByName[f[0]] = Asset<ItemDef>(f[0]);
            def.tier = Enum.Parse<ItemTier>(f[1]);
            def.hidden = f[2] == "";
            def.nameToken = "ITEM_" + f[0].ToUpperInvariant() + "_NAME";
            def.descriptionToken = "ITEM_" + f[0].ToUpperInvariant() + "_DESC";
            def.pickupIconSprite = BlankIcon();
            def.requiredExpansion = expansion;
            English(def.nameToken, f[2]);
            pack.itemDefs.Add(new[] { def });
            if (f.Length > 3) foreach (var original in f[3].Split(',')) corruptions.Add(new ItemDef.Pair { itemDef1 = itemsByName[original], itemDef2 = def });
        }
        return corruptions;
    }

    // name|English|lunar or nodrop
    protected void Equipment(ExpansionDef expansion, params string[] rows)
    {
        foreach (var row in rows)
        {
            var f = row.Split('|');
            var def = Asset<EquipmentDef>(f[0]);
            def.isLunar = f[2] == "lunar";
            def.canDrop = f[2] != "nodrop";
            def.nameToken = "EQUIPMENT_" + f[0].ToUpperInvariant() + "_NAME";
            def.descriptionToken = "EQUIPMENT_" + f[0].ToUpperInvariant() + "_DESC";
            def.pickupIconSprite = BlankIcon();
            def.requiredExpansion = expansion;
            English(def.nameToken, f[1]);
            pack.equipmentDefs.Add(new[] { def });
        }
    }

    // name|type|stage order|English|expansion
    protected void Scenes(params string[] rows)
    {
        foreach (var row in rows)
        {
            var f = row.Split('|');
            var def = Asset<SceneDef>(f[0]);
            def.cachedName = f[0];
            def.sceneType = Enum.Parse<SceneType>(f[1]);
            def.stageOrder = int.Parse(f[2]);
            def.nameToken = "MAP_" + f[0].ToUpperInvariant() + "_TITLE";
            foreach (var e in pack.expansionDefs) if (e.name == f[4]) def.requiredExpansion = e;
            English(def.nameToken, f[3]);
            pack.sceneDefs.Add(new[] { def });
        }
    }

    // Fills each public static field of the content class's nested classes with the loaded asset of that name.
    internal static void PopulateFields(Type contentType)
    {
        foreach (var nested in contentType.GetNestedTypes())
            foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                object asset = null;
                if (field.FieldType == typeof(ItemDef)) asset = ItemCatalog.GetItemDef(ItemCatalog.FindItemIndex(field.Name));
                if (field.FieldType == typeof(EquipmentDef)) asset = EquipmentCatalog.GetEquipmentDef(EquipmentCatalog.FindEquipmentIndex(field.Name));
                foreach (var p in ContentManager.allLoadedContentPacks)
                    if (field.FieldType == typeof(ItemRelationshipType)) asset ??= p.itemRelationshipTypes.Find(field.Name);
                field.SetValue(null, asset);
            }
    }
}

public class RoR2Content : GameContentPack
{
    public static class Items
    {
        /// <summary>
        /// Only these ten fields exist here, so PopulateFields fills only them. The game's
        /// RoR2Content.Items has a field for every base item.
        /// </summary>
        public static ItemDef Pearl, ShinyPearl, ScrapWhite, ScrapGreen, ScrapRed, ScrapYellow,
            LunarPrimaryReplacement, LunarSecondaryReplacement, LunarUtilityReplacement, LunarSpecialReplacement;
    }

    public override string identifier => "RoR2.BaseContent";

    protected override void Build()
    {
        foreach (var row in new[] {
            "PLAYER_DEATH_QUOTE_0|{0} has died.", "PLAYER_DEATH_QUOTE_1|{0} was turned to dust.", "PLAYER_DEATH_QUOTE_2|{0} met their end.",
            "UNLOCK_VIA_ACHIEVEMENT_FORMAT|Complete the \"{0}\" challenge to unlock.\n{1}", "UNLOCKED_FORMAT|Unlocked by \"{0}\": {1}",
            "UNIDENTIFIED|???", "ARTIFACT_COMMAND_CUBE_PICKER_HEADER|Choose an item",
            "ARTIFACT_COMMAND_CUBE_INTERACTION_PROMPT|Open Command Essence" })
            English(row.Split('|')[0], row.Split('|')[1]);
        // In this stub the base pack holds the DLC2 expansion, and below it DLC2's scenes. In the
        // game these come from DLC2's own content pack.
        Expansion("DLC2"); Expansion("DLC3"); Expansion("DLC4");
        // This stub registers only these items, and below them a few equipment and scenes, far
        // fewer than the game has.
        Items(null, "Syringe|Tier1|Soldier's Syringe", "Bear|Tier1|Tougher Times", "CritGlasses|Tier1|Lens-Maker's Glasses",
            "ScrapWhite|Tier1|Item Scrap, White", "Missile|Tier2|AtG Missile Mk. 1", "Thorns|Tier2|Razorwire",
            "ScrapGreen|Tier2|Item Scrap, Green", "ExtraLife|Tier3|Dio's Best Friend", "ScrapRed|Tier3|Item Scrap, Red",
            "Knurl|Boss|Titanic Knurl", "BeetleGland|Boss|Queen's Gland", "ScrapYellow|Boss|Item Scrap, Yellow",
            "Pearl|Boss|Pearl", "ShinyPearl|Boss|Irradiant Pearl", "LunarPrimaryReplacement|Lunar|Visions of Heresy",
            "LunarSecondaryReplacement|Lunar|Hooks of Heresy", "LunarUtilityReplacement|Lunar|Strides of Heresy",
            "LunarSpecialReplacement|Lunar|Essence of Heresy", "GoldOnHit|Lunar|Brittle Crown",
            "DrizzlePlayerHelper|NoTier|");
        Equipment(null, "CommandMissile|Disposable Missile Launcher|", "Fruit|Foreign Fruit|", "Meteor|Glowing Meteorite|lunar",
            "LunarPortalOnUse|Elegy of Extinction|lunar");
        Scenes("golemplains|Stage|1|Titanic Plains|", "blackbeach|Stage|1|Distant Roost|", "goolake|Stage|2|Abandoned Aqueduct|",
            "frozenwall|Stage|3|Rallypoint Delta|", "dampcavesimple|Stage|4|Abyssal Depths|", "skymeadow|Stage|5|Sky Meadow|",
            "moon2|Stage|0|Commencement|", "bazaar|Intermission|0|Bazaar Between Time|", "goldshores|Intermission|0|Gilded Coast|",
            "arena|Intermission|0|Void Fields|", "lemuriantemple|Stage|3|Reformed Altar|DLC2", "habitat|Stage|5|Treeborn Colony|DLC2",
            "habitatfall|Stage|5|Golden Dieback|DLC2", "meridian|Stage|0|Prime Meridian|DLC2");
        // name|address folder|health
        foreach (var row in new[] {
            "CommandoBody|Base/Commando|110", "HuntressBody|Base/Huntress|90", "MageBody|Base/Mage|110",
            "EngiBody|Base/Engi|130", "CrocoBody|Base/Croco|160", "HereticBody|Base/Heretic|440",
            "VoidSurvivorBody|DLC1/VoidSurvivor|130", "FalseSonBody|DLC2/FalseSon|180", "ChefBody|DLC2/Chef|130" })
        {
            var f = row.Split('|');
            pack.bodyPrefabs.Add(new[] { PlayerBody(f[0], f[1], float.Parse(f[2])) });
        }
        pack.bodyPrefabs.Add(new[] { ShopkeeperBody() });
        Addressables.Register("RoR2/Base/Core/PlayerMaster.prefab", Prefab("PlayerMaster", typeof(NetworkIdentity), typeof(Inventory),
            typeof(CharacterMaster), typeof(PlayerCharacterMasterController)));
    }

    // Prefabs are kept out of the world, so their components wake only in the copies.
    static GameObject Prefab(string name, params Type[] components)
    {
        var go = new GameObject(name);
        GameObject.MarkAsPrefab(go);
        foreach (var type in components) go.AddComponent(type);
        return go;
    }

    static Transform Child(Transform parent, string name)
    {
        var t = new GameObject(name).transform;
        t.SetParent(parent, false);
        return t;
    }

    // A body: CharacterBody, HealthComponent, NetworkIdentity and a model "ModelBase/<model>" with a main hurtbox.
    static GameObject Body(string name, float health, string modelName, out Transform model)
    {
        // Stub bodies carry only these components, a model and hurtboxes. The game's body prefabs
        // also have a motor, a skill locator, state machines and much more.
        var go = Prefab(name, typeof(NetworkIdentity), typeof(CharacterBody), typeof(HealthComponent));
        var body = go.GetComponent<CharacterBody>();
        body.baseMaxHealth = go.GetComponent<HealthComponent>().health = health;
        model = Child(Child(go.transform, "ModelBase"), modelName);
        go.AddComponent<ModelLocator>().modelTransform = model;
        var group = model.gameObject.AddComponent<HurtBoxGroup>();
        group.mainHurtBox = AddHurtBox(model, "MainHurtBox");
        group.hurtBoxes = new[] { group.mainHurtBox };
        return go;
    }

    static HurtBox AddHurtBox(Transform model, string name)
    {
        var box = Child(model, name).gameObject.AddComponent<HurtBox>();
        box.hurtBoxGroup = model.GetComponent<HurtBoxGroup>();
        box.healthComponent = model.parent.parent.GetComponent<HealthComponent>();   // the body under ModelBase/<model>
        return box;
    }

    static GameObject PlayerBody(string name, string folder, float health)
    {
        var go = Body(name, health, "mdl" + name.Substring(0, name.Length - 4), out var model);
        go.AddComponent<Interactor>();
        go.AddComponent<InputBankTest>();
        go.AddComponent<EquipmentSlot>();
        var characterModel = model.gameObject.AddComponent<CharacterModel>();
        characterModel.body = go.GetComponent<CharacterBody>();
        // Every player body here shares the one display rule set behind UiContent.DisplayRulesKey.
        // In the game each survivor has its own.
        characterModel.itemDisplayRuleSet = Addressables.LoadAssetAsync<ItemDisplayRuleSet>(UiContent.DisplayRulesKey).WaitForCompletion();
        Addressables.Register("RoR2/" + folder + "/" + name + ".prefab", go);
        return go;
    }

    // Newt: a state machine "Body", an animated model with a "Body" layer, his mesh, and a weak point on his head.
    static GameObject ShopkeeperBody()
    {
        var go = Body("ShopkeeperBody", 10000f, "mdlNewtShopkeeper", out var model);
        go.AddComponent<EntityStateMachine>().customName = "Body";
        model.gameObject.AddComponent<Animator>().AddLayer("Body");
        Child(model, "NewtMesh").gameObject.AddComponent<MeshRenderer>();
        var head = AddHurtBox(model, "HeadHurtBox");
        head.isSniperTarget = true;
        var group = model.GetComponent<HurtBoxGroup>();
        group.hurtBoxes = new[] { group.mainHurtBox, head };
        Addressables.Register("RoR2/Base/Shopkeeper/ShopkeeperBody.prefab", go);
        return go;
    }
}

public class DLC1Content : GameContentPack
{
    public static class Items { public static ItemDef CritGlassesVoid; }
    public static class Equipment { public static EquipmentDef BossHunter, BossHunterConsumed; }
    public static class ItemRelationshipTypes { public static ItemRelationshipType ContagiousItem; }

    public override string identifier => "RoR2.DLC1";

    // The base game's pack is built before this one, so the items the void items corrupt exist.
    protected override void Build()
    {
        var dlc1 = Expansion("DLC1");
        var contagious = ScriptableObject.CreateInstance<ItemRelationshipType>();
        contagious.name = "ContagiousItem";
        pack.itemRelationshipTypes.Add(new[] { contagious });
        var provider = ScriptableObject.CreateInstance<ItemRelationshipProvider>();
        provider.relationshipType = contagious;
        provider.relationships = Items(dlc1, "CritGlassesVoid|VoidTier1|Lost Seer's Lenses|CritGlasses",
            "BearVoid|VoidTier1|Safer Spaces|Bear",
            "MissileVoid|VoidTier2|Plasma Shrimp|Missile", "ExtraLifeVoid|VoidTier3|Pluripotent Larva|ExtraLife",
            "VoidMegaCrabItem|VoidBoss|Newly Hatched Zoea|Knurl,BeetleGland").ToArray();
        pack.itemRelationshipProviders.Add(new[] { provider });
        Equipment(dlc1, "BossHunter|Trophy Hunter's Tricorn|", "BossHunterConsumed|Ahoy!|nodrop");
        Scenes("voidstage|Stage|0|Void Locus|DLC1");
    }
}
