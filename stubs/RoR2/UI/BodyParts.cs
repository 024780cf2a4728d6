/* Stand-in for the game (RoR2): body parts the plug-in reads: ModelLocator, CharacterModel (equipment
   displays from an ItemDisplayRuleSet), HurtBox, HurtBoxGroup, InputBankTest and PingInfoProvider. */
using System.Collections.Generic;
using UnityEngine;

namespace RoR2
{
    public class ModelLocator : MonoBehaviour
    {
        public Transform modelTransform;
    }

    // Which display prefabs a body's model shows for an item or equipment, by its asset name.
    public class ItemDisplayRuleSet : ScriptableObject
    {
        public struct KeyAssetRuleGroup
        {
            public string keyAssetName;
            public GameObject[] displayPrefabs;
        }

        public List<KeyAssetRuleGroup> keyAssetRuleGroups = new List<KeyAssetRuleGroup>();

        public GameObject[] FindDisplayPrefabs(Object keyAsset)
        {
            foreach (KeyAssetRuleGroup group in keyAssetRuleGroups)
                if (keyAsset && group.keyAssetName == keyAsset.name) return group.displayPrefabs;
            return new GameObject[0];
        }
    }

    // The body's visible model; it shows the held equipment's displays.
    public class CharacterModel : MonoBehaviour
    {
        public CharacterBody body;
        public ItemDisplayRuleSet itemDisplayRuleSet;
        private EquipmentIndex shownEquipment = EquipmentIndex.None;
        private readonly List<GameObject> equipmentDisplays = new List<GameObject>();

        private void Start()
        {
            for (Transform t = transform; t && !body; t = t.parent) body = t.GetComponent<CharacterBody>();
        }

        private void LateUpdate()
        {
            EquipmentIndex held = body && body.inventory ? body.inventory.currentEquipmentIndex : EquipmentIndex.None;
            if (held != shownEquipment) SetEquipmentDisplay(held);
        }

        private void SetEquipmentDisplay(EquipmentIndex index)
        {
            foreach (GameObject display in equipmentDisplays)
                if (display) Destroy(display);
            equipmentDisplays.Clear();
            shownEquipment = index;
            EquipmentDef def = EquipmentCatalog.GetEquipmentDef(index);
            if (!def || !itemDisplayRuleSet) return;
            foreach (GameObject prefab in itemDisplayRuleSet.FindDisplayPrefabs(def))
            {
                // Each display is placed at the model's origin with no offset; in the game, an
                // item display rule places its prefab on a named child with its own local
                // position, rotation and scale.
                GameObject display = Instantiate(prefab, transform);
                display.name = prefab.name;
                equipmentDisplays.Add(display);
            }
        }

        public List<GameObject> GetEquipmentDisplayObjects(EquipmentIndex equipmentIndex)
            => equipmentIndex == shownEquipment ? new List<GameObject>(equipmentDisplays) : new List<GameObject>();
    }

    public class HurtBox : MonoBehaviour
    {
        public HealthComponent healthComponent;
        public HurtBoxGroup hurtBoxGroup;
        public bool isSniperTarget;
    }

    public class HurtBoxGroup : MonoBehaviour
    {
        public HurtBox[] hurtBoxes = new HurtBox[0];
        public HurtBox mainHurtBox;
    }

    // Where the body aims.
    public class InputBankTest : MonoBehaviour
    {
        private Vector3 _aimDirection = Vector3.forward;
        private Vector3? _aimOrigin;

        // Until something sets it, the aim starts at the body.
        public Vector3 aimOrigin
        {
            get => _aimOrigin ?? transform.position;
            set => _aimOrigin = value;
        }

        public Vector3 aimDirection
        {
            get => _aimDirection;
            set => _aimDirection = value.normalized;
        }

        public Ray GetAimRay() => new Ray(aimOrigin, aimDirection);
    }

    // Lets players ping the object.
    public class PingInfoProvider : MonoBehaviour { }
}
