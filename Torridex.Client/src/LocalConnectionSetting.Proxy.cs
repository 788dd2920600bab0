/*
 * Accepts a server reply of the form address:port as the proxy endpoint only if it parses and its
 * address is loopback or in a private IPv4 range; the ref string is then replaced with the
 * endpoint's own text.
 */
using System.Net;

namespace Torridex.Client
{
    public partial class LocalConnectionSetting
    {
        /// <summary>
        /// 服务器给出的代理（内网地址）。
        /// </summary>
        public IPEndPoint Proxy { get; private set; }

        /// <summary>
        /// 把服务器回复的句柄当作代理地址（"地址:端口"）；不是内网可用的地址时返回 false。
        /// </summary>
        public bool SetProxy(ref string handle)
        {
            IPEndPoint endPoint;
            if (!handle.Contains(":") || !IPEndPoint.TryParse(handle, out endPoint) || !IsIntranet(endPoint.Address))
                return false;
            Proxy = endPoint;
            // Only reached on success; when the method returns false, both Proxy and handle keep
            // their old values.
            handle = endPoint.ToString();
            return true;
        }

        static bool IsIntranet(IPAddress address)
        {
            var b = address.GetAddressBytes();
            return IPAddress.IsLoopback(address) || b[0] == 10 || (b[0] == 172 && b[1] >= 16 && b[1] < 32) || (b[0] == 192 && b[1] == 168);
        }
    }
}
