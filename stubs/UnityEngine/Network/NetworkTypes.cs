// Stand-in for UnityEngine's legacy networking value types (the real engine is not available here): RPC attribute, enums, NetworkPlayer, NetworkViewID, NetworkMessageInfo.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class RPCAttribute : Attribute { }

	public enum RPCMode { Server = 0, Others = 1, All = 2, OthersBuffered = 5, AllBuffered = 6 }
	public enum NetworkPeerType { Disconnected = 0, Server = 1, Client = 2, Connecting = 3 }
	public enum NetworkDisconnection { LostConnection = 20, Disconnected = 19 }
	public enum NetworkStateSynchronization { Off = 0, ReliableDeltaCompressed = 1, Unreliable = 2 }
	public enum NetworkConnectionError
	{
		NoError = 0, ConnectionFailed = 15, AlreadyConnectedToServer = 16, TooManyConnectedPlayers = 18,
		AlreadyConnectedToAnotherServer = -1, CreateSocketOrThreadFailure = -2, IncorrectParameters = -3
	}

	// A peer: index 0 is the server, clients get 1, 2, ... in connection order.
	public struct NetworkPlayer
	{
		internal int index;
		internal NetworkPlayer(int index) { this.index = index; }
		public string ipAddress => "127.0.0.1";
		public int port => Network.PortOf(index);
		public override string ToString() => index.ToString();
		public override bool Equals(object o) => o is NetworkPlayer p && p.index == index;
		public override int GetHashCode() => index;
	}

	// Allocated ids are (counter, owner); scene ids (views never given an id) come from the view's hierarchy path and belong to the server.
	public struct NetworkViewID
	{
		internal int m_Id, m_Owner;
		internal bool m_Scene;
		internal NetworkViewID(int id, int owner, bool scene) { m_Id = id; m_Owner = owner; m_Scene = scene; }
		public bool isMine => m_Id != 0 && Network.peerType != NetworkPeerType.Disconnected && m_Owner == Network.player.index;
		public override string ToString() => m_Scene ? "SceneID: " + m_Id + " Level Prefix: 0" : "AllocatedID: " + m_Id;
		public override bool Equals(object o) => o is NetworkViewID v && v == this;
		public override int GetHashCode() => m_Id ^ (m_Owner << 24) ^ (m_Scene ? 1 << 30 : 0);
		public static bool operator ==(NetworkViewID a, NetworkViewID b) => a.m_Id == b.m_Id && a.m_Owner == b.m_Owner && a.m_Scene == b.m_Scene;
		public static bool operator !=(NetworkViewID a, NetworkViewID b) => !(a == b);
	}

	public struct NetworkMessageInfo
	{
		double m_TimeStamp;
		NetworkPlayer m_Sender;
		NetworkView m_View;
		internal NetworkMessageInfo(double timestamp, NetworkPlayer sender, NetworkView view) { m_TimeStamp = timestamp; m_Sender = sender; m_View = view; }
		public double timestamp => m_TimeStamp;
	}
}
