// Stand-in for the namespace OpenNETCF.Data, which three forms import and none uses; it holds no
// working type.
namespace OpenNETCF.Data
{
	internal class Namespace
	{
	}
}
