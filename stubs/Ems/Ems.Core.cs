// Stand-in for the maker's Ems.Core library: the core server's remoting interface, which the
// program only casts to.
namespace Ems.Core
{
	public interface ICoreServer
	{
	}
}
