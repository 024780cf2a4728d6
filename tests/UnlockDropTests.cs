/*
 * Job 14, the Elegy's unlock: registered through a content pack, its how-to and unlocked texts in the
 * logbook, the equipment, its pickup and the achievement's icon tied to it, the achievement's own name
 * and description (its grant is in TradeTests), and the logbook guard for an unlockable without texts.
 * Job 15, the Elegy kept out of drops under each "Where Elegy drops" value: the run's drop lists and
 * the lunar pods' swap (on stages only). Job 17, the other mod's robot skin change no longer throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RefurbishedRoboMando;
using RoR2;
using RoR2.ContentManagement;
using RoR2.UI.LogBook;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace NewtsBargain.Tests
{
    public class UnlockDropTests
    {
        /// <summary>Runs the action with the local player signed in on the given profile.</summary>
        static void AsProfile(UserProfile profile, Action action)
        {
            var local = LocalUserManager.GetFirstLocalUser();
            var old = local.userProfile;
            local.userProfile = profile;
            try { action(); }
            finally { local.userProfile = old; }
        }

        static RoR2.UI.TooltipContent LogBook(PickupIndex pickup) => LogBookController.GetPickupTooltipContent(new Entry { extraData = pickup });

        [Fact]
        public void ElegyUnlockIsRegisteredWithItsTextsAndTiedToTheEquipment()
        {
            World.NewRun();
            var unlock = UnlockableCatalog.GetUnlockableDef("Items.Evrotor.ElegyOfExtinction");
            Assert.Contains(ContentManager.allLoadedContentPacks, p => p.unlockableDefs.Contains(unlock));
            var equipment = EquipmentCatalog.GetEquipmentDef(EquipmentCatalog.FindEquipmentIndex("LunarPortalOnUse"));
            Assert.Same(unlock, equipment.unlockableDef);
            Assert.Same(unlock, PickupCatalog.GetPickupDef(World.Elegy).unlockableDef);
            var achievement = AchievementManager.GetAchievementDef("EvrotorNewtsBargain");
            Assert.Same(equipment.pickupIconSprite, achievement.achievedIcon);
            Assert.Equal("Newt's Bargain", Language.GetString(achievement.nameToken));
            Assert.Equal("Trade a Pearl or an Irradiant Pearl to the Keeper of the Bazaar.", Language.GetString(achievement.descriptionToken));

            var profile = new UserProfile();
            AsProfile(profile, () =>
            {
                var locked = LogBook(World.Elegy);
                Assert.Equal("???", locked.overrideTitleText);
                Assert.Equal("Complete the \"Newt's Bargain\" challenge to unlock.\nTrade a Pearl or an Irradiant Pearl to the Keeper of the Bazaar.",
                    locked.overrideBodyText);
                profile.GrantUnlockable(unlock);
                Assert.StartsWith("Unlocked by \"Newt's Bargain\"", LogBook(World.Elegy).overrideBodyText);
            });
        }

        [Fact]
        public void LogBookShowsAPickupWhoseUnlockableHasNoTexts()
        {
            World.NewRun();
            var pickup = PickupCatalog.GetPickupDef(PickupCatalog.FindPickupIndex(EquipmentCatalog.FindEquipmentIndex("Meteor")));
            var bare = ScriptableObject.CreateInstance<UnlockableDef>();
            bare.cachedName = "Tests.NoTexts";
            bare.nameToken = "EQUIPMENT_METEOR_NAME";
            pickup.unlockableDef = bare;
            var profile = new UserProfile();
            try
            {
                AsProfile(profile, () =>
                {
                    Assert.Equal("???", LogBook(pickup.pickupIndex).overrideBodyText);
                    profile.GrantUnlockable(bare);
                    Assert.Equal("Glowing Meteorite", LogBook(pickup.pickupIndex).overrideBodyText);
                });
            }
            finally { pickup.unlockableDef = null; }
        }

        /// <summary>How often a lunar pod rolled n times on the current stage came up with the Elegy.</summary>
        static int PodElegies(int n)
        {
            var pod = new GameObject("LunarChest(Clone)").AddComponent<ChestBehavior>();
            var table = ScriptableObject.CreateInstance<BasicPickupDropTable>();
            table.tier1Weight = 1f;                          // never the Elegy by itself
            pod.dropTable = table;
            int elegies = 0;
            for (int i = 0; i < n; i++)
            {
                pod.Roll();
                if (pod.currentPickup.pickupIndex == World.Elegy) elegies++;
            }
            Object.DestroyImmediate(pod.gameObject);
            Object.DestroyImmediate(table);
            return elegies;
        }

        [Fact]
        public void ElegyDropsOnlyWhereTheSettingLetsIt()
        {
            World.NewRun();
            var unlocked = new UserProfile();
            unlocked.GrantUnlockable(UnlockableCatalog.GetUnlockableDef("Items.Evrotor.ElegyOfExtinction"));
            var setting = Plugin.ElegyDrops.Value;
            try
            {
                AsProfile(unlocked, () =>
                {
                    foreach (var where in new[] { Plugin.ElegyDrop.NewtOnly, Plugin.ElegyDrop.LunarPods, Plugin.ElegyDrop.Everywhere })
                    {
                        Plugin.ElegyDrops.Value = where;
                        var run = World.NewRun();
                        var lists = typeof(Run).GetFields().Where(f => f.FieldType == typeof(List<PickupIndex>))
                            .Select(f => (List<PickupIndex>)f.GetValue(run));
                        Assert.Equal(where == Plugin.ElegyDrop.Everywhere, lists.Any(l => l.Contains(World.Elegy)));

                        World.Begin("golemplains");
                        Assert.Equal(where == Plugin.ElegyDrop.LunarPods, PodElegies(40) > 0);
                        World.Begin("bazaar");
                        Assert.Equal(0, PodElegies(40));
                    }
                });
            }
            finally { Plugin.ElegyDrops.Value = setting; }
        }

        [Fact]
        public void RoboMandoSkinChangeNoLongerThrowsWithoutAModel()
        {
            World.NewRun();
            var robot = new GameObject("RoboMandoBody");
            var skin = robot.AddComponent<HiddenSkin>();
            Assert.Null(Record.Exception(skin.ChangeSkin));
        }
    }
}
