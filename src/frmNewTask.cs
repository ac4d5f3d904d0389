/*
 * Lets the user enter or edit one task on a Windows CE form with three tab pages: Info holds the
 * date, description, project and category; Time holds up to five start/stop pairs; Notes holds
 * free text. Every constructor calls AlwaysLoad to build the controls in code. The constructors
 * then fill the controls from a recordset or a string array, or just set today's date. GetData
 * returns the values in the same 17-slot array layout that SetData(string[]) reads, and it saves
 * the three pickers' histories through TaskDB. Save closes the form through OnClosing, whose time
 * checks can keep it open, while Cancel sets m_bCancel so the caller can tell the two apart. The
 * Info and Time pages draw their labels onto one form-sized off-screen bitmap, which tpInfo_Paint
 * creates.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace PocketTimeCard
{
	public class frmNewTask : System.Windows.Forms.Form
	{
		#region global variables
		private System.Windows.Forms.TabPage tpInfo;
		private System.Windows.Forms.TabPage tpTime;
		private System.Windows.Forms.TabPage tpNotes;
		private System.Windows.Forms.TabControl tcMain;
		private ValuePicker m_vpDescription;
		private ValuePicker m_vpProject;
		private ValuePicker m_vpCategory;
		private DateTimePickerControl.DateTimePicker m_dpDate;
		private ValuePicker m_vpBegin1;
		private ValuePicker m_vpEnd1;
		private ValuePicker m_vpBegin2;
		private ValuePicker m_vpEnd2;
		private ValuePicker m_vpBegin3;
		private ValuePicker m_vpEnd3;
		private ValuePicker m_vpBegin4;
		private ValuePicker m_vpEnd4;
		private ValuePicker m_vpBegin5;
		private ValuePicker m_vpEnd5;
		private System.Windows.Forms.TextBox txtNotes;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem mnuSave;
		private System.Windows.Forms.MenuItem mnuCancel;
		private System.Windows.Forms.MenuItem mnuHelp;
		private Microsoft.WindowsCE.Forms.InputPanel inputPanel1;
		/// <summary>
		/// Loaded once in AlwaysLoad. Each page paint copies the part of this image that lies under
		/// the page's own bounds, so the three pages look like one continuous background.
		/// </summary>
		private Image backgroundImage;
		/// <summary>
		/// Off-screen bitmap the size of the form, created only once by CreateMemoryBitmap.
		/// tpInfo_Paint and tpTime_Paint draw on it through m_graphics and then copy it to the
		/// screen at 0,0.
		/// </summary>
		private Bitmap m_bmp;
		private Graphics m_graphics;
		private SolidBrush m_brushFore;
		private SolidBrush m_brushDisabled;
		private SolidBrush m_brushFrame;
		private Pen m_penFrame;
		/// <summary>
		/// Public so the caller can read it after the form closes. AlwaysLoad and mnuSave_Click set
		/// it to false, and only mnuCancel_Click sets it to true. OnClosing skips all validation
		/// while it is true.
		/// </summary>
		public bool m_bCancel;
		/// <summary>
		/// Pixel positions of the two columns and five rows of time pickers on the Time page; the
		/// rows are 21 px apart. m_DataEntryBegin identifies a row by comparing the sender's Top
		/// with these values, so each picker's Bounds must keep using them.
		/// </summary>
		private class Const
		{
			public const int START_X = 41;
			public const int STOP_X = 122;
			public const int LINE1_Y = 50;
			public const int LINE2_Y = 71;
			public const int LINE3_Y = 92;
			public const int LINE4_Y = 113;
			public const int LINE5_Y = 134;
		}
		/// <summary>
		/// Row from 1 to 5 whose time pickers are currently bold, or 0 when no row has been
		/// highlighted yet.
		/// </summary>
		int m_iCurrentRow = 0;
		/// <summary>
		/// Most controls share these two fonts through their Font property, so Dispose frees them
		/// only after the controls.
		/// </summary>
		Font m_fNormal;
		Font m_fBold;
		#endregion
		#region ctors
		/// <summary>
		/// used for New
		/// </summary>
		public frmNewTask()
		{
			// Blank form for a new task. Only the date is set, to today with a zero time part, and
			// every picker starts empty.
			AlwaysLoad();
			if(inputPanel1!=null)
			{
				inputPanel1.Enabled = true;
			}
			m_dpDate.Value = System.DateTime.Today;
		}
		/// <summary>
		/// Edit form filled from the current record. Because rs is passed by ref, SetData closes
		/// and disposes it and sets the caller's variable to null.
		/// </summary>
		public frmNewTask(ref InTheHand.AdoceNet.Recordset rs)
		{
			AlwaysLoad();
			inputPanel1.Enabled = true;
			SetData(ref rs);
		}
		/// <summary>
		/// Form filled from an array laid out as GetData builds it. bSetTime decides whether the
		/// five time pairs are copied from the array or left empty.
		/// </summary>
		public frmNewTask(string[] dr,bool bSetTime)
		{
			AlwaysLoad();
			inputPanel1.Enabled = true;	
			SetData(dr,bSetTime);
		}
		#endregion
		#region public functions
		/// <summary>
		/// Clears the form for another entry. The date goes back to today and Begin1 gets the
		/// current clock time in short format; everything else is emptied.
		/// </summary>
		public void ReSetData()
		{
			m_dpDate.Value = System.DateTime.Today;
			m_vpDescription.Text = string.Empty;
			m_vpProject.Text = string.Empty;
			m_vpCategory.Text = string.Empty;
			m_vpBegin1.Text = System.DateTime.Now.ToShortTimeString();
			m_vpEnd1.Text = string.Empty;
			m_vpBegin2.Text = string.Empty;
			m_vpBegin3.Text = string.Empty;
			m_vpBegin4.Text = string.Empty;
			m_vpBegin5.Text = string.Empty;
			m_vpEnd2.Text = string.Empty;
			m_vpEnd3.Text = string.Empty;
			m_vpEnd4.Text = string.Empty;
			m_vpEnd5.Text = string.Empty;
			txtNotes.Text = string.Empty;
		}
		/// <summary>
		/// Expected layout: [1] is a date string for DateTime.Parse, [2] description, [3] project,
		/// [4] category, [5] notes, then begin/end pairs at 7/8, 9/10, 11/12, 13/14 and 15/16.
		/// Slots 0 and 6 are not read. The array needs 17 slots when bSetTimes is true. A date
		/// string that does not parse makes DateTime.Parse throw.
		/// </summary>
		public void SetData(string[] dr,bool bSetTimes)
		{
			m_dpDate.Value = System.DateTime.Parse(dr[1].ToString());
			m_vpDescription.Text = dr[2];
			m_vpProject.Text = dr[3];
			m_vpCategory.Text = dr[4];
			txtNotes.Text = dr[5];
			// The pairs are listed out of order here, but index to picker matches GetData: odd
			// indexes are Begin and even indexes are End, e.g. 9 goes to Begin2 and 10 to End2.
			if(bSetTimes)
			{
				m_vpBegin1.Text = dr[7];
				m_vpEnd1.Text = dr[8];
				m_vpBegin2.Text = dr[9];
				m_vpBegin3.Text = dr[11];
				m_vpBegin4.Text = dr[13];
				m_vpBegin5.Text = dr[15];
				m_vpEnd2.Text = dr[10];
				m_vpEnd3.Text = dr[12];
				m_vpEnd4.Text = dr[14];
				m_vpEnd5.Text = dr[16];
			}
			else
			{
				m_vpBegin1.Text = string.Empty;
				m_vpEnd1.Text = string.Empty;
				m_vpBegin2.Text = string.Empty;
				m_vpBegin3.Text = string.Empty;
				m_vpBegin4.Text = string.Empty;
				m_vpBegin5.Text = string.Empty;
				m_vpEnd2.Text = string.Empty;
				m_vpEnd3.Text = string.Empty;
				m_vpEnd4.Text = string.Empty;
				m_vpEnd5.Text = string.Empty;
			}
		}
		public void SetData(ref InTheHand.AdoceNet.Recordset rs)
		{
			// Fields are read by column name. TASK_DATE must hold a DateTime for the cast below to
			// succeed.
			m_vpDescription.Text = rs.Fields["TASK_DESCRIPTION"].Value.ToString();
			m_vpProject.Text = rs.Fields["CHARGE"].Value.ToString();
			m_vpCategory.Text = rs.Fields["CATEGORY"].Value.ToString();
			m_dpDate.Value = (System.DateTime)(rs.Fields["TASK_DATE"].Value);
			m_vpBegin1.Text = rs.Fields["BEGIN_TIME_1"].Value.ToString();
			m_vpEnd1.Text = rs.Fields["END_TIME_1"].Value.ToString();
			m_vpBegin2.Text = rs.Fields["BEGIN_TIME_2"].Value.ToString();
			m_vpBegin3.Text = rs.Fields["BEGIN_TIME_3"].Value.ToString();
			m_vpBegin4.Text = rs.Fields["BEGIN_TIME_4"].Value.ToString();
			m_vpBegin5.Text = rs.Fields["BEGIN_TIME_5"].Value.ToString();
			m_vpEnd2.Text = rs.Fields["END_TIME_2"].Value.ToString();
			m_vpEnd3.Text = rs.Fields["END_TIME_3"].Value.ToString();
			m_vpEnd4.Text = rs.Fields["END_TIME_4"].Value.ToString();
			m_vpEnd5.Text = rs.Fields["END_TIME_5"].Value.ToString();
			txtNotes.Text = rs.Fields["Notes"].Value.ToString();
			// The recordset is closed only while it is open.
			if(rs.State==(int)System.Data.ConnectionState.Open)
				rs.Close();
			// After this call the recordset belongs to no one. Through the ref parameter the
			// caller's variable is now null, so the caller must reopen a recordset before it can
			// use one again.
			rs.Dispose();
			rs = null;
		}
		public string[] GetData()
		{
			// The three lookup pickers' remembered values are stored before the array is built.
			// Dispose stores them again, so the history is saved even when GetData is never
			// called.
			TaskDB.SetHistoryValues("Description",m_vpDescription.ListValues,1);
			TaskDB.SetHistoryValues("Category",m_vpCategory.ListValues,1);
			TaskDB.SetHistoryValues("Project",m_vpProject.ListValues,1);

			// Slots 0 and 6 stay null. The date is written as a short date string so that SetData
			// can parse it back. Description, project and category are trimmed, while notes and
			// times are copied exactly as shown.
			string[] ret = new string[17];
			ret[1] = m_dpDate.Value.ToShortDateString();
			ret[2] = m_vpDescription.Text.Trim();
			ret[3] = m_vpProject.Text.Trim();
			ret[4] = m_vpCategory.Text.Trim();
			ret[5] = txtNotes.Text;
			ret[7] = m_vpBegin1.Text;
			ret[8] = m_vpEnd1.Text;
			ret[9] = m_vpBegin2.Text;
			ret[10] = m_vpEnd2.Text;
			ret[11] = m_vpBegin3.Text;
			ret[12] = m_vpEnd3.Text;
			ret[13] = m_vpBegin4.Text;
			ret[14] = m_vpEnd4.Text;
			ret[15] = m_vpBegin5.Text;
			ret[16] = m_vpEnd5.Text;
			return ret;
		}
		#endregion
		#region private functions
		/// <summary>
		/// Setup shared by all constructors. The fonts must exist before
		/// InitializeComponentOptimized runs, because that method assigns m_fNormal to the controls
		/// it creates.
		/// </summary>
		private void AlwaysLoad()
		{
			WaitCursor.Show(true);
			m_bCancel = false;
			backgroundImage = Global.LoadImage("DEBackground.JPG");
			m_fNormal = new Font("Tahoma",9.75f,FontStyle.Regular);
			m_fBold = new Font("Tahoma",9.75f,FontStyle.Bold);
			InitializeComponentOptimized();
			WaitCursor.Show(false);
		}
		protected override void Dispose( bool disposing )
		{
			TaskDB.SetHistoryValues("Description",m_vpDescription.ListValues,1);
			TaskDB.SetHistoryValues("Category",m_vpCategory.ListValues,1);
			TaskDB.SetHistoryValues("Project",m_vpProject.ListValues,1);
			// The bitmap and its GDI objects exist only after the Info page has painted at least
			// once, which is why the null check that follows is needed.
			backgroundImage.Dispose();
			// The bitmap, graphics, brushes and pen are made by the first paint of the Info page.
			if (m_bmp != null)
			{
				m_bmp.Dispose();
				m_graphics.Dispose();
				m_brushFore.Dispose();
				m_brushDisabled.Dispose();
				m_brushFrame.Dispose();
				m_penFrame.Dispose();
			}
			m_vpDescription.Dispose();
			m_vpProject.Dispose();
			m_vpCategory.Dispose();
			m_dpDate.Dispose();
			m_vpBegin1.Dispose();
			m_vpEnd1.Dispose();
			m_vpBegin2.Dispose();
			m_vpEnd2.Dispose();
			m_vpBegin3.Dispose();
			m_vpEnd3.Dispose();
			m_vpBegin4.Dispose();
			m_vpEnd4.Dispose();
			m_vpBegin5.Dispose();
			m_vpEnd5.Dispose();
			// The fonts are disposed after the controls that reference them have been disposed.
			base.Dispose(disposing);
			m_fNormal.Dispose();
			m_fBold.Dispose();
		}
		/// <summary>
		/// Builds every control by hand. Setting Parent adds each control to its page, and the
		/// order of those assignments sets the child index that m_CustomControl_KeyUp uses for
		/// Tab/Up/Down navigation. On the Time page that order is Begin1, End1, Begin2, End2 and so
		/// on.
		/// </summary>
		private void InitializeComponentOptimized()
		{
			this.tcMain = new System.Windows.Forms.TabControl();
			this.tcMain.Size = new System.Drawing.Size(240, 192);
			this.tcMain.Parent = this;

			this.tpInfo = new System.Windows.Forms.TabPage();
			this.tpInfo.Bounds = new System.Drawing.Rectangle(4, 4, 232, 158);
			this.tpInfo.Text = "Info";
			this.tpInfo.MouseDown += new System.Windows.Forms.MouseEventHandler(this.HidePopup);
			this.tpInfo.Paint += new System.Windows.Forms.PaintEventHandler(this.tpInfo_Paint);
			this.tpInfo.Parent = tcMain;
			this.tpTime = new System.Windows.Forms.TabPage();
			this.tpTime.Bounds = new System.Drawing.Rectangle(4, 4, 232, 166);
			this.tpTime.Text = "Time";
			this.tpTime.MouseDown += new System.Windows.Forms.MouseEventHandler(HidePopup);
			this.tpTime.Paint += new System.Windows.Forms.PaintEventHandler(this.tpTime_Paint);
			tpTime.Parent = tcMain;
			this.tpNotes = new System.Windows.Forms.TabPage();
			this.tpNotes.Bounds = new System.Drawing.Rectangle(4, 4, 232, 158);
			this.tpNotes.Text = "Notes";
			this.tpNotes.MouseDown += new System.Windows.Forms.MouseEventHandler(this.HidePopup);
			this.tpNotes.Paint += new System.Windows.Forms.PaintEventHandler(this.tpNotes_Paint);
			this.tpNotes.Parent = tcMain;

			this.m_dpDate = new DateTimePickerControl.DateTimePicker();
			this.m_dpDate.Font = m_fNormal;
			this.m_dpDate.Bounds = new System.Drawing.Rectangle(80, 40, 152, 20);
			this.m_dpDate.Format = DateTimePickerControl.DateTimePickerFormat.Short;
			this.m_dpDate.KeyUp += new System.Windows.Forms.KeyEventHandler(this.m_CustomControl_KeyUp);
			this.m_dpDate.Parent = this.tpInfo;

			// Each lookup picker gets a five-slot array whose slot 0 holds the lookup prompt;
			// TaskDB.GetHistoryValues fills it by ref before the picker is constructed.
			// SelectionMemoryLength is also 5.
			string[] descValues = new string[5];
			descValues[0] = "Lookup Description...";
			TaskDB.GetHistoryValues("Description",ref descValues); 
			this.m_vpDescription = new ValuePicker("",descValues);
			this.m_vpDescription.SelectionMemoryLength = 5; 
			this.m_vpDescription.HasLookup = true;
			this.m_vpDescription.Font = m_fNormal;
			this.m_vpDescription.Bounds = new System.Drawing.Rectangle(80, 68, 152, 20);
			this.m_vpDescription.MouseDown += new System.Windows.Forms.MouseEventHandler(this.HidePopup);
			this.m_vpDescription.KeyUp += new System.Windows.Forms.KeyEventHandler(this.m_CustomControl_KeyUp);
			this.m_vpDescription.NotesAvailable += new PocketTimeCard.NotesEventHandler(this.NotesAvailable);
			this.m_vpDescription.Parent = this.tpInfo;

			string[] projValues = new string[5];
			projValues[0] = "Lookup Project...";
			TaskDB.GetHistoryValues("Project",ref projValues);
			this.m_vpProject = new ValuePicker("",projValues);
			this.m_vpProject.SelectionMemoryLength = 5; 
			this.m_vpProject.HasLookup = true;
			this.m_vpProject.Font = m_fNormal;
			this.m_vpProject.Bounds = new System.Drawing.Rectangle(80, 96, 152, 20);
			this.m_vpProject.MouseDown += new System.Windows.Forms.MouseEventHandler(this.HidePopup);
			this.m_vpProject.KeyUp += new System.Windows.Forms.KeyEventHandler(this.m_CustomControl_KeyUp);
			this.m_vpProject.NotesAvailable += new PocketTimeCard.NotesEventHandler(this.NotesAvailable);
			this.m_vpProject.Parent = this.tpInfo;
 
			string[] catValues = new string[5];
			catValues[0] = "Lookup Category...";
			TaskDB.GetHistoryValues("Category",ref catValues); 
			this.m_vpCategory = new ValuePicker("",catValues);
			this.m_vpCategory.SelectionMemoryLength = 5; 
			this.m_vpCategory.HasLookup = true;
			this.m_vpCategory.Font = m_fNormal;
			this.m_vpCategory.Bounds = new System.Drawing.Rectangle(80, 124, 152, 20);
			this.m_vpCategory.KeyUp += new System.Windows.Forms.KeyEventHandler(this.m_CustomControl_KeyUp);
			this.m_vpCategory.MouseDown += new System.Windows.Forms.MouseEventHandler(this.HidePopup);
			this.m_vpCategory.NotesAvailable += new PocketTimeCard.NotesEventHandler(this.NotesAvailable);
			this.m_vpCategory.Parent = this.tpInfo;

			string lookup = "";
			// 48 half-hour choices from 12:00 AM to 11:30 PM. The same array instance is handed to
			// all ten time pickers.
			string[] stValues = {"12:00 AM","12:30 AM","1:00 AM","1:30 AM", 
									"2:00 AM","2:30 AM","3:00 AM","3:30 AM", 
									"4:00 AM","4:30 AM","5:00 AM","5:30 AM", 
									"6:00 AM","6:30 AM","7:00 AM","7:30 AM", 
									"8:00 AM","8:30 AM","9:00 AM","9:30 AM", 
									"10:00 AM","10:30 AM","11:00 AM","11:30 AM", 
									"12:00 PM","12:30 PM","1:00 PM","1:30 PM", 
									"2:00 PM","2:30 PM","3:00 PM","3:30 PM", 
									"4:00 PM","4:30 PM","5:00 PM","5:30 PM", 
									"6:00 PM","6:30 PM","7:00 PM","7:30 PM", 
									"8:00 PM","8:30 PM","9:00 PM","9:30 PM", 
									"10:00 PM","10:30 PM","11:00 PM","11:30 PM"};

			this.m_vpBegin1 = new ValuePicker(lookup,stValues);
			this.m_vpBegin1.SelectionMemoryLength = 0; 
			this.m_vpBegin1.Format = ValuePickerFormat.Time;
			this.m_vpBegin1.Font = m_fNormal;
			this.m_vpBegin1.Bounds = new System.Drawing.Rectangle(Const.START_X, Const.LINE1_Y, 80, 20);
			this.m_vpBegin1.DataEntryBegin+= new System.EventHandler(this.m_DataEntryBegin);
			this.m_vpBegin1.KeyUp += new System.Windows.Forms.KeyEventHandler(this.m_CustomControl_KeyUp);
			this.m_vpBegin1.Parent = this.tpTime;

			this.m_vpEnd1 = new ValuePicker(lookup,stValues);
			this.m_vpEnd1.Format = ValuePickerFormat.Time;
			this.m_vpEnd1.SelectionMemoryLength = 0; 
			this.m_vpEnd1.Font = m_fNormal;
			this.m_vpEnd1.Bounds = new System.Drawing.Rectangle(Const.STOP_X, Const.LINE1_Y, 80, 20);
			this.m_vpEnd1.DataEntryBegin+= new System.EventHandler(this.m_DataEntryBegin);
			this.m_vpEnd1.KeyUp += new System.Windows.Forms.KeyEventHandler(this.m_CustomControl_KeyUp);
			this.m_vpEnd1.Parent = this.tpTime;

			this.m_vpBegin2 = new ValuePicker(lookup,stValues);
			this.m_vpBegin2.Format = ValuePickerFormat.Time;
			this.m_vpBegin2.SelectionMemoryLength = 0; 
			this.m_vpBegin2.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular);
			this.m_vpBegin2.Bounds = new System.Drawing.Rectangle(Const.START_X, Const.LINE2_Y, 80, 20);
			this.m_vpBegin2.DataEntryBegin+= new System.EventHandler(this.m_DataEntryBegin);
			this.m_vpBegin2.KeyUp += new System.Windows.Forms.KeyEventHandler(this.m_CustomControl_KeyUp);
			this.m_vpBegin2.Parent = this.tpTime;

			this.m_vpEnd2 = new ValuePicker(lookup,stValues);
			this.m_vpEnd2.Format = ValuePickerFormat.Time;
			this.m_vpEnd2.SelectionMemoryLength = 0; 
			this.m_vpEnd2.Font = m_fNormal;
			this.m_vpEnd2.Bounds = new System.Drawing.Rectangle(Const.STOP_X, Const.LINE2_Y, 80, 20);
			this.m_vpEnd2.DataEntryBegin+= new System.EventHandler(this.m_DataEntryBegin);
			this.m_vpEnd2.KeyUp += new System.Windows.Forms.KeyEventHandler(this.m_CustomControl_KeyUp);
			this.m_vpEnd2.Parent = this.tpTime;

			this.m_vpBegin3 = new ValuePicker(lookup,stValues);
			this.m_vpBegin3.Format = ValuePickerFormat.Time;
			this.m_vpBegin3.SelectionMemoryLength = 0; 
			this.m_vpBegin3.Font = m_fNormal;
			this.m_vpBegin3.Bounds = new System.Drawing.Rectangle(Const.START_X, Const.LINE3_Y, 80, 20);
			this.m_vpBegin3.DataEntryBegin+= new System.EventHandler(this.m_DataEntryBegin);
			this.m_vpBegin3.KeyUp += new System.Windows.Forms.KeyEventHandler(this.m_CustomControl_KeyUp);
			this.m_vpBegin3.Parent = this.tpTime;

			this.m_vpEnd3 = new ValuePicker(lookup,stValues);
			this.m_vpEnd3.Format = ValuePickerFormat.Time;
			this.m_vpEnd3.SelectionMemoryLength = 0; 
			this.m_vpEnd3.Font = m_fNormal;
			this.m_vpEnd3.Bounds = new System.Drawing.Rectangle(Const.STOP_X, Const.LINE3_Y, 80, 20);
			this.m_vpEnd3.DataEntryBegin+= new System.EventHandler(this.m_DataEntryBegin);
			this.m_vpEnd3.KeyUp += new System.Windows.Forms.KeyEventHandler(this.m_CustomControl_KeyUp);
			this.m_vpEnd3.Parent = this.tpTime;

			this.m_vpBegin4 = new ValuePicker(lookup,stValues);
			this.m_vpBegin4.Format = ValuePickerFormat.Time;
			this.m_vpBegin4.SelectionMemoryLength = 0; 
			this.m_vpBegin4.Font = m_fNormal;
			this.m_vpBegin4.Bounds = new System.Drawing.Rectangle(Const.START_X, Const.LINE4_Y, 80, 20);
			this.m_vpBegin4.DataEntryBegin+= new System.EventHandler(this.m_DataEntryBegin);
			this.m_vpBegin4.KeyUp += new System.Windows.Forms.KeyEventHandler(this.m_CustomControl_KeyUp);
			this.m_vpBegin4.Parent = this.tpTime;

			this.m_vpEnd4 = new ValuePicker(lookup,stValues);
			this.m_vpEnd4.Format = ValuePickerFormat.Time;
			this.m_vpEnd4.SelectionMemoryLength = 0; 
			this.m_vpEnd4.Font = m_fNormal;
			this.m_vpEnd4.Bounds = new System.Drawing.Rectangle(Const.STOP_X, Const.LINE4_Y, 80, 20);
			this.m_vpEnd4.DataEntryBegin+= new System.EventHandler(this.m_DataEntryBegin);
			this.m_vpEnd4.KeyUp += new System.Windows.Forms.KeyEventHandler(this.m_CustomControl_KeyUp);
			this.m_vpEnd4.Parent = this.tpTime;

			this.m_vpBegin5 = new ValuePicker(lookup,stValues);
			this.m_vpBegin5.Format = ValuePickerFormat.Time;
			this.m_vpBegin5.SelectionMemoryLength = 0; 
			this.m_vpBegin5.Font = m_fNormal;
			this.m_vpBegin5.Bounds = new System.Drawing.Rectangle(Const.START_X, Const.LINE5_Y, 80, 20);
			this.m_vpBegin5.DataEntryBegin+= new System.EventHandler(this.m_DataEntryBegin);
			this.m_vpBegin5.KeyUp += new System.Windows.Forms.KeyEventHandler(this.m_CustomControl_KeyUp);
			this.m_vpBegin5.Parent = this.tpTime;

			this.m_vpEnd5 = new ValuePicker(lookup,stValues);
			this.m_vpEnd5.Format = ValuePickerFormat.Time;
			this.m_vpEnd5.SelectionMemoryLength = 0; 
			this.m_vpEnd5.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular);
			this.m_vpEnd5.Bounds = new System.Drawing.Rectangle(Const.STOP_X, Const.LINE5_Y, 80, 20);
			this.m_vpEnd5.DataEntryBegin+= new System.EventHandler(this.m_DataEntryBegin);
			this.m_vpEnd5.KeyUp += new System.Windows.Forms.KeyEventHandler(this.m_CustomControl_KeyUp);
			this.m_vpEnd5.Parent = this.tpTime;

			this.txtNotes = new System.Windows.Forms.TextBox();
			this.txtNotes.AcceptsReturn = true;
			this.txtNotes.AcceptsTab = true;
			this.txtNotes.Multiline = true;
			this.txtNotes.ScrollBars = ScrollBars.Vertical;
			// The notes box starts 48 px down its page. inputPanel1_EnabledChanged later resizes
			// it to the page height minus those 48 px.
			this.txtNotes.Bounds = new System.Drawing.Rectangle(0,48,244,192);
			this.txtNotes.Parent = this.tpNotes;

			// Created after the tab pages and notes box. When the constructors set Enabled to
			// true, EnabledChanged can fire and resize those controls.
			this.inputPanel1 = new Microsoft.WindowsCE.Forms.InputPanel();
			this.inputPanel1.EnabledChanged+=new EventHandler(inputPanel1_EnabledChanged);

			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.mnuSave = new System.Windows.Forms.MenuItem();
			this.mnuCancel = new System.Windows.Forms.MenuItem();
			this.mnuHelp = new System.Windows.Forms.MenuItem();
			this.Menu = mainMenu1;
			this.mnuSave.Text = "Save";
			this.mnuSave.Click += new EventHandler(mnuSave_Click);
			this.mainMenu1.MenuItems.Add(mnuSave);
			this.mnuCancel.Text = "Cancel";
			this.mnuCancel.Click+=new EventHandler(mnuCancel_Click);
			this.mainMenu1.MenuItems.Add(mnuCancel);
			this.mnuHelp.Text = "Help";
			this.mnuHelp.Click+=new EventHandler(mnuHelp_Click);
			this.mainMenu1.MenuItems.Add(mnuHelp);

      this.Text=Global.Const.AppName;

		}
		private void InitializeComponent()
		{

		}

		/// <summary>
		/// Fits the pages to the space left by the soft input panel. With the panel enabled, the
		/// tab control takes the VisibleDesktop height; otherwise it takes the form's full height.
		/// The notes box then fills its page below its 48 px top. Any exception is swallowed,
		/// leaving the previous sizes.
		/// </summary>
		private void inputPanel1_EnabledChanged(object sender, System.EventArgs e)
		{
			try
			{
				if(inputPanel1!=null&&tcMain!=null&&txtNotes!=null&&tpNotes!=null)
				{
					if(inputPanel1.Enabled)
					{
						tcMain.Height=inputPanel1.VisibleDesktop.Height;
						txtNotes.Height=tpNotes.Height-48;
					}
					else // disabled
					{
						tcMain.Height=this.Height;
						txtNotes.Height=tpNotes.Height-48;
					}
				}
			}
			catch
			{
			}
		}
		private void pbSave_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
		/// <summary>
		/// Hides the date popup, creates the GDI objects and the bitmap on first use, and redraws
		/// the whole page. Each label is drawn at x 8, 4 px below the top of its control: Date at
		/// 44 for the picker at 40, Description at 72 for 68, Project at 100 for 96, Category at
		/// 128 for 124.
		/// </summary>
		private void tpInfo_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			HidePopup(null,null);
			CreateGdiObjects();
			CreateMemoryBitmap();
	  m_graphics.DrawImage(this.backgroundImage, this.tpInfo.ClientRectangle, this.tpInfo.Bounds, GraphicsUnit.Pixel);
			m_graphics.DrawString("Date:",m_fNormal,m_brushFrame,8,44);
			m_graphics.DrawString("Description:",m_fNormal,m_brushFrame,8,72);
			m_graphics.DrawString("Category:",m_fNormal,m_brushFrame,8,128);
			m_graphics.DrawString("Project:",m_fNormal,m_brushFrame,8,100);
			e.Graphics.DrawImage(m_bmp, 0, 0);
		}
		/// <summary>
		/// Each object is created only while its field is null, so repeated paints reuse the same
		/// brushes and pen until Dispose.
		/// </summary>
		private void CreateGdiObjects()
		{
			if (m_brushFrame == null)
			{
				m_brushFrame = new SolidBrush(SystemColors.WindowFrame);
			}
			if (m_penFrame == null)
			{
				m_penFrame = new Pen(SystemColors.GrayText);
			}
			if (m_brushFore == null)
			{
				m_brushFore = new SolidBrush(Color.White);
			}
			if (m_brushDisabled == null)
			{
				m_brushDisabled = new SolidBrush(SystemColors.GrayText);
			}
		}
		/// <summary>
		/// Sized from the form's Width and Height at the first paint and never recreated afterward.
		/// </summary>
		private void CreateMemoryBitmap()
		{
			if (m_bmp == null)
			{
				m_bmp = new Bitmap(this.Width, this.Height);
				m_graphics = Graphics.FromImage(m_bmp);
			}
		}
		/// <summary>
		/// Sets the flag before Close so that OnClosing returns at once without checking the times.
		/// </summary>
		private void mnuCancel_Click(object sender, EventArgs e)
		{
			m_bCancel=true;
			Close();
		}
		/// <summary>
		/// Close runs OnClosing's validation; if a check sets e.Cancel, the form stays open with
		/// the offending picker focused.
		/// </summary>
		private void mnuSave_Click(object sender, EventArgs e)
		{
			m_bCancel=false;
			Close();
		}
		/// <summary>
		/// Draws only the background, straight to the screen, with no labels and no off-screen
		/// bitmap.
		/// </summary>
		private void tpNotes_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			HidePopup(null,null);
			e.Graphics.DrawImage(	backgroundImage, this.tpNotes.ClientRectangle, new Rectangle(tpNotes.Left, tpNotes.Top, tpNotes.Width, tpNotes.Height), GraphicsUnit.Pixel);
		}
		/// <summary>
		/// Draws through m_graphics and m_bmp, which tpInfo_Paint creates. The headers sit 20 px
		/// right of and 15 px above the row 1 pickers: Start at (61, 35) and Stop at (142, 35).
		/// </summary>
		private void tpTime_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			HidePopup(null,null);
			m_graphics.DrawImage(	backgroundImage, this.tpTime.ClientRectangle, new Rectangle(tpTime.Left, tpTime.Top, tpTime.Width, tpTime.Height), GraphicsUnit.Pixel);

			m_graphics.DrawString("Start",m_fBold,m_brushFrame,m_vpBegin1.Left+20,m_vpBegin1.Top-15);
			m_graphics.DrawString("Stop",m_fBold,m_brushFrame,m_vpEnd1.Left+20,m_vpEnd1.Top-15);

			e.Graphics.DrawImage(m_bmp, 0, 0);

		}
		/// <summary>
		/// The form's background erase is skipped; the page paint handlers draw the full background
		/// image themselves.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// leave empty.
		}
		/// <summary>
		/// Any tap on the form closes the date picker's popup.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			this.m_dpDate.ShowPopup(false);
			base.OnMouseDown (e);
		}
		protected override void OnClosing(CancelEventArgs e)
		{
			if(m_bCancel)  // no need to check
				return;
			// Focus moves off the time pickers, to the tab control that shows whichever page is up,
			// before their Text is read.
			tcMain.Focus();

			// Order matters: an even index is a start and the next odd index is its stop, and
			// SetTimeCtrlFocus maps the same indexes to pickers. Pass 1 rejects a stop without a
			// start, e.g. End2 filled with Begin2 empty fails at i=2.
			string[] timeValues = {m_vpBegin1.Text,m_vpEnd1.Text,m_vpBegin2.Text,m_vpEnd2.Text,
									  m_vpBegin3.Text,m_vpEnd3.Text,m_vpBegin4.Text,m_vpEnd4.Text,
									  m_vpBegin5.Text,m_vpEnd5.Text};
			// Make sure each end time has a start time
			for(int i=0;i<timeValues.Length;i+=2)
			{
				if((timeValues[i+1]!=string.Empty) && (timeValues[i]==string.Empty))
				{
					MessageBox.Show("You must have a 'start' for each 'stop' entered.",Global.Const.AppName,MessageBoxButtons.OK,MessageBoxIcon.Hand,MessageBoxDefaultButton.Button1);
					SetTimeCtrlFocus(i);
					e.Cancel = true;
					return;
				}
			}
			// make sure that there are no "gaps" in the time settings
			int iEmpty = -1;
			// Pass 2 records the first empty slot and fails on any filled slot after it. With
			// Begin1 and End1 filled, Begin2 and End2 empty and Begin3 at i=4 filled, the error
			// focuses Begin3. An open start with no stop therefore passes only when it is the last
			// filled slot.
			for(int i=0;i<timeValues.Length;i+=1)
			{
				if((iEmpty==-1) && (timeValues[i]==string.Empty))
				{
					iEmpty = i;
					continue;
				}
				if(iEmpty > -1 && timeValues[i]!=string.Empty) 
				{
					MessageBox.Show("A 'gap' in the start/stop times has been detected.\n\rPlease correct.",Global.Const.AppName,MessageBoxButtons.OK,MessageBoxIcon.Hand,MessageBoxDefaultButton.Button1);
					SetTimeCtrlFocus(i);
					e.Cancel = true;
					return;
				}
			}
			// Pass 3 parses each full pair and fails only when the start is later than the stop,
			// e.g. "5:00 PM" against "9:00 AM". Equal times pass because CompareTo must be greater
			// than 0. Text that does not parse as a time makes DateTime.Parse throw.
			for(int i=0;i<timeValues.Length;i+=2)
			{
				if((timeValues[i]!=string.Empty) && (timeValues[i+1]!=string.Empty) )
				{
					if(DateTime.Parse(timeValues[i]).CompareTo(DateTime.Parse(timeValues[i+1]))>0)
					{
						MessageBox.Show("A 'start' time can not happen before a 'stop' time.",Global.Const.AppName,MessageBoxButtons.OK,MessageBoxIcon.Hand,MessageBoxDefaultButton.Button1);
						SetTimeCtrlFocus(i);
						e.Cancel = true;
						return;
					}
				}
			}
			base.OnClosing (e);
		}
		/// <summary>
		/// Maps a timeValues index from 0 to 9 onto the matching picker; any other value focuses
		/// nothing. In both cases the form is then repainted at once.
		/// </summary>
		private void SetTimeCtrlFocus(int i)
		{
			switch(i)
			{
				case 0:
					this.m_vpBegin1.Focus();
					break;
				case 1:
					this.m_vpEnd1.Focus();
					break;
				case 2:
					this.m_vpBegin2.Focus();
					break;
				case 3:
					this.m_vpEnd2.Focus();
					break;
				case 4:
					this.m_vpBegin3.Focus();
					break;
				case 5:
					this.m_vpEnd3.Focus();
					break;
				case 6:
					this.m_vpBegin4.Focus();
					break;
				case 7:
					this.m_vpEnd4.Focus();
					break;
				case 8:
					this.m_vpBegin5.Focus();
					break;
				case 9:
					this.m_vpEnd5.Focus();
					break;
				default:
					break;
			}
			Invalidate();
			Update();
		}

		/// <summary>
		/// The input panel is re-enabled every time the form regains focus.
		/// </summary>
		protected override void OnGotFocus(EventArgs e)
		{
			inputPanel1.Enabled = true;
			base.OnGotFocus (e);
		}
		public void SetFocusToFirstTab()
		{
			// Set the first tab as default 
			this.tcMain.SelectedIndex = 0;
		}
		/// <summary>
		/// Moves focus among controls that share the sender's parent by child index. Shift+Tab or
		/// Up goes to the nearest earlier visible sibling, and Tab or Down goes to the next one;
		/// nothing happens past either end. Because Begin1 was added before End1, Down from Begin1
		/// lands on End1 rather than Begin2. Other keys go to the form's OnClick.
		/// </summary>
		private void m_CustomControl_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if((e.KeyCode==Keys.Tab && e.Shift == true) || e.KeyCode==Keys.Up)
			{
				Control c = (Control)sender;
				for(int i = ((c.Parent.Controls.GetChildIndex(c))-1); i>=0; i--) 
				{
					if(c.Parent.Controls[i].Visible==true)
					{
						c.Parent.Controls[i].Focus();
						return;
					}
				}
			}
			else if((e.KeyCode==Keys.Tab && e.Shift == false) || e.KeyCode==Keys.Down)
			{
				Control c = (Control)sender;
				for(int i = ((c.Parent.Controls.GetChildIndex(c))+1); i<c.Parent.Controls.Count; i++) 
				{  
					if(c.Parent.Controls[i].Visible==true)
					{
						c.Parent.Controls[i].Focus();
						return;
					}
				}
			}	 
			else
			{
				base.OnClick (e);
			}
		}
		/// <summary>
		/// Bolds the pair of time pickers whose row is being edited and returns the previously
		/// bolded pair to the normal font. If the sender is already on the current row, or its Top
		/// matches no LINE constant, iNewRow stays 0 and nothing changes.
		/// </summary>
		private void m_DataEntryBegin(object sender, System.EventArgs e)
		{
			int iNewRow = 0;
			Font fNew = m_fBold;
			Font fOld = m_fNormal;

			ValuePicker vp = (ValuePicker)sender;
			switch(vp.Top)
			{
				case Const.LINE1_Y:
					if(m_iCurrentRow != 1)
					{
						iNewRow = 1;
						m_vpBegin1.Font = fNew;
						m_vpEnd1.Font = fNew;
						// The invalidated area covers both pickers plus a 1 px border: for row 1,
						// x 40, y 49, width 202 - 41 + 2 = 163, height 22.
						tpTime.Invalidate(new Rectangle(m_vpBegin1.Left-1,m_vpBegin1.Top-1,m_vpEnd1.Right-m_vpBegin1.Left+2,m_vpBegin1.Height+2));
						break;
					}
					break;
				case Const.LINE2_Y:
					if(m_iCurrentRow != 2)
					{
						iNewRow = 2;
						m_vpBegin2.Font = fNew;
						m_vpEnd2.Font = fNew;
						tpTime.Invalidate(new Rectangle(m_vpBegin2.Left-1,m_vpBegin2.Top-1,m_vpEnd2.Right-m_vpBegin2.Left+2,m_vpBegin2.Height+2));
						break;
					}
					break;
				case Const.LINE3_Y:
					if(m_iCurrentRow != 3)
					{
						iNewRow = 3;
						m_vpBegin3.Font = fNew;
						m_vpEnd3.Font = fNew;
						tpTime.Invalidate(new Rectangle(m_vpBegin3.Left-1,m_vpBegin3.Top-1,m_vpEnd3.Right-m_vpBegin3.Left+2,m_vpBegin3.Height+2));
						break;
					}
					break;
				case Const.LINE4_Y:
					if(m_iCurrentRow != 4)
					{
						iNewRow = 4;
						m_vpBegin4.Font = fNew;
						m_vpEnd4.Font = fNew;
						tpTime.Invalidate(new Rectangle(m_vpBegin4.Left-1,m_vpBegin4.Top-1,m_vpEnd4.Right-m_vpBegin4.Left+2,m_vpBegin4.Height+2));
						break;
					}
					break;
				case Const.LINE5_Y:
					if(m_iCurrentRow != 5)
					{
						iNewRow = 5;
						m_vpBegin5.Font = fNew;
						m_vpEnd5.Font = fNew;
						tpTime.Invalidate(new Rectangle(m_vpBegin5.Left-1,m_vpBegin5.Top-1,m_vpEnd5.Right-m_vpBegin5.Left+2,m_vpBegin5.Height+2));
						break;
					}
					break;
			}
			// The old row is reset only after the new row is bolded. While m_iCurrentRow is still
			// 0, no case matches and only the new row changes.
			if(iNewRow != 0)
			{
				switch(m_iCurrentRow)
				{
					case 1:
						m_vpBegin1.Font = fOld;
						m_vpEnd1.Font = fOld;
						tpTime.Invalidate(new Rectangle(m_vpBegin1.Left-1,m_vpBegin1.Top-1,m_vpEnd1.Right-m_vpBegin1.Left+2,m_vpBegin1.Height+2));
						break;
					case 2:
						m_vpBegin2.Font = fOld;
						m_vpEnd2.Font = fOld;
						tpTime.Invalidate(new Rectangle(m_vpBegin2.Left-1,m_vpBegin2.Top-1,m_vpEnd2.Right-m_vpBegin2.Left+2,m_vpBegin2.Height+2));
						break;
					case 3:
						m_vpBegin3.Font = fOld;
						m_vpEnd3.Font = fOld;
						tpTime.Invalidate(new Rectangle(m_vpBegin3.Left-1,m_vpBegin3.Top-1,m_vpEnd3.Right-m_vpBegin3.Left+2,m_vpBegin3.Height+2));
						break;
					case 4:
						m_vpBegin4.Font = fOld;
						m_vpEnd4.Font = fOld;
						tpTime.Invalidate(new Rectangle(m_vpBegin4.Left-1,m_vpBegin4.Top-1,m_vpEnd4.Right-m_vpBegin4.Left+2,m_vpBegin4.Height+2));
						break;
					case 5:
						m_vpBegin5.Font = fOld;
						m_vpEnd5.Font = fOld;
						tpTime.Invalidate(new Rectangle(m_vpBegin5.Left-1,m_vpBegin5.Top-1,m_vpEnd5.Right-m_vpBegin5.Left+2,m_vpBegin5.Height+2));
						break;
				}
				m_iCurrentRow = iNewRow;
			}
		}
		/// <summary>
		/// Closes the date picker's popup. The page paint handlers call it with null arguments,
		/// which it does not use.
		/// </summary>
		private void HidePopup(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			m_dpDate.ShowPopup(false);
		}
		/// <summary>
		/// Appends the text a lookup picker supplies to the existing notes without adding any
		/// separator.
		/// </summary>
		private void NotesAvailable(object sender,NotesEventArgs e)
		{
			txtNotes.Text += e.sNotes;
		}
		#endregion

		private void mnuHelp_Click(object sender, EventArgs e)
		{
			// Opens the help file at this form's topic anchor.
			OpenNETCF.Diagnostics.Process.Start("peghelp.exe","ptc.htm#create_edit");
		}
	}
}
