/* Stand-in for the game (RoR2.ContentManagement): content packs, their providers, and ContentManager, which
 * loads every provider's pack and fills the catalogs from them. */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RoR2.ExpansionManagement;
using UnityEngine;

namespace RoR2.ContentManagement;

public class NamedAssetCollection<T> : IEnumerable<T> where T : Object
{
    readonly List<T> assets = new();
    public void Add(T[] newAssets) { assets.AddRange(newAssets); }
    public T Find(string name) => assets.Find(a => a.name == name);
    public IEnumerator<T> GetEnumerator() => assets.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => assets.GetEnumerator();
}

public class ContentPack
{
    public string identifier;
    public readonly NamedAssetCollection<ItemDef> itemDefs = new();
    public readonly NamedAssetCollection<EquipmentDef> equipmentDefs = new();
    public readonly NamedAssetCollection<GameObject> bodyPrefabs = new();
    public readonly NamedAssetCollection<SceneDef> sceneDefs = new();
    public readonly NamedAssetCollection<UnlockableDef> unlockableDefs = new();
    public readonly NamedAssetCollection<ExpansionDef> expansionDefs = new();
    public readonly NamedAssetCollection<ItemRelationshipType> itemRelationshipTypes = new();
    public readonly NamedAssetCollection<ItemRelationshipProvider> itemRelationshipProviders = new();

    public static void Copy(ContentPack src, ContentPack dest)
    {
        dest.identifier = src.identifier;
        dest.itemDefs.Add(src.itemDefs.ToArray());
        dest.equipmentDefs.Add(src.equipmentDefs.ToArray());
        dest.bodyPrefabs.Add(src.bodyPrefabs.ToArray());
        dest.sceneDefs.Add(src.sceneDefs.ToArray());
        dest.unlockableDefs.Add(src.unlockableDefs.ToArray());
        dest.expansionDefs.Add(src.expansionDefs.ToArray());
        dest.itemRelationshipTypes.Add(src.itemRelationshipTypes.ToArray());
        dest.itemRelationshipProviders.Add(src.itemRelationshipProviders.ToArray());
    }
}

public interface IContentPackProvider
{
    string identifier { get; }
    IEnumerator LoadStaticContentAsync(LoadStaticContentAsyncArgs args);
    IEnumerator GenerateContentPackAsync(GetContentPackAsyncArgs args);
    IEnumerator FinalizeAsync(FinalizeAsyncArgs args);
}

public class ProgressArgs
{
    public float progress;
    public void ReportProgress(float fraction) { progress = fraction; }
}
public class LoadStaticContentAsyncArgs : ProgressArgs { }
public class GetContentPackAsyncArgs : ProgressArgs { public readonly ContentPack output = new(); }
public class FinalizeAsyncArgs : ProgressArgs { }

public static class ContentManager
{
    public delegate void AddContentPackProviderDelegate(IContentPackProvider provider);
    public delegate void CollectContentPackProvidersDelegate(AddContentPackProviderDelegate addContentPackProvider);
    public static event CollectContentPackProvidersDelegate collectContentPackProviders;

    static readonly List<ContentPack> packs = new();
    public static IReadOnlyList<ContentPack> allLoadedContentPacks => packs;

    // Runs each provider's three steps to the end, then fills the catalogs from the packs.
    internal static void LoadContent()
    {
        UiContent.Register();
        // The game's packs, then the other mod Enemies Returns' (its items), as its plug-in would add it.
        var providers = new List<IContentPackProvider> { new RoR2Content(), new DLC1Content(), new EnemiesReturns.EnemiesReturnsContent() };
        collectContentPackProviders?.Invoke(providers.Add);
        foreach (var p in providers) Step(p.LoadStaticContentAsync(new LoadStaticContentAsyncArgs()));
        foreach (var p in providers)
        {
            var args = new GetContentPackAsyncArgs();
            Step(p.GenerateContentPackAsync(args));
            args.output.identifier ??= p.identifier;
            packs.Add(args.output);
        }
        foreach (var p in providers) Step(p.FinalizeAsync(new FinalizeAsyncArgs()));

        ExpansionCatalog.SetExpansionDefs(packs.SelectMany(p => p.expansionDefs).ToArray());
        UnlockableCatalog.SetUnlockableDefs(packs.SelectMany(p => p.unlockableDefs).ToArray());
        ItemCatalog.SetItemDefs(packs.SelectMany(p => p.itemDefs).ToArray(), packs.SelectMany(p => p.itemRelationshipProviders));
        EquipmentCatalog.SetEquipmentDefs(packs.SelectMany(p => p.equipmentDefs).ToArray());
        PickupCatalog.Init();
        BodyCatalog.SetBodyPrefabs(packs.SelectMany(p => p.bodyPrefabs).ToArray());
        SceneCatalog.SetSceneDefs(packs.SelectMany(p => p.sceneDefs).ToArray());
        GameContentPack.PopulateFields(typeof(RoR2Content));
        GameContentPack.PopulateFields(typeof(DLC1Content));
        Items.ContagiousItemManager.Init();
        AchievementManager.CollectAchievementDefs();
    }

    /// <summary>
    /// This stub drives each step, and any IEnumerator the step yields, to its end at once, and
    /// nothing reads the progress the providers report. The game's ContentManager instead spreads
    /// loading over frames and reports progress as it goes.
    /// </summary>
    static void Step(IEnumerator step)
    {
        while (step != null && step.MoveNext()) if (step.Current is IEnumerator inner) Step(inner);
    }
}
