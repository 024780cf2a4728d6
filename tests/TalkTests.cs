/*
 * Job 7, Talk to Newt: a new player's first use of Newt gives his intro (who they are, then the trade),
 * kept in the chat, with his talk animation; the prompt reads "Barter" only once the visit's first talk
 * is done. Then the rules it rests on: the greeting on arrival (looped or not), the "Newt speaks"
 * setting silencing him, a client answering from the talk state, and the order of small talk's hints.
 */
using System;
using System.Linq;
using NewtsBargain;
using RoR2;
using RoR2.UI;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;
using Object = UnityEngine.Object;

namespace NewtsBargain.Tests
{
    public class TalkTests
    {
        static string Prompt(CharacterBody player, GameObject newt)
            => newt.GetComponent<PearlTrader>().GetContextString(player.GetComponent<Interactor>());

        static Interactability Usable(CharacterBody player, GameObject newt)
            => newt.GetComponent<PearlTrader>().GetInteractability(player.GetComponent<Interactor>());

        static bool Said(Line line) => World.SaidAny(new[] { line });

        static bool MenuOpen => Object.FindObjectOfType<PickupPickerPanel>();

        [Fact]
        public void FirstUseGivesTheIntroThenBarterOnlyAfterTheVisitsFirstTalk()
        {
            var (player, newt) = World.Bazaar();
            World.Inv(player).GiveItemPermanent(RoR2Content.Items.Pearl, 1);
            Assert.Equal("Talk to Newt", Prompt(player, newt));

            World.Use(player, newt);
            string log = World.Plain(World.Log);
            int who = log.IndexOf(World.Plain(NewtVoice.CharacterLines["CommandoBody"].Tongue), StringComparison.Ordinal);
            int trade = NewtVoice.TradeIntro.Max(l => log.IndexOf(World.Plain(l.Tongue), StringComparison.Ordinal));
            Assert.True(who >= 0 && trade > who, log);
            Assert.False(MenuOpen);
            var model = newt.GetComponent<CharacterBody>().modelLocator.modelTransform.GetComponent<Animator>();
            Assert.True(model.GetCurrentAnimatorStateInfo(model.GetLayerIndex("Body")).IsName("Spawn"));
            Time.Advance(15f);
            Assert.Equal(log, World.Plain(World.Log));   // kept lines don't fade
            Assert.Equal("Barter", Prompt(player, newt));

            // The next visit: talk first, then barter.
            World.Begin();
            Time.Advance(3f);
            Chat.Clear();
            Assert.Equal("Talk to Newt", Prompt(player, newt));
            UnityEngine.Random.InitState(0);   // seed 0: the lore roll fails
            World.Use(player, newt);
            Assert.True(Said(NewtVoice.CharacterStage["CommandoBody"][0]), World.Log);
            Assert.False(MenuOpen);
            Assert.Equal("Barter", Prompt(player, newt));
            World.Use(player, newt);
            Assert.True(MenuOpen);
        }

        [Fact]
        public void GreetsThePartyOnArrivalWithTheLoopGreetingOnceLooped()
        {
            foreach (int cleared in new[] { 5, 6 })
            {
                World.NewRun(cleared);
                World.AddPlayer();
                World.Begin();
                Time.Advance(3f);
                Assert.Equal(cleared > 5, World.SaidAny(NewtVoice.GreetLoop));
                Assert.Equal(cleared <= 5, World.SaidAny(NewtVoice.Greet));
            }
        }

        [Fact]
        public void NewtSpeaksOffSilencesHimButLeavesTheBarter()
        {
            var (player, newt) = World.Bazaar();
            World.Use(player, newt);   // the intro, before the setting changes
            var newcomer = World.AddPlayer("HuntressBody");
            Plugin.NewtSpeaks.Value = false;   // World.NewRun sets it back
            Chat.Clear();
            Assert.Equal(Interactability.Disabled, Usable(player, newt));
            Assert.Equal(Interactability.Disabled, Usable(newcomer, newt));

            World.Inv(newcomer).GiveItemPermanent(RoR2Content.Items.Pearl, 1);
            Assert.Equal(Interactability.Available, Usable(newcomer, newt));
            Assert.Equal("Barter", Prompt(newcomer, newt));
            World.Use(newcomer, newt);
            Assert.True(MenuOpen);   // no intro due
            Assert.Empty(Chat.readOnlyLog);
        }

        // A talk state as it reaches a client: written, read back and handled.
        static void Arrive(NewtTalkState sent)
        {
            var writer = new NetworkWriter();
            sent.Serialize(writer);
            var got = new NewtTalkState();
            got.Deserialize(new NetworkReader(writer.ToArray()));
            got.OnReceived();
        }

        [Fact]
        public void AClientAnswersAsForANewPlayerUntilATalkStateArrives()
        {
            var (player, newt) = World.Bazaar();
            var inv = World.Inv(player);
            inv.GiveItemPermanent(RoR2Content.Items.Pearl, 1);
            World.Use(player, newt);   // the intro, on the server
            var afterIntro = new NewtTalkState(Trade.Key(inv), Talk.NeedsIntro(inv), Talk.CanChat(inv), Talk.FirstOfVisit(inv));
            try
            {
                NetworkServer.active = false;
                Assert.Equal("Talk to Newt", Prompt(player, newt));
                Assert.Equal(Interactability.Available, Usable(player, newt));
                Arrive(afterIntro);
                Assert.Equal("Barter", Prompt(player, newt));
            }
            finally { NetworkServer.active = true; }
        }

        [Fact]
        public void SmallTalkHintsPurifyFirstThenTheStoneThenTheRoad()
        {
            var (player, newt) = World.Bazaar();
            var friend = World.AddPlayer("HuntressBody");
            World.Use(player, newt);   // the intro

            Chat.Clear();
            UnityEngine.Random.InitState(0);   // seed 0: the lore roll fails
            World.Use(player, newt);
            Assert.True(Said(NewtVoice.CharacterStage["CommandoBody"][0]), World.Log);

            World.Inv(friend).GiveItemPermanent(ItemCatalog.FindItemIndex("TradableRock"), 1);
            Chat.Clear();
            World.Use(player, newt);
            Assert.True(World.SaidAny(NewtVoice.RockCarried), World.Log);

            World.Inv(friend).GiveItemPermanent(ItemCatalog.FindItemIndex("BearVoid"), 1);
            Chat.Clear();
            World.Use(player, newt);
            Assert.True(World.SaidAny(NewtVoice.PurifyHint), World.Log);
        }
    }
}
