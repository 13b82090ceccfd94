/*
 * Holds a host string and a port as a value compared on both fields, printed as host:port and
 * parsed back from that form, with a text check for private addresses.
 */
using System;
using System.Text.RegularExpressions;

namespace CoreUtil
{
    public class ServerAddress
    {
        public string ipAddress;
        public int port;
        
        public ServerAddress(string _ipAddress, int _port)
        {
            ipAddress = _ipAddress;
            port = _port;
        }
        
        /// <summary>
        /// Matches Equals, since equal addresses share both the host string and the port and so
        /// give the same sum; ipAddress must be non-null.
        /// </summary>
        public override int GetHashCode()
        {
            return ipAddress.GetHashCode() + port;
        }
        
        public override bool Equals(object obj)
        {
            ServerAddress other = obj as ServerAddress;
            
            if (other == null)
            {
                return false;
            }
            
            // String == compares by ordinal value, so hosts differing only in letter case are
            // unequal.
            return (other.ipAddress == ipAddress && other.port == port);
        }
        
        public override string ToString()
        {
            return ipAddress + ":" + port.ToString();
        }
        
        /// <summary>
        /// A plain text prefix test; no name is resolved. Covers 10/8, 172.16/12, 192.168/16 and
        /// loopback.
        /// </summary>
        public bool IsPrivateIP()
        {
            return ipAddress.StartsWith("10.") || Regex.IsMatch(ipAddress, @"^172\.(1[6-9]|2[0-9]|3[01])\.") || ipAddress.StartsWith("192.168.") || ipAddress.StartsWith("localhost") || ipAddress.StartsWith("127.");
        }
        
        /// <summary>
        /// Splits on every colon and uses only the first two pieces, so "host:8080" gives host and
        /// 8080. A missing port makes parts[1] throw, and a non-numeric one makes int.Parse throw.
        /// </summary>
        public static ServerAddress FromString(string str)
        {
            string[] parts = str.Split(':');
            return new ServerAddress(parts[0], int.Parse(parts[1]));
        }
    }
}
