/*
 * Exercises TaskDB directly on a fresh data file. It covers adding and reading a day's tasks,
 * projects active in a date range, update, delete and the next id. It also covers backup and
 * restore, archiving a range and restoring part of it, and refusing a file that is no database.
 * DescriptionsOn turns a day's rows into their descriptions.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using PocketTimeCard;
using Xunit;

namespace PocketTimeCard.Tests
{
	/// <summary>
	/// TaskDB over the database replacement, each test on a new data file in its own folder.
	/// </summary>
	public class TaskDbTests
	{
		static void NewDataFile()
		{
			TaskDB.CreateDatabase(TaskDB.DBName());
			TaskDB.CreateTemplateTable();
		}

		static string[] DescriptionsOn(DateTime dt)
		{
			string[,] tasks = TaskDB.GetAllTasksForDay(dt);
			// A day with no tasks gives null, not an empty array, so an empty one is made here.
			if (tasks == null)
				return new string[0];
			return Enumerable.Range(0, tasks.GetLength(0)).Select(i => tasks[i, 2]).ToArray();
		}

		[Fact]
		public void ADaysTasksComeBackAndAnotherDaysDoNot()
		{
			Ui.Run(() =>
			{
				NewDataFile();
				DateTime dt = new DateTime(2026, 12, 14);
				TaskDB.AddNewTask(Ui.Task(dt, "First", "P", "C", "1.0 hrs.", "9:00 AM", "10:00 AM"));
				TaskDB.AddNewTask(Ui.Task(dt.AddDays(1), "Next day"));
				TaskDB.AddNewTask(Ui.Task(dt, "Second"));
				string[,] tasks = TaskDB.GetAllTasksForDay(dt);
				Assert.Equal(2, tasks.GetLength(0));
				// Row columns are 0 id, 1 date, 2 description, 3 project, 4 category, 6 elapsed,
				// and 7 and 8 the first start and stop; rows keep the order of adding.
				Assert.Equal(new[] { "1", "First", "P", "C", "1.0 hrs.", "9:00 AM", "10:00 AM" },
					new[] { tasks[0, 0], tasks[0, 2], tasks[0, 3], tasks[0, 4], tasks[0, 6], tasks[0, 7], tasks[0, 8] });
				Assert.Equal(dt, DateTime.Parse(tasks[0, 1]));
				Assert.Equal("Second", tasks[1, 2]);
				Assert.Null(TaskDB.GetAllTasksForDay(dt.AddDays(-1)));
			});
		}

		[Fact]
		public void ActiveProjectsOfARangeAcrossAMonthEndAndAYearEnd()
		{
			Ui.Run(() =>
			{
				NewDataFile();
				string[] dates = { "11/29/2026", "11/30/2026", "12/1/2026", "12/2/2026", "12/31/2026", "1/1/2027", "1/2/2027" };
				for (int i = 0; i < dates.Length; i++)
					TaskDB.AddNewTask(Ui.Task(DateTime.Parse(dates[i]), "Task", "P" + i));
				// Both ends of a range count: the second and third dates find P1 and P2, and the
				// range across the year end finds P4 and P5.
				Assert.Equal(new[] { "P1", "P2" }, TaskDB.GetActiveProjects(new DateTime(2026, 11, 30), new DateTime(2026, 12, 1)).Cast<string>().OrderBy(p => p));
				Assert.Equal(new[] { "P4", "P5" }, TaskDB.GetActiveProjects(new DateTime(2026, 12, 31), new DateTime(2027, 1, 1)).Cast<string>().OrderBy(p => p));
				Assert.Equal(DateTime.Parse(dates[0]), TaskDB.GetOldestDate(TaskDB.DBName()));
				Assert.Equal(DateTime.Parse(dates[6]), TaskDB.GetNewestDate(TaskDB.DBName()));
			});
		}

		[Fact]
		public void UpdateAndDeleteTouchOnlyTheirTask()
		{
			Ui.Run(() =>
			{
				NewDataFile();
				TaskDB.AddNewTask(Ui.Task(DateTime.Today, "One"));
				TaskDB.AddNewTask(Ui.Task(DateTime.Today, "Two"));
				string[] task = TaskDB.GoToATask(1);
				task[2] = "One's new name";
				TaskDB.Update(task);
				Assert.Equal(new[] { "One's new name", "Two" }, DescriptionsOn(DateTime.Today));
				TaskDB.Delete(2);
				Assert.Equal(new[] { "One's new name" }, DescriptionsOn(DateTime.Today));
				// The next id follows the highest one left: ids 1 and 2, with 2 deleted, give 2
				// again.
				Assert.Equal(2, TaskDB.GetNextValue());
			});
		}

		[Fact]
		public void BackupThenRestoreIntoAnEmptiedFile()
		{
			Ui.Run(() =>
			{
				NewDataFile();
				TaskDB.AddNewTask(Ui.Task(DateTime.Today, "Kept", "P", "C", "", "8:00 AM", "9:00 AM"));
				TaskDB.SetLookupValues("ProjectList", new ArrayList { new[] { "P", "Project P" } });
				TaskDB.SetHistoryValues("Project", new[] { "Lookup Project...", "P" }, 1);
				TaskDB.BackupDatabase("backup.cdb");

				TaskDB.Delete(1);
				TaskDB.DeleteLookupValues("ProjectList", null);
				TaskDB.SetHistoryValues("Project", new string[0], 1);
				// The restore brings back the task, the lookup list and the history cleared since
				// the backup.
				Assert.True(TaskDB.RestoreDatabase("backup.cdb"));

				Assert.Equal("8:00 AM", TaskDB.GoToATask(1)[7]);
				Assert.Equal(new[] { "P", "Project P" }, (string[])TaskDB.GetLookupValues("ProjectList", 1)[0]);
				string[] history = new string[3];
				TaskDB.GetHistoryValues("Project", ref history);
				// Index 1 holds P, after the Lookup Project... entry at 0.
				Assert.Equal("P", history[1]);
			});
		}

		[Fact]
		public void ArchiveARangeThenRestoreIt()
		{
			Ui.Run(() =>
			{
				NewDataFile();
				DateTime dt = new DateTime(2026, 12, 30);
				for (int i = 0; i < 4; i++)
					TaskDB.AddNewTask(Ui.Task(dt.AddDays(i), "Day " + i));
				// Archiving the second and third of four days moves them out of the data file into
				// archive.cdb.
				TaskDB.ArchiveDatabase("archive.cdb", dt.AddDays(1), dt.AddDays(2));
				Assert.Empty(DescriptionsOn(dt.AddDays(1)));
				Assert.Empty(DescriptionsOn(dt.AddDays(2)));
				Assert.Equal(new[] { "Day 3" }, DescriptionsOn(dt.AddDays(3)));
				Assert.Equal(dt.AddDays(1), TaskDB.GetOldestDate("archive.cdb"));
				Assert.Equal(dt.AddDays(2), TaskDB.GetNewestDate("archive.cdb"));

				// Restoring only the third day brings back Day 2, while Day 1 stays out.
				TaskDB.RestoreArchive("archive.cdb", dt.AddDays(2), dt.AddDays(2));
				Assert.Empty(DescriptionsOn(dt.AddDays(1)));
				Assert.Equal(new[] { "Day 2" }, DescriptionsOn(dt.AddDays(2)));
			});
		}

		[Fact]
		public void RestoreFromAFileThatIsNoDatabaseFailsAndKeepsTheData()
		{
			Ui.Run(() =>
			{
				NewDataFile();
				TaskDB.AddNewTask(Ui.Task(DateTime.Today, "Kept"));
				File.WriteAllText("notes.cdb", "These are not tasks.");
				Assert.False(TaskDB.RestoreDatabase("notes.cdb"));
				// A missing file fails the same way.
				Assert.False(TaskDB.RestoreDatabase("missing.cdb"));
				// A file that is no database reads as DateTime.MinValue for its oldest date.
				Assert.Equal(DateTime.MinValue, TaskDB.GetOldestDate("notes.cdb"));
				Assert.Equal(new[] { "Kept" }, DescriptionsOn(DateTime.Today));
			});
		}
	}
}
