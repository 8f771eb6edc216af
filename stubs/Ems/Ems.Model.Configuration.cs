// Stand-in for the maker's Ems.Model.Configuration library: the configuration model that the
// configuration server hands out by value, and the server's remoting interface.
using System;
using System.Collections.Generic;
using System.Net;

namespace Ems.Model.Configuration
{
	public interface IConfigurationModelServer
	{
		ConfigurationModel ActiveConfiguration { get; }
	}

	[Serializable]
	public class ConfigurationModel
	{
		private readonly ConfigurationModelObject _top;

		public ConfigurationModel(ConfigurationModelObject top)
		{
			_top = top;
		}

		public ConfigurationModelObject Top
		{
			get { return _top; }
		}
	}

	[Serializable]
	public class ModelObject
	{
	}

	[Serializable]
	public class ConfigurationModelObject : ModelObject
	{
		private readonly List<ConfigurationModelObject> _children = new List<ConfigurationModelObject>();

		public string Label { get; set; }

		public List<ConfigurationModelObject> Children
		{
			get { return _children; }
		}

		/// <summary>
		/// Every object of the type below this one, at any depth, parents before their children.
		/// </summary>
		public ModelObject[] GetDeepChildrenOfType(Type type)
		{
			List<ModelObject> found = new List<ModelObject>();
			foreach (ConfigurationModelObject child in _children)
			{
				if (type.IsInstanceOfType(child))
					found.Add(child);
				found.AddRange(child.GetDeepChildrenOfType(type));
			}
			return found.ToArray();
		}
	}

	[Serializable]
	public class Node : ConfigurationModelObject
	{
	}

	[Serializable]
	public class GeminiSystem : ConfigurationModelObject
	{
	}

	[Serializable]
	public class Matrix : ConfigurationModelObject
	{
		private readonly List<NetworkAddress> _ipAddresses = new List<NetworkAddress>();

		public List<NetworkAddress> IPAddresses
		{
			get { return _ipAddresses; }
		}
	}

	[Serializable]
	public class NetworkAddress
	{
		private readonly IPAddress _address;

		public NetworkAddress(IPAddress address)
		{
			_address = address;
		}

		public IPAddress Address
		{
			get { return _address; }
		}
	}

	[Serializable]
	public class Keyset : ConfigurationModelObject
	{
		public int PortNumber { get; set; }
	}
}
