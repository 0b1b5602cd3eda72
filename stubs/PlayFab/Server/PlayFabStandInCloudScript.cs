// Stand-in for PlayFab's server: the title's cloud script functions the game runs through
// ExecuteCloudScript. A thrown PlayFabStandInScriptException is the script's error.
//
// updatePlayerInfoOnLogin {PlayfabProtocolVersion}: records the client's protocol version in the
//   player's read-only data and makes every starter fighter of the title data ("StarterCharacters")
//   that the player lacks into a character (name = type = the token's item id). Returns
//   {"GrantedCharacters": [item ids]}.
// gameOverRequest {AppliedCharacter, PlaceInGame, Eliminations, SelfDestruct, BeingEliminated, ...}:
//   adds the match to the statistics "Matches Played" (+1), "Eliminations", "Being Eliminated",
//   "Self-Destruct" of the player and, when AppliedCharacter (a character id) is given, of that
//   character (a character the player does not own is an error). Rewards:
//     XP      = 20 + 10 per elimination + place bonus (1st 30, 2nd 15, 3rd 5), added to statistic "XP";
//     credits =  5 +  2 per elimination + place bonus (1st 10, 2nd 5), added to currency "CR".
//   Returns the new totals as JSON: XP, Credits, GamesPlayed, Eliminations, SelfDestruct,
//   BeingEliminated and CharacterGamesPlayed/Eliminations/SelfDestruct/BeingEliminated (0 without a
//   character).
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace PlayFab.StandIn
{
    internal sealed class PlayFabStandInScriptException : Exception
    {
        public PlayFabStandInScriptException(string message) : base(message)
        {
        }
    }

    internal static class PlayFabStandInCloudScript
    {
        private const string Credits = "CR";
        private const string StatXP = "XP";
        private const string StatMatchesPlayed = "Matches Played";
        private const string StatEliminations = "Eliminations";
        private const string StatBeingEliminated = "Being Eliminated";
        private const string StatSelfDestruct = "Self-Destruct";

        private const int XPPerMatch = 20;
        private const int XPPerElimination = 10;
        private static readonly int[] XPForPlace = { 0, 30, 15, 5 };
        private const int CreditsPerMatch = 5;
        private const int CreditsPerElimination = 2;
        private static readonly int[] CreditsForPlace = { 0, 10, 5 };

        internal static JToken Run(StandInAccount account, string functionName, JObject args)
        {
            switch (functionName)
            {
                case "updatePlayerInfoOnLogin":
                    return UpdatePlayerInfoOnLogin(account, args);
                case "gameOverRequest":
                    return GameOverRequest(account, args);
            }
            throw new PlayFabStandInScriptException("No function named " + functionName + " was found to execute");
        }

        private static JToken UpdatePlayerInfoOnLogin(StandInAccount account, JObject args)
        {
            account.ReadOnlyData["PlayfabProtocolVersion"] = (string)args["PlayfabProtocolVersion"] ?? string.Empty;

            JArray granted = new JArray();
            foreach (string starter in StandInTitle.Get().StarterCharacters)
            {
                if (account.Characters.Find(c => c.CharacterType == starter) == null)
                {
                    PlayFabStandInServer.AddCharacter(account, starter, starter);
                    granted.Add(starter);
                }
            }
            return new JObject { { "GrantedCharacters", granted } };
        }

        private static JToken GameOverRequest(StandInAccount account, JObject args)
        {
            string characterId = (string)args["AppliedCharacter"];
            int place = (int?)args["PlaceInGame"] ?? 0;
            int eliminations = (int?)args["Eliminations"] ?? 0;
            int selfDestruct = (int?)args["SelfDestruct"] ?? 0;
            int beingEliminated = (int?)args["BeingEliminated"] ?? 0;

            StandInCharacter character = null;
            if (!string.IsNullOrEmpty(characterId))
            {
                character = account.Characters.Find(c => c.CharacterId == characterId);
                if (character == null)
                {
                    throw new PlayFabStandInScriptException("Character " + characterId + " does not belong to this player");
                }
            }

            int xp = XPPerMatch + XPPerElimination * eliminations + Bonus(XPForPlace, place);
            int credits = CreditsPerMatch + CreditsPerElimination * eliminations + Bonus(CreditsForPlace, place);

            AddMatch(account.Statistics, eliminations, selfDestruct, beingEliminated);
            Add(account.Statistics, StatXP, xp);
            Add(account.VirtualCurrency, Credits, credits);

            JObject result = new JObject
            {
                { "XP", Get(account.Statistics, StatXP) },
                { "Credits", Get(account.VirtualCurrency, Credits) },
                { "GamesPlayed", Get(account.Statistics, StatMatchesPlayed) },
                { "Eliminations", Get(account.Statistics, StatEliminations) },
                { "SelfDestruct", Get(account.Statistics, StatSelfDestruct) },
                { "BeingEliminated", Get(account.Statistics, StatBeingEliminated) }
            };

            Dictionary<string, int> characterStats = new Dictionary<string, int>();
            if (character != null)
            {
                AddMatch(character.Statistics, eliminations, selfDestruct, beingEliminated);
                characterStats = character.Statistics;
            }
            result.Add("CharacterGamesPlayed", Get(characterStats, StatMatchesPlayed));
            result.Add("CharacterEliminations", Get(characterStats, StatEliminations));
            result.Add("CharacterSelfDestruct", Get(characterStats, StatSelfDestruct));
            result.Add("CharacterBeingEliminated", Get(characterStats, StatBeingEliminated));
            return result;
        }

        private static void AddMatch(Dictionary<string, int> statistics, int eliminations, int selfDestruct, int beingEliminated)
        {
            Add(statistics, StatMatchesPlayed, 1);
            Add(statistics, StatEliminations, eliminations);
            Add(statistics, StatSelfDestruct, selfDestruct);
            Add(statistics, StatBeingEliminated, beingEliminated);
        }

        private static int Bonus(int[] byPlace, int place)
        {
            return place >= 1 && place < byPlace.Length ? byPlace[place] : 0;
        }

        private static void Add(Dictionary<string, int> values, string name, int amount)
        {
            values[name] = Get(values, name) + amount;
        }

        private static int Get(Dictionary<string, int> values, string name)
        {
            int value;
            values.TryGetValue(name, out value);
            return value;
        }
    }
}
