// Stand-in for UnityEngine's BitStream (the real engine is not available here): the state block OnSerializeNetworkView writes on the owner and reads on the others.
using System.IO;

namespace UnityEngine
{
	public sealed class BitStream
	{
		readonly BinaryWriter m_W;
		readonly BinaryReader m_R;

		internal BitStream() { m_W = new BinaryWriter(new MemoryStream()); }
		internal BitStream(byte[] data) { m_R = new BinaryReader(new MemoryStream(data)); }
		internal byte[] ToArray() => ((MemoryStream)m_W.BaseStream).ToArray();

		public bool isWriting => m_W != null;
		public bool isReading => m_R != null;

		// Reading past the end leaves the value as it is.
		bool Has(int n) => m_R.BaseStream.Position + n <= m_R.BaseStream.Length;

		public void Serialize(ref bool value) { if (isWriting) m_W.Write(value); else if (Has(1)) value = m_R.ReadBoolean(); }
		public void Serialize(ref char value) { if (isWriting) m_W.Write((ushort)value); else if (Has(2)) value = (char)m_R.ReadUInt16(); }
		public void Serialize(ref short value) { if (isWriting) m_W.Write(value); else if (Has(2)) value = m_R.ReadInt16(); }
		public void Serialize(ref int value) { if (isWriting) m_W.Write(value); else if (Has(4)) value = m_R.ReadInt32(); }
		public void Serialize(ref float value) { if (isWriting) m_W.Write(value); else if (Has(4)) value = m_R.ReadSingle(); }
		public void Serialize(ref Vector3 value) { if (isWriting) NetPacket.Write(m_W, value); else if (Has(12)) value = NetPacket.ReadVector3(m_R); }
		public void Serialize(ref Quaternion value) { if (isWriting) NetPacket.Write(m_W, value); else if (Has(16)) value = NetPacket.ReadQuaternion(m_R); }
		public void Serialize(ref NetworkViewID value) { if (isWriting) NetPacket.Write(m_W, value); else if (Has(9)) value = NetPacket.ReadViewID(m_R); }
	}
}
