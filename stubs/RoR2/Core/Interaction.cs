/* Stand-in for the game (RoR2): interaction (Interactor, IInteractable, Interactability, EntityLocator, Highlight),
 * purchases (PurchaseInteraction paid in lunar coins or items) and chests (ChestBehavior). */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

namespace RoR2;

public enum Interactability { Disabled, ConditionsNotMet, Available }

public interface IInteractable
{
    Interactability GetInteractability(Interactor activator);
    void OnInteractionBegin(Interactor activator);
}

// Points from a collider's object to the entity it belongs to.
public class EntityLocator : MonoBehaviour
{
    public GameObject entity;
}

public class Highlight : MonoBehaviour
{
    public Renderer targetRenderer;
}

public class Interactor : MonoBehaviour
{
    // The object's own IInteractable, or its entity's.
    static IInteractable FindInteractable(GameObject interactableObject)
    {
        if (!interactableObject) return null;
        var interactable = interactableObject.GetComponent<IInteractable>();
        var locator = interactableObject.GetComponent<EntityLocator>();
        if (interactable == null && locator && locator.entity) interactable = locator.entity.GetComponent<IInteractable>();
        return interactable;
    }

    /// <summary>
    /// In this stub the call goes straight to the target, so on a client a PurchaseInteraction
    /// returns without doing anything. The game's Interactor instead sends a command to the server
    /// when it runs on a client.
    /// </summary>
    public void AttemptInteraction(GameObject interactableObject)
    {
        var interactable = FindInteractable(interactableObject);
        if (interactable != null && interactable.GetInteractability(this) == Interactability.Available)
            interactable.OnInteractionBegin(this);
    }
}

/// <summary>
/// This stub has only five cost types, numbered differently from the game's, which also has money,
/// percent health, equipment and others.
/// </summary>
public enum CostTypeIndex { None, LunarCoin, WhiteItem, GreenItem, RedItem }

public class PurchaseEvent : UnityEvent<Interactor> { }

public class PurchaseInteraction : MonoBehaviour, IInteractable
{
    public string contextToken;
    public CostTypeIndex costType;
    public int cost;
    public bool available = true;
    public PurchaseEvent onPurchase = new();

    static CharacterMaster MasterOf(Interactor activator)
    {
        var body = activator ? activator.GetComponent<CharacterBody>() : null;
        return body ? body.master : null;
    }

    static ItemTier? TierOf(CostTypeIndex type) => type switch
    {
        CostTypeIndex.WhiteItem => ItemTier.Tier1, CostTypeIndex.GreenItem => ItemTier.Tier2, CostTypeIndex.RedItem => ItemTier.Tier3, _ => null,
    };

    // The items of a tier an inventory can pay with, in the order it got them.
    static List<ItemIndex> Payable(Inventory inv, ItemTier tier)
    {
        var list = new List<ItemIndex>();
        foreach (var index in inv.itemAcquisitionOrder)
        {
            var def = ItemCatalog.GetItemDef(index);
            if (def && def.tier == tier && !def.hidden) for (int i = inv.GetItemCountPermanent(index); i > 0; i--) list.Add(index);
        }
        return list;
    }

    public Interactability GetInteractability(Interactor activator)
        => !available ? Interactability.Disabled : CanBeAffordedByInteractor(activator) ? Interactability.Available : Interactability.ConditionsNotMet;

    public bool CanBeAffordedByInteractor(Interactor activator)
    {
        var master = MasterOf(activator);
        if (!master) return costType == CostTypeIndex.None;
        var user = master.playerCharacterMasterController ? master.playerCharacterMasterController.networkUser : null;
        var tier = TierOf(costType);
        return costType switch
        {
            CostTypeIndex.None => true,
            CostTypeIndex.LunarCoin => user && user.lunarCoins >= cost,
            _ => master.inventory && tier.HasValue && Payable(master.inventory, tier.Value).Count >= cost,
        };
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnInteractionBegin(Interactor activator)
    {
        if (!NetworkServer.active || !available || !CanBeAffordedByInteractor(activator)) return;
        var master = MasterOf(activator);
        var tier = TierOf(costType);
        if (costType == CostTypeIndex.LunarCoin) master.playerCharacterMasterController.networkUser.DeductLunarCoins((uint)cost);
        else if (tier.HasValue)
        {
            // Here items are spent in acquisition order. The game spends scrap first and picks the
            // rest at random.
            var items = Payable(master.inventory, tier.Value);
            for (int i = 0; i < cost; i++) master.inventory.RemoveItemPermanent(items[i], 1);
        }
        onPurchase.Invoke(activator);
    }
}

public class ChestBehavior : MonoBehaviour
{
    public PickupDropTable dropTable;
    public UniquePickup currentPickup { get; private set; } = UniquePickup.none;

    void Start()
    {
        if (NetworkServer.active) Roll();
    }

    // Chooses what the chest holds from its drop table with the run's treasure rng.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Roll()
    {
        if (dropTable && Run.instance) currentPickup = new UniquePickup(dropTable.GenerateDrop(Run.instance.treasureRng));
    }
}
