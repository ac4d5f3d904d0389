/*
 * Checks that the main form's help contents and the report form's help open the help viewer at
 * their own sections. It does this by running a peghelp.exe script placed first on PATH and
 * reading what the viewer printed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using PocketTimeCard;
using Xunit;

namespace PocketTimeCard.Tests
{
	public class HelpTests
	{
		/// <summary>
		/// Puts a peghelp.exe first on PATH that runs the viewer stand-in and keeps what it showed.
		/// </summary>
		static string Shown(Action openHelp)
		{
			string sViewer = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "peghelp.exe");
			string sShown = Path.GetFullPath("shown.txt");
			Directory.CreateDirectory("viewer");
			// The output goes to a .part file that is renamed only when complete, so the wait
			// below never sees half a text.
			File.WriteAllText("viewer/peghelp.exe", "#!/bin/sh\n\"" + sViewer + "\" \"$@\" > \"" + sShown + ".part\" && mv \"" + sShown + ".part\" \"" + sShown + "\"\n");
			Process.Start("chmod", "+x viewer/peghelp.exe").WaitForExit();
			string sPath = Environment.GetEnvironmentVariable("PATH");
			// A colon joins the folder to PATH, as on Unix, where the shell script runs.
			Environment.SetEnvironmentVariable("PATH", Path.GetFullPath("viewer") + ":" + sPath);
			try
			{
				openHelp();
				// Waits at most 100 × 100 ms, ten seconds; if nothing was shown by then, the read
				// below throws.
				for (int i = 0; i < 100 && !File.Exists(sShown); i++)
					Thread.Sleep(100);
				string sText = File.ReadAllText(sShown);
				File.Delete(sShown);
				return sText;
			}
			finally
			{
				Environment.SetEnvironmentVariable("PATH", sPath);
			}
		}

		[Fact]
		public void HelpContentsAndTheReportFormsHelpShowTheirSections()
		{
			Ui.Run(() =>
			{
				frmMain main = Ui.StartMain();
				string sContents = Shown(() => Ui.Click(main, "mnuContents"));
				Assert.StartsWith("Pocket Time Card\nThe main screen lists the tasks of one day.", sContents);
				Assert.DoesNotContain("Creating and Editing Tasks", sContents);

				frmReport report = new frmReport();
				string sReport = Shown(() => Ui.Click(report, "mnuHelp"));
				Assert.StartsWith("Creating a Custom Report\nDates:", sReport);
				Assert.DoesNotContain("Template\n", sReport);
			});
		}
	}
}
