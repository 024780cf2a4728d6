/*
 * Job 9, remarks on the Bazaar: Newt speaks when a player buys from a lunar cauldron or the Lunar Bud,
 * uses the other mod's Lunar Constructor, frees the Artificer, and when the party leaves by a portal,
 * with a pool of lines per destination (none for his own kick gate). Plus the rules: which cauldrons speak,
 * the Bud only now and then, and a Constructor accident's own line, for nothing or for what it gave,
 * instead of the plain one.
 */
using System.Linq;
using EntityStates.LockedMage;
using NewtsBargain;
using RoR2;
using UnityEngine;
using Xunit;

namespace NewtsBargain.Tests
{
    public class RemarkTests
    {
        static GameObject Machine(string name, CostTypeIndex costType = CostTypeIndex.None, int cost = 0)
        {
            var go = new GameObject(name);
            var purchase = go.AddComponent<PurchaseInteraction>();
            purchase.costType = costType;
            purchase.cost = cost;
            return go;
        }

        static bool Buy(CharacterBody player, GameObject machine, float wait = 2f)
        {
            Chat.Clear();
            player.GetComponent<Interactor>().AttemptInteraction(machine);
            Time.Advance(wait);
            return Chat.readOnlyLog.Any();
        }

        // The other mod's machine, whose uses go wrong this often (percent) and then give a pickup this often,
        // one that only lasts a while.
        static GameObject Constructor(float accidentChance, float grantChance = 0f)
        {
            var go = Machine("LunarConstructor");
            var manager = go.AddComponent<LunarConstructor.ConstructorManager>();
            manager.accidentChance = accidentChance;
            manager.grantChance = grantChance;
            manager.temporaryChance = 100f;
            return go;
        }

        [Fact]
        public void NewtRemarksOnCauldronConstructorAndFreedArtificer()
        {
            var (player, _) = World.Bazaar();

            Buy(player, Machine("LunarCauldron, WhiteToGreen(Clone)"));
            Assert.True(World.SaidAny(NewtVoice.CauldronWhite), World.Log);

            Buy(player, Constructor(0f), 3f);
            Assert.True(World.SaidAny(NewtVoice.ConstructorUse), World.Log);

            Chat.Clear();
            var mage = new GameObject("LockedMage").AddComponent<EntityStateMachine>();
            mage.SetNextState(new UnlockingMage(player.GetComponent<Interactor>()));
            Time.Advance(3f);
            Assert.True(World.SaidAny(NewtVoice.Artificer), World.Log);
        }

        // Each exit is begun in the Bazaar and read at once: his portal remarks are said without delay.
        static bool Left(Line[] pool, string gate, string destination = null, Transform parent = null)
        {
            Chat.Clear();
            Exit(gate, destination, parent);
            return World.SaidAny(pool);
        }

        static void Exit(string gate, string destination, Transform parent = null)
        {
            var exit = new GameObject(gate).AddComponent<SceneExitController>();
            if (parent) exit.transform.SetParent(parent);
            exit.destinationScene = destination == null ? null : SceneCatalog.FindSceneDef(destination);
            exit.Begin();
        }

        [Fact]
        public void EachDestinationHasItsOwnPool()
        {
            World.Bazaar();
            Assert.True(Left(NewtVoice.Gilded, "PortalShop", "goldshores"));
            Assert.True(Left(NewtVoice.VoidFields, "PortalShop", "arena"));
            Assert.True(Left(NewtVoice.VoidLocus, "PortalShop", "voidstage"));
            Assert.True(Left(NewtVoice.Hallowed, "PortalTrial", "golemplains"));
            Assert.True(Left(NewtVoice.Commencement, "PortalMS", "moon2"));
            Assert.True(Left(NewtVoice.Meridian, "PortalColossus", "meridian"));
            Assert.False(World.SaidAny(NewtVoice.MeridianParadox));
            Assert.True(Left(NewtVoice.Farewell, "PortalShop", null));
            Assert.True(Left(NewtVoice.Farewell, "PortalShop", "golemplains"));

            // his own goodbye gate says nothing
            Assert.False(Left(NewtVoice.Farewell, "PortalShop", "golemplains", new GameObject("KickExit").transform));
            Assert.Empty(Chat.readOnlyLog);

            World.AddPlayer("FalseSonBody");
            Assert.True(Left(NewtVoice.MeridianParadox, "PortalColossus", "meridian"));
            Assert.False(World.SaidAny(NewtVoice.Meridian));
        }

        [Fact]
        public void MachinesPickTheirLinesAndNotEveryUseSpeaks()
        {
            var (player, _) = World.Bazaar();
            World.Inv(player).GiveItemPermanent(RoR2Content.Items.ScrapGreen, 1);

            // a cauldron with no tier in its name says nothing
            Assert.False(Buy(player, Machine("LunarCauldron, RedToWhite Variant")));

            var green = Machine("LunarCauldron, GreenToRed Variant", CostTypeIndex.GreenItem, 1);
            Assert.True(Buy(player, green));
            Assert.True(World.SaidAny(NewtVoice.CauldronGreen), World.Log);

            // the Bud speaks on its 1st and 4th use
            var bud = Machine("LunarShopTerminal");
            Assert.Equal(new[] { true, false, false, true }, Enumerable.Range(0, 4).Select(_ => Buy(player, bud)).ToArray());
            Assert.True(World.SaidAny(NewtVoice.Bud), World.Log);

            // a Lunar Constructor use that goes wrong gets its own line, not the plain one: for nothing given,
            // or for what it gave
            Buy(player, Constructor(100f), 3f);
            Assert.True(World.SaidAny(NewtVoice.ConstructorNone), World.Log);
            Assert.False(World.SaidAny(NewtVoice.ConstructorUse), World.Log);
            Buy(player, Constructor(100f, 100f), 3f);
            Assert.True(World.SaidAny(NewtVoice.ConstructorTemp), World.Log);
            Assert.False(World.SaidAny(NewtVoice.ConstructorNone) || World.SaidAny(NewtVoice.ConstructorUse), World.Log);
        }
    }
}
