/*
 * Jobs 11-13, Newt under fire: he can't die (the health floor, Suicide/TrueKill/Die skipped for him
 * alone); a void lens turned on him kills its holder with the plug-in's death message, he counts as
 * a boss only during his own hit, and other hits leave the attacker alive; the tricorn aimed at him
 * puts its reticle and the slot's target on him, backfires at its user, and he kicks the party out,
 * with kicks remarked and ending the stage's farewells.
 */
using System;
using System.Linq;
using System.Reflection;
using EntityStates.NewtMonster;
using HarmonyLib;
using NewtsBargain;
using RoR2;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace NewtsBargain.Tests
{
    public class CombatTests
    {
        static void Hit(GameObject target, CharacterBody attacker, float damage = 10f, DamageType type = DamageType.Generic)
            => target.GetComponent<HealthComponent>().TakeDamage(new DamageInfo { attacker = attacker ? attacker.gameObject : null, damage = damage, damageType = type });

        [Fact]
        public void NewtCannotDieWhileOthersDo()
        {
            var (player, newt) = World.Bazaar();
            var hc = newt.GetComponent<HealthComponent>();
            float full = hc.fullHealth;

            hc.Suicide();
            hc.TrueKill(player.gameObject);
            typeof(HealthComponent).GetMethod("Die", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(hc, new object[] { new DamageInfo { damage = full }, full });
            Assert.Equal(full, hc.health);

            Hit(newt, null, full * 2f);
            Assert.Equal(1f, hc.health);
            Assert.True(hc.alive);

            // another death keeps its own message: the plug-in's death quote is only for the void turned back
            player.healthComponent.Suicide();
            Assert.False(player.healthComponent.alive);
            Assert.DoesNotContain("lost to the void", World.Log);
        }

        static CharacterBody Lensed(CharacterBody player, int lenses)
        {
            World.Inv(player).GiveItemPermanent(DLC1Content.Items.CritGlassesVoid, lenses);
            return player;
        }

        [Fact]
        public void VoidLensTurnedOnNewtKillsItsHolder()
        {
            var (player, newt) = World.Bazaar();
            player.master.playerCharacterMasterController.networkUser.userName = "Ada";
            Hit(newt, Lensed(player, 201));
            Time.Advance(2f);
            Assert.False(player.healthComponent.alive);
            Assert.Contains("Ada was lost to the void at the hands of the Shopkeeper.", World.Log);
            Assert.True(World.SaidAny(NewtVoice.VoidLostSolo), World.Log);
        }

        [Fact]
        public void NewtIsABossOnlyDuringHisHitAndOtherHitsSpareTheAttacker()
        {
            var (player, newt) = World.Bazaar();
            var holder = Lensed(World.AddPlayer(), 1);
            var hc = newt.GetComponent<HealthComponent>();
            var body = newt.GetComponent<CharacterBody>();

            // a void hit spares bosses: during his own hit he is one, so it takes only its damage
            Hit(newt, player, 10f, DamageType.VoidDeath);
            Assert.Equal(hc.fullHealth - 10f, hc.health);
            Assert.False(body.isBoss);
            Assert.False(player.isBoss);

            // the lens holder's 0.5% roll fails on this seed
            UnityEngine.Random.InitState(7);
            Hit(newt, holder);
            Time.Advance(2f);
            Assert.True(player.healthComponent.alive);
            Assert.True(holder.healthComponent.alive);
            Assert.True(World.SaidAny(NewtVoice.Tickle), World.Log);
            Assert.True(World.SaidAny(NewtVoice.LensWarning), World.Log);
            Assert.DoesNotContain("lost to the void", World.Log);
        }

        static Indicator Reticle(EquipmentSlot slot)
            => (Indicator)typeof(EquipmentSlot).GetField("targetIndicator", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(slot);

        [Fact]
        public void TricornAimedAtNewtBackfiresAndHeKicksThePartyOut()
        {
            var (player, newt) = World.Bazaar();
            World.Inv(player).SetEquipmentIndex(DLC1Content.Equipment.BossHunter.equipmentIndex);
            player.inputBank.aimDirection = newt.transform.position - player.corePosition;
            Time.Advance(0.1f);
            var slot = player.GetComponent<EquipmentSlot>();
            Assert.True(Reticle(slot).active);
            Assert.True(Reticle(slot).targetTransform.IsChildOf(newt.transform));
            var target = (HurtBox)Traverse.Create(slot).Field("currentTarget").Field("hurtBox").GetValue();
            Assert.Same(newt, target.healthComponent.gameObject);

            Assert.True(slot.ExecuteIfReady());
            Time.Advance(1f);
            // the backfire: the kill effect at the user, the hat and gun effects on the tricorn's displays
            GameObject Effect(string name) => Object.FindObjectsOfType<GameObject>().Single(g => g.name.StartsWith(name));
            Assert.Equal(player.corePosition, Effect("BossHunterKillEffect").transform.position);
            Effect("BossHunterHatEffect");
            Effect("BossHunterGunEffect");
            Assert.Equal(1f, player.healthComponent.health);
            Assert.Equal(DLC1Content.Equipment.BossHunterConsumed.equipmentIndex, World.Inv(player).currentEquipmentIndex);
            var machine = EntityStateMachine.FindByCustomName(newt, "Body");
            Assert.IsType<KickFromShop>(machine.state);
            Assert.True(newt.GetComponent<HealthComponent>().alive);
            Assert.True(World.SaidAny(NewtVoice.TricornLaugh), World.Log);
            Assert.False(World.SaidAny(NewtVoice.Kick), World.Log);

            // no farewell once he has kicked this stage
            Chat.Clear();
            new GameObject("PortalShop").AddComponent<SceneExitController>().Begin();
            Assert.Empty(Chat.readOnlyLog);

            // a kick the tricorn did not cause is remarked
            machine.SetNextState(new KickFromShop());
            Time.Advance(1f);
            Assert.True(World.SaidAny(NewtVoice.Kick), World.Log);
        }
    }
}
