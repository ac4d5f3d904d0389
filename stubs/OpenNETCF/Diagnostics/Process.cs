// Stand-in for OpenNETCF.Diagnostics.Process: hands on to System.Diagnostics.Process, which finds
// the program through PATH.
namespace OpenNETCF.Diagnostics
{
	public class Process
	{
		public static System.Diagnostics.Process Start(string sFileName, string sArguments)
		{
			return System.Diagnostics.Process.Start(sFileName, sArguments);
		}
	}
}
