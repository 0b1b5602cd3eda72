using System;
using UnityEngine;

namespace LordeNor.Example
{
	/// <summary>
	/// A person at the touch controls during a match: walks the local fighter towards the closest
	/// opponent with the left joystick, jumps when the opponent is above, and attacks with the
	/// primary button when close and facing it (every fourth attack held to charge, every fifth the
	/// special held on the alt button). Steps away from the floor's edges. Works only through the
	/// on-screen controls, like a player.
	/// </summary>
	public sealed class MatchPlayer
	{
		readonly float floorHalfWidth;
		int frame;
		int attacks;
		int holdUntilFrame = -1;
		UltimateButton held;

		public MatchPlayer(float floorHalfWidth)
		{
			this.floorHalfWidth = floorHalfWidth;
		}

		/// <summary>Steps frames while playing, until `done` holds or maxFrames have passed.</summary>
		public bool PlayUntil(Func<bool> done, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (done())
				{
					Release();
					return true;
				}
				Act();
				Program.Step();
			}
			Release();
			return done();
		}

		void Act()
		{
			frame++;
			LordeNorPlayer me = GameController.localPlayer;
			UltimateJoystick stick = UltimateJoystick.GetJoystick("LeftDPad");
			UltimateButton primary = UltimateButton.GetUltimateButton("PrimaryButton");
			UltimateButton jump = UltimateButton.GetUltimateButton("JumpButton");
			if (me == null || stick == null || primary == null || jump == null || !me.ControlEnabled || !me.isAlive || me.gameCharacter == null)
			{
				if (stick != null)
				{
					stick.StandInRelease();
				}
				return;
			}

			Vector2 position = me.gameCharacter.transform.position;
			GameObject target = ClosestOpponent(me, position);
			if (target == null)
			{
				stick.StandInRelease();
				return;
			}
			Vector2 toTarget = (Vector2)target.transform.position - position;

			if (holdUntilFrame >= 0)
			{
				// Holding a charged attack or the special: keep facing the opponent and let go when
				// the charge time is over.
				if (frame >= holdUntilFrame)
				{
					held.StandInRelease();
					holdUntilFrame = -1;
				}
				else if (frame % 6 == 0)
				{
					stick.StandInMove(new Vector2(Mathf.Sign(toTarget.x) * 0.5f, 0f));
				}
				return;
			}

			// Only every sixth frame decides, as a thumb does not change course every frame.
			if (frame % 6 != 0)
			{
				return;
			}

			if (Mathf.Abs(position.x) > floorHalfWidth - 6f && Mathf.Sign(toTarget.x) == Mathf.Sign(position.x))
			{
				// The opponent is out past the edge: stay on the floor and wait.
				stick.StandInMove(new Vector2(-Mathf.Sign(position.x), 0f));
			}
			else if (Mathf.Abs(toTarget.x) > 7f)
			{
				stick.StandInMove(new Vector2(Mathf.Sign(toTarget.x), 0f));
			}
			else if (Mathf.Sign(me.gameCharacter.transform.localScale.x) != Mathf.Sign(toTarget.x))
			{
				// Close but facing away: turn to the opponent first.
				stick.StandInMove(new Vector2(Mathf.Sign(toTarget.x) * 0.5f, 0f));
			}
			else
			{
				// Close and facing the opponent: attack.
				stick.StandInMove(new Vector2(Mathf.Sign(toTarget.x) * 0.5f, 0f));
				attacks++;
				if (attacks % 5 == 0 || attacks % 4 == 0)
				{
					held = attacks % 5 == 0 ? UltimateButton.GetUltimateButton("AltButton") : primary;
					held.StandInPress();
					holdUntilFrame = frame + 45;
				}
				else
				{
					primary.StandInTap();
				}
			}

			if (toTarget.y > 10f && frame % 30 == 0)
			{
				jump.StandInTap();
			}
		}

		static GameObject ClosestOpponent(LordeNorPlayer me, Vector2 position)
		{
			GameObject closest = null;
			float best = float.MaxValue;
			foreach (LordeNorPlayer other in GameController.players.Values)
			{
				if (other == null || other == me || !other.isAlive || other.gameCharacter == null || !other.gameCharacter.activeInHierarchy)
				{
					continue;
				}
				float distance = Vector2.Distance(position, other.gameCharacter.transform.position);
				if (distance < best)
				{
					best = distance;
					closest = other.gameCharacter;
				}
			}
			return closest;
		}

		void Release()
		{
			UltimateJoystick stick = UltimateJoystick.GetJoystick("LeftDPad");
			if (stick != null)
			{
				stick.StandInRelease();
			}
			if (held != null)
			{
				held.StandInRelease();
			}
			holdUntilFrame = -1;
		}
	}
}
