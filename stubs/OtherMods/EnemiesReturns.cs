/* Stand-in for the other mod Enemies Returns (EnemiesReturns.Behaviors.Judgement.Newt): NewtTrader, its
   own once-only stone trade on Newt: the activator hands over its stones and gets itemToGive; and the mod's
   content pack with those two items, the stone (TradableRock) and the promise (LunarFlower). */
using System.Runtime.CompilerServices;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace EnemiesReturns
{
    // The mod's items; its tokens carry the mod's prefix. Core's content load adds this pack.
    public class EnemiesReturnsContent : GameContentPack
    {
        public override string identifier => "com.Viliger.EnemiesReturns";

        protected override void Build()
        {
            Items(null, "TradableRock|NoTier|Unassuming Stone", "LunarFlower|NoTier|Brother's Promise");
            foreach (var item in pack.itemDefs)
            {
                string english = Language.GetString(item.nameToken);
                item.nameToken = "ENEMIES_RETURNS_JUDGEMENT_ITEM_" + item.name.ToUpperInvariant() + "_NAME";
                English(item.nameToken, english);
            }
        }
    }
}

namespace EnemiesReturns.Behaviors.Judgement.Newt
{
    public class NewtTrader : NetworkBehaviour, IInteractable
    {
        public ItemDef itemToTake;
        public ItemDef itemToGive;
        public bool available = true;

        // The networked flag's setter (a synced field's property in the real mod).
        public bool Networkavailable
        {
            get => available;
            set => available = value;
        }

        private static Inventory InventoryOf(Interactor activator)
        {
            CharacterBody body = activator ? activator.GetComponent<CharacterBody>() : null;
            return body ? body.inventory : null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetContextString(Interactor activator)
        {
            string take = itemToTake ? Language.GetString(itemToTake.nameToken) : "?";
            string give = itemToGive ? Language.GetString(itemToGive.nameToken) : "?";
            return "Trade " + take + " for " + give;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Interactability GetInteractability(Interactor activator)
        {
            if (!available || !itemToTake) return Interactability.Disabled;
            Inventory inv = InventoryOf(activator);
            return inv && inv.GetItemCountPermanent(itemToTake) > 0 ? Interactability.Available : Interactability.ConditionsNotMet;
        }

        // The trade: every stone the activator holds goes, one itemToGive comes into its inventory, once.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnInteractionBegin(Interactor activator)
        {
            if (!NetworkServer.active || GetInteractability(activator) != Interactability.Available) return;
            Inventory inv = InventoryOf(activator);
            inv.RemoveItemPermanent(itemToTake, inv.GetItemCountPermanent(itemToTake));
            if (itemToGive) inv.GiveItemPermanent(itemToGive, 1);
            Networkavailable = false;
        }
    }
}
