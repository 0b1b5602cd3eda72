// Stand-in for the Java bindings of Google Play services (Com.Google.Android.Gms.*): only the types
// the declarations in src/LordeNor/Declarations.cs name. Nothing calls them; compile only.
// PendingResult has no constraint on R, because the Result interface it would name is declared in
// the game's assembly.
namespace Com.Google.Android.Gms.Common.Api
{
	public class Status
	{
	}

	public class PendingResult<R>
	{
	}

	public class GoogleApiClient
	{
	}
}

namespace Com.Google.Android.Gms.Games.Stats
{
	public class PlayerStats
	{
	}

	public class Stats_LoadPlayerStatsResultObject
	{
	}
}
