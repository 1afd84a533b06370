/*
 * Runs the host's lobby and the level switch for a networked race. Each connecting player is added
 * to a '#'-separated list of ip, port and player id, and counted. The race starts at once in
 * single-client mode, or from the host's button once another player is present. Starting clears
 * buffered RPCs and sends a buffered LoadLevel call with the race, player count, list and next
 * level prefix. Each peer then pauses networking, loads the level, resumes, and notifies every
 * Transform.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(NetworkView))]
public class NetworkLevelLoad : MonoBehaviour
{
	private int lastLevelPrefix = 0;
	private bool m_bIsRaceLaunched = false;
	private string m_sPlayerInfos = string.Empty;
	
	void Awake ()
	{
	    // Puts this view's RPCs in group 1, which LaunchRace clears along with group 0 before
	    // sending the new buffered call.
	    networkView.group = 1;
		
		GameSingleton.Instance.context.nOtherCount = 0;
		m_bIsRaceLaunched = false;
		m_sPlayerInfos = string.Empty;
	}
	
	void LaunchRace()
	{
		Network.RemoveRPCsInGroup(0);  
        Network.RemoveRPCsInGroup(1);

		GameContext context = GameSingleton.Instance.context;
		
		// AllBuffered means peers that join later also receive the load. The prefix is incremented
		// so messages from the previous level are kept apart.
		networkView.RPC("LoadLevel", RPCMode.AllBuffered,
		                new object[] { "Race", 
						               context.selectedRace,
							           context.nOtherCount,
							           m_sPlayerInfos,
							           lastLevelPrefix + 1 });

		m_bIsRaceLaunched = true;
	}
	
	void OnGUI()
	{
		if(GameContext.NET_USE_MULTICLIENTS && !m_bIsRaceLaunched && Network.isServer && Network.peerType != NetworkPeerType.Disconnected)
		{
			GUI.color = Color.white;
			int nPlayerCount = GameSingleton.Instance.context.nOtherCount + 1;
			string sButtonText = "Start Race (" + nPlayerCount + "players)";
			if(GUI.Button(new Rect(0f, 0f, Screen.width, 50f), sButtonText) && nPlayerCount > 1)
			{
				GetComponent<UDPConnection>().AbordConnection();
				LaunchRace();
			}
		}
	}
	
	[RPC]
	private IEnumerator LoadLevel(string level, int nSelectedRace, int nOtherCount, string sPlayerInfos, int levelPrefix)
	{
	    Debug.Log("Loading level " + level + " with prefix " + levelPrefix);
		lastLevelPrefix = levelPrefix;
		
		// Sending on group 0 and the incoming queue stay off during the load, so no network
		// messages are handled mid-switch.
		Network.SetSendingEnabled(0, false);
		Network.isMessageQueueRunning = false;
		
		GameContext context = GameSingleton.Instance.context;
		
		context.selectedRace = nSelectedRace;
		
		context.selectedConflict = GameSingleton.Instance.config.trackOrderArray[nSelectedRace];
		
		context.nOtherCount = nOtherCount;
        context.others = new GameContext.ConcurrentData[nOtherCount];
		
		// Parses the local NetworkPlayer's string form as the numeric player id.
		context.nNetPlayerId = System.Convert.ToInt32(Network.player.ToString());
		
		context.ResetConcurrentData();
		
		Network.SetLevelPrefix(levelPrefix);
				
		context.Application_LoadLevel(level);
		
		//wait until the persistent LevelLoader has loaded the level through the Loading scene
		while(Application.loadedLevelName != level || Application.isLoadingLevel)
		{
			yield return null;
		}
		// Two more frames pass after the level reports loaded before the queue resumes.
		yield return null;
		yield return null;
		
		Network.isMessageQueueRunning = true;
		Network.SetSendingEnabled(0, true);
		
		var transformArray = FindObjectsOfType(typeof(Transform)) as Transform[];
		int nTransformCount = transformArray.Length;
        for(int i=0;i<nTransformCount;i++)
        {
            transformArray[i].SendMessage("OnNetworkLoadedLevel", SendMessageOptions.DontRequireReceiver);
        }
	}
	
	void OnDisconnectedFromServer(NetworkDisconnection info)
	{
		
		if (Network.isServer)
			Debug.Log("Local server connection disconnected");
		else
			if (info == NetworkDisconnection.LostConnection)
				Debug.Log("Lost connection to the server");
			else
				Debug.Log("Successfully diconnected from the server");		
	}
	
	void OnPlayerConnected(NetworkPlayer player)
	{
		GameContext context = GameSingleton.Instance.context;
		
		Debug.Log("Player " + player + " connected from " + player.ipAddress + ":" + player.port);
		
		if( context.nOtherCount > 0)
		{
			// '#' separates entries too, so two players read ip#port#id#ip#port#id.
			m_sPlayerInfos += "#";
		}

		m_sPlayerInfos += player.ipAddress+"#"+player.port+"#"+player;
		
		context.nOtherCount+=1;
		
		if(!GameContext.NET_USE_MULTICLIENTS)
		{
			LaunchRace();
		}
	}
	
	void OnPlayerDisconnected(NetworkPlayer player)
	{
		Debug.Log("Clean up after player " + player);
		
		if(!m_bIsRaceLaunched)
		{
			// drop the departed player's "ip#port#player" entry and count
			string[] infos = m_sPlayerInfos.Split('#');
			m_sPlayerInfos = string.Empty;
			// Walks the list in triples and rebuilds it without any entry whose id matches the
			// departed player.
			for(int i = 0; i + 2 < infos.Length; i += 3)
			{
				if(infos[i + 2] != player.ToString())
				{
					m_sPlayerInfos += (m_sPlayerInfos.Length > 0 ? "#" : "") + infos[i] + "#" + infos[i + 1] + "#" + infos[i + 2];
				}
			}
			GameSingleton.Instance.context.nOtherCount -= 1;
		}
	}
	
	void OnServerInitialized()
	{
		Debug.Log("Server initialized and ready");
	}
}
