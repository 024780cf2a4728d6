/* Stand-in for R2API (R2API.Networking, R2API.Networking.Interfaces): NetworkingAPI.RegisterMessageType,
   INetMessage/ISerializableObject, NetworkDestination and the Send extension. This process is the host
   (its own server and its one client), so a sent message's bytes are delivered here to each destination. */
using System;
using System.Collections.Generic;
using R2API.Networking.Interfaces;
using UnityEngine.Networking;

namespace R2API.Networking
{
    [Flags]
    public enum NetworkDestination : byte { Clients = 1, Server = 2 }

    public static class NetworkingAPI
    {
        // Registered message types by their header, the type's full name.
        internal static readonly Dictionary<string, Func<INetMessage>> messageTypes = new Dictionary<string, Func<INetMessage>>();

        public static bool RegisterMessageType<TMessage>() where TMessage : INetMessage, new()
        {
            string header = typeof(TMessage).FullName;
            if (messageTypes.ContainsKey(header)) return false;
            messageTypes[header] = () => new TMessage();
            return true;
        }

        // One receiving side: reads the header, makes a new message of that type, fills it and handles it.
        internal static void Receive(byte[] bytes)
        {
            var reader = new NetworkReader(bytes);
            string header = reader.ReadString();
            if (!messageTypes.TryGetValue(header, out Func<INetMessage> create))
                throw new InvalidOperationException("Received a message of unregistered type " + header);
            INetMessage message = create();
            message.Deserialize(reader);
            // A receiver's failure is its own (logged there); the sender's Send goes on.
            try { message.OnReceived(); }
            catch (Exception e) { Console.WriteLine("[Error: R2API] " + header + ".OnReceived: " + e); }
        }
    }
}

namespace R2API.Networking.Interfaces
{
    public interface ISerializableObject
    {
        void Serialize(NetworkWriter writer);
        void Deserialize(NetworkReader reader);
    }

    public interface INetMessage : ISerializableObject
    {
        void OnReceived();
    }

    public static class NetMessageExtensions
    {
        public static void Send(this INetMessage message, NetworkDestination destination)
        {
            string header = message.GetType().FullName;
            if (!NetworkingAPI.messageTypes.ContainsKey(header))
                throw new InvalidOperationException("Message type " + header + " is not registered; call NetworkingAPI.RegisterMessageType first");
            var writer = new NetworkWriter();
            writer.Write(header);
            message.Serialize(writer);
            byte[] bytes = writer.ToArray();
            // Without an active server there is no session, so nobody receives.
            if (!NetworkServer.active) return;
            if ((destination & NetworkDestination.Clients) != 0) NetworkingAPI.Receive(bytes);   // the host's own client
            if ((destination & NetworkDestination.Server) != 0) NetworkingAPI.Receive(bytes);    // the server, here
        }
    }
}
