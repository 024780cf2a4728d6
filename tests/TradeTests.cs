/*
 * Jobs 2-5, the trades with Newt, played through the barter menu: the Elegy for a Pearl or an
 * Irradiant Pearl (its drop, line and the achievement the game installed at sign-in; the menu's
 * opening remark once per visit, issue 7), Refine, Purify (its stomp and the lightning on clients,
 * issue 6) and the other mod's stone trade with its prompt. Then the rules they rest on (issue 8):
 * the deal order with no picker and the per-visit limits, and the purify price by tier.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using HarmonyLib;
using NewtsBargain;
using RoR2;
using RoR2.UI;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace NewtsBargain.Tests
{
    public class TradeTests
    {
        static ItemIndex I(string name) => ItemCatalog.FindItemIndex(name);
        static int N(Inventory inv, string name) => inv.GetItemCountPermanent(I(name));
        static PickupIndex P(string item) => PickupCatalog.FindPickupIndex(I(item));

        static int Index(PickupPickerPanel panel, PickupIndex pickup)
            => Array.FindIndex(panel.pickerController.options, o => o.pickup.pickupIndex == pickup);
        static bool Available(PickupPickerPanel panel, PickupIndex pickup) => panel.pickerController.options[Index(panel, pickup)].available;
        static void Pick(PickupPickerPanel panel, PickupIndex pickup) => panel.pickerController.SubmitChoice(Index(panel, pickup));
        static void Close(PickupPickerPanel panel) { Object.Destroy(panel.pickerController.gameObject); Time.Advance(0); }

        /// <summary>How many of the table's lines are in the chat log.</summary>
        static int Said(Line[] lines)
            => lines.Sum(l => Regex.Matches(World.Plain(World.Log), Regex.Escape(World.Plain(l.Tongue))).Count);

        [Fact]
        public void PearlBuysTheElegyOncePerVisitAndGrantsTheAchievement()
        {
            var (player, newt) = World.Bazaar();
            var inv = World.Inv(player);
            inv.GiveItemPermanent(RoR2Content.Items.Pearl, 4);
            // The run's first player is the local user's, whose achievement the game installed at sign-in.
            var local = LocalUserManager.GetFirstLocalUser();

            Assert.Null(World.Menu(player, newt));             // the intro, which is also the visit's talk
            var panel = World.Menu(player, newt);
            Assert.NotNull(panel);
            Assert.True(Available(panel, World.Elegy));
            Assert.Equal(1, Said(NewtVoice.MenuOpen));

            Pick(panel, World.Elegy);
            Assert.Equal(3, inv.GetItemCountPermanent(RoR2Content.Items.Pearl));
            Time.Advance(1f);
            Assert.Empty(World.Dropped());
            Time.Advance(0.5f);
            Assert.Equal(new[] { World.Elegy }, World.Dropped());
            Time.Advance(1f);
            Assert.True(World.SaidAny(NewtVoice.PearlLines));
            Assert.True(local.userProfile.HasAchievement("EvrotorNewtsBargain"));
            Assert.True(local.userProfile.HasUnlockable(UnlockableCatalog.GetUnlockableDef("Items.Evrotor.ElegyOfExtinction")));

            // Same visit: the menu opens for the refine, the Elegy is spent and nothing is remarked.
            Chat.Clear();
            panel = World.Menu(player, newt);
            Assert.False(Available(panel, World.Elegy));
            Assert.Equal(0, Said(NewtVoice.MenuOpen));
            Close(panel);

            // The next visit, with an Irradiant Pearl alone: the first talk, then the menu with its remark and the Elegy again.
            inv.RemoveItemPermanent(RoR2Content.Items.Pearl, 3);
            inv.GiveItemPermanent(RoR2Content.Items.ShinyPearl, 1);
            Chat.Clear();
            World.Begin();
            Assert.Null(World.Menu(player, newt));
            panel = World.Menu(player, newt);
            Assert.Equal(1, Said(NewtVoice.MenuOpen));
            Assert.True(Available(panel, World.Elegy));
            Pick(panel, World.Elegy);
            Time.Advance(1.5f);
            Assert.Equal(0, inv.GetItemCountPermanent(RoR2Content.Items.ShinyPearl));
            Assert.Equal(new[] { World.Elegy, World.Elegy }, World.Dropped());
        }

        [Fact]
        public void ThreePearlsRefineIntoAnIrradiantPearlOncePerVisit()
        {
            var (player, newt) = World.Bazaar();
            var inv = World.Inv(player);
            inv.GiveItemPermanent(RoR2Content.Items.Pearl, 3);
            var shiny = World.Pickup(RoR2Content.Items.ShinyPearl);
            World.Menu(player, newt);
            Pick(World.Menu(player, newt), shiny);
            Time.Advance(1.5f);
            Assert.Equal(0, inv.GetItemCountPermanent(RoR2Content.Items.Pearl));
            Assert.Equal(new[] { shiny }, World.Dropped());
            Assert.True(World.SaidAny(NewtVoice.RefineLines));

            inv.GiveItemPermanent(RoR2Content.Items.Pearl, 3);
            Assert.False(Available(World.Menu(player, newt), shiny));
        }

        [Fact]
        public void PurifyTurnsTheStackBackAndNewtStompsWithLightning()
        {
            var (player, newt) = World.Bazaar();
            var inv = World.Inv(player);
            var user = Trade.UserOf(inv);
            inv.GiveItemPermanent(I("MissileVoid"), 3);
            inv.GiveItemPermanent(RoR2Content.Items.ScrapGreen, 1);
            user.AwardLunarCoins(4);
            World.Menu(player, newt);
            Pick(World.Menu(player, newt), P("MissileVoid"));
            Assert.Equal((0, 3, 0, 1u), (N(inv, "MissileVoid"), N(inv, "Missile"), N(inv, "ScrapGreen"), user.lunarCoins));

            // The effect message (mode 4) reached this host's client: he stomps and the strike lands once at him.
            Assert.NotNull(newt.GetComponent<StompLightning>());
            Time.Advance(1.5f);
            var strikes = Object.FindObjectsOfType<GameObject>().Where(g => g.name.StartsWith("LightningStrikeImpact")).ToArray();
            Assert.Single(strikes);
            Assert.True(Vector3.Distance(strikes[0].transform.position, newt.transform.position) < 0.5f);
            Assert.Null(newt.GetComponent<StompLightning>());
            Assert.True(World.SaidAny(NewtVoice.PurifyLines));

            inv.GiveItemPermanent(I("BearVoid"), 1);
            inv.GiveItemPermanent(RoR2Content.Items.ScrapWhite, 1);
            user.AwardLunarCoins(3);
            Assert.Null(World.Menu(player, newt));                 // purify is spent: small talk only
            Assert.Equal(1, N(inv, "BearVoid"));
        }

        [Fact]
        public void TheOtherModsStoneTradeGoesThroughTheMenu()
        {
            var (player, newt) = World.Bazaar();
            var inv = World.Inv(player);
            // Newt as that mod builds him: its trader is the one interactable, so ours isn't added.
            var trader = World.OtherModsTrader(newt);
            trader.available = true;
            inv.GiveItemPermanent(I("TradableRock"), 2);

            string Prompt() => trader.GetContextString(player.GetComponent<Interactor>());
            Assert.Equal("Talk to Newt", Prompt());
            Assert.Null(World.Menu(player, newt));                 // the intro comes first, nothing traded
            Assert.Equal(2, N(inv, "TradableRock"));
            Assert.Equal("Barter", Prompt());
            Pick(World.Menu(player, newt), P("LunarFlower"));
            Time.Advance(1.5f);
            Assert.Equal((0, 0), (N(inv, "TradableRock"), N(inv, "LunarFlower")));
            Assert.Equal(new[] { P("LunarFlower") }, World.Dropped());
            Assert.False(trader.available);
            Assert.True(World.SaidAny(NewtVoice.RockLines));

            inv.GiveItemPermanent(I("TradableRock"), 1);
            Assert.Null(World.Menu(player, newt));                 // his offer is closed: small talk only
            Assert.Single(World.Dropped());
        }

        [Fact]
        public void WithoutAPickerEachUseRunsTheNextDealInOrderOncePerVisit()
        {
            var field = AccessTools.Field(typeof(TradeMenu), "pickerPrefab");
            var picker = field.GetValue(null);
            field.SetValue(null, null);
            try
            {
                var (player, newt) = World.Bazaar();
                var inv = World.Inv(player);
                inv.GiveItemPermanent(RoR2Content.Items.Pearl, 4);
                inv.GiveItemPermanent(I("MissileVoid"), 1);
                inv.GiveItemPermanent(RoR2Content.Items.ScrapGreen, 1);
                Trade.UserOf(inv).AwardLunarCoins(3);
                Assert.Equal(Trade.Deal.Elegy, Trade.NextDeal(inv));
                World.Use(player, newt);                     // the intro
                World.Use(player, newt);
                Assert.Null(Object.FindObjectOfType<PickupPickerPanel>());
                Assert.Equal(new[] { World.Elegy }, World.Dropped());
                Assert.Equal(Trade.Deal.Purify, Trade.NextDeal(inv));
                World.Use(player, newt);
                Assert.Equal(1, N(inv, "Missile"));
                Assert.Equal(Trade.Deal.Refine, Trade.NextDeal(inv));
                World.Use(player, newt);
                Assert.Equal(0, inv.GetItemCountPermanent(RoR2Content.Items.Pearl));
                Assert.Contains(World.Pickup(RoR2Content.Items.ShinyPearl), World.Dropped());

                // Each limit is spent for this visit and back at the next.
                inv.GiveItemPermanent(RoR2Content.Items.Pearl, 3);
                inv.GiveItemPermanent(I("BearVoid"), 1);
                inv.GiveItemPermanent(RoR2Content.Items.ScrapWhite, 1);
                Trade.UserOf(inv).AwardLunarCoins(3);
                Assert.Equal(Trade.Deal.None, Trade.NextDeal(inv));
                World.Begin();
                Assert.Equal(Trade.Deal.Elegy, Trade.NextDeal(inv));
                Assert.True(Trade.RefineAvailable(inv));
                Assert.True(Trade.PurifyOffered(inv) && Trade.VoidToPurify(inv) == I("BearVoid"));
            }
            finally { field.SetValue(null, picker); }
        }

        [Fact]
        public void PurifyPriceFollowsTheVoidTierAndTurnsTheWholeStack()
        {
            var (player, newt) = World.Bazaar();
            var inv = World.Inv(player);
            var user = Trade.UserOf(inv);
            foreach (var (item, scrap, back, coins, wrongScrap) in new[] {
                ("BearVoid", "ScrapWhite", "Bear", 3u, "ScrapGreen"), ("MissileVoid", "ScrapGreen", "Missile", 3u, "ScrapWhite"),
                ("ExtraLifeVoid", "ScrapRed", "ExtraLife", 5u, "ScrapYellow"), ("VoidMegaCrabItem", "ScrapYellow", "Knurl", 5u, "ScrapRed") })
            {
                inv.GiveItemPermanent(I(item), 2);
                inv.GiveItemPermanent(I(wrongScrap), 1);
                user.AwardLunarCoins(coins);
                Trade.DoPurify(newt, inv, I(item), I(back));         // the wrong scrap: nothing taken
                inv.RemoveItemPermanent(I(wrongScrap), 1);
                inv.GiveItemPermanent(I(scrap), 1);
                user.DeductLunarCoins(1);
                Assert.False(Trade.CanAfford(inv, I(item)));
                Trade.DoPurify(newt, inv, I(item), I(back));         // one coin short: nothing taken
                Assert.Equal((2, 1, coins - 1), (N(inv, item), N(inv, scrap), user.lunarCoins));

                user.AwardLunarCoins(1);
                Assert.True(Trade.CanAfford(inv, I(item)));
                Trade.DoPurify(newt, inv, I(item), I(back));
                Assert.Equal((0, 2, 0, 0u), (N(inv, item), N(inv, back), N(inv, scrap), user.lunarCoins));
                inv.RemoveItemPermanent(I(back), 2);
            }
        }
    }
}
