using System;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace PocketTimeCard
{
	/// <summary>
	/// Application-wide constants, the embedded images and the start of the program.
	/// </summary>
	public class Global
	{
		public class Const
		{
			public const string AppName = "Pocket Time Card";
			public static Color BackColor = SystemColors.Control;

			/// <summary>
			/// The action chosen on the task detail form. None is the default, returned when the
			/// form is closed without a choice.
			/// </summary>
			public enum ReturnType { None, StartStop, Edit, Copy, Delete }
		}

		/// <summary>
		/// Returns a new copy of the image embedded as "PocketTimeCard.Images." + sName, so the
		/// caller may dispose it.
		/// </summary>
		public static Bitmap LoadImage(string sName)
		{
			return new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("PocketTimeCard.Images." + sName));
		}

		/// <summary>
		/// Creates the main form. An exception that escapes an event handler is shown in ErrorForm,
		/// once however often the form is made.
		/// </summary>
		public static Form ShowTaskForm()
		{
			Application.ThreadException -= new ThreadExceptionEventHandler(ShowError);
			Application.ThreadException += new ThreadExceptionEventHandler(ShowError);
			return new frmMain();
		}

		private static void ShowError(object sender, ThreadExceptionEventArgs e)
		{
			ErrorForm frmError = new ErrorForm();
			frmError.ErrorMessage = e.Exception.ToString();
			frmError.ShowDialog();
			frmError.Dispose();
		}
	}
}
