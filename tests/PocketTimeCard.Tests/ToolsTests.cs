/*
 * Tests for the main form's Tools menu and About box. Each test drives the form through the Ui
 * helpers: it sets up the file choice, message box answers or form handlers with Ui.File,
 * Ui.Message and Ui.When before the Ui.Click that needs them. It then checks the stored tasks
 * through TaskDB, the listed task names, or the text of every message shown, in order.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PocketTimeCard;
using Xunit;

namespace PocketTimeCard.Tests
{
	/// <summary>
	/// The Tools menu on the data file, and the About box.
	/// </summary>
	public class ToolsTests
	{
		[Fact]
		public void BackupThenRestoreAfterAskingAndABadFileGivesAMessage()
		{
			Ui.Run(() =>
			{
				frmMain main = Ui.StartMain(Ui.Task(DateTime.Today, "Kept"));
				string sBackup = Path.GetFullPath("backup.cdb");
				Ui.File(sBackup);
				Ui.Message("OK");
				Ui.Click(main, "mnuBackup");
				// Removing task 1 after the backup means only a restore that really ran can bring
				// it back.
				TaskDB.Delete(1);

				Ui.File(sBackup);
				// "No" answers the overwrite question and "OK" closes the "Restore Cancelled."
				// message that follows.
				Ui.Message("No");
				Ui.Message("OK");
				Ui.Click(main, "mnuRestore");
				// A null first field means task 1 is still missing, so the cancelled restore
				// changed nothing.
				Assert.Null(TaskDB.GoToATask(1)[0]);
				Ui.File(sBackup);
				Ui.Message("Yes");
				Ui.Message("OK");
				Ui.Click(main, "mnuRestore");
				Assert.Equal(new[] { "Kept" }, Ui.Listed(main));

				// A backup with a row that cannot be copied leaves the data as it was.
				using (InTheHand.AdoceNet.Connection cn = new InTheHand.AdoceNet.Connection())
				{
					cn.Open(sBackup);
					cn.ExecuteNonQuery("update PTC_TASK set TASK_DATE = null");
				}
				Ui.File(sBackup);
				Ui.Message("Yes");
				Ui.Message("OK");
				Ui.Click(main, "mnuRestore");
				Assert.StartsWith("Restore of data un-successful.", Ui.Messages.Last());
				Assert.Equal(new[] { "Kept" }, Ui.Listed(main));

				// This file has the backup extension but is plain text, so the restore has to fail
				// before it copies any rows.
				File.WriteAllText("notes.cdb", "not a backup");
				Ui.File(Path.GetFullPath("notes.cdb"));
				Ui.Message("Yes");
				Ui.Message("OK");
				Ui.Click(main, "mnuRestore");
				// The first five messages follow the steps in order: backup success, the No
				// question, the cancel, the Yes question, then the successful restore.
				Assert.Equal(new[] { "Success backing up database to " + sBackup + ".", "You will loose all data in current database.\r\nAre you sure you want to restore " + sBackup + "?",
					"Restore Cancelled.", "You will loose all data in current database.\r\nAre you sure you want to restore " + sBackup + "?",
					"Restore of data successful." }, Ui.Messages.Take(5));
				Assert.StartsWith("Restore of data un-successful.", Ui.Messages.Last());
				Assert.Equal(new[] { "Kept" }, Ui.Listed(main));
			});
		}

		[Fact]
		public void MoveDataFileKeepsTheTasksAtTheNewPathAndOntoItselfKeepsThemToo()
		{
			Ui.Run(() =>
			{
				frmMain main = Ui.StartMain(Ui.Task(DateTime.Today, "Kept"));
				// The first move targets the current data file itself and is answered with two
				// OKs; task 1 must still read "Kept" afterwards.
				Ui.File(Path.GetFullPath("PTimeCard.cdb"));
				Ui.Message("OK");
				Ui.Message("OK");
				Ui.Click(main, "mnuMoveDB");
				Assert.Equal("Kept", TaskDB.GoToATask(1)[2]);

				string sNew = Path.GetFullPath("moved.cdb");
				Ui.File(sNew);
				Ui.Message("OK");
				Ui.Click(main, "mnuMoveDB");
				// Index 2 is the first message of the second move, since the move onto itself
				// showed two.
				Assert.Equal("Success moving database file to '" + sNew + "'.", Ui.Messages[2]);
				Assert.Equal(sNew, TaskDB.DBName());
				Assert.False(File.Exists("PTimeCard.cdb"));
				// The list is refilled directly so that it reads from the moved file.
				Ui.Call(main, "FillTaskList", DateTime.Today);
				Assert.Equal(new[] { "Kept" }, Ui.Listed(main));
			});
		}

		[Fact]
		public void ArchiveARangeThenRestoreItAndAFileThatIsNoArchiveGivesAMessage()
		{
			Ui.Run(() =>
			{
				frmMain main = Ui.StartMain(Ui.Task(DateTime.Today, "Today's"), Ui.Task(DateTime.Today.AddDays(-2), "Old"));
				string sArchive = Path.GetFullPath("archive.cdb");
				Ui.File(sArchive);
				Ui.When<frmArchive>(f =>
				{
					// With the end date set to yesterday, only the task from two days ago falls in
					// the archived range.
					Ui.Field<DateTimePickerControl.DateTimePicker>(f, "dpEndDate").Value = DateTime.Today.AddDays(-1);
					Ui.Menu(f, "Archive");
				});
				Ui.Message("OK");
				Ui.Click(main, "mnuArchive");
				// The oldest remaining date being today shows that the old task left the data
				// file.
				Assert.Equal(DateTime.Today, TaskDB.GetOldestDate(TaskDB.DBName()));
				// A task made after the archive takes the freed id 2; the restored one gets 3.
				TaskDB.AddNewTask(Ui.Task(DateTime.Today, "New"));

				DateTime[] range = null;
				Ui.File(sArchive);
				// The range the form offers for the archive is captured, and both ends should be
				// the archived task's date.
				Ui.When<frmArchive>(f => { range = new[] { f.BeginDate, f.EndDate }; Ui.Menu(f, "Restore"); });
				Ui.Message("OK");
				Ui.Click(main, "mnuArchiveRestore");
				Assert.Equal(new[] { DateTime.Today.AddDays(-2), DateTime.Today.AddDays(-2) }, range);
				Assert.Equal(new[] { "New", "Old" }, new[] { TaskDB.GoToATask(2)[2], TaskDB.GoToATask(3)[2] });

				File.WriteAllText("list.txt", "A,First");
				Ui.File(Path.GetFullPath("list.txt"));
				Ui.Message("OK");
				Ui.Click(main, "mnuArchiveRestore");
				// The comma-separated text file is rejected as an archive, and that rejection is
				// the last of the three messages.
				Assert.Equal(new[] { "Success archiving data", "Success restoring archive",
					"'" + Path.GetFullPath("list.txt") + "' is an invalid archive file.\r\nUnable to restore archive." }, Ui.Messages);
			});
		}

		[Fact]
		public void ArchiveOnAnEmptyDataFileOpensTheRangeForm()
		{
			Ui.Run(() =>
			{
				frmMain main = Ui.StartMain();
				Ui.File(Path.GetFullPath("archive.cdb"));
				// Cancelling the range form ends the archive without showing any message.
				Ui.When<frmArchive>(f => Ui.Menu(f, "Cancel"));
				Ui.Click(main, "mnuArchive");
			});
		}

		[Fact]
		public void AboutBoxOffersToRegisterWhileUnregistered()
		{
			Ui.Run(() =>
			{
				frmMain main = Ui.StartMain();
				bool bOffered = false;
				Ui.When<frmAbout>(f =>
				{
					f.Refresh();
					Button register = Ui.Button(f, "Register Pocket Time Card");
					// The button's visibility is recorded before clicking it, because the
					// assertion runs after the form has closed.
					bOffered = register.Visible;
					register.PerformClick();
					f.Close();
				});
				Ui.When<frmRegister>(f => Ui.Button(f, "Preview").PerformClick());
				Ui.Click(main, "mnuAbout");
				Assert.True(bOffered);
				// Choosing Preview on the register form leaves the main form unregistered.
				Assert.False(Ui.Field<bool>(main, "m_bRegistered"));
			});
		}
	}
}
