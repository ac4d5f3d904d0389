/*
 * Reads the running assembly's version number and returns it as dotted text.
 */
using System.Reflection;

namespace PocketTimeCard
{
	public class SettingDefaults
	{
		public static string GetProgramVersion()
		{
			return Assembly.GetExecutingAssembly().GetName().Version.ToString();
		}
	}
}
