/*
 * Checks msNetInfo against the .NET runtime's own view of the machine: process id, a timed sleep,
 * MAC lookup for each address, machine and user names, and name-to-address resolution.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using lanviRio;
using Xunit;

namespace lanviRio.Tests
{
    public class msNetInfoTests
    {
        [Fact]
        public void Kernel32Calls_GiveProcessIdSleepAndLastError()
        {
            Assert.Equal((uint)Process.GetCurrentProcess().Id, msNetInfo.GetCurrentProcessId());
            Stopwatch watch = Stopwatch.StartNew();
            msNetInfo.Sleep(200);
            // The 195 ms bound allows for timer granularity around the 200 ms sleep.
            Assert.True(watch.ElapsedMilliseconds >= 195, watch.ElapsedMilliseconds.ToString());
            Assert.True(msNetInfo.GetLastError() >= 0);
        }

        [Fact]
        public void GetIpMAC_OfOwnAddresses_IsTheirInterfacesAddress()
        {
            int checkedAddresses = 0;
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces().Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback))
            {
                // The MAC in the expected form: uppercase hex pairs joined by dashes.
                string mac = string.Join("-", ni.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("X2")));
                foreach (UnicastIPAddressInformation address in ni.GetIPProperties().UnicastAddresses.Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork))
                {
                    Assert.Equal(mac, msNetInfo.GetIpMAC(address.Address.ToString()));
                    checkedAddresses++;
                }
            }
            // Fails if no IPv4 address was found, so the loop cannot pass without checking
            // anything.
            Assert.NotEqual(0, checkedAddresses);
            Assert.Matches("^([0-9A-F]{2}-){5}[0-9A-F]{2}$", msNetInfo.GetPcMAC());
            Assert.StartsWith("203.0.113.1(", msNetInfo.GetIpMAC("203.0.113.1"));
        }

        [Fact]
        public void NameCalls_GiveThisMachinesNamesAndAddresses()
        {
            Assert.Equal(Environment.MachineName, msNetInfo.GetPcName());
            Assert.Matches(@"^\d+\.\d+\.\d+\.\d+$", msNetInfo.GetPcIP());
            Assert.Equal("127.0.0.1", msNetInfo.GetPcIP("localhost"));
            Assert.Matches(@"^[^()]+$", msNetInfo.GetPcName("127.0.0.1"));
            Assert.Equal(Environment.UserName, msNetInfo.GetPcUserName());
        }
    }
}
