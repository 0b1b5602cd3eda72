// Stand-in for PlayFab's client SDK (PlayFab.ClientModels): running a cloud script function.
namespace PlayFab.ClientModels
{
    public class ExecuteCloudScriptRequest
    {
        public string FunctionName;
        public object FunctionParameter;
        public bool? GeneratePlayStreamEvent;
    }

    public class ExecuteCloudScriptResult
    {
        // Set when the script itself failed; the call still ends in the result callback.
        public ScriptExecutionError Error;
        // The script's return value; ToString() gives it as JSON text.
        public object FunctionResult;
    }

    public class ScriptExecutionError
    {
        public string Message;
        public string StackTrace;
    }
}
