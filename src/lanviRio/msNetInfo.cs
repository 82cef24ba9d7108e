/*
 * Gives local and remote host identity: machine name, user name, IP address and MAC address, plus
 * direct kernel32 imports. GetPcMAC resolves a name through DNS to its first IPv4 address and
 * passes it to GetIpMAC, which asks SendARP for the hardware address. With no argument, GetIpMAC
 * uses GetPcIP, which in turn uses GetPcName. The DNS and ARP methods return an error as
 * "input(message)" text instead of throwing, so callers must tell results from errors by their
 * content. The DllImport declarations tie this class to Windows.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace lanviRio
{
    /// <summary>
    /// 網路資訊類別
    /// </summary>
    public static class msNetInfo
    {
        /// <summary>
        /// 取得目前行程ID
        /// </summary>
        /// <returns></returns>
        [DllImport("kernel32.dll", EntryPoint = "GetCurrentProcessId")]
        extern public static uint GetCurrentProcessId();
        /// <summary>
        /// GetLastError
        /// </summary>
        /// <returns></returns>
        [DllImport("kernel32.dll", EntryPoint = "GetLastError")]
        extern public static uint GetLastError();
        /// <summary>
        /// Sleep多久
        /// </summary>
        /// <param name="dwmilliseconds"></param>
        [DllImport("kernel32.dll", EntryPoint = "Sleep")]
        extern public static void Sleep(uint dwmilliseconds);
        /// <summary>
        /// SendARP fills mac with the hardware address bytes, and length is in/out: the buffer size
        /// going in, the bytes written coming out.
        /// </summary>
        [DllImport("Iphlpapi.dll", EntryPoint = "SendARP")]
        private static extern int SendARP(Int32 dest, Int32 host, ref Int64 mac, ref Int32 length);

        /// <summary>
        /// inet_addr turns dotted IPv4 text into the 32-bit value that SendARP expects.
        /// </summary>
        [DllImport("Ws2_32.dll", EntryPoint = "inet_addr")]
        private static extern Int32 inet_addr(string ip);
        /// <summary>
        /// 取得PC名稱
        /// </summary>
        /// <param name="PcIP">PC名稱</param>
        /// <returns></returns>
        public static string GetPcName(string PcIP = null)
        {
            // Null or empty returns the local name without a DNS lookup.
            if (string.IsNullOrEmpty(PcIP))
                return System.Environment.MachineName;
            try
            {
                //根據主機名或IP地址獲取相關信息主機名，主機別名，IP地址。
                IPHostEntry remoteHost = Dns.GetHostEntry(PcIP);

                // HostName is the name DNS returns, which may differ from the text passed in.
                return remoteHost.HostName;
            }
            catch (Exception e)
            {
                // A failed lookup returns the input followed by the exception message in
                // parentheses.
                return string.Format("{0}({1})", PcIP, e.Message);
            }
        }

        /// <summary>
        /// 取得PCIP
        /// </summary>
        /// <param name="PcName">PC IP</param>
        /// <returns></returns>
        public static string GetPcIP(string PcName = null)
        {
            try
            {
                //獲取DNS服務器的別名清單
                if (string.IsNullOrEmpty(PcName))
                    PcName = GetPcName();

                IPAddress[] Addresslist = Dns.GetHostEntry(PcName).AddressList;
                if (Addresslist.Length <= 0)
                    return "";

                int cnt = 0;
                for (int i = 0; i < Addresslist.Length; i++)
                {
                    // This selects the first address whose text contains a dot, which is how IPv4
                    // text is written. If none does, cnt stays 0 and the first address is
                    // returned.
                    if (Addresslist[i].ToString().IndexOf('.') >= 0)
                    {
                        cnt = i;
                        break;
                    }
                }
                return (Addresslist[cnt].ToString());
            }
            catch (Exception e)
            {
                return string.Format("{0}({1})", PcName, e.Message);
            }
        }
        
        /// <summary>
        /// 取得PCMAC
        /// </summary>
        /// <param name="PcName">PC名稱</param>
        /// <returns></returns>
        public static string GetPcMAC(string PcName = null)
        {
            if (string.IsNullOrEmpty(PcName))
                PcName = GetPcName();
            try
            {
                //獲取DNS服務器的別名清單
                string ip = Dns.GetHostEntry(PcName).AddressList.First(a => a.AddressFamily == AddressFamily.InterNetwork).ToString();

                return GetIpMAC(ip);
            }
            catch (Exception e)
            {
                // msLog.Error writes its arguments joined by spaces, and the caller recorded is
                // GetPcMAC.
                msLog.Error("rbFunction", "GetPcMAC() {0}", e.Message);
                return string.Format("{0}({1})", PcName, e.Message);
            }
        }

        /// <summary>
        /// 取得IP的實體位置
        /// </summary>
        /// <param name="PcIP">IP</param>
        /// <returns></returns>
        public static string GetIpMAC(string PcIP = null)
        {
            /*參考:http://stackoverflow.com/questions/3316601/speed-up-finding-mac-address-based-on-ip-address */
            if (string.IsNullOrEmpty(PcIP))
                PcIP =  GetPcIP();

            Int32 ldest = inet_addr(PcIP);

            try
            {
                Int64 macinfo = new Int64();
                // Six bytes is the length of an Ethernet hardware address.
                Int32 len = 6;
                int res = SendARP(ldest, 0, ref macinfo, ref len);
                // A non-zero result is a Win32 error code. Throwing it as Win32Exception lets the
                // common catch build the error text from its message.
                if (res != 0)
                    throw new Win32Exception(res);
                // Only the first six of the eight bytes hold the address. They come out as
                // hyphen-separated uppercase hex pairs, such as "00-1A-2B-3C-4D-5E".
                return BitConverter.ToString(BitConverter.GetBytes(macinfo), 0, 6);
            }
            catch (Exception e)
            {
                msLog.Error("rbFunction", "GetIpMAC() {0}", e.Message);
                return string.Format("{0}({1})", PcIP, e.Message);
            }
        }
        /// <summary>
        /// 目前PC登入者名稱
        /// </summary>
        /// <returns></returns>
        public static string GetPcUserName()
        {
            return System.Environment.UserName;
        }
    }

}
