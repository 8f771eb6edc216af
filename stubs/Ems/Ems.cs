// Stand-in for the maker's Ems library: the reset types the ADM link takes.
namespace Ems
{
	public enum ResetType { Soft, Hard }
}
