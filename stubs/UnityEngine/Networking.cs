/* Stand-in for the Unity engine (UnityEngine.Networking, the old UNet): NetworkServer state set by the host,
   spawning and netId lookup, NetworkIdentity (unique netId once live or spawned), NetworkInstanceId,
   NetworkBehaviour, and NetworkWriter/NetworkReader writing real little-endian bytes (strings: ushort byte
   length + UTF-8). */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public struct NetworkInstanceId
    {
        readonly uint m_Value;
        public NetworkInstanceId(uint value) { m_Value = value; }
        public uint Value => m_Value;
        public bool IsEmpty() => m_Value == 0;
        public static bool operator ==(NetworkInstanceId a, NetworkInstanceId b) => a.m_Value == b.m_Value;
        public static bool operator !=(NetworkInstanceId a, NetworkInstanceId b) => a.m_Value != b.m_Value;
    }

    public static class NetworkServer
    {
        public static bool active { get; set; }
        /// <summary>
        /// Unlike UNet, Spawn here neither needs NetworkServer.active nor sends anything; it only
        /// gives every NetworkIdentity under obj, inactive ones included, a netId.
        /// </summary>
        public static void Spawn(GameObject obj)
        {
            if (!obj) return;
            foreach (NetworkIdentity id in obj.GetComponentsInChildren<NetworkIdentity>(true)) id.Assign();
        }
        public static void Destroy(GameObject obj) => Object.Destroy(obj);
        public static GameObject FindLocalObject(NetworkInstanceId netId) =>
            NetworkIdentity.live.TryGetValue(netId.Value, out NetworkIdentity id) && id ? id.gameObject : null;
    }
    public static class ClientScene
    {
        /// <summary>
        /// The client reads the server's table here, so both see one set of objects; UNet keeps a
        /// separate list on the client.
        /// </summary>
        public static GameObject FindLocalObject(NetworkInstanceId netId) => NetworkServer.FindLocalObject(netId);
    }

    public sealed class NetworkIdentity : MonoBehaviour
    {
        internal static readonly Dictionary<uint, NetworkIdentity> live = new Dictionary<uint, NetworkIdentity>();
        static uint nextId;
        [NonSerialized] NetworkInstanceId m_NetId;
        public NetworkInstanceId netId => m_NetId;
        internal void Assign()
        {
            if (!m_NetId.IsEmpty()) return;
            m_NetId = new NetworkInstanceId(++nextId);
            live[m_NetId.Value] = this;
        }
        /// <summary>
        /// Ids come at Awake here, before any spawn; in UNet netId stays empty until the object is
        /// spawned.
        /// </summary>
        void Awake() => Assign();
        void OnDestroy() => live.Remove(m_NetId.Value);
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public NetworkIdentity netIdentity => GetComponent<NetworkIdentity>();
        public NetworkInstanceId netId { get { var id = netIdentity; return id ? id.netId : default; } }
    }

    public class NetworkWriter
    {
        readonly MemoryStream stream = new MemoryStream();
        readonly BinaryWriter w;
        public NetworkWriter() { w = new BinaryWriter(stream, new UTF8Encoding(false)); }
        public byte[] ToArray() { w.Flush(); return stream.ToArray(); }
        public void Write(uint value) => w.Write(value);
        public void Write(bool value) => w.Write(value);
        public void Write(byte value) => w.Write(value);
        public void Write(string value)
        {
            byte[] b = Encoding.UTF8.GetBytes(value ?? "");
            if (b.Length > ushort.MaxValue) throw new IndexOutOfRangeException("NetworkWriter: string too long");
            w.Write((ushort)b.Length);
            w.Write(b);
        }
        public void Write(NetworkInstanceId value) => w.Write(value.Value);
    }

    public class NetworkReader
    {
        readonly BinaryReader r;
        public NetworkReader(byte[] buffer) { r = new BinaryReader(new MemoryStream(buffer ?? Array.Empty<byte>(), false), Encoding.UTF8); }
        public uint ReadUInt32() => r.ReadUInt32();
        public bool ReadBoolean() => r.ReadBoolean();
        public byte ReadByte() => r.ReadByte();
        public string ReadString()
        {
            int n = r.ReadUInt16();
            byte[] b = r.ReadBytes(n);
            if (b.Length != n) throw new EndOfStreamException("NetworkReader: string past the end of the data");
            return Encoding.UTF8.GetString(b);
        }
        public NetworkInstanceId ReadNetworkId() => new NetworkInstanceId(r.ReadUInt32());
    }
}
