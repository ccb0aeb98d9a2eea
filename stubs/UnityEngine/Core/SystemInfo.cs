// Stand-in for the engine's UnityEngine.SystemInfo and DeviceType: a handheld device whose unique identifier is
// derived from the machine and user name, so it stays the same from run to run.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum DeviceType
    {
        Handheld = 1
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                using (var sha = SHA1.Create())
                {
                    byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                    var sb = new StringBuilder();
                    foreach (byte b in hash) sb.Append(b.ToString("x2"));
                    return sb.ToString();
                }
            }
        }

        public static string deviceModel { get { return "Headless Device"; } }

        public static string deviceName { get { return Environment.MachineName; } }

        public static DeviceType deviceType { get { return DeviceType.Handheld; } }
    }
}
