/*
 * Sends one of Newt's chat lines to the single local player it names, adds it to that player's
 * chat and, unless told to keep it, removes that same log entry after a delay. Serialize and
 * Deserialize must write and read user, text and keep in the same order. Removal reaches Chat's
 * private static log through reflection, then has every enabled chat box rebuild and scroll so the
 * line also disappears on screen.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using HarmonyLib;
using R2API.Networking;
using R2API.Networking.Interfaces;
using RoR2;
using RoR2.UI;
using UnityEngine;
using UnityEngine.Networking;

namespace NewtsBargain {
    // Newt's chat line for one local player. Unless kept, it fades from the chat log after a while.
    public class NewtChatMessage : INetMessage {
        /// <summary>
        /// Network id of the local player meant to see the line; a client with no matching local
        /// player shows nothing.
        /// </summary>
        private NetworkInstanceId user;
        private string text;
        private bool keep;
        private static readonly FieldInfo logField = AccessTools.Field(typeof(Chat), "log");
        private static readonly MethodInfo buildChat = AccessTools.Method(typeof(ChatBox), "BuildChat");
        private static readonly MethodInfo scrollToBottom = AccessTools.Method(typeof(ChatBox), "ScrollToBottom");

        /// <summary>
        /// Parameterless constructor so the networking layer can create an instance and then fill
        /// it through Deserialize.
        /// </summary>
        public NewtChatMessage() {
        }

        public NewtChatMessage(NetworkInstanceId user, string text, bool keep) {
            this.user = user;
            this.text = text;
            this.keep = keep;
        }

        public void Serialize(NetworkWriter writer) {
            writer.Write(user);
            writer.Write(text);
            writer.Write(keep);
        }

        static void RemoveFromChat(string text) {
            try {
                List<string> log = logField != null ? logField.GetValue(null) as List<string> : null;
                if (log == null) {
                    return;
                }
                // LastIndexOf removes the newest matching entry, so if the same line was said
                // twice the older copy stays until its own removal runs.
                int index = log.LastIndexOf(text);
                if (index < 0) {
                    return;
                }
                log.RemoveAt(index);
                // Editing the list alone leaves the displayed text unchanged, so each enabled chat
                // box is asked to rebuild and scroll down.
                foreach (ChatBox box in UnityEngine.Object.FindObjectsOfType<ChatBox>()) {
                    if (box && box.enabled) {
                        if (buildChat != null) buildChat.Invoke(box, null);
                        if (scrollToBottom != null) scrollToBottom.Invoke(box, null);
                    }
                }
            } catch (Exception e) {
                Plugin.Log.LogError(e);
            }
        }

        public void Deserialize(NetworkReader reader) {
            user = reader.ReadNetworkId();
            text = reader.ReadString();
            keep = reader.ReadBoolean();
        }

        public void OnReceived() {
            try {
                foreach (NetworkUser netUser in NetworkUser.readOnlyLocalPlayersList) {
                    if (!netUser || netUser.netId != user) {
                        continue;
                    }
                    Chat.AddMessage(text);
                    float seconds = Plugin.TalkFade.Value;
                    // With TalkFade at 12 the line is removed 12 seconds later; keep, or a value
                    // of zero or less, leaves it in the log for good.
                    if (seconds > 0 && !keep) {
                        List<string> log = logField != null ? logField.GetValue(null) as List<string> : null;
                        // The stored entry is read back as the log's last item rather than reusing
                        // text, because the AddMessage prefix can strip voffset tags and store a
                        // different string; if the log can't be read it falls back to text.
                        string stored = log != null && log.Count > 0 ? log[log.Count - 1] : text;
                        Plugin.Delay(seconds, () => RemoveFromChat(stored));
                    }
                    // Only the first matching local player is served, so the line is added once.
                    break;
                }
            } catch (Exception e) {
                Plugin.Log.LogError(e);
            }
        }
    }
}
