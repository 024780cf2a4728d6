/*
 * Job 8, Newt's voice: he speaks his tongue until someone present can translate (a character, the
 * four heresies, the lens), then English in a colour with the translators credited in broadcasts; void words are marked and waver, pearls are
 * yellow; one player's lines fade after 12 s unless kept; the chatter setting keeps only essential and
 * targeted lines. Job 10: other mods' Newt lines never reach the chat, his own do.
 */
using System;
using NewtsBargain;
using RoR2;
using RoR2.UI;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace NewtsBargain.Tests
{
    public class VoiceTests
    {
        // A new run whose party (one player) arrives in the Bazaar; returns the player with his greeting in the log.
        static CharacterBody Arrive(string body, ItemDef item = null, bool alwaysTranslate = false)
        {
            World.NewRun();
            Plugin.AlwaysTranslate.Value = alwaysTranslate;   // World.NewRun sets it back
            var player = World.AddPlayer(body);
            if (item) World.Inv(player).GiveItemPermanent(item, 1);
            World.Begin();
            Time.Advance(3f);
            return player;
        }

        static bool GreetedIn(Func<Line, string> text) => Array.Exists(NewtVoice.Greet, l => World.Log.Contains(text(l)));

        [Fact]
        public void NewtSpeaksHisTongueUntilSomeoneCanTranslate()
        {
            Arrive("CommandoBody");
            Assert.True(Array.Exists(NewtVoice.Greet, l => World.Plain(World.Log).Contains("Newt: " + World.Plain(l.Tongue))), World.Log);
            Assert.Contains("<cspace=0.08em><voffset=0.06em>", World.Log);

            World.AddPlayer("MageBody");
            Chat.Clear();
            World.Begin();
            Time.Advance(3f);
            Assert.True(GreetedIn(l => "<color=#AFC8FF><i>«" + l.English + "»</i></color> <size=80%><color=#9A9AA3>[Artificer]</color></size>"), World.Log);
        }

        [Fact]
        public void TranslationColourAndCreditFollowWhoCanTranslate()
        {
            Arrive("CrocoBody");
            Assert.True(GreetedIn(l => "<color=#AFC8FF><i>«" + l.English + "»</i></color> <size=80%><color=#9A9AA3>[Acrid]</color>"), World.Log);

            // Any body holding the four heresies counts as the Heretic.
            World.GiveHeresies(Arrive("CommandoBody"));
            Chat.Clear();
            World.Begin();
            Time.Advance(3f);
            Assert.True(GreetedIn(l => "<color=#AFC8FF><i>«" + l.English + "»</i></color> <size=80%><color=#9A9AA3>[Heretic]</color>"), World.Log);

            // A character takes the credit from the lens.
            Arrive("CrocoBody", DLC1Content.Items.CritGlassesVoid);
            Assert.True(GreetedIn(l => "<color=#AFC8FF><i>«" + l.English + "»</i></color> <size=80%><color=#9A9AA3>[Acrid]</color>"), World.Log);

            // The lens alone: violet, credited to the lens; a line for one player names nobody.
            var player = Arrive("CommandoBody", DLC1Content.Items.CritGlassesVoid);
            Assert.True(GreetedIn(l => "<color=#C9A6FF><i>«" + l.English + "»</i></color> <size=80%><color=#9A9AA3>[Lost Seer's Lenses]</color>"), World.Log);
            Chat.Clear();
            World.Use(player, World.SpawnNewt());
            Assert.Contains("<color=#C9A6FF><i>«" + NewtVoice.CharacterLines["CommandoBody"].English + "»</i></color></size>", World.Log);

            // Always translate: English in his colour, no credit.
            Arrive("CommandoBody", DLC1Content.Items.CritGlassesVoid, alwaysTranslate: true);
            Assert.True(GreetedIn(l => "<color=#AFC8FF><i>«" + l.English + "»</i></color></size>"), World.Log);
        }

        [Fact]
        public void VoidWordsAreMarkedAndWaverPearlsAreYellow()
        {
            // His tongue: a void name found in the text, and a {v}-marked word, purple, linked and wavering.
            var (fiend, newt) = World.Bazaar("VoidSurvivorBody");
            World.Use(fiend, newt);
            Assert.Contains("<color=#ED7FCD><link=\"newtvoid\"><voffset=0.06em>N</voffset><voffset=-0.04em>ū</voffset>l", World.Log);
            Assert.Contains("<color=#FFEB04>Pearls</color>", World.Log);
            World.Inv(fiend).GiveItemPermanent(ItemCatalog.FindItemIndex("BearVoid"), 1);
            Chat.Clear();
            World.Use(fiend, newt);   // the purify hint
            Assert.Matches("<color=#ED7FCD><link=\"newtvoid\"><voffset=0.06em>[nN]</voffset><voffset=-0.04em>ū</voffset>l", World.Log);
            Assert.DoesNotContain("{v}", World.Log);

            // English: the void wavers, the rest stays still.
            var reader = Arrive("VoidSurvivorBody", alwaysTranslate: true);
            World.Use(reader, World.SpawnNewt());
            Assert.Contains("unmade by <color=#ED7FCD><link=\"newtvoid\"><voffset=0.06em>T</voffset><voffset=-0.04em>h</voffset>e "
                            + "<voffset=0.06em>V</voffset>", World.Log);
            Assert.Contains("</link></color>. You escaped the simulation.", World.Log);
            Assert.Contains("<color=#FFEB04>Pearls</color>, traveler", World.Log);
        }

        [Fact]
        public void OnePlayersLinesFadeAfter12SecondsKeptOnesStay()
        {
            var (player, newt) = World.Bazaar();
            World.Use(player, newt);   // the intro, kept
            UnityEngine.Random.InitState(0);
            World.Use(player, newt, 2f);   // small talk, said after 1.2 s
            Assert.Equal(3, Chat.readOnlyLog.Count);
            Time.Advance(11f);
            Assert.Equal(3, Chat.readOnlyLog.Count);
            Time.Advance(1f);
            Assert.Equal(2, Chat.readOnlyLog.Count);
            Assert.True(World.SaidAny(NewtVoice.TradeIntro));
        }

        [Fact]
        public void ChatterOffKeepsOnlyEssentialAndTargetedLines()
        {
            World.NewRun();
            Plugin.Chatter.Value = false;   // World.NewRun sets it back
            var player = World.AddPlayer();
            World.Inv(player).GiveItemPermanent(RoR2Content.Items.Pearl, 1);
            World.Begin();
            var newt = World.SpawnNewt();
            Time.Advance(3f);
            Assert.Empty(Chat.readOnlyLog);   // no greeting

            World.Use(player, newt);
            Assert.True(World.SaidAny(NewtVoice.TradeIntro));   // for that player
            World.Use(player, newt);
            var picker = Object.FindObjectOfType<PickupPickerPanel>().pickerController;
            picker.SubmitChoice(Array.FindIndex(picker.options, o => o.pickup.pickupIndex == World.Elegy));
            Time.Advance(3f);
            Assert.True(World.SaidAny(NewtVoice.PearlLines));   // essential
        }

        [Fact]
        public void OtherModsNewtLinesAreSilencedHisOwnAreNot()
        {
            World.NewRun();
            World.AddPlayer();
            Chat.SendBroadcastChat(new Chat.SimpleChatMessage { baseToken = "ENEMIES_RETURNS_JUDGEMENT_NEWTGREETING" });
            Chat.SendBroadcastChat(new Chat.SimpleChatMessage { baseToken = "MOD_SHOPKEEPER_GREETING" }, 0);
            Chat.SendBroadcastChat(new Chat.SimpleChatMessage { baseToken = "OTHER_NEWT_LINE" });
            Assert.Empty(Chat.readOnlyLog);
            Chat.SendBroadcastChat(new Chat.SimpleChatMessage { baseToken = "A traveler arrives." });
            Assert.Single(Chat.readOnlyLog);

            World.Begin();   // his greeting, a broadcast too
            Time.Advance(3f);
            Assert.True(World.SaidAny(NewtVoice.Greet));
        }
    }
}
