/*
 * Finds a host on the local network for Unity networking. The host starts a Unity server and,
 * unless local-connect is set, a background thread broadcasts its IP as ASCII over UDP every 100
 * ms. A joining client's background thread listens on the same UDP port and stores the received
 * text in server_name. Update then calls Network.Connect with that name on the main thread and
 * closes the UDP client. Both loops end once connected is set or AbordConnection is called, and
 * the Unity disconnect callbacks restart hosting or joining.
 */
using UnityEngine;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System;

public class UDPConnection : MonoBehaviour
{
	private UdpClient server;
    private UdpClient client;
    private IPEndPoint receivePoint;
    private bool youServer = false;
    private bool connected = false;
	
    private string port = "6767";
    private int listenPort = 25001;
    private string ip = "0.0.0.0";
	private string ip_broadcast = "255.255.255.255";
    private string server_name =string.Empty;
	
	/// <summary>
	/// Stop flag shared with the worker threads. It starts true and is cleared by Host and Join.
	/// </summary>
	private bool m_bAbordConnection = true;
	
	void Update()
    {
        if (client!=null)
        {
            // Connect returns true only for a non-host that has received a name; the name is then
            // cleared.
            if (Connect())
            {
				server_name=string.Empty;
                client.Close();
            }
        }
    }
	
	void OnDestroy()
	{
		Disconnect();
	}
	
	public void AbordConnection()
	{
		m_bAbordConnection = true;
	}
	
	public void Host()
    {
        if (!youServer)
        {
            youServer = true;
			
			m_bAbordConnection = false;

			// Allows one incoming connection, or three in multi-client mode.
			int nMaxConnections = GameContext.NET_USE_MULTICLIENTS ? 3: 1;			
			Network.InitializeServer(nMaxConnections, listenPort, false);
			
			GameContext.NetDebugLog = "InitializeServer nMaxConnections "+nMaxConnections+" listenPort "+listenPort+" Local ? "+GameContext.NET_USE_LOCALCONNECT; 		

			if(!GameContext.NET_USE_LOCALCONNECT)
			{
				string serverName = Network.player.ipAddress;
				ip = serverName;
				
	            if(client!=null)
	            {
	                client.Close();
	            }
				
	            // The broadcast socket binds the same UDP port that clients listen on.
	            server = new UdpClient(Convert.ToInt32(port));
	            Thread thread = new Thread(new ThreadStart(start_server));
				
				GameContext.NetDebugLog = "start Server thread";
	            thread.Start();
			}
        }
    }

    public void Join()
    {
		m_bAbordConnection = false;
		
		if(GameContext.NET_USE_LOCALCONNECT)
		{
			string serverName = Network.player.ipAddress;
			GameContext.NetDebugLog = "Direct Connection " + serverName;
			Network.Connect(serverName, listenPort);
		}
		else 
		{
			GameContext.NetDebugLog = "Start UDP Connection";
	        LoadClient();	
		}
    }
    public void Disconnect()
    {
		AbordConnection();
		
        Network.Disconnect();
		
        youServer = false;
        connected = false;
		
        if(server!=null)
        {
            server.Close();
        }
		
        if(client!=null)
        {
            client.Close();	
        }
    }

    //Client Functions
    private void LoadClient()
    {
        client = new UdpClient(Convert.ToInt32(port));
        receivePoint = new IPEndPoint(IPAddress.Parse(ip), Convert.ToInt32(port));
		
        Thread thread = new Thread(new ThreadStart(start_client));
		
			GameContext.NetDebugLog = "start Client thread";
        thread.Start();
    }


    private void start_client()
    {
		try{
			
			// Each pass blocks in Receive. server_name is read by Update on the main thread as
			// soon as it is set.
			while (!connected && !m_bAbordConnection)
	        {	
				byte[] data = client.Receive(ref receivePoint);
	            ASCIIEncoding encoding = new ASCIIEncoding();
	
	            server_name=encoding.GetString(data);
	        }
		}
		catch
		{
		}
    }

    public void start_server()
    {  
		
		try
		{			
			while (!connected && !m_bAbordConnection)
	        {
	            ASCIIEncoding encoding = new ASCIIEncoding();
	            string message = ip;
				Debug.Log("Message : "+message);
				
	            byte[] data = encoding.GetBytes(message);
				
	            // Sends to the broadcast address, so any client on the subnet listening on the
	            // port gets the host's address.
	            server.Send(data, data.Length, ip_broadcast, Convert.ToInt32(port));
				
	            Thread.Sleep(100);
	        }
		}
		catch
		{			
		}
		
    }

    bool Connect()
    {
        if (!youServer)
        {
            if (server_name!=string.Empty)
            {
				GameContext.NetDebugLog = "Network.Connect "+server_name+" : "+listenPort;
				
				Network.Connect(server_name, listenPort);
				return true;
			}
        }
		
		return false;
    }

    void OnConnectedToServer()
    {
		GameContext.NetDebugLog = "Connected to server !";
        connected = true;
    }
	
	void OnPlayerConnected(NetworkPlayer player)
	{
		GameContext.NetDebugLog = "Player " + player.ToString() + " connected from " + player.ipAddress + ":" + player.port;
		// In single-client mode, the first player to join ends the broadcast loop.
		if(!GameContext.NET_USE_MULTICLIENTS)
		{
			connected = true;
		}
	}
	
	void OnDisconnectedFromServer(NetworkDisconnection info)
	{	
		connected = false;
		// A host that loses its session starts hosting again. A client that lost its connection
		// retries Join, while a normal disconnect only logs.
		if(Network.isServer)
		{
			Host();
		}
		else
		{
			if(info == NetworkDisconnection.LostConnection)
			{
				Join();
			}
			else
			{
				GameContext.NetDebugLog = "Successfully diconnected from the server";
			}
		}		
	}

    void OnGUI()
    {
		if(GameContext.NET_USE_DEBUG_LOG)
		{
	        GUI.color = Color.white;
	        if (client!=null)
	        {
	            //Player looking for server
	            GUI.Label(new Rect(Screen.width - 300, 0, 300, 30), "Client search server_name '" + server_name+ "' connected = "+connected);
	        }
	
	        if (server!=null)
	        {
	            //Player is waiting for other players
	            GUI.Label(new Rect(Screen.width - 300, 0, 300, 30), "Server waiting  connected = "+connected);
	        }	
		}
    }
}
