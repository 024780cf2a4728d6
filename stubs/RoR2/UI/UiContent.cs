/* Stand-in for the game's UI and equipment assets (RoR2): builds the addressable prefabs the plug-in
   loads: the command cube with its picker panel, the tricorn's effects, reticle and displays, the
   lightning strike effect and a chat box. Core's content load calls UiContent.Register. */
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;
using UnityEngine.UI;
using RoR2.UI;

namespace RoR2
{
    internal static class UiContent
    {
        internal const string PickerHeaderToken = "ARTIFACT_COMMAND_CUBE_PICKER_HEADER";
        internal const string PickerContextToken = "ARTIFACT_COMMAND_CUBE_INTERACTION_PROMPT";
        internal const string DisplayRulesKey = "RoR2/Base/Commando/idrsCommando.asset";

        private static bool registered;

        internal static void Register()
        {
            if (registered) return;
            registered = true;
            GameObject panel = PickerPanel();
            Addressables.Register("RoR2/Base/Command/CommandCube.prefab", CommandCube(panel));
            // Each effect, display and the lightning impact registered here is an empty named
            // object, while the game's assets at these addresses carry models and effect
            // components.
            foreach (string name in new[] { "BossHunterKillEffect", "BossHunterHatEffect", "BossHunterGunEffect", "BossHunterIndicator" })
                Addressables.Register("RoR2/DLC1/BossHunter/" + name + ".prefab", Prefab(name));
            Addressables.Register("RoR2/Base/Lightning/LightningStrikeImpact.prefab", Prefab("LightningStrikeImpact"));
            Addressables.Register("RoR2/Base/UI/ChatBox.prefab", ChatBoxPrefab());

            // The tricorn shows as a hat and a gun on the body's model.
            var rules = ScriptableObject.CreateInstance<ItemDisplayRuleSet>();
            rules.name = "idrsCommando";
            rules.keyAssetRuleGroups.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAssetName = "BossHunter",
                displayPrefabs = new[] { Prefab("DisplayTricorn"), Prefab("DisplayBlunderbuss") },
            });
            Addressables.Register(DisplayRulesKey, rules);
        }

        private static GameObject Prefab(string name)
        {
            var go = new GameObject(name);
            GameObject.MarkAsPrefab(go);
            return go;
        }

        private static GameObject Child(GameObject parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        private static GameObject CommandCube(GameObject panelPrefab)
        {
            GameObject cube = Prefab("CommandCube");
            cube.AddComponent<NetworkIdentity>();
            cube.AddComponent<NetworkUIPromptController>();
            var picker = cube.AddComponent<PickupPickerController>();
            picker.panelPrefab = panelPrefab;
            picker.contextString = PickerContextToken;
            picker.onPickupSelected.AddPersistentListener(picker, nameof(PickupPickerController.CreatePickup));
            cube.AddComponent<Highlight>();
            cube.AddComponent<PingInfoProvider>();
            GameObject model = Child(cube, "mdlCommandCube");
            model.AddComponent<MeshRenderer>();
            model.AddComponent<BoxCollider>();
            return cube;
        }

        private static GameObject PickerPanel()
        {
            GameObject panel = Prefab("PickupPickerPanel");
            var frame = Child(panel, "Frame").AddComponent<Image>();
            var background = Child(panel, "Background").AddComponent<Image>();
            background.color = new Color(0.1f, 0.1f, 0.1f, 0.9f);
            GameObject heading = Child(panel, "Heading");
            heading.AddComponent<TextMeshProUGUI>().fontSize = 24f;
            heading.AddComponent<LanguageTextMeshController>().token = PickerHeaderToken;

            GameObject button = Prefab("PickupButton");
            button.AddComponent<Image>();
            button.AddComponent<MPButton>();
            button.AddComponent<TooltipProvider>();
            Child(button, "Icon").AddComponent<Image>();

            var picker = panel.AddComponent<PickupPickerPanel>();
            picker.coloredImages = new[] { frame };
            picker.darkColoredImages = new[] { background };
            picker.buttonContainer = Child(panel, "ButtonContainer").transform;
            picker.buttonPrefab = button;
            return panel;
        }

        private static GameObject ChatBoxPrefab()
        {
            GameObject box = Prefab("ChatBox");
            GameObject messages = Child(box, "MessagesText");
            var field = messages.AddComponent<TMP_InputField>();
            field.textComponent = Child(messages, "Text").AddComponent<TextMeshProUGUI>();
            box.AddComponent<ChatBox>();
            return box;
        }
    }
}
