// Stands in for the Facebook SDK's result types (Facebook.Unity.IResult and the login, Graph and share
// results): one container carries the answer's dictionary, its JSON text, or an error.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Facebook.Unity
{
    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult { }

    public interface IGraphResult : IResult { }

    public interface IShareResult : IResult
    {
        string PostId { get; }
    }

    internal class ResultContainer : ILoginResult, IGraphResult, IShareResult
    {
        public string Error { get; private set; }
        public IDictionary<string, object> ResultDictionary { get; private set; }
        public string RawResult { get; private set; }
        /// <summary>
        /// Always false here; the SDK's results report true when the user closed a dialog without
        /// finishing it.
        /// </summary>
        public bool Cancelled { get { return false; } }

        public string PostId
        {
            get
            {
                object postId;
                return ResultDictionary != null && ResultDictionary.TryGetValue("postId", out postId) ? (string)postId : null;
            }
        }

        public ResultContainer(IDictionary<string, object> result)
        {
            ResultDictionary = result;
            RawResult = JsonConvert.SerializeObject(result);
        }

        public ResultContainer(string error)
        {
            Error = error;
            RawResult = JsonConvert.SerializeObject(new Dictionary<string, object> { { "error", error } });
        }
    }
}
