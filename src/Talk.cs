/*
 * Holds a paired line type, a death-message patch and a network message for Newt's effects. The
 * patch runs around the game's player-death handler: the prefix notes whether the victim's body or
 * master is in VoidReflectPatch.reflected, and the postfix then sets a custom final message token
 * and removes the victim from that set. NewtFxMessage carries a network id and a mode byte from
 * the server to every client, where the mode picks which effect plays on the matching object.
 * VoidReflectPatch turns a void lens's roll against Newt back on the player who hit him. Talk keeps
 * who has had Newt's intro this run and who has talked to him this visit, greets the party on
 * arrival and picks what he says when talked to.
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

    [HarmonyPatch(typeof(HealthComponent), nameof(HealthComponent.TakeDamage))]
    internal static class VoidReflectPatch
    {
        /// <summary>
        /// Bodies and masters of players killed by their own lens roll, until their death message
        /// has gone out; a holder who survives the turned hit is taken out at once.
        /// </summary>
        internal static readonly HashSet<GameObject> reflected = new HashSet<GameObject>();
        /// <summary>
        /// Newt's health component while his own hit is processed, so that he counts as a boss.
        /// </summary>
        internal static HealthComponent shielding;

        static void Prefix(HealthComponent __instance, DamageInfo __0)
        {
            try
            {
                if (!NetworkServer.active || !Plugin.VoidReflect.Value || !Unkillable.IsNewt(__instance)) return;
                shielding = __instance;
                var attacker = __0 != null && __0.attacker ? __0.attacker.GetComponent<CharacterBody>() : null;
                if (!attacker || !attacker.isPlayerControlled || !attacker.inventory) return;
                int lenses = attacker.inventory.GetItemCountPermanent(DLC1Content.Items.CritGlassesVoid);
                // The lens's own chance, rolled for its holder instead of for Newt.
                if (lenses <= 0 || !Util.CheckRoll(0.5f * lenses, attacker.master))
                {
                    if (EveryOther.Speaks(attacker.gameObject)) NewtVoice.Say(lenses > 0 ? NewtVoice.LensWarning : NewtVoice.Tickle, 0.5f);
                    return;
                }
                reflected.Add(attacker.gameObject);
                if (attacker.master) reflected.Add(attacker.master.gameObject);
                attacker.healthComponent.TakeDamage(new DamageInfo
                {
                    attacker = __instance.gameObject,
                    damage = attacker.healthComponent.fullCombinedHealth,
                    position = attacker.corePosition,
                    damageType = DamageType.VoidDeath,
                });
                // A hit the holder survives sends no death message, so nothing else would clear them.
                if (attacker.healthComponent.alive) { reflected.Remove(attacker.gameObject); if (attacker.master) reflected.Remove(attacker.master.gameObject); }
                NewtVoice.Say(NewtVoice.Solo ? NewtVoice.VoidLostSolo : NewtVoice.VoidLost, 1f);
            }
            catch (Exception e) { Plugin.Log.LogError(e); }
        }

        static Exception Finalizer(HealthComponent __instance, Exception __exception)
        {
            if (shielding == __instance) shielding = null;
            return __exception;
        }
    }

    internal static class Talk
    {
        /// <summary>
        /// Keyed as Trade keys its deal counts: who has had the intro this run, who has talked to
        /// Newt this visit, and on a client what the server last said for each key.
        /// </summary>
        static readonly HashSet<uint> introduced = new HashSet<uint>(), talked = new HashSet<uint>();
        static readonly Dictionary<uint, bool[]> client = new Dictionary<uint, bool[]>();

        internal static void Init()
        {
            Run.onRunStartGlobal += _ => introduced.Clear();
            Stage.onServerStageBegin += _ =>
            {
                talked.Clear();
                if (!NewtEvents.IsBazaar()) return;
                // A new visit: each client hears that the first talk is due again.
                foreach (var pc in PlayerCharacterMasterController.instances)
                    if (pc && pc.master) Sync(pc.master.inventory);
                PurifyHint.NoteArrival();
                NewtVoice.Say(Looped() ? NewtVoice.GreetLoop : NewtVoice.Greet, 2f);
            };
        }

        // Past the fifth stage: the Bazaar after stage 5 still belongs to the first loop.
        static bool Looped() => Run.instance && Run.instance.stageClearCount > Run.stagesPerLoop;

        /// <summary>
        /// A client answers from the last NewtTalkState for the key, or as the server would for a
        /// new player: intro, chat and first talk.
        /// </summary>
        static bool[] State(Inventory inv)
        {
            uint key = Trade.Key(inv);
            if (!NetworkServer.active)
                return client.TryGetValue(key, out bool[] s) ? s : new[] { Plugin.NewtSpeaks.Value, false, false };
            bool intro = introduced.Contains(key);
            return new[] { Plugin.NewtSpeaks.Value && !intro, Plugin.NewtSpeaks.Value && intro,
                           Plugin.NewtSpeaks.Value && intro && !talked.Contains(key) };
        }

        internal static bool NeedsIntro(Inventory inv) => inv && State(inv)[0];
        internal static bool CanChat(Inventory inv) => inv && State(inv)[1];
        internal static bool FirstOfVisit(Inventory inv) => inv && State(inv)[2];

        internal static void ClientState(uint key, bool intro, bool chat, bool first)
            => client[key] = new[] { intro, chat, first };

        internal static void Sync(Inventory inv)
        {
            if (inv) new NewtTalkState(Trade.Key(inv), NeedsIntro(inv), CanChat(inv), FirstOfVisit(inv)).Send(NetworkDestination.Clients);
        }

        internal static void Intro(Interactor activator, Inventory inv)
        {
            introduced.Add(Trade.Key(inv));
            talked.Add(Trade.Key(inv));
            NetworkUser user = Trade.UserOf(inv);
            var body = activator ? activator.GetComponent<CharacterBody>() : null;
            string name = body ? BodyCatalog.GetBodyName(body.bodyIndex) : "";
            Line who;
            if (name == "MageBody")
                who = GameObject.Find("LockedMage") ? NewtVoice.ArtificerStillFrozen
                    : NewtVoice.Solo ? NewtVoice.ArtificerAlone : NewtVoice.ArtificerWithCompany;
            else if (name == null || !NewtVoice.CharacterLines.TryGetValue(name, out who))
                who = NewtVoice.NewFace;
            NewtVoice.Say(new[] { who }, 1f, user, true);
            NewtVoice.Say(NewtVoice.TradeIntro, 4f, user, true);
            Animate();
            Sync(inv);
        }

        internal static void Chat(Inventory inv)
        {
            talked.Add(Trade.Key(inv));
            NetworkUser user = Trade.UserOf(inv);
            NewtVoice.Say(Pick(inv), 1.2f, user);
            Animate();
            Sync(inv);
        }

        /// <summary>
        /// The first that applies: a purify hint, the stone, the cook, a lore line, then the road.
        /// </summary>
        static Line[] Pick(Inventory inv)
        {
            if (PurifyHint.TakeTurn()) return NewtVoice.Solo ? NewtVoice.PurifyHintSolo : NewtVoice.PurifyHint;
            if (RockHint.CarriedNow()) return NewtVoice.Solo ? NewtVoice.RockCarriedSolo : NewtVoice.RockCarried;
            if (RockHint.Rolls(inv)) { RockHint.Said(); return NewtVoice.RockHintLines; }
            if (ChefCompat.ChefHere()) return NewtVoice.Chef;
            if (UnityEngine.Random.Range(0, 100) < Plugin.LoreChance.Value)
            {
                bool free = !GameObject.Find("LockedMage");
                var lore = new List<Line>();
                foreach (LoreLine l in NewtVoice.Lore)
                    if ((l.dlc == null || ExpansionOn(l.dlc)) && (!l.needsArtificerFree || free)) lore.Add(l.line);
                if (lore.Count > 0) return lore.ToArray();
            }
            // How far the run has come: stage 1, stages 2-3, stage 4 and stage 5 of this loop.
            int stage = Run.instance ? Math.Max(0, Run.instance.stageClearCount - 1) % Run.stagesPerLoop : 0;
            int step = stage == 0 ? 0 : stage <= 2 ? 1 : stage == 3 ? 2 : 3;
            var master = inv.GetComponent<CharacterMaster>();
            var body = master ? master.GetBody() : null;
            string name = body ? BodyCatalog.GetBodyName(body.bodyIndex) ?? "" : "";
            if (Looped())
                return NewtVoice.CharacterLoop.TryGetValue(name, out Line[][] groups) ? groups[step] : NewtVoice.TalkLoop;
            if (NewtVoice.CharacterStage.TryGetValue(name, out Line[] lines)) return new[] { lines[step] };
            return step == 0 ? NewtVoice.TalkStage1 : step == 1 ? NewtVoice.TalkStage23 : NewtVoice.TalkStage45;
        }

        static bool ExpansionOn(string dlc)
        {
            foreach (var e in RoR2.ExpansionManagement.ExpansionCatalog.expansionDefs)
                if (e && e.name == dlc) return Run.instance && Run.instance.IsExpansionEnabled(e);
            return false;
        }

        // His talk animation on every client.
        static void Animate()
        {
            foreach (CharacterBody b in CharacterBody.readOnlyInstancesList)
                if (b && b.name.StartsWith("ShopkeeperBody", StringComparison.Ordinal)) { NewtFxMessage.Send(b.gameObject, 3); return; }
        }
    }
}
