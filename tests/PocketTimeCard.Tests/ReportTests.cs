/*
 * Builds custom reports over a fixed pair of days and checks the HTML, CSV and preview they
 * produce and the grouping of rows. It also checks report templates as they are saved, opened,
 * made favourite and deleted. Store makes a fresh data file with its template table and the given
 * tasks, and Report opens the form on those two days. Save answers the file dialog and returns
 * what was written.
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
	/// The custom report, from the data file to its HTML and CSV.
	/// </summary>
	public class ReportTests
	{
		static readonly DateTime Day = new DateTime(2026, 12, 7);
		/// <summary>
		/// Short dates in the current culture, as the report's day columns are headed.
		/// </summary>
		static readonly string D0 = Day.ToShortDateString(), D1 = Day.AddDays(1).ToShortDateString();

		static void Store(params string[][] tasks)
		{
			TaskDB.CreateDatabase(TaskDB.DBName());
			TaskDB.CreateTemplateTable();
			foreach (string[] task in tasks)
				TaskDB.AddNewTask(task);
		}

		/// <summary>
		/// Opens the report form on two days, everything selected and the given fields ticked.
		/// </summary>
		static frmReport Report(params string[] sFields)
		{
			frmReport report = new frmReport();
			report.Show();
			Ui.Field<DateTimePickerControl.DateTimePicker>(report, "dpBeginDate").Value = Day;
			Ui.Field<DateTimePickerControl.DateTimePicker>(report, "dpEndDate").Value = Day.AddDays(1);
			// Raising OnClick, as a tap does, ticks all projects and all categories, so every
			// stored task counts.
			Ui.Call(Ui.Field<CheckBox>(report, "chkAllProjects"), "OnClick", EventArgs.Empty);
			Ui.Call(Ui.Field<CheckBox>(report, "chkAllCategories"), "OnClick", EventArgs.Empty);
			foreach (string sField in sFields)
				Ui.Field<CheckBox>(report, "chk" + sField).Checked = true;
			return report;
		}

		static string Save(frmReport report, string sMenuItem, string sFile)
		{
			Ui.File(Path.GetFullPath(sFile));
			Ui.Message("OK");
			Ui.Click(report, sMenuItem);
			// A save that fails leaves no success message last, and the test stops here.
			Assert.Equal("Success saving report to '" + Path.GetFullPath(sFile) + "'.", Ui.Messages.Last());
			return File.ReadAllText(sFile);
		}

		[Fact]
		public void HtmlOfTwoTasksOnTwoDaysWithElapsedTimes()
		{
			Ui.Run(() =>
			{
				Store(Ui.Task(Day, "Design", "P1", "C1", "2.0 hrs.", "9:00 AM", "11:00 AM"),
					Ui.Task(Day.AddDays(1), "Build", "P2", "C1", "1.5 hrs.", "1:00 PM", "2:30 PM"));
				frmReport report = Report("Descriptions", "Projects");
				Ui.Field<TextBox>(report, "txtTitle").Text = "Week & more";
				Ui.Field<TextBox>(report, "txtSubTitle").Text = "Team A";
				Ui.Field<TextBox>(report, "txtFooter").Text = "Page end";
				string html = Save(report, "mnuHTML", "report.htm");
				Assert.Contains("<h2>Week &amp; more</h2>", html);
				Assert.Contains("<h3>Team A</h3>", html);
				// Ticked fields come first in the header, then one column for each day.
				Assert.Contains("<tr><th>Description</th><th>Project</th><th>" + D0 + "</th><th>" + D1 + "</th></tr>", html);
				// Rows are ordered by description, Build before Design, and a day without time is
				// an empty cell.
				Assert.Contains("<tr><td>Build</td><td>P2</td><td></td><td>1.5 hrs.</td></tr>", html);
				Assert.Contains("<tr><td>Design</td><td>P1</td><td>2.0 hrs.</td><td></td></tr>", html);
				Assert.True(html.IndexOf("</table>") < html.IndexOf("<p>Page end</p>"));
			});
		}

		[Fact]
		public void CsvWithActualTimesAndOneFieldUnticked()
		{
			Ui.Run(() =>
			{
				string[] task = Ui.Task(Day, "Call \"Acme\"", "P1", "C1", "1.5 hrs.", "9:00 AM", "10:00 AM", "1:00 PM", "1:30 PM");
				// Index 5 of a task row holds its notes.
				task[5] = "ask, then note";
				Store(task);
				frmReport report = Report("Descriptions", "Categories", "Notes");
				Ui.Field<RadioButton>(report, "radioActualTime").Checked = true;
				string csv = Save(report, "mnuCSV", "report.csv");
				// Values with a comma or quote are quoted, with inner quotes doubled. Actual time
				// joins each start - stop span with a comma, and the empty second day leaves a
				// trailing comma.
				Assert.Equal("Description,Category,Notes," + D0 + "," + D1 + "\r\n" +
					"\"Call \"\"Acme\"\"\",C1,\"ask, then note\",\"9:00 AM - 10:00 AM, 1:00 PM - 1:30 PM\",\r\n", csv);
			});
		}

		[Fact]
		public void AProjectLeftUnselectedDropsItsRowsFromThePreview()
		{
			Ui.Run(() =>
			{
				Store(Ui.Task(Day, "Design", "P1", "C1", "2.0 hrs."), Ui.Task(Day, "Build", "P2", "C1", "1.0 hrs."));
				frmReport report = Report("Descriptions");
				// Tab 1 holds the query lists; it is selected before its project rows are tapped.
				Ui.Field<TabControl>(report, "tcQuery").SelectedIndex = 1;
				Ui.Pump();
				CustomMultiSelectListBox projects = Ui.Field<CustomMultiSelectListBox>(report, "lstProjects");
				int iRow = projects.Selected().IndexOf("P2");
				// All projects start selected; tapping P2's row unselects it.
				Ui.TapRow(projects, iRow);
				Assert.Equal(new object[] { "P1" }, projects.Selected().ToArray());
				string shown = null;
				Ui.When<frmReportPreview>(f => { shown = Ui.Find<TextBox>(f, t => true).Text; f.Close(); });
				Ui.Click(report, "mnuPreview");
				Assert.Contains("Design\t2.0 hrs.", shown);
				Assert.DoesNotContain("Build", shown);
			});
		}

		[Fact]
		public void GroupingByProjectAddsTheHoursOfItsRows()
		{
			Ui.Run(() =>
			{
				Store(Ui.Task(Day, "Design", "P1", "C1", "1.0 hrs."), Ui.Task(Day, "Review", "P1", "C2", "0.5 hrs."),
					Ui.Task(Day.AddDays(1), "Build", "P1", "C1", "2.0 hrs."), Ui.Task(Day, "Other", "P2", "C1", "3.0 hrs."));
				frmReport report = Report();
				ComboBox groupBy = Ui.Field<ComboBox>(report, "vpGroupBy");
				groupBy.SelectedIndex = groupBy.Items.IndexOf("Project");
				Ui.Field<CheckBox>(report, "chkProjects").Checked = true;
				string csv = Save(report, "mnuCSV", "report.csv");
				// P1 on the first day adds 1.0 and 0.5 to 1.5, written without the final dot. A
				// day with a single task keeps its stored text, 2.0 hrs. and 3.0 hrs.
				Assert.Equal("Project," + D0 + "," + D1 + "\r\nP1,1.5 hrs,2.0 hrs.\r\nP2,3.0 hrs.,\r\n", csv);

				// A begin date after the end date gives an empty report.
				Ui.Field<DateTimePickerControl.DateTimePicker>(report, "dpBeginDate").Value = Day.AddDays(3);
				Assert.Equal("Project\r\n", Save(report, "mnuCSV", "empty.csv"));
			});
		}

		[Fact]
		public void EachGroupOfTasksIsOneRowWhateverItsNotesAndEmptyFields()
		{
			Ui.Run(() =>
			{
				string[][] tasks = { Ui.Task(Day, "Design", "P1", "C1", "1.0 hrs."), Ui.Task(Day, "Design", "P1", "C1", "2.0 hrs."),
					Ui.Task(Day.AddDays(1), "Design", "P1", "C1", "3.0 hrs."), Ui.Task(Day.AddDays(1), "Design", "P1", "C1", "4.0 hrs."),
					Ui.Task(Day, "Build", "P1", "", "0.5 hrs."), Ui.Task(Day.AddDays(1), "Build", "P1", "Dev", "1.5 hrs.") };
				tasks[0][5] = tasks[2][5] = "x";
				tasks[1][5] = tasks[3][5] = "y";
				Store(tasks);
				string csv = Save(Report("Descriptions", "Categories", "Notes"), "mnuCSV", "report.csv");
				// Rows group by description, category and notes: the two Design pairs split by
				// their notes x and y, and Build splits by category, the empty one first. A single
				// value keeps its stored text.
				Assert.Equal("Description,Category,Notes," + D0 + "," + D1 + "\r\nBuild,,,0.5 hrs.,\r\nBuild,Dev,,,1.5 hrs.\r\n" +
					"Design,C1,x,1.0 hrs.,3.0 hrs.\r\nDesign,C1,y,2.0 hrs.,4.0 hrs.\r\n", csv);
			});
		}

		[Fact]
		public void ATemplateSavedWithItsSettingsComesBackThroughTheReportMenusFavourite()
		{
			Ui.Run(() =>
			{
				frmMain main = Ui.StartMain();
				// Handlers are given before the menu click that opens the report form; saving the
				// template there opens frmTemplate, which the next handler answers.
				Ui.When<frmReport>(f =>
				{
					Ui.Field<TextBox>(f, "txtTitle").Text = "Weekly";
					Ui.Field<CheckBox>(f, "chkNotes").Checked = true;
					Ui.Click(f, "mnuSaveTemplate");
					f.Close();
				});
				Ui.When<frmTemplate>(f =>
				{
					Ui.Field<TextBox>(f, "txtTemplateName").Text = "Week";
					Ui.Field<CheckBox>(f, "chkSaveAsFavorite").Checked = true;
					Ui.Menu(f, "Save");
				});
				Ui.Click(main, "mnuCustomReport");

				MenuItem report = Ui.Field<MenuItem>(main, "mnuReport");
				// A favourite template adds its name to the Report menu after Create Custom
				// Report....
				Assert.Equal(new[] { "Create Custom Report...", "Week" }, report.MenuItems.Cast<MenuItem>().Select(m => m.Text));
				string sTitle = null;
				bool bNotes = false;
				Ui.When<frmReport>(f =>
				{
					sTitle = Ui.Field<TextBox>(f, "txtTitle").Text;
					bNotes = Ui.Field<CheckBox>(f, "chkNotes").Checked;
					f.Close();
				});
				// Choosing the favourite reopens the report form with the saved title and Notes
				// tick.
				report.MenuItems[1].PerformClick();
				Assert.Equal("Weekly", sTitle);
				Assert.True(bNotes);
			});
		}
	
		[Fact]
		public void ACancelledTemplateSaveAndClosingTheProgramLeaveNoFormToTheFinalizer()
		{
			Ui.Run(() =>
			{
				frmMain main = Ui.StartMain();
				frmTemplate template = null;
				Ui.When<frmReport>(f => { Ui.Click(f, "mnuSaveTemplate"); f.Close(); });
				Ui.When<frmTemplate>(f => { template = f; Ui.Menu(f, "Cancel"); });
				Ui.Click(main, "mnuCustomReport");
				main.Close();
				// The cancelled template dialog must be disposed by the time the main form has
				// closed.
				Assert.True(template.IsDisposed);
				// The task form that New never opened is left to the finalizer when the program ends.
				frmNewTask task = Ui.Field<frmNewTask>(main, "m_frmEditTask");
				task.Dispose();
				Assert.True(task.IsDisposed);
				// Disposing the task form also disposes its description picker.
				Assert.True(Ui.Field<ValuePicker>(task, "m_vpDescription").IsDisposed);
			});
		}

		[Fact]
		public void TemplatesOpenIntoTheFormAndAreDeletedAfterAsking()
		{
			Ui.Run(() =>
			{
				Store();
				// Each array is a template name followed by setting names, each with its value;
				// Monthly ticks Notes through NotesField True.
				TaskDB.SaveReportTemplate(new[] { "Monthly", "Favorite", "False", "Title", "By month", "NotesField", "True" });
				TaskDB.SaveReportTemplate(new[] { "Weekly", "Favorite", "False", "Title", "By week" });
				frmReport report = new frmReport();
				report.Show();
				// Row 0 of the template list is Monthly, whose title and Notes tick fill the form.
				Ui.When<frmTemplate>(f => { f.Refresh(); Ui.TapRow(Ui.Field<CustomMultiSelectListBox>(f, "lstTemplates"), 0); });
				Ui.Click(report, "mnuOpenTemplate");
				Assert.Equal("By month", Ui.Field<TextBox>(report, "txtTitle").Text);
				Assert.True(Ui.Field<CheckBox>(report, "chkNotes").Checked);

				Ui.When<frmTemplate>(f => { f.Refresh(); Ui.TapRow(Ui.Field<CustomMultiSelectListBox>(f, "lstTemplates"), 1); Ui.Menu(f, "Save"); });
				Ui.Message("Yes");
				Ui.Click(report, "mnuDeleteTemplate");
				// Row 1, Weekly, is deleted only after the Yes to this question, leaving Monthly.
				Assert.Equal("You are about to delete template 'Weekly'.\r\nAre you sure?", Ui.Messages[0]);
				Assert.Equal(new[] { "Monthly" }, TaskDB.GetTemplateList().Cast<string>());
			});
		}
	}
}
