/*
 * Exchanges multiplayer messages through Unity's legacy networkView RPCs, pairing each public Send
 * method with a private [RPC] handler of the same name that runs on the receiving peers. Each Send
 * logs to GameContext.NetDebugLog and sends buffered, so peers that connect later still get the
 * call. Most use OthersBuffered; the vehicle and finish-line messages use AllBuffered, so the
 * sender runs its own handler too. Handlers write into the shared GameSingleton state:
 * per-opponent slots in context.others, score data, race selection, and HUD pause, restart and
 * menu calls. Data with several values travels as '#'-separated strings in invariant-culture
 * format.
 */
using System;
using System.Globalization;
using UnityEngine;

public class NetRcpMsg : MonoBehaviour
{
	/// <summary>
	/// The object array is matched to OnRcpMsgCarInfos by position, so the argument order here must
	/// stay the same as that handler's parameter order.
	/// </summary>
	public void SendRcpMsgCarInfos(int nPlayerId, int nCarId, int nBrakeLightsId, int nStickerId, bool bIsBodyUpgraded, bool bIsMotorUpgraded, bool bAreRimsUpgraded, bool bAreWingsUpgraded, string sName)
	{
		GameContext.NetDebugLog = "SendRcpMsgCarInfos " + nCarId;
		networkView.RPC("OnRcpMsgCarInfos", RPCMode.OthersBuffered, new object[]
		{
			nPlayerId,
			nCarId,
			nBrakeLightsId,
			nStickerId,
			bIsBodyUpgraded,
			bIsMotorUpgraded,
			bAreRimsUpgraded,
			bAreWingsUpgraded,
			sName
		});
	}

	[RPC]
	private void OnRcpMsgCarInfos(int nPlayerId, int nCarId, int nBrakeLightsId, int nStickerId, bool bIsBodyUpgraded, bool bIsMotorUpgraded, bool bAreRimsUpgraded, bool bAreWingsUpgraded, string sName)
	{
		GameContext context = GameSingleton.Instance.context;
		// context.others leaves out the local player, so ids above the local one move down a slot.
		// With local id 1: id 0 goes to slot 0, id 2 to slot 1, id 3 to slot 2.
		int nIdx = nPlayerId;
		if (nPlayerId > context.nNetPlayerId)
		{
			nIdx--;
		}
		GameContext.NetDebugLog = "OnRcpMsgCarInfos nPlayerId " + nPlayerId + " nIdx = " + nIdx;
		// A message whose slot cannot be resolved is dropped silently, with nothing stored.
		if (context.others == null || nIdx < 0 || nIdx >= context.others.Length)
		{
			return;
		}
		// The sender's id is kept in its slot, so the slot can be mapped back to a network player.
		context.others[nIdx].nId = nPlayerId;
		context.others[nIdx].nCarId = nCarId;
		context.others[nIdx].nBrakeLightsId = nBrakeLightsId;
		context.others[nIdx].nStickerId = nStickerId;
		context.others[nIdx].bIsBodyUpgraded = bIsBodyUpgraded;
		context.others[nIdx].bIsMotorUpgraded = bIsMotorUpgraded;
		context.others[nIdx].bAreRimsUpgraded = bAreRimsUpgraded;
		context.others[nIdx].bAreWingsUpgraded = bAreWingsUpgraded;
		context.others[nIdx].sName = sName;
	}

	public void SendRcpMsgReady(int nPlayerId)
	{
		GameContext.NetDebugLog = "SendRcpMsgReady";
		networkView.RPC("OnRcpMsgReady", RPCMode.OthersBuffered, new object[]
		{
			nPlayerId
		});
	}

	[RPC]
	private void OnRcpMsgReady(int nPlayerId)
	{
		GameContext context = GameSingleton.Instance.context;
		// Uses the same id-to-slot mapping as OnRcpMsgCarInfos. The ready flag is only ever set
		// here, never cleared.
		int nIdx = nPlayerId;
		if (nPlayerId > context.nNetPlayerId)
		{
			nIdx--;
		}
		GameContext.NetDebugLog = "OnRcpMsgReady nPlayerId " + nPlayerId + " nIdx = " + nIdx;
		if (context.others == null || nIdx < 0 || nIdx >= context.others.Length)
		{
			return;
		}
		context.others[nIdx].bIsReady = true;
	}

	public void SendRcpMsgNetVehicle(int nPlayerId, NetworkViewID viewId)
	{
		GameContext.NetDebugLog = "OnRcpMsgNetVehicle nPlayerId " + nPlayerId + " viewId " + viewId.ToString();
		// AllBuffered makes the sender run the handler as well, which attaches the NetVehicle to
		// its own car.
		networkView.RPC("OnRcpMsgNetVehicle", RPCMode.AllBuffered, new object[]
		{
			nPlayerId,
			viewId
		});
	}

	[RPC]
	private void OnRcpMsgNetVehicle(int nPlayerId, NetworkViewID viewId)
	{
		GameContext context = GameSingleton.Instance.context;
		GameObject prefab = (GameObject)Resources.Load("Network/NetVehicle", typeof(GameObject));
		// netVehicleObj still equals prefab until an instance is created, and the check before the
		// viewID assignment uses that as its "nothing attached" test.
		GameObject netVehicleObj = prefab;
		GameContext.NetDebugLog = "OnRcpMsgNetVehicle nPlayerId " + nPlayerId + " viewId " + viewId.ToString() + " test with me : " + context.nNetPlayerId;
		if (nPlayerId == context.nNetPlayerId)
		{
			GameContext.NetDebugLog = "It s me !";
			GameObject playerObj = GameSingleton.Instance.gameState.playerObj;
			if (playerObj != null)
			{
				Transform playerTransform = playerObj.transform;
				// The local car keeps its existing rigidbody, and m_bUpdateRigidbody is false;
				// remote ghosts get true below.
				netVehicleObj = (GameObject)GameObject.Instantiate(netVehicleObj, playerTransform.localPosition, playerTransform.localRotation);
				netVehicleObj.transform.parent = playerTransform;
				NetworkCar networkCar = netVehicleObj.GetComponent<NetworkCar>();
				if (networkCar != null)
				{
					networkCar.m_Rigidbody = playerObj.rigidbody;
					networkCar.m_bUpdateRigidbody = false;
					GameContext.NetDebugLog = "OK";
				}
			}
		}
		else
		{
			GameContext.NetDebugLog = "It s other !";
			// A remote car is found by matching each Ghost-tagged object's
			// NetVehicleNumber.nNumPlayerId against the sender id.
			GameObject[] ghostArray = GameObject.FindGameObjectsWithTag("Ghost");
			if (ghostArray != null)
			{
				for (int i = 0; i < ghostArray.Length; i++)
				{
					GameObject ghostObj = ghostArray[i];
					int nGhostId = ghostObj.GetComponent<NetVehicleNumber>().nNumPlayerId;
					GameContext.NetDebugLog = GameContext.NetDebugLog + "Test nId " + nGhostId;
					if (nGhostId == nPlayerId)
					{
						Transform ghostTransform = ghostObj.transform;
						netVehicleObj = (GameObject)GameObject.Instantiate(netVehicleObj, ghostTransform.localPosition, ghostTransform.localRotation);
						netVehicleObj.transform.parent = ghostTransform;
						NetworkCar networkCar = netVehicleObj.GetComponent<NetworkCar>();
						if (networkCar != null)
						{
							// Ghosts have no rigidbody of their own, so one is added here, without
							// gravity and with mass 1000 and angular drag 3. The local player's
							// rigidbody is also passed in.
							networkCar.m_Rigidbody = ghostObj.AddComponent<Rigidbody>();
							networkCar.m_playerRigidbody = GameSingleton.Instance.gameState.playerObj.rigidbody;
							networkCar.m_Rigidbody.useGravity = false;
							networkCar.m_Rigidbody.mass = 1000f;
							networkCar.m_Rigidbody.angularDrag = 3f;
							networkCar.m_bUpdateRigidbody = true;
							GameContext.NetDebugLog = "Found nId " + nGhostId + " OK";
						}
						// The box collider is swapped for a capsule along the Z axis (direction
						// 2). A 2 x 1 x 4 box gives radius 1, height 4.5 and center y 1.01, so the
						// capsule's lowest point sits 0.01 above the ghost's origin.
						BoxCollider boxCollider = ghostObj.GetComponent<BoxCollider>();
						if (boxCollider != null)
						{
							CapsuleCollider capsuleCollider = ghostObj.AddComponent<CapsuleCollider>();
							capsuleCollider.direction = 2;
							capsuleCollider.radius = boxCollider.size.x * 0.5f;
							capsuleCollider.height = boxCollider.size.z + 0.5f;
							Vector3 center = capsuleCollider.center;
							center.y = capsuleCollider.radius + 0.01f;
							capsuleCollider.center = center;
							Destroy(boxCollider);
						}
						// Only the first ghost that matches is used.
						break;
					}
				}
			}
		}
		// Without a player object or a matching ghost, no instance exists and no view id is
		// assigned.
		if (netVehicleObj == prefab)
		{
			return;
		}
		// Giving the instance the sender's NetworkViewID links it to that peer's network view.
		netVehicleObj.networkView.viewID = viewId;
		GameContext.NetDebugLog = "Affect viewId " + viewId.ToString();
	}

	public void SendRcpMsgFinishLine(int nPlayerId)
	{
		GameContext.NetDebugLog = "SendRcpMsgFinishLine nPlayerId " + nPlayerId;
		networkView.RPC("OnRcpMsgFinishLine", RPCMode.AllBuffered, new object[]
		{
			nPlayerId
		});
	}

	[RPC]
	private void OnRcpMsgFinishLine(int nPlayerId)
	{
		// Only the server acts on this, and AllBuffered means it also hears its own player's
		// finish. It calls the one-argument Racing_OnFinishLine, while clients get times through
		// OnRcpMsgEndGame.
		if (Network.isServer)
		{
			GameState gameState = GameSingleton.Instance.gameState;
			if (gameState != null)
			{
				GameContext.NetDebugLog = "OnRcpMsgFinishLine nPlayerId " + nPlayerId;
				gameState.Racing_OnFinishLine(nPlayerId);
			}
		}
	}

	public void SendRcpMsgEndGame(string sRankData)
	{
		GameContext.NetDebugLog = "SendRcpMsgEndGame sRankData " + sRankData;
		// sRankData is expected to look like "id#time#id#time".
		networkView.RPC("OnRcpMsgEndGame", RPCMode.OthersBuffered, new object[]
		{
			sRankData
		});
	}

	[RPC]
	private void OnRcpMsgEndGame(string sRankData)
	{
		GameState gameState = GameSingleton.Instance.gameState;
		if (gameState != null)
		{
			GameContext.NetDebugLog = "OnRcpMsgEndGame sRankData " + sRankData;
			string[] rankDataArray = sRankData.Split('#');
			// Integer division drops an odd trailing field. For "3#12.5#1#13.0#" the split gives 5
			// fields, which makes 2 entries, and the empty tail is ignored.
			int nRankCount = rankDataArray.Length / 2;
			for (int i = 0; i < nRankCount; i++)
			{
				uint nPlayerId = Convert.ToUInt32(rankDataArray[i * 2]);
				// Invariant culture keeps '.' as the decimal separator whatever the local locale
				// is.
				float fTime = (float)Convert.ToDouble(rankDataArray[i * 2 + 1], CultureInfo.InvariantCulture);
				// the server sends player ids; here 0 is the own car and others[idx] is car idx+1
				int nId = (int)nPlayerId, nOwnId = GameSingleton.Instance.context.nNetPlayerId;
				gameState.Racing_OnFinishLine((nId == nOwnId) ? 0 : ((nId > nOwnId) ? nId : nId + 1), fTime);
			}
		}
	}

	public void SendRcpMsgScore(int nScore)
	{
		GameContext.NetDebugLog = "SendRcpMsgScore";
		networkView.RPC("OnRcpMsgScore", RPCMode.OthersBuffered, new object[]
		{
			nScore,
		});
	}

	[RPC]
	private void OnRcpMsgScore(int nScore)
	{
		GameContext context = GameSingleton.Instance.context;
		if (context != null && context.others != null && context.others.Length > 0)
		{
			// Whichever peer sent it, the score always goes into slot 0.
			context.others[0].nScore = nScore;
		}
	}

	public void SendRcpMsgEndConflict(EndScoreData data)
	{
		// Builds "value#score#" for each EndScoreType entry, leaving a trailing '#'.
		// OnRcpMsgEndConflict reads values at even indexes and scores at odd ones.
		string sDataText = string.Empty;
		for (int i = 0; i < (int)EndScoreType.Count; i++)
		{
			sDataText += data.m_data[i].fValue.ToString(CultureInfo.InvariantCulture);
			sDataText += "#";
			sDataText += data.m_data[i].nScore.ToString();
			sDataText += "#";
		}
		GameContext.NetDebugLog = "SendRcpMsgEndConflict sDataText " + sDataText;
		networkView.RPC("OnRcpMsgEndConflict", RPCMode.OthersBuffered, new object[]
		{
			sDataText,
		});
	}

	[RPC]
	private void OnRcpMsgEndConflict(string sDataText)
	{
		GameContext context = GameSingleton.Instance.context;
		if (context != null)
		{
			string[] dataArray = sDataText.Split('#');
			// Text with fewer than 14 fields is ignored, and any earlier otherScoreData is kept.
			if (dataArray.Length < 14)
			{
				return;
			}
			// A fresh EndScoreData replaces the previous one. ComputeTotalScore runs only after
			// every entry has been filled.
			context.otherScoreData = new EndScoreData();
			for (int i = 0; i < (int)EndScoreType.Count; i++)
			{
				context.otherScoreData.m_data[i].fValue = (float)Convert.ToDouble(dataArray[i * 2], CultureInfo.InvariantCulture);
				context.otherScoreData.m_data[i].nScore = (int)Convert.ToUInt32(dataArray[i * 2 + 1]);
				GameContext.NetDebugLog = "OnRcpMsgEndConflict i " + i + " value " + context.otherScoreData.m_data[i].fValue + " score " + context.otherScoreData.m_data[i].nScore;
			}
			context.otherScoreData.ComputeTotalScore();
		}
	}

	public void SendRcpMsgPause(bool bPause)
	{
		GameContext.NetDebugLog = "SendRcpMsgPause " + bPause;
		networkView.RPC("OnRcpMsgPause", RPCMode.OthersBuffered, new object[]
		{
			bPause
		});
	}

	[RPC]
	private void OnRcpMsgPause(bool bPause)
	{
		GameState gameState = GameSingleton.Instance.gameState;
		if (bPause)
		{
			// The HUD is used without a null check on gameState.
			gameState.hud.Pause(true);
			return;
		}
		gameState.hud.UnPause(true);
	}

	public void SendRcpMsgRestart(int nConflict)
	{
		GameContext.NetDebugLog = "SendRcpMsgRestart";
		networkView.RPC("OnRcpMsgRestart", RPCMode.OthersBuffered, new object[]
		{
			nConflict
		});
	}

	[RPC]
	private void OnRcpMsgRestart(int nConflict)
	{
		GameContext.NetDebugLog = "OnRcpMsgRestart";
		GameContext context = GameSingleton.Instance.context;
		GameState gameState = GameSingleton.Instance.gameState;
		GameConfig config = GameSingleton.Instance.config;
		// An out-of-range conflict index leaves the current selection and game untouched.
		if (config.conflictToTrackArray == null || nConflict < 0 || nConflict >= config.conflictToTrackArray.Length)
		{
			return;
		}
		context.selectedConflict = nConflict;
		// The race is taken from the config's conflict-to-track table, so the receiver selects the
		// same track as the sender. The pause-by-other flag is cleared before the HUD restarts.
		context.selectedRace = config.conflictToTrackArray[nConflict];
		context.m_bIsGamePausedByOther = false;
		gameState.hud.Restart();
	}

	public void SendRcpMsgMainMenu()
	{
		GameContext.NetDebugLog = "SendRcpMsgMainMenu";
		// The RPC takes no arguments, so an empty array is sent.
		networkView.RPC("OnRcpMsgMainMenu", RPCMode.OthersBuffered, new object[0]);
	}

	[RPC]
	private void OnRcpMsgMainMenu()
	{
		GameContext.NetDebugLog = "OnRcpMsgMainMenu";
		GameState gameState = GameSingleton.Instance.gameState;
		gameState.hud.BackToMenu();        
	}    
}
