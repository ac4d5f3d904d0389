using System.Collections;

namespace PocketTimeCard
{
	/// <summary>
	/// The table of template setting names that frmReport.LoadTemplate builds once.
	/// </summary>
	public class CustomLookup
	{
		public static Hashtable values;
	}
}
