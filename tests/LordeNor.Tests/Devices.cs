using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Loader;
using System.Threading;
using GooglePlayGames.Relay;
using Xunit;

namespace LordeNor.Tests
{
	/// <summary>
	/// Several phones in this process for the online tests. The game's and the stand-ins' singletons
	/// are static, so each phone loads its own copy of Assembly-CSharp, Stubs, Example (the scene
	/// setups) and these tests (the OnlineDevice entry point) from the test's output folder into a
	/// collectible assembly load context; everything else (the framework, Newtonsoft.Json, xunit)
	/// is shared.
	/// </summary>
	public sealed class Device : IDisposable
	{
		static readonly string[] OwnAssemblies = { "Assembly-CSharp", "Stubs", "Example", "LordeNor.Tests" };

		sealed class Context : AssemblyLoadContext
		{
			readonly string folder;

			public Context(string name, string folder) : base(name, true)
			{
				this.folder = folder;
			}

			protected override Assembly Load(AssemblyName name)
			{
				if (Array.IndexOf(OwnAssemblies, name.Name) < 0)
				{
					return null;
				}
				return LoadFromAssemblyPath(Path.Combine(folder, name.Name + ".dll"));
			}
		}

		Context context;
		readonly Type entry;

		public string PlayerId { get; private set; }
		public string DataFolder { get; private set; }

		/// <summary>A phone whose player signs in as `playerId`; call Boot to start its app.</summary>
		public Device(string playerId)
		{
			PlayerId = playerId;
			DataFolder = Path.Combine(Path.GetTempPath(), "lordenor-device-" + playerId + "-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(DataFolder);
			string folder = Path.GetDirectoryName(typeof(Device).Assembly.Location);
			context = new Context("device-" + playerId, folder);
			entry = context.LoadFromAssemblyName(new AssemblyName("LordeNor.Tests")).GetType(typeof(OnlineDevice).FullName, true);
		}

		/// <summary>This phone's environment: process-wide, so set before every call into it.</summary>
		void Enter()
		{
			Environment.SetEnvironmentVariable("LORDENOR_DATA", DataFolder);
			Environment.SetEnvironmentVariable("LORDENOR_PLAYFAB_DATA", null);
			Environment.SetEnvironmentVariable("LORDENOR_PLAYER_ID", PlayerId);
			Environment.SetEnvironmentVariable("LORDENOR_PLAYER_NAME", PlayerId);
		}

		/// <summary>Calls OnlineDevice.`method` (or reads the property) in this phone.</summary>
		public dynamic Call(string method, params object[] args)
		{
			Enter();
			// No test framework context on the phone's main thread: what the game hands to one
			// (the stats worker's completion) must not wait for the test framework's own threads.
			SynchronizationContext context = SynchronizationContext.Current;
			SynchronizationContext.SetSynchronizationContext(null);
			try
			{
				MethodInfo m = entry.GetMethod(method);
				if (m != null)
				{
					return m.Invoke(null, args);
				}
				return entry.GetProperty(method).GetValue(null);
			}
			catch (TargetInvocationException e)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
			finally
			{
				SynchronizationContext.SetSynchronizationContext(context);
			}
		}

		public void Boot()
		{
			Call("Boot");
		}

		public void Step(int frames = 1)
		{
			Call("Step", frames);
		}

		public float Time
		{
			get { return Call("Time"); }
		}

		public string Scene
		{
			get { return Call("ActiveScene"); }
		}

		public dynamic Multiplayer
		{
			get { return Call("Multiplayer"); }
		}

		public string MyId
		{
			get { return Multiplayer.GetMyParticipantId(); }
		}

		public dynamic Player(string participantId)
		{
			return Call("Player", participantId);
		}

		/// <summary>A non-public field of one of the game's objects in this phone.</summary>
		public static dynamic Field(object target, string name)
		{
			Type type = target.GetType();
			while (type != null)
			{
				FieldInfo f = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
				if (f != null)
				{
					return f.GetValue(target);
				}
				type = type.BaseType;
			}
			throw new MissingFieldException(target.GetType().Name, name);
		}

		/// <summary>Exceptions and errors this phone's game has logged since it booted.</summary>
		public string[] Problems
		{
			get { return Call("Problems"); }
		}

		public void Dispose()
		{
			if (context == null)
			{
				return;
			}
			try
			{
				Call("Quit");
			}
			finally
			{
				context.Unload();
				context = null;
				try
				{
					Directory.Delete(DataFolder, true);
				}
				catch (IOException)
				{
				}
			}
		}
	}

	/// <summary>
	/// The network between the phones and the relay: what the relay sends to a phone is held until
	/// the end of the current lock-step frame, so a message takes at least a frame to arrive, as on
	/// a real network (and not however long the other phones' frames happen to take). What the
	/// phones send goes on at once.
	/// </summary>
	sealed class Network : IDisposable
	{
		sealed class Link
		{
			public TcpClient Phone, Relay;
			public readonly List<byte[]> Held = new List<byte[]>();
		}

		readonly TcpListener listener;
		readonly int relayPort;
		readonly List<Link> links = new List<Link>();
		long sent;

		public int Port { get; private set; }

		public Network(int relayPort)
		{
			this.relayPort = relayPort;
			listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			Port = ((IPEndPoint)listener.LocalEndpoint).Port;
			Run(Accept);
		}

		static void Run(ThreadStart work)
		{
			Thread thread = new Thread(work);
			thread.IsBackground = true;
			thread.Start();
		}

		void Accept()
		{
			while (true)
			{
				Link link = new Link();
				try
				{
					link.Phone = listener.AcceptTcpClient();
					link.Relay = new TcpClient("127.0.0.1", relayPort);
				}
				catch (SocketException)
				{
					return;
				}
				catch (ObjectDisposedException)
				{
					return;
				}
				link.Phone.NoDelay = link.Relay.NoDelay = true;
				lock (links)
				{
					links.Add(link);
				}
				Run(() => Pump(link, link.Phone.GetStream(), link.Relay.GetStream(), false));
				Run(() => Pump(link, link.Relay.GetStream(), link.Phone.GetStream(), true));
			}
		}

		void Pump(Link link, Stream from, Stream to, bool hold)
		{
			byte[] buffer = new byte[16384];
			try
			{
				int n;
				while ((n = from.Read(buffer, 0, buffer.Length)) > 0)
				{
					byte[] chunk = new byte[n];
					Buffer.BlockCopy(buffer, 0, chunk, 0, n);
					lock (link.Held)
					{
						if (hold)
						{
							link.Held.Add(chunk);
						}
						else
						{
							to.Write(chunk, 0, n);
							Interlocked.Increment(ref sent);
						}
					}
				}
			}
			catch (IOException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
			// One side closed: close the other once what is held has gone through.
			lock (links)
			{
				links.Remove(link);
			}
			Flush(link);
			link.Phone.Dispose();
			link.Relay.Dispose();
		}

		static int Flush(Link link)
		{
			lock (link.Held)
			{
				int count = link.Held.Count;
				try
				{
					foreach (byte[] chunk in link.Held)
					{
						link.Phone.GetStream().Write(chunk, 0, chunk.Length);
					}
				}
				catch (IOException)
				{
				}
				catch (ObjectDisposedException)
				{
				}
				catch (InvalidOperationException)
				{
				}
				link.Held.Clear();
				return count;
			}
		}

		/// <summary>How much the phones have sent to the relay so far.</summary>
		public long Sent
		{
			get { return Interlocked.Read(ref sent); }
		}

		/// <summary>Delivers what the relay has sent so far; false if there was nothing.</summary>
		public bool Flush()
		{
			Link[] all;
			lock (links)
			{
				all = links.ToArray();
			}
			int count = 0;
			foreach (Link link in all)
			{
				count += Flush(link);
			}
			return count > 0;
		}

		public void Dispose()
		{
			listener.Stop();
			Link[] all;
			lock (links)
			{
				all = links.ToArray();
			}
			foreach (Link link in all)
			{
				link.Phone.Dispose();
				link.Relay.Dispose();
			}
		}
	}

	/// <summary>
	/// Phones around a private relay (RelayServer on a free port; LORDENOR_RELAY names the Network
	/// in front of it for the phones to find), stepped in lock-step: one frame of each phone in turn,
	/// then what was sent during that frame is delivered.
	/// </summary>
	public sealed class Phones : IDisposable
	{
		static readonly string[] Variables = { "LORDENOR_DATA", "LORDENOR_PLAYFAB_DATA", "LORDENOR_PLAYER_ID", "LORDENOR_PLAYER_NAME", "LORDENOR_RELAY" };

		readonly Dictionary<string, string> saved = new Dictionary<string, string>();
		readonly RelayServer relay;
		readonly Network network;
		readonly List<Device> paused = new List<Device>();
		long sentBefore;
		int waitRounds;
		public readonly List<Device> All = new List<Device>();

		/// <summary>`count` phones, players "player-a", "player-b", ..., each booted to the main menu.</summary>
		public Phones(int count)
		{
			foreach (string name in Variables)
			{
				saved[name] = Environment.GetEnvironmentVariable(name);
			}
			relay = RelayServer.Start(0);
			network = new Network(relay.Port);
			Environment.SetEnvironmentVariable("LORDENOR_RELAY", "127.0.0.1:" + network.Port);
			for (int i = 0; i < count; i++)
			{
				Device device = new Device("player-" + (char)('a' + i));
				All.Add(device);
				device.Boot();
			}
		}

		public Device this[int index]
		{
			get { return All[index]; }
		}

		/// <summary>Frames of 1/60 s for `seconds` of simulated time.</summary>
		public static int Frames(float seconds)
		{
			return (int)Math.Ceiling(seconds * 60f);
		}

		/// <summary>One frame on each phone in turn (but paused ones), then the network delivers
		/// what was sent meanwhile, `frames` times. For a few frames after something was sent the
		/// relay gets a moment each frame to pass it on (and answer), and when something is
		/// delivered the phones' connections get a moment to take it in.</summary>
		public void Step(int frames = 1)
		{
			for (int i = 0; i < frames; i++)
			{
				foreach (Device device in All)
				{
					if (!paused.Contains(device))
					{
						device.Step(1);
					}
				}
				long sent = network.Sent;
				if (sent != sentBefore)
				{
					sentBefore = sent;
					waitRounds = 3;
				}
				if (waitRounds > 0)
				{
					waitRounds--;
					Thread.Sleep(1);
				}
				if (network.Flush())
				{
					Thread.Sleep(1);
				}
				// What the phones handed to background workers this frame (the players' stats)
				// starts before the next frame, as a phone's frame would leave it the time to.
				for (int wait = 0; wait < 20 && ThreadPool.PendingWorkItemCount > 0; wait++)
				{
					Thread.Sleep(1);
				}
			}
		}

		/// <summary>A paused phone is not stepped (what reaches it waits until it runs again), as a
		/// slow phone still busy with something else.</summary>
		public void Pause(Device device)
		{
			paused.Add(device);
		}

		public void Resume(Device device)
		{
			paused.Remove(device);
		}

		public void StepSeconds(float seconds)
		{
			Step(Frames(seconds));
		}

		/// <summary>Steps until `done` holds; fails with `what` if it does not within `seconds`.</summary>
		public void StepUntil(Func<bool> done, float seconds, string what)
		{
			int frames = Frames(seconds);
			for (int i = 0; i < frames; i++)
			{
				if (done())
				{
					return;
				}
				Step(1);
			}
			Assert.True(done(), "Timed out waiting for: " + what);
		}

		/// <summary>No phone has logged an exception or an error.</summary>
		public void AssertNoProblems()
		{
			foreach (Device device in All)
			{
				string[] problems = device.Problems;
				Assert.True(problems.Length == 0, device.PlayerId + " logged:\n" + string.Join("\n", problems));
			}
		}

		/// <summary>Closes one phone's app (its connection to the relay drops) and takes it out of the lock-step.</summary>
		public void Close(Device device)
		{
			All.Remove(device);
			paused.Remove(device);
			device.Dispose();
		}

		public void Dispose()
		{
			foreach (Device device in All)
			{
				device.Dispose();
			}
			All.Clear();
			network.Dispose();
			relay.Stop();
			foreach (KeyValuePair<string, string> v in saved)
			{
				Environment.SetEnvironmentVariable(v.Key, v.Value);
			}
		}
	}
}
