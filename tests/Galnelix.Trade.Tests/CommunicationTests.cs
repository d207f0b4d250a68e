/*
 * Runs TCPServer and TCPClient over the loopback interface and checks the framing they share: each
 * message starts with a header of three 4-byte integers (body length, protocol version and message
 * type), as built by Header. The tests cover a round trip in both directions and rejection of
 * another version's header on either side. They also check that each lost connection raises
 * exactly one CloseSocket and delivers no data, including a truncated or oversized message, and
 * that ConnectFail is raised when the server drops the client. FreePort and StartServer are also
 * used by ConfigureTests.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Galnelix.Framework.Communication;
using Xunit;

namespace Galnelix.Trade.Tests
{
    public class CommunicationTests
    {
        /// <summary>
        /// Binding port 0 lets the operating system choose an unused port, which is read back and
        /// released for the server to take.
        /// </summary>
        internal static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        internal static TCPServer StartServer(int port, int version)
        {
            var server = new TCPServer(port, 10, version);
            // Listen runs on a background thread, which does not keep the test process alive, and
            // the sleep gives it time to start listening before clients connect.
            new Thread(server.Listen) { IsBackground = true }.Start();
            Thread.Sleep(200);
            return server;
        }

        [Fact]
        public void ServerAndClient_ExchangeMessagesBothWays()
        {
            int port = FreePort();
            TCPServer server = StartServer(port, 3);
            string longBody = new string('价', 1500);
            ReceiveData atServer = null, atClient = null;
            var serverGot = new ManualResetEvent(false);
            var clientGot = new ManualResetEvent(false);
            server.ReceiveData += (skt, data, speed) => { atServer = data; serverGot.Set(); server.Send(skt, 7, longBody); };

            var client = new TCPClient("127.0.0.1", port, 3);
            Socket socket = null;
            client.ConnectSucc += skt => socket = skt;
            client.ReceiveData += (skt, data, speed) => { atClient = data; clientGot.Set(); };
            client.Connect();
            // Send uses the socket captured by ConnectSucc, so this relies on Connect having
            // raised that event before it returns.
            client.Send(socket, 5, "你好 hello");

            Assert.True(serverGot.WaitOne(5000));
            Assert.Equal(5, atServer.Type);
            Assert.Equal("你好 hello", atServer.Data);
            Assert.True(clientGot.WaitOne(5000));
            Assert.Equal(7, atClient.Type);
            Assert.Equal(longBody, atClient.Data);
        }

        [Fact]
        public void HeaderOfAnotherVersion_ClosesTheConnection()
        {
            int port = FreePort();
            TCPServer server = StartServer(port, 3);
            var closed = new ManualResetEvent(false);
            server.CloseSocket += skt => closed.Set();
            // On accept, a TCPClient built with version 4 is used only to write a version-4
            // message onto the accepted socket. The version-3 client rejects it and raises
            // ConnectFail.
            server.Accept += skt => new TCPClient("127.0.0.1", port, 4).Send(skt, 1, "from another version");

            var client = new TCPClient("127.0.0.1", port, 3);
            var failed = new ManualResetEvent(false);
            Socket socket = null;
            client.ConnectSucc += skt => socket = skt;
            client.ConnectFail += skt => failed.Set();
            client.Connect();
            Assert.True(failed.WaitOne(5000));

            var raw = new TcpClient("127.0.0.1", port);
            // The reverse case: a raw connection sends a version-9 header to the version-3 server,
            // which raises CloseSocket.
            new TCPClient("127.0.0.1", port, 9).Send(raw.Client, 1, "x");
            Assert.True(closed.WaitOne(5000));
        }

        [Fact]
        public void ServerClose_IsRaisedOnceAndNothingDelivered_WhenThePeerLeavesOrSendsAnOversizedHeader()
        {
            int port = FreePort();
            TCPServer server = StartServer(port, 3);
            Assert.Throws<SocketException>(() => new TCPServer(port, 10, 3).Listen());
            int closes = 0, received = 0;
            server.CloseSocket += skt => Interlocked.Increment(ref closes);
            server.ReceiveData += (skt, data, speed) => Interlocked.Increment(ref received);

            new TcpClient("127.0.0.1", port).Close();
            Assert.True(SpinWait.SpinUntil(() => closes == 1, 5000));

            var cut = new TcpClient("127.0.0.1", port);
            // The header announces 100 body bytes, but only 10 follow before the close.
            cut.Client.Send(Header(100, 3, 1).Concat(new byte[10]).ToArray());
            cut.Close();
            Assert.True(SpinWait.SpinUntil(() => closes == 2, 5000));

            var oversized = new TcpClient("127.0.0.1", port);
            // A length of int.MaxValue ends the connection without the peer closing. The pause
            // then checks that no late second close or delivery follows.
            oversized.Client.Send(Header(int.MaxValue, 3, 1));
            Assert.True(SpinWait.SpinUntil(() => closes == 3, 5000));
            Thread.Sleep(300);
            Assert.Equal(3, closes);
            Assert.Equal(0, received);
        }

        [Fact]
        public void ClientConnectFail_IsRaisedWhenTheServerCloses()
        {
            int port = FreePort();
            TCPServer server = StartServer(port, 3);
            server.Accept += skt => server.ShutDown(skt);
            var client = new TCPClient("127.0.0.1", port, 3);
            var failed = new ManualResetEvent(false);
            client.ConnectFail += skt => failed.Set();
            client.Connect();
            Assert.True(failed.WaitOne(5000));
        }

        private static byte[] Header(int length, int version, int type)
        {
            // Each field is 4 bytes in BitConverter's byte order, so Header(100, 3, 1) gives 12
            // bytes: length 100, version 3, type 1.
            return BitConverter.GetBytes(length).Concat(BitConverter.GetBytes(version)).Concat(BitConverter.GetBytes(type)).ToArray();
        }
    }
}
