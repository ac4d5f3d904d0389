/*
 * Drives the lookup form over contacts, appointments and tasks read from the PocketOutlook.txt
 * store file, and over the custom description list. It checks which entries are listed, in what
 * order and with what text, and what a pick writes back into the task form. Listed reads the list
 * control's private items as abbreviation|description pairs.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PocketTimeCard;
using Xunit;

namespace PocketTimeCard.Tests
{
	/// <summary>
	/// The lookup screen over the custom lists and the contacts/calendar/tasks store stand-in.
	/// </summary>
	public class LookupTests
	{
		/// <summary>
		/// Today's date moved by iDays in the short date format, with sTime appended, so Today(1, "
		/// 9:00 AM") is tomorrow's date followed by that time.
		/// </summary>
		static string Today(int iDays, string sTime = "")
		{
			return DateTime.Today.AddDays(iDays).ToShortDateString() + sTime;
		}

		/// <summary>
		/// Each store line is a kind, then Key=Value fields split by bars; with no arguments the
		/// store file is written empty.
		/// </summary>
		static frmLookup Lookup(params string[] sStore)
		{
			TaskDB.CreateDatabase(TaskDB.DBName());
			File.WriteAllLines("PocketOutlook.txt", sStore);
			frmLookup lookup = new frmLookup("DescriptionList");
			lookup.Show();
			return lookup;
		}

		static string[] Listed(frmLookup lookup)
		{
			LookupListControl list = Ui.Field<LookupListControl>(lookup, "m_ListBox");
			return Ui.Field<ArrayList>(list, "m_list").Cast<LookupListItem>().Select(i => i.Abbreviation + "|" + i.Description).ToArray();
		}

		[Fact]
		public void ContactsByTheirNameFormAndByCompany()
		{
			Ui.Run(() =>
			{
				frmLookup lookup = Lookup("contact|LastName=Lee|FirstName=Ann|MiddleName=K|CompanyName=Zeta",
					"contact|LastName=Brown|FirstName=Bob|CompanyName=Acme",
					"contact|LastName=Young|CompanyName=Mid",
					"contact|FirstName=Zed|CompanyName=Nova",
					"contact|CompanyName=Solo",
					"appointment|Subject=Not a contact|Start=" + Today(0));
				Ui.Click(lookup, "mnuContacts");
				// With no sort chosen, contacts come by last name, those without one first. The
				// name reads Last, First Middle, falls back to whichever of the two is present, or
				// is empty; the company is the second line, and the appointment line is skipped.
				Assert.Equal(new[] { "|Solo", "Zed|Nova", "Brown, Bob|Acme", "Lee, Ann K|Zeta", "Young|Mid" }, Listed(lookup));
				Ui.Click(lookup, "mnuSortLine2");
				// Sorting by the second line orders the contacts by company, Acme to Zeta, and is
				// kept as ContactsSortOrder 2.
				Assert.Equal(new[] { "Brown, Bob|Acme", "Young|Mid", "Zed|Nova", "|Solo", "Lee, Ann K|Zeta" }, Listed(lookup));
				Assert.Equal("2", new Settings().GetString("ContactsSortOrder"));
			});
		}

		[Fact]
		public void OnlyTodaysAndTomorrowsAppointmentsBySubject()
		{
			Ui.Run(() =>
			{
				frmLookup lookup = Lookup("appointment|Subject=Yesterday|Start=" + Today(-1, " 10:00 AM"),
					"appointment|Subject=Tomorrow|Start=" + Today(1, " 9:00 AM"),
					"appointment|Subject=Later|Start=" + Today(2, " 8:00 AM"),
					"appointment|Subject=Standup|Start=" + Today(0, " 9:30 AM"));
				Ui.Click(lookup, "mnuAppointments");
				// Only today's and tomorrow's appointments are listed, by subject, then the start
				// date and short time; yesterday's and the one two days ahead are dropped.
				Assert.Equal(new[] { "Standup|" + Today(0) + " " + new DateTime(1, 1, 1, 9, 30, 0).ToShortTimeString(),
					"Tomorrow|" + Today(1) + " " + new DateTime(1, 1, 1, 9, 0, 0).ToShortTimeString() }, Listed(lookup));
			});
		}

		[Fact]
		public void ActiveTasksLeaveOutCompletedOnesAndOfferTheirNotesToTheTask()
		{
			Ui.Run(() =>
			{
				File.WriteAllLines("PocketOutlook.txt", new[] {
					"task|Subject=Write spec|StartDate=" + Today(-2) + "|DueDate=" + Today(3) + "|Body=Chapter 2 first",
					"task|Subject=Done already|StartDate=" + Today(-2) + "|Complete=true",
					"task|Subject=Done, never started|Complete=true",
					"task|Subject=Next month|StartDate=" + Today(30),
					"task|Subject=Any time" });
				TaskDB.CreateDatabase(TaskDB.DBName());
				frmNewTask task = new frmNewTask();
				task.Show();
				ValuePicker description = Ui.Field<ValuePicker>(task, "m_vpDescription");
				ListBox list = Ui.Drop(description);
				string[] listed = null;
				Ui.When<frmLookup>(f =>
				{
					Ui.Click(f, "mnuTasks");
					listed = Listed(f);
					Ui.TapRow(Ui.Field<LookupListControl>(f, "m_ListBox"), 1);
				});
				Ui.Message("Yes");
				// Row 0 of the description drop-down opens the lookup form, which the handler
				// above answers by picking row 1, Write spec.
				Ui.TapList(list, 0);
				// Completed tasks and the one starting 30 days ahead are left out; a task with no
				// dates shows an empty second line, the others show start - due.
				Assert.Equal(new[] { "Any time|", "Write spec|" + Today(-2) + " - " + Today(3) }, listed);
				Assert.Equal("Would you like to include the notes for this item?", Ui.Messages[0]);
				Assert.Equal("Write spec", description.Text);
				Assert.Equal("Chapter 2 first", Ui.Field<TextBox>(task, "txtNotes").Text);
			});
		}

		[Fact]
		public void CustomListAddsSortsDeletesAndImports()
		{
			Ui.Run(() =>
			{
				frmLookup lookup = Lookup();
				Ui.When<frmAddCustom>(f =>
				{
					Ui.Field<TextBox>(f, "txtAbbreviation").Text = "MTG";
					Ui.Field<TextBox>(f, "txtDescription").Text = "A meeting";
					Ui.Menu(f, "Add");
				});
				Ui.Click(lookup, "mnuAddCustom");
				Ui.When<frmAddCustom>(f =>
				{
					Ui.Field<TextBox>(f, "txtAbbreviation").Text = "DOC";
					Ui.Field<TextBox>(f, "txtDescription").Text = "Writing";
					Ui.Menu(f, "Add");
				});
				Ui.Click(lookup, "mnuAddCustom");
				// The custom list comes sorted by abbreviation; sorting by line two orders it by
				// description, A meeting before Writing.
				Assert.Equal(new[] { "DOC|Writing", "MTG|A meeting" }, Listed(lookup));
				Ui.Click(lookup, "mnuSortLine2");
				Assert.Equal(new[] { "DOC|Writing", "MTG|A meeting" }.Reverse(), Listed(lookup));

				Ui.When<frmAddCustom>(f =>
				{
					CustomMultiSelectListBox custom = Ui.Field<CustomMultiSelectListBox>(f, "lstCustom");
					custom.Refresh();
					int iHeight = Ui.Field<int>(custom, "m_itemHeight");
					// A mouse that passes over a row with no button down ticks nothing.
					Ui.PostMove(custom, 20, iHeight + iHeight / 2);
					// Clicking half a row down ticks row 0 only, so Delete removes DOC and leaves
					// MTG.
					Ui.PostClick(custom, 20, iHeight / 2);
					Ui.Menu(f, "Delete");
				});
				Ui.Click(lookup, "mnuDeleteCustom");
				Assert.Equal(new[] { "MTG|A meeting" }, Listed(lookup));

				File.WriteAllLines("list.txt", new[] { "A,First", "B,Second" });
				string[] shown = null;
				Ui.File(Path.GetFullPath("list.txt"), s => shown = s);
				Ui.Message("OK");
				Ui.Click(lookup, "mnuImport");
				// Importing replaces the list: MTG is gone and only the two rows of the file
				// remain.
				Assert.Equal(new[] { "A|First", "B|Second" }, Listed(lookup));
				Assert.Contains("list.txt", shown);
			});
		}
	}
}
