using System.Net;

namespace PlayFab
{
    /// <summary>
    /// A logger that sends log lines to a remote log tail at url:port; Open before Log, Close when
    /// done.
    /// </summary>
    public interface IPlayFabTailLogger
    {
        IPAddress ip { get; set; }
        int port { get; set; }
        string url { get; set; }
        void Open();
        void Close();
        void Log(string message);
    }
}
