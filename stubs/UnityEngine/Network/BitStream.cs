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

		// Reading past the end leaves the value as it is.
		bool Has(int n) => m_R.BaseStream.Position + n <= m_R.BaseStream.Length;
		public void Serialize(ref float value) { if (isWriting) m_W.Write(value); else if (Has(4)) value = m_R.ReadSingle(); }
		public void Serialize(ref Vector3 value) { if (isWriting) NetPacket.Write(m_W, value); else if (Has(12)) value = NetPacket.ReadVector3(m_R); }
		public void Serialize(ref Quaternion value) { if (isWriting) NetPacket.Write(m_W, value); else if (Has(16)) value = NetPacket.ReadQuaternion(m_R); }
	}
}
