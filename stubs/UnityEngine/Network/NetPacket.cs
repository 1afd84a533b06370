// Stand-in for the wire messages of UnityEngine's legacy networking (the real engine is not available here): one length-prefixed binary message per packet.
using System;
using System.IO;

namespace UnityEngine
{
	internal sealed class NetPacket
	{
		public const byte Hello = 1, Reject = 2, Bye = 3, Rpc = 4, State = 5, Tick = 6;  // Tick: the sender's Network.time at the end of a frame

		public byte type;
		public int sender, group, prefix, target = -1;  // target: a player index, or -1 to go by mode
		public double timestamp;
		public NetworkViewID view;
		public byte mode;
		public string name = "";
		public object[] args = new object[0];
		public byte[] data = new byte[0];
		public byte[] raw;  // the encoded form, kept for relaying and buffering

		public byte[] Encode()
		{
			var ms = new MemoryStream();
			var w = new BinaryWriter(ms);
			w.Write(type); w.Write(sender); w.Write(timestamp); Write(w, view);
			w.Write(group); w.Write(prefix); w.Write(mode); w.Write(target); w.Write(name);
			w.Write(args.Length);
			foreach (object a in args) WriteArg(w, a);
			w.Write(data.Length); w.Write(data);
			return raw = ms.ToArray();
		}

		public static NetPacket Decode(byte[] raw)
		{
			var r = new BinaryReader(new MemoryStream(raw));
			var p = new NetPacket { raw = raw, type = r.ReadByte(), sender = r.ReadInt32(), timestamp = r.ReadDouble(), view = ReadViewID(r),
				group = r.ReadInt32(), prefix = r.ReadInt32(), mode = r.ReadByte(), target = r.ReadInt32(), name = r.ReadString() };
			p.args = new object[r.ReadInt32()];
			for (int i = 0; i < p.args.Length; i++) p.args[i] = ReadArg(r);
			p.data = r.ReadBytes(r.ReadInt32());
			return p;
		}

		// RPC arguments: the types Unity's legacy RPCs carry, plus bool.
		static void WriteArg(BinaryWriter w, object a)
		{
			switch (a)
			{
				case int i: w.Write((byte)'i'); w.Write(i); break;
				case float f: w.Write((byte)'f'); w.Write(f); break;
				case bool b: w.Write((byte)'b'); w.Write(b); break;
				case string s: w.Write((byte)'s'); w.Write(s); break;
				case Vector3 v: w.Write((byte)'v'); Write(w, v); break;
				case Quaternion q: w.Write((byte)'q'); Write(w, q); break;
				case NetworkViewID id: w.Write((byte)'n'); Write(w, id); break;
				case NetworkPlayer p: w.Write((byte)'p'); w.Write(p.index); break;
				default: throw new ArgumentException("RPC argument type not supported: " + (a == null ? "null" : a.GetType().Name));
			}
		}

		static object ReadArg(BinaryReader r)
		{
			switch ((char)r.ReadByte())
			{
				case 'i': return r.ReadInt32();
				case 'f': return r.ReadSingle();
				case 'b': return r.ReadBoolean();
				case 's': return r.ReadString();
				case 'v': return ReadVector3(r);
				case 'q': return ReadQuaternion(r);
				case 'n': return ReadViewID(r);
				default: return new NetworkPlayer(r.ReadInt32());
			}
		}

		internal static void Write(BinaryWriter w, Vector3 v) { w.Write(v.x); w.Write(v.y); w.Write(v.z); }
		internal static void Write(BinaryWriter w, Quaternion q) { w.Write(q.x); w.Write(q.y); w.Write(q.z); w.Write(q.w); }
		internal static void Write(BinaryWriter w, NetworkViewID id) { w.Write(id.m_Id); w.Write(id.m_Owner); w.Write(id.m_Scene); }
		internal static Vector3 ReadVector3(BinaryReader r) => new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
		internal static Quaternion ReadQuaternion(BinaryReader r) => new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
		internal static NetworkViewID ReadViewID(BinaryReader r) => new NetworkViewID(r.ReadInt32(), r.ReadInt32(), r.ReadBoolean());
	}
}
