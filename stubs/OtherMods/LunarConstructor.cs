/* Stand-in for the other mod Lunar Constructor (LunarConstructor): ConstructorManager, which sits beside
   a machine's PurchaseInteraction; some uses end in an accident (DoAccident) that may put out a random
   lunar, void or hex-tier pickup, sometimes only a temporary one, straight into the user's inventory. */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace LunarConstructor
{
    public class ConstructorManager : MonoBehaviour
    {
        public float accidentChance = 50f;     // percent of uses that go wrong
        public float accidentDelay = 0.5f;     // seconds the machine runs before it goes wrong
        public float grantChance = 75f;        // percent of accidents that put out a pickup
        public float temporaryChance = 25f;    // percent of those that only last a while
        public float temporaryDecay = 1f;      // the temporary pickup's decay value
        private PurchaseInteraction purchase;
        private Interactor user;

        private void OnEnable()
        {
            purchase = GetComponent<PurchaseInteraction>();
            if (purchase) purchase.onPurchase.AddListener(OnPurchased);
        }

        private void OnDisable()
        {
            if (purchase) purchase.onPurchase.RemoveListener(OnPurchased);
        }

        private void OnPurchased(Interactor activator)
        {
            user = activator;
            if (NetworkServer.active && Random.value * 100f < accidentChance) StartCoroutine(AccidentSoon());
        }

        private IEnumerator AccidentSoon()
        {
            yield return new WaitForSeconds(accidentDelay);
            DoAccident();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DoAccident()
        {
            Run run = Run.instance;
            if (!NetworkServer.active || !run || Random.value * 100f >= grantChance) return;
            var pool = new List<PickupIndex>();
            foreach (List<PickupIndex> list in new[] { run.availableLunarItemDropList, run.availableVoidTier1DropList,
                         run.availableVoidTier2DropList, run.availableVoidTier3DropList, run.availableHexTierDropList })
                if (list != null) pool.AddRange(list);
            if (pool.Count == 0) return;
            var pickup = new UniquePickup(pool[Random.Range(0, pool.Count)]);
            if (Random.value * 100f < temporaryChance) pickup.decayValue = temporaryDecay;
            if (!AttemptGrantPickupDirectly(pickup))
                PickupDropletController.CreatePickupDroplet(pickup, transform.position + Vector3.up, Vector3.up * 15f, false);
        }

        // Gives the pickup to the last user's inventory; false when there is no one to give it to.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AttemptGrantPickupDirectly(UniquePickup pickup)
        {
            CharacterBody body = user ? user.GetComponent<CharacterBody>() : null;
            Inventory inv = body ? body.inventory : null;
            PickupDef def = PickupCatalog.GetPickupDef(pickup.pickupIndex);
            if (!inv || def == null) return false;
            if (def.itemIndex != ItemIndex.None)
            {
                if (pickup.decayValue > 0) inv.GiveItemTemp(def.itemIndex, pickup.decayValue);
                else inv.GiveItemPermanent(def.itemIndex, 1);
                return true;
            }
            if (def.equipmentIndex != EquipmentIndex.None && inv.currentEquipmentIndex == EquipmentIndex.None)
            {
                inv.SetEquipmentIndex(def.equipmentIndex);
                return true;
            }
            return false;
        }
    }
}
