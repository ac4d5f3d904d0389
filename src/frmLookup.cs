/*
 * Shows a pick list filled from one of four sources: active Pocket Outlook tasks, contacts,
 * near-term appointments, or a custom lookup list read through TaskDB. The tapped entry goes back
 * to the caller. The constructor builds the View and Tools menus and four toggle toolbar buttons,
 * then loads the custom list. After that, each Load method resets the View checks and the pushed
 * button, clears the list control and refills it. Which View item is checked is the shared state
 * the sort handlers read to know what to reload, and each source keeps its own sort choice in
 * Settings.
 */
using PocketOutlook;
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Collections;
using System.Text;

using Microsoft.WindowsCE.Forms;

using System.Windows.Forms;

namespace PocketTimeCard
{
	/// <summary>
	/// A modal picker: the caller shows it, and after it closes reads SelectedText and
	/// SelectedNotes.
	/// </summary>
	public class frmLookup : Form
	{
		private class Const 
		{
			/// <summary>
			/// Folder numbers passed to GetDefaultFolder by LoadTasks, LoadContacts and
			/// LoadAppointments.
			/// </summary>
			public const int folderTaskConst = 13;
			public const int folderContactConst = 10;
			public const int folderAppointmentConst = 9;

			/// <summary>
			/// The Import menu's text; mnuImport_Click tells the three lists apart by it.
			/// </summary>
			public const string sDescriptionImport = "Import Custom Description List";
			public const string sProjectImport = "Import Custom Project List";
			public const string sCategoryImport = "Import Custom Category List";
		}

		/// <summary>
		/// Holds the four sort-order keys; each is "1" for the first sort line or "2" for the
		/// second.
		/// </summary>
		private Settings m_settings;
		private InputPanel inputPanel1;
		private MainMenu mainMenu1;
		/// <summary>
		/// One of "CategoryList", "DescriptionList" or "ProjectList", set once in the constructor;
		/// it picks texts, images and the TaskDB list that the custom view and the add, delete and
		/// import commands work on.
		/// </summary>
		private string m_sCustomList;
		private ToolBar tbMain;
		private LookupListControl m_ListBox;
		private string m_SelectedText;
		private string m_SelectedNotes;
		private Label lblTitle;
		private MenuItem mnuImport;
		private MenuItem mnuTasks;
		private MenuItem mnuContacts;
		private MenuItem mnuAppointments;
		private MenuItem mnuCustom;
		private MenuItem mnuSortLine1;
		private MenuItem mnuSortLine2;
		private MenuItem mnuAddCustom;
		private MenuItem mnuDeleteCustom;
		/// <summary>
		/// Task bodies kept in the same order as the task rows in the list control, so a row index
		/// read on tap finds its notes; filled only by LoadTasks.
		/// </summary>
		private ArrayList m_arNotes;
		private MenuItem mnuHelp;

		public frmLookup(string sCustomList)
		{
			WaitCursor.Show(true);
			this.InitializeComponent();

			// Each row is a settings key and its default, here "1", used when Settings has no
			// stored value, so every source starts on its first sort line.
			string[,] strDefaults = new string[4,2];
			strDefaults[0, 0] = "CustomSortOrder"; strDefaults[0, 1] = "1";
			strDefaults[1, 0] = "TasksSortOrder"; strDefaults[1, 1] = "1";
			strDefaults[2, 0] = "ContactsSortOrder"; strDefaults[2, 1] = "1";
			strDefaults[3, 0] = "AppointmentsSortOrder"; strDefaults[3, 1] = "1";
			
			m_settings = new Settings(strDefaults);

			MenuItem mnuView = new System.Windows.Forms.MenuItem();
			mnuView.Text = "View";

			this.mainMenu1.MenuItems.Add(mnuView);

			this.mnuTasks = new System.Windows.Forms.MenuItem();
			this.mnuTasks.Text = "Active Tasks";
			this.mnuTasks.Click += new System.EventHandler(this.mnuTasks_Click);
			mnuView.MenuItems.Add( this.mnuTasks);

			this.mnuContacts = new System.Windows.Forms.MenuItem();
			this.mnuContacts.Text = "Pocket PC Contacts";
			this.mnuContacts.Click += new System.EventHandler(this.mnuContacts_Click);
			mnuView.MenuItems.Add(mnuContacts);

			this.mnuAppointments = new System.Windows.Forms.MenuItem();
			this.mnuAppointments.Text = "Upcoming Appointments";
			this.mnuAppointments.Click += new System.EventHandler(this.mnuAppointments_Click);
			mnuView.MenuItems.Add(mnuAppointments);

			// The custom entry starts checked because the custom list is the first one loaded at
			// the end of the constructor.
			m_sCustomList = sCustomList;
			this.mnuCustom = new System.Windows.Forms.MenuItem();
			if (m_sCustomList == "CategoryList")
				this.mnuCustom.Text = "Custom Categories";
			else if (m_sCustomList == "DescriptionList")
				this.mnuCustom.Text = "Custom Descriptions";
			else if (m_sCustomList == "ProjectList")
				this.mnuCustom.Text = "Custom Projects";
			this.mnuCustom.Checked = true;
			this.mnuCustom.Click += new System.EventHandler(this.mnuCustom_Click);
			mnuView.MenuItems.Add(mnuCustom);
			

			MenuItem mnuTools = new MenuItem();
			mnuTools.Text = "Tools";
			this.mainMenu1.MenuItems.Add(mnuTools);

			this.BackColor = System.Drawing.SystemColors.Control;

			this.inputPanel1.Enabled = false;

			//Set up the toolbar
			ImageList imgList = new ImageList();
			imgList.Images.Add(Global.LoadImage("Contacts.bmp"));
			imgList.Images.Add(Global.LoadImage("appointments.bmp"));
			imgList.Images.Add(Global.LoadImage("tasks.bmp"));
			imgList.Images.Add(Global.LoadImage("custom.bmp"));
			tbMain.ImageList = imgList;
			// Buttons are added in the order tasks, contacts, appointments, custom, while their
			// images are 2, 0, 1 and 3. The Load methods push buttons by position and
			// tbMain_ButtonClick dispatches by image index; for example the second button has
			// image 0 and opens contacts.
			ToolBarButton tbBtn = new ToolBarButton();
			tbBtn.ImageIndex = 2;
			tbBtn.Style = ToolBarButtonStyle.ToggleButton;
			this.tbMain.Buttons.Add(tbBtn);
			this.tbMain.ButtonClick += new ToolBarButtonClickEventHandler(tbMain_ButtonClick);

			tbBtn = new ToolBarButton();
			tbBtn.ImageIndex = 0;
			tbBtn.Style = ToolBarButtonStyle.ToggleButton;
			this.tbMain.Buttons.Add(tbBtn);

			tbBtn = new ToolBarButton();
			tbBtn.ImageIndex = 1;
			tbBtn.Style = ToolBarButtonStyle.ToggleButton;
			this.tbMain.Buttons.Add(tbBtn);

			tbBtn = new ToolBarButton();
			tbBtn.ImageIndex = 3;
			// The custom button starts pushed to match the custom list loaded below.
			tbBtn.Pushed = true;
			tbBtn.Style = ToolBarButtonStyle.ToggleButton;
			this.tbMain.Buttons.Add(tbBtn);


			MenuItem mnuSort = new MenuItem();
			mnuSort.Text = "-";
			mnuView.MenuItems.Add(mnuSort);
			


			this.mnuSortLine1 = new System.Windows.Forms.MenuItem();
			if (m_sCustomList == "CategoryList" )
				this.mnuSortLine1.Text = "Sort By Category";
			else if (m_sCustomList == "ProjectList")
				this.mnuSortLine1.Text = "Sort By Project";
			else if (m_sCustomList == "DescriptionList" )
				this.mnuSortLine1.Text = "Sort By Description";
		
			this.mnuSortLine1.Click += new System.EventHandler(this.mnuSortLine1_Click);
			// Only the custom sort key is read here because the custom view shows first;
			// LoadCustomList sets both checks again anyway.
			if (m_settings.GetString("CustomSortOrder") == "1")
				this.mnuSortLine1.Checked = true;
			mnuView.MenuItems.Add(mnuSortLine1);

			this.mnuSortLine2 = new System.Windows.Forms.MenuItem();
			this.mnuSortLine2.Text = "Sort By Explaination";
			this.mnuSortLine2.Click += new System.EventHandler(this.mnuSortLine2_Click);
			if (m_settings.GetString("CustomSortOrder") == "2")
				this.mnuSortLine2.Checked = true;
			mnuView.MenuItems.Add(mnuSortLine2);

		
			this.mnuImport = new System.Windows.Forms.MenuItem();
			this.mnuImport.Click += new System.EventHandler(this.mnuImport_Click);

			// Each of the three list names sets the list control's background image and the Import
			// menu text; mnuImport_Click later reads that text to know which list to import into.
			if (sCustomList == "DescriptionList")
			{
				m_ListBox = new LookupListControl(Global.LoadImage("DescriptionList.JPG"));
				this.mnuImport.Text = Const.sDescriptionImport;
			}
			else if (sCustomList == "ProjectList")
			{
				m_ListBox = new LookupListControl(Global.LoadImage("ProjectList.JPG"));
				this.mnuImport.Text = Const.sProjectImport;
			}
			else if (sCustomList == "CategoryList")
			{
				m_ListBox = new LookupListControl(Global.LoadImage("CategoryList.JPG"));
				this.mnuImport.Text = Const.sCategoryImport;
			}
			mnuTools.MenuItems.Add(this.mnuImport);

			this.mnuAddCustom = new System.Windows.Forms.MenuItem();
			this.mnuDeleteCustom = new System.Windows.Forms.MenuItem();

			if (m_sCustomList == "CategoryList" )
			{
				this.mnuAddCustom.Text = "Add a Custom Category";
				this.mnuDeleteCustom.Text = "Delete Custom Categories";
			}
			else if (m_sCustomList == "DescriptionList" )
			{
				this.mnuAddCustom.Text = "Add a Custom Description";
				this.mnuDeleteCustom.Text = "Delete Custom Descriptions";
			}
			else if (m_sCustomList == "ProjectList")
			{
				this.mnuAddCustom.Text = "Add a Custom Project";
				this.mnuDeleteCustom.Text = "Delete Custom Projects"; 
			}
			this.mnuAddCustom.Click += new System.EventHandler(this.mnuAddCustom_Click);
			this.mnuDeleteCustom.Click += new System.EventHandler(this.mnuDeleteCustom_Click);
			mnuTools.MenuItems.Add(this.mnuAddCustom);
			mnuTools.MenuItems.Add(this.mnuDeleteCustom);

			this.mnuHelp = new MenuItem();
			this.mnuHelp.Text ="Help";
			this.mnuHelp.Click += new EventHandler(mnuHelp_Click);

			base.Menu.MenuItems.Add(this.mnuHelp);

			m_ListBox.Parent = this;
			m_ListBox.Click += new EventHandler(m_ListBox_Click);
			m_ListBox.BackColor = Color.White;
			// Placed 24 pixels down with its height cut by the same 24, so it ends at the form's
			// bottom edge.
			m_ListBox.Width = this.Width;
			m_ListBox.Top = 24;
			m_ListBox.Left = 0;
			m_ListBox.Height = this.Height - 24;
			m_ListBox.Show();
			m_ListBox.BringToFront();

			// Fills the list before the form is shown, using the saved custom sort order.
			LoadCustomList();

			this.Text = Global.Const.AppName;

			WaitCursor.Show(false);
		}
		/// <summary>
		/// The null check and the reset to null keep a second Dispose call from clearing and
		/// disposing the list control again.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose (disposing);
			if(m_ListBox != null)
			{
				m_ListBox.ClearList();
				m_ListBox.Dispose();
				m_ListBox = null;
			}
		}
		/// <summary>
		/// Shows the custom lookup list named by m_sCustomList, sorted by the saved
		/// CustomSortOrder, and marks the custom View item and fourth toolbar button as active.
		/// </summary>
		private void LoadCustomList()
		{
			this.mnuTasks.Checked = false;
			this.mnuContacts.Checked = false;
			this.mnuAppointments.Checked = false;
			this.mnuCustom.Checked = true;
			tbMain.Buttons[0].Pushed = false;
			tbMain.Buttons[1].Pushed = false;
			tbMain.Buttons[2].Pushed = false;
			tbMain.Buttons[3].Pushed = true;

			if (m_sCustomList == "DescriptionList")
			{
				this.lblTitle.Text = "Custom Descriptions:";
				m_ListBox.BackgroundImage = Global.LoadImage("DescriptionList.JPG");
			}
			else if (m_sCustomList == "ProjectList")
			{
				this.lblTitle.Text = "Custom Projects:";
				m_ListBox.BackgroundImage = Global.LoadImage("ProjectList.JPG");
			}
			else if (m_sCustomList == "CategoryList")
			{
				this.lblTitle.Text = "Custom Categories:";
				m_ListBox.BackgroundImage = Global.LoadImage("CategoryList.JPG");
			}
			// Cleared before the sort menu is set up and rows added, so a reload never keeps rows
			// from the previous view.
			m_ListBox.ClearList();
			
			if (m_sCustomList == "CategoryList" )
				this.mnuSortLine1.Text = "Sort By Category";
			else if (m_sCustomList == "ProjectList")
				this.mnuSortLine1.Text = "Sort By Project";
			else if (m_sCustomList == "DescriptionList" )
				this.mnuSortLine1.Text = "Sort By Description";

			this.mnuSortLine2.Text = "Sort by Explaination";
			if (m_settings.GetString("CustomSortOrder") == "1")
			{
				this.mnuSortLine1.Checked = true;
				this.mnuSortLine2.Checked = false;
			}
			else
			{
				this.mnuSortLine1.Checked = false;
				this.mnuSortLine2.Checked = true;
			}

			if (m_sCustomList != null)
			{
				// The saved order, "1" or "2", goes to TaskDB as a number; for example "2" asks
				// GetLookupValues for order 2, the order the "Explaination" line stands for.
				int iIndex = int.Parse(m_settings.GetString("CustomSortOrder"));

				System.Collections.ArrayList arLookupValues = TaskDB.GetLookupValues(m_sCustomList, iIndex);
				string[] strLookupValues = new string[2];
				// Each entry in the result is a string array whose first two strings become the
				// list item's two texts.
				for (int iCount = 0; iCount < arLookupValues.Count; iCount ++)
				{
					strLookupValues = (string[])arLookupValues[iCount];
					LookupListItem item = new LookupListItem(strLookupValues[0].ToString(), strLookupValues[1].ToString());
					m_ListBox.AddItem(item);
				}
			}

			this.m_ListBox.Refresh();
			this.Invalidate();
			this.Update();
		}
		/// <summary>
		/// Lists appointments starting today or tomorrow. When AppointmentsSortOrder is "1" they
		/// are ordered by subject, then start time, by inserting each one into place as it is read.
		/// </summary>
		private void LoadAppointments()
		{
			this.mnuTasks.Checked = false;
			this.mnuContacts.Checked = false;
			this.mnuAppointments.Checked = true;
			this.mnuCustom.Checked = false;
			tbMain.Buttons[0].Pushed = false;
			tbMain.Buttons[1].Pushed = false;
			tbMain.Buttons[2].Pushed = true;
			tbMain.Buttons[3].Pushed = false;
			this.mnuSortLine1.Text = "Sort by Subject";
			this.mnuSortLine2.Text = "Sort by Start Time";
			if (m_settings.GetString("AppointmentsSortOrder") == "1")
			{
				this.mnuSortLine1.Checked = true;
				this.mnuSortLine2.Checked = false;
			}
			else
			{
				this.mnuSortLine1.Checked = false;
				this.mnuSortLine2.Checked = true;
			}
			
			// Created before the try so the catch can dispose it. Any failure, including at Logon,
			// is swallowed, and the list stays as far as it got.
			PocketOutlook.Application pocOutlook = new PocketOutlook.Application();

			try
			{
				this.lblTitle.Text = "Upcoming Appointments:";

				m_ListBox.BackgroundImage = Global.LoadImage("AppointmentList.JPG");
				m_ListBox.ClearList();

				pocOutlook.Logon();
				string sTodayShortDate;
				string sRestrict;
				PocketOutlook.ItemCollection calItems;
				PocketOutlook.Appointment calItem;
				bool bInserted = false;

				sTodayShortDate = DateTime.Today.ToShortDateString();
				// The bounds are built from short date strings for today and the day after tomorrow,
				// which is left out. Example: a date of 5/3 gives 5/3 and 5/4 up to 5/5.
				sRestrict = "[Start] >= \"" + sTodayShortDate + "\" and [Start] < \"" + DateTime.Today.AddDays(2).ToShortDateString() + "\"";

				// The same restriction string filters the folder items and is then passed to Find,
				// which gives the first match; FindNext walks the rest.
				calItems = pocOutlook.GetDefaultFolder(Const.folderAppointmentConst).Items.Restrict(sRestrict);
				// With recurrences included, each occurrence of a repeating appointment in the
				// window is returned as its own item.
				calItems.IncludeRecurrences = true;
				bInserted = false;
				ArrayList arDataList = new ArrayList();
				calItem = (PocketOutlook.Appointment)calItems.Find(sRestrict);
				while(calItem != null)
				{
					bInserted = false;
					string[] strRecord = new string[2];
					strRecord[0] = calItem.Subject;
					strRecord[1] = calItem.Start.ToString();

					// The scan stops at the first stored record that should follow the new one.
					// Example: with "Budget" and "Review" stored, "Call" is inserted at index 1.
					// Two "Call" items sort earlier start first. If nothing follows it, the record
					// is appended.
					for (int iCount = 0; iCount < arDataList.Count && !bInserted; ++iCount)
					{
						string[] strCompare = (string[])arDataList[iCount];
						// Only order "1" is compared here; under order "2" no insert happens and
						// records keep the order FindNext returns.
						if (m_settings.GetString("AppointmentsSortOrder") == "1")
						{
							if (calItem.Subject.CompareTo(strCompare[0]) < 0)
							{
								arDataList.Insert(iCount, strRecord);
								bInserted = true;
							}
							else if (calItem.Subject == strCompare[0] && calItem.Start < DateTime.Parse(strCompare[1]))
							{
								arDataList.Insert(iCount, strRecord);
								bInserted = true;
							}
						}
					}
					if (!bInserted)
						arDataList.Add(strRecord);
					calItem = (PocketOutlook.Appointment)calItems.FindNext();
				}

				for (int iCount = 0; iCount < arDataList.Count; iCount ++)
				{
					string[] strVals = (string[])arDataList[iCount];
					// The start time was stored as text, so it is parsed back to show it as short
					// date and short time, for example a date and then a time such as 9:30 AM.
					LookupListItem item = new LookupListItem(strVals[0].ToString(), DateTime.Parse(strVals[1].ToString()).ToShortDateString() + " "+ DateTime.Parse(strVals[1].ToString()).ToShortTimeString());
					m_ListBox.AddItem(item);
				}

				this.m_ListBox.Refresh();

				// Logoff and Dispose are reached only when no exception occurred; the catch
				// disposes without logging off.
				pocOutlook.Logoff();
				pocOutlook.Dispose();
				this.Invalidate();
				this.Update();
			}
			catch(Exception)
			{
				if (pocOutlook != null)
				{
					pocOutlook.Dispose();
					pocOutlook = null;
				}
			}
		}
		/// <summary>
		/// Lists incomplete tasks, sorted by Outlook on subject or start date as TasksSortOrder
		/// says. Each row shows the task's date range, and the task body is saved in m_arNotes at
		/// the same index.
		/// </summary>
		private void LoadTasks()
		{
			this.mnuTasks.Checked = true;
			this.mnuContacts.Checked = false;
			this.mnuAppointments.Checked = false;
			this.mnuCustom.Checked = false;
			tbMain.Buttons[0].Pushed = true;
			tbMain.Buttons[1].Pushed = false;
			tbMain.Buttons[2].Pushed = false;
			tbMain.Buttons[3].Pushed = false;
			this.mnuSortLine1.Text = "Sort by Subject";
			this.mnuSortLine2.Text = "Sort by Start Date";
			if (m_settings.GetString("TasksSortOrder") == "1")
			{
				this.mnuSortLine1.Checked = true;
				this.mnuSortLine2.Checked = false;
			}
			else
			{
				this.mnuSortLine1.Checked = false;
				this.mnuSortLine2.Checked = true;
			}

			// Cleared on every load so m_arNotes indexes match the rows about to be added; stale
			// bodies would give the wrong notes on tap.
			if(m_arNotes == null)
				m_arNotes = new ArrayList();
			m_arNotes.Clear();

			PocketOutlook.Application pocOutlook = new PocketOutlook.Application();

			try
			{
				this.m_ListBox.BackgroundImage = Global.LoadImage("TaskList.JPG");
				this.lblTitle.Text = "Active Tasks:";

				m_ListBox.ClearList();
				pocOutlook.Logon();
				string strTodayShortDate = DateTime.Today.ToShortDateString();
				// Matches tasks that are not complete and either start today or earlier or have
				// the start date 1/1/4501.
				string strRestrict = "[Complete] = false and [StartDate] <= \"" + strTodayShortDate + "\" or [Complete] = false and [StartDate] = \"1/1/4501\"";

				PocketOutlook.ItemCollection taskItems = pocOutlook.GetDefaultFolder(Const.folderTaskConst).Items.Restrict(strRestrict);
				taskItems.IncludeRecurrences = true;
				if (m_settings.GetString("TasksSortOrder") == "1")
				{
					// Sorting the restricted collection sets the order in which Find and FindNext
					// return the tasks, so no insertion sort is needed here.
					taskItems.Sort("[Subject]", false);
				}
				else
				{
					taskItems.Sort("[StartDate]", false);
				}
				PocketOutlook.Task taskItem = (PocketOutlook.Task)taskItems.Find(strRestrict);

				while(taskItem != null)
				{
					string strDate = string.Empty;
					// Start 5/3 with due 5/9 gives "5/3 - 5/9"; a start date with due 1/1/4501
					// shows only "5/3"; a start date of 1/1/4501 leaves the text empty.
					if ((taskItem.StartDate != DateTime.Parse("1/1/4501")) && (taskItem.DueDate != DateTime.Parse("1/1/4501")))
					{
						strDate = taskItem.StartDate.ToShortDateString() + " - "+ taskItem.DueDate.ToShortDateString();
					}
					else if (taskItem.StartDate != DateTime.Parse("1/1/4501"))
					{
						strDate =  taskItem.StartDate.ToShortDateString();
					}
					LookupListItem item = new LookupListItem(taskItem.Subject, strDate);

					m_ListBox.AddItem(item);
					// Added right after the row so the two lists keep the same length and order.
					m_arNotes.Add(taskItem.Body);
					taskItem = (PocketOutlook.Task)taskItems.FindNext();
				}

				this.m_ListBox.Refresh();

				pocOutlook.Logoff();
				pocOutlook.Dispose();
				this.Invalidate();
				this.Update();
			}
			catch(Exception)
			{
				if (pocOutlook != null)
				{
					pocOutlook.Dispose();
					pocOutlook = null;
				}
			}
		}

		/// <summary>
		/// Lists every contact as a name and company. When ContactsSortOrder is "2" it sorts by
		/// company, then name, by inserting each record into place; otherwise rows keep folder
		/// order.
		/// </summary>
		private void LoadContacts()
		{
			this.mnuTasks.Checked = false;
			this.mnuContacts.Checked = true;
			this.mnuAppointments.Checked = false;
			this.mnuCustom.Checked = false;
			tbMain.Buttons[0].Pushed = false;
			tbMain.Buttons[1].Pushed = true;
			tbMain.Buttons[2].Pushed = false;
			tbMain.Buttons[3].Pushed = false;
			this.mnuSortLine1.Text = "Sort by Name";
			this.mnuSortLine2.Text = "Sort by Company Name";
			if (m_settings.GetString("ContactsSortOrder") == "1")
			{
				this.mnuSortLine1.Checked = true;
				this.mnuSortLine2.Checked = false;
			}
			else
			{
				this.mnuSortLine1.Checked = false;
				this.mnuSortLine2.Checked = true;
			}
			

			PocketOutlook.Application pocOutlook = new PocketOutlook.Application();

			try
			{
				this.m_ListBox.BackgroundImage = Global.LoadImage("ContactList.JPG");
				this.lblTitle.Text = "Pocket PC Contacts:";

				m_ListBox.ClearList();

				pocOutlook.Logon();
				PocketOutlook.ItemCollection contactItems = pocOutlook.GetDefaultFolder(Const.folderContactConst).Items;
				
				PocketOutlook.Contact contactItem;
				bool bInserted = false;
				ArrayList arDataList = new ArrayList();

				for (int iContact = 0; iContact < contactItems.Count; iContact++)
				{
					// Item is called with iContact + 1 because the loop counts from 0 while the
					// collection index starts at 1.
					contactItem = (PocketOutlook.Contact)contactItems.Item(iContact + 1);
					bInserted = false;
					string[] strRecord = new string[] { string.Empty, null };
					// Example: last "Lee", first "Ann", middle "K" gives "Lee, Ann K". Last "Lee"
					// with no first name gives "Lee". If all three names are empty, strRecord[0]
					// stays empty.
					if ((contactItem.LastName != string.Empty) && (contactItem.FirstName != string.Empty) && (contactItem.MiddleName != string.Empty))
					{
						strRecord[0] = contactItem.LastName + ", " + contactItem.FirstName + " " + contactItem.MiddleName;
					}
					else if ((contactItem.LastName != string.Empty) && (contactItem.FirstName != string.Empty))
					{
						strRecord[0] = contactItem.LastName + ", " + contactItem.FirstName;
					}
					else if (contactItem.LastName != string.Empty)
					{
						strRecord[0] = contactItem.LastName;
					}
					else if (contactItem.FirstName != string.Empty)
					{
						strRecord[0] = contactItem.FirstName;
					}
					else if (contactItem.MiddleName != string.Empty)
					{
						strRecord[0] = contactItem.MiddleName;
					}

					// The company goes in the second slot. It is both the row's second text and
					// the key compared when sorting by company.
					strRecord[1] = contactItem.CompanyName;

					for (int iCount = 0; iCount < arDataList.Count && !bInserted; ++iCount)
					{
						string[] strCompare = (string[])arDataList[iCount];
						if (m_settings.GetString("ContactsSortOrder") == "2")
						{
							// Example: with "Acme" and "Zenith" stored, a contact at "Beta" is
							// inserted at index 1; two contacts at "Acme" are ordered by their
							// name text.
							if (strRecord[1].CompareTo(strCompare[1]) < 0)
							{
								arDataList.Insert(iCount, strRecord);
								bInserted = true;
							}
							else if (strRecord[1] == strCompare[1] && strRecord[0].CompareTo(strCompare[0]) < 0)
							{
								arDataList.Insert(iCount, strRecord);
								bInserted = true;
							}
						}
					}
						
					if (!bInserted)
						arDataList.Add(strRecord);
			
				}
				for (int iCount = 0; iCount < arDataList.Count; iCount ++)
				{
					string[] strVals = (string[])arDataList[iCount];
					LookupListItem item = new LookupListItem(strVals[0].ToString(), strVals[1].ToString());
					m_ListBox.AddItem(item);
				}
				this.m_ListBox.Refresh();

				pocOutlook.Logoff();
				pocOutlook.Dispose();
				// Set to null so the catch will not dispose the application a second time.
				pocOutlook = null;
				this.Invalidate();
				this.Update();
			}
			catch(Exception)
			{
				if (pocOutlook != null)
				{
					pocOutlook.Dispose();
					pocOutlook = null;
				}
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.inputPanel1 = new Microsoft.WindowsCE.Forms.InputPanel();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.tbMain = new System.Windows.Forms.ToolBar();
			this.lblTitle = new System.Windows.Forms.Label();
			// 
			// lblTitle
			// 
			this.lblTitle.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.lblTitle.Location = new System.Drawing.Point(0, 4);
			this.lblTitle.Size = new System.Drawing.Size(240, 24);
			this.lblTitle.Text = "List Goes Here";

			this.Controls.Add(this.lblTitle);
			this.Controls.Add(this.tbMain);
			this.Menu = this.mainMenu1;
		}
		#endregion

        //Main toolbar button was pressed
		private void tbMain_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
			// Dispatches on the button's image index, not its position, so the image numbers here
			// match those set in the constructor.
			switch(e.Button.ImageIndex)
			{
				case 0:		//Contacts
					LoadContacts();
					break;
				case 1:		//Appointments
					LoadAppointments();
					break;
				case 2:		//Tasks
					LoadTasks();
					break;
				case 3:		//Custom
					LoadCustomList();
					break;
			}
		}


		/// <summary>
		/// Lookup text of the tapped row; null if the form was closed without a tap.
		/// </summary>
		public string SelectedText
		{
			get {return m_SelectedText;}
		}
		/// <summary>
		/// Task body chosen with the row; set only in the task view when the user answers Yes,
		/// otherwise null.
		/// </summary>
		public string SelectedNotes
		{
			get {return m_SelectedNotes;}
		}
		/// <summary>
		/// Any tap on the list records the selection and closes the form, so one tap both chooses
		/// and returns.
		/// </summary>
		private void m_ListBox_Click(object sender, EventArgs e)
		{
			m_SelectedText = m_ListBox.SelectedLookup;
			// Notes exist only for the task view, the only view that fills m_arNotes, and the
			// list's SelectedItem indexes into it.
			if (this.mnuTasks.Checked)
			{
				string strNotes = m_arNotes[m_ListBox.SelectedItem].ToString();
				if (strNotes != string.Empty)
				{
					// The default button is No, so notes are only taken when the user picks Yes.
					DialogResult dr = MessageBox.Show("Would you like to include the notes for this item?", Global.Const.AppName, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
					if (dr == DialogResult.Yes)
						m_SelectedNotes = strNotes;
				}
			}
			this.Close();
		}

		private void mnuImport_Click(object sender, EventArgs e)
		{
			OpenFileDialog fDialog = new OpenFileDialog();
			// The Import menu text set in the constructor stands for the list name, so each string
			// here must match the matching Const value exactly.
			if (mnuImport.Text == Const.sCategoryImport)
				fDialog.Filter= "Category List | *.txt";
			else if (mnuImport.Text == Const.sDescriptionImport)
				fDialog.Filter = "Description List | *.txt";
			else
				fDialog.Filter = "Project List | *.txt";

			fDialog.FilterIndex = 1;
			fDialog.ShowDialog();

			// The dialog result is not read; an empty FileName is taken to mean no file was
			// picked.
			if ( fDialog.FileName != string.Empty)
			{
				bool bSuccess = false;
				if (mnuImport.Text == Const.sCategoryImport)
				{
					bSuccess = ImportCustomList(fDialog.FileName, "CategoryList");
				}
				else if (mnuImport.Text == Const.sDescriptionImport)
				{
					bSuccess = ImportCustomList(fDialog.FileName, "DescriptionList");
				}
				else
				{
					bSuccess = ImportCustomList(fDialog.FileName, "ProjectList");
				}
				fDialog = null;

				if (bSuccess)
				{
					// Reloading first makes the imported rows visible behind the success message.
					LoadCustomList();
					if (mnuImport.Text == Const.sCategoryImport)
						MessageBox.Show("Success importing custom categories.", Global.Const.AppName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1 );
					else if (mnuImport.Text == Const.sDescriptionImport)
						MessageBox.Show("Success importing custom descriptions.", Global.Const.AppName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1 );
					else
						MessageBox.Show("Success importing custom projects.", Global.Const.AppName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1 );
				}
			}
			else
				fDialog = null;
		}

		/// <summary>
		/// Reads a comma separated text file, one array of fields per line, and stores those arrays
		/// as the named TaskDB list. It returns true on success. A missing file or any exception
		/// shows the format message and returns false.
		/// </summary>
		private bool ImportCustomList(string sFileName, string sListName)
		{
			if (File.Exists(sFileName))
			{
				try
				{
					WaitCursor.Show(true);
					ArrayList arCustomList = new ArrayList();
					string[] strValues = new string[2];
					string sLine;
					char[] charDelimiter = ",".ToCharArray();

					using (StreamReader sr = new StreamReader(sFileName))
					{
						sLine = sr.ReadLine();
						while (sLine != null)
						{
							// Split on commas with no limit, so a line with three fields gives
							// three strings and a line with no comma gives one.
							strValues = sLine.Split(charDelimiter);
							arCustomList.Add(strValues);
							sLine = sr.ReadLine();
						}
					}
					// All lines are read before the database is touched, so a read error leaves
					// the stored list alone. The delete and the set run inside the try, so a
					// failure in either shows the format message.
					TaskDB.DeleteLookupValues(sListName, null);
					TaskDB.SetLookupValues(sListName, arCustomList);
					WaitCursor.Show(false);
					return true;
				}
				catch(Exception)
				{
					WaitCursor.Show(false);
					MessageBox.Show("Unable to import " + sFileName + "\r\nMust be 2 column comma separated text file.", Global.Const.AppName, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1 );
					return false;
				}
			}
			else
			{
				MessageBox.Show("Unable to import " + sFileName + "\r\nMust be 2 column comma separated text file.", Global.Const.AppName, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1 );
				return false;
			}
		}

		private void mnuTasks_Click(object sender, EventArgs e)
		{
			LoadTasks();
		}

		private void mnuContacts_Click(object sender, EventArgs e)
		{
			LoadContacts();
		}

		private void mnuAppointments_Click(object sender, EventArgs e)
		{
			LoadAppointments();
		}

		private void mnuCustom_Click(object sender, EventArgs e)
		{
			LoadCustomList();
		}


		/// <summary>
		/// Saves "1" as the sort order of whichever source's View item is checked, then reloads it;
		/// the Load methods keep just one of those items checked.
		/// </summary>
		private void mnuSortLine1_Click(object sender, EventArgs e)
		{
			WaitCursor.Show(true);
			this.mnuSortLine1.Checked = true;
			this.mnuSortLine2.Checked = false;
			
			if (mnuAppointments.Checked)
			{
				m_settings.SetValue("AppointmentsSortOrder", "1");
				LoadAppointments();
			}
			else if (mnuContacts.Checked)
			{
				m_settings.SetValue("ContactsSortOrder", "1");
				LoadContacts();
			}
			else if (mnuCustom.Checked)
			{
				m_settings.SetValue("CustomSortOrder", "1");
				LoadCustomList();
			}
			else if (mnuTasks.Checked)
			{
				m_settings.SetValue("TasksSortOrder", "1");
				LoadTasks();
			}
			WaitCursor.Show(false);
		}

		/// <summary>
		/// Same as mnuSortLine1_Click but saves "2", the second sort line, for the current source.
		/// </summary>
		private void mnuSortLine2_Click(object sender, EventArgs e)
		{
			WaitCursor.Show(true);
			this.mnuSortLine1.Checked = false;
			this.mnuSortLine2.Checked = true;
					
			if (mnuAppointments.Checked)
			{
				m_settings.SetValue("AppointmentsSortOrder", "2");
				LoadAppointments();
			}
			else if (mnuContacts.Checked)
			{
				m_settings.SetValue("ContactsSortOrder", "2");
				LoadContacts();
			}
			else if (mnuCustom.Checked)
			{
				m_settings.SetValue("CustomSortOrder", "2");
				LoadCustomList();
			}
			else if (mnuTasks.Checked)
			{
				m_settings.SetValue("TasksSortOrder", "2");
				LoadTasks();
			}
			WaitCursor.Show(false);
		}

		/// <summary>
		/// Opens frmAddCustom in add mode for the current custom list. Unless it was cancelled, the
		/// returned item is stored, and the list is reloaded in all cases.
		/// </summary>
		private void mnuAddCustom_Click(object sender, EventArgs e)
		{
			Image imgBackground;
			if (m_sCustomList == "DescriptionList")
				imgBackground = Global.LoadImage("DescriptionList.JPG");
			else if (m_sCustomList == "ProjectList")
				imgBackground = Global.LoadImage("ProjectList.JPG");
			else
				imgBackground = Global.LoadImage("CategoryList.JPG");
			
			// The form title is blanked while the dialog is open and set back to the app name once
			// it closes.
			this.Text = "";
			frmAddCustom frmAdd = new frmAddCustom(true, m_sCustomList, imgBackground, null);
			frmAdd.ShowDialog();
			WaitCursor.Show(true);
			if ((!frmAdd.m_bCancel) && (frmAdd.GetNewItem != null))
			{
				TaskDB.SetLookupValues(m_sCustomList, frmAdd.GetNewItem);
			}
			this.Text = Global.Const.AppName;
			frmAdd.Close();
			frmAdd.Dispose();
			frmAdd = null;
			WaitCursor.Show(false);
			LoadCustomList();
		}

		/// <summary>
		/// Opens frmAddCustom in delete mode over the current entries read in order 1. Unless it
		/// was cancelled, each returned value is removed one at a time, and the list is reloaded.
		/// </summary>
		private void mnuDeleteCustom_Click(object sender, EventArgs e)
		{
			Image imgBackground;
			if (m_sCustomList == "DescriptionList")
				imgBackground = Global.LoadImage("DescriptionList.JPG");
			else if (m_sCustomList == "ProjectList")
				imgBackground = Global.LoadImage("ProjectList.JPG");
			else
				imgBackground = Global.LoadImage("CategoryList.JPG");

			this.Text = "";
			ArrayList arCurrentItems = TaskDB.GetLookupValues(m_sCustomList, 1);
			frmAddCustom frmAdd = new frmAddCustom(false, m_sCustomList, imgBackground, arCurrentItems);
			frmAdd.ShowDialog();
			this.Text = Global.Const.AppName; 

            WaitCursor.Show(true);
			if(!frmAdd.m_bCancel)
			{
				string[] sDeleting = frmAdd.GetDeleteItems;
				if (sDeleting != null)
				{
					// Each chosen value is passed to DeleteLookupValues on its own.
					for (int iCount = 0; iCount < sDeleting.Length; iCount++)
					{
						TaskDB.DeleteLookupValues(m_sCustomList, sDeleting[iCount]);
					}
				}
			}
			frmAdd.Close();
			frmAdd.Dispose();
			frmAdd = null;
			WaitCursor.Show(false);
			LoadCustomList();
		}

		private void mnuHelp_Click(object sender, EventArgs e)
		{
			// Starts the device help viewer on the lookup topic of the help page.
			OpenNETCF.Diagnostics.Process.Start("peghelp.exe", "ptc.htm#lookup_help");
		}

	}
}
