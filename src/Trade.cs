/*
 * Adds a pearl-for-equipment trade, a void-item purification trade and a pearl refining trade to
 * the shopkeeper Newt, and routes interactions through them. It does this either by patching
 * another mod's Newt trader, found by reflection, or by putting a PearlTrader on the shopkeeper
 * prefab when that trader is absent. Setup must run first: it fills the reflection handles and
 * registers the load-time hooks that the rest of the class depends on. Each interaction asks
 * NextDeal which single deal applies, counts it in a per-visit table keyed by player and deal, and
 * hands the reward out through Give.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using BepInEx.Logging;
using RoR2;
using RoR2.Items;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using HarmonyLib;
using EntityStates.NewtMonster;

namespace NewtsBargain
{
    /// <summary>
    /// Holds only static state, so deal counts, the cached void table and the reflection handles
    /// are shared by every Newt and every player in the process.
    /// </summary>
    static class Trade
    {
        /// <summary>
        /// Null when the other mod is not loaded; every er-prefixed helper then returns false or
        /// null.
        /// </summary>
        static Type erTrader;
        /// <summary>
        /// Any of these can be null if the field is missing even when the type exists, which is why
        /// ErRock and RockGive check them before use.
        /// </summary>
        static FieldInfo erTake, erGive, erAvailable;
        /// <summary>
        /// Setter of the networked property rather than the raw field, so the change reaches
        /// clients.
        /// </summary>
        static MethodInfo erSetAvailable;

        internal static void Setup(Harmony harmony)
        {
            // The type is looked up by name so this mod loads with or without that assembly
            // present.
            erTrader = AccessTools.TypeByName("EnemiesReturns.Behaviors.Judgement.Newt.NewtTrader");
            if (erTrader != null)
            {
                erTake = AccessTools.Field(erTrader, "itemToTake");
                erGive = AccessTools.Field(erTrader, "itemToGive");
                erAvailable = AccessTools.Field(erTrader, "available");
                erSetAvailable = AccessTools.PropertySetter(erTrader, "Networkavailable");
                // The three patches are applied in order; if one throws, the earlier ones stay in
                // place and only the error is logged.
                try
                {
                    harmony.Patch(AccessTools.Method(erTrader, "GetInteractability"),
                        prefix: new HarmonyMethod(typeof(Trade), nameof(ErInteractability)));
                    harmony.Patch(AccessTools.Method(erTrader, "OnInteractionBegin"),
                        prefix: new HarmonyMethod(typeof(Trade), nameof(ErInteract)));
                    harmony.Patch(AccessTools.Method(erTrader, "GetContextString"),
                        prefix: new HarmonyMethod(typeof(Trade), nameof(ErContext)));
                }
                catch (Exception e) { Plugin.Log.LogError("Enemies Returns Newt hook failed: " + e); }
            }

            // Errors thrown by RoboMando's hidden skin change are swallowed so revives finish.
            RoR2Application.onLoad += delegate
            {
                // The lookup waits for onLoad so that every mod's assembly is already loaded into
                // the domain when they are scanned.
                try
                {
                    Type hiddenSkin = null;
                    // Stops at the first assembly that defines the type; GetType with false
                    // returns null instead of throwing.
                    foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                    { hiddenSkin = asm.GetType("RefurbishedRoboMando.HiddenSkin", false); if (hiddenSkin != null) break; }
                    var skinMethod = hiddenSkin == null ? null : AccessTools.Method(hiddenSkin, "ChangeSkin");
                    if (skinMethod != null)
                    {
                        // A finalizer runs after the method, including when it throws, and can
                        // replace or clear the exception it raised.
                        harmony.Patch(skinMethod, finalizer: new HarmonyMethod(typeof(Trade), nameof(SwallowSkinError)));
                        Plugin.Log.LogInfo("Guarded RoboMando's hidden skin so revives finish.");
                    }
                }
                catch (Exception e) { Plugin.Log.LogError("RoboMando skin guard failed: " + e); }
            };

            // Runs after the skin guard is registered, and on load, when the other mod's type is
            // already known from Setup.
            RoR2Application.onLoad += AddOwnTraderIfNeeded;
        }

        /// <summary>
        /// Returning null tells Harmony the exception is handled, so the caller continues as if
        /// ChangeSkin had returned normally.
        /// </summary>
        static Exception SwallowSkinError(Exception __exception) => null;

        /// <summary>
        /// Edits the shared prefab itself, so every shopkeeper spawned afterwards carries the added
        /// components.
        /// </summary>
        static void AddOwnTraderIfNeeded()
        {
            try
            {
                // WaitForCompletion blocks until the asset is loaded, so the rest runs on a ready
                // object.
                var go = UnityEngine.AddressableAssets.Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Shopkeeper/ShopkeeperBody.prefab").WaitForCompletion();
                // Skips when the other mod's trader already sits on the prefab, since its patched
                // methods handle trading, and when PearlTrader is already there, so repeated loads
                // never add a second one.
                if (!go || (erTrader != null && go.GetComponent(erTrader)) || go.GetComponent<PearlTrader>()) return;
                go.AddComponent<PearlTrader>();
                if (!go.GetComponent<Highlight>())
                {
                    var h = go.AddComponent<Highlight>();
                    // The highlight only gets a target renderer when this child path exists;
                    // otherwise it is added without one.
                    var tr = go.transform.Find("ModelBase/mdlNewtShopkeeper/NewtMesh");
                    if (tr) h.targetRenderer = tr.GetComponent<Renderer>();
                }
                // The locator points at the body object itself, so whatever the interactor hits
                // resolves to the shopkeeper.
                if (!go.GetComponent<EntityLocator>()) go.AddComponent<EntityLocator>().entity = go;
                Plugin.Log.LogInfo("Added the pearl trade to Newt.");
            }
            catch (Exception e) { Plugin.Log.LogError("Newt setup failed: " + e); }
        }

        /// <summary>
        /// Returns null for a missing interactor or one without a CharacterBody, and every caller
        /// below treats a null inventory as no deal.
        /// </summary>
        internal static Inventory Inv(Interactor activator)
        {
            if (!activator) return null;
            var body = activator.GetComponent<CharacterBody>();
            return body ? body.inventory : null;
        }

        /// <summary>
        /// Clearing here resets every player's counts at once, as the table holds all of them.
        /// </summary>
        internal static void ResetVisit() { dealsThisVisit.Clear(); }

        /// <summary>
        /// Uses the network id of the inventory's object so counts survive across calls;
        /// inventories with no NetworkIdentity all map to 0 and share one count.
        /// </summary>
        internal static uint Key(Inventory inv)
        {
            var ni = inv ? inv.GetComponent<NetworkIdentity>() : null;
            return ni ? ni.netId.Value : 0;
        }
        /// <summary>
        /// TryGetValue leaves n at 0 when the key is absent, so an unseen deal reads as unused.
        /// Keys look like "37:Elegy" for netId 37.
        /// </summary>
        static int Used(Inventory inv, Deal d)
        { int n; dealsThisVisit.TryGetValue(Key(inv) + ":" + d, out n); return n; }
        /// <summary>
        /// Reads the old count through Used, so the first call stores 1, the next 2.
        /// </summary>
        static void Count(Inventory inv, Deal d)
        { dealsThisVisit[Key(inv) + ":" + d] = Used(inv, d) + 1; }

        /// <summary>
        /// Declaration order is also the priority NextDeal applies: Elegy before Purify before
        /// Refine.
        /// </summary>
        internal enum Deal { None, Elegy, Purify, Refine }
        /// <summary>
        /// Only grows between ResetVisit calls; each entry counts one player's uses of one deal.
        /// </summary>
        static readonly Dictionary<string, int> dealsThisVisit = new Dictionary<string, int>();

        static int Pearls(Inventory inv)      { return inv ? inv.GetItemCountPermanent(RoR2Content.Items.Pearl) : 0; }
        static int Irradiants(Inventory inv)  { return inv ? inv.GetItemCountPermanent(RoR2Content.Items.ShinyPearl) : 0; }

        /// <summary>
        /// Reused between calls to avoid allocating, so its contents are only meaningful until the
        /// next LunarToTake call.
        /// </summary>
        static readonly List<ItemIndex> lunarScratch = new List<ItemIndex>();
        /// <summary>
        /// With random false the result is the earliest qualifying lunar item in acquisition order,
        /// so availability checks stay stable; the actual trade passes true to pick any of them.
        /// </summary>
        internal static ItemIndex LunarToTake(Inventory inv, bool random)
        {
            lunarScratch.Clear();
            if (!inv) return ItemIndex.None;
            foreach (var idx in inv.itemAcquisitionOrder)
            {
                var def = ItemCatalog.GetItemDef(idx);
                // Only permanent, visible lunar items count, and the four skill-replacement lunars
                // are excluded so a trade never removes them.
                if (def && def.tier == ItemTier.Lunar && !def.hidden && inv.GetItemCountPermanent(idx) > 0 &&
                    def != RoR2Content.Items.LunarPrimaryReplacement && def != RoR2Content.Items.LunarSecondaryReplacement &&
                    def != RoR2Content.Items.LunarUtilityReplacement && def != RoR2Content.Items.LunarSpecialReplacement)
                    lunarScratch.Add(idx);
            }
            if (lunarScratch.Count == 0) return ItemIndex.None;
            // Range with integers excludes the upper bound, so any index from 0 to Count - 1 can
            // come up.
            return random ? lunarScratch[UnityEngine.Random.Range(0, lunarScratch.Count)] : lunarScratch[0];
        }

        // Purification of void items.

        static Dictionary<ItemIndex, List<ItemIndex>> voidPairs;
        /// <summary>Each void item mapped to the items it corrupts: every pair from the contagious item
        /// relationship, the transformation table, and one modded bee item.</summary>
        static Dictionary<ItemIndex, List<ItemIndex>> VoidPairs()
        {
            // Built once and then cached for the rest of the process.
            if (voidPairs != null) return voidPairs;
            voidPairs = new Dictionary<ItemIndex, List<ItemIndex>>();
            try
            {
                // In these pairs the second item is the void form and the first the original, so
                // the map is keyed by itemDef2.
                foreach (var pair in ItemCatalog.GetItemPairsForRelationship(DLC1Content.ItemRelationshipTypes.ContagiousItem))
                {
                    if (!pair.itemDef1 || !pair.itemDef2) continue;
                    List<ItemIndex> outs;
                    // Creates the list on the first pair for a void item, so one void item can
                    // collect several originals.
                    if (!voidPairs.TryGetValue(pair.itemDef2.itemIndex, out outs)) outs = voidPairs[pair.itemDef2.itemIndex] = new List<ItemIndex>();
                    if (!outs.Contains(pair.itemDef1.itemIndex)) outs.Add(pair.itemDef1.itemIndex);
                }
            }
            catch (Exception e) { Plugin.Log.LogError(e); }
            // A separate try, so a failure in the relationship table still leaves these pairs
            // added and the reverse.
            try
            {
                foreach (var info in ContagiousItemManager.transformationInfos) AddPair(info.transformedItem, info.originalItem);
                // FindItemIndex yields None for an item that is not loaded, and AddPair then skips
                // the pair.
                AddPair(ItemCatalog.FindItemIndex("VV_ITEM_BEES_ITEM"), ItemCatalog.FindItemIndex("Thorns"));
            }
            catch (Exception e) { Plugin.Log.LogError(e); }
            return voidPairs;
        }
        /// <summary>
        /// Same insert rule as the loop above: one list per void item, no original listed twice.
        /// </summary>
        static void AddPair(ItemIndex voidItem, ItemIndex original)
        {
            if (voidItem == ItemIndex.None || original == ItemIndex.None) return;
            List<ItemIndex> outs;
            if (!voidPairs.TryGetValue(voidItem, out outs)) outs = voidPairs[voidItem] = new List<ItemIndex>();
            if (!outs.Contains(original)) outs.Add(original);
        }

        /// <summary>True when the inventory holds a void item.</summary>
        internal static bool HasVoidItem(Inventory inv)
        {
            // Unlike VoidToPurify, this ignores whether the player can pay, so the trade can be
            // shown even when it cannot be bought.
            if (!inv) return false;
            var voids = VoidPairs();
            foreach (var idx in inv.itemAcquisitionOrder)
                if (voids.ContainsKey(idx) && inv.GetItemCountPermanent(idx) > 0) return true;
            return false;
        }
        /// <summary>
        /// Used by CostsIrradiant; the two tiers are void legendary and void boss.
        /// </summary>
        static bool NeedsIrradiant(ItemDef voidDef)
        { return voidDef.tier == ItemTier.VoidTier3 || voidDef.tier == ItemTier.VoidBoss; }

        /// <summary>The scrap a given void item is reprocessed through.</summary>
        internal static ItemIndex ScrapFor(ItemIndex v)
        {
            // Any tier outside the four void tiers yields None, which makes CanAfford and DoPurify
            // refuse the item.
            var def = ItemCatalog.GetItemDef(v);
            if (!def) return ItemIndex.None;
            ItemDef scrap;
            switch (def.tier)
            {
                case ItemTier.VoidTier1: scrap = RoR2Content.Items.ScrapWhite; break;
                case ItemTier.VoidTier2: scrap = RoR2Content.Items.ScrapGreen; break;
                case ItemTier.VoidTier3: scrap = RoR2Content.Items.ScrapRed; break;
                case ItemTier.VoidBoss: scrap = RoR2Content.Items.ScrapYellow; break;
                default: scrap = null; break;
            }
            return scrap ? scrap.itemIndex : ItemIndex.None;
        }
        /// <summary>Lunar coins a void item costs to reprocess: three for common and uncommon, five
        /// otherwise.</summary>
        internal static uint CoinsFor(ItemIndex v)
        {
            var def = ItemCatalog.GetItemDef(v);
            if (!def) return 0;
            // A VoidTier3 item, for example, costs 5 coins, the same as a void boss item.
            return def.tier == ItemTier.VoidTier1 || def.tier == ItemTier.VoidTier2 ? 3u : 5u;
        }
        /// <summary>
        /// Only player-controlled masters have a network user; for others this is null and
        /// CoinCount reads 0.
        /// </summary>
        internal static NetworkUser UserOf(Inventory inv)
        {
            var master = inv ? inv.GetComponent<CharacterMaster>() : null;
            var pcmc = master ? master.playerCharacterMasterController : null;
            return pcmc ? pcmc.networkUser : null;
        }
        internal static uint CoinCount(Inventory inv) { var u = UserOf(inv); return u ? u.lunarCoins : 0; }

        /// <summary>The first void item, in acquisition order, that the player has the scrap and the
        /// coins to reprocess.</summary>
        internal static ItemIndex VoidToPurify(Inventory inv)
        {
            // Requires a catalog entry as well as affordability, so an unknown index is never
            // returned.
            if (!inv) return ItemIndex.None;
            var voids = VoidPairs();
            foreach (var idx in inv.itemAcquisitionOrder)
                if (voids.ContainsKey(idx) && inv.GetItemCountPermanent(idx) > 0
                    && ItemCatalog.GetItemDef(idx) && CanAfford(inv, idx))
                    return idx;
            return ItemIndex.None;
        }

        /// <summary>
        /// Returns the first deal in priority order that the player can take now, and HasDeal,
        /// ContextFor, RunNextDeal and the patched trader all decide through it.
        /// </summary>
        internal static Deal NextDeal(Inventory inv)
        {
            if (!inv) return Deal.None;
            // The per-visit limit is at least 1 even if the setting is 0 or negative. Either
            // currency can pay: with PearlCost 3, 2 Pearls and 1 Irradiant Pearl at an
            // IrradiantCost of 1, the Elegy trade is still on offer.
            if (Plugin.PearlTrade.Value && Used(inv, Deal.Elegy) < Math.Max(1, Plugin.TradesPerVisit.Value)
                && (Pearls(inv) >= Plugin.PearlCost || Irradiants(inv) >= Plugin.IrradiantCost)
                && (!Plugin.ElegyNeedsLunar.Value || LunarToTake(inv, false) != ItemIndex.None))
                return Deal.Elegy;
            // Purify and Refine are each limited to one use per visit, whatever TradesPerVisit
            // says.
            if (Plugin.Purify.Value && Used(inv, Deal.Purify) < 1 && VoidToPurify(inv) != ItemIndex.None)
                return Deal.Purify;
            if (Plugin.Refine.Value && Used(inv, Deal.Refine) < 1 && Pearls(inv) >= Plugin.RefineCost)
                return Deal.Refine;
            return Deal.None;
        }
        /// <summary>
        /// True whenever any of the three deals applies, whether or not it is paid in pearls.
        /// </summary>
        internal static bool HasDeal(Inventory inv) { return NextDeal(inv) != Deal.None; }

        /// <summary>
        /// Repeats NextDeal's Elegy test so a menu can show Elegy on its own, even when NextDeal
        /// would pick it anyway.
        /// </summary>
        internal static bool ElegyAvailable(Inventory inv)
        {
            return inv && Plugin.PearlTrade.Value && Used(inv, Deal.Elegy) < Math.Max(1, Plugin.TradesPerVisit.Value)
                && (Pearls(inv) >= Plugin.PearlCost || Irradiants(inv) >= Plugin.IrradiantCost)
                && (!Plugin.ElegyNeedsLunar.Value || LunarToTake(inv, false) != ItemIndex.None);
        }
        internal static bool ElegyOffered() { return Plugin.PearlTrade.Value; }
        /// <summary>
        /// Uses the same clamped limit as NextDeal, so with a setting of 0 one trade still marks it
        /// done.
        /// </summary>
        internal static bool ElegyDone(Inventory inv) { return Used(inv, Deal.Elegy) >= Math.Max(1, Plugin.TradesPerVisit.Value); }
        /// <summary>
        /// Builds the price label shown for the Elegy trade, with singular and plural wording.
        /// </summary>
        internal static string ElegyCost(Inventory inv)
        {
            // Shows the pearl price when pearls suffice and also when irradiants fall short, so a
            // player who can afford neither sees the pearl price.
            var pearl = Pearls(inv) >= Plugin.PearlCost || Irradiants(inv) < Plugin.IrradiantCost
                ? (Plugin.PearlCost != 1 ? Plugin.PearlCost + " Pearls" : "1 Pearl")
                : (Plugin.IrradiantCost != 1 ? Plugin.IrradiantCost + " Irradiant Pearls" : "1 Irradiant Pearl");
            return Plugin.ElegyNeedsLunar.Value ? pearl + " + a lunar item" : pearl;
        }
        /// <summary>
        /// Refine pays in normal Pearls only, never Irradiant Pearls.
        /// </summary>
        internal static bool RefineAvailable(Inventory inv)
        { return inv && Plugin.Refine.Value && Used(inv, Deal.Refine) < 1 && Pearls(inv) >= Plugin.RefineCost; }
        internal static bool RefineDone(Inventory inv) { return Used(inv, Deal.Refine) >= 1; }
        /// <summary>
        /// Uses HasVoidItem rather than VoidToPurify, so purification is offered even when no void
        /// item is affordable.
        /// </summary>
        internal static bool PurifyOffered(Inventory inv)
        { return inv && Plugin.Purify.Value && Used(inv, Deal.Purify) < 1 && HasVoidItem(inv); }

        /// <summary>
        /// Null when the other mod is absent or the object lacks its trader component.
        /// </summary>
        internal static Component ErOn(GameObject go)
        { return go && erTrader != null ? go.GetComponent(erTrader) : null; }

        /// <summary>
        /// The other mod's own trade, offered only while its available flag is set and the player
        /// holds the item it takes.
        /// </summary>
        internal static bool RockAvailable(Component trader, Inventory inv)
        { return trader && ErRock(trader, inv); }
        internal static ItemDef RockGive(Component trader)
        { return trader && erGive != null ? erGive.GetValue(trader) as ItemDef : null; }
        internal static ItemDef RockTake(Component trader)
        { return trader && erTake != null ? erTake.GetValue(trader) as ItemDef : null; }

        /// <summary>
        /// Rechecks availability first, so the casts below only run when erTake is set and the item
        /// is held.
        /// </summary>
        internal static void DoRock(Component trader, Inventory inv)
        {
            if (!RockAvailable(trader, inv)) return;
            var take = (ItemDef)erTake.GetValue(trader);
            var give = erGive.GetValue(trader) as ItemDef;
            // Takes every copy of the wanted item, not just one.
            inv.RemoveItemPermanent(take, inv.GetItemCountPermanent(take));
            // Clearing the flag makes ErRock false afterwards, so this trade can happen once per
            // trader.
            if (erSetAvailable != null) erSetAvailable.Invoke(trader, new object[] { false });
            if (give) Give(trader.gameObject, PickupCatalog.FindPickupIndex(give.itemIndex));
            NewtVoice.Say(NewtVoice.RockLines);
        }

        /// <summary>
        /// Returns "?" for an index with no item definition.
        /// </summary>
        static string Name(ItemIndex i) { var d = ItemCatalog.GetItemDef(i); return d ? Language.GetString(d.nameToken) : "?"; }

        /// <summary>
        /// Returns the prompt for the deal NextDeal would run, or an empty string when none
        /// applies.
        /// </summary>
        internal static string ContextFor(Inventory inv)
        {
            switch (NextDeal(inv))
            {
                case Deal.Elegy:
                    // Only reached for Elegy, so if pearls fall short the Irradiant Pearls must
                    // cover the price.
                    var cost = Pearls(inv) >= Plugin.PearlCost ? Plugin.PearlCost != 1 ? Plugin.PearlCost + " Pearls" : "a Pearl"
                        : (Plugin.IrradiantCost != 1 ? Plugin.IrradiantCost + " Irradiant Pearls" : "an Irradiant Pearl");
                    return Plugin.ElegyNeedsLunar.Value ? "Offer a lunar item and " + cost : "Offer " + cost;
                case Deal.Purify: return "Purify a void item";
                case Deal.Refine: return "Offer " + Plugin.RefineCost + " Pearls";
            }
            return "";
        }

        /// <summary>
        /// Runs whichever deal NextDeal picks, so one interaction performs at most one trade.
        /// </summary>
        internal static void RunNextDeal(GameObject newt, Inventory inv)
        {
            switch (NextDeal(inv))
            {
                case Deal.Elegy: ElegyTrade(newt, inv); break;
                case Deal.Purify:
                {
                    // Purify takes the first affordable void item and a random one of its
                    // originals.
                    var v = VoidToPurify(inv); if (v != ItemIndex.None) DoPurify(newt, inv, v, RollResult(v)); break;
                }
                case Deal.Refine: RefineTrade(newt, inv); break;
            }
        }

        /// <summary>
        /// Relies on the caller having confirmed, through NextDeal or ElegyAvailable, that the
        /// player can pay.
        /// </summary>
        internal static void ElegyTrade(GameObject newt, Inventory inv)
        {
            // When the equipment is missing, nothing is taken and the deal is not counted.
            var elegy = EquipmentCatalog.FindEquipmentIndex(Plugin.ElegyName);
            if (elegy == EquipmentIndex.None) { Plugin.Log.LogWarning("Elegy of Extinction not found."); return; }
            // The lunar item is taken before anything else; if none qualifies the trade stops
            // before counting or charging pearls.
            if (Plugin.ElegyNeedsLunar.Value)
            {
                var lunar = LunarToTake(inv, true);
                if (lunar == ItemIndex.None) return;
                inv.RemoveItemPermanent(lunar, 1);
            }
            // Counted before payment, so the visit limit is reached even if a later step throws.
            Count(inv, Deal.Elegy);
            // Normal Pearls are spent when enough are held; otherwise the Irradiant Pearl price is
            // charged.
            if (Pearls(inv) >= Plugin.PearlCost) inv.RemoveItemPermanent(RoR2Content.Items.Pearl, Plugin.PearlCost);
            else inv.RemoveItemPermanent(RoR2Content.Items.ShinyPearl, Plugin.IrradiantCost);
            Give(newt, PickupCatalog.FindPickupIndex(elegy));
            NewtVoice.Say(NewtVoice.PearlLines);
            NewtFxMessage.Send(inv.gameObject, 2);
        }

        /// <summary>A random item the void item turns back into, preferring the ones the run allows.</summary>
        internal static ItemIndex RollResult(ItemIndex v)
        {
            List<ItemIndex> outs;
            // None for a non-void index or one with no known originals, which makes DoPurify do
            // nothing.
            if (v == ItemIndex.None || !VoidPairs().TryGetValue(v, out outs) || outs.Count == 0) return ItemIndex.None;
            // With no active run every original is filtered out here, and the fallback below rolls
            // from all of them.
            var available = outs.FindAll(delegate(ItemIndex o) { return Run.instance && Run.instance.IsItemAvailable(o); });
            if (available.Count == 0) available = outs; // none available in this run: roll from all
            return available[UnityEngine.Random.Range(0, available.Count)];
        }

        /// <summary>True for a void item that can be reprocessed.</summary>
        internal static bool IsVoid(ItemIndex i) { return VoidPairs().ContainsKey(i); }

        /// <summary>What a void item turns into: each corruption it could become, the ones the run allows
        /// when that is possible.</summary>
        internal static List<ItemIndex> Counterparts(ItemIndex v)
        {
            List<ItemIndex> outs;
            if (!VoidPairs().TryGetValue(v, out outs)) return new List<ItemIndex>();
            // Unlike RollResult, having no run counts every original as allowed.
            var available = outs.FindAll(delegate(ItemIndex o) { return !Run.instance || Run.instance.IsItemAvailable(o); });
            return available.Count > 0 ? available : outs;
        }

        /// <summary>True for void legendary and void boss items.</summary>
        internal static bool CostsIrradiant(ItemIndex v)
        { var d = ItemCatalog.GetItemDef(v); return d && NeedsIrradiant(d); }

        /// <summary>
        /// Needs one scrap of the matching tier and the tier's coin price; an item with no scrap
        /// tier is never affordable.
        /// </summary>
        internal static bool CanAfford(Inventory inv, ItemIndex v)
        {
            var scrap = ScrapFor(v);
            return inv && scrap != ItemIndex.None && inv.GetItemCountPermanent(scrap) >= 1 && CoinCount(inv) >= CoinsFor(v);
        }

        internal static int PearlCount(Inventory inv) { return Pearls(inv); }
        internal static int IrradiantCount(Inventory inv) { return Irradiants(inv); }

        internal static bool PurifyUsed(Inventory inv) { return Used(inv, Deal.Purify) >= 1; }

        /// <summary>Turns every copy of a void item into the result, paid with one scrap and lunar coins.</summary>
        internal static void DoPurify(GameObject newt, Inventory inv, ItemIndex v, ItemIndex result)
        {
            // Rechecks the price here as well, so a call with stale arguments changes nothing.
            if (!ItemCatalog.GetItemDef(v) || result == ItemIndex.None) return;
            var scrap = ScrapFor(v);
            var user = UserOf(inv);
            uint price = CoinsFor(v);
            // Returns before counting when the player cannot pay or is not a player, so no use is
            // spent.
            if (scrap == ItemIndex.None || inv.GetItemCountPermanent(scrap) < 1 || !user || user.lunarCoins < price) return;
            // Marks the run as purified before the item swap, which happens right after.
            Count(inv, Deal.Purify);
            PurifyHint.purifiedThisRun = true;
            // Every copy converts for a single scrap and one coin price: 3 copies of a VoidTier2
            // item cost 1 green scrap and 3 coins and give 3 of the result.
            int count = inv.GetItemCountPermanent(v);
            user.DeductLunarCoins(price);
            inv.RemoveItemPermanent(scrap, 1);
            inv.RemoveItemPermanent(v, count);
            inv.GiveItemPermanent(result, count);
            var master = inv.GetComponent<CharacterMaster>();
            // Notification failures are ignored so the completed trade is not interrupted.
            if (master) try { CharacterMasterNotificationQueue.SendTransformNotification(master, v, result, CharacterMasterNotificationQueue.TransformationType.Default); } catch { }
            NewtFxMessage.Send(newt, 4);
            NewtVoice.Say(NewtVoice.PurifyLines);
            Talk.Sync(inv);
        }

        /// <summary>
        /// Relies on NextDeal or RefineAvailable having confirmed the pearl count, and pays in
        /// RefineCost normal Pearls for one Irradiant Pearl.
        /// </summary>
        internal static void RefineTrade(GameObject newt, Inventory inv)
        {
            Count(inv, Deal.Refine);
            inv.RemoveItemPermanent(RoR2Content.Items.Pearl, Plugin.RefineCost);
            Give(newt, PickupCatalog.FindPickupIndex(RoR2Content.Items.ShinyPearl.itemIndex));
            NewtVoice.Say(NewtVoice.RefineLines);
        }

        // Enemies Returns' own Newt trader.

        static bool ErRock(object trader, Inventory inv)
        {
            // Returns false when the other mod's fields were not found, so none of the patched
            // methods ever offer its trade then.
            if (!inv || erTake == null) return false;
            bool available = erAvailable != null && (bool)erAvailable.GetValue(trader);
            var take = erTake.GetValue(trader) as ItemDef;
            return available && take && inv.GetItemCountPermanent(take) > 0;
        }

        /// <summary>
        /// Prefix on the other trader: returning false skips its own check, while an exception
        /// returns true so the original runs instead.
        /// </summary>
        static bool ErInteractability(object __instance, Interactor __0, ref Interactability __result)
        {
            try
            {
                var inv = Inv(__0);
                // Newt stays interactable for the intro, its own trade, any pearl deal or small
                // talk, and is disabled otherwise.
                __result = Talk.NeedsIntro(inv) || ErRock(__instance, inv) || HasDeal(inv) || Talk.CanChat(inv)
                    ? Interactability.Available : Interactability.Disabled;
                return false;
            }
            catch (Exception e) { Plugin.Log.LogError(e); return true; }
        }

        /// <summary>
        /// Same fallback as above: the original context string is used when no case matches or an
        /// error occurs.
        /// </summary>
        static bool ErContext(object __instance, Interactor __0, ref string __result)
        {
            try
            {
                var inv = Inv(__0);
                if (Talk.NeedsIntro(inv)) { __result = "Talk to Newt"; return false; }
                // The first interaction of a visit is a chat, even when a deal is ready.
                if (Talk.FirstOfVisit(inv)) { __result = "Talk to Newt"; return false; }
                if (ErRock(__instance, inv) || HasDeal(inv)) { __result = "Barter"; return false; }
                if (Talk.CanChat(inv)) { __result = "Talk to Newt"; return false; }
            }
            catch (Exception e) { Plugin.Log.LogError(e); }
            // Reached when no case matched or an error was caught, so the original supplies the
            // prompt.
            return true;
        }

        /// <summary>
        /// Always returns false, so the other mod's own interaction never runs, even after an
        /// error.
        /// </summary>
        static bool ErInteract(object __instance, Interactor __0)
        {
            try
            {
                // Clients do nothing here; trades only change inventories on the server.
                if (!NetworkServer.active) return false;
                var trader = __instance as Component;
                var inv = Inv(__0);
                if (!trader || !inv) return false;
                if (Talk.NeedsIntro(inv)) { Talk.Intro(__0, inv); return false; }
                // Order matters: intro first, then the first chat of the visit, then the trade
                // menu, then small talk.
                if (Talk.FirstOfVisit(inv)) Talk.Chat(inv);
                else if (ErRock(__instance, inv) || HasDeal(inv))
                    TradeMenu.Open(trader.gameObject, inv, trader, __0);
                else if (Talk.CanChat(inv))
                    Talk.Chat(inv);
            }
            catch (Exception e) { Plugin.Log.LogError(e); }
            return false;
        }

        /// <summary>
        /// Plays an effect at once and spawns the pickup after a delay, so the reward follows the
        /// animation.
        /// </summary>
        internal static void Give(GameObject newt, PickupIndex pickup)
        {
            NewtFxMessage.Send(newt, 0);
            // Rechecks after the delay because the shopkeeper may be gone or the server stopped in
            // the meantime.
            Plugin.Delay(1.2f, delegate
            {
                if (!newt || !NetworkServer.active) return;
                // Launches the droplet mostly upward and a little forward from Newt, away from the
                // body.
                var force = Vector3.up * 20f + newt.transform.forward * 8f;
                PickupDropletController.CreatePickupDroplet(new UniquePickup(pickup), newt.transform.position, force, false);
            });
        }

        // Animation and sound on Newt's model.

        internal static void PlayTalk(GameObject newt)
        {
            var body = newt.GetComponent<CharacterBody>();
            Transform model = body && body.modelLocator ? body.modelLocator.modelTransform : null;
            Animator anim = model ? model.GetComponent<Animator>() : null;
            if (anim)
            {
                // GetLayerIndex returns -1 for a missing layer, which is why it is tested before
                // playing.
                int layer = anim.GetLayerIndex("Body");
                // Starts the Spawn state a quarter of the way through rather than from its
                // beginning.
                if (layer >= 0) anim.Play("Spawn", layer, 0.25f);
            }
        }

        /// <summary>
        /// Does nothing when Newt's model has no Animator; otherwise the added component gets that
        /// animator to work with.
        /// </summary>
        internal static void PurifyStomp(GameObject newt)
        {
            var body = newt.GetComponent<CharacterBody>();
            Transform model = body && body.modelLocator ? body.modelLocator.modelTransform : null;
            Animator anim = model ? model.GetComponent<Animator>() : null;
            if (!anim) return;
            // Each call adds a new component, so repeated calls stack more than one.
            newt.AddComponent<StompLightning>().anim = anim;
        }

        internal static void PlayFx(GameObject newt)
        {
            var body = newt.GetComponent<CharacterBody>();
            Transform model = body && body.modelLocator ? body.modelLocator.modelTransform : null;
            Animator anim = model ? model.GetComponent<Animator>() : null;
            if (anim)
            {
                int layer = anim.GetLayerIndex("Body");
                if (layer >= 0)
                {
                    // Rate 1 keeps the stomp at normal speed, and time 0 starts it from the
                    // beginning.
                    anim.SetFloat("Stomp.playbackRate", 1f);
                    anim.Play("Stomp", layer, 0f);
                }
            }
            // Reuses the sound string of the newt's spawn state and skips it when empty.
            string eventName = SpawnState.spawnSoundString;
            if (!string.IsNullOrEmpty(eventName)) Util.PlaySound(eventName, newt);
        }
    }
}
