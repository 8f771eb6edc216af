/*
 * Wraps either a keyset or a bare port number so list controls show the keyset label, or "Port 5"
 * for port 5 with no keyset.
 */
namespace RackUtils
{
	using Ems.Model.Configuration;

	public class KeysetHolder
	{
		private Keyset _keyset = null;
		private int _portNumber = 0;

		public KeysetHolder (Keyset keyset)
		{
			_keyset = keyset;
			// Copies the port number up front, so the keyset passed in must not be null.
			_portNumber = keyset.PortNumber;
		}
		public KeysetHolder (int portNumber)
		{
			_keyset = null;
			_portNumber = portNumber;
		}
		public override string ToString()
		{
			if (_keyset != null)
				return _keyset.Label;
			return "Port "+_portNumber;
		}
		private Keyset Keyset {get{return _keyset;}}
		public int PortNumber {get{return _portNumber;}}
	}
}
