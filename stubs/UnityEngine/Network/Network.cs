// Stand-in for UnityEngine's legacy Network class (the real engine is not available here): TCP on 127.0.0.1 only; clients talk to the server, which relays and buffers.
// Network.time is one clock for all the peers: the server's, which a client takes when it joins. As Unity players all run at
// once, connected peers run their frames in step: a peer starts a frame once the others have run up to its time (each tells
// its time at the end of a frame), and a player waiting for a typed command runs the frames the others have run (Runtime.Follow).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public static class Network
	{
		sealed class Conn
		{
			public TcpClient tcp;
			public Stream stream;
			public NetworkPlayer player;
			public int port;
			public bool closed, bye, rejected, ended;  // ended: the socket thread has read its last message
			public double time = double.NegativeInfinity;  // the peer's Network.time at the end of its last frame
		}

		public static float sendRate = 15f;
		public static bool isMessageQueueRunning = true;

		static NetworkPeerType s_Peer = NetworkPeerType.Disconnected;
		static int s_Index = -1, s_Port, s_MaxConnections, s_NextClient = 1, s_NextViewId = 1, s_LevelPrefix;
		static double s_TimeOffset, s_NextSend;
		static TcpListener s_Listener;
		static readonly List<Conn> s_Conns = new List<Conn>();
		static readonly List<NetPacket> s_Buffered = new List<NetPacket>();
		static readonly HashSet<int> s_Disabled = new HashSet<int>();
		static readonly Queue<Action> s_Queue = new Queue<Action>();  // filled by socket threads, run on the main thread

		public static NetworkPeerType peerType => s_Peer;
		public static bool isServer => s_Peer == NetworkPeerType.Server;
		public static bool isClient => s_Peer == NetworkPeerType.Client;
		public static NetworkPlayer player => new NetworkPlayer(s_Index);
		public static double time => Time.s_realtime + s_TimeOffset;
		public static NetworkPlayer[] connections
		{
			get
			{
				if (s_Peer == NetworkPeerType.Connecting) return new NetworkPlayer[0];
				return s_Conns.ConvertAll(c => c.player).ToArray();
			}
		}

		internal static int PortOf(int index)
		{
			if (index == s_Index) return s_Port;
			foreach (Conn c in s_Conns) if (c.player.index == index) return c.port;
			return 0;
		}

		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
		{
			if (s_Peer != NetworkPeerType.Disconnected)
			{
				Debug.LogError("Failed to initialize network interface: already connected");
				return NetworkConnectionError.AlreadyConnectedToAnotherServer;
			}
			var listener = new TcpListener(IPAddress.Loopback, listenPort);
			try { listener.Start(); }
			catch (SocketException e)
			{
				Debug.LogError("Failed to initialize network interface. Is the listen port already in use? " + e.Message);
				return NetworkConnectionError.CreateSocketOrThreadFailure;
			}
			s_Listener = listener;
			s_Peer = NetworkPeerType.Server;
			s_Index = 0; s_Port = listenPort; s_MaxConnections = connections; s_NextClient = 1; s_TimeOffset = 0;
			StartThread(() =>
			{
				try { while (true) { TcpClient tcp = listener.AcceptTcpClient(); tcp.NoDelay = true; Enqueue(() => Accept(listener, tcp)); } }
				catch (Exception) { }
			});
			Enqueue(() => Broadcast("OnServerInitialized"));
			return NetworkConnectionError.NoError;
		}

		public static NetworkConnectionError Connect(string IP, int remotePort)
		{
			if (s_Peer != NetworkPeerType.Disconnected)
			{
				Debug.LogError("Failed to connect: already connected");
				return NetworkConnectionError.AlreadyConnectedToAnotherServer;
			}
			if (IP != "127.0.0.1" && IP != "localhost")
			{
				Debug.LogError("Network.Connect to " + IP + " refused: this stand-in only reaches 127.0.0.1");
				Enqueue(() => Broadcast("OnFailedToConnect", NetworkConnectionError.ConnectionFailed));
				return NetworkConnectionError.ConnectionFailed;
			}
			var conn = new Conn { player = new NetworkPlayer(0), port = remotePort };
			s_Conns.Add(conn);
			s_Peer = NetworkPeerType.Connecting;
			StartThread(() =>
			{
				var tcp = new TcpClient { NoDelay = true };  // small messages go at once: the peers keep step frame by frame
				try { tcp.Connect(IPAddress.Loopback, remotePort); }
				catch (Exception) { Enqueue(() => Lost(conn)); return; }
				lock (conn)
				{
					if (conn.closed) { tcp.Close(); return; }
					conn.tcp = tcp; conn.stream = tcp.GetStream();
				}
				ReadLoop(conn);
			});
			return NetworkConnectionError.NoError;
		}

		public static void Disconnect() { Disconnect(200); }
		public static void Disconnect(int timeout)
		{
			if (s_Peer == NetworkPeerType.Disconnected) return;
			bool connected = s_Peer != NetworkPeerType.Connecting;
			byte[] bye = new NetPacket { type = NetPacket.Bye, sender = s_Index }.Encode();
			foreach (Conn c in s_Conns) { Send(c, bye); Close(c); }
			s_Conns.Clear();
			s_Buffered.Clear();
			if (s_Listener != null) { s_Listener.Stop(); s_Listener = null; }
			s_Peer = NetworkPeerType.Disconnected;
			s_Index = -1;
			if (connected) Enqueue(() => Broadcast("OnDisconnectedFromServer", NetworkDisconnection.Disconnected));
		}

		public static void SetLevelPrefix(int prefix) { s_LevelPrefix = prefix; }
		public static void SetSendingEnabled(int group, bool enabled) { if (enabled) s_Disabled.Remove(group); else s_Disabled.Add(group); }
		public static NetworkViewID AllocateViewID() => new NetworkViewID(s_NextViewId++, s_Index, false);
		public static void RemoveRPCsInGroup(int group) { s_Buffered.RemoveAll(p => p.group == group); }

		// --- sending ---

		internal static void SendRpc(NetworkView view, string name, RPCMode mode, int target, object[] args)
		{
			if (s_Peer != NetworkPeerType.Server && s_Peer != NetworkPeerType.Client)
			{
				Debug.LogError("Can't send RPC function since no connection was started");
				return;
			}
			var p = new NetPacket { type = NetPacket.Rpc, sender = s_Index, timestamp = time, view = view.viewID, group = view.group,
				prefix = s_LevelPrefix, mode = (byte)mode, target = target, name = name, args = args ?? new object[0] };
			try { p.Encode(); }
			catch (ArgumentException e) { Debug.LogError(e.Message); return; }
			if (target != s_Index && !s_Disabled.Contains(view.group)) Route(p, null);
			if (target == s_Index || (target < 0 && (mode == RPCMode.All || mode == RPCMode.AllBuffered || (mode == RPCMode.Server && isServer))))
				Invoke(view, p);
		}

		// From a client everything goes to the server; the server sends to a target, or to every client but the one it came from.
		static void Route(NetPacket p, Conn from)
		{
			if (s_Peer == NetworkPeerType.Client) { if (from == null) Send(s_Conns[0], p.raw); return; }
			if (s_Peer != NetworkPeerType.Server) return;
			if (p.target >= 0) { foreach (Conn c in s_Conns) if (c.player.index == p.target) Send(c, p.raw); return; }
			if (p.type == NetPacket.Rpc && p.mode == (byte)RPCMode.Server) return;
			foreach (Conn c in s_Conns) if (c != from) Send(c, p.raw);
			if (p.type == NetPacket.Rpc && (p.mode == (byte)RPCMode.OthersBuffered || p.mode == (byte)RPCMode.AllBuffered)) s_Buffered.Add(p);
		}

		static void Send(Conn c, byte[] raw)
		{
			if (c.closed || c.stream == null) return;
			byte[] buf = new byte[raw.Length + 4];
			BitConverter.TryWriteBytes(new Span<byte>(buf, 0, 4), raw.Length);
			Buffer.BlockCopy(raw, 0, buf, 4, raw.Length);
			try { c.stream.Write(buf, 0, buf.Length); }
			catch (Exception) { }  // the reader thread reports the loss
		}

		// Called on the owner every 1/sendRate seconds: observed scripts write their state, which goes to the others.
		static void SendStates()
		{
			double now = Time.realtimeSinceStartup;
			if (now + 1e-4 < s_NextSend) return;
			s_NextSend = now + 1.0 / Math.Max(sendRate, 0.01f);
			foreach (NetworkView v in Object.FindObjectsOfType(typeof(NetworkView)))
			{
				if (!v.enabled || v.stateSynchronization == NetworkStateSynchronization.Off || !(v.observed is MonoBehaviour mb)
					|| !v.isMine || s_Disabled.Contains(v.group)) continue;
				MethodInfo m = FindMethod(mb.GetType(), "OnSerializeNetworkView");
				if (m == null) continue;
				var p = new NetPacket { type = NetPacket.State, sender = s_Index, timestamp = time, view = v.viewID, group = v.group, prefix = s_LevelPrefix };
				var stream = new BitStream();
				Call(mb, m, new object[] { stream, new NetworkMessageInfo(p.timestamp, player, v) }, null);
				p.data = stream.ToArray();
				if (p.data.Length == 0) continue;
				p.Encode();
				Route(p, null);
			}
		}

		// --- receiving (socket threads) ---

		static void StartThread(ThreadStart body) { new Thread(body) { IsBackground = true }.Start(); }
		static void Enqueue(Action a) { lock (s_Queue) s_Queue.Enqueue(a); }

		static void ReadLoop(Conn c)
		{
			try
			{
				var r = new BinaryReader(c.stream);
				while (true)
				{
					int n = r.ReadInt32();
					byte[] raw = r.ReadBytes(n);
					if (raw.Length < n) break;
					NetPacket p = NetPacket.Decode(raw);
					if (p.type != NetPacket.Tick) Enqueue(() => Receive(c, p));
					else lock (s_Queue) { c.time = p.timestamp; Monitor.PulseAll(s_Queue); }
				}
			}
			catch (Exception) { }
			lock (s_Queue) { c.ended = true; Monitor.PulseAll(s_Queue); }
			Enqueue(() => Lost(c));
		}

		static void Close(Conn c)
		{
			lock (c)
			{
				c.closed = true;
				try { c.tcp?.Close(); } catch (Exception) { }
			}
		}

		// --- main thread ---

		// The frame loop calls this once per frame before Update.
		internal static void Update_Internal()
		{
			while (isMessageQueueRunning)
			{
				Action a;
				lock (s_Queue) { if (s_Queue.Count == 0) break; a = s_Queue.Dequeue(); }
				a();
			}
			if (Connected) SendStates();
		}

		static bool Connected => s_Peer == NetworkPeerType.Server || s_Peer == NetworkPeerType.Client;
		static bool InStep(Conn c) => !c.closed && !c.ended;

		// The frame loop calls this before a frame: it waits until the others have finished the frame this peer last ran.
		internal static void KeepStep_Internal()
		{
			lock (s_Queue)
				while (Connected && s_Conns.Exists(c => InStep(c) && c.time < time - 1e-3)) Monitor.Wait(s_Queue);
		}

		// The frame loop calls this at the end of a frame: this peer's time goes to the others.
		internal static void EndFrame_Internal()
		{
			if (!Connected) return;
			byte[] tick = new NetPacket { type = NetPacket.Tick, sender = s_Index, timestamp = time }.Encode();
			foreach (Conn c in s_Conns) Send(c, tick);
		}

		// True when this peer, while its player waits for a typed command, has frames to run: another peer has run past its
		// time, or, with no peer to keep step with, a message waits (a player joining or leaving).
		internal static bool Behind_Internal
		{
			get
			{
				lock (s_Queue)
				{
					if (Connected && s_Conns.Exists(InStep)) return s_Conns.Exists(c => InStep(c) && c.time > time + 1e-3);
					return s_Peer != NetworkPeerType.Disconnected && isMessageQueueRunning && s_Queue.Count > 0;
				}
			}
		}

		// For Runtime.Reset (tests): drop any connection and start again from a fresh state.
		internal static void Reset_Internal()
		{
			Disconnect();
			lock (s_Queue) s_Queue.Clear();
			isMessageQueueRunning = true;
			s_Disabled.Clear();
			s_LevelPrefix = 0; s_NextViewId = 1; s_TimeOffset = s_NextSend = 0;
		}

		static void Accept(TcpListener listener, TcpClient tcp)
		{
			if (listener != s_Listener) { tcp.Close(); return; }
			var c = new Conn { tcp = tcp, stream = tcp.GetStream(), port = ((IPEndPoint)tcp.Client.RemoteEndPoint).Port };
			if (s_Conns.Count >= s_MaxConnections)
			{
				Send(c, new NetPacket { type = NetPacket.Reject }.Encode());
				Close(c);
				return;
			}
			c.player = new NetworkPlayer(s_NextClient++);
			s_Conns.Add(c);
			Send(c, new NetPacket { type = NetPacket.Hello, target = c.player.index, timestamp = time }.Encode());
			foreach (NetPacket b in s_Buffered) Send(c, b.raw);
			StartThread(() => ReadLoop(c));
			Broadcast("OnPlayerConnected", c.player);
		}

		static void Lost(Conn c)
		{
			if (c.closed) return;
			Close(c);
			s_Conns.Remove(c);
			if (s_Peer == NetworkPeerType.Server) { Broadcast("OnPlayerDisconnected", c.player); return; }
			NetworkPeerType was = s_Peer;
			s_Peer = NetworkPeerType.Disconnected;
			s_Index = -1;
			if (was == NetworkPeerType.Connecting)
				Broadcast("OnFailedToConnect", c.rejected ? NetworkConnectionError.TooManyConnectedPlayers : NetworkConnectionError.ConnectionFailed);
			else
				Broadcast("OnDisconnectedFromServer", c.bye ? NetworkDisconnection.Disconnected : NetworkDisconnection.LostConnection);
		}

		static void Receive(Conn c, NetPacket p)
		{
			if (c.closed) return;
			switch (p.type)
			{
				case NetPacket.Hello:
					s_Index = p.target;
					s_Port = ((IPEndPoint)c.tcp.Client.LocalEndPoint).Port;
					s_TimeOffset = p.timestamp - Time.s_realtime;
					s_Peer = NetworkPeerType.Client;
					Broadcast("OnConnectedToServer");
					return;
				case NetPacket.Reject: c.rejected = true; return;
				case NetPacket.Bye: c.bye = true; return;
			}
			if (s_Peer == NetworkPeerType.Server) Route(p, c);
			if (p.prefix < s_LevelPrefix || (p.target >= 0 && p.target != s_Index)) return;  // older level, or relayed to someone else
			NetworkView view = FindView(p.view);
			if (view != null) Runtime.StartObject(view.gameObject);
			if (p.type == NetPacket.Rpc)
			{
				if (view != null) Invoke(view, p);
				else Debug.LogWarning("Could't invoke RPC function '" + p.name + "' because the networkView '" + p.view + "' doesn't exist");
			}
			else if (view != null && !view.isMine && view.observed is MonoBehaviour mb)
			{
				MethodInfo m = FindMethod(mb.GetType(), "OnSerializeNetworkView");
				if (m != null) Call(mb, m, new object[] { new BitStream(p.data), new NetworkMessageInfo(p.timestamp, new NetworkPlayer(p.sender), view) }, null);
			}
		}

		static NetworkView FindView(NetworkViewID id)
		{
			foreach (NetworkView v in Object.FindObjectsOfType(typeof(NetworkView)))
				if (v.viewID == id) return v;
			return null;
		}

		// An RPC runs on every script of the view's GameObject that has a method of that name tagged [RPC].
		static void Invoke(NetworkView view, NetPacket p)
		{
			var info = new NetworkMessageInfo(p.timestamp, new NetworkPlayer(p.sender), view);
			bool found = false;
			foreach (MonoBehaviour mb in view.gameObject.GetComponents<MonoBehaviour>())
			{
				MethodInfo m = FindMethod(mb.GetType(), p.name);
				if (m == null || !m.IsDefined(typeof(RPCAttribute), true)) continue;
				found = true;
				Call(mb, m, p.args, info);
			}
			if (!found) Debug.LogError("RPC call failed because the function '" + p.name + "' does not exist in any script attached to'" + view.gameObject.name + "'");
		}

		// Connection messages go to every live script that has a method of that name.
		static void Broadcast(string message, params object[] args)
		{
			foreach (MonoBehaviour mb in Object.FindObjectsOfType(typeof(MonoBehaviour)))
			{
				MethodInfo m = FindMethod(mb.GetType(), message);
				if (m != null && mb) Call(mb, m, args, null);
			}
		}

		static MethodInfo FindMethod(Type t, string name)
		{
			for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name) return m;
			return null;
		}

		// Passes a trailing NetworkMessageInfo when the method takes one, no arguments when it takes none; an IEnumerator result runs as a coroutine.
		static void Call(MonoBehaviour mb, MethodInfo m, object[] args, object extra)
		{
			ParameterInfo[] pars = m.GetParameters();
			if (extra != null && pars.Length == args.Length + 1 && pars[args.Length].ParameterType == extra.GetType()) args = [.. args, extra];
			else if (pars.Length == 0) args = new object[0];
			try
			{
				if (m.Invoke(mb, args) is IEnumerator routine) mb.StartCoroutine(routine);
			}
			catch (Exception e)
			{
				Debug.LogError((e is TargetInvocationException && e.InnerException != null ? e.InnerException : e).ToString());
			}
		}
	}
}
