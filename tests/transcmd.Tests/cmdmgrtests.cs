using Newtonsoft.Json.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using transcmd;
using Xunit;

namespace transcmd.Tests
{
    // cmdmgr and cmdserver are process-wide singletons: every test that uses them stays in this class.
    public class cmdmgrtests
    {
        [Fact]
        public void sentcommandarrivesasjson()
        {
            cmdmgr.CreateInstance(41001);
            string received = null;
            ManualResetEventSlim arrived = new ManualResetEventSlim();
            cmdmgr.Instance.m_serverevent.CmdEvent += (s, e) => { received = e.msg; arrived.Set(); };
            cmdmgr.Instance.StartCmdServer();
            // Sent to the port this instance listens on.
            cmdmgr.Instance.SendCmdToRemote(41001, transcmdtype.topmost, "1");
            Assert.True(arrived.Wait(5000));
            cmdmgr.Instance.StopCmdServer();
            JObject json = JObject.Parse(received);
            Assert.Equal((int)transcmdtype.topmost, (int)json["type"]);
            Assert.Equal("1", (string)json["data"]);
            // a port that is taken is reported
            UdpClient taken = new UdpClient(new IPEndPoint(IPAddress.Loopback, 41007));
            // CreateInstance binds its port, so a taken port throws there rather than at start.
            Assert.Throws<SocketException>(() => cmdmgr.CreateInstance(41007));
            taken.Close();
        }

        [Fact]
        public void stopraisesnoeventandfreestheport()
        {
            // an empty receive during the stop came only in some rounds: a few rounds catch it
            for (int port = 41002; port < 41007; port++)
            {
                cmdmgr.CreateInstance(port);
                int events = 0;
                cmdmgr.Instance.m_serverevent.CmdEvent += (s, e) => Interlocked.Increment(ref events);
                cmdmgr.Instance.StartCmdServer();
                // Gives the server time to start receiving before it is stopped.
                Thread.Sleep(200);
                cmdmgr.Instance.StopCmdServer();
                // Lets any late event arrive before the count is checked.
                Thread.Sleep(200);
                Assert.Equal(0, events);
                // Binding succeeds only if the stop released the port.
                new UdpClient(new IPEndPoint(IPAddress.Loopback, port)).Close();
            }
            // started again after a stop, later or at once, the server listens again
            ManualResetEventSlim arrived = new ManualResetEventSlim();
            cmdmgr.Instance.m_serverevent.CmdEvent += (s, e) => arrived.Set();
            cmdmgr.Instance.StartCmdServer();
            cmdmgr.Instance.StopCmdServer();
            cmdmgr.Instance.StartCmdServer();
            // After the loop Instance is the one made for 41006, the last round's port.
            cmdmgr.Instance.SendCmdToRemote(41006, transcmdtype.topmost, "1");
            Assert.True(arrived.Wait(5000));
            cmdmgr.Instance.StopCmdServer();
        }
    }
}
