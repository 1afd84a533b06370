// Content of the LAN game: the Resources prefabs "Network/UDPNetwork" (the connection and its RPCs, made under
// the GameSingleton by the host's world map and the joining menu, so its path and view id are the same on both
// sides) and "Network/NetVehicle" (put under each car: it sends the own car's state and moves the other's ghost).
using UnityEngine;

namespace Player
{
	public static partial class Content
	{
		static partial void RegisterNetwork()
		{
			Runtime.RegisterResource("Network/UDPNetwork", () =>
			{
				GameObject go = Obj("UDPNetwork");
				go.AddComponent<UDPConnection>();
				go.AddComponent<NetRcpMsg>();
				go.AddComponent<NetworkLevelLoad>();
				go.GetComponent<NetworkView>().stateSynchronization = NetworkStateSynchronization.Off;
				return go;
			});
			Runtime.RegisterResource("Network/NetVehicle", () =>
			{
				GameObject go = Obj("NetVehicle");
				go.AddComponent<NetworkView>().observed = go.AddComponent<NetworkCar>();
				return go;
			});
		}
	}
}
