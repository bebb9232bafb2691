/*
 * Decides whether a configured IPv4 address can be reached from this machine. It first compares
 * the address with the local addresses and, only if there is no match, pings it. getRealIP relies
 * on GetAddressIP, and the three-part prefix comparison stands on its own.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace BX_SetIPParm_Dll_space
{
    class Class_IPComm
    {
        #region IP
        /// <summary>
        /// 获取本机所有可用的IP地址
        /// </summary>
        List<string> GetAddressIP()
        {

            List<string> ipList = new List<string>();
            // Resolves the host's own name and keeps only the IPv4 entries, stored in their string
            // form.
            foreach (IPAddress _IPAddress in Dns.GetHostAddresses(Dns.GetHostName()))
            {
                if (_IPAddress.AddressFamily == AddressFamily.InterNetwork)
                {
                    ipList.Add(_IPAddress.ToString());

                }
            }

            return ipList;
        }
        public int getRealIP(string strIP)
        {
            List<string> ipList = GetAddressIP();
            for (int i = 0; i < ipList.Count; i++)
            {
                if (ipList[i] == strIP)
                {
                    // -1 means the address belongs to this PC itself, so no ping is attempted.
                    return -1;
                }
            }
            int nresult = -2;
            // IPAddress.Parse throws on malformed text, and neither this method nor the wrapper
            // catches the exception.
            IPAddress ip = IPAddress.Parse(strIP);

            using (Ping ping = new Ping())
            {
                // The ping blocks with the default timeout, and any status other than Success
                // leaves the result at -2.
                PingReply priResult = ping.Send(ip);
                if(priResult.Status == IPStatus.Success)
                {
                    nresult = 0;
                }
            }
            return nresult;
        }
        private bool IsSameWangDuan(string strIP1, string strIP2)
        {
            bool result = false;
            try
            {
                string[] str1 = strIP1.Split('.');
                string[] str2 = strIP2.Split('.');
                if(str1[0] == str2[0] && str1[1] == str2[1] && str1[2] == str2[2])
                {
                    result= true;
                }
            }
            catch(Exception ex)
            {

            }
            return result;
        }


        #endregion
    }
}
