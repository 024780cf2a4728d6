/*
 * Job 7, Talk to Newt: a new player's first use of Newt gives his intro (who they are, then the trade),
 * kept in the chat, with his talk animation; the prompt reads "Barter" only once the visit's first talk
 * is done. Then the rules it rests on: the Artificer's intro, the greeting on arrival (looped or not),
 * the "Newt speaks" setting silencing him, a client answering from the talk states the server sends,
 * the order of small talk's hints, and the looped run's stone hint, lore and small talk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using NewtsBargain;
using R2API.Networking.Interfaces;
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
        public void TheArtificersIntroFollowsWhetherSheIsStillFrozenAndWhoCameWithHer()
        {
            foreach (var (frozen, company, line) in new[] { (true, false, NewtVoice.ArtificerStillFrozen),
                         (false, false, NewtVoice.ArtificerAlone), (false, true, NewtVoice.ArtificerWithCompany) })
            {
                var (mage, newt) = World.Bazaar("MageBody");
                if (frozen) new GameObject("LockedMage");
                if (company) World.AddPlayer();
                World.Use(mage, newt);
                Assert.True(Said(line), World.Log);
            }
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

        // The talk states the server sends its clients.
        static readonly List<NewtTalkState> sent = new();
        static void Capture(INetMessage message) { if (message is NewtTalkState state) sent.Add(state); }

        // The last talk state sent, as it reaches a client: written, read back and handled with no server active.
        static void Arrive()
        {
            var writer = new NetworkWriter();
            sent[^1].Serialize(writer);
            var got = new NewtTalkState();
            got.Deserialize(new NetworkReader(writer.ToArray()));
            NetworkServer.active = false;
            got.OnReceived();
        }

        [Fact]
        public void AClientAnswersFromTheLastTalkStateTheServerSent()
        {
            var harmony = new Harmony("tests.talkstate");
            harmony.Patch(AccessTools.Method(typeof(NetMessageExtensions), nameof(NetMessageExtensions.Send)),
                prefix: new HarmonyMethod(typeof(TalkTests), nameof(Capture)));
            try
            {
                var (player, newt) = World.Bazaar();
                var inv = World.Inv(player);
                (bool, bool, bool) State() => (Talk.NeedsIntro(inv), Talk.CanChat(inv), Talk.FirstOfVisit(inv));
                inv.GiveItemPermanent(RoR2Content.Items.Pearl, 1);
                World.Use(player, newt);   // the intro, on the server
                NetworkServer.active = false;
                Assert.Equal("Talk to Newt", Prompt(player, newt));   // as for a new player, until a state arrives
                Assert.Equal(Interactability.Available, Usable(player, newt));
                Arrive();
                Assert.Equal("Barter", Prompt(player, newt));

                // The next visit: the first talk is due again on the server and on the client.
                NetworkServer.active = true;
                World.Begin();
                var server = State();
                Assert.Equal((false, true, true), server);
                Arrive();
                Assert.Equal(server, State());
                Assert.Equal("Talk to Newt", Prompt(player, newt));
            }
            finally
            {
                NetworkServer.active = true;
                harmony.UnpatchAll(harmony.Id);
                sent.Clear();
            }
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

        [Fact]
        public void OnceLoopedSmallTalkHintsTheBuriedStoneThenTellsLoreOrTheLoopsLines()
        {
            World.NewRun(6);
            var player = World.AddPlayer();
            World.GiveHeresies(player);
            World.Begin();
            var newt = World.SpawnNewt();
            World.Use(player, newt);   // the intro

            Chat.Clear();
            World.Use(player, newt);   // a heretic gets the stone hint without a roll, once a run
            Assert.True(World.SaidAny(NewtVoice.RockHintLines), World.Log);

            Chat.Clear();
            UnityEngine.Random.InitState(1);   // seed 1: the lore roll passes
            World.Use(player, newt);
            Assert.True(World.SaidAny(NewtVoice.Lore.Select(l => l.line).ToArray()), World.Log);

            Chat.Clear();
            UnityEngine.Random.InitState(0);   // seed 0: the lore roll fails
            World.Use(player, newt);
            Assert.True(World.SaidAny(NewtVoice.CharacterLoop["CommandoBody"][0]), World.Log);
        }
    }
}
