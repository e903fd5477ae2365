/*
 * Tests TcpDeMux, which carries named, typed channels between two endpoints, over real loopback
 * sockets. Each test takes a free port and creates a server (first argument true) and a client on
 * it. It adds a transmit channel on the server and a receive channel of the same name on the
 * client. It then alternates Process on both, with short sleeps, until the expected value arrives
 * or 20 seconds pass. The cases are: value and error travelling together, a value that cannot be
 * serialized, and a type the client refuses.
 */
namespace System.Common.Tests
{
    using System.Collections.Generic;
    using System.Common.Connecting;
    using System.Common.Core;
    using System.Diagnostics;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;
    using Xunit;

    public class ConnectingTests
    {
        /// <summary>
        /// Port 0 lets the system choose a free port, which is read back and released for the
        /// TcpDeMux pair to use.
        /// </summary>
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void TcpDeMuxCarriesTypedValueAndErrorOverLoopback()
        {
            var port = FreePort();
            using (var server = new TcpDeMux(true, "127.0.0.1", port))
            using (var client = new TcpDeMux(false, "127.0.0.1", port))
            {
                var statuses = new List<string>();
                // Records every status value the server reports, so the loop can wait for
                // TcpDirect.OK.
                server.Status.SignalChanged += (s, e) => statuses.Add(server.Status.SignalValueT);
                IChannelReadWriteT<string> tx;
                IChannelReadT<string> rx;
                server.AddTxChannel("Text", out tx);
                client.AddRxChannel("Text", out rx);

                var watch = Stopwatch.StartNew();
                var sent = false;
                while (rx.SignalValueT != "hello" && watch.Elapsed < TimeSpan.FromSeconds(20))
                {
                    server.Process();
                    client.Process();
                    // Sends once, and only after the server has reported OK.
                    if (!sent && statuses.Contains(TcpDirect.OK))
                    {
                        // A SignalT carries a value and an error together, and both must reach the
                        // receiver.
                        tx.SourceT = new SignalT<string>("hello", "remote error");
                        sent = true;
                    }
                    Thread.Sleep(10);
                }
                Assert.Equal("hello", rx.SignalValueT);
                Assert.Equal("remote error", rx.SignalError);
                Assert.Equal(TcpDirect.OK, server.Status.SignalValueT);
                // A channel of type Thread is refused with a SerializationException when it is
                // added, before anything is sent.
                Assert.Throws<Runtime.Serialization.SerializationException>(() => server.AddTxChannel("Bad", out IChannelReadWriteT<Thread> bad));
            }
        }

        [Fact]
        public void TcpDeMuxReportsAValueItCannotSendOnceAndSendsTheNextOne()
        {
            var port = FreePort();
            using (var server = new TcpDeMux(true, "127.0.0.1", port))
            using (var client = new TcpDeMux(false, "127.0.0.1", port))
            {
                IChannelReadWriteT<List<object>> tx;
                IChannelReadT<List<object>> rx;
                server.AddTxChannel("Any", out tx);
                client.AddRxChannel("Any", out rx);
                var sets = 0;
                tx.SignalSet += (s, e) => sets++;

                // A list holding a Thread cannot be serialized. The write is expected to raise
                // SignalSet twice and leave the exception's name in the error, without throwing.
                tx.SourceValueT = new List<object> { Thread.CurrentThread };

                Assert.Equal(2, sets);
                Assert.Contains("SerializationException", tx.SignalError);
                var watch = Stopwatch.StartNew();
                while (rx.SignalValueT == null && watch.Elapsed < TimeSpan.FromSeconds(20))
                {
                    server.Process();
                    client.Process();
                    // Sets the later value on every pass once connected; the test checks only that
                    // it arrived.
                    if (server.IsConnected)
                        tx.SourceT = new SignalT<List<object>>(new List<object> { "later" }, "");
                    Thread.Sleep(10);
                }
                Assert.Equal("later", rx.SignalValueT.Single());
            }
        }

        [Fact]
        public void TcpDeMuxRefusesATypeNoChannelTakesAndReceivesTheNextMessage()
        {
            var port = FreePort();
            using (var server = new TcpDeMux(true, "127.0.0.1", port))
            using (var client = new TcpDeMux(false, "127.0.0.1", port))
            {
                IChannelReadWriteT<Version> other;
                IChannelReadWriteT<string> tx;
                IChannelReadT<string> rx;
                server.AddTxChannel("Other", out other);
                server.AddTxChannel("Text", out tx);
                client.AddRxChannel("Text", out rx);

                var watch = Stopwatch.StartNew();
                var sent = 0;
                while (rx.SignalValueT != "hello" && watch.Elapsed < TimeSpan.FromSeconds(20))
                {
                    server.Process();
                    client.Process();
                    // Waits for both sides: the client's status must be OK and the server must be
                    // connected.
                    if (sent == 0 && client.Status.SignalValueT == TcpDirect.OK && server.IsConnected)
                    {
                        // The client has no channel named Other, so it is expected to report ERROR
                        // that names System.Version.
                        other.SourceValueT = new Version(1, 2);
                        sent = 1;
                    }
                    if (sent == 1 && client.Status.SignalValueT == TcpDirect.ERROR)
                    {
                        Assert.Contains("type not allowed: System.Version", client.Status.SignalError);
                        // After that error the connection must still work: the next message on
                        // Text has to arrive.
                        tx.SourceValueT = "hello";
                        sent = 2;
                    }
                    Thread.Sleep(10);
                }
                // A value of 2 shows the ERROR step happened before hello arrived.
                Assert.Equal(2, sent);
                Assert.Equal("hello", rx.SignalValueT);
            }
        }
    }
}
