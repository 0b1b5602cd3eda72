using System;
using System.Globalization;

namespace LordeNor.Example
{
	/// <summary>
	/// The host's settings, from environment variables with defaults. The data folder
	/// (LORDENOR_DATA, default ~/.lordenor) and the stand-in services' own settings
	/// (LORDENOR_PLAYER_ID, LORDENOR_RELAY, ...) are read by the stand-ins themselves.
	/// </summary>
	public sealed class ExampleSettings
	{
		/// <summary>LORDENOR_RUN_SECONDS: how long to stay in the scene that was reached.</summary>
		public float RunSeconds = 5f;

		/// <summary>LORDENOR_TIMEOUT_SECONDS: the longest wait (simulated) for each step of a run.</summary>
		public float TimeoutSeconds = 180f;

		/// <summary>LORDENOR_FIGHTER: the fighter the player picks before a match.</summary>
		public string Fighter = "Atlas";

		/// <summary>LORDENOR_AI_PLAYERS: bots in an offline match (what the main menu would set).</summary>
		public int AIPlayers = 1;

		public static ExampleSettings FromEnvironment()
		{
			ExampleSettings settings = new ExampleSettings();
			settings.RunSeconds = Number("LORDENOR_RUN_SECONDS", settings.RunSeconds);
			settings.TimeoutSeconds = Number("LORDENOR_TIMEOUT_SECONDS", settings.TimeoutSeconds);
			settings.AIPlayers = (int)Number("LORDENOR_AI_PLAYERS", settings.AIPlayers);
			string fighter = Environment.GetEnvironmentVariable("LORDENOR_FIGHTER");
			if (!string.IsNullOrEmpty(fighter))
			{
				settings.Fighter = fighter;
			}
			return settings;
		}

		static float Number(string name, float fallback)
		{
			string value = Environment.GetEnvironmentVariable(name);
			float parsed;
			if (!string.IsNullOrEmpty(value) && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed))
			{
				return parsed;
			}
			return fallback;
		}
	}
}
