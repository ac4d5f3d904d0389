/*
 * Main window of a Windows CE time-card program. It shows the tasks recorded for one date and lets
 * the user step between dates. It starts, stops, adds, edits, copies and deletes tasks through
 * TaskDB, and offers backup, restore, move, archive, lookup import and report menus. A task
 * travels as a 17-element string array: slot 0 is the task id, slot 1 the date, slot 2 the
 * description, slot 6 the elapsed time, and slots 7 to 16 hold five begin/end time pairs. OnLoad
 * must run before anything else, because it builds the settings, controls and database that every
 * handler uses. Each change is written to TaskDB and then followed by FillTaskList for the date in
 * m_dtPicker, which rebuilds the visible list from the database.
 */
namespace PocketTimeCard
{
    #region USING DIRECTIVES

    // SYSTEM USING DIRECTIVES===================================================

    using System;
    using System.Text;
    using System.IO;
    using System.Collections;
    using System.Drawing;
    using System.Data;
    using System.Data.SqlTypes;
    using System.Windows.Forms;

    using System.Diagnostics;

    using Microsoft.WindowsCE.Forms;
    using OpenNETCF.Diagnostics;
    using InTheHand.AdoceNet;

    using PocketTimeCard;

    #endregion


    #region frmMain.cs
    /// <summary>
    /// Summary description for Main.
    /// </summary>
    public class frmMain : System.Windows.Forms.Form
    {

        #region VARIABLES
        // VARIABLES ================================================================
        private class Const
        {
            /// <summary>
            /// Indexes into m_contextMenu.MenuItems. Only StartStopMenuItem is read in this class,
            /// by m_taskList_Popup, to rename the first context item.
            /// </summary>
            public const int StartStopMenuItem = 0;
            public const int DetailMenuItem = 1;
            public const int EditMenuItem = 2;
            public const int CopyMenuItem = 3;
            public const int DeleteMenuItem = 4;
        }

        /// <summary>
        /// Visible list of task rows for the selected date. It is emptied and refilled by
        /// FillTaskList, and its SelectedTask id drives the start/stop, edit, copy, delete and
        /// detail actions; 0 means no selection.
        /// </summary>
        private TaskListControl m_taskList;
        private DateTimePickerControl.DateTimePicker m_dtPicker;
        
        /// <summary>
        /// Context menu shown by m_taskList_Popup at the tap point; built once in
        /// InitializeComponentOptimized and relabelled before each display.
        /// </summary>
        private System.Windows.Forms.ContextMenu m_contextMenu;
        /// <summary>
        /// Transient "Go to Today" label that exists only while the Today button is held; created
        /// on MouseDown and disposed on MouseUp or Click, whichever runs first.
        /// </summary>
        private CustomMenu m_toolTip;
        /// <summary>
        /// Task entry dialog shared by New, Edit and Copy. It is reloaded with ReSetData or SetData
        /// before each use, and its m_bCancel flag is reset to false afterwards so the next use
        /// starts clean.
        /// </summary>
        private frmNewTask m_frmEditTask;
        /// <summary>
        /// Settings store created in OnLoad; RegisterProduct and the ShowElapsedTime property read
        /// it, so nothing that touches those may run before OnLoad.
        /// </summary>
        private Settings m_settings;

        // Menu --------------------------------------------------------------------
        private System.Windows.Forms.MenuItem mnuNew;
        /// <summary>
        /// Report menu; its first child is always mnuCustomReport and AddReportFavoritesToMenu
        /// rebuilds every item after it.
        /// </summary>
        private System.Windows.Forms.MenuItem mnuReport;
        private System.Windows.Forms.MenuItem mnuCustomReport;
        private System.Windows.Forms.MenuItem mnuTools;
        private System.Windows.Forms.MenuItem mnuBackup;
        private System.Windows.Forms.MenuItem mnuRestore;
        private System.Windows.Forms.MenuItem mnuMoveDB;
        private System.Windows.Forms.MenuItem mnuArchive;
        private System.Windows.Forms.MenuItem mnuArchiveRestore;
        private System.Windows.Forms.MenuItem mnuImportCustomDescription;
        private System.Windows.Forms.MenuItem mnuImportCustomProject;
        private System.Windows.Forms.MenuItem mnuImportCustomCategory;
        private System.Windows.Forms.MenuItem mnuHelp;
        private System.Windows.Forms.MenuItem mnuContents;
        private System.Windows.Forms.MenuItem mnuAbout;
        //  --------------------------------------------------------------------

        private System.Windows.Forms.MainMenu mnuMain;
        private System.Windows.Forms.PictureBox pbToday;
        private System.Windows.Forms.PictureBox pbPreviousDay;
        private System.Windows.Forms.PictureBox pbNextDay;
        /// <summary>
        /// Up/down bitmap pairs swapped by the MouseDown, MouseUp and Click handlers to make the
        /// three picture boxes look like push buttons.
        /// </summary>
        private System.Drawing.Image imgTodayUp;
        private System.Drawing.Image imgTodayDown;
        private System.Drawing.Image imgPreviousUp;
        private System.Drawing.Image imgPreviousDown;
        private System.Drawing.Image imgNextUp;
        private System.Drawing.Image imgNextDown;

        /// <summary>
        /// Software input panel; kept disabled at load and on every focus gain.
        /// </summary>
        private Microsoft.WindowsCE.Forms.InputPanel inputPanel;

        /// <summary>
        /// Registration state, set by RegisterProduct and by the About dialog. While false, New and
        /// Copy ask again once TaskDB.GetNextValue() exceeds 10, and Edit asks again for dates far
        /// from the newest stored date.
        /// </summary>
        private bool m_bRegistered;
        #endregion

        #region CONSTRUCTOR
        // CONSTRUCTOR ==============================================================

        public frmMain()
        {
        }
        #endregion

        #region PROPERTIES
        // PROPERTIES ===============================================================
        protected override void OnLoad(System.EventArgs e)
        {
            // Order matters here. Settings must exist before RegisterProduct reads UID, the
            // database before any query, and the controls before FillTaskList and
            // AddReportFavoritesToMenu use m_dtPicker, m_taskList and mnuReport.
            WaitCursor.Show(true);
            base.OnLoad(e);
            
            // Name/value pairs handed to the Settings constructor; MainDB is a file path under My
            // Documents and UID is the value RegisterProduct compares.
            string[,] sSettings = {	{"ShowElapsedTime","false"},
                                   {"AutoCalculateElapsedTime","false"},
                                   {"MainDB","\\My Documents\\TASK.xml"},
                                   {"UID","KMXZIL"}};
            m_settings = new Settings(sSettings);

            WaitCursor.Show(false);
            // The wait cursor is hidden first because RegisterProduct may open a modal
            // registration dialog.
            RegisterProduct();

            // Each Invalidate/Update pair forces an immediate repaint between the slow start-up
            // steps, so the screen is redrawn while loading continues on the same thread.
            Invalidate();
            Update();
            WaitCursor.Show(true);

            // Creates the database at the configured path and the report template table before the
            // first query in FillTaskList.
            TaskDB.CreateDatabase(TaskDB.DBName());
            TaskDB.CreateTemplateTable();

            Invalidate();
            Update();

            // Controls are built here rather than in the constructor, so the form has no child
            // controls until OnLoad reaches this line.
            InitializeComponentOptimized();

            Invalidate();
            Update();

            // The first view always shows today, regardless of any earlier selection.
            FillTaskList(DateTime.Today);

            Invalidate();
            Update();

            // Creates the shared edit dialog up front, so mnuNew normally takes the ReSetData
            // branch.
            m_frmEditTask = new frmNewTask();
            inputPanel.Enabled = false;

            WaitCursor.Show(false);
            // Runs after the wait cursor is hidden and fills the Report menu with favourite
            // templates from the database.
            AddReportFavoritesToMenu();
        }

        #region InitializeComponentOptimized(); Declaration, Menu, etc
        /// <summary>
        /// Builds every child control and menu by hand, in pixel positions laid out for a
        /// 240-pixel-wide screen, and wires all event handlers of this form.
        /// </summary>
        private void InitializeComponentOptimized()
        {
            // One bold font object shared by the date picker and the task list.
            Font fBold = new Font("Tahoma", 9, FontStyle.Bold);

            m_dtPicker = new DateTimePickerControl.DateTimePicker();
            m_dtPicker.Font = fBold;
            // The picker takes the left 160 pixels of a 24-pixel top strip; the three 21×21
            // buttons sit at x = 172, 195 and 218, so the last ends at 239.
            m_dtPicker.Bounds = new Rectangle(0, 4, 160, 16);
            m_dtPicker.BackColor = SystemColors.Control;
            m_dtPicker.ValueChanged += new System.EventHandler(this.dtPicker_ValueChanged);
            m_dtPicker.Parent = this;

            imgTodayUp = Global.LoadImage("today.bmp");
            imgTodayDown = Global.LoadImage("todayDown.bmp");
            pbToday = new System.Windows.Forms.PictureBox();
            pbToday.Image = imgTodayUp;
            // Tapping the button raises MouseDown (pressed image and tooltip), then MouseUp, then
            // Click (which changes the date).
            pbToday.Bounds = new Rectangle(172, 2, 21, 21);
            pbToday.Click += new System.EventHandler(this.pbToday_Click);
            pbToday.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pbToday_MouseDown);
            pbToday.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pbToday_MouseUp);
            pbToday.Parent = this;

            imgPreviousUp = Global.LoadImage("BackArrow.bmp");
            imgPreviousDown = Global.LoadImage("BackArrowDown.bmp");
            pbPreviousDay = new System.Windows.Forms.PictureBox();
            pbPreviousDay.Image = imgPreviousUp;
            pbPreviousDay.Bounds = new Rectangle(195, 2, 21, 21);
            pbPreviousDay.Click += new System.EventHandler(this.pbPreviousDay_Click);
            pbPreviousDay.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pbPreviousDay_MouseDown);
            pbPreviousDay.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pbPreviousDay_MouseUp);
            pbPreviousDay.Parent = this;

            imgNextUp = Global.LoadImage("ForwardArrow.bmp");
            imgNextDown = Global.LoadImage("ForwardArrowDown.bmp");
            pbNextDay = new System.Windows.Forms.PictureBox();
            pbNextDay.Image = imgNextUp;
            pbNextDay.Bounds = new Rectangle(218, 2, 21, 21);
            pbNextDay.Click += new System.EventHandler(this.pbNextDay_Click);
            pbNextDay.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pbNextDay_MouseDown);
            pbNextDay.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pbNextDay_MouseUp);
            pbNextDay.Parent = this;

            m_taskList = new TaskListControl();
            m_taskList.Font = fBold;
            // The list fills the width below the 24-pixel top strip, 248 pixels high.
            m_taskList.Bounds = new Rectangle(0, 24, 240, 248);
            m_taskList.Popup += new PopupEventHandler(m_taskList_Popup);
            m_taskList.Click += new System.EventHandler(this.m_taskList_Click);
            m_taskList.MouseDown += new System.Windows.Forms.MouseEventHandler(this.m_taskList_MouseDown);
            m_taskList.Parent = this;

            // Item order here must match the indexes in Const used elsewhere.
            m_contextMenu = new System.Windows.Forms.ContextMenu();
            
            // m_taskList_Popup renames item Const.StartStopMenuItem, the first, to "Start Task" or
            // "Stop Task", so the start/stop item must stay the first one added.
            MenuItem mi = new MenuItem();
            mi.Text = "StartStop Task";
            mi.Click += new System.EventHandler(this.mnuStartStop_Click);
            m_contextMenu.MenuItems.Add(mi);

            mi = new MenuItem();
            mi.Text = "Edit Task";
            mi.Click += new System.EventHandler(this.mnuEdit_Click);
            m_contextMenu.MenuItems.Add(mi);

            mi = new MenuItem();
            mi.Text = "Copy to New Task";
            mi.Click += new System.EventHandler(this.mnuCopy_Click);
            m_contextMenu.MenuItems.Add(mi);

            mi = new MenuItem();
            mi.Text = "Delete Task";
            mi.Click += new System.EventHandler(this.mnuDelete_Click);
            m_contextMenu.MenuItems.Add(mi);
            // --------------------------------------------------------------------

            // Menu ---------------------------------------------------------------
            mnuBackup = new System.Windows.Forms.MenuItem();
            mnuBackup.Text = "Backup Data File...";
            mnuBackup.Click += new System.EventHandler(this.mnuBackup_Click);

            mnuRestore = new System.Windows.Forms.MenuItem();
            mnuRestore.Text = "Restore Data File...";
            mnuRestore.Click += new System.EventHandler(this.mnuRestore_Click);

            mnuMoveDB = new System.Windows.Forms.MenuItem();
            mnuMoveDB.Text = "Move Data File...";
            mnuMoveDB.Click += new System.EventHandler(this.mnuMoveDB_Click);

            System.Windows.Forms.MenuItem menuSep1 = new System.Windows.Forms.MenuItem();	// seperator
            menuSep1.Text = "-";

            mnuArchive = new System.Windows.Forms.MenuItem();
            mnuArchive.Text = "Archive Data...";
            mnuArchive.Click += new System.EventHandler(this.mnuArchive_Click);

            mnuArchiveRestore = new System.Windows.Forms.MenuItem();
            mnuArchiveRestore.Text = "Restore Archived Data...";
            mnuArchiveRestore.Click += new System.EventHandler(this.mnuArchiveRestore_Click);

            System.Windows.Forms.MenuItem menuSep3 = new System.Windows.Forms.MenuItem();	// seperator
            menuSep3.Text = "-";

            System.Windows.Forms.MenuItem mnuLookup = new System.Windows.Forms.MenuItem();
            mnuLookup.Text = "Import Lookup Data";

            mnuImportCustomDescription = new System.Windows.Forms.MenuItem();
            mnuImportCustomDescription.Text = "Import List of Custom Descriptions";
            mnuImportCustomDescription.Click += new System.EventHandler(this.mnuImportCustomDescription_Click);

            mnuImportCustomProject = new System.Windows.Forms.MenuItem();
            mnuImportCustomProject.Text = "Import List of Custom Projects...";
            mnuImportCustomProject.Click += new System.EventHandler(this.mnuImportCustomProject_Click);

            mnuImportCustomCategory = new System.Windows.Forms.MenuItem();
            mnuImportCustomCategory.Text = "Import List of Custom Categories...";
            mnuImportCustomCategory.Click += new System.EventHandler(this.mnuImportCustomCategory_Click);

            System.Windows.Forms.MenuItem mnuSplitter = new System.Windows.Forms.MenuItem();
            mnuSplitter.Text = "-";

            // Created before mnuReport and added as its first child at index 0;
            // AddReportFavoritesToMenu keeps index 0 and removes everything after it, so this item
            // must stay first.
            mnuCustomReport = new System.Windows.Forms.MenuItem();
            mnuCustomReport.Text = "Create Custom Report...";
            mnuCustomReport.Click += new System.EventHandler(this.mnuCustomReport_Click);

            mnuNew = new System.Windows.Forms.MenuItem();
            mnuNew.Text = "New";
            mnuNew.Click += new System.EventHandler(this.mnuNew_Click);

            mnuReport = new System.Windows.Forms.MenuItem();
            mnuReport.Popup += new System.EventHandler(this.mnuReport_Popup);
            mnuReport.Text = "Report";

            mnuTools = new System.Windows.Forms.MenuItem();
            mnuTools.Popup += new System.EventHandler(this.mnuTools_Popup);
            mnuTools.Text = "Tools";


            mnuHelp = new System.Windows.Forms.MenuItem();
            mnuHelp.Text = "Help";
            
            mnuContents = new System.Windows.Forms.MenuItem();
            mnuContents.Text = "Contents";
            mnuContents.Click += new System.EventHandler(this.mnuContents_Click);

            mnuAbout = new System.Windows.Forms.MenuItem();
            mnuAbout.Text = "About";
            mnuAbout.Click += new System.EventHandler(this.mnuAbout_Click);

            // Final menu tree: New; Report > Create Custom Report plus favourites; Tools > backup,
            // restore, move, archive, archive restore and an Import Lookup Data submenu; Help >
            // Contents, About.
            mnuMain = new System.Windows.Forms.MainMenu();
            mnuMain.MenuItems.Add(mnuNew);
            mnuMain.MenuItems.Add(mnuReport);
            mnuReport.MenuItems.Add(mnuCustomReport);
            mnuMain.MenuItems.Add(mnuTools);
            mnuTools.MenuItems.Add(mnuBackup);
            mnuTools.MenuItems.Add(mnuRestore);
            mnuTools.MenuItems.Add(mnuMoveDB);
            mnuTools.MenuItems.Add(menuSep1);
            mnuTools.MenuItems.Add(mnuArchive);
            mnuTools.MenuItems.Add(mnuArchiveRestore);
            mnuTools.MenuItems.Add(menuSep3);
            mnuTools.MenuItems.Add(mnuLookup);
            mnuLookup.MenuItems.Add(mnuImportCustomDescription);
            mnuLookup.MenuItems.Add(mnuImportCustomProject);
            mnuLookup.MenuItems.Add(mnuImportCustomCategory);
            mnuMain.MenuItems.Add(mnuHelp);
            mnuHelp.MenuItems.Add(mnuContents);
            mnuHelp.MenuItems.Add(mnuAbout);
            // --------------------------------------------------------------------
                    
            inputPanel = new Microsoft.WindowsCE.Forms.InputPanel();

            // 
            // frmMain
            //
            this.BackColor = SystemColors.Control;
            // Attaching the main menu here makes it the form's soft-key menu bar.
            this.Menu = mnuMain;
            this.Text = Global.Const.AppName;            
        }

        /// <summary>
        /// Copies the live database to a file the user picks, replacing any existing file of that
        /// name.
        /// </summary>
        private void mnuBackup_Click(object sender, System.EventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();

            dlg.Filter = "Compact Database | .cdb";
            dlg.FilterIndex = 1;
            dlg.ShowDialog();

            // A cancelled dialog leaves FileName empty, so this check rather than the ShowDialog
            // result decides whether to continue.
            if (dlg.FileName != string.Empty)
            {
                // The target is removed before the copy so that BackupDatabase always writes a new
                // file.
                if (File.Exists(dlg.FileName))
                    File.Delete(dlg.FileName);

                WaitCursor.Show(true);
                TaskDB.BackupDatabase(dlg.FileName);
                WaitCursor.Show(false);

                MessageBox.Show("Success backing up database to " + dlg.FileName + ".", Global.Const.AppName, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
            }

            dlg = null;
        }

        /// <summary>
        /// Replaces the current database with a chosen .cdb file after the user confirms, then
        /// reloads the shown day.
        /// </summary>
        private void mnuRestore_Click(object sender, System.EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();

            dlg.Filter = "Compact Database | *.cdb";
            dlg.FilterIndex = 1;
            dlg.ShowDialog();

            if (dlg.FileName != string.Empty)
            {
                // The default button is No, so an accidental Enter does not overwrite data. Only
                // an explicit Yes continues.
                System.Windows.Forms.DialogResult result = MessageBox.Show("You will loose all data in current database.\r\n" +
                    "Are you sure you want to restore " + dlg.FileName + "?", Global.Const.AppName, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
                if (result == DialogResult.No || result == DialogResult.Cancel)
                {
                    MessageBox.Show("Restore Cancelled.", Global.Const.AppName, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                    dlg = null;
                    return;
                }
                
                WaitCursor.Show(true);
                bool bSuccess = TaskDB.RestoreDatabase(dlg.FileName);
                WaitCursor.Show(false);
                if (bSuccess)
                {
                    MessageBox.Show("Restore of data successful.", Global.Const.AppName, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                }
                else
                {
                    MessageBox.Show("Restore of data un-successful." + "\r\n" +
                        "Be sure the backup is in the correct format.", Global.Const.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                }

                // The list is refreshed whether or not the restore succeeded, since the database
                // may have changed either way.
                FillTaskList(m_dtPicker.Value);
                WaitCursor.Show(false);
            }
        }

        /// <summary>
        /// Moves the data file to a new path through TaskDB.SetDBName. Both paths are normalised
        /// with Path.GetFullPath before comparing them. If the chosen path is the current database,
        /// the delete-and-move branch is skipped, which keeps the live file from being deleted, and
        /// the success message is shown directly.
        /// </summary>
        private void mnuMoveDB_Click(object sender, System.EventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();

            dlg.Filter = "Compact Database | .cdb";
            dlg.FilterIndex = 1;
            dlg.ShowDialog();

            // Example: choosing "\My Documents\TASK.xml" while that is the current DB name
            // resolves equal, so execution falls to the else branch and only the message is shown.
            if (dlg.FileName != string.Empty && Path.GetFullPath(dlg.FileName) != Path.GetFullPath(TaskDB.DBName()))
            {
                if (File.Exists(dlg.FileName))
                    File.Delete(dlg.FileName);

                WaitCursor.Show(true);
                bool bSuccess = TaskDB.SetDBName(dlg.FileName);
                WaitCursor.Show(false);
                if (bSuccess)
                    MessageBox.Show("Success moving database file to '" + dlg.FileName + "'.", Global.Const.AppName, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                else
                    MessageBox.Show("Unable to move data file to '" + dlg.FileName + "'.\r\n" + "Please try again.", Global.Const.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
            }
            else
                if (dlg.FileName != string.Empty && Path.GetFullPath(dlg.FileName) == Path.GetFullPath(TaskDB.DBName()))
                MessageBox.Show("Success moving database file to '" + dlg.FileName + "'.", Global.Const.AppName, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);

            dlg = null;
        }

        /// <summary>
        /// Moves a user-chosen date range of tasks into a separate archive file, then refreshes the
        /// shown day.
        /// </summary>
        private void mnuArchive_Click(object sender, System.EventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();

            dlg.Filter = "Compact Database | .cdb";
            dlg.FilterIndex = 1;
            dlg.ShowDialog();

            if (dlg.FileName != string.Empty)
            {
                if (File.Exists(dlg.FileName))
                    File.Delete(dlg.FileName);

                // The oldest date in the live database is passed as both the start and end default
                // of the range dialog; the first constructor argument is true here and false in
                // mnuArchiveRestore.
                DateTime oldestDate = TaskDB.GetOldestDate(TaskDB.DBName());
                this.Text = "";
                // The main caption is cleared while each modal dialog is shown and restored
                // afterwards; every handler here follows that pattern.
                frmArchive frmArchiveDates = new frmArchive(true, dlg.FileName, oldestDate, oldestDate);
                frmArchiveDates.ShowDialog();
                this.Text = Global.Const.AppName;
                if (!frmArchiveDates.m_bCancel)
                {
                    TaskDB.ArchiveDatabase(dlg.FileName, frmArchiveDates.BeginDate, frmArchiveDates.EndDate);
                    MessageBox.Show("Success archiving data", Global.Const.AppName, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                    FillTaskList(m_dtPicker.Value);
                }
                frmArchiveDates.Close();
                frmArchiveDates.Dispose();
                frmArchiveDates = null;
            }
        }

        /// <summary>
        /// Copies a date range from an archive file back into the live database.
        /// </summary>
        private void mnuArchiveRestore_Click(object sender, System.EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();

            dlg.Filter = "Compact Database | *.cdb";
            dlg.FilterIndex = 1;
            dlg.ShowDialog();

            if (dlg.FileName != string.Empty)
            {
                // Oldest and newest dates are read from the chosen file itself, and they bound the
                // range offered in the dialog.
                DateTime oldestDate = TaskDB.GetOldestDate(dlg.FileName);
                DateTime newestDate = TaskDB.GetNewestDate(dlg.FileName);
                // A DateTime.MinValue from either lookup is treated as an invalid archive file,
                // and nothing is restored.
                if (oldestDate != DateTime.MinValue && newestDate != DateTime.MinValue)
                {
                    this.Text = "";
                    frmArchive frmArchiveDates = new frmArchive(false, dlg.FileName, oldestDate, newestDate);
                    frmArchiveDates.ShowDialog();
                    if (!frmArchiveDates.m_bCancel)
                    {
                        TaskDB.RestoreArchive(dlg.FileName, frmArchiveDates.BeginDate, frmArchiveDates.EndDate);
                        MessageBox.Show("Success restoring archive", Global.Const.AppName, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                        FillTaskList(m_dtPicker.Value);
                    }
                    this.Text = Global.Const.AppName;
                    frmArchiveDates.Close();
                    frmArchiveDates.Dispose();
                    frmArchiveDates = null;

                    return;
                }
                else
                {
                    MessageBox.Show("'" + dlg.FileName + "' is an invalid archive file." + "\r\n" + "Unable to restore archive.", Global.Const.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                }
            }
        }

        /// <summary>
        /// The three import handlers differ only in dialog filter, list name and success text; all
        /// parsing and storing happen in ImportCustomList.
        /// </summary>
        private void mnuImportCustomDescription_Click(object sender, System.EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "Description List | *.txt";
            dlg.FilterIndex = 1;
            dlg.ShowDialog();
            if (dlg.FileName != string.Empty)
            {
                bool bSuccess = ImportCustomList(dlg.FileName, "DescriptionList");
                dlg = null;
                if (bSuccess)
                    MessageBox.Show("Success importing custom descriptions.", Global.Const.AppName, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
            }
            else
                dlg = null;
        }

        /// <summary>
        /// Replaces one lookup list in the database with the lines of a text file. It returns true
        /// on success; on failure it shows an error and returns false, so callers only report
        /// success. A missing file and any exception during reading or storing produce the same
        /// message.
        /// </summary>
        private bool ImportCustomList(string sFileName, string sListName)
        {
            if (File.Exists(sFileName))
            {
                try
                {
                    WaitCursor.Show(true);

                    ArrayList list = new ArrayList();
                    string[] lookupValues = new String[2];

                    char[] splitter = ",".ToCharArray(); 

                    string sLine = string.Empty;
                    // The whole file is read into memory before the database is touched, so a read
                    // error leaves the existing list in place.
                    StreamReader sr = new StreamReader(sFileName);
                    using( sr )
                    {
                        sLine = sr.ReadLine();
                        while (sLine != null)
                        {
                            // Each line becomes its own string array split on commas. For example,
                            // "Alpha,Client 1" gives two elements and a blank line gives one empty
                            // element; the column count is not checked here.
                            lookupValues = sLine.Split(splitter);
                            list.Add(lookupValues);
                            sLine = sr.ReadLine();
                        }
                    }
                    // The existing entries of this list are deleted first, so the import replaces
                    // the list rather than appending to it.
                    TaskDB.DeleteLookupValues(sListName, null);
                    TaskDB.SetLookupValues(sListName, list);
                    WaitCursor.Show(false);

                    // The wait cursor is hidden on every return path, including the catch.
                    return true;
                }
                catch
                {
                    WaitCursor.Show(false);
                    MessageBox.Show("Unable to import " + sFileName + "\r\nMust be 2 column comma separated text file.", Global.Const.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    return false;
                }
            }
            else
            {
                MessageBox.Show("Unable to import " + sFileName + "\r\nMust be 2 column comma separated text file.", Global.Const.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                return false;
            }
        }

        private void mnuImportCustomProject_Click(object sender, System.EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "Project List | *.txt";
            dlg.FilterIndex = 1;
            dlg.ShowDialog();
            if (dlg.FileName != string.Empty)
            {
                bool bSuccess = ImportCustomList(dlg.FileName, "ProjectList");
                dlg = null;
                if (bSuccess)
                    MessageBox.Show("Success importing custom projects.", Global.Const.AppName, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
            }
            else
                dlg = null;
        }

        private void mnuImportCustomCategory_Click(object sender, System.EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "Category List | *.txt";
            dlg.FilterIndex = 1;
            dlg.ShowDialog();
            if (dlg.FileName != string.Empty)
            {
                bool bSuccess = ImportCustomList(dlg.FileName, "CategoryList");
                dlg = null;
                if (bSuccess)
                    MessageBox.Show("Success importing custom categories.", Global.Const.AppName, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
            }
            else
                dlg = null;

        }
        #endregion


        #region Properties Get/Set
        /// <summary>
        /// Backed by the ShowElapsedTime setting; ShowTask passes the negated value to each
        /// TaskListItem.
        /// </summary>
        public bool ShowElapsedTime { get { return m_settings.GetBool("ShowElapsedTime"); } set { m_settings.SetValue("ShowElapsedTime", value); } }
        /// <summary>
        /// The setter stores the setting, but the getter returns true unconditionally, so every "if
        /// AutoCalculateElapsedTime" branch in this class runs.
        /// </summary>
        public bool AutoCalculateElapsedTime { get { return true; } set { m_settings.SetValue("AutoCalculateElapsedTime", value); } }
        #endregion
        #endregion

        #region EVENT HANDLERS
        // EVENT HANDLERS ===========================================================

        private void dtPicker_ValueChanged(object sender, System.EventArgs e)
        {
            // Any date change, whether from the picker, the arrow buttons, Today or a handler
            // assigning Value, rebuilds the list for the new date.
            FillTaskList(m_dtPicker.Value);
        }
        #endregion

        #region METHODS
        // METHODS ==================================================================

        private void FillTaskList(DateTime dt)
        {
            // Rebuilds the list for one date: it sets the picker text, clears the list and adds
            // one item per task row that TaskDB returns.
            WaitCursor.Show(true);

            m_dtPicker.Text = dt.ToLongDateString();

            // Clear List
            m_taskList.ClearList();

            // A null result means no rows, which leaves the list empty.
            string[,] allTasks = TaskDB.GetAllTasksForDay(dt);
            if( allTasks != null )
            {
                string[] dr = new string[17];
                // The array is assumed to have 17 columns, so the row count is total cells divided
                // by 17; for example, 51 cells give 3 rows.
                int iRows = allTasks.Length/17;
                for (int i=0;i<iRows;i++)
                {
                    for (int j=0;j<17;j++)
                        dr[j]=allTasks[i,j];
                    ShowTask(dr);
                }
            }
            WaitCursor.Show(false);           
        }

        /// <summary>
        /// Builds a list item from a named-field row. It reads the same columns that the array
        /// overload reads by index and uses the named-field IsActive.
        /// </summary>
        protected void ShowTask(FieldCollection dr)
        {
            TaskListItem item = new TaskListItem( int.Parse(dr["TASK_ID"].ToString()),
                dr["TASK_DESCRIPTION"].Value.ToString(),
                dr["CHARGE"].Value.ToString(),
                dr["CATEGORY"].Value.ToString(),
                dr["BEGIN_TIME_1"].Value.ToString(),
                dr["END_TIME_1"].Value.ToString(),
                dr["ELAPSED_TIME"].Value.ToString(),
                !ShowElapsedTime,
                (dr["BEGIN_TIME_2"].Value.ToString().Trim().Length == 0 )?false:true,
                IsActive( dr )
                );
            m_taskList.AddItem( item );
        }

        /// <summary>
        /// Builds a list item from a 17-slot task array: id, description, slots 3 and 4, the first
        /// begin/end pair, and the elapsed time. The ninth argument is true when a second begin
        /// time exists.
        /// </summary>
        protected void ShowTask(string[] dr)
        {
            // Rows with no id are skipped silently.
            if(dr[0]== null)
                return;

            // The id must parse as an integer, or int.Parse throws.
            TaskListItem item = new TaskListItem( int.Parse(dr[0].ToString()),
                dr[2].ToString(),
                dr[3].ToString(),
                dr[4].ToString(),
                dr[7].ToString(),
                dr[8].ToString(),
                dr[6].ToString(),
                !ShowElapsedTime,
                (dr[9].ToString().Trim().Length == 0 )?false:true,
                IsActive( dr )
                );
            m_taskList.AddItem( item );
        }

        /// <summary>
        /// Only forwards to the base class; images, fonts and dialogs held in fields are not
        /// released here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Whenever the form regains focus, the input panel and any open date popup are closed.
        /// </summary>
        protected override void OnGotFocus(System.EventArgs e)
        {
            base.OnGotFocus(e);
            // The null checks cover focus events that arrive before InitializeComponentOptimized
            // has created these objects during OnLoad.
            if (inputPanel != null)
                inputPanel.Enabled = false;
            if (m_dtPicker != null)
                m_dtPicker.ShowPopup(false);
        }


        #endregion

        #region MAIN
        // MAIN =====================================================================
        static void Main() 
        {
            // The message loop runs whatever form Global.ShowTaskForm returns.
            Application.Run( Global.ShowTaskForm());
        } // MAIN

        /// <summary>
        /// Creates a task from the shared edit dialog, saves it and then shows its date.
        /// </summary>
        private void mnuNew_Click(object sender, System.EventArgs e)
        {
            m_dtPicker.ShowPopup(false);
            // While unregistered, creating tasks is allowed until TaskDB.GetNextValue() exceeds
            // 10; past that, the registration dialog must succeed or the handler returns.
            if (m_bRegistered == false && TaskDB.GetNextValue() > 10)
            {
                RegisterProduct();
                if (m_bRegistered == false)
                    return;
            }
            // The dialog instance is reused; ReSetData clears the previous task before a new one
            // is entered.
            if (m_frmEditTask == null)
                m_frmEditTask = new frmNewTask();
            else
                m_frmEditTask.ReSetData();
            m_frmEditTask.SetFocusToFirstTab();
            this.Text = "";
            m_frmEditTask.ShowDialog();
            this.Text = Global.Const.AppName;
            // On cancel, nothing is saved, but the flag is still reset and the list refreshed
            // below.
            if (!m_frmEditTask.m_bCancel)
            {
                string sStartActiveTimeCardTask = string.Empty;
                WaitCursor.Show(true);
                string[] sData = m_frmEditTask.GetData();
                bool noDataSet = true;
                // The task is saved only if some field from slot 2 on, other than slots 6 and 7,
                // is non-empty. A dialog that returns only a date, elapsed time or first begin
                // time adds nothing.
                for (int i = 2; (i < sData.Length && noDataSet == true); i++)
                {
                    if (sData[i] != string.Empty && i != 6 && i != 7)
                        noDataSet = false;
                }
                if (!noDataSet)
                {
                    // Elapsed time is recomputed from the time slots before saving; for a running
                    // task it becomes "Active".
                    if (AutoCalculateElapsedTime == true)
                        sData[6] = CalculateElapsedTime(sData);
                    string sTaskID = TaskDB.AddNewTask(sData);
                    // The picker jumps to the task's date before StopAllActiveTasks runs, because
                    // that method reads the picker's date to find other tasks.
                    m_dtPicker.Value = DateTime.Parse(sData[1].ToString());
                    bool firstEmptyTime = false;
                    // Finds the first empty time slot and takes the slot before it. Example: slot
                    // 7 = "9:00", slot 8 empty gives "9:00", the start of the open interval, used
                    // as the stop time for other tasks.
                    for (int i = 7; i <= 16; i++)
                    {
                        if (firstEmptyTime == false && sData[i].ToString() == string.Empty)
                        {
                            sStartActiveTimeCardTask = sData[i - 1].ToString();
                            firstEmptyTime = true;
                        }
                    }
                    // The new task's own id is excluded so it is never offered for stopping. Others
                    // are offered only while the new task runs, as in Copy.
                    if (IsActive(sData))
                        StopAllActiveTasks(sStartActiveTimeCardTask, sTaskID);
                }
                WaitCursor.Show(false);
            }
            m_frmEditTask.m_bCancel = false;
            FillTaskList(m_dtPicker.Value);

        }
       
        /// <summary>
        /// Opens the detail dialog for the selected task, then carries out whichever action the
        /// dialog returns: start/stop, edit, copy or delete.
        /// </summary>
        private void ShowSelectedItemDetails()
        {
            int iTaskID = m_taskList.SelectedTask;
            // An id of 0 means no task is selected, so nothing happens.
            if(iTaskID == 0)
                return;
            string[] dr = TaskDB.GoToATask(iTaskID);
            if (dr != null)
            {
                frmTaskDetail frm = new frmTaskDetail(dr, IsActive( dr ));
                this.Text = "";
                frm.ShowDialog();
                // The return value is read before the dialog is disposed; any other value runs no
                // action.
                Global.Const.ReturnType returnValue = frm.RetVal;
                this.Text = Global.Const.AppName;
                frm.Dispose();
                frm = null;
                switch (returnValue)
                {
                    case Global.Const.ReturnType.StartStop:
                        StartStopSelectedTask();
                        break;
                    case Global.Const.ReturnType.Edit:
                        EditSelectedTask();
                        break;
                    case Global.Const.ReturnType.Copy:
                        CopySelectedTask();
                        break;
                    case Global.Const.ReturnType.Delete:
                        DeleteSelectedTask();
                        break;
                }
            }
        }

        /// <summary>
        /// Edits the selected task through the shared dialog, writes it back under the same id and
        /// shows its date.
        /// </summary>
        private void EditSelectedTask()
        {
            string sStartActiveTimeCardTask = string.Empty;
            int iTaskID = m_taskList.SelectedTask;
            if(iTaskID == 0)
                return;
            string[] dr = TaskDB.GoToATask(iTaskID);
            // The active state before editing is kept, so other tasks are offered for stopping
            // only when this edit turns an idle task into a running one.
            bool wasActive = IsActive(dr);
            if (m_frmEditTask == null)
                m_frmEditTask = new frmNewTask(dr, true);
            else
                m_frmEditTask.SetData(dr, true);
            m_frmEditTask.SetFocusToFirstTab();
            this.Text = "";
            m_frmEditTask.ShowDialog();
            this.Text = Global.Const.AppName;
            if (!m_frmEditTask.m_bCancel)
            {
                WaitCursor.Show(true);
                string[] sData = m_frmEditTask.GetData();
                DateTime dateNew = DateTime.Parse(sData[1].ToString());

                // Ask for registration only if differences in dates more then 3 day
                if (m_bRegistered == false)
                {
                    // The edited date is compared with the newest date in the database.
                    // TimeSpan.Days truncates toward zero, so a gap of 3 days 23 hours counts as 3
                    // and is allowed, while 4 or more days either way requires registration.
                    DateTime nowDate = TaskDB.GetNewestDate(TaskDB.DBName());
                    TimeSpan difference = nowDate.Subtract(dateNew);
                    if (difference.Days > 3 || difference.Days < -3)
                    {
                        RegisterProduct();
                        if (m_bRegistered == false)
                        {
                            return;
                        }
                    }
                }

                if (AutoCalculateElapsedTime == true )
                    sData[6] = CalculateElapsedTime(sData);
                // The id is forced back into slot 0 so that TaskDB.Update targets the edited row,
                // whatever the dialog returned there.
                sData[0] = iTaskID.ToString();
                TaskDB.Update(sData);
                m_dtPicker.Value = dateNew;
                // When the task became active, the open interval's begin time is found as in
                // mnuNew and used as the stop time for other tasks of the shown date.
                if (wasActive == false && IsActive(sData))
                {
                    bool firstEmptyTime = false;
                    for (int i = 7; i <= 16; i++)
                    {
                        if (firstEmptyTime == false && sData[i].ToString() == string.Empty)
                        {
                            sStartActiveTimeCardTask = sData[i - 1].ToString();
                            firstEmptyTime = true;
                        }
                    }
                    StopAllActiveTasks(sStartActiveTimeCardTask, sData[0].ToString());
                }
                WaitCursor.Show(false);
            }
            m_frmEditTask.m_bCancel = false;
            FillTaskList(m_dtPicker.Value);
        }

        // Clears List
        public void ListDirty()
        {
            // Empties the list without refilling it; the selected date and the database are
            // unchanged.
            m_taskList.ClearList();
        }


        #region Active
        /// <summary>
        /// Decides from named fields whether a task is running. It walks the five begin/end pairs
        /// in order and stops at the first empty field: an empty begin means idle, an empty end
        /// after a filled begin means running. A null row or five complete pairs means idle.
        /// </summary>
        private bool IsActive( FieldCollection dr )
        {
            bool bReturn = false;
            if( dr == null )
                return bReturn;
            if (dr["BEGIN_TIME_1"] == null || dr["BEGIN_TIME_1"].Value.ToString().Trim() == "")
                bReturn = false;
            else if (dr["END_TIME_1"] == null || dr["END_TIME_1"].Value.ToString().Trim() == "")
                bReturn = true;
            else if (dr["BEGIN_TIME_2"] == null || dr["BEGIN_TIME_2"].Value.ToString().Trim() == "")
                bReturn = false;
            else if (dr["END_TIME_2"] == null || dr["END_TIME_2"].Value.ToString().Trim() == "")
                bReturn = true;
            else if (dr["BEGIN_TIME_3"] == null || dr["BEGIN_TIME_3"].Value.ToString().Trim() == "")
                bReturn = false;
            else if (dr["END_TIME_3"] == null || dr["END_TIME_3"].Value.ToString().Trim() == "")
                bReturn = true;
            else if (dr["BEGIN_TIME_4"] == null || dr["BEGIN_TIME_4"].Value.ToString().Trim() == "")
                bReturn = false;
            else if (dr["END_TIME_4"] == null || dr["END_TIME_4"].Value.ToString().Trim() == "")
                bReturn = true;
            else if (dr["BEGIN_TIME_5"] == null || dr["BEGIN_TIME_5"].Value.ToString().Trim() == "")
                bReturn = false;
            else if (dr["END_TIME_5"] == null || dr["END_TIME_5"].Value.ToString().Trim() == "")
                bReturn = true;
            return bReturn;
        }

        /// <summary>
        /// Array form of the same rule over slots 7 to 16: odd slots are begin times and even slots
        /// are end times. Example: slot 7 = "9:00" and slot 8 empty stops at i = 8, which is even,
        /// so the task is active. Slot 9 empty after a full first pair gives i = 9, which is odd,
        /// so it is idle.
        /// </summary>
        private bool IsActive(string[] dr)
        {
            if (dr == null)
                return false;
            // The array must have at least 17 slots, or indexing throws.
            for (int i=7;i<17;i++)
            {
                if(dr[i]==null || dr[i].ToString() == string.Empty)
                {
                    if (i % 2 == 0) return true;//end time empty -- Active
                    else return false;//begin time empty
                }
            }
            return false;

        }

        /// <summary>
        /// Offers, task by task, to stop every running task on the picker's current date except the
        /// one whose id equals sException. Each task accepted gets sStopTime written into its first
        /// empty slot, gets its elapsed time recomputed and is saved. Callers set the picker date
        /// first, so the right day is scanned.
        /// </summary>
        private void StopAllActiveTasks(string sStopTime, string sException)
        {
            string sMsg = string.Empty;

            // The day comes from the picker, not from the task that triggered the call.
            DateTime selectedDate = m_dtPicker.Value;
            string[,] allTasks = TaskDB.GetAllTasksForDay(selectedDate);
            if (allTasks != null)
            {
                string[] dr = new string[17];
                int iRows = allTasks.Length / 17;
                for (int i = 0; i < iRows; i++)
                {
                    for (int j = 0; j < 17; j++)
                        dr[j] = allTasks[i, j];


                    // Ids are compared as strings; passing string.Empty excludes nothing, because
                    // a real row's id is never empty.
                    if (dr[0].ToString() != sException && IsActive(dr))
                    {
                        sMsg = dr[2].ToString();
                        if (sMsg == string.Empty)
                            sMsg = "<unnamed task>";
                        // The default answer is No, so each running task is kept unless the user
                        // confirms.
                        System.Windows.Forms.DialogResult result = MessageBox.Show("Would you like to stop the task '" + sMsg + "' at " + sStopTime + "?", Global.Const.AppName, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                        if (result == DialogResult.Yes)
                        {
                            bool firstEmptyTime = false;
                            // For a running task the first empty slot is its open end time, so the
                            // stop time closes that interval.
                            for (int j = 7; j <= 16; j++)
                            {
                                if (firstEmptyTime == false && dr[j].ToString() == string.Empty)
                                {
                                    dr[j] = sStopTime.ToString();
                                    firstEmptyTime = true;
                                }
                            }
                            if (AutoCalculateElapsedTime == true)
                                dr[6] = CalculateElapsedTime(dr);
                            TaskDB.Update(dr);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Toggles the selected task. An idle task gets the current time as a new begin, after
        /// other running tasks are offered for stopping. A running task gets the current time as
        /// its end.
        /// </summary>
        private void StartStopSelectedTask()
        {
            // No zero-id check is made here; callers are the context menu and the detail dialog.
            int iTaskID = m_taskList.SelectedTask;
            WaitCursor.Show(true);
            string[] dr = TaskDB.GoToATask(iTaskID);
            DateTime dNow = System.DateTime.Now;
            // Other tasks are stopped before this task is updated, so the selected task, still
            // idle at this point, is never among those offered.
            if( !IsActive( dr ) )
                StopAllActiveTasks(dNow.ToShortTimeString(), string.Empty);
            bool firstEmptyTime = false;
            // If all ten time slots are already filled, no time is written and the task is saved
            // unchanged apart from the recomputed elapsed time.
            for (int i = 7; i <= 16; i++)
            {
                if (firstEmptyTime == false && dr[i].ToString() == string.Empty)
                {
                    dr[i] = dNow.ToShortTimeString();
                    firstEmptyTime = true;
                }
            }
            if (AutoCalculateElapsedTime == true)
                dr[6] = CalculateElapsedTime(dr);
            TaskDB.Update(dr);
            FillTaskList(m_dtPicker.Value);
            WaitCursor.Show(false);
            Invalidate();
            Update();
        }

        /// <summary>
        /// Deletes the selected task after a Yes/No confirmation whose default is No, then
        /// refreshes the shown day.
        /// </summary>
        private void DeleteSelectedTask()
        {
            string sMsg = string.Empty;
            int iTaskID = m_taskList.SelectedTask;
            string[] dr = TaskDB.GoToATask(iTaskID);

            // An empty description is shown as "<unnamed task>" in the prompt.
            sMsg = dr[2].ToString();
            if (sMsg == string.Empty)
                sMsg = "<unnamed task>";
            sMsg = "Are you sure you want to delete: '" + sMsg + "'?";

            System.Windows.Forms.DialogResult result = MessageBox.Show(sMsg, Global.Const.AppName, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
            if (result == DialogResult.Yes)
            {
                WaitCursor.Show(true);
                TaskDB.Delete(iTaskID);
                FillTaskList(m_dtPicker.Value);
                WaitCursor.Show(false);
            }
            Invalidate();
            Update();
        }

        /// <summary>
        /// Opens the selected task in the edit dialog as a new task dated today and, on OK, adds it
        /// as a separate row. The registration gate is the same as for New.
        /// </summary>
        private void CopySelectedTask()
        {
            // The gate runs before the selection check, so registration may be asked even when no
            // task is selected.
            if (m_bRegistered == false && TaskDB.GetNextValue() > 10)
            {
                RegisterProduct();
                if (m_bRegistered == false)
                    return;
            }
            string sStartActiveTimeCardTask = string.Empty;
            WaitCursor.Show(true);
            int iTaskID = m_taskList.SelectedTask;
            if(iTaskID == 0)
            {
                WaitCursor.Show(false);
                return;
            }
            string[] sData = TaskDB.GoToATask(iTaskID);
            // The copy always starts on today's date; the user can change it in the dialog.
            sData[1] = DateTime.Today.ToShortDateString();
            if (m_frmEditTask == null)
                m_frmEditTask = new frmNewTask(sData, false);
            else
                m_frmEditTask.SetData(sData, false);
            m_frmEditTask.SetFocusToFirstTab();
            WaitCursor.Show(false);
            this.Text = "";
            m_frmEditTask.ShowDialog();
            this.Text = Global.Const.AppName;
            if (!m_frmEditTask.m_bCancel)
            {
                // The dialog's data replaces the loaded row; AddNewTask returns the new id, which
                // is then excluded from stopping.
                sData = m_frmEditTask.GetData();
                if (AutoCalculateElapsedTime == true )
                    sData[6] = CalculateElapsedTime(sData);
                string sTaskID = TaskDB.AddNewTask(sData);
                m_dtPicker.Value = DateTime.Parse(sData[1].ToString());
                // As in mnuNew, other tasks are offered for stopping at the new task's open begin
                // time only if the copy is running.
                if (IsActive(sData))
                {
                    bool firstEmptyTime = false;
                    for (int i = 7; i <= 16; i++)
                    {
                        if (firstEmptyTime == false && sData[i].ToString() == string.Empty)
                        {
                            sStartActiveTimeCardTask = sData[i - 1].ToString();
                            firstEmptyTime = true;
                        }
                    }
                    StopAllActiveTasks(sStartActiveTimeCardTask, sTaskID);
                }
            }
            m_frmEditTask.m_bCancel = false;
            FillTaskList(m_dtPicker.Value);
            Invalidate();
            Update();
        }
        #endregion

        /// <summary>
        /// Returns "Active" for a running task, an empty string when there is no first begin time,
        /// or otherwise the total of all closed intervals in hours formatted with one decimal plus
        /// " hrs.".
        /// </summary>
        private string CalculateElapsedTime(string[] dr)
        {
            // The active check runs first, so a task with an open interval never reaches the
            // parsing below.
            if (IsActive(dr))
                return "Active";
            //Allow for empty time entries.  Dont raise error.
            if (dr[7] == null || dr[7].ToString().Trim() == "") // Empty String
            {
                return "";
            }
            DateTime dtEnd;
            // Times are parsed with DateTime.Parse, so the slot strings must be in a format the
            // device culture accepts, or a FormatException is thrown.
            DateTime dtFirstEnd = DateTime.Parse(dr[8].ToString());
            DateTime dtBegin = DateTime.Parse(dr[7].ToString());
            TimeSpan elapsedTime = dtFirstEnd.Subtract(dtBegin);

            // Each further pair is added only when its end time is filled, and the nesting stops
            // at the first missing end. Example: 9:00–10:30 plus 13:00–14:00 gives 1.5 + 1.0 =
            // 2.5, shown as "2.5 hrs.".
            if (dr[10].ToString().Trim() != "")
            {
                dtEnd = DateTime.Parse(dr[10].ToString());
                dtBegin = DateTime.Parse(dr[9].ToString());
                elapsedTime = elapsedTime.Add(dtEnd.Subtract(dtBegin));
                if (dr[12].ToString().Trim() != "")
                {
                    dtEnd = DateTime.Parse(dr[12].ToString());
                    dtBegin = DateTime.Parse(dr[11].ToString());
                    elapsedTime = elapsedTime.Add(dtEnd.Subtract(dtBegin));
                    if (dr[14].ToString().Trim() != "")
                    {
                        dtEnd = DateTime.Parse(dr[14].ToString());
                        dtBegin = DateTime.Parse(dr[13].ToString());
                        elapsedTime = elapsedTime.Add(dtEnd.Subtract(dtBegin));
                        if (dr[16].ToString().Trim() != "")
                        {
                            dtEnd = DateTime.Parse(dr[16].ToString());
                            dtBegin = DateTime.Parse(dr[15].ToString());
                            elapsedTime = elapsedTime.Add(dtEnd.Subtract(dtBegin));
                        }
                    }
                }
            }
            // The "0.0" custom format rounds to one decimal; 1.25 hours becomes "1.3 hrs." or "1.2
            // hrs." depending on the midpoint rounding of the runtime.
            return elapsedTime.TotalHours.ToString("0.0 hrs.");
        }



        #endregion

        #region MENU
        // MENU Events ==================================================================

        private void m_taskList_Click(object sender, System.EventArgs e)
        {
            ShowSelectedItemDetails();
        }

        /// <summary>
        /// Moves back one day; setting Value triggers the picker's ValueChanged handler, which
        /// refills the list.
        /// </summary>
        private void pbPreviousDay_Click(object sender, System.EventArgs e)
        {
            m_dtPicker.Value = m_dtPicker.Value.AddDays(-1);
            pbPreviousDay.Image = imgPreviousUp;
        }

        /// <summary>
        /// Closes any open date popup so that it does not stay over the list while the date
        /// changes.
        /// </summary>
        private void pbPreviousDay_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            m_dtPicker.ShowPopup(false);
            pbPreviousDay.Image = imgPreviousDown;
        }

        private void pbPreviousDay_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            pbPreviousDay.Image = imgPreviousUp;
        }

        private void pbNextDay_Click(object sender, System.EventArgs e)
        {
            m_dtPicker.Value = m_dtPicker.Value.AddDays(1);
            pbNextDay.Image = imgNextUp;
        }

        private void pbNextDay_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            m_dtPicker.ShowPopup(false);
            pbNextDay.Image = imgNextDown;
        }
        
        private void pbNextDay_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            pbNextDay.Image = imgNextUp;
        }

        /// <summary>
        /// Jumps to today and also removes the tooltip in case MouseUp did not remove it first.
        /// </summary>
        private void pbToday_Click(object sender, System.EventArgs e)
        {
            m_dtPicker.Value = DateTime.Today;
            pbToday.Image = imgTodayUp;
            if (m_toolTip != null)
            {
                m_toolTip.Dispose();
                m_toolTip = null;
            }
        }

        /// <summary>
        /// Shows a pressed image and a small "Go to Today" label while the button is held.
        /// </summary>
        private void pbToday_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            m_dtPicker.ShowPopup(false);
            pbToday.Image = imgTodayDown;
            m_toolTip = new CustomMenu();
            // The 75-pixel label ends at the button's left edge, just below it.
            m_toolTip.Location = new Point(pbToday.Left - 75, pbToday.Bottom);
            m_toolTip.Size = new Size(75, 16);
            m_toolTip.Items.Add("Go to Today");
            m_toolTip.BackColor = Color.White;
            m_toolTip.Parent = this;
            m_toolTip.BringToFront();
            m_toolTip.Show();
        }

        /// <summary>
        /// Whichever of MouseUp and Click runs first disposes the tooltip and clears the field, so
        /// the other finds null.
        /// </summary>
        private void pbToday_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            pbToday.Image = imgTodayUp;
            if (m_toolTip != null)
            {
                m_toolTip.Dispose();
                m_toolTip = null;
            }
        }

        /// <summary>
        /// Opens the report builder and then rebuilds the favourites, since the dialog may have
        /// added or removed favourite templates.
        /// </summary>
        private void mnuCustomReport_Click(object sender, System.EventArgs e)
        {
            frmReport frmReport = new frmReport();
            this.Text = "";
            frmReport.ShowDialog();
            this.Text = Global.Const.AppName;
            frmReport.Dispose();
            frmReport = null;
            AddReportFavoritesToMenu();
        }

        /// <summary>
        /// Rebuilds the Report menu: it keeps item 0 (Create Custom Report) and appends one item
        /// per favourite template name from the database.
        /// </summary>
        private void AddReportFavoritesToMenu()
        {
            MenuItem mnuItemTemp;

            int i, iMax;
            iMax = mnuReport.MenuItems.Count;
            // Index 1 is removed Count−1 times. Example: 4 items means 3 removals, leaving only
            // the first item.
            for (i = 1; i < iMax; i++)
            {
                mnuReport.MenuItems.RemoveAt(1);
            }

            // Every favourite item shares one Click handler, which identifies the template by the
            // item's text.
            ArrayList al = TaskDB.GetFavoriteTemplates();
            for (int j = 0; j < al.Count; j++)
            {
                mnuItemTemp = new MenuItem();
                mnuItemTemp.Text = al[j].ToString();
                mnuItemTemp.Click += new System.EventHandler(this.mnuReportFavorite_Click);
                mnuReport.MenuItems.Add(mnuItemTemp);
            }
        }

        /// <summary>
        /// Opens the report dialog preloaded with the template whose name is the clicked item's
        /// text, then rebuilds the favourites list.
        /// </summary>
        private void mnuReportFavorite_Click(object sender, System.EventArgs e)
        {
            MenuItem mnuFavorite = (MenuItem)sender;

            frmReport frmReport = new frmReport(mnuFavorite.Text);
            this.Text = "";
            frmReport.ShowDialog();
            this.Text = Global.Const.AppName;
            frmReport.Dispose();
            frmReport = null;
            AddReportFavoritesToMenu();
        }

        private void mnuStartStop_Click(object sender, System.EventArgs e)
        {
            StartStopSelectedTask();
        }

        private void mnuEdit_Click(object sender, System.EventArgs e)
        {
            EditSelectedTask();
        }

        private void mnuCopy_Click(object sender, System.EventArgs e)
        {
            CopySelectedTask();
        }

        private void mnuDelete_Click(object sender, System.EventArgs e)
        {
            DeleteSelectedTask();
        }

        /// <summary>
        /// Before showing the context menu, the first item is relabelled "Stop Task" or "Start
        /// Task" from the selected task's current state in the database.
        /// </summary>
        private void m_taskList_Popup(object sender, PopupEventArgs e)
        {
            string[] dr = TaskDB.GoToATask(m_taskList.SelectedTask);
            if (IsActive(dr))
                m_contextMenu.MenuItems[Const.StartStopMenuItem].Text = "Stop Task";
            else
                m_contextMenu.MenuItems[Const.StartStopMenuItem].Text = "Start Task";
            // The menu is shown at the point reported by the list's popup event, in list
            // coordinates.
            m_contextMenu.Show(m_taskList, e.PopupPoint);
        }

        /// <summary>
        /// Closes any open date popup, then calls the form's own OnMouseDown with the list's event
        /// data.
        /// </summary>
        private void m_taskList_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            m_dtPicker.ShowPopup(false);
            base.OnMouseDown (e);
        }

        private void mnuReport_Popup(object sender, System.EventArgs e)
        {
            m_dtPicker.ShowPopup(false);
        }

        private void mnuTools_Popup(object sender, System.EventArgs e)
        {
            m_dtPicker.ShowPopup(false);
        }

        /// <summary>
        /// The About dialog receives the current registration flag and hands back a possibly
        /// changed one, so registering there unlocks the New, Copy and Edit gates.
        /// </summary>
        private void mnuAbout_Click(object sender, System.EventArgs e)
        {
            m_dtPicker.ShowPopup(false);
            this.Text = "";
            frmAbout frmAbout = new frmAbout(this.m_bRegistered);
            frmAbout.ShowDialog();
            this.Text = Global.Const.AppName;
            this.m_bRegistered = frmAbout.Registered;
            frmAbout.Close();
            frmAbout.Dispose();
            frmAbout = null;
        }

        /// <summary>
        /// Opens the help file through peghelp.exe; the handler does not wait for it or check the
        /// result.
        /// </summary>
        private void mnuContents_Click(object sender, System.EventArgs e)
        {
            OpenNETCF.Diagnostics.Process.Start("peghelp.exe", "ptc.htm");
        }

        /// <summary>
        /// Sets m_bRegistered. If the stored UID setting equals a fixed value, registration is
        /// granted without a dialog. Otherwise the registration dialog is shown and its Registered
        /// result is kept.
        /// </summary>
        private void RegisterProduct()
        {
            // The comparison uses m_settings, so this must not run before OnLoad has created the
            // settings.
            if (m_settings.GetString("UID") == "UXQ9DX")
            {
                this.m_bRegistered = true;
                return;
            }
            frmRegister frmRegister = new frmRegister();
            frmRegister.ShowDialog();
            this.m_bRegistered = frmRegister.Registered;
            frmRegister.Close();
            frmRegister.Dispose();
        }
        #endregion


    }//CLASS
    #endregion


} // NAMESPACE
