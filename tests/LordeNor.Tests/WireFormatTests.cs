using System;
using System.Threading;
using LordeNor.Example;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace LordeNor.Tests
{
	/// <summary>The rules the online jobs rest on: what goes on the wire and how a message is
	/// taken apart and dispatched on arrival (O3).</summary>
	public class WireFormatTests
	{
		// A fighter's states travel back to back in one message: every field of each comes back,
		// the charging flag and the two-byte counters (above what one byte or a signed short holds)
		// included, and the next state starts where the last one ended.
		[Fact]
		public void PlayerStatesRoundTripBackToBack()
		{
			PlayerState first = new PlayerState
			{
				stateCount = 65000,
				currentState = PlayerStates.WallHang,
				moveDirection = new Vector2(-3.5f, 12f),
				IsGrounded = true,
				result = new Vector2(40.25f, -7f),
				IsFacingRight = false,
				IsMoveCharging = true,
				MoveChargedAmount = 0.75f,
				ComboCounter = 300,
			};
			PlayerState second = new PlayerState
			{
				stateCount = 1,
				currentState = PlayerStates.Idle,
				moveDirection = Vector2.zero,
				IsGrounded = false,
				result = new Vector2(1f, 2f),
				IsFacingRight = true,
				IsMoveCharging = false,
				MoveChargedAmount = 0f,
				ComboCounter = 2,
			};
			UnitySerializer writer = new UnitySerializer();
			writer.SerializePlayerState(first);
			writer.SerializePlayerState(second);
			writer.Serialize(77);

			UnitySerializer reader = new UnitySerializer(writer.ByteArray);
			foreach (PlayerState sent in new[] { first, second })
			{
				PlayerState got = reader.DeserializePlayerState();
				Assert.Equal(sent.stateCount, got.stateCount);
				Assert.Equal(sent.currentState, got.currentState);
				Assert.Equal(sent.moveDirection, got.moveDirection);
				Assert.Equal(sent.IsGrounded, got.IsGrounded);
				Assert.Equal(sent.result, got.result);
				Assert.Equal(sent.IsFacingRight, got.IsFacingRight);
				Assert.Equal(sent.IsMoveCharging, got.IsMoveCharging);
				Assert.Equal(sent.MoveChargedAmount, got.MoveChargedAmount);
				Assert.Equal(sent.ComboCounter, got.ComboCounter);
			}
			Assert.Equal(77, reader.DeserializeInt());
		}

		static byte[] Message(char destination, string header, params string[] fields)
		{
			UnitySerializer s = new UnitySerializer();
			s.Serialize(destination);
			s.SerializeMessageHeader(header);
			foreach (string f in fields)
			{
				s.Serialize(f);
			}
			s.Serialize(new byte[0]);
			return s.ByteArray;
		}

		// The general RPC to all and the RPC to a client's object share the code "CR"; the
		// destination tells them apart. An RPC to all reaches the object's behaviour by its name.
		[Fact]
		public void MessagesAreDispatchedByDestinationThenCode()
		{
			using (new TestGame())
			{
				Host.LoadScene(GameScenes.PlayModeBootstrap);
				MultiplayerController controller = MultiplayerController.Instance;
				LordeNorParticipant sender = new GameObject("Sender").AddComponent<LordeNorParticipant>();
				sender.ParticipantID = "p2";
				GameObject playerObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("LordeNorPlayer"));
				LordeNorPlayer player = playerObject.GetComponent<LordeNorPlayer>();
				LordeNorNetworkIdentity identity = playerObject.GetComponent<LordeNorNetworkIdentity>();
				identity.networkID = "p1";
				controller.RegisterNetworkIdentity(identity);
				int general = 0;
				controller.RegisterGeneralRPC("p1", args => { general++; return true; });

				controller.OnRealTimeMessageReceived(true, sender, Message(MultiplayerMessageTools.DEST_CLIENT, MultiplayerMessageTools.TO_CLIENT_RPC, "p1", "LordeNorPlayer", "AddKO"));
				Assert.Equal(1, player.GetNumberOfKOs());
				Assert.Equal(0, general);

				controller.OnRealTimeMessageReceived(true, sender, Message(MultiplayerMessageTools.DEST_ALL, MultiplayerMessageTools.GENERAL_RPC, "p1"));
				Assert.Equal(1, general);
				Assert.Equal(1, player.GetNumberOfKOs());

				controller.OnRealTimeMessageReceived(true, sender, Message(MultiplayerMessageTools.DEST_ALL, MultiplayerMessageTools.TO_ALL_RPC, "p1", "LordeNorPlayer", "AddKO"));
				Assert.Equal(2, player.GetNumberOfKOs());
				// A behaviour the object does not have is not called.
				controller.OnRealTimeMessageReceived(true, sender, Message(MultiplayerMessageTools.DEST_ALL, MultiplayerMessageTools.TO_ALL_RPC, "p1", "LordeNorWalkableMover", "AddKO"));
				Assert.Equal(2, player.GetNumberOfKOs());
			}
		}

		// A spawned object's init data lists its behaviours by name with their bytes; one this
		// copy does not have is skipped, bytes and all, and the next one still gets its own.
		[Fact]
		public void SpawnInitSkipsABehaviourTheCopyDoesNotHave()
		{
			using (new TestGame())
			{
				GameObject platform = new GameObject("Platform");
				LordeNorWalkableMover mover = platform.AddComponent<LordeNorWalkableMover>();
				LordeNorNetworkIdentity identity = platform.AddComponent<LordeNorNetworkIdentity>();
				Host.Step(1);

				UnitySerializer position = new UnitySerializer();
				position.Serialize(new Vector2(5f, 7f));
				UnitySerializer init = new UnitySerializer();
				init.Serialize(2);
				init.Serialize("LordeNorPlatformSwitch");
				init.Serialize(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 });
				init.Serialize(mover.scriptName);
				init.Serialize(position.ByteArray);
				identity.Deserialize(init.ByteArray);

				Assert.Equal(new Vector3(5f, 7f, 0f), platform.transform.position);
			}
		}

		/// <summary>The controller with its sends kept instead of going out.</summary>
		sealed class KeptSends : MultiplayerController
		{
			public readonly System.Collections.Concurrent.ConcurrentQueue<byte[]> Sent = new System.Collections.Concurrent.ConcurrentQueue<byte[]>();

			public override void SendMessageToAll(bool isreliable, byte[] message)
			{
				Sent.Enqueue(message);
			}
		}

		// Stats go out from a worker thread while the fighters' states and the platform go out from
		// the main thread, all through the same call: every message must come out whole.
		[Fact]
		public void BehaviourUpdatesCanBeSentFromTwoThreadsAtOnce()
		{
			using (new TestGame())
			{
				KeptSends controller = new KeptSends();
				LordeNorNetworkIdentity identity = new GameObject("Sender").AddComponent<LordeNorNetworkIdentity>();
				byte[] payload = new byte[300];
				new System.Random(5).NextBytes(payload);
				controller.AuthMessageBehavior(identity, "LordeNorPlayer", payload);
				byte[] whole;
				Assert.True(controller.Sent.TryDequeue(out whole));

				Exception failure = null;
				ThreadStart send = () =>
				{
					try
					{
						for (int i = 0; i < 20000; i++)
						{
							controller.AuthMessageBehavior(identity, "LordeNorPlayer", payload);
						}
					}
					catch (Exception e)
					{
						failure = e;
					}
				};
				Thread worker = new Thread(send);
				worker.Start();
				send();
				worker.Join();
				Assert.Null(failure);
				Assert.Equal(40000, controller.Sent.Count);
				foreach (byte[] message in controller.Sent)
				{
					Assert.Equal(whole, message);
				}
			}
		}
	}
}
