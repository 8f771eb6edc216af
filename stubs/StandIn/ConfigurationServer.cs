// Stand-in for the configuration server: serves IConfigurationModelServer over .NET Remoting (TCP),
// its active configuration read from an XML file of Node, GeminiSystem, Matrix and Keyset elements.
using System;
using System.Collections;
using System.Net;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Xml;
using Ems.Model.Configuration;

namespace StandIn
{
	public class ConfigurationServer : MarshalByRefObject, IConfigurationModelServer
	{
		public const int Port = 9100;
		public const string ObjectUri = "Ems.RemotingServer";

		private readonly ConfigurationModel _activeConfiguration;
		private TcpServerChannel _channel;

		public ConfigurationServer(string file)
		{
			XmlDocument document = new XmlDocument();
			document.Load(file);
			_activeConfiguration = new ConfigurationModel(Load(document.DocumentElement));
		}

		public ConfigurationModel ActiveConfiguration
		{
			get { return _activeConfiguration; }
		}

		public override object InitializeLifetimeService()
		{
			return null;
		}

		public void Start(int port)
		{
			Hashtable properties = new Hashtable();
			properties["name"] = "ConfigurationServer";
			properties["port"] = port;
			properties["bindTo"] = "127.0.0.1";
			_channel = new TcpServerChannel(properties, null);
			ChannelServices.RegisterChannel(_channel, false);
			RemotingServices.Marshal(this, ObjectUri, typeof(IConfigurationModelServer));
		}

		public void Stop()
		{
			RemotingServices.Disconnect(this);
			_channel.StopListening(null);
			ChannelServices.UnregisterChannel(_channel);
		}

		private static ConfigurationModelObject Load(XmlElement element)
		{
			ConfigurationModelObject modelObject;
			switch (element.Name)
			{
				case "Node":
					modelObject = new Node();
					break;
				case "GeminiSystem":
					modelObject = new GeminiSystem();
					break;
				case "Matrix":
					Matrix matrix = new Matrix();
					matrix.IPAddresses.Add(new NetworkAddress(IPAddress.Parse(element.GetAttribute("Address"))));
					modelObject = matrix;
					break;
				case "Keyset":
					Keyset keyset = new Keyset();
					keyset.PortNumber = Convert.ToInt32(element.GetAttribute("PortNumber"));
					modelObject = keyset;
					break;
				default:
					modelObject = new ConfigurationModelObject();
					break;
			}
			modelObject.Label = element.GetAttribute("Label");
			foreach (XmlNode child in element.ChildNodes)
				if (child is XmlElement)
					modelObject.Children.Add(Load((XmlElement)child));
			return modelObject;
		}
	}
}
