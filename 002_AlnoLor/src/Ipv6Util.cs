using System.Net;
using System.Net.Sockets;

/// <summary>
/// Resolves a host for connecting on IPv4 or IPv6-only networks: gives its first address and that
/// address's family, preferring IPv4. A host that does not resolve leaves both as they were.
/// </summary>
public static class Ipv6Util
{
    public static void GetIPAddress(string host, ref string ip, ref AddressFamily family)
    {
        IPAddress[] addresses;
        try
        {
            addresses = Dns.GetHostAddresses(host);
        }
        catch (SocketException)
        {
            return;
        }
        IPAddress chosen = null;
        foreach (IPAddress address in addresses)
        {
            if (chosen == null || (address.AddressFamily == AddressFamily.InterNetwork && chosen.AddressFamily != AddressFamily.InterNetwork))
                chosen = address;
        }
        if (chosen == null)
            return;
        ip = chosen.ToString();
        family = chosen.AddressFamily;
    }
}
