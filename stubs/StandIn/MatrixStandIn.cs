// Stand-in for one matrix: its host computer interface (HCI) on a TCP port and its ADM port on
// UDP, both on 127.0.0.1. It writes one decoded line for each request it gets, keeps a clock that
// time actions set and time status requests answer, takes firmware downloads and reports them as
// broadcasts, and sends the broadcasts it is given to every connected client.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Ems.Comms.ADM;
using Ems.Common;
using HostComputerInterface;

namespace StandIn
{
	public class MatrixStandIn
	{
		public const int HciPort = 2053;

		private readonly TextWriter _log;
		private readonly TcpListener _listener;
		private readonly UdpClient _adm;
		private readonly List<Stream> _clients = new List<Stream>();
		// How far the matrix's clock is ahead of this computer's, in seconds.
		private long _clockOffset;
		private int _downloadBytes;
		private int _downloadLines;
		private int _downloadDatagrams;

		public MatrixStandIn(TextWriter log, int hciPort)
		{
			_log = log;
			_listener = new TcpListener(IPAddress.Loopback, hciPort);
			_listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
			_listener.Start();
			_adm = new UdpClient(new IPEndPoint(IPAddress.Loopback, UDPADM.Port));
			_adm.Client.ReceiveBufferSize = 1 << 22;
			Run(Accept);
			Run(ReceiveDownload);
		}

		public void Stop()
		{
			_listener.Stop();
			_adm.Close();
			lock (_clients)
			{
				foreach (Stream client in _clients)
					client.Close();
				_clients.Clear();
			}
		}

		/// <summary>
		/// A line "class code text": the code by number or by MessageCode name, the text as the
		/// matrix sends it, with its 3-character prefix.
		/// </summary>
		public void Broadcast(string line)
		{
			string[] parts = line.Split(new char[] { ' ' }, 3);
			int messageClass, code;
			if (parts.Length < 3 || !int.TryParse(parts[0], out messageClass))
				_log.WriteLine("expected: class code text");
			else if (int.TryParse(parts[1], out code))
				Broadcast(messageClass, code, parts[2]);
			else
				try
				{
					Broadcast(messageClass, (int)Enum.Parse(typeof(MessageCode), parts[1], true), parts[2]);
				}
				catch (ArgumentException)
				{
					_log.WriteLine("unknown message code " + parts[1]);
				}
		}

		public void Broadcast(int messageClass, int code, string text)
		{
			BigEndianByteArray payload = new BigEndianByteArray(3 + text.Length);
			int offset = 0;
			payload.Write((byte)messageClass, ref offset);
			payload.Write((ushort)code, ref offset);
			Encoding.ASCII.GetBytes(text, 0, text.Length, payload, offset);
			Send(HciFrame.Broadcast, payload);
		}

		private void Send(byte type, byte[] payload)
		{
			lock (_clients)
				foreach (Stream client in _clients.ToArray())
					try
					{
						HciFrame.Write(client, type, payload);
					}
					catch (IOException)
					{
						_clients.Remove(client);
					}
		}

		private static void Run(ThreadStart loop)
		{
			Thread thread = new Thread(loop);
			thread.IsBackground = true;
			thread.Start();
		}

		private void Accept()
		{
			try
			{
				while (true)
				{
					Stream client = _listener.AcceptTcpClient().GetStream();
					lock (_clients)
						_clients.Add(client);
					Run(delegate() { Serve(client); });
				}
			}
			catch (SocketException) { }
			catch (ObjectDisposedException) { }
		}

		private void Serve(Stream client)
		{
			try
			{
				byte[] frame;
				while ((frame = HciFrame.Read(client)) != null)
					_log.WriteLine(Decode(frame));
			}
			catch (IOException) { }
			catch (ObjectDisposedException) { }
			lock (_clients)
				_clients.Remove(client);
		}

		private string Decode(byte[] frame)
		{
			switch (frame[0])
			{
				case HciFrame.Request:
					if (frame[1] != (byte)MessageCode.DiagnosticRequest)
						return "request " + frame[1] + " " + BitConverter.ToString(frame, 2);
					StringBuilder line = new StringBuilder("diagnostic " + (DiagnosticCode)HciFrame.ReadUInt16(frame, 3));
					for (int offset = 5; offset + 1 < frame.Length; offset += 2)
						line.Append(" " + HciFrame.ReadUInt16(frame, offset));
					return line.ToString();
				case HciFrame.SystemMessages:
					return "system messages";
				case HciFrame.CpuReset:
					return "cpu reset " + frame[1];
				case HciFrame.TimeAction:
					long seconds = HciFrame.ReadUInt32(frame, 1);
					_clockOffset = seconds - Now();
					return "time set " + Format(seconds);
				case HciFrame.TimeStatus:
					uint time = (uint)(Now() + _clockOffset);
					Send(HciFrame.TimeReply, HciFrame.UInt32(time));
					return "time status " + Format(time);
				case HciFrame.ConfControl:
					ushort count = HciFrame.ReadUInt16(frame, 3);
					string[] ports = new string[count];
					for (int i = 0; i < count; i++)
						ports[i] = HciFrame.ReadUInt16(frame, 5 + 2 * i).ToString();
					byte flags = frame[5 + 2 * count];
					return "conference " + HciFrame.ReadUInt16(frame, 1) + " ports " + string.Join(",", ports)
						+ " enabled " + (flags & 1) + " talk " + (flags >> 1 & 1) + " mute " + (flags >> 2 & 1);
				default:
					return "unknown frame " + frame[0];
			}
		}

		private static long Now()
		{
			return (long)(DateTime.UtcNow - HciFrame.FirstJan1970).TotalSeconds;
		}

		private static string Format(long seconds)
		{
			return HciFrame.FirstJan1970.AddSeconds(seconds).ToString("yyyy-MM-dd HH:mm:ss");
		}

		/// <summary>
		/// Progress goes out every 64 datagrams, the result at the end; both carry the bytes
		/// received.
		/// </summary>
		private void ReceiveDownload()
		{
			IPEndPoint from = null;
			try
			{
				while (true)
				{
					byte[] datagram = _adm.Receive(ref from);
					switch (datagram[0])
					{
						case UDPADM.Start:
							_downloadBytes = _downloadLines = _downloadDatagrams = 0;
							_log.WriteLine("download start");
							break;
						case UDPADM.Data:
							_downloadBytes += datagram.Length - 1;
							for (int i = 1; i < datagram.Length; i++)
								if (datagram[i] == '\n')
									_downloadLines++;
							if (++_downloadDatagrams % 64 == 0)
								Broadcast(3, (int)MessageCode.DownloadProgress, ";0 received " + _downloadBytes + " bytes");
							break;
						case UDPADM.End:
							_log.WriteLine("download end: " + _downloadBytes + " bytes, " + _downloadLines + " lines");
							Broadcast(3, (int)MessageCode.DownloadComplete, ";0 download complete: " + _downloadBytes + " bytes, " + _downloadLines + " lines");
							break;
						case UDPADM.Reset:
							_log.WriteLine("matrix reset " + (Ems.ResetType)datagram[1]);
							break;
					}
				}
			}
			catch (SocketException) { }
			catch (ObjectDisposedException) { }
		}
	}
}
