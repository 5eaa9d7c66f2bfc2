/*
 * Resolves the machine's own host name through DNS and returns the first IPv4 address in the order
 * the resolver lists them, skipping IPv6 entries.
 */
using System;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

namespace Evvezo.Acm
{
    public static class IPManager
    {
        public static string GetLocalIPAddress()
        {
            var host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (var ip in host.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    return ip.ToString();
                }
            }
            // Reached when the address list holds no IPv4 entry, including when the list is empty.
            throw new Exception("No network adapters with an IPv4 address in the system!");
        }
    }
}
