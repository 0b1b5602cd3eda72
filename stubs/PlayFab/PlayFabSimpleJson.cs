// Stand-in for PlayFab's client SDK (PlayFab.Json.PlayFabSimpleJson): JSON text to an object, handed on
// to Newtonsoft.Json (public fields and properties by name).
using Newtonsoft.Json;

namespace PlayFab.Json
{
    public static class PlayFabSimpleJson
    {
        public static T DeserializeObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
