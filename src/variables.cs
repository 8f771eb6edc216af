using Ems.Model.Configuration;

namespace RackUtils
{
	/// <summary>
	/// This module is just used to avoid duplication of constants.
	/// </summary>
	public enum ConnectionState { Closed, Connecting, Connected, Reconnecting, Failed }
	public enum MessageClass	{ Fatal, Error, Warn, Info, Dbg, Log, i }
	/// <summary>
	/// Handler signature for a change of the selected configuration object.
	/// </summary>
	public delegate void SelectionChangedHandler(ConfigurationModelObject o);
}
