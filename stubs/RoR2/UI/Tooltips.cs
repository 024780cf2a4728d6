/* Stand-in for the game's UI (RoR2.UI, RoR2.UI.LogBook): TooltipContent, TooltipProvider,
   LanguageTextMeshController, ChatBox, the logbook's Entry and LogBookController's pickup tooltip. */
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;

namespace RoR2.UI
{
    public struct TooltipContent
    {
        public string titleToken;
        public string bodyToken;
        public string overrideTitleText;
        public string overrideBodyText;
        public Color titleColor;
        public Color bodyColor;
    }

    // What a hovered element shows in its tooltip.
    public class TooltipProvider : MonoBehaviour
    {
        public string titleToken = "";
        public string bodyToken = "";
        public string overrideTitleText;
        public string overrideBodyText;
        public Color titleColor = Color.white;
        public Color bodyColor = Color.white;

        public string titleText => overrideTitleText ?? Language.GetString(titleToken ?? "");
        public string bodyText => overrideBodyText ?? Language.GetString(bodyToken ?? "");

        public void SetContent(TooltipContent content)
        {
            titleToken = content.titleToken;
            bodyToken = content.bodyToken;
            overrideTitleText = content.overrideTitleText;
            overrideBodyText = content.overrideBodyText;
            titleColor = content.titleColor;
            bodyColor = content.bodyColor;
        }
    }

    // Puts a language token's text on the TMP_Text beside it.
    public class LanguageTextMeshController : MonoBehaviour
    {
        private string _token;

        public string token
        {
            get => _token;
            set { _token = value; ResolveString(); }
        }

        public void ResolveString()
        {
            TMP_Text label = GetComponent<TMP_Text>();
            if (label) label.text = Language.GetString(_token ?? "");
        }

        private void OnEnable() => ResolveString();
    }

    // Shows the chat log in a text field.
    public class ChatBox : MonoBehaviour
    {
        /// <summary>
        /// This ChatBox only copies the log into messagesText; the game's chat box also has an
        /// input field through which the local player types and sends messages.
        /// </summary>
        private TMP_InputField messagesText;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Start()
        {
            if (!messagesText) messagesText = GetComponentInChildren<TMP_InputField>(true);
            BuildChat();
            ScrollToBottom();
        }

        private void OnEnable() => Chat.onChatChanged += OnChatChanged;
        private void OnDisable() => Chat.onChatChanged -= OnChatChanged;

        private void OnChatChanged()
        {
            BuildChat();
            ScrollToBottom();
        }

        private void BuildChat()
        {
            if (messagesText) messagesText.text = string.Join("\n", Chat.readOnlyLog);
        }

        private void ScrollToBottom()
        {
            if (messagesText) messagesText.caretPosition = messagesText.text.Length;
        }
    }
}

namespace RoR2.UI.LogBook
{
    public class Entry
    {
        public object extraData;
    }

    public class LogBookController : MonoBehaviour
    {
        // A locked pickup's tooltip says how to unlock it; an unlocked one says it was unlocked.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static TooltipContent GetPickupTooltipContent(Entry entry)
        {
            PickupDef def = PickupCatalog.GetPickupDef((PickupIndex)entry.extraData);
            var content = new TooltipContent { titleToken = def.nameToken, titleColor = def.darkColor, bodyColor = Color.white };
            UnlockableDef unlockable = def.unlockableDef;
            if (!unlockable) return content;
            UserProfile profile = LocalUserManager.GetFirstLocalUser()?.userProfile;
            if (profile != null && profile.HasUnlockable(unlockable))
                content.overrideBodyText = unlockable.getUnlockedString();
            else
            {
                content.overrideTitleText = Language.GetString("UNIDENTIFIED");
                content.overrideBodyText = unlockable.getHowToUnlockString();
            }
            return content;
        }
    }
}
