// Stands in for the PlayFab client SDK's title models: title data, news, content storage and cloud
// script.
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    public class GetTitleDataRequest
    {
        public List<string> Keys;
    }

    public class GetTitleDataResult
    {
        public Dictionary<string, string> Data;
    }

    public class GetTitleNewsRequest
    {
        public int? Count;
    }

    public class GetTitleNewsResult
    {
        public List<TitleNewsItem> News;
    }

    public class TitleNewsItem
    {
        public string NewsId;
        public string Title;
        public string Body;
    }

    public class GetContentDownloadUrlRequest
    {
        public string Key;
        public bool? ThruCDN;
    }

    public class GetContentDownloadUrlResult
    {
        public string URL;
    }

    public class ExecuteCloudScriptRequest
    {
        public string FunctionName;
        public object FunctionParameter;
        public bool? GeneratePlayStreamEvent;
    }

    public class ExecuteCloudScriptResult
    {
        /// <summary>What the function returned, read as SimpleJson reads it (JsonObject, JsonArray, ...).</summary>
        public object FunctionResult;
        public List<LogStatement> Logs;
        /// <summary>Set when the function could not run or threw; the call itself still succeeds.</summary>
        public ScriptExecutionError Error;
    }

    public class ScriptExecutionError
    {
        public string Error;
        public string Message;
        public string StackTrace;
    }

    public class LogStatement
    {
        public string Level;
        public string Message;
    }
}
