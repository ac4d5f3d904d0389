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
		[Fact]
		public void NewTaskIsSavedWithItsElapsedTime()
		{
			Ui.Run(() =>
			{
				frmMain main = Ui.StartMain();
				Ui.When<frmNewTask>(f =>
				{
					Ui.Field<ValuePicker>(f, "m_vpDescription").Text = "Plan";
					Ui.Field<ValuePicker>(f, "m_vpBegin1").Text = "9:00 AM";
					Ui.Field<ValuePicker>(f, "m_vpEnd1").Text = "10:30 AM";
					Ui.Menu(f, "Save");
				});
				Ui.Click(main, "mnuNew");
				Assert.Equal(new[] { "Plan" }, Ui.Listed(main));
				Assert.Equal("1.5 hrs", TaskDB.GoToATask(1)[6]);
			});
		}
	}
}
