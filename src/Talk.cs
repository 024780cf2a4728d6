/*
 * Holds a paired line type, a death-message patch and a network message for Newt's effects. The
 * patch runs around the game's player-death handler: the prefix notes whether the victim's body or
 * master is in VoidReflectPatch.reflected, and the postfix then sets a custom final message token
 * and removes the victim from that set. NewtFxMessage carries a network id and a mode byte from
 * the server to every client, where the mode picks which effect plays on the matching object.
 */
using System;
using System.Collections.Generic;
using HarmonyLib;
using R2API.Networking;
using R2API.Networking.Interfaces;
using RoR2;
using RoR2.UI;
using UnityEngine;
using UnityEngine.Networking;

namespace NewtsBargain
{
    internal struct Line
    {
        /// <summary>
        /// Two readonly strings set together by the constructor.
        /// </summary>
        public readonly string Tongue, English;
        public Line(string tongue, string english) { Tongue = tongue; English = english; }
    }

    [HarmonyPatch(typeof(GlobalEventManager), "OnPlayerCharacterDeath")]
    internal static class VoidReflectDeathPatch
    {
        /// <summary>
        /// Set by the prefix and read by the postfix of the same death call, then always reset to
        /// false in the postfix's finally.
        /// </summary>
        internal static bool active;
        static void Prefix(DamageReport __0)
        {
            // The victim counts when either its body object or its master object is in the
            // reflected set.
            active = __0 != null && __0.victimBody && (
                VoidReflectPatch.reflected.Contains(__0.victimBody.gameObject)
                || (__0.victimMaster && VoidReflectPatch.reflected.Contains(__0.victimMaster.gameObject)));
        }
        static void Postfix(DamageReport __0, NetworkUser __1)
        {
            try
            {
                if (active)
                {
                    if (__1 && __1.masterController)
                        __1.masterController.finalMessageTokenServer = "NEWTSBARGAIN_DEATH_QUOTE";
                    if (__0.victimBody) VoidReflectPatch.reflected.Remove(__0.victimBody.gameObject);
                    if (__0.victimMaster) VoidReflectPatch.reflected.Remove(__0.victimMaster.gameObject);
                }
            }
            catch (Exception e) { Plugin.Log.LogError(e); }
            finally { active = false; }
        }
    }

    public class NewtFxMessage : INetMessage, ISerializableObject
    {
        internal const string VoiceSound = "Play_newtShopkeep_VO";
        private NetworkInstanceId id;
        private byte mode;
        public NewtFxMessage() { }
        public NewtFxMessage(NetworkInstanceId id, byte mode = 0) { this.id = id; this.mode = mode; }
        /// <summary>
        /// Serialize and Deserialize must keep the same order, the id and then the mode byte.
        /// </summary>
        public void Serialize(NetworkWriter writer) { writer.Write(id); writer.Write(mode); }
        public void Deserialize(NetworkReader reader) { id = reader.ReadNetworkId(); mode = reader.ReadByte(); }
        public void OnReceived()
        {
            try
            {
                GameObject go = Util.FindNetworkObject(id);
                if (!go) return;
                // Mode 2 raises the achievement event, 1 plays the voice sound, 3 plays the talk,
                // 4 plays the effect and the stomp, and any other value, including 0, plays just
                // the effect.
                if (mode == 2) { NewtsBargainAchievement.Traded?.Invoke(go); return; }
                if (mode == 1) { Util.PlaySound(VoiceSound, go); return; }
                if (mode == 3) { Trade.PlayTalk(go); return; }
                if (mode == 4) { Trade.PlayFx(go); Trade.PurifyStomp(go); return; }
                Trade.PlayFx(go);
            }
            catch (Exception e) { Plugin.Log.LogError(e); }
        }
        internal static void Send(GameObject newt, byte mode)
        {
            // Nothing is sent when Newt is missing or has no NetworkIdentity.
            var id = !newt ? null : newt.GetComponent<NetworkIdentity>();
            if (id) new NewtFxMessage(id.netId, mode).Send(NetworkDestination.Clients);
        }
    }
}
