// Stand-in for the maker's Ems.Comms.ADM library: the message and diagnostic codes, and the ADM
// link that streams a firmware download to the matrix over UDP. The matrix reports the download's
// progress and result as HCI broadcasts, which the program hands to RaiseBroadcastMessage.
using System;
using System.IO;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;

namespace Ems.Comms.ADM
{
	public enum MessageCode
	{
		DiagnosticRequest = 0x20,
		SetupPanelStatus = 0x41,
		SetupDevicesStatus = 0x42,
		DownloadProgress = 0x50,
		DownloadComplete = 0x51
	}

	public enum DiagnosticCode
	{
		SystemInfo = 1,
		FirmwareInfo = 2,
		FlushBCastBuff = 3,
		LicenseAdmin = 4,
		RackPanelControl = 5,
		RackPanelActivate = 6
	}

	public struct MessageFlags
	{
		private readonly byte _flags;

		public MessageFlags(byte flags)
		{
			_flags = flags;
		}

		public static explicit operator byte(MessageFlags flags)
		{
			return flags._flags;
		}
	}

	public enum DownloadResult { Success, Failed }

	public delegate void DownloadProgressHandler(int current, int total);
	public delegate void DownloadResultHandler(DownloadResult result, TimeSpan time);

	/// <summary>
	/// The link to one matrix's ADM port. Each datagram is a one-byte type and its payload.
	/// </summary>
	public class UDPADM
	{
		public const int Port = 2050;
		public const byte Start = 1, Data = 2, End = 3, Reset = 4;
		/// <summary>
		/// The code the program raises when the HCI link drops during a download.
		/// </summary>
		private const int LostConnection = -3;
		private const int DatagramSize = 1024;

		private UdpClient _udp;
		private DateTime _started;
		private int _bytesSent;

		public event DownloadProgressHandler onDownloadProgress;
		public event DownloadResultHandler onDownloadComplete;

		public static UDPADM newAdmConnection(string host)
		{
			UDPADM adm = new UDPADM();
			adm.Open(host);
			return adm;
		}

		public void Open(string host)
		{
			if (_udp != null)
				_udp.Close();
			_udp = new UdpClient();
			_udp.Connect(host, Port);
		}

		public Stream OpenRawDownloadStream()
		{
			return new RawDownloadStream(this);
		}

		public void StartDownload(bool verbose)
		{
			_bytesSent = 0;
			_started = DateTime.Now;
			Send(new byte[] { Start, (byte)(verbose ? 1 : 0) });
		}

		public void RequestMatrixReset(ResetType type)
		{
			Send(new byte[] { Reset, (byte)type });
		}

		/// <summary>
		/// Progress and result broadcasts carry the bytes the matrix has received; the download
		/// succeeds only where that is every byte sent.
		/// </summary>
		public void RaiseBroadcastMessage(int messageClass, int messageCode, string message)
		{
			switch (messageCode)
			{
				case (int)MessageCode.DownloadProgress:
					if (onDownloadProgress != null)
						onDownloadProgress(ReceivedBytes(message), _bytesSent);
					break;
				case (int)MessageCode.DownloadComplete:
					Complete(ReceivedBytes(message) == _bytesSent ? DownloadResult.Success : DownloadResult.Failed);
					break;
				case LostConnection:
					Complete(DownloadResult.Failed);
					break;
			}
		}

		private void Complete(DownloadResult result)
		{
			if (onDownloadComplete != null)
				onDownloadComplete(result, DateTime.Now - _started);
		}

		private static int ReceivedBytes(string message)
		{
			return Convert.ToInt32(Regex.Match(message.Substring(3), @"\d+").Value);
		}

		/// <summary>
		/// A datagram the matrix refuses is lost like any other; the bytes it reports show it.
		/// </summary>
		private void Send(byte[] datagram)
		{
			try
			{
				_udp.Send(datagram, datagram.Length);
			}
			catch (SocketException) { }
		}

		/// <summary>
		/// Gathers what is written into Data datagrams; Close sends the rest, then End.
		/// </summary>
		private class RawDownloadStream : Stream
		{
			private readonly UDPADM _adm;
			private readonly MemoryStream _pending = new MemoryStream();

			public RawDownloadStream(UDPADM adm)
			{
				_adm = adm;
				_pending.WriteByte(Data);
			}

			public override void Write(byte[] buffer, int offset, int count)
			{
				_pending.Write(buffer, offset, count);
				if (_pending.Length > DatagramSize)
					Flush();
			}

			public override void Flush()
			{
				if (_pending.Length == 1)
					return;
				Interlocked.Add(ref _adm._bytesSent, (int)_pending.Length - 1);
				_adm.Send(_pending.ToArray());
				_pending.SetLength(1);
			}

			protected override void Dispose(bool disposing)
			{
				if (disposing)
				{
					Flush();
					_adm.Send(new byte[] { End });
				}
				base.Dispose(disposing);
			}

			public override bool CanRead { get { return false; } }
			public override bool CanSeek { get { return false; } }
			public override bool CanWrite { get { return true; } }
			public override long Length { get { throw new NotSupportedException(); } }
			public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
			public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
			public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
			public override void SetLength(long value) { throw new NotSupportedException(); }
		}
	}
}
