/*
 * Job 6, the barter menu's look: a blue panel, the heading "Barter with Newt" shaking between two
 * moons, each button's recipe tooltip kept in place, the other mod's undiscovered promise shown as
 * ???, and the janitor clearing the picker (after 120 s, off the Bazaar, once its user walks away).
 * Job 16, chat text effects: a chat box gets the void ripple, which moves only a "newtvoid" link's
 * letters, and Newt's lines keep their voffset waves (wavy text is always on).
 */
using System;
using System.Linq;
using RoR2;
using RoR2.UI;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Xunit;
using Object = UnityEngine.Object;

namespace NewtsBargain.Tests
{
    public class MenuLookTests
    {
        static TooltipProvider Tip(PickupPickerPanel panel, string title)
            => panel.GetComponentsInChildren<TooltipProvider>().Single(t => t.titleText == title);

        /// <summary>Each vertex's move from where a fresh layout puts it.</summary>
        static float[] Moves(TMP_Text text)
        {
            Vector3[] shown = text.mesh.vertices;
            text.ForceMeshUpdate();
            return text.mesh.vertices.Select((v, i) => Vector3.Distance(v, shown[i])).ToArray();
        }

        [Fact]
        public void BarterMenuIsBlueWithAShakingTitleKeptRecipesAndTheHiddenPromise()
        {
            var (player, newt) = World.Bazaar();
            var inv = World.Inv(player);
            var trader = World.OtherModsTrader(newt);
            var local = LocalUserManager.GetFirstLocalUser();
            var oldProfile = local.userProfile;
            local.userProfile = new UserProfile();           // one that has never seen the promise
            try
            {
                inv.GiveItemPermanent(RoR2Content.Items.Pearl, 1);
                inv.GiveItemPermanent(trader.itemToTake, 1);
                World.Menu(player, newt);                          // the intro
                var panel = World.Menu(player, newt);

                Color blue = new Color32(0xAF, 0xC8, 0xFF, 0xFF), deep = new Color32(0x4C, 0x70, 0xB0, 0xFF);
                Assert.All(panel.coloredImages, i => Assert.Equal(blue, i.color));
                Assert.All(panel.darkColoredImages, i => Assert.Equal(new Color(deep.r, deep.g, deep.b, 0.9f), i.color));

                var title = panel.GetComponentsInChildren<LanguageTextMeshController>().Single(l => l.token == "NEWTSBARGAIN_TRADE_TITLE");
                var text = title.GetComponent<TMP_Text>();
                Assert.Contains("Barter with Newt", text.text);
                Assert.NotNull(text.transform.Find("MoonLeft"));
                Assert.NotNull(text.transform.Find("MoonRight"));
                Time.Advance(0.05f);
                Assert.Contains(Moves(text), d => d > 0.01f);

                var elegy = Tip(panel, "Elegy of Extinction");
                string recipe = elegy.bodyText;
                Assert.Contains("1 Pearl</color>", recipe);
                Assert.Contains("Elegy of Extinction", recipe);
                Assert.Contains("Unassuming Stone → ???", World.Plain(Tip(panel, "???").bodyText));

                // Something else writes over the tooltip and turns it off; the next frame has it back.
                elegy.overrideBodyText = "Lunar equipment";
                elegy.enabled = false;
                Time.Advance(0);
                Assert.Equal(recipe, elegy.bodyText);
                Assert.True(elegy.enabled);

                // Once the promise has been seen, it goes by its name.
                Object.Destroy(panel.pickerController.gameObject);
                inv.GiveItemPermanent(trader.itemToGive, 1);
                Assert.Contains("Unassuming Stone → Brother's Promise", World.Plain(Tip(World.Menu(player, newt), "Brother's Promise").bodyText));
            }
            finally { local.userProfile = oldProfile; }
        }

        [Fact]
        public void JanitorClearsThePickerAfter120SecondsWhenItsUserLeavesAndOffTheBazaar()
        {
            var (player, newt) = World.Bazaar();
            World.Inv(player).GiveItemPermanent(RoR2Content.Items.Pearl, 1);
            World.Menu(player, newt);                              // the intro
            var picker = World.Menu(player, newt).pickerController;
            Time.Advance(100f);
            Assert.True(picker);
            Time.Advance(20f);
            Assert.False(picker);
            Assert.Null(Object.FindObjectOfType<PickupPickerPanel>());

            picker = World.Menu(player, newt).pickerController;
            player.transform.position = new Vector3(20000f, 0f, 0f);
            Time.Advance(1f);
            Assert.False(picker);
            player.transform.position = Vector3.zero;

            picker = World.Menu(player, newt).pickerController;
            World.Begin("golemplains");
            Time.Advance(0.1f);
            Assert.False(picker);
        }

        [Fact]
        public void ChatBoxRipplesOnlyNewtsVoidWordsAndHisLinesKeepTheirWaves()
        {
            World.Bazaar();
            var box = Object.Instantiate(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/UI/ChatBox.prefab").WaitForCompletion());
            Time.Advance(0);
            NewtVoice.Say(NewtVoice.ConstructorVoid, 0f);    // "Nūllaveth answers. Rarely."
            Time.Advance(0.1f);
            Assert.Contains("<voffset=", World.Log);

            var text = box.GetComponentInChildren<TMP_InputField>().textComponent;
            Assert.Contains("newtvoid", text.text);
            Time.Advance(0.05f);
            float[] moves = Moves(text);
            var info = text.textInfo;
            var link = info.linkInfo.Single(l => l.GetLinkID() == "newtvoid");
            for (int c = 0; c < info.characterCount; c++)
            {
                var ch = info.characterInfo[c];
                if (!ch.isVisible) continue;
                bool inLink = c >= link.linkTextfirstCharacterIndex && c < link.linkTextfirstCharacterIndex + link.linkTextLength;
                Assert.Equal(inLink, moves[ch.vertexIndex] > 0.001f);
            }
        }
    }
}
