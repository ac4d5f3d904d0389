using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using PocketTimeCard;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PocketTimeCard.Tests
{
	/// <summary>
	/// Runs a test on its own UI thread in a fresh working folder, and answers the dialogs that
	/// the program opens the way a person would: queued answers are tried by a timer, which also
	/// ticks inside modal dialogs.
	/// </summary>
	static class Ui
	{
		static readonly Queue<KeyValuePair<Func<Form, bool>, Action<Form>>> answers = new Queue<KeyValuePair<Func<Form, bool>, Action<Form>>>();
		static string failure;
		static DateTime deadline;
		public static readonly List<string> Messages = new List<string>();

		public static void Run(Action body)
		{
			Exception error = null;
			Thread thread = new Thread(() =>
			{
				string dir = Path.Combine(Path.GetTempPath(), "ptc-" + Guid.NewGuid().ToString("N"));
				Directory.CreateDirectory(dir);
				Environment.CurrentDirectory = dir;
				answers.Clear();
				Messages.Clear();
				failure = null;
				deadline = DateTime.Now.AddSeconds(20);
				System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
				timer.Interval = 30;
				timer.Tick += Tick;
				timer.Start();
				try
				{
					body();
					if (failure != null)
						throw new Exception(failure);
					Assert.True(answers.Count == 0, answers.Count + " dialogs that were expected did not open");
				}
				catch (Exception e)
				{
					error = failure != null ? new Exception(failure, e) : e;
				}
				finally
				{
					timer.Dispose();
					foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
						f.Dispose();
				}
			});
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			thread.Join();
			if (error != null)
				ExceptionDispatchInfo.Capture(error).Throw();
		}

		static void Tick(object sender, EventArgs e)
		{
			List<Form> open = Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.IsHandleCreated).ToList();
			foreach (Form f in open.OfType<ErrorForm>().Where(f => answers.Count == 0 || !answers.Peek().Key(f)))
			{
				failure = failure ?? "ErrorForm: " + f.Controls.OfType<TextBox>().First().Text;
				f.Close();
			}
			if (DateTime.Now > deadline)
			{
				failure = failure ?? "timed out with " + string.Join(", ", open.Select(f => f.GetType().Name + " '" + f.Text + "'"));
				open.ForEach(f => f.Close());
			}
			if (answers.Count == 0)
				return;
			Form match = open.LastOrDefault(answers.Peek().Key);
			// The answer runs from the message loop, not inside this tick, so that a dialog that
			// it opens is answered too.
			if (match != null)
			{
				Action<Form> act = answers.Dequeue().Value;
				match.BeginInvoke((MethodInvoker)(() => act(match)));
			}
		}

		/// <summary>
		/// Queues an answer for the next open form of type T.
		/// </summary>
		public static void When<T>(Action<T> act) where T : Form
		{
			answers.Enqueue(new KeyValuePair<Func<Form, bool>, Action<Form>>(f => f is T, f => act((T)f)));
		}

		/// <summary>
		/// Queues an answer for the next message box: its text is kept in Messages and the button
		/// is clicked.
		/// </summary>
		public static void Message(string sButton)
		{
			answers.Enqueue(new KeyValuePair<Func<Form, bool>, Action<Form>>(f => f.GetType().Name == "MessageBoxForm", f =>
			{
				Messages.Add((string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f));
				Button(f, sButton).PerformClick();
			}));
		}

		/// <summary>
		/// Queues an answer for the next file dialog: the path is typed as the file name and Save
		/// or Open is clicked. The names that the dialog lists go to Listed first.
		/// </summary>
		public static void File(string sPath, Action<string[]> listed = null)
		{
			answers.Enqueue(new KeyValuePair<Func<Form, bool>, Action<Form>>(f => Find<Button>(f, b => b.Text == "Save" || b.Text == "Open") != null, f =>
			{
				if (listed != null)
				{
					// Typing a folder and Open shows what it holds.
					Find<ComboBox>(f, c => c.Visible && !(c.Parent is ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = Path.GetDirectoryName(sPath);
					Find<Button>(f, b => b.Text == "Open").PerformClick();
					Pump();
					listed(Find<ListView>(f, l => true).Items.Cast<ListViewItem>().Select(i => i.Text).ToArray());
				}
				Find<ComboBox>(f, c => c.Visible && !(c.Parent is ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = sPath;
				Find<Button>(f, b => b.Text == "Save" || b.Text == "Open").PerformClick();
			}));
		}

		public static T Find<T>(Control parent, Func<T, bool> test) where T : Control
		{
			foreach (Control c in parent.Controls)
			{
				T t = c as T;
				if (t != null && test(t))
					return t;
				T inner = Find(c, test);
				if (inner != null)
					return inner;
			}
			return null;
		}

		public static Button Button(Control parent, string sText)
		{
			return Find<Button>(parent, b => b.Text == sText);
		}

		public static T Field<T>(object o, string sName)
		{
			return (T)o.GetType().GetField(sName, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);
		}

		public static object Call(object o, string sName, params object[] args)
		{
			return o.GetType().GetMethod(sName, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);
		}

		/// <summary>
		/// Clicks the menu item that the form keeps in the named field.
		/// </summary>
		public static void Click(object form, string sMenuItem)
		{
			Field<MenuItem>(form, sMenuItem).PerformClick();
		}

		/// <summary>
		/// Clicks the form's menu item with that text.
		/// </summary>
		public static void Menu(Form f, string sText)
		{
			MenuItem item = FindMenu(f.Menu.MenuItems, sText);
			Assert.True(item != null, "no menu item " + sText);
			item.PerformClick();
		}

		static MenuItem FindMenu(Menu.MenuItemCollection items, string sText)
		{
			foreach (MenuItem item in items)
			{
				MenuItem found = item.Text == sText ? item : FindMenu(item.MenuItems, sText);
				if (found != null)
					return found;
			}
			return null;
		}

		/// <summary>
		/// Taps a row of one of the program's list controls.
		/// </summary>
		public static void TapRow(Control list, int iRow)
		{
			list.Refresh();
			int iHeight = Field<int>(list, "m_itemHeight");
			MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, 20, iRow * iHeight + iHeight / 2, 0);
			Call(list, "OnMouseDown", e);
			Call(list, "OnMouseUp", e);
			Call(list, "OnClick", EventArgs.Empty);
		}

		/// <summary>
		/// Clicks an entry of a picker's drop-down list.
		/// </summary>
		public static void TapList(ListBox list, int iIndex)
		{
			list.TopIndex = iIndex;
			PostClick(list, 5, (iIndex - list.TopIndex) * list.ItemHeight + 4);
		}

		/// <summary>
		/// Opens a picker's drop-down list by clicking its arrow; the list is returned.
		/// </summary>
		public static ListBox Drop(ValuePicker picker)
		{
			PostClick(picker, picker.Width - 10, 5);
			return Field<ListBox>(picker, "m_ListBox");
		}

		/// <summary>
		/// Queues a pick of the context menu's item while the menu is shown.
		/// </summary>
		public static void Choose(ContextMenu menu, int iItem)
		{
			FieldInfo tracker = typeof(Menu).GetField("tracker", BindingFlags.NonPublic | BindingFlags.Instance);
			Func<object, object> active = t => t.GetType().GetField("active", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(t);
			answers.Enqueue(new KeyValuePair<Func<Form, bool>, Action<Form>>(f => f is frmMain && tracker.GetValue(menu) != null && (bool)active(tracker.GetValue(menu)), f =>
			{
				object t = tracker.GetValue(menu);
				t.GetType().GetMethod("Deactivate", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(t, null);
				menu.MenuItems[iItem].PerformClick();
			}));
		}

		/// <summary>
		/// Clicks a control through the message queue, as the mouse does, and lets it be handled.
		/// </summary>
		public static void PostClick(Control c, int x = 5, int y = 5)
		{
			Post(c, x, y, 0x0201, 0x0202);
		}

		/// <summary>
		/// Moves the mouse over a control with no button down.
		/// </summary>
		public static void PostMove(Control c, int x, int y)
		{
			Post(c, x, y, 0x0200);
		}

		static void Post(Control c, int x, int y, params int[] iMessages)
		{
			Type xplat = typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUI");
			Type msg = typeof(Form).Assembly.GetType("System.Windows.Forms.Msg");
			MethodInfo post = xplat.GetMethods(BindingFlags.Static | BindingFlags.NonPublic).First(m => m.Name == "PostMessage" && m.GetParameters().Length == 4);
			foreach (int iMessage in iMessages)
				post.Invoke(null, new object[] { c.Handle, Enum.ToObject(msg, iMessage), (IntPtr)(iMessage == 0x0201 ? 1 : 0), (IntPtr)((y << 16) | x) });
			Pump();
		}

		/// <summary>
		/// Types into a picker and leaves it, as a person does.
		/// </summary>
		public static void Type(ValuePicker picker, string sText)
		{
			Call(picker, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
			TextBox box = Field<TextBox>(picker, "m_TextBox");
			box.Text = sText;
			Call(box, "OnLostFocus", EventArgs.Empty);
		}

		/// <summary>
		/// Lets the UI thread handle what is waiting, such as paints.
		/// </summary>
		public static void Pump()
		{
			for (int i = 0; i < 5; i++)
			{
				Application.DoEvents();
				Thread.Sleep(10);
			}
		}

		/// <summary>
		/// Starts the program's main form as Main does: the register form is answered with
		/// Preview. The tasks given are then stored and today's list is filled again.
		/// </summary>
		public static frmMain StartMain(params string[][] tasks)
		{
			When<frmRegister>(f => Button(f, "Preview").PerformClick());
			frmMain main = (frmMain)Global.ShowTaskForm();
			main.Show();
			Pump();
			foreach (string[] task in tasks)
				TaskDB.AddNewTask(task);
			if (tasks.Length > 0)
				Call(main, "FillTaskList", DateTime.Today);
			return main;
		}

		/// <summary>
		/// The descriptions of the tasks that the main window lists.
		/// </summary>
		public static string[] Listed(frmMain main)
		{
			TaskListControl list = Field<TaskListControl>(main, "m_taskList");
			return Field<System.Collections.ArrayList>(list, "m_list").Cast<TaskListItem>().Select(i => i.Description).ToArray();
		}

		/// <summary>
		/// A task row as TaskDB takes it: 1 date, 2 description, 3 project, 4 category, 5 notes,
		/// 6 elapsed, 7 to 16 begin/end times.
		/// </summary>
		public static string[] Task(DateTime dt, string sDescription, string sProject = "", string sCategory = "", string sElapsed = "", params string[] sTimes)
		{
			string[] s = Enumerable.Repeat(string.Empty, 17).ToArray();
			s[1] = dt.ToShortDateString();
			s[2] = sDescription;
			s[3] = sProject;
			s[4] = sCategory;
			s[6] = sElapsed;
			sTimes.CopyTo(s, 7);
			return s;
		}
	}
}
