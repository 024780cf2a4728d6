/* Stand-in for the game (RoR2): achievements: [RegisterAchievement] classes found in the loaded assemblies
 * (AchievementDef, AchievementManager) and BaseAchievement, installed for each local user who lacks it;
 * Grant records it in the user's profile and unlocks its reward. */
using System;
using System.Collections.Generic;
using System.Reflection;
using RoR2.Achievements;
using UnityEngine;

namespace RoR2
{
    [AttributeUsage(AttributeTargets.Class)]
    public class RegisterAchievementAttribute : Attribute
    {
        public readonly string identifier, unlockableRewardIdentifier, prerequisiteAchievementIdentifier;
        public readonly uint lunarCoinReward;
        public readonly Type serverTrackerType;

        public RegisterAchievementAttribute(string identifier, string unlockableRewardIdentifier, string prerequisiteAchievementIdentifier,
            uint lunarCoinReward, Type serverTrackerType = null)
        {
            this.identifier = identifier;
            this.unlockableRewardIdentifier = unlockableRewardIdentifier;
            this.prerequisiteAchievementIdentifier = prerequisiteAchievementIdentifier;
            this.lunarCoinReward = lunarCoinReward;
            this.serverTrackerType = serverTrackerType;
        }
    }

    public class AchievementDef
    {
        public string identifier, unlockableRewardIdentifier, nameToken, descriptionToken;
        public Type type;
        public Sprite achievedIcon;

        public void SetAchievedIcon(Sprite icon) { achievedIcon = icon; }
    }

    public static class AchievementManager
    {
        static readonly List<AchievementDef> defs = new();
    
        public static AchievementDef GetAchievementDef(string identifier) => defs.Find(d => d.identifier == identifier);

        // Every class marked [RegisterAchievement] in an assembly that builds on the game.
        internal static void CollectAchievementDefs()
        {
            string game = typeof(AchievementManager).Assembly.GetName().Name;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (asm != typeof(AchievementManager).Assembly && Array.Find(asm.GetReferencedAssemblies(), a => a.Name == game) == null) continue;
                Type[] types;
                try { types = asm.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types; }
                foreach (var type in types)
                {
                    if (type == null || !typeof(BaseAchievement).IsAssignableFrom(type)) continue;
                    var attr = type.GetCustomAttribute<RegisterAchievementAttribute>();
                    if (attr == null || GetAchievementDef(attr.identifier) != null) continue;
                    string token = "ACHIEVEMENT_" + attr.identifier.ToUpperInvariant();
                    defs.Add(new AchievementDef
                    {
                        identifier = attr.identifier, unlockableRewardIdentifier = attr.unlockableRewardIdentifier, type = type,
                        nameToken = token + "_NAME", descriptionToken = token + "_DESCRIPTION",
                    });
                }
            }
        }

        internal static void OnUserSignIn(LocalUser user)
        {
            foreach (var def in defs)
            {
                if (user.userProfile.HasAchievement(def.identifier)) continue;
                // Only the class named by the attribute is made: serverTrackerType, which in the
                // game names a server-side tracker for the achievement, is never read in this
                // stub.
                var achievement = (BaseAchievement)Activator.CreateInstance(def.type);
                achievement.achievementDef = def;
                achievement.localUser = user;
                achievement.userProfile = user.userProfile;
                achievement.OnInstall();
            }
        }
    }
}

namespace RoR2.Achievements
{
    public abstract class BaseAchievement
    {
        public AchievementDef achievementDef;
        public LocalUser localUser;
        public UserProfile userProfile;

        public virtual void OnInstall() { }
        public virtual void OnUninstall() { }

        // Earned: the profile keeps it, its reward is unlocked, and it stops tracking.
        public void Grant()
        {
            if (userProfile.HasAchievement(achievementDef.identifier)) return;
            userProfile.AddAchievement(achievementDef.identifier);
            userProfile.GrantUnlockable(UnlockableCatalog.GetUnlockableDef(achievementDef.unlockableRewardIdentifier));
            OnUninstall();
        }
    }
}
