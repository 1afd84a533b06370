// Stand-in for UnityEngine's NetworkView (the real engine is not available here): a view id, a group, RPCs to the [RPC] methods of its GameObject, state sync of the observed script.
namespace UnityEngine
{
	public sealed class NetworkView : Behaviour
	{
		NetworkViewID m_ViewID;
		public int group;
		public Component observed;
		public NetworkStateSynchronization stateSynchronization = NetworkStateSynchronization.ReliableDeltaCompressed;

		// A view never given an id (a scene or prefab view) gets a scene id from its hierarchy path, the same in every player process.
		public NetworkViewID viewID
		{
			get => m_ViewID.m_Id != 0 ? m_ViewID : new NetworkViewID(SceneId(), 0, true);
			set => m_ViewID = value;
		}
		public bool isMine => viewID.isMine;

		public void RPC(string name, RPCMode mode, params object[] args) { Network.SendRpc(this, name, mode, -1, args); }

		int SceneId()
		{
			uint h = 2166136261;
			for (Transform t = transform; t != null; t = t.parent)
				foreach (char c in t.gameObject.name.Replace("(Clone)", "") + "/") h = (h ^ c) * 16777619;
			return (int)(h & 0x7fffffff) | 1;
		}
	}
}
