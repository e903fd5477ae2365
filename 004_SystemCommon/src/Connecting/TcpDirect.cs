/*
 * Runs one IPv4 TCP link by polling, either as a listener that accepts a single peer or as a
 * client that connects out, with socket operations begun asynchronously and checked through
 * IsCompleted rather than waited on. Byte arrays set on ChannelTx are appended to a byte queue
 * that the send iterator drains, and bytes read by the receive iterator are published on
 * ChannelRx. Each Process call first settles the connection state through TryReconnect and, once
 * connected, steps the send and receive machines once. ChannelStatus carries ERROR or OK text, and
 * its SignalSet handler recomputes IsConnected from it. Process must therefore be called
 * repeatedly from one loop, and Dispose closes everything.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Common.Core;

namespace System.Common.Connecting
{
	public class TcpDirect : Parent, IDisposable
	{
		/// <summary>
		/// Any status value other than ERROR counts as connected for IsConnected.
		/// </summary>
		public const string ERROR = "ERROR";
		public const string WARNING = "Warning";
		public const string OK = "Ok";

		private readonly bool   _server;
		private readonly IPEndPoint _ipEndPoint;

		/// <summary>
		/// Data socket: the accepted peer on the server side, or the socket this side connects with
		/// on the client side.
		/// </summary>
		private Socket       _connected = null;
		private IAsyncResult _asyncConnectingResult = null;

		/// <summary>
		/// Set once the link has been reported up, or once an attempt has finished without a
		/// pending operation; the next TryReconnect then rebuilds the socket and clears it.
		/// </summary>
		private bool         _wasConnected = false;
		private bool         _isConnected = false;

		/// <summary>
		/// Exists only between CreateServer and the collected accept, so each listen cycle serves
		/// one peer.
		/// </summary>
		private Socket       _listen = null;
		private IAsyncResult _asyncListenResult = null;

		private readonly ChannelReadWriteT<byte[]> _channelTx;
		private readonly ChannelReadWriteT<byte[]> _channelRx;

		private readonly ChannelReadWriteT<string> _channelStatus;

		/// <summary>
		/// Filled by the ChannelTx handler and emptied by the send iterator; bytes wait here while
		/// the link is down.
		/// </summary>
		private readonly Queue<byte>  _sendBuffer = new Queue<byte>();
		private readonly Machine     _sendMachine;
		private readonly Machine     _receiveMachine;

		public TcpDirect(bool server, string address, int port)
		{
			IPAddress ipAddress;

			try
			{
				ipAddress = IPAddress.Parse(address);
				_ipEndPoint = new IPEndPoint(ipAddress, port);

				_server = server;

				_channelTx = new ChannelReadWriteT<byte[]>(null, string.Empty, ChannelExtension.Comparer);
				// Each byte of the signalled array is queued, so arrays set before the next send
				// step are sent joined as one block; a null array adds nothing.
				_channelTx.SignalSet += (object sender, EventArgs e) =>
				{
					var values = ChannelTx.SignalValueT;
					if (values != null)
					{
						foreach (var value in values)
						{
							_sendBuffer.Enqueue(value);
						}
					}
				};
				Add("ChannelTx", _channelTx);

				_channelRx = new ChannelReadWriteT<byte[]>(null, string.Empty, ChannelExtension.Comparer);
				Add("ChannelRx", _channelRx);

				_channelStatus = new ChannelReadWriteT<string>();
				Add("ChannelStatus", _channelStatus);
				_channelStatus.SignalSet += (object sender, EventArgs e) =>
				{
					_isConnected = _channelStatus.SignalValueT != ERROR;
				};

				// The listen or connect starts here; only its IAsyncResult is kept, and completion
				// is picked up later by TryReconnect during Process.
				if (_server)
				{
					CreateServer(_ipEndPoint);
				}
				else
				{
					CreateClient(_ipEndPoint);
				}

				_sendMachine = new Machine(CreateSendTask());
				_receiveMachine = new Machine(CreateReceiveTask());
			}
			catch (Exception exception)
			{
				// Any listening socket already opened is closed, and the cause travels as the
				// inner exception.
				if (_listen != null)
				{
					_listen.Close();
				}
				throw new Exception("initialization error", exception);
			}
		}

		// interface

		public IChannelReadWriteT<byte[]> ChannelTx { get { return _channelTx; } }
		public IChannelReadT<byte[]> ChannelRx { get { return _channelRx; } }

		public IChannelReadT<string> Status { get { return _channelStatus; } }

		public bool IsConnected { get { return _isConnected; } }

		public override void Process()
		{
			base.Process();

			try
			{
				// A server has no data socket until an accept is collected, so it is polled here
				// before the null check below.
				if (_connected == null && _server)
				{
					TryReconnect();
				}
				if (_connected == null)
				{
					// Writing ERROR only when it is not already set keeps the status from being
					// rewritten on every call.
					if (_channelStatus.SignalValueT != ERROR)
					{
						_channelStatus.SourceT = new SignalT<string>(ERROR, "not connected");
					}
				}
				else if (!_connected.Connected)
				{
					// A socket exists but is not connected, because a connect is still pending or
					// the peer dropped, so the reconnect steps run.
					TryReconnect();
				}
				else
				{
					// OK is published only on the first connected pass after a (re)connect.
					if (_wasConnected == false)
					{
						_wasConnected = true;
						_channelStatus.SourceT = new SignalT<string>(OK, string.Empty);
					}

					_sendMachine.Process();
					_receiveMachine.Process();
				}
			}
			catch (Exception exception)
			{
				// Exceptions raised during processing become an ERROR status instead of leaving
				// Process.
				if (_channelStatus.SignalValueT != ERROR)
				{
					_channelStatus.SourceT = new SignalT<string>(ERROR, exception.ToString());
				}
			}
		}

		public void Dispose()
		{
			// The machines are disposed before the sockets they use are closed.
			_sendMachine.Dispose();
			_receiveMachine.Dispose();

			if (_connected != null)
			{
				_connected.Close();
				_connected = null;
			}
			if (_listen != null)
			{
				_listen.Close();
				_listen = null;
			}
		}

		// implementation

		private void CreateServer(IPEndPoint ipEndPoint)
		{
			// Both old sockets are closed first so the same endpoint can be bound again.
			if (_connected != null)
			{
				_connected.Close();
				_connected = null;
			}
			if (_listen != null)
			{
				_listen.Close();
				_listen = null;
			}

			_listen = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.IP);
			_listen.Bind(ipEndPoint);
			// The backlog is 1, and only one BeginAccept is issued per listener.
			_listen.Listen(1);
			_asyncListenResult = _listen.BeginAccept(null, _listen);
		}

		private void CreateClient(IPEndPoint ipEndPoint)
		{
			if (_connected != null)
			{
				_connected.Close();
				_connected = null;
			}

			_connected = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.IP);
			ConnectingClient(_connected, ipEndPoint);
		}

		private void ConnectingClient(Socket socket, IPEndPoint ipEndPoint)
		{
			// The state object is _connected, the same socket that CreateClient passed in.
			_asyncConnectingResult = socket.BeginConnect(ipEndPoint, null, _connected);
		}

		/// <summary>
		/// Each call advances one step. A set _wasConnected rebuilds the socket. A completed
		/// pending operation is collected. With nothing pending, the flag is set so the following
		/// call rebuilds. For a failed client connect, one call ends it with ERROR, the next sets
		/// _wasConnected and the third calls CreateClient.
		/// </summary>
		private void TryReconnect()
		{
			if (_server)
			{
				if (_wasConnected)
				{
					CreateServer(_ipEndPoint);
					_wasConnected = false;
				}
				else if (_asyncListenResult != null)
				{
					if (_asyncListenResult.IsCompleted)
					{
						if (_listen != null)
						{
							try
							{
								// A failed EndAccept leaves _connected null and reports ERROR, and
								// the listener is closed either way.
								_connected = _listen.EndAccept(_asyncListenResult);
							}
							catch (Exception exception)
							{
								if (_channelStatus.SignalValueT != ERROR)
								{
									_channelStatus.SourceT = new SignalT<string>(ERROR, exception.ToString());
								}
							}
							_listen.Close();
							_listen = null;
						}

						_asyncListenResult = null;
					}
				}
				else
				{
					_wasConnected = true;
				}
			}
			else
			{
				if (_wasConnected)
				{
					CreateClient(_ipEndPoint);
					_wasConnected = false;
				}
				else if (_asyncConnectingResult != null)
				{
					if (_asyncConnectingResult.IsCompleted)
					{
						try
						{
							// After a failed EndConnect the unconnected socket stays in
							// _connected, so Process keeps routing here until the rebuild.
							_connected.EndConnect(_asyncConnectingResult);
						}
						catch (Exception exception)
						{
							if (_channelStatus.SignalValueT != ERROR)
							{
								_channelStatus.SourceT = new SignalT<string>(ERROR, exception.ToString());
							}
						}
						_asyncConnectingResult = null;
					}
				}
				else
				{
					_wasConnected = true;
				}
			}
		}

		/// <summary>
		/// Iterator handed to _sendMachine; each yield ends one step. It snapshots and clears the
		/// whole queue, begins one send, yields until it completes, then ends it, and a failure
		/// only sets ERROR.
		/// </summary>
		private IEnumerable CreateSendTask()
		{
			while (true)
			{
				if (_sendBuffer != null && _sendBuffer.Count > 0 && _connected != null && _connected.Connected)
				{
					var buffer = _sendBuffer.ToArray();
					_sendBuffer.Clear();

					IAsyncResult asyncSendResult = null;
					try
					{
						asyncSendResult = _connected.BeginSend(buffer, 0, buffer.Length, SocketFlags.None, null, null);
					}
					catch (Exception exception)
					{
						if (_channelStatus.SignalValueT != ERROR)
						{
							_channelStatus.SourceT = new SignalT<string>(ERROR, exception.ToString());
						}
					}

					if (asyncSendResult != null)
					{
						while (!asyncSendResult.IsCompleted)
						{
							yield return null;
						}
						try
						{
							_connected.EndSend(asyncSendResult);
						}
						catch (Exception exception)
						{
							if (_channelStatus.SignalValueT != ERROR)
							{
								_channelStatus.SourceT = new SignalT<string>(ERROR, exception.ToString());
							}
						}
					}
				}

				// Yielding on every pass gives back control once per step even when there is
				// nothing to send.
				yield return null;
			}
		}

		/// <summary>
		/// Reads exactly the bytes reported by Available into a new array. For example, 5 waiting
		/// bytes give a 5-byte array that is set on ChannelRx after EndReceive.
		/// </summary>
		private IEnumerable CreateReceiveTask()
		{
			while (true)
			{
				if (_connected != null && _connected.Available > 0)
				{
					int available = _connected.Available;
					var buffer = new byte[available];

					IAsyncResult asyncReceiveResult = _connected.BeginReceive(buffer, 0, available, SocketFlags.None, null, null);
					while (!asyncReceiveResult.IsCompleted)
					{
						yield return null;
					}

					_connected.EndReceive(asyncReceiveResult);
					_channelRx.SourceValueT = buffer;
				}

				yield return null;
			}
		}
	}
}
