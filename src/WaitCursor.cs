/*
 * Switches the current cursor between the wait cursor and the default one.
 */
using System.Windows.Forms;

namespace PocketTimeCard
{
	public class WaitCursor
	{
		public static void Show(bool bOn)
		{
			Cursor.Current = bOn ? Cursors.WaitCursor : Cursors.Default;
		}
	}
}
