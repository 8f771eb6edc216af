// Stand-in for the maker's HostComputerInterface library: a TCP client of a matrix's host computer
// interface (HCI) port, and the frames that both ends of that link use.
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Ems.Common;

namespace HostComputerInterface
{
	public enum ConnectionState { Closed, Open }

	public delegate void ReplyConnectionHandler(object sender, ReplyHCIEventArgs args);
	public delegate void ReplyDisconnectionHandler(object sender, ReplyHCIEventArgs args);
	public delegate void ReplyBCastHandler(object sender, ReplyHCIBCastEventArgs args);
	public delegate void ReplyTimeHandler(object sender, ReplyHCITimeEventArgs args);

	public class ReplyHCIEventArgs : EventArgs
	{
	}

	public class ReplyHCIBCastEventArgs : ReplyHCIEventArgs
	{
		private readonly int _messageClass;
		private readonly int _messageCode;
		private readonly string _message;

		public ReplyHCIBCastEventArgs(int messageClass, int messageCode, string message)
		{
			_messageClass = messageClass;
			_messageCode = messageCode;
			_message = message;
		}

		public int GetMessageClass() { return _messageClass; }
		public int GetMessageCode() { return _messageCode; }
		public string GetBCastMessage() { return _message; }
	}

	public class ReplyHCITimeEventArgs : ReplyHCIEventArgs
	{
		private readonly uint _time;

		public ReplyHCITimeEventArgs(uint time)
		{
			_time = time;
		}

		/// <summary>
		/// The rack's time in seconds since 1 January 1970.
		/// </summary>
		public uint GetTime() { return _time; }
	}

	public class HCIConfControlAction
	{
		public ushort ConfNo;
		public ushort PortCount;
		public ushort[] PortList;
		public bool IsEnabled;
		public bool IsTalk;
		public bool IsMute;
	}

	/// <summary>
	/// A frame is the 16-bit big-endian length of what follows, a one-byte type, then the payload.
	/// Times are seconds since 1 January 1970.
	/// </summary>
	public static class HciFrame
	{
		public static readonly DateTime FirstJan1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		public const byte Request = 1, SystemMessages = 2, CpuReset = 3, TimeAction = 4, TimeStatus = 5,
			ConfControl = 6, Broadcast = 16, TimeReply = 17;

		public static void Write(Stream stream, byte type, byte[] payload)
		{
			BigEndianByteArray frame = new BigEndianByteArray(3 + payload.Length);
			int offset = 0;
			frame.Write((ushort)(1 + payload.Length), ref offset);
			frame.Write(type, ref offset);
			payload.CopyTo(frame, offset);
			stream.Write(frame, 0, 3 + payload.Length);
		}

		/// <summary>
		/// The type and payload of the next frame, or null where the link has ended.
		/// </summary>
		public static byte[] Read(Stream stream)
		{
			byte[] length = ReadBytes(stream, 2);
			return length == null ? null : ReadBytes(stream, ReadUInt16(length, 0));
		}

		public static byte[] UInt32(uint value)
		{
			BigEndianByteArray bytes = new BigEndianByteArray(4);
			int offset = 0;
			bytes.Write((ushort)(value >> 16), ref offset);
			bytes.Write((ushort)value, ref offset);
			return bytes;
		}

		public static ushort ReadUInt16(byte[] bytes, int offset)
		{
			return (ushort)(bytes[offset] << 8 | bytes[offset + 1]);
		}

		public static uint ReadUInt32(byte[] bytes, int offset)
		{
			return (uint)ReadUInt16(bytes, offset) << 16 | ReadUInt16(bytes, offset + 2);
		}

		private static byte[] ReadBytes(Stream stream, int count)
		{
			byte[] bytes = new byte[count];
			for (int read = 0, n; read < count; read += n)
				if ((n = stream.Read(bytes, read, count - read)) == 0)
					return null;
			return bytes;
		}
	}

	/// <summary>
	/// The link to one matrix. A link that drops by itself raises the disconnect event, is tried
	/// again every second, and raises the connect event when it is back; Connect and Disconnect
	/// raise nothing. Events are posted to the synchronization context that attached the handlers
	/// (a form's UI thread), or else raised on the link's own reader thread.
	/// </summary>
	public class HCI
	{
		private readonly object _lock = new object();
		private TcpClient _client;
		private NetworkStream _stream;
		private ConnectionState _connectionState = ConnectionState.Closed;
		// Each Connect and Disconnect starts a new generation; a reader of an older one stops.
		private int _generation;
		private string _host;
		private ushort _port;
		private ushort _backupPort;

		private ReplyConnectionHandler _connectHandlers;
		private ReplyDisconnectionHandler _disconnectHandlers;
		private ReplyBCastHandler _bcastHandlers;
		private ReplyTimeHandler _timeHandlers;
		private SynchronizationContext _context;

		public ConnectionState ConnectionState
		{
			get { return _connectionState; }
		}

		public void AttachConnectEvent(ReplyConnectionHandler handler) { _connectHandlers += handler; _context = SynchronizationContext.Current; }
		public void AttachDisconnectEvent(ReplyDisconnectionHandler handler) { _disconnectHandlers += handler; _context = SynchronizationContext.Current; }
		public void AttachBCastEvent(ReplyBCastHandler handler) { _bcastHandlers += handler; _context = SynchronizationContext.Current; }
		public void AttachTimeEvent(ReplyTimeHandler handler) { _timeHandlers += handler; _context = SynchronizationContext.Current; }

		/// <summary>
		/// Opens the link to the matrix at host, on port or else on backupPort: 0 when it is open,
		/// 1 when neither answers.
		/// </summary>
		public int Connect(ushort port, ushort backupPort, string host)
		{
			Disconnect();
			int generation;
			lock (_lock)
			{
				generation = _generation;
				_host = host;
				_port = port;
				_backupPort = backupPort;
			}
			if (!Open(generation))
				return 1;
			Thread reader = new Thread(delegate() { Read(generation); });
			reader.IsBackground = true;
			reader.Start();
			return 0;
		}

		public void Disconnect()
		{
			lock (_lock)
			{
				_generation++;
				Close();
			}
		}

		public int Request(byte[] message) { return Send(HciFrame.Request, message); }
		public int RequestSystemMessages() { return Send(HciFrame.SystemMessages, new byte[0]); }
		public int RequestCPUReset(byte resetType) { return Send(HciFrame.CpuReset, new byte[] { resetType }); }
		public int RequestTimeStatus() { return Send(HciFrame.TimeStatus, new byte[0]); }

		/// <summary>
		/// Sets the rack's clock to this computer's.
		/// </summary>
		public int RequestTimeAction()
		{
			return RequestTimeAction((uint)(DateTime.UtcNow - HciFrame.FirstJan1970).TotalSeconds);
		}

		public int RequestTimeAction(uint seconds)
		{
			return Send(HciFrame.TimeAction, HciFrame.UInt32(seconds));
		}

		public int RequestConfControlAction(HCIConfControlAction action)
		{
			BigEndianByteArray payload = new BigEndianByteArray(5 + 2 * action.PortCount);
			int offset = 0;
			payload.Write(action.ConfNo, ref offset);
			payload.Write(action.PortCount, ref offset);
			for (int i = 0; i < action.PortCount; i++)
				payload.Write(action.PortList[i], ref offset);
			payload.Write((byte)((action.IsEnabled ? 1 : 0) | (action.IsTalk ? 2 : 0) | (action.IsMute ? 4 : 0)), ref offset);
			return Send(HciFrame.ConfControl, payload);
		}

		private int Send(byte type, byte[] payload)
		{
			lock (_lock)
			{
				if (_connectionState != ConnectionState.Open)
					return 1;
				try
				{
					HciFrame.Write(_stream, type, payload);
					return 0;
				}
				catch (IOException)
				{
					return 1;
				}
			}
		}

		private bool Open(int generation)
		{
			foreach (ushort port in new ushort[] { _port, _backupPort })
			{
				TcpClient client = new TcpClient();
				try
				{
					client.Connect(_host, port);
				}
				catch (SocketException)
				{
					client.Close();
					continue;
				}
				lock (_lock)
				{
					if (generation != _generation)
					{
						client.Close();
						return false;
					}
					_client = client;
					_stream = client.GetStream();
					_connectionState = ConnectionState.Open;
					return true;
				}
			}
			return false;
		}

		private void Close()
		{
			_connectionState = ConnectionState.Closed;
			if (_client != null)
				_client.Close();
			_client = null;
			_stream = null;
		}

		private void Read(int generation)
		{
			while (true)
			{
				NetworkStream stream;
				lock (_lock)
				{
					if (generation != _generation)
						return;
					stream = _stream;
				}
				byte[] frame = null;
				try
				{
					frame = HciFrame.Read(stream);
				}
				catch (IOException) { }
				catch (ObjectDisposedException) { }

				if (frame != null)
					Dispatch(frame);
				else if (!Reconnect(generation))
					return;
			}
		}

		private bool Reconnect(int generation)
		{
			lock (_lock)
			{
				if (generation != _generation)
					return false;
				Close();
			}
			Raise(_disconnectHandlers, new ReplyHCIEventArgs());
			do
			{
				Thread.Sleep(1000);
				if (generation != _generation)
					return false;
			}
			while (!Open(generation));
			Raise(_connectHandlers, new ReplyHCIEventArgs());
			return true;
		}

		private void Dispatch(byte[] frame)
		{
			switch (frame[0])
			{
				case HciFrame.Broadcast:
					string message = Encoding.ASCII.GetString(frame, 4, frame.Length - 4);
					Raise(_bcastHandlers, new ReplyHCIBCastEventArgs(frame[1], (short)HciFrame.ReadUInt16(frame, 2), message));
					break;
				case HciFrame.TimeReply:
					Raise(_timeHandlers, new ReplyHCITimeEventArgs(HciFrame.ReadUInt32(frame, 1)));
					break;
			}
		}

		/// <summary>
		/// A handler's exception is written to the console, and the link goes on.
		/// </summary>
		private void Raise(Delegate handlers, ReplyHCIEventArgs args)
		{
			if (handlers == null)
				return;
			SendOrPostCallback raise = delegate
			{
				foreach (Delegate handler in handlers.GetInvocationList())
				{
					try
					{
						handler.DynamicInvoke(this, args);
					}
					catch (Exception e)
					{
						Console.WriteLine(e.InnerException ?? e);
					}
				}
			};
			if (_context == null)
				raise(null);
			else
				_context.Post(raise, null);
		}
	}
}
