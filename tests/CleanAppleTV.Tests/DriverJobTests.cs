using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Crestron.SimplSharp;
using Resources;
using Xunit;

namespace CleanAppleTV.Tests
{
    public class DriverJobTests
    {
        [Fact]
        public void DriverStartRegistersConsoleCommandsListensOnLoopbackLogsRefusedLicenceAndPublishesEmptyApps()
        {
            int mark = Harness.ConsoleMark;
            using (Driver driver = new Driver())
            {
                Assert.NotNull(CrestronConsole.RunLine(TextTable.h()));
                Assert.NotNull(CrestronConsole.RunLine(TextTable.j()));
                Assert.True(Harness.WaitForConsole(mark, TextTable.he()));
                Assert.Contains(Harness.ConsoleSince(mark), line => line.Contains(TextTable.he() + "not licensed"));
                Assert.Equal(2, driver.Entity.MediaDeviceNodes.Count);
                using (UdpClient client = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                {
                    client.Client.ReceiveTimeout = 5000;
                    byte[] request = Encoding.UTF8.GetBytes(TextTable.aW() + "|1|" + TextTable.BF());
                    client.Send(request, request.Length, new IPEndPoint(IPAddress.Loopback, 46320));
                    IPEndPoint remote = new IPEndPoint(IPAddress.Any, 0);
                    string reply = Encoding.UTF8.GetString(client.Receive(ref remote));
                    Assert.StartsWith(TextTable.aW() + "|1|" + TextTable.Bs(), reply);
                }
            }
        }
    }
}
