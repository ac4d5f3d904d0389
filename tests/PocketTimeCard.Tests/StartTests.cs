/*
 * Covers program start, the registration form and importing a custom list. The data file appears
 * on first start and the main list shows only today's tasks. An unregistered program stops at the
 * registration form rather than add an eleventh task.
 */
using System;
using System.IO;
using System.Windows.Forms;
using PocketTimeCard;
using Xunit;

namespace PocketTimeCard.Tests
{
	public class StartTests
	{
		[Fact]
		public void StartCreatesTheDataFileAndListsTodaysTasks()
		{
			Ui.Run(() =>
			{
				frmMain main = Ui.StartMain();
				Assert.True(File.Exists("PTimeCard.cdb"));
				Assert.Empty(Ui.Listed(main));
				main.Close();

				TaskDB.AddNewTask(Ui.Task(DateTime.Today, "Write report"));
				TaskDB.AddNewTask(Ui.Task(DateTime.Today.AddDays(-1), "Yesterday"));
				main = Ui.StartMain();
				// A restart lists today's task only; yesterday's stays in the file.
				Assert.Equal(new[] { "Write report" }, Ui.Listed(main));
			});
		}

		[Fact]
		public void RegisterFormRefusesAWrongCodeAndStaysOpen()
		{
			Ui.Run(() =>
			{
				frmRegister register = new frmRegister();
				Ui.When<frmRegister>(f =>
				{
					Ui.Find<TextBox>(f, t => true).Text = "ABC123";
					Ui.Button(f, "Register").PerformClick();
				});
				Ui.Message("OK");
				// After the refused code and its OK, Preview closes the form unregistered, which
				// ends ShowDialog.
				Ui.When<frmRegister>(f => Ui.Button(f, "Preview").PerformClick());
				register.ShowDialog();
				Assert.Equal("Not a valid registration code\r\nTry again.", Ui.Messages[0]);
				Assert.False(register.Registered);
				// A refused code writes no settings file.
				Assert.False(File.Exists("PocketTimeCard.settings"));
			});
		}

		[Fact]
		public void UnregisteredNewPastTaskTenAsksToRegisterAndCreatesNothing()
		{
			Ui.Run(() =>
			{
				frmMain main = Ui.StartMain();
				for (int i = 0; i < 10; i++)
					TaskDB.AddNewTask(Ui.Task(DateTime.Today, "Task " + i));
				Ui.When<frmRegister>(f => Ui.Button(f, "Preview").PerformClick());
				Ui.Click(main, "mnuNew");
				// Ten tasks make the next id 11; it stays 11, so New created nothing after
				// Preview.
				Assert.Equal(11, TaskDB.GetNextValue());
			});
		}

		[Fact]
		public void ImportOfAListReportsAMissingFileAndFillsTheLookupList()
		{
			Ui.Run(() =>
			{
				frmMain main = Ui.StartMain();
				// The desktop's file dialog takes no missing file, so the import is called as the
				// menu item calls it.
				Ui.Message("OK");
				// A missing file gives false and the two-column hint.
				Assert.False((bool)Ui.Call(main, "ImportCustomList", "missing.txt", "DescriptionList"));
				Assert.Equal("Unable to import missing.txt\r\nMust be 2 column comma separated text file.", Ui.Messages[0]);

				File.WriteAllLines("descriptions.txt", new[] { "MTG,Meeting", "DOC,Documentation" });
				Ui.File(Path.GetFullPath("descriptions.txt"));
				Ui.Message("OK");
				Ui.Click(main, "mnuImportCustomDescription");
				Assert.Equal("Success importing custom descriptions.", Ui.Messages[1]);
				System.Collections.ArrayList list = TaskDB.GetLookupValues("DescriptionList", 1);
				// The imported rows come back with DOC first, though the file had MTG first.
				Assert.Equal(new[] { "DOC", "Documentation" }, (string[])list[0]);
				Assert.Equal(new[] { "MTG", "Meeting" }, (string[])list[1]);
			});
		}
	}
}
