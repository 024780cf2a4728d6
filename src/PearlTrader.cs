/*
 * Makes Newt interactable for barter and decides what an interaction does. PearlTrader answers the
 * game's interaction queries for the activator's inventory: an intro or the first talk of a visit
 * comes before trading, and the trade menu opens only when the player holds a pearl or a rock
 * trade is open. Unkillable tells whether a health component belongs to the shopkeeper body,
 * looking the body index up lazily.
 */
using HarmonyLib;
using R2API;
using R2API.Networking;
using R2API.Networking.Interfaces;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace NewtsBargain
{
    public class PearlTrader : MonoBehaviour, IInteractable
    {
        public  string GetContextString(Interactor activator)
        {
            Inventory inv = Trade.Inv(activator);
            // While an intro or first talk of the visit is due, the prompt reads Talk to Newt even
            // if the player could trade.
            if (Talk.NeedsIntro(inv) || Talk.FirstOfVisit(inv)) return "Talk to Newt";
            return Trade.HasDeal(inv) || Trade.RockAvailable(Trade.ErOn(gameObject), inv) ? "Barter" : "Talk to Newt";
        }

        /// <summary>
        /// Newt is disabled only when no intro is due, the player has no pearl, no rock trade is
        /// open and no chat is available.
        /// </summary>
        public Interactability GetInteractability(Interactor activator)
            => !Talk.NeedsIntro(Trade.Inv(activator)) && !Trade.HasDeal(Trade.Inv(activator))
               && !Trade.RockAvailable(Trade.ErOn(gameObject), Trade.Inv(activator))
               && !Talk.CanChat(Trade.Inv(activator))
                ? Interactability.Disabled : Interactability.Available;

        /// <summary>
        /// Runs only on the server, checking in order: intro, first talk of the visit, trade menu,
        /// then chat.
        /// </summary>
        public void OnInteractionBegin(Interactor activator)
        {
            if (!NetworkServer.active) return;
            Inventory inv = Trade.Inv(activator);
            if (Talk.NeedsIntro(inv)) { Talk.Intro(activator, inv); return; }
            if (Talk.FirstOfVisit(inv)) { Talk.Chat(inv); return; }
            Component trader = Trade.ErOn(gameObject);
            if (Trade.HasDeal(inv) || Trade.RockAvailable(trader, inv))
                TradeMenu.Open(gameObject, inv, trader, activator);
            else if (Talk.CanChat(inv)) Talk.Chat(inv);
        }

        public bool ShouldIgnoreSpherecastForInteractibility(Interactor activator) => false;
        public bool ShouldShowOnScanner() => false;
        public bool ShouldProximityHighlight() => true;
        public int GetInteractablePriority(Interactor activator) => 0;
        public bool ShouldSpawnLesserInteractionRewards(Interactor activator) => false;
    }

    internal static class Unkillable
    {
        internal static bool IsNewt(HealthComponent hc)
        {
            if (!Plugin.UnkillableNewt.Value || !hc || !hc.body) return false;
            // The index is looked up on first use; if the lookup returns None it is tried again on
            // the next call.
            newtIndex = newtIndex == BodyIndex.None ? BodyCatalog.FindBodyIndex("ShopkeeperBody") : newtIndex;
            return hc.body.bodyIndex == newtIndex;
        }

        private static BodyIndex newtIndex = BodyIndex.None;
    }
}
