/*
 * Blocks a chat message when SilentNewt is on and its baseToken, read by reflection, starts with
 * ENEMIES_RETURNS_JUDGEMENT_NEWT or contains SHOPKEEPER or NEWT_. Messages sent while
 * NewtVoice.Speaking is set, null messages and empty tokens always pass.
 */
using HarmonyLib;

using RoR2;

namespace NewtsBargain;

internal static class SilentNewt
{
    internal static bool Blocked(RoR2.ChatMessageBase msg)
    {
        if (NewtVoice.Speaking || !Plugin.SilentNewt.Value || msg == null) return false;
        string token = Traverse.Create(msg).Field("baseToken").GetValue<string>();
        if (string.IsNullOrEmpty(token)) return false;
        return token.StartsWith("ENEMIES_RETURNS_JUDGEMENT_NEWT", System.StringComparison.Ordinal)
            || token.IndexOf("SHOPKEEPER", System.StringComparison.OrdinalIgnoreCase) >= 0
            || token.IndexOf("NEWT_", System.StringComparison.OrdinalIgnoreCase) >= 0;
    }
}
