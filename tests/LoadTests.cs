/*
 * Job 1, Load: once the loader has created Plugin, its config file holds the four settings and none of
 * the entries nothing binds, the three network messages are registered, and the patches are in place.
 */
using System.IO;
using NewtsBargain;
using R2API.Networking;
using R2API.Networking.Interfaces;
using RoR2;
using UnityEngine;
using Xunit;

namespace NewtsBargain.Tests
{
    public class LoadTests
    {
        [Fact]
        public void PluginLoadsSettingsMessagesAndPatches()
        {
            var (player, newt) = World.Bazaar();
            string cfg = File.ReadAllText(World.ConfigFile);
            foreach (string key in new[] { "Where Elegy drops = LunarPods", "Newt speaks = true", "Newt comments on the Bazaar = true", "Always translate Newt = false" })
                Assert.Contains(key, cfg);
            Assert.DoesNotContain("LeftOver", cfg);

            // Each message type is registered (an unregistered one is refused); the talk state is ignored on the host.
            new NewtFxMessage(newt.GetComponent<UnityEngine.Networking.NetworkIdentity>().netId, 3).Send(NetworkDestination.Clients);
            new NewtChatMessage(player.master.playerCharacterMasterController.networkUser.netId, "hello", true).Send(NetworkDestination.Clients);
            new NewtTalkState(1, true, false, false).Send(NetworkDestination.Clients);
            Assert.Contains("hello", World.Log);

            var hc = newt.GetComponent<HealthComponent>();
            hc.TakeDamage(new DamageInfo { damage = 1e9f });
            Assert.Equal(1f, hc.health);
            Assert.True(hc.alive);
        }
    }
}
