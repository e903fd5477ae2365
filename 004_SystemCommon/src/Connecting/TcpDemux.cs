/*
 * Multiplexes named, typed channels over one TcpDirect byte connection in both directions. Each
 * transmit channel sends a frame whenever its signal is set. A frame is three BinaryFormatter
 * objects: the channel name, the error text and the value. Incoming bytes are queued, cut into
 * frames the same way and routed by name to the matching receive channel, which checks the value's
 * type. Process must be called periodically to send the heartbeat, and Status reports connection
 * state, routing warnings and parse errors.
 */
using System.Common.Core;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;


namespace System.Common.Connecting
{
    public class TcpDeMux : Parent, IDisposable
    {
        /// <summary>
        /// Holds bytes received but not yet parsed, since a frame can arrive split over several
        /// reads.
        /// </summary>
        private readonly Queue<byte> _receiveBuffer = new Queue<byte>();
        private readonly Dictionary<string, IChannelRead> _txChannels = new Dictionary<string, IChannelRead>();
        private readonly Dictionary<string, IChannelRead> _rxChannels = new Dictionary<string, IChannelRead>();
        /// <summary>
        /// For each receive channel, the routine that turns a deserialized untyped signal into that
        /// channel's type, keyed by the name the peer writes first in each frame.
        /// </summary>
        private readonly Dictionary<string, Job<ISignal>> _rxChannelUpdaters = new Dictionary<string, Job<ISignal>>();
        private readonly TcpDirect _tcpDirect;
        private readonly ChannelReadWriteT<String> _statusChannel = new ChannelReadWriteT<string>();
        private readonly IChannelReadWriteT<byte> _heartbeatSend;
        private readonly IChannelReadT<byte> _heartbeatReceive;
        private readonly Stopwatch _heartbeatMeasure = new Stopwatch();
        private readonly ChannelTypesBinder _binder = new ChannelTypesBinder();

        public TcpDeMux(Boolean server, String address, Int32 port)
        {
            _tcpDirect = new TcpDirect(server, address, port);
            _tcpDirect.ChannelRx.SignalSet += ChannelRx_SignalSet;
            _tcpDirect.Status.SignalSet += (sender, e) =>
            {
                if (_tcpDirect != null)
                {
                    // Mirrors every TcpDirect status into Status; parse warnings and errors go to
                    // the same channel, so the latest of either wins.
                    _statusChannel.SourceT = _tcpDirect.Status.SignalT;
                }
            };
            Add("TcpDirect", _tcpDirect);
            Add("Status", Status);
            // The names are crossed between server and client: the server sends on HeartBeatSend
            // and listens on HeartBeatReceive, and the client does the reverse. Each side's
            // transmit name therefore matches the peer's receive name; T is inferred as byte from
            // the fields.
            AddTxChannel(server ? "HeartBeatSend" : "HeartBeatReceive", out _heartbeatSend);
            AddRxChannel(server ? "HeartBeatReceive" : "HeartBeatSend", out _heartbeatReceive);
        }

        public IChannelReadT<String> Status { get { return _statusChannel; } }

        public Boolean IsConnected { get { return _tcpDirect.IsConnected; } }

        public void AddTxChannel<T>(String name, out IChannelReadWriteT<T> channel)
        {
            if (String.IsNullOrEmpty(name)) throw new ArgumentNullException("name");
            if (_txChannels.ContainsKey(name)) throw new ArgumentException("name");
            // Only T itself is checked; a value whose runtime type or fields cannot be serialized
            // still fails at send time and ends in the catch below.
            if (!Attribute.IsDefined(typeof(T), typeof(SerializableAttribute))) throw new System.Runtime.Serialization.SerializationException("type is not Serializable");
            var channelSource = new ChannelReadWriteT<T>();
            channel = channelSource;
            Add(name, channel);
            _txChannels[name] = channel;
            EventHandler send = null;
            // Runs synchronously inside every set on the channel, including sets that leave the
            // value unchanged, so each set produces one frame; a null error goes out as an empty
            // string.
            send = (sender, e) =>
            {
                try
                {
                    var memoryStream = new MemoryStream();
                    var binaryFormatter = new BinaryFormatter();
                    binaryFormatter.Serialize(memoryStream, name);
                    binaryFormatter.Serialize(memoryStream, channelSource.SignalError ?? String.Empty);
                    binaryFormatter.Serialize(memoryStream, channelSource.SignalValueT);
                    _tcpDirect.ChannelTx.SourceValueT = memoryStream.ToArray();
                }
                catch (Exception ex)
                {
                    // reported on the channel without sending the same value again
                    channelSource.SignalSet -= send;
                    channelSource.SourceError = ex.ToString();
                    channelSource.SignalSet += send;
                }
            };
            channel.SignalSet += send;
        }

        public void AddRxChannel<T>(String name, out IChannelReadT<T> channel)
        {
            if (String.IsNullOrEmpty(name)) throw new ArgumentNullException("name");
            if (_rxChannels.ContainsKey(name)) throw new ArgumentException("name");
            if (!Attribute.IsDefined(typeof(T), typeof(SerializableAttribute))) throw new System.Runtime.Serialization.SerializationException("type is not Serializable");
            var channelSource = new ChannelReadWriteT<T>();
            channel = channelSource;
            Add(name, channel);
            _rxChannels[name] = channelSource;
            _binder.Allow(typeof(T));
            // Values arrive as Object. A T is passed through with the peer's error, and null is
            // passed only when T accepts null. For example, an int channel receiving null gets 0
            // with a "type not matched" error.
            _rxChannelUpdaters[name] = new Job<ISignal>(signal =>
            {
                if (signal == null) throw new ArgumentNullException("signal");
                if (signal.Value is T || signal.Value == null && default(T) == null)
                {
                    channelSource.SourceT = new SignalT<T>((T)signal.Value, signal.Error);
                }
                else
                {
                    channelSource.SourceT = new SignalT<T>(default(T), string.Format("type not matched: {0} != {1}", signal.Value != null ? signal.Value.GetType().ToString() : "null", typeof(T)));
                }
            });
        }
        public override void Process()
        {
            base.Process();
            // The stopwatch starts on the first call, and a heartbeat goes out on any call that
            // finds more than 500 ms elapsed, so the real interval depends on how often Process
            // runs.
            if (!_heartbeatMeasure.IsRunning)
            {
                _heartbeatMeasure.Start();
            }
            if (_heartbeatMeasure.Elapsed > TimeSpan.FromMilliseconds(500))
            {
                if (_heartbeatSend != null)
                {
                    _heartbeatSend.SourceValueT = 255;
                }
                _heartbeatMeasure.Reset();
                _heartbeatMeasure.Start();
            }
        }

        public void Dispose()
        {
            _tcpDirect.Dispose();
        }

        private void ChannelRx_SignalSet(object sender, EventArgs e)
        {
            // Appends the latest chunk, then parses as many complete frames as the buffer holds;
            // the loop ends once an attempt consumes nothing.
            foreach (byte b in _tcpDirect.ChannelRx.SignalValueT)
            {
                _receiveBuffer.Enqueue(b);
            }
            var testFailed = true;
            while (testFailed)
            {
                var receiveBuffer = _receiveBuffer.ToArray();
                if (receiveBuffer != null)
                {
                    var consumed = 0L;
                    var memoryStream = new MemoryStream(receiveBuffer);
                    try
                    {
                        var binaryFormatter = new BinaryFormatter { Binder = _binder };
                        try
                        {
                            var channel = (binaryFormatter.Deserialize(memoryStream)) as String;
                            var error = (binaryFormatter.Deserialize(memoryStream)) as String;
                            var valueObject = binaryFormatter.Deserialize(memoryStream);

                            // Recorded before routing, so an exception from the lookup or the
                            // updater drops only this frame; a null channel name, for instance,
                            // makes ContainsKey throw into the general catch.
                            consumed = memoryStream.Position;
                            if (_rxChannelUpdaters.ContainsKey(channel))
                            {
                                _rxChannelUpdaters[channel]((new SignalT<Object>(valueObject, error)));
                            }
                            else
                            {
                                _statusChannel.SourceT = new SignalT<String>("Warning", String.Format("channel not matched: \"{0}\"", channel));
                            }
                        }
                        catch (SerializationException ex)
                        {
                            // not enough data yet, unless the parser stopped before its end: then the
                            // data is malformed or of a type no channel takes, and is dropped
                            if (memoryStream.Position < memoryStream.Length)
                            {
                                consumed = receiveBuffer.Length;
                                _statusChannel.SourceT = new SignalT<String>("ERROR", ex.ToString());
                            }
                        }
                        catch (Exception ex)
                        {
                            // Nothing recorded and the stream not read to its end means parsing
                            // failed; the whole buffer is dropped so the same bytes are not
                            // retried forever.
                            if (consumed == 0 && memoryStream.Position < memoryStream.Length)
                            {
                                consumed = receiveBuffer.Length;
                            }
                            // Only the first error in a run is reported, which avoids a Status
                            // event for each repeated failure.
                            if (_statusChannel.SignalValueT != "ERROR")
                            {
                                _statusChannel.SourceT = new SignalT<String>("ERROR", ex.ToString());
                            }
                        }
                    }
                    finally
                    {
                        memoryStream.Dispose();
                    }
                    if (consumed > 0)
                    {
                        // Example: with 120 bytes queued and the first frame ending at position
                        // 80, 80 bytes are dequeued and the next pass parses the remaining 40.
                        while (consumed-- > 0)
                        {
                            _receiveBuffer.Dequeue();
                        }
                    }
                    else
                    {
                        testFailed = false;
                    }
                }
            }
        }

        // Only the types of the receiving channels (with their type arguments and element types)
        // are read from the peer; any other type is refused before it is created.
        private sealed class ChannelTypesBinder : SerializationBinder
        {
            private readonly HashSet<Type> _types = new HashSet<Type>();

            public void Allow(Type type)
            {
                // Add returns false for a type already present, which stops the recursion; for
                // example, List<int[]> adds List<int[]>, int[] and int.
                if (_types.Add(type))
                {
                    foreach (var argument in type.GetGenericArguments()) Allow(argument);
                    if (type.HasElementType) Allow(type.GetElementType());
                }
            }

            /// <summary>
            /// Matches on the full type name only and ignores the assembly name sent by the peer.
            /// </summary>
            public override Type BindToType(String assemblyName, String typeName)
            {
                foreach (var type in _types)
                {
                    if (type.FullName == typeName) return type;
                }
                throw new SerializationException(String.Format("type not allowed: {0}", typeName));
            }
        }
    }
}
