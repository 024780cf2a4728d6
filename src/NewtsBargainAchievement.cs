/*
 * Registers an achievement that is granted when a trade is reported for the local user's own
 * master. OnInstall subscribes Check to the static Traded action and OnUninstall removes it, so a
 * trade invokes Traded with the trader's master object and each installed instance grants only on
 * a match.
 */
using System;
using R2API;
using RoR2;
using RoR2.Achievements;
using UnityEngine;
using UnityEngine.Networking;

namespace NewtsBargain
{
    [RegisterAchievement(Unlock.AchievementId, Unlock.UnlockName, null, 5)]
    public class NewtsBargainAchievement : BaseAchievement
    {
        /// <summary>
        /// shared by every installed instance; it stays null while none is listening.
        /// </summary>
        internal static Action<GameObject> Traded;

        public override void OnInstall()
        {
            base.OnInstall();
            Traded += Check;
        }

        public override void OnUninstall()
        {
            Traded -= Check;
            base.OnUninstall();
        }

        private void Check(GameObject master)
        {
            try
            {
                // the master comparison keeps other players' trades from granting this user's
                // achievement.
                if (master && localUser != null && localUser.cachedMasterObject == master) Grant();
            }
            catch (Exception e) { Plugin.Log.LogError(e); }
        }
    }
}
