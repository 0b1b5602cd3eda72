// Stand-in for PlayFab's client SDK (PlayFab.PlayFabError): a refused call, as the error callback gets it.
namespace PlayFab
{
    public class PlayFabError
    {
        public string ErrorMessage;

        // The API path of the refused call, named in the report.
        private readonly string apiEndpoint;

        internal PlayFabError(string apiEndpoint, string errorMessage)
        {
            this.apiEndpoint = apiEndpoint;
            ErrorMessage = errorMessage;
        }

        public string GenerateErrorReport()
        {
            return apiEndpoint + ": " + ErrorMessage;
        }
    }
}
