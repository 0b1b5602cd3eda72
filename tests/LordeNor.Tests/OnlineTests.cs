using System;
using System.Collections.Generic;
using Xunit;

namespace LordeNor.Tests
{
	/// <summary>The online jobs O1-O6: phones in lock-step around a private relay (Devices.cs).</summary>
	[CollectionDefinition("Online", DisableParallelization = true)]
	public class OnlineCollection
	{
	}

	[Collection("Online")]
	public class OnlineTests
	{
		const string Level = "Level_Olympus";

		/// <summary>Every phone taps Quick match; they are matched and load the level.</summary>
		static void QuickMatch(Phones phones)
		{
			foreach (Device d in phones.All)
			{
				Assert.True(d.Call("Tap", "QuickMatchButton"));
			}
			phones.StepUntil(() => phones.All.TrueForAll(d => d.Scene == Level), 5f, "every phone in the level");
		}

		static void ToPreGame(Phones phones)
		{
			phones.StepUntil(() => phones.All.TrueForAll(d => d.Call("GameState") == "PreGame"), 5f, "every phone in the pre-game");
		}

		/// <summary>Each phone picks its fighter and presses Play; the match starts on every phone.</summary>
		static void ChooseAndStart(Phones phones, params string[] fighters)
		{
			for (int i = 0; i < fighters.Length; i++)
			{
				Assert.True(phones[i].Call("ChooseFighterAndPlay", fighters[i]));
			}
			phones.StepUntil(() => phones.All.TrueForAll(d => d.Call("GameState") == "InGame"), 10f, "the match to start on every phone");
		}

		static dynamic Fighter(Device on, Device owner)
		{
			return on.Player(owner.MyId).gameCharacter;
		}

		static Device Host(Phones phones)
		{
			return phones.All.Find(d => (bool)d.Multiplayer.isServer);
		}

		// O1: Quick match shows the searching widget; its Cancel ends the search, so a later player
		// is not matched with it; searching again matches the two, the widget goes and both load
		// the level online.
		[Fact]
		public void O1_QuickMatchSearchesCancelsAndMatches()
		{
			using (Phones phones = new Phones(2))
			{
				Device a = phones[0], b = phones[1];
				Assert.False(a.Call("IsSearchShown"));
				Assert.True(a.Call("Tap", "QuickMatchButton"));
				phones.Step(5);
				Assert.True(a.Call("IsSearchShown"));
				Assert.True(a.Multiplayer.IsMatchmakingInprogress);

				Assert.True(a.Call("Tap", "SearchingBadge"));
				Assert.True(a.Call("Tap", "CancelSearchButton"));
				phones.Step(5);
				Assert.False(a.Call("IsSearchShown"));
				Assert.False(a.Multiplayer.IsMatchmakingInprogress);

				Assert.True(b.Call("Tap", "QuickMatchButton"));
				phones.StepSeconds(1f);
				Assert.True(b.Call("IsSearchShown"));
				Assert.Equal("MainMenu", b.Scene);

				Assert.True(a.Call("Tap", "QuickMatchButton"));
				phones.StepUntil(() => a.Scene == Level && b.Scene == Level, 5f, "both phones in the level");
				Assert.False(a.Call("IsSearchShown"));
				Assert.False(b.Call("IsSearchShown"));
				Assert.True(a.Call("IsOnline"));
				Assert.True(b.Call("IsOnline"));
				Assert.NotEqual(a.MyId, b.MyId);
				phones.AssertNoProblems();
			}
		}

		// O2: both phones know both participants and the same host; each has a player per
		// participant in the same order, its own marked local; the leader's level is loaded on
		// both; once both have said so the host starts the pre-game and the other follows, even
		// when that phone is slow to run its first frame in the level, so the pre-game reaches it
		// before its GameController has started.
		[Fact]
		public void O2_RoomAgreesOnPlayersAndHostAndStartsOnceAllHaveLoaded()
		{
			using (Phones phones = new Phones(2))
			{
				foreach (Device d in phones.All)
				{
					Assert.True(d.Call("Tap", "QuickMatchButton"));
				}
				phones.StepUntil(() => phones.All.Exists(d => d.Multiplayer.hostParticipant != null), 3f, "the leader to pick a host");
				string hostId = phones.All.Find(d => d.Multiplayer.hostParticipant != null).Multiplayer.hostParticipant.ParticipantID;
				Device slow = phones.All.Find(d => d.MyId != hostId);
				phones.StepUntil(() => slow.Scene == Level, 1f, "the other phone to load the level");
				phones.Pause(slow);
				phones.StepUntil(() => phones.All.Exists(d => d.MyId == hostId && d.Call("GameState") == "PreGame"), 3f, "the host's pre-game");
				phones.StepSeconds(0.5f);
				phones.Resume(slow);
				ToPreGame(phones);
				Device a = phones[0], b = phones[1];
				List<string> ids = new List<string> { a.MyId, b.MyId };
				ids.Sort(string.CompareOrdinal);
				Device host = Host(phones);
				Assert.NotNull(host);
				foreach (Device d in phones.All)
				{
					dynamic mc = d.Multiplayer;
					List<string> known = new List<string>(mc.networkedParticipants.Keys);
					known.Sort(string.CompareOrdinal);
					Assert.Equal(ids, known);
					Assert.Equal(host.MyId, (string)mc.hostParticipant.ParticipantID);
					Assert.Equal(d == host, (bool)mc.isServer);
					Assert.Equal(d != host, (bool)mc.isClient);
					foreach (string id in ids)
					{
						Assert.True(mc.networkedParticipants[id].isLoadedScene);
						Assert.Equal(ids.IndexOf(id), (int)d.Player(id).PlayerNum);
					}
					Assert.Equal(d.MyId, (string)d.Call("LocalPlayer").PlayersGoogleNetworkID);
				}

				// An object the host spawns for the other player arrives as that player's.
				Device other = host == a ? b : a;
				dynamic spawned = host.Call("Instantiate", "LordeNorPlayer");
				host.Multiplayer.SpawnWithRemoteAuthority(spawned, "LordeNorPlayer", other.MyId);
				string spawnedId = spawned.GetComponent("LordeNorNetworkIdentity").networkID;
				phones.StepUntil(() => other.Multiplayer.GetNetworkIdentity(spawnedId) != null, 1f, "the spawn on the other phone");
				dynamic copy = other.Multiplayer.GetNetworkIdentity(spawnedId);
				Assert.Equal(other.MyId, (string)copy.ownerParticipantId);
				Assert.True(copy.isLocalPlayerAuthority);
				phones.AssertNoProblems();
			}
		}

		// O3: the choices are seen on the other phone and the match starts; each phone shows the
		// other's fighter where its owner moves it; a KO by the other player is counted for both on
		// both phones, and the fallen fighter goes from the other phone too; the host's moving
		// platform is where the host has it.
		[Fact]
		public void O3_MatchIsPlayedInSync()
		{
			using (Phones phones = new Phones(2))
			{
				QuickMatch(phones);
				ToPreGame(phones);
				Device a = phones[0], b = phones[1];
				ChooseAndStart(phones, "Atlas", "Prometheus");
				Assert.Equal("Prometheus", (string)a.Player(b.MyId).GetSelectedCharacterName());
				Assert.Equal("Atlas", (string)b.Player(a.MyId).GetSelectedCharacterName());
				Assert.Equal("Atlas", (string)Fighter(b, a).GetComponent("LordeNorGameCharacter").GameCharacterName);
				Assert.Equal("Prometheus", (string)Fighter(a, b).GetComponent("LordeNorGameCharacter").GameCharacterName);

				// A runs left a little: B's copy follows.
				float start = Fighter(a, a).transform.position.x;
				a.Call("Move", -1f);
				phones.StepSeconds(0.5f);
				a.Call("Move", 0f);
				phones.StepSeconds(1f);
				float there = Fighter(a, a).transform.position.x;
				Assert.True(there < start - 5f, "A's fighter did not run");
				Assert.InRange((float)Fighter(b, a).transform.position.x, there - 1f, there + 1f);
				Assert.InRange((float)Fighter(b, a).transform.position.y, (float)Fighter(a, a).transform.position.y - 1f, (float)Fighter(a, a).transform.position.y + 1f);

				// The platform moves, and on B it is where the host has it.
				Device host = Host(phones), other = host == a ? b : a;
				float platformBefore = host.Call("Find", "SkyPlatform").transform.position.x;
				phones.StepSeconds(0.5f);
				float platformHost = host.Call("Find", "SkyPlatform").transform.position.x;
				Assert.NotEqual(platformBefore, platformHost);
				Assert.InRange((float)other.Call("Find", "SkyPlatform").transform.position.x, platformHost - 0.5f, platformHost + 0.5f);
				// Between the host's positions (15 a second) it glides on from frame to frame.
				int moved = 0;
				for (int i = 0; i < 12; i++)
				{
					float x = other.Call("Find", "SkyPlatform").transform.position.x;
					phones.Step(1);
					moved += (float)other.Call("Find", "SkyPlatform").transform.position.x != x ? 1 : 0;
				}
				Assert.True(moved >= 9, "the platform moved in " + moved + " of 12 frames");

				// A runs off the level, B's hit the last it took as it falls (standing or running
				// clears it).
				a.Call("Move", -1f);
				phones.StepUntil(() =>
				{
					if (Fighter(a, a).transform.position.y < -5f)
					{
						Fighter(a, a).GetComponent("LordeNorGameCharacter").lastPlayerToDealMeDamage = a.Player(b.MyId);
					}
					return !a.Player(a.MyId).isAlive;
				}, 8f, "A's fighter to fall out of the level");
				a.Call("Move", 0f);
				phones.StepUntil(() => (int)a.Player(b.MyId).GetNumberOfKOs() == 1 && (int)b.Player(a.MyId).GetDeathsFromOtherPlayer() == 1, 3f, "the KO on both phones");
				foreach (Device d in phones.All)
				{
					Assert.Equal(1, (int)d.Player(a.MyId).GetDeathsFromOtherPlayer());
					Assert.Equal(1, (int)d.Player(b.MyId).GetNumberOfKOs());
					Assert.Equal((int)a.Player(a.MyId).GetTotalScore(), (int)d.Player(a.MyId).GetTotalScore());
					Assert.Equal((int)b.Player(b.MyId).GetTotalScore(), (int)d.Player(b.MyId).GetTotalScore());
				}
				Assert.False(b.Player(a.MyId).isAlive);
				Assert.False(Fighter(b, a).activeSelf);
				phones.AssertNoProblems();
			}
		}

		// O2 (buffered messages): in a room of four, the phones still loading while the host
		// starts without them and its fighter spawns each get that spawn (and the level's
		// platform) once, when they have loaded; once all have loaded, nothing more is kept.
		[Fact]
		public void LateLoadersGetTheSpawnsTheyMissedOnce()
		{
			using (Phones phones = new Phones(4))
			{
				foreach (Device d in phones.All)
				{
					d.Multiplayer.minimumOpponents = 3;
					d.Multiplayer.maximumOpponents = 3;
					Assert.True(d.Call("Tap", "QuickMatchButton"));
				}
				// The leader has picked the host and sent the level; all but those two are slow to
				// take it in.
				Device leader = phones[0];
				phones.StepUntil(() => leader.Multiplayer.hostParticipant != null, 3f, "the leader to pick a host");
				string hostId = leader.Multiplayer.hostParticipant.ParticipantID;
				Device host = phones.All.Find(d => d.MyId == hostId);
				List<Device> late = phones.All.FindAll(d => d != leader && d != host);
				late.ForEach(phones.Pause);
				phones.StepUntil(() => host.Call("GameState") == "PreGame", 8f, "the host's pre-game without the others");
				Assert.True(host.Call("ChooseFighterAndPlay", "Atlas"));
				phones.Step(2);

				late.ForEach(phones.Resume);
				phones.StepUntil(() => late.TrueForAll(d => d.Scene == Level && d.Player(hostId).isAlive), 3f, "the slow phones to load and see the host's fighter");
				phones.StepSeconds(0.5f);
				float platform = host.Call("Find", "SkyPlatform").transform.position.x;
				float x = Fighter(host, host).transform.position.x;
				foreach (Device d in late)
				{
					Assert.True(Fighter(d, host).activeSelf);
					Assert.Equal("Atlas", (string)Fighter(d, host).GetComponent("LordeNorGameCharacter").GameCharacterName);
					Assert.InRange((float)Fighter(d, host).transform.position.x, x - 0.5f, x + 0.5f);
					Assert.InRange((float)d.Call("Find", "SkyPlatform").transform.position.x, platform - 0.5f, platform + 0.5f);
				}
				phones.AssertNoProblems();

				int[] kept = phones.All.ConvertAll(d => (int)Device.Field(d.Multiplayer, "messageBuffer").Count).ToArray();
				Assert.True(late[0].Call("ChooseFighterAndPlay", "Prometheus"));
				phones.StepUntil(() => phones.All.TrueForAll(d => d.Player(late[0].MyId).isAlive), 2f, "the new fighter on every phone");
				Assert.Equal(kept, phones.All.ConvertAll(d => (int)Device.Field(d.Multiplayer, "messageBuffer").Count).ToArray());
				phones.AssertNoProblems();
			}
		}

		// O3/M5: a timed match ends once on each phone. The phone whose time runs out first leaves
		// the room; the other finds itself alone on a tick that is also past its end time, and
		// still ends its match once: one game end sent (one match counted), the panel stays up.
		[Fact]
		public void O3_TimedMatchEndsOnceOnEachPhone()
		{
			using (Phones phones = new Phones(2))
			{
				Device a = phones[0], b = phones[1];
				// B is slow to take in the room, so it loads the level half a second after A, the
				// leader, and the phones' once-a-second ticks fall half a second apart. The match
				// lasts 5 s.
				Assert.True(a.Call("Tap", "QuickMatchButton"));
				phones.StepSeconds(0.25f);
				Assert.True(b.Call("Tap", "QuickMatchButton"));
				phones.Pause(b);
				phones.StepUntil(() => a.Scene == Level, 3f, "A in the level");
				a.Call("Find", "SceneController").GetComponent("GameController").GAMEEND_COUNTDOWNTIME = 5f;
				phones.StepSeconds(0.5f);
				phones.Resume(b);
				phones.StepUntil(() => b.Scene == Level, 3f, "B in the level");
				b.Call("Find", "SceneController").GetComponent("GameController").GAMEEND_COUNTDOWNTIME = 5f;
				ToPreGame(phones);
				ChooseAndStart(phones, "Atlas", "Prometheus");
				phones.StepUntil(() => phones.All.TrueForAll(d => d.Call("IsGameOverShown")), 20f, "the game over panel on every phone");
				foreach (Device d in phones.All)
				{
					Assert.Equal(1L, (long)d.Call("Account").Get_Leaderboard_GamesPlayed());
				}
				phones.AssertNoProblems();
			}
		}

		// O4: in a room of three the host's phone goes: the other two agree on a new host, the
		// leaver's player is out and the match goes on, the new host driving the platform. When one
		// more goes, the last player's match ends; its room is left, so Play again searches anew,
		// and cancelling that search leaves online play.
		[Fact]
		public void O4_HostLeavesAnotherTakesOverAndTheLastPlayerCanSearchAgain()
		{
			using (Phones phones = new Phones(3))
			{
				foreach (Device d in phones.All)
				{
					d.Multiplayer.minimumOpponents = 2;
					d.Multiplayer.maximumOpponents = 2;
				}
				QuickMatch(phones);
				ToPreGame(phones);
				ChooseAndStart(phones, "Atlas", "Prometheus", "Atlas");
				Device host = Host(phones);
				string leaver = host.MyId;
				phones.Close(host);
				phones.StepUntil(() => phones.All.TrueForAll(d => d.Multiplayer.hostParticipant != null) && Host(phones) != null, 3f, "a new host");
				Device newHost = Host(phones);
				foreach (Device d in phones.All)
				{
					dynamic mc = d.Multiplayer;
					Assert.Equal(newHost.MyId, (string)mc.hostParticipant.ParticipantID);
					Assert.Equal(d == newHost, (bool)mc.isServer);
					Assert.False(mc.networkedParticipants.ContainsKey(leaver));
					Assert.Null(mc.GetNetworkIdentity(leaver));
					Assert.True(d.Player(leaver).IsLeftGameEarly());
					Assert.Null(d.Player(leaver).gameCharacter);
				}
				phones.StepSeconds(1.5f);
				Device other = phones.All.Find(d => d != newHost);
				Assert.True(phones.All.TrueForAll(d => d.Call("GameState") == "InGame"));
				float platform = newHost.Call("Find", "SkyPlatform").transform.position.x;
				Assert.InRange((float)other.Call("Find", "SkyPlatform").transform.position.x, platform - 0.5f, platform + 0.5f);
				phones.AssertNoProblems();

				phones.Close(other);
				Device last = newHost;
				phones.StepUntil(() => last.Call("IsGameOverShown"), 8f, "the last player's game over panel");
				Assert.Equal("", (string)last.MyId);
				Assert.Null(last.Multiplayer.hostParticipant);
				Assert.False(last.Multiplayer.isServer);
				Assert.True(last.Call("Tap", "PlayAgainButton"));
				phones.StepSeconds(1f);
				Assert.True(last.Multiplayer.IsMatchmakingInprogress);
				Assert.True(last.Call("IsSearchShown"));

				Assert.True(last.Call("Tap", "SearchingBadge"));
				Assert.True(last.Call("Tap", "CancelSearchButton"));
				phones.StepUntil(() => last.Scene == "MainMenu", 2f, "the main menu");
				Assert.False(last.Call("IsOnline"));
				Assert.False(last.Call("IsSearchShown"));
				phones.AssertNoProblems();
			}
		}

		// O5: every phone measures its lag and clock offset to the other (here A has run 1.5 s
		// longer) and tells the other what it measured.
		[Fact]
		public void O5_PingAndClockOffsetToEachPeer()
		{
			using (Phones phones = new Phones(2))
			{
				Device a = phones[0], b = phones[1];
				a.Step(90);
				QuickMatch(phones);
				phones.StepSeconds(4f);
				foreach (Device d in phones.All)
				{
					Device peer = d == a ? b : a;
					dynamic toPeer = d.Multiplayer.networkedParticipants[peer.MyId];
					float offset = d.Time - peer.Time;
					float lag = toPeer.AverageNetworkLag;
					Assert.InRange(lag, 0.5f / 60f, 0.25f);
					// A reply's remote time lies between its send and receipt, so the offset is
					// known to within about the lag.
					Assert.InRange((float)toPeer.AverageClockDiff, offset - 2f * lag - 1f / 60f, offset + 2f * lag + 1f / 60f);
					// The peer keeps what this phone measured to it.
					dynamic meOnPeer = peer.Multiplayer.networkedParticipants[d.MyId];
					Assert.Equal((float)toPeer.AverageNetworkLag, (float)meOnPeer.pingFromParticipantToOtherNodes[peer.MyId]);
				}
				phones.AssertNoProblems();
			}
		}

		// O6: A invites; B's profile menu counts the invitation; B opens the inbox from the menu,
		// the invitation is accepted and both play in the room.
		[Fact]
		public void O6_InvitationIsCountedAndAcceptedFromTheInbox()
		{
			using (Phones phones = new Phones(2))
			{
				Device a = phones[0], b = phones[1];
				Assert.True(a.Call("Tap", "InviteFriendsButton"));
				phones.StepUntil(() => (int)b.Call("Account").NumberOfInvitations == 1, 2f, "B to get the invitation");
				Assert.True(a.Call("IsSearchShown"));
				dynamic menu = b.Call("Find", "GlobalProfileMenu").GetComponent("UserAcountViewGlobalProfileMenu");
				Assert.Equal("1", (string)menu.gameInviteCount.text);

				Assert.True(b.Call("Tap", "ProfileButton"));
				phones.Step(2);
				Assert.Equal(1, (int)b.Call("Account").NumberOfInvitations);
				Assert.True(b.Call("Tap", "MyProfileButton"));
				Assert.True(b.Call("Tap", "GameInvitationsButton"));
				phones.StepUntil(() => a.Scene == Level && b.Scene == Level, 5f, "both phones in the level");
				Assert.False(a.Call("IsSearchShown"));
				ToPreGame(phones);
				phones.AssertNoProblems();
			}
		}
	}
}
