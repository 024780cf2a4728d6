/* Stand-in for the game (RoR2): Language (the English string table and token lookup) and Chat (the chat log,
 * chat messages and broadcasts, which in one process reach this machine's log at once). */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

namespace RoR2;

public class Language
{
    public static readonly Language english = new();
    public static Language currentLanguage { get; private set; } = english;

    readonly Dictionary<string, string> stringsByToken = new();

    public void SetStringByToken(string token, string localizedString) { stringsByToken[token] = localizedString; }

    // A token with no entry comes back as itself.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public string GetLocalizedStringByToken(string token)
        => token != null && stringsByToken.TryGetValue(token, out var s) ? s : token;

    public static string GetString(string token) => currentLanguage.GetLocalizedStringByToken(token);

    public static string GetStringFormatted(string token, params object[] args)
    {
        string format = GetString(token);
        return args == null || args.Length == 0 ? format : string.Format(format, args);
    }
}

public abstract class ChatMessageBase
{
    public abstract string ConstructChatString();
}

public static class Chat
{
    private static readonly List<string> log = new();
    public static readonly ReadOnlyCollection<string> readOnlyLog = log.AsReadOnly();
    public static event Action onChatChanged;

    public class SimpleChatMessage : ChatMessageBase
    {
        public string baseToken;
        public string[] paramTokens;
        public override string ConstructChatString() => Language.GetStringFormatted(baseToken, paramTokens);
    }

    // "{0} has died." style line about the player who died.
    public class PlayerDeathChatMessage : ChatMessageBase
    {
        public string baseToken;
        public string[] paramTokens;
        public override string ConstructChatString() => Language.GetStringFormatted(baseToken, paramTokens);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void AddMessage(string message)
    {
        log.Add(message);
        onChatChanged?.Invoke();
    }

    public static void AddMessage(ChatMessageBase message)
    {
        string text = message.ConstructChatString();
        if (text != null) AddMessage(text);
    }

    public static void Clear()
    {
        log.Clear();
        onChatChanged?.Invoke();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void SendBroadcastChat(ChatMessageBase message) { Broadcast(message); }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void SendBroadcastChat(ChatMessageBase message, int channelIndex) { Broadcast(message); }

    // The server sends the message to every client; all of them share this process's chat log.
    static void Broadcast(ChatMessageBase message)
    {
        if (message != null) AddMessage(message);
    }
}
