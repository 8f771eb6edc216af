// Stand-in for the maker's Ems.Common library: the remoting client channel and the big-endian
// message buffer.
using System;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;

namespace Ems.Common
{
	public class BackEnd
	{
		/// <summary>
		/// Registers the TCP client channel once per process; later calls find it and do nothing.
		/// </summary>
		public static void RegisterClientRemotingChannel()
		{
			if (ChannelServices.GetChannel("tcp") == null)
				ChannelServices.RegisterChannel(new TcpClientChannel(), false);
		}
	}

	/// <summary>
	/// A byte array written most significant byte first, used wherever a byte[] is wanted.
	/// </summary>
	public class BigEndianByteArray
	{
		private readonly byte[] _bytes;

		public BigEndianByteArray(int size)
		{
			_bytes = new byte[size];
		}

		public void Write(byte value, ref int offset)
		{
			_bytes[offset++] = value;
		}

		public void Write(ushort value, ref int offset)
		{
			_bytes[offset++] = (byte)(value >> 8);
			_bytes[offset++] = (byte)value;
		}

		public static implicit operator byte[](BigEndianByteArray array)
		{
			return array._bytes;
		}
	}
}
