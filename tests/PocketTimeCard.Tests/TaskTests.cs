/*
 * Drives the main window through new, edited, copied, started, stopped and deleted tasks, checking
 * what lands in TaskDB and which messages the form shows. Times fills the six start/stop pickers
 * in order, and Details answers the task detail form after it is painted. TapTask taps the first
 * task to open that form. Each test gives its form handlers before the click that opens the form.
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
	/// The jobs of the main window on the tasks of a day.
	/// </summary>
	public class TaskTests
	{
		static void Times(frmNewTask f, params string[] sTimes)
		{
			// Missing times are cleared: Times(f, "", "10:00 AM") leaves Begin1 empty, sets End1
			// and blanks the rest.
			string[] sNames = { "Begin1", "End1", "Begin2", "End2", "Begin3", "End3" };
			for (int i = 0; i < sNames.Length; i++)
				Ui.Field<ValuePicker>(f, "m_vp" + sNames[i]).Text = i < sTimes.Length ? sTimes[i] : "";
		}

		/// <summary>
		/// Queues an answer for the task's details, once they are painted.
		/// </summary>
		static void Details(Action<frmTaskDetail> act)
		{
			// Refresh paints the form first, which fills the page count and bitmap that the
			// details test reads.
			Ui.When<frmTaskDetail>(f => { f.Refresh(); act(f); });
		}

		/// <summary>
		/// Taps the first task of the list, which opens its details.
		/// </summary>
		static void TapTask(frmMain main)
		{
			Ui.TapRow(Ui.Field<TaskListControl>(main, "m_taskList"), 0);
		}

		[Fact]
		public void NewTaskIsSavedWithItsElapsedTime()
		{
			Ui.Run(() =>
			{
				frmMain main = Ui.StartMain();
				Ui.When<frmNewTask>(f =>
				{
					Ui.Field<ValuePicker>(f, "m_vpDescription").Text = "Plan";
					Times(f, "9:00 AM", "10:30 AM", "1:00 PM", "2:00 PM");
					Ui.Menu(f, "Save");
				});
				Ui.Click(main, "mnuNew");
				Assert.Equal(new[] { "Plan" }, Ui.Listed(main));
				// 9:00–10:30 is 1.5 hours and 1:00–2:00 one more, stored as 2.5 hrs with no final
				// dot.
				Assert.Equal("2.5 hrs", TaskDB.GoToATask(1)[6]);
			});
		}

		[Fact]
		public void SaveRefusesAStopWithoutStartAGapAndAStartAfterItsStop()
		{
			Ui.Run(() =>
			{
				frmMain main = Ui.StartMain();
				// A stop with no start.
				Ui.When<frmNewTask>(f => { Times(f, "", "10:00 AM"); Ui.Menu(f, "Save"); });
				Ui.Message("OK");
				// Slot one filled, slot two empty, slot three started: a gap.
				Ui.When<frmNewTask>(f => { Times(f, "9:00 AM", "10:00 AM", "", "", "11:00 AM"); Ui.Menu(f, "Save"); });
				Ui.Message("OK");
				// A start at 11:00, after its stop at 10:00.
				Ui.When<frmNewTask>(f => { Times(f, "11:00 AM", "10:00 AM"); Ui.Menu(f, "Save"); });
				Ui.Message("OK");
				// Save straight from the Stop field just typed in, with the Time page showing.
				Ui.When<frmNewTask>(f =>
				{
					Times(f, "5:00 PM");
					Ui.Field<TabControl>(f, "tcMain").SelectedIndex = 1;
					ValuePicker stop = Ui.Field<ValuePicker>(f, "m_vpEnd1");
					Ui.PostClick(stop);
					// The stop is typed into the picker's inner text box right after clicking into
					// it, so Save must take that text: 4:00 PM before the 5:00 PM start fails as
					// above.
					Ui.Field<TextBox>(stop, "m_TextBox").Text = "4:00 PM";
					Ui.Menu(f, "Save");
				});
				Ui.Message("OK");
				// Each refused Save leaves the form open for the next handler; Cancel finally
				// closes it, and next id 1 shows that nothing was saved.
				Ui.When<frmNewTask>(f => Ui.Menu(f, "Cancel"));
				Ui.Click(main, "mnuNew");
				Assert.Equal(new[] { "You must have a 'start' for each 'stop' entered.",
					"A 'gap' in the start/stop times has been detected.\n\rPlease correct.",
					"A 'start' time can not happen before a 'stop' time.",
					"A 'start' time can not happen before a 'stop' time." }, Ui.Messages);
				Assert.Equal(1, TaskDB.GetNextValue());
			});
		}

		[Fact]
		public void ARunningNewTaskOffersToStopTheOtherRunningTaskOfTheDay()
		{
			Ui.Run(() =>
			{
				frmMain main = Ui.StartMain(Ui.Task(DateTime.Today, "Email", "", "", "", "8:00 AM"));
				Ui.When<frmNewTask>(f => { Ui.Field<ValuePicker>(f, "m_vpDescription").Text = "Call"; Times(f, "9:00 AM"); Ui.Menu(f, "Save"); });
				Ui.Message("Yes");
				Ui.Click(main, "mnuNew");
				// Email has a start but no stop, so starting Call at 9:00 offers to stop Email at
				// that time.
				Assert.Equal("Would you like to stop the task 'Email' at 9:00 AM?", Ui.Messages[0]);
				string[] email = TaskDB.GoToATask(1);
				// Yes stops Email at 9:00, and 8:00 to 9:00 gives 1.0 hrs; Call, still running,
				// shows Active.
				Assert.Equal(new[] { "9:00 AM", "1.0 hrs" }, new[] { email[8], email[6] });
				Assert.Equal("Active", TaskDB.GoToATask(2)[6]);
			});
		}

		[Fact]
		public void TheDayButtonsAndTheDatePickerMoveBetweenDays()
		{
			Ui.Run(() =>
			{
				frmMain main = Ui.StartMain(Ui.Task(DateTime.Today, "Today's"), Ui.Task(DateTime.Today.AddDays(-1), "Yesterday's"),
					Ui.Task(DateTime.Today.AddDays(-7), "Last week's"));
				Ui.Call(Ui.Field<PictureBox>(main, "pbPreviousDay"), "OnClick", EventArgs.Empty);
				Assert.Equal(new[] { "Yesterday's" }, Ui.Listed(main));
				Ui.Call(Ui.Field<PictureBox>(main, "pbNextDay"), "OnClick", EventArgs.Empty);
				Ui.Call(Ui.Field<PictureBox>(main, "pbNextDay"), "OnClick", EventArgs.Empty);
				// Two steps forward from yesterday is tomorrow, which has no task.
				Assert.Empty(Ui.Listed(main));
				Ui.Field<DateTimePickerControl.DateTimePicker>(main, "m_dtPicker").Value = DateTime.Today.AddDays(-7);
				Assert.Equal(new[] { "Last week's" }, Ui.Listed(main));
				Ui.Call(Ui.Field<PictureBox>(main, "pbToday"), "OnClick", EventArgs.Empty);
				Assert.Equal(new[] { "Today's" }, Ui.Listed(main));
			});
		}

		[Fact]
		public void DetailsPageThroughLongNotesAndTheirEditSavesTheTask()
		{
			Ui.Run(() =>
			{
				string[] task = Ui.Task(DateTime.Today, "Write", "P", "C", "", "9:00 AM", "10:00 AM");
				task[5] = string.Join(" ", Enumerable.Repeat("word", 400));
				frmMain main = Ui.StartMain(task);
				int[] pages = null;
				bool bLastPageHasText = false;
				Details(f =>
				{
					int iDrawn = Ui.Field<int>(f, "m_PagesDrawn");
					System.Drawing.Bitmap bmp = Ui.Field<System.Drawing.Bitmap>(f, "m_bmp");
					// m_bmp holds the pages stacked, each the form's height. The last page's band,
					// columns 72 to 131, must hold a dark pixel, showing the text reached it.
					bLastPageHasText = Enumerable.Range(f.Height * (iDrawn - 1), f.Height).Any(y => Enumerable.Range(72, 60).Any(x => bmp.GetPixel(x, y).GetBrightness() < 0.3));
					// A tap near the bottom turns to the next page, 1 to 2; one near the top turns
					// back.
					Ui.Call(f, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 10, f.Height - 5, 0));
					int iAfterDown = Ui.Field<int>(f, "m_CurrentPage");
					Ui.Call(f, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 10, 5, 0));
					pages = new[] { iDrawn, iAfterDown, Ui.Field<int>(f, "m_CurrentPage") };
					Ui.Menu(f, "Edit");
				});
				Ui.When<frmNewTask>(f => { Ui.Field<ValuePicker>(f, "m_vpDescription").Text = "Write more"; Ui.Menu(f, "Save"); });
				TapTask(main);
				// 400 words need more than two pages.
				Assert.True(pages[0] > 2);
				Assert.True(bLastPageHasText);
				Assert.Equal(new[] { 2, 1 }, pages.Skip(1));
				Assert.Equal(new[] { "Write more" }, Ui.Listed(main));
				// The edit keeps the stop time in column 8.
				Assert.Equal("10:00 AM", TaskDB.GoToATask(1)[8]);
			});
		}

		[Fact]
		public void UnregisteredEditThatMovesTheDateMoreThanThreeDaysAsksToRegisterAndSavesNothing()
		{
			Ui.Run(() =>
			{
				frmMain main = Ui.StartMain(Ui.Task(DateTime.Today, "Write"));
				Details(f => Ui.Menu(f, "Edit"));
				Ui.When<frmNewTask>(f =>
				{
					// Four days ahead is more than the three days an unregistered copy may move a
					// task, so the registration form appears.
					Ui.Field<DateTimePickerControl.DateTimePicker>(f, "m_dpDate").Value = DateTime.Today.AddDays(4);
					Ui.Menu(f, "Save");
				});
				Ui.When<frmRegister>(f => Ui.Button(f, "Preview").PerformClick());
				TapTask(main);
				// Preview declines registration, and the task keeps today's date.
				Assert.Equal(DateTime.Today, DateTime.Parse(TaskDB.GoToATask(1)[1]));
			});
		}

		[Fact]
		public void ALongPressOffersStartAndTheDetailsMenuStopsTheTask()
		{
			Ui.Run(() =>
			{
				frmMain main = Ui.StartMain(Ui.Task(DateTime.Today, "Write"));
				TaskListControl list = Ui.Field<TaskListControl>(main, "m_taskList");
				list.Refresh();
				int iHeight = Ui.Field<int>(list, "m_itemHeight");
				ContextMenu menu = Ui.Field<ContextMenu>(main, "m_contextMenu");
				string sOffered = null;
				menu.Popup += (o, e) => sOffered = menu.MenuItems[0].Text;
				Ui.Choose(menu, 0);
				// A mouse down with no mouse up is held as a long press; the popup offers Start
				// Task first, which sets the start to now.
				Ui.Call(list, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 20, iHeight / 2, 0));
				for (int i = 0; i < 100 && TaskDB.GoToATask(1)[7] == ""; i++)
					Ui.Pump();
				Assert.Equal("Start Task", sOffered);
				string sBegin = TaskDB.GoToATask(1)[7];
				Assert.InRange(DateTime.Parse(sBegin), DateTime.Now.AddMinutes(-2), DateTime.Now);

				Details(f => Ui.Menu(f, "Stop Task"));
				TapTask(main);
				string[] task = TaskDB.GoToATask(1);
				// Stopping moments after the start keeps the start time and rounds the elapsed
				// time to 0.0 hrs.
				Assert.Equal(new[] { sBegin, "0.0 hrs" }, new[] { task[7], task[6] });
				Assert.InRange(DateTime.Parse(task[8]), DateTime.Parse(sBegin), DateTime.Now);
			});
		}

		[Fact]
		public void CopyMakesANewTaskForTodayWithoutTimesAndDeleteAsksFirst()
		{
			Ui.Run(() =>
			{
				frmMain main = Ui.StartMain(Ui.Task(DateTime.Today, "Write", "P", "C", "1.0 hrs", "9:00 AM", "10:00 AM"));
				Details(f => Ui.Menu(f, "Copy to New Task"));
				Ui.When<frmNewTask>(f => Ui.Menu(f, "Save"));
				TapTask(main);
				string[] copy = TaskDB.GoToATask(2);
				// The copy keeps the description, project and category, but not the elapsed time
				// or the start.
				Assert.Equal(new[] { "Write", "P", "C", "", "" }, new[] { copy[2], copy[3], copy[4], copy[6], copy[7] });
				Assert.Equal(new[] { "Write", "Write" }, Ui.Listed(main));

				Details(f => Ui.Menu(f, "Delete Task"));
				Ui.Message("No");
				TapTask(main);
				Assert.Equal(2, Ui.Listed(main).Length);
				Details(f => Ui.Menu(f, "Delete Task"));
				Ui.Message("Yes");
				TapTask(main);
				// Messages[1] is checked because the first question was answered No and kept both
				// tasks.
				Assert.Equal("Are you sure you want to delete: 'Write'?", Ui.Messages[1]);
				// A deleted id reads back as a row whose id is null.
				Assert.Null(TaskDB.GoToATask(1)[0]);
				Assert.Equal(new[] { "Write" }, Ui.Listed(main));
			});
		}

		[Fact]
		public void PickersRememberRecentValuesAndTimePickersListTheHalfHoursAndNow()
		{
			Ui.Run(() =>
			{
				frmMain main = Ui.StartMain();
				Ui.When<frmNewTask>(f => { Ui.Type(Ui.Field<ValuePicker>(f, "m_vpProject"), "Apollo"); Times(f); Ui.Menu(f, "Save"); });
				Ui.Click(main, "mnuNew");
				string[] projects = null, items = null;
				string sPicked = null;
				Ui.When<frmNewTask>(f =>
				{
					ListBox list = Ui.Drop(Ui.Field<ValuePicker>(f, "m_vpProject"));
					// Lists Lookup Project... and then Apollo, remembered from the first task.
					projects = list.Items.Cast<string>().ToArray();
					Ui.TapList(list, 1);
					Ui.Field<TabControl>(f, "tcMain").SelectedIndex = 1;
					ValuePicker begin = Ui.Field<ValuePicker>(f, "m_vpBegin1");
					ListBox times = Ui.Drop(begin);
					items = times.Items.Cast<string>().ToArray();
					// Times run in half hours from 12:00 AM to 11:30 PM; 1:30 AM is picked by its
					// text.
					Ui.TapList(times, Array.IndexOf(items, "1:30 AM"));
					// Entering the field again and leaving it keeps the picked time.
					Ui.PostClick(begin);
					Ui.PostClick(Ui.Field<ValuePicker>(f, "m_vpEnd1"));
					sPicked = begin.Text;
					Ui.Menu(f, "Save");
				});
				Ui.Click(main, "mnuNew");
				Assert.Equal(new[] { "Lookup Project...", "Apollo" }, projects);
				Assert.Equal("12:00 AM", items[0]);
				Assert.Equal("11:30 PM", items.Last());
				// The time now is listed among the half hours, unless it is one of them.
				string[] now = items.Where(i => !i.EndsWith("M")).ToArray();
				// 48 half hours plus the current time as the one entry not ending in M, unless now
				// falls on a half hour and nothing is added.
				Assert.Equal(48 + now.Length, items.Length);
				Assert.True(now.Length == 1 || DateTime.Now.Minute % 30 == 0);
				if (now.Length == 1)
					Assert.InRange(DateTime.Parse(now[0]), DateTime.Now.AddMinutes(-2), DateTime.Now);
				Assert.Equal("1:30 AM", sPicked);
				string[] task = TaskDB.GoToATask(2);
				// Task 2 gets the picked project and time.
				Assert.Equal(new[] { "Apollo", "1:30 AM" }, new[] { task[3], task[7] });
			});
		}

		[Fact]
		public void AnExceptionThatEscapesIsShownInTheErrorForm()
		{
			Ui.Run(() =>
			{
				frmMain main = Ui.StartMain();
				// Overwriting the data file makes the next query fail.
				File.WriteAllText(TaskDB.DBName(), "no longer a data file");
				string sError = null;
				Ui.When<ErrorForm>(f => { sError = Ui.Find<TextBox>(f, t => true).Text; f.Close(); });
				PictureBox next = Ui.Field<PictureBox>(main, "pbNextDay");
				Ui.PostClick(next);
				for (int i = 0; i < 100 && sError == null; i++)
					Ui.Pump();
				// The error form shows the SqliteException text.
				Assert.Contains("SqliteException", sError);
			});
		}
	}
}
