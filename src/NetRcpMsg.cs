using System;
using System.Globalization;
using UnityEngine;

public class NetRcpMsg : MonoBehaviour
{
	public void SendRcpMsgCarInfos(int nPlayerId, int nCarId, int nBrakeLightsId, int nStickerId, bool bIsBodyUpgraded, bool bIsMotorUpgraded, bool bAreRimsUpgraded, bool bAreWingsUpgraded, string sName)
	{
		GameContext.NetDebugLog = "SendRcpMsgCarInfos " + nCarId;
		base.networkView.RPC("OnRcpMsgCarInfos", RPCMode.OthersBuffered, new object[]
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
		int num = nPlayerId;
		if (nPlayerId > context.nNetPlayerId)
		{
			num--;
		}
		GameContext.NetDebugLog = "OnRcpMsgCarInfos nPlayerId " + nPlayerId + " nIdx = " + num;
		if (context.others == null || num < 0 || num >= context.others.Length)
		{
			return;
		}
		context.others[num].nId = nPlayerId;
		context.others[num].nCarId = nCarId;
		context.others[num].nBrakeLightsId = nBrakeLightsId;
		context.others[num].nStickerId = nStickerId;
		context.others[num].bIsBodyUpgraded = bIsBodyUpgraded;
		context.others[num].bIsMotorUpgraded = bIsMotorUpgraded;
		context.others[num].bAreRimsUpgraded = bAreRimsUpgraded;
		context.others[num].bAreWingsUpgraded = bAreWingsUpgraded;
		context.others[num].sName = sName;
	}

	public void SendRcpMsgReady(int nPlayerId)
	{
		GameContext.NetDebugLog = "SendRcpMsgReady";
		base.networkView.RPC("OnRcpMsgReady", RPCMode.OthersBuffered, new object[]
		{
			nPlayerId
		});
	}

	[RPC]
	private void OnRcpMsgReady(int nPlayerId)
	{
		GameContext context = GameSingleton.Instance.context;
		int num = nPlayerId;
		if (nPlayerId > context.nNetPlayerId)
		{
			num--;
		}
		GameContext.NetDebugLog = "OnRcpMsgReady nPlayerId " + nPlayerId + " nIdx = " + num;
		if (context.others == null || num < 0 || num >= context.others.Length)
		{
			return;
		}
		context.others[num].bIsReady = true;
	}

	public void SendRcpMsgNetVehicle(int nPlayerId, NetworkViewID viewId)
	{
		GameContext.NetDebugLog = string.Concat(new object[]
		{
			"OnRcpMsgNetVehicle nPlayerId ",
			nPlayerId,
			" viewId ",
			viewId.ToString()
		});
		base.networkView.RPC("OnRcpMsgNetVehicle", RPCMode.AllBuffered, new object[]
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
		GameObject gameObject = prefab;
		GameContext.NetDebugLog = string.Concat(new object[]
		{
			"OnRcpMsgNetVehicle nPlayerId ",
			nPlayerId,
			" viewId ",
			viewId.ToString(),
			" test with me : ",
			context.nNetPlayerId
		});
		if (nPlayerId == context.nNetPlayerId)
		{
			GameContext.NetDebugLog = "It s me !";
			GameObject playerObj = GameSingleton.Instance.gameState.playerObj;
			if (playerObj != null)
			{
				Transform transform = playerObj.transform;
				gameObject = (GameObject)GameObject.Instantiate(gameObject, transform.localPosition, transform.localRotation);
				gameObject.transform.parent = transform;
				NetworkCar networkCar = gameObject.GetComponent<NetworkCar>();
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
			GameObject[] array = GameObject.FindGameObjectsWithTag("Ghost");
			if (array != null)
			{
				GameObject[] array2 = array;
				for (int i = 0; i < array2.Length; i++)
				{
					GameObject gameObject2 = array2[i];
					int num = gameObject2.GetComponent<NetVehicleNumber>().nNumPlayerId;
					GameContext.NetDebugLog = GameContext.NetDebugLog + "Test nId " + num;
					if (num == nPlayerId)
					{
						Transform transform2 = gameObject2.transform;
						gameObject = (GameObject)GameObject.Instantiate(gameObject, transform2.localPosition, transform2.localRotation);
						gameObject.transform.parent = transform2;
						NetworkCar networkCar2 = gameObject.GetComponent<NetworkCar>();
						if (networkCar2 != null)
						{
							networkCar2.m_Rigidbody = gameObject2.AddComponent<Rigidbody>();
							networkCar2.m_playerRigidbody = GameSingleton.Instance.gameState.playerObj.rigidbody;
							networkCar2.m_Rigidbody.useGravity = false;
							networkCar2.m_Rigidbody.mass = 1000f;
							networkCar2.m_Rigidbody.angularDrag = 3f;
							networkCar2.m_bUpdateRigidbody = true;
							GameContext.NetDebugLog = "Found nId " + num + " OK";
						}
						BoxCollider boxCollider = gameObject2.GetComponent<BoxCollider>();
						if (boxCollider != null)
						{
							CapsuleCollider capsuleCollider = gameObject2.AddComponent<CapsuleCollider>();
							capsuleCollider.direction = 2;
							capsuleCollider.radius = boxCollider.size.x * 0.5f;
							capsuleCollider.height = boxCollider.size.z + 0.5f;
							Vector3 center = capsuleCollider.center;
							center.y = capsuleCollider.radius + 0.01f;
							capsuleCollider.center = center;
							UnityEngine.Object.Destroy(boxCollider);
						}
						break;
					}
				}
			}
		}
		if (gameObject == prefab)
		{
			return;
		}
		gameObject.networkView.viewID = viewId;
		GameContext.NetDebugLog = "Affect viewId " + viewId.ToString();
	}

	public void SendRcpMsgFinishLine(int nPlayerId)
	{
		GameContext.NetDebugLog = "SendRcpMsgFinishLine nPlayerId " + nPlayerId;
		base.networkView.RPC("OnRcpMsgFinishLine", RPCMode.AllBuffered, new object[]
		{
			nPlayerId
		});
	}

	[RPC]
	private void OnRcpMsgFinishLine(int nPlayerId)
	{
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
		base.networkView.RPC("OnRcpMsgEndGame", RPCMode.OthersBuffered, new object[]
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
			string[] array = sRankData.Split(new char[]
			{
				'#'
			});
			int num = array.Length / 2;
			for (int i = 0; i < num; i++)
			{
				uint num2 = Convert.ToUInt32(array[i * 2]);
				float num3 = (float)Convert.ToDouble(array[i * 2 + 1], CultureInfo.InvariantCulture);
				// the server sends player ids; here 0 is the own car and others[idx] is car idx+1
				int nId = (int)num2, nOwnId = GameSingleton.Instance.context.nNetPlayerId;
				gameState.Racing_OnFinishLine((nId == nOwnId) ? 0 : ((nId > nOwnId) ? nId : nId + 1), num3);
			}
		}
	}

	public void SendRcpMsgScore(int nScore)
	{
		GameContext.NetDebugLog = "SendRcpMsgScore";
		base.networkView.RPC("OnRcpMsgScore", RPCMode.OthersBuffered, new object[]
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
			context.others[0].nScore = nScore;
		}
	}

	public void SendRcpMsgEndConflict(EndScoreData data)
	{
		string text = string.Empty;
		for (int i = 0; i < 7; i++)
		{
			text += data.m_data[i].fValue.ToString(CultureInfo.InvariantCulture);
			text += "#";
			text += data.m_data[i].nScore.ToString();
			text += "#";
		}
		GameContext.NetDebugLog = "SendRcpMsgEndConflict sDataText " + text;
		base.networkView.RPC("OnRcpMsgEndConflict", RPCMode.OthersBuffered, new object[]
		{
			text,
		});
	}

	[RPC]
	private void OnRcpMsgEndConflict(string sDataText)
	{
		GameContext context = GameSingleton.Instance.context;
		if (context != null)
		{
			string[] array = sDataText.Split(new char[]
			{
				'#'
			});
			if (array.Length < 14)
			{
				return;
			}
			context.otherScoreData = new EndScoreData();
			for (int i = 0; i < 7; i++)
			{
				context.otherScoreData.m_data[i].fValue = (float)Convert.ToDouble(array[i * 2], CultureInfo.InvariantCulture);
				context.otherScoreData.m_data[i].nScore = (int)Convert.ToUInt32(array[i * 2 + 1]);
				GameContext.NetDebugLog = "OnRcpMsgEndConflict i " + i + " value " + context.otherScoreData.m_data[i].fValue + " score " + context.otherScoreData.m_data[i].nScore;
			}
			context.otherScoreData.ComputeTotalScore();
		}
	}

	public void SendRcpMsgPause(bool bPause)
	{
		GameContext.NetDebugLog = "SendRcpMsgPause " + bPause;
		base.networkView.RPC("OnRcpMsgPause", RPCMode.OthersBuffered, new object[]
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
			gameState.hud.Pause(true);
			return;
		}
		gameState.hud.UnPause(true);
	}

	public void SendRcpMsgRestart(int nConflict)
	{
		GameContext.NetDebugLog = "SendRcpMsgRestart";
		base.networkView.RPC("OnRcpMsgRestart", RPCMode.OthersBuffered, new object[]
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
		if (config.conflictToTrackArray == null || nConflict < 0 || nConflict >= config.conflictToTrackArray.Length)
		{
			return;
		}
		context.selectedConflict = nConflict;
		context.selectedRace = config.conflictToTrackArray[nConflict];
		context.m_bIsGamePausedByOther = false;
		gameState.hud.Restart();
	}

	public void SendRcpMsgMainMenu()
	{
		GameContext.NetDebugLog = "SendRcpMsgMainMenu";
		base.networkView.RPC("OnRcpMsgMainMenu", RPCMode.OthersBuffered, new object[0]);
	}

	[RPC]
	private void OnRcpMsgMainMenu()
	{
		GameContext.NetDebugLog = "OnRcpMsgMainMenu";
		GameState gameState = GameSingleton.Instance.gameState;
		gameState.hud.BackToMenu();        
	}    
}
