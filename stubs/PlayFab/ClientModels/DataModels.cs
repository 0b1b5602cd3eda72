// Stand-in for PlayFab's client SDK (PlayFab.ClientModels): writing the player's key/value data.
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    public class UpdateUserDataRequest
    {
        public Dictionary<string, string> Data;
    }

    public class UpdateUserDataResult
    {
    }
}
