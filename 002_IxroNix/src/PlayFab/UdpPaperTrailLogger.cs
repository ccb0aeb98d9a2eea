/*
 * Sends log messages as UDP datagrams to a host resolved once at construction. The caller must
 * call Open, which creates the socket and endpoint, before calling Log.
 */
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using System.Text;

namespace PlayFab
{
    public class UdpPaperTrailLogger : IPlayFabTailLogger
    {
        protected Socket socket = null;
        protected IPEndPoint endPoint = null;

        public UdpPaperTrailLogger(string url, int port)
        {
            // Only the first resolved address is kept.
            IPAddress[] ipAddresses = Dns.GetHostAddresses(url);
            this.ip = ipAddresses[0];
            this.url = url;
            this.port = port;
        }
        public IPAddress ip
        {
            get;
            set;
        }
        public int port
        {
            get;
            set;
        }
        public string url
        {
            get;
            set;
        }
        public void Open()
        {
            this.socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);

            this.endPoint = new IPEndPoint(this.ip, this.port);
        }
        public void Close()
        {
            this.socket.Close();
        }
        /// <summary>
        /// Non-ASCII characters are replaced during encoding. The socket is closed after each send,
        /// so Open has to run again before the next Log.
        /// </summary>
        public void Log(string message)
        {
			
			byte[] data = Encoding.ASCII.GetBytes(message);
			this.socket.SendTo(data,this.endPoint);
			this.socket.Close();
        }
    }
}
