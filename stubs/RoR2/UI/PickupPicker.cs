/* Stand-in for the game (RoR2, RoR2.UI): the pickup picker (PickupPickerController with its options, the
   PickupPickerPanel it opens, MPButton, UIElementAllocator) and NetworkUIPromptController. */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using RoR2.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace RoR2
{
    // A world object that opens a picker panel for whoever uses it; the server applies the choice.
    public class PickupPickerController : NetworkBehaviour
    {
        public struct Option
        {
            public UniquePickup pickup;
            public bool available;
        }

        public class PickupIndexUnityEvent : UnityEvent<int> { }
        public class UniquePickupUnityEvent : UnityEvent<UniquePickup> { }
        public class InteractorUnityEvent : UnityEvent<Interactor> { }

        public GameObject panelPrefab;
        public PickupIndexUnityEvent onPickupSelected = new PickupIndexUnityEvent();
        public UniquePickupUnityEvent onUniquePickupSelected = new UniquePickupUnityEvent();
        public InteractorUnityEvent onServerInteractionBegin = new InteractorUnityEvent();
        public float cutoffDistance = 10f;
        public string contextString = "";
        public bool available = true;

        public Option[] options = Array.Empty<Option>();
        private PickupPickerPanel panel;
        private NetworkUIPromptController prompt;

        private NetworkUIPromptController Prompt => prompt ? prompt : (prompt = GetComponent<NetworkUIPromptController>());

        public void SetOptionsServer(Option[] newOptions)
        {
            options = newOptions != null ? (Option[])newOptions.Clone() : Array.Empty<Option>();
            if (panel) panel.SetPickupOptions(options);
        }

        public void OnInteractionBegin(Interactor activator)
        {
            if (NetworkServer.active) onServerInteractionBegin.Invoke(activator);
            CharacterBody body = activator ? activator.GetComponent<CharacterBody>() : null;
            if (!body || !body.master) return;
            if (Prompt) Prompt.SetParticipantMaster(body.master);
            OpenPanel();
        }

        private void OpenPanel()
        {
            if (panel || !panelPrefab) return;
            panel = Instantiate(panelPrefab).GetComponent<PickupPickerPanel>();
            if (!panel) return;
            panel.pickerController = this;
            panel.SetPickupOptions(options);
        }

        internal void ClosePanel()
        {
            if (panel) Destroy(panel.gameObject);
            panel = null;
            if (Prompt) Prompt.ClearParticipant();
        }

        // What the panel's buttons call; only the server acts on it.
        public void SubmitChoice(int index)
        {
            // On a client this stub drops the choice. In the game, a client's choice is sent on to
            // the server through the prompt controller.
            if (!NetworkServer.active || options == null || index < 0 || index >= options.Length) return;
            Option option = options[index];
            if (!option.available) return;
            onPickupSelected.Invoke(option.pickup.pickupIndex.value);
            onUniquePickupSelected.Invoke(option.pickup);
            ClosePanel();
        }

        // The command cube's own persistent listener: it turns into the chosen pickup.
        public void CreatePickup(int pickupIndexValue)
        {
            if (!NetworkServer.active) return;
            PickupDropletController.CreatePickupDroplet(new UniquePickup(new PickupIndex(pickupIndexValue)),
                transform.position, Vector3.up * 15f, false);
            NetworkServer.Destroy(gameObject);
        }

        private void FixedUpdate()
        {
            // The user walked away: the prompt ends.
            CharacterMaster user = Prompt ? Prompt.currentParticipantMaster : null;
            CharacterBody body = user ? user.GetBody() : null;
            if (user && (!body || Vector3.Distance(body.transform.position, transform.position) > cutoffDistance))
                ClosePanel();
        }

        private void OnDestroy() => ClosePanel();
    }

    // Says which master a networked UI prompt is shown to.
    public class NetworkUIPromptController : NetworkBehaviour
    {
        public CharacterMaster currentParticipantMaster { get; private set; }

        public void SetParticipantMaster(CharacterMaster master) => currentParticipantMaster = master;
        public void ClearParticipant() => currentParticipantMaster = null;
    }
}

namespace RoR2.UI
{
    /// <summary>
    /// In this stub MPButton is a plain component with its own interactable and onClick fields. The
    /// game's MPButton derives from Unity's Button, which supplies interactable through Selectable
    /// and onClick through Button.
    /// </summary>
    public class MPButton : MonoBehaviour
    {
        public bool interactable = true;
        public UnityEvent onClick = new UnityEvent();
    }

    // Keeps a list of copies of a prefab under a container.
    public class UIElementAllocator<T> where T : Component
    {
        public readonly Transform containerTransform;
        public readonly GameObject elementPrefab;
        private readonly List<T> elementsList = new List<T>();
        public readonly ReadOnlyCollection<T> elements;
        public Action<int, T> onCreateElement;

        public UIElementAllocator(Transform containerTransform, GameObject elementPrefab)
        {
            this.containerTransform = containerTransform;
            this.elementPrefab = elementPrefab;
            elements = elementsList.AsReadOnly();
        }

        public void AllocateElements(int desiredCount)
        {
            while (elementsList.Count > desiredCount)
            {
                T last = elementsList[elementsList.Count - 1];
                elementsList.RemoveAt(elementsList.Count - 1);
                if (last) UnityEngine.Object.Destroy(last.gameObject);
            }
            while (elementsList.Count < desiredCount)
            {
                GameObject go = UnityEngine.Object.Instantiate(elementPrefab, containerTransform);
                go.SetActive(true);
                T element = go.GetComponent<T>();
                elementsList.Add(element);
                onCreateElement?.Invoke(elementsList.Count - 1, element);
            }
        }
    }

    // The on-screen list of choices: one button per option.
    public class PickupPickerPanel : MonoBehaviour
    {
        public PickupPickerController pickerController;
        public Image[] coloredImages = Array.Empty<Image>();
        public Image[] darkColoredImages = Array.Empty<Image>();
        public Transform buttonContainer;
        public GameObject buttonPrefab;

        private PickupPickerController.Option[] pickupOptions = Array.Empty<PickupPickerController.Option>();
        private UIElementAllocator<MPButton> buttonAllocator;
        // With inspection on, the buttons' tooltips are off.
        private bool _inspectFeatureIsEnabled = true;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetPickupOptions(PickupPickerController.Option[] options)
        {
            pickupOptions = options ?? Array.Empty<PickupPickerController.Option>();
            buttonAllocator ??= new UIElementAllocator<MPButton>(buttonContainer ? buttonContainer : transform, buttonPrefab);
            buttonAllocator.AllocateElements(pickupOptions.Length);
            for (int i = 0; i < pickupOptions.Length; i++) UpdateButtonUI(i);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateButtonUI(int index)
        {
            MPButton button = buttonAllocator.elements[index];
            PickupPickerController.Option option = pickupOptions[index];
            PickupDef def = PickupCatalog.GetPickupDef(option.pickup.pickupIndex);
            button.interactable = option.available;
            Transform iconTransform = button.transform.Find("Icon");
            Image icon = iconTransform ? iconTransform.GetComponent<Image>() : null;
            if (icon)
            {
                icon.sprite = def != null ? def.iconSprite : null;
                icon.color = option.available ? Color.white : Color.gray;
            }
            TooltipProvider tip = button.GetComponent<TooltipProvider>();
            if (tip && def != null)
            {
                tip.enabled = !_inspectFeatureIsEnabled;
                tip.SetContent(new TooltipContent
                {
                    titleToken = def.nameToken,
                    titleColor = def.darkColor,
                    bodyToken = DescriptionToken(def),
                    bodyColor = Color.white,
                });
            }
        }

        private static string DescriptionToken(PickupDef def)
        {
            ItemDef item = ItemCatalog.GetItemDef(def.itemIndex);
            if (item) return item.descriptionToken;
            EquipmentDef equipment = EquipmentCatalog.GetEquipmentDef(def.equipmentIndex);
            return equipment ? equipment.descriptionToken : "";
        }
    }
}
