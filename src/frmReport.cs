/*
 * Collects report settings on five tabs (dates, projects, categories, filter, misc) and turns them
 * into a preview, an HTML file or a CSV file. Changing either date rebuilds the project and
 * category lists for that range, keeping whatever was already selected. Preview and both exports
 * share one pipeline: TaskDB.GetPivotTable for the date range, then RestrictList drops rows
 * outside the selected projects and categories, then GroupList merges rows with an equal key and
 * sums their per-day hours. Templates store the settings as a flat array of name/value pairs,
 * which LoadTemplate reads back. The paint handlers share one off-screen bitmap and a set of
 * brushes, created on the first paint and freed in Dispose.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.IO;
using Microsoft.WindowsCE.Forms;
using DateTimePicker = DateTimePickerControl.DateTimePicker;
using DateTimePickerFormat = DateTimePickerControl.DateTimePickerFormat;
using OpenNETCF.Diagnostics;


namespace PocketTimeCard
{
	/// <summary>
	/// Form will display all combinations of creating a generic report
	/// </summary>
	public partial class frmReport : System.Windows.Forms.Form
	{
		#region member objects

		#region controls
        /// <summary>
        /// Soft input panel. tcQuery_SelectedIndexChanged enables it only on the Misc tab (index
        /// 4), and inputPanel1_EnabledChanged resizes the tabs to make room for it.
        /// </summary>
        private Microsoft.WindowsCE.Forms.InputPanel inputPanel1;
        /// <summary>
        /// Loaded once in each constructor, drawn behind the Dates, Filter and Misc pages, and
        /// handed to both list boxes as their background.
        /// </summary>
        private Image backgroundImage;
		/// <summary>
		/// Off-screen buffer the size of the form, created on the first paint by CreateMemoryBitmap
		/// and reused by every page's paint handler. Each handler draws a full frame into it and
		/// then copies it to the page.
		/// </summary>
		private Bitmap m_bmp = null;
		/// <summary>
		/// Drawing surface over m_bmp, created in the same call as the bitmap, so Dispose can free
		/// both after checking only m_bmp.
		/// </summary>
		private Graphics m_graphics = null;
		/// <summary>
		/// These four brushes and the pen are created together by CreateGdiObjects. Dispose frees
		/// all of them when m_brushFrame is non-null.
		/// </summary>
		private SolidBrush m_brushFore = null;
		private SolidBrush m_brushDisabled = null;
		private SolidBrush m_brushFrame = null;
		private Pen m_penFrame = null;
		// menu
		private System.Windows.Forms.MainMenu mnuMain;
		/// <summary>
		/// Pages are attached in the order Dates, Projects, Categories, Filter, Misc. The input
		/// panel handlers test SelectedIndex against 4, so they depend on Misc staying last.
		/// </summary>
		private System.Windows.Forms.TabControl tcQuery;
		// Dates
		private System.Windows.Forms.TabPage tpDates;
		/// <summary>
		/// Each picker's ValueChanged runs dpDate_ValueChanged, which reloads both lists for the
		/// new range.
		/// </summary>
		private DateTimePicker dpBeginDate;
		private DateTimePicker dpEndDate;
		// Categories
		private System.Windows.Forms.TabPage tpCategories;
		private System.Windows.Forms.Label lblCategories;
		private System.Windows.Forms.CheckBox chkAllCategories;
		/// <summary>
		/// Filled by dpDate_ValueChanged and LoadTemplate. Its Selected() strings filter the pivot
		/// rows in RestrictList and are written into saved templates.
		/// </summary>
		private CustomMultiSelectListBox lstCategories;
		// Projects
		private System.Windows.Forms.TabPage tpProjects;
		private System.Windows.Forms.Label lblProjects;
		private System.Windows.Forms.CheckBox chkAllProjects;
		private CustomMultiSelectListBox lstProjects;
		// Filter
		private System.Windows.Forms.TabPage tpFilter;
		/// <summary>
		/// The Text is compared literally with "None", "Description", "Project" and "Category" in
		/// vpGroupBy_SelectedIndexChanged, in GroupList and in templates. Renaming an item would
		/// break all three.
		/// </summary>
		private System.Windows.Forms.ComboBox vpGroupBy;
		private System.Windows.Forms.CheckBox chkDescriptions;
		private System.Windows.Forms.CheckBox chkProjects;
		private System.Windows.Forms.CheckBox chkCategories;
        private System.Windows.Forms.CheckBox chkNotes;
        /// <summary>
        /// The two radio buttons share tpFilter as their container, so checking one clears the
        /// other. Elapsed is the default, and every grouping forces it back on.
        /// </summary>
        private System.Windows.Forms.RadioButton radioElapsedTime;
        private System.Windows.Forms.RadioButton radioActualTime;

		// Miscellaneous
		private System.Windows.Forms.TabPage tpMisc;
		private System.Windows.Forms.TextBox txtTitle;
		private System.Windows.Forms.TextBox txtSubTitle;
		private System.Windows.Forms.TextBox txtFooter;
		#endregion
		#region menu items
		private System.Windows.Forms.MenuItem mnuFile;
		private System.Windows.Forms.MenuItem mnuCSV;
		private System.Windows.Forms.MenuItem mnuHTML;
		private System.Windows.Forms.MenuItem mnuPreview;
		private System.Windows.Forms.MenuItem mnuTemplate;
		private System.Windows.Forms.MenuItem mnuSaveTemplate;
		private System.Windows.Forms.MenuItem mnuOpenTemplate;
		private System.Windows.Forms.MenuItem mnuDeleteTemplate;
        private System.Windows.Forms.MenuItem mnuHelp;
		#endregion

        /// <summary>
        /// Set to true while the open and save template dialogs are up, so
        /// inputPanel1_EnabledChanged returns at once instead of resizing the tabs.
        /// </summary>
        bool m_bSkipSIP = false;
		#endregion
		#region original construction
		/// <summary>
		/// Default range is the last seven days, ending today.
		/// </summary>
		public frmReport()
		{
            WaitCursor.Show(true);

			this.BackColor = SystemColors.Control;

            // load background images
            backgroundImage = new Bitmap(Global.LoadImage("ReportBackground.JPG"));

            // Must run before the sizing lines below, which use the controls it creates.
            // InitializeComponent is empty.
            InitializeComponentOptimized();
			InitializeComponent();

            // Stretches the tab control to the full form height. Each list gets the page height
            // less the 24 px header row that holds its label and Select All box.
            tcQuery.Height = this.Height;
            lstProjects.Height = tpProjects.Height - 24;
            lstCategories.Height = tpCategories.Height - 24;
            // Starts with the panel off, because the Dates tab is shown first.
            inputPanel1.Enabled = false;

            // default values
            dpBeginDate.Value = System.DateTime.Today;
            // Six days back, so both ends count. If today is the 10th, the begin date is the 4th,
            // giving seven days.
            dpBeginDate.Value = dpBeginDate.Value.AddDays(-6);
            dpEndDate.Value = System.DateTime.Today;
            
            WaitCursor.Show(false);
		}
		#endregion
		#region reloading constructor for selecting a different report
		/// <summary>
		/// Builds the same form as the default constructor, then applies the stored template with
		/// the given name.
		/// </summary>
		public frmReport( string sTemplateName )
		{
            WaitCursor.Show(true);

            this.BackColor = SystemColors.Control;

            // load background images
            backgroundImage = new Bitmap(Global.LoadImage("ReportBackground.JPG"));

			InitializeComponentOptimized();
			InitializeComponent();

            tcQuery.Height = this.Height;
            lstProjects.Height = tpProjects.Height - 24;
            lstCategories.Height = tpCategories.Height - 24;
            inputPanel1.Enabled = false;

			// default values
			dpBeginDate.Value = System.DateTime.Today;
			// Same seven-day default as the parameterless constructor. The template below does not
			// store dates, so this range stays.
			dpBeginDate.Value = dpBeginDate.Value.AddDays(-6);
			dpEndDate.Value = System.DateTime.Today;
			// load the template
			ArrayList arTemplate = TaskDB.GetReportTemplate( sTemplateName );
			// LoadTemplate clears both lists and rebuilds them from the template, so whatever the
			// date defaults put in them is replaced.
			LoadTemplate( arTemplate );

            WaitCursor.Show(false);
		}
		#endregion
		#region dispose
		/// <summary>
		/// The bitmap pair and the brush set are each created as a group. Checking one member of
		/// each group covers its partners.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
			// What the first paint made; the background goes with the two lists that hold it.
			if ( m_bmp != null )
			{
				m_bmp.Dispose();
				m_graphics.Dispose();
			}
			if ( m_brushFrame != null )
			{
				m_brushFrame.Dispose();
				m_penFrame.Dispose();
				m_brushFore.Dispose();
				m_brushDisabled.Dispose();
			}
		}
		#endregion

		#region InitializeComponentOptimized
		/// <summary>
		/// Builds every control in code and attaches each by setting Parent. The pixel positions
		/// must stay in step with the captions the paint handlers draw: for example, "Begin Date:"
		/// at y 59 sits beside the picker at y 56, and each Filter caption shares its checkbox's y.
		/// Moving a control means moving its painted caption too.
		/// </summary>
		private void InitializeComponentOptimized()
		{
			#region Main Control
			this.tcQuery = new System.Windows.Forms.TabControl();
			// define control
			this.tcQuery.SelectedIndex = 0;
            // Uses the form's size at this point. The constructors reset the height after
            // construction, and inputPanel1_EnabledChanged changes it later.
            this.tcQuery.Size = new System.Drawing.Size(this.Width, this.Height);
			this.tcQuery.SelectedIndexChanged += new System.EventHandler(this.tcQuery_SelectedIndexChanged);
			// add to form
			this.tcQuery.Parent = this;
			#endregion

			#region Dates
			this.tpDates = new System.Windows.Forms.TabPage();
			// define control
			this.tpDates.Location = new System.Drawing.Point(4, 4);
			this.tpDates.Size = new System.Drawing.Size(232, 214);
			this.tpDates.Text = "Dates";
			this.tpDates.Paint += new PaintEventHandler(tpDates_Paint);
			// A tap on the Dates page closes any open calendar dropdown.
			this.tpDates.MouseDown += new MouseEventHandler(this.HidePopup);
			// add to control
			this.tpDates.Parent = tcQuery;
			#region Begin Date
			this.dpBeginDate = new DateTimePicker();
			this.dpBeginDate.Location = new Point( 80,56 );
			this.dpBeginDate.Size = new Size( 100,20 );
			this.dpBeginDate.Font = new Font( "Tahoma",9.75F,FontStyle.Regular );
			this.dpBeginDate.Format = DateTimePickerFormat.Short;
			this.dpBeginDate.ValueChanged += new EventHandler(dpDate_ValueChanged);
			// add to control
			this.dpBeginDate.Parent = tpDates;
			#endregion
			#region End Date
			this.dpEndDate = new DateTimePicker();
			this.dpEndDate.Location = new Point( 80,105 );
			this.dpEndDate.Size = new Size( 100,20 );
			this.dpEndDate.Font = new Font( "Tahoma",9.75F,FontStyle.Regular );
			this.dpEndDate.Format = DateTimePickerFormat.Short;
			this.dpEndDate.ValueChanged += new EventHandler(dpDate_ValueChanged);
			// add to control
			this.dpEndDate.Parent = tpDates;
			#endregion
			#endregion

			#region Project Selection
			this.tpProjects = new System.Windows.Forms.TabPage();
			// define control
			this.tpProjects.Location = new System.Drawing.Point(4, 4);
			this.tpProjects.Size = new System.Drawing.Size(232, 214);
			this.tpProjects.Text = "Projects";
			this.tpProjects.BackColor = SystemColors.Control;
			// The Projects and Categories pages paint nothing themselves: tpPaint only closes the
			// date popups, and the list box draws the background.
			this.tpProjects.Paint += new PaintEventHandler(tpPaint);
			// add to control
			this.tpProjects.Parent = tcQuery;
			#region label
			this.lblProjects = new System.Windows.Forms.Label();
			this.lblProjects.Location = new System.Drawing.Point(4, 4);
			this.lblProjects.Size = new System.Drawing.Size(140, 17);
			this.lblProjects.Font = new Font( "Tahoma",9.75F,FontStyle.Bold );
			this.lblProjects.Text = "Projects to Report:";
			// add to control
			this.lblProjects.Parent = tpProjects;
			#endregion
			#region check all
			this.chkAllProjects = new System.Windows.Forms.CheckBox();
			this.chkAllProjects.Location = new System.Drawing.Point(166, 4);
			this.chkAllProjects.Size = new System.Drawing.Size(120, 17);
			this.chkAllProjects.Font = new Font( "Tahoma",9.75F,FontStyle.Bold );
			this.chkAllProjects.Text = "Select All";
			this.chkAllProjects.Click += new System.EventHandler(this.chkAllProjects_Click);
			// add to control
			this.chkAllProjects.Parent = tpProjects;
			#endregion
			#region list box
			// Sits below the 24 px header row. The list receives backgroundImage so it can draw
			// behind its items.
			this.lstProjects = new CustomMultiSelectListBox(backgroundImage);
			this.lstProjects.Location = new Point(0, 24);
			this.lstProjects.Size = new Size(this.Width, tcQuery.Height - 24);
			// Any manual change to the selection clears Select All (see
			// lstProjects_SelectedItemChanged).
			this.lstProjects.SelectedItemChanged += new EventHandler(lstProjects_SelectedItemChanged);
			// add to control
			this.lstProjects.Parent = tpProjects;
			#endregion
			#endregion

			#region Category Selection
			this.tpCategories = new System.Windows.Forms.TabPage();
			// define control
			this.tpCategories.Location = new System.Drawing.Point(4, 4);
			this.tpCategories.Size = new System.Drawing.Size(232, 214);
			this.tpCategories.Text = "Categories";
			this.tpCategories.BackColor = SystemColors.Control;
			this.tpCategories.Paint += new PaintEventHandler(tpPaint);
			// add to control
			this.tpCategories.Parent = tcQuery;
			#region label
			this.lblCategories = new System.Windows.Forms.Label();
			this.lblCategories.Location = new System.Drawing.Point(4, 4);
			this.lblCategories.Size = new System.Drawing.Size(160, 17);
			this.lblCategories.Font = new Font( "Tahoma",9.75F,FontStyle.Bold );
			this.lblCategories.Text = "Categories to Report:";
			// add to control
			this.lblCategories.Parent = tpCategories;
			#endregion
			#region check all
			this.chkAllCategories = new System.Windows.Forms.CheckBox();
			this.chkAllCategories.Location = new System.Drawing.Point(166, 4);
			this.chkAllCategories.Size = new System.Drawing.Size(120, 17);
			this.chkAllCategories.Font = new Font( "Tahoma",9.75F,FontStyle.Bold );
			this.chkAllCategories.Text = "Select All";
			this.chkAllCategories.Click += new System.EventHandler(this.chkAllCategories_Click);
			// add to control
			this.chkAllCategories.Parent = tpCategories;
			#endregion
			#region list box
			this.lstCategories = new CustomMultiSelectListBox(backgroundImage);
			this.lstCategories.Location = new Point(0, 24);
			this.lstCategories.Size = new Size(this.Width, this.tcQuery.Height - 24);
			this.lstCategories.SelectedItemChanged += new EventHandler(lstCategories_SelectedItemChanged);
			// add to control
			this.lstCategories.Parent = tpCategories;
			#endregion
			#endregion

			#region Filter
			this.tpFilter = new System.Windows.Forms.TabPage();
			// define control
			this.tpFilter.Location = new System.Drawing.Point(4, 4);
			this.tpFilter.Size = new System.Drawing.Size(232, 214);
			this.tpFilter.Text = "Filter";
			this.tpFilter.Paint += new PaintEventHandler(tpFilter_Paint);
			// add to control
			this.tpFilter.Parent = tcQuery;
			#region combo box
			// Items are added in this order; code elsewhere matches them by text, not by index.
			this.vpGroupBy = new ComboBox();
			this.vpGroupBy.Items.Add("None");
			this.vpGroupBy.Items.Add("Description");
			this.vpGroupBy.Items.Add("Project");
			this.vpGroupBy.Items.Add("Category");
			this.vpGroupBy.Font = new Font( "Tahoma",9.75F,FontStyle.Regular );
			this.vpGroupBy.Location = new Point( 84,22 );
			this.vpGroupBy.Size = new Size( 100,20 );
			// Enables or disables the field checkboxes to fit the chosen grouping.
			this.vpGroupBy.SelectedIndexChanged += new EventHandler(vpGroupBy_SelectedIndexChanged);
			// add to control
			this.vpGroupBy.Parent = tpFilter;
			#endregion
			#region description
			this.chkDescriptions = new CheckBox();
			// define control
			this.chkDescriptions.Location = new System.Drawing.Point( 50,72 );
			this.chkDescriptions.Size = new System.Drawing.Size( 16,15 );
			// add to control
			this.chkDescriptions.Parent = tpFilter;
			#endregion
			#region project
			this.chkProjects = new CheckBox();
			// define control
			this.chkProjects.Location = new System.Drawing.Point( 50,96 );
			this.chkProjects.Size = new System.Drawing.Size( 16,15 );
			// add to control
			this.chkProjects.Parent = tpFilter;
			#endregion
			#region category
			this.chkCategories = new CheckBox();
			// define control
			this.chkCategories.Location = new System.Drawing.Point( 50,120 );
			this.chkCategories.Size = new System.Drawing.Size( 16,15 );
			// add to control
			this.chkCategories.Parent = tpFilter;
			#endregion
			#region notes
			this.chkNotes = new CheckBox();
			// define control
            this.chkNotes.Location = new System.Drawing.Point(50, 144);
            this.chkNotes.Size = new System.Drawing.Size(16, 15);
			// add to control
			this.chkNotes.Parent = tpFilter;
			#endregion
			#region elapsed time
            this.radioElapsedTime = new RadioButton();
			// define control
            this.radioElapsedTime.Location = new System.Drawing.Point(24, 168);
            this.radioElapsedTime.Size = new System.Drawing.Size(16, 15);
			// add to control
            this.radioElapsedTime.Parent = tpFilter;
            // Set after the radio button is parented to tpFilter, so it starts as the checked
            // member of that group.
            this.radioElapsedTime.Checked = true;
			#endregion
            #region actual time
            this.radioActualTime = new RadioButton();
            // define control
            this.radioActualTime.Location = new System.Drawing.Point(24, 192);
            this.radioActualTime.Size = new System.Drawing.Size(16, 15);
            // add to control
            this.radioActualTime.Parent = tpFilter;
            #endregion
			#endregion

			#region Miscellaneous
			this.tpMisc = new System.Windows.Forms.TabPage();
			// define control
			this.tpMisc.Location = new System.Drawing.Point(4, 4);
			this.tpMisc.Size = new System.Drawing.Size(232, 214);
			this.tpMisc.Text = "Misc";
			this.tpMisc.Paint += new PaintEventHandler(tpMisc_Paint);
			// add to control
			this.tpMisc.Parent = tcQuery;
			#region title
			// Caption "Title:" is painted by tpMisc_Paint at y 52, beside this box at y 48. These
			// text boxes are why the input panel is turned on for the Misc tab.
			this.txtTitle = new TextBox();
			this.txtTitle.Location = new Point(80, 48);
			this.txtTitle.Size = new Size(125,20);
			// add to control
			this.txtTitle.Parent = tpMisc;
			#endregion
			#region subtitle
			this.txtSubTitle = new TextBox();
			this.txtSubTitle.Location = new Point(80, 76);
			this.txtSubTitle.Size = new Size(125,20);
			// add to control
			this.txtSubTitle.Parent = tpMisc;
			#endregion
			#region footer
			this.txtFooter = new TextBox();
			this.txtFooter.Location = new Point(80, 104);
			this.txtFooter.Size = new Size(125,20);
			// add to control
			this.txtFooter.Parent = tpMisc;
			#endregion
			#endregion

			#region Menu
            this.mnuMain = new MainMenu();
			// Each top-level menu's Popup runs mnuHidePopup, so an open date dropdown is closed
			// before a menu opens.
			this.Menu = this.mnuMain;
			// file
			this.mnuFile = new System.Windows.Forms.MenuItem();
			this.mnuFile.Text = "File";
			this.mnuFile.Popup += new EventHandler(this.mnuHidePopup);
			// top level menu
			this.mnuMain.MenuItems.Add( this.mnuFile );
			#region csv
			this.mnuCSV = new System.Windows.Forms.MenuItem();
			this.mnuCSV.Text = "Save Report to CSV File";
			this.mnuCSV.Click += new EventHandler(this.mnuCSV_Click);
			// add to my file
			this.mnuFile.MenuItems.Add( this.mnuCSV );
			#endregion
			#region html
			this.mnuHTML = new System.Windows.Forms.MenuItem();
            this.mnuHTML.Text = "Save Report to HTML file";
			this.mnuHTML.Click += new EventHandler(this.mnuHTML_Click);
			// add to my file
			this.mnuFile.MenuItems.Add( this.mnuHTML );
			#endregion
			#region preview
			// Preview is a top-level item with no children, so its Click builds and shows the
			// report straight away.
			this.mnuPreview = new System.Windows.Forms.MenuItem();
			this.mnuPreview.Text = "Preview";
			this.mnuPreview.Click += new EventHandler(this.mnuPreview_Click);
			this.mnuPreview.Popup += new EventHandler(this.mnuHidePopup);
			// top level menu
			this.mnuMain.MenuItems.Add( this.mnuPreview );
			#endregion
			#region template
			this.mnuTemplate = new System.Windows.Forms.MenuItem();
			this.mnuTemplate.Text = "Template";
			this.mnuTemplate.Popup += new EventHandler(this.mnuHidePopup);
			// top level menu
			this.mnuMain.MenuItems.Add( this.mnuTemplate );
			#region save template
			this.mnuSaveTemplate = new System.Windows.Forms.MenuItem();
			this.mnuSaveTemplate.Text = "Save Settings as Template";
			this.mnuSaveTemplate.Click += new EventHandler(this.mnuSaveTemplate_Click);
			// add to my file
			this.mnuTemplate.MenuItems.Add( this.mnuSaveTemplate );
			#endregion
			#region open template
			this.mnuOpenTemplate = new System.Windows.Forms.MenuItem();
			this.mnuOpenTemplate.Text = "Open Existing Template";
			this.mnuOpenTemplate.Click += new EventHandler(this.mnuOpenTemplate_Click);
			// add to my file
			this.mnuTemplate.MenuItems.Add( this.mnuOpenTemplate );
			#endregion
			#region delete template
			this.mnuDeleteTemplate = new System.Windows.Forms.MenuItem();
			this.mnuDeleteTemplate.Text = "Delete Existing Template";
			this.mnuDeleteTemplate.Click += new EventHandler(this.mnuDeleteTemplate_Click);
			// add to my file
			this.mnuTemplate.MenuItems.Add( this.mnuDeleteTemplate );
			#endregion
			#endregion
            #region help
            this.mnuHelp = new System.Windows.Forms.MenuItem();
            this.mnuHelp.Text = "Help";
            this.mnuHelp.Click += new EventHandler(this.mnuHelp_Click);
            // add to top level menu
            this.mnuMain.MenuItems.Add(this.mnuHelp);
            #endregion
			#endregion

            #region InputPanel
            this.inputPanel1 = new Microsoft.WindowsCE.Forms.InputPanel();
            // Handler resizes the tab control whenever the panel is turned on or off.
            this.inputPanel1.EnabledChanged +=new EventHandler(inputPanel1_EnabledChanged);
            #endregion
			// Menu handlers blank this title while a modal dialog is open and then restore it from
			// the same constant.
			this.Text = Global.Const.AppName;
		}
		#endregion

		#region InitializeComponent
		private void InitializeComponent()
		{
		}
		#endregion

		#region control events
		/// <summary>
		/// Draws the background and both date captions into the shared buffer, then copies the
		/// buffer to the page in one call to avoid flicker.
		/// </summary>
		private void tpDates_Paint( object sender,PaintEventArgs e )
		{
			CreateGdiObjects();
			CreateMemoryBitmap();

			// draw background - inaspect to aspect ratio
            m_graphics.DrawImage(backgroundImage, tpDates.ClientRectangle, tpDates.ClientRectangle, GraphicsUnit.Pixel);

			// draw labels
			m_graphics.DrawString( "Begin Date:",new Font( "Tahoma",9.75F,FontStyle.Regular ),m_brushFrame,8,59 );
			// Both captions are drawn 3 px below their pickers' tops (56 and 105) so the text
			// lines up with the picker text.
			m_graphics.DrawString( "End Date:",new Font( "Tahoma",9.75F,FontStyle.Regular ),m_brushFrame,8,108 );

			// create the buffer
			e.Graphics.DrawImage( m_bmp,0,0 );
		}

		/// <summary>
		/// Closes date popups first, because this page holds none of the pickers. It then draws the
		/// background, the Group By caption, the field captions and frames around the radio
		/// buttons.
		/// </summary>
		private void tpFilter_Paint( object sender,System.Windows.Forms.PaintEventArgs e )
		{
			HidePopup( null,null );
			CreateGdiObjects();
            CreateMemoryBitmap();

            // draw background - normal - size matches control
            m_graphics.DrawImage(
                backgroundImage,
                tpDates.ClientRectangle,
                new Rectangle(tpDates.Left, tpDates.Top, tpDates.Width, tpDates.Height),
                GraphicsUnit.Pixel);

			// draw labels
			m_graphics.DrawString(
				"Group By:",
				new Font( "Tahoma",9.75F,FontStyle.Regular ),
				m_brushFrame,
				24,
				24 );
			// Heading for the field checkboxes that follow at y 72, 96, 120 and 144.
			m_graphics.DrawString(
				"Select Fields to Display on Report",
				new Font( "Tahoma",9.75F,FontStyle.Bold ),
				m_brushFrame,
				24,
				48 );
			m_graphics.DrawString(
				"Description",
				new Font( "Tahoma",9.75F,FontStyle.Regular ),
				m_brushFrame,
				70,
				72 );
			m_graphics.DrawString(
				"Project",
				new Font( "Tahoma",9.75F,FontStyle.Regular ),
				m_brushFrame,
				70,
				96 );
			m_graphics.DrawString(
				"Category",
				new Font( "Tahoma",9.75F,FontStyle.Regular ),
				m_brushFrame,
				70,
				120 );
			m_graphics.DrawString(
				"Notes",
				new Font( "Tahoma",9.75F,FontStyle.Regular ),
				m_brushFrame,
				70,
				144 );
			m_graphics.DrawString(
				"Use Elapsed Times",
				new Font( "Tahoma",9.75F,FontStyle.Regular ),
				m_brushFrame,
				45,
				168 );
			// Frame drawn 1 px up and left of the radio button, at the button's own size.
			m_graphics.DrawRectangle(
				m_penFrame,
				new Rectangle(
					radioElapsedTime.Left - 1,
					radioElapsedTime.Top - 1,
					radioElapsedTime.Width,
					radioElapsedTime.Height ) );
            m_graphics.DrawString(
                "Use Actual Times",
                new Font("Tahoma", 9.75F, FontStyle.Regular),
                m_brushFrame,
                45,
                192);
            m_graphics.DrawRectangle(
                m_penFrame,
                new Rectangle(
                    radioActualTime.Left - 1,
                    radioActualTime.Top - 1,
                    radioActualTime.Width,
                    radioActualTime.Height));

			// create the buffer
			e.Graphics.DrawImage( m_bmp,0,0 );
		}

		/// <summary>
		/// Same buffered pattern as the other pages: background, then the three captions placed 4
		/// px below their text boxes (48, 76, 104).
		/// </summary>
		private void tpMisc_Paint( object sender,PaintEventArgs e )
		{
			HidePopup( null,null );
			CreateGdiObjects();
            CreateMemoryBitmap();

            // draw background - normal - size matches control
            m_graphics.DrawImage(
                backgroundImage,
                tpDates.ClientRectangle,
                new Rectangle(tpMisc.Left, tpMisc.Top, tpMisc.Width, tpMisc.Height),
                GraphicsUnit.Pixel);

			// draw labels
			m_graphics.DrawString( "Title:",new Font( "Tahoma",9.75F,FontStyle.Regular ),m_brushFrame,24,52 );
			m_graphics.DrawString( "Sub Title:",new Font( "Tahoma",9.75F,FontStyle.Regular ),m_brushFrame,24,80 );
			m_graphics.DrawString( "Footer:",new Font( "Tahoma",9.75F,FontStyle.Regular ),m_brushFrame,24,108 );

			// create the buffer
			e.Graphics.DrawImage( m_bmp,0,0 );

		}

		/// <summary>
		/// Each object is created only while its field is null, so later paints reuse them. The
		/// form owns them until Dispose.
		/// </summary>
		private void CreateGdiObjects()
		{
			if ( m_brushFrame == null )
			{
				m_brushFrame = new SolidBrush( SystemColors.WindowFrame );
			}
			if ( m_penFrame == null )
			{
				m_penFrame = new Pen( Color.Black );
			}
			if ( m_brushFore == null )
			{
				m_brushFore = new SolidBrush( Color.White );
			}
			if ( m_brushDisabled == null )
			{
				m_brushDisabled = new SolidBrush( SystemColors.GrayText );
			}
		}

		/// <summary>
		/// Sized to the form when first created and never rebuilt, so every page paint draws into
		/// the same form-sized bitmap at 0,0.
		/// </summary>
		private void CreateMemoryBitmap()
		{
			if ( m_bmp == null )
			{
				m_bmp = new Bitmap( this.Width,this.Height );
				m_graphics = Graphics.FromImage( m_bmp );
			}
		}

		/// <summary>
		/// Rebuilds both lists for the current range. Items selected before the change go in first,
		/// still selected, even if no longer active in the range. Then each active item not already
		/// present is appended unselected. Example: with A selected and A, B active, the list
		/// becomes A (selected), B. Returns early while either date is DateTime.MinValue.
		/// </summary>
		private void dpDate_ValueChanged( object sender,System.EventArgs e )
		{
			bool bInList = false;
			if( dpBeginDate.Value == DateTime.MinValue ||
				dpEndDate.Value == DateTime.MinValue )
			{
				return;
			}
            WaitCursor.Show(true);

			// preserve selections - categories
			ArrayList col = lstCategories.Selected();
			// clear all
			lstCategories.ClearList();
			// add categories from before
			int i;
			for( i=0; i<col.Count; i++ )
			{
				CustomMultiSelectListItem listItem = new CustomMultiSelectListItem(col[i].ToString());
				listItem.Selected = true;
				lstCategories.AddItem(listItem);
			}
			// get list of active categories
			ArrayList arActive = TaskDB.GetActiveCategories( dpBeginDate.Value,dpEndDate.Value );
			// add all other categories
			for (int j=0; j<arActive.Count; j++)
			{
				bInList = false;
				// The !bInList condition stops the scan at the first match. Names are compared as
				// strings.
				for (i=0; i<col.Count && !bInList; i++)
				{
					if(arActive[j].ToString() == col[i].ToString())
					{
						bInList=true;
					}
				}
				if (!bInList)
				{
					CustomMultiSelectListItem listItem = new CustomMultiSelectListItem(arActive[j].ToString());
					lstCategories.AddItem(listItem);
				}
			}
			// update the all check box
			if( chkAllCategories.CheckState == CheckState.Checked)
			{
				lstCategories.SelectAll( chkAllCategories.Checked );
			}

			// preserve selections - projects
			col.Clear();
			col = lstProjects.Selected();
			// clear all
			lstProjects.ClearList();
			// add projects from before
			for( i=0; i<col.Count; i++ )
			{
				CustomMultiSelectListItem listItem = new CustomMultiSelectListItem(col[i].ToString());
				listItem.Selected = true;
				lstProjects.AddItem(listItem);
			}
			// get list of active projects
			arActive.Clear();
			arActive = TaskDB.GetActiveProjects( dpBeginDate.Value,dpEndDate.Value );
			// add all other projects
			for(int j=0; j < arActive.Count; j++)
			{
				bInList = false;
				for( i=0; i<col.Count && !bInList; i++ )
				{
					if(arActive[j].ToString() == col[i].ToString())
					{
						bInList=true;
					}
				}
				if (!bInList)
				{
					CustomMultiSelectListItem listItem = new CustomMultiSelectListItem(arActive[j].ToString());
					lstProjects.AddItem(listItem);
				}
			}
			// update the all check box
			if( chkAllProjects.CheckState == CheckState.Checked)
			{
				lstProjects.SelectAll( chkAllProjects.Checked );
			}

			// Redraws the form at once, before the wait cursor is removed.
			Invalidate();
			Update();
            WaitCursor.Show(false);
		}

		/// <summary>
		/// Calls the form's base OnClick, then passes the box's new state to SelectAll, so
		/// unchecking calls SelectAll(false).
		/// </summary>
		private void chkAllCategories_Click( object sender,System.EventArgs e )
		{
			// conventional stuff
			base.OnClick( e );
			// select all categories
			lstCategories.SelectAll( chkAllCategories.Checked );
		}

		/// <summary>
		/// RestrictList skips filtering only when both Select All boxes are checked. Clearing the
		/// box on any manual change keeps that shortcut from ignoring the user's picks.
		/// </summary>
		private void lstCategories_SelectedItemChanged( object sender,System.EventArgs e )
		{
			// unclick the 'Select All'
			chkAllCategories.CheckState = CheckState.Unchecked;
		}

		private void chkAllProjects_Click( object sender,System.EventArgs e )
		{
			// conventional stuff
			base.OnClick( e );
			// select all projects
			lstProjects.SelectAll( chkAllProjects.Checked );
		}

		private void lstProjects_SelectedItemChanged( object sender,System.EventArgs e )
		{
			// unclick the 'Select All'
			chkAllProjects.CheckState = CheckState.Unchecked;
		}

        /// <summary>
        /// Does nothing while m_bSkipSIP is set. On tabs 0 to 3 it forces the panel off and
        /// restores full height. On Misc it shrinks the tab control to VisibleDesktop height while
        /// the panel is up, so the text boxes stay visible, and restores full height when it goes
        /// down.
        /// </summary>
        private void inputPanel1_EnabledChanged(object sender, EventArgs e)
        {
            if (m_bSkipSIP)
               return;
            // This code was added due to random crashing that occurred to launching the sip, I just
            // didn't want the app to crash, this will catch the error gracefully.
            try
            {
                //make sure have only selected the first 4 tabs. They do  not need any focus
                if (tcQuery.SelectedIndex < 4)
                {

                    inputPanel1.Enabled = false;
                    tcQuery.Height = this.Height;

                    tpDates.Height = tcQuery.Height;
                    tpProjects.Height = tcQuery.Height;
                    tpCategories.Height = tcQuery.Height;
                    tpFilter.Height = tcQuery.Height;
                }
                else
                {   // make sure things aren't null
                    if (inputPanel1 != null && tcQuery != null && lstCategories != null && lstProjects != null)
                    {
                        //Set the size of the control accordingly, to allow for adequate viewing
                        if (inputPanel1.Enabled)
                        {
                            tcQuery.Height = this.inputPanel1.VisibleDesktop.Height;
                            this.tpDates.Height = tcQuery.Height;
                            this.tpProjects.Height = tcQuery.Height;
                            this.tpCategories.Height = tcQuery.Height;
                            this.tpFilter.Height = tcQuery.Height;
                        }
                        else
                        {
                            this.tcQuery.Height = this.Height;
                            this.tpDates.Height = tcQuery.Height;
                            this.tpProjects.Height = tcQuery.Height;
                            this.tpCategories.Height = tcQuery.Height;
                            this.tpFilter.Height = tcQuery.Height;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Index 4 is the Misc tab, the only one with text boxes.
        /// </summary>
        private void tcQuery_SelectedIndexChanged(object sender, EventArgs e)
        {   //Show the SIP only for the last tab
            if (tcQuery.SelectedIndex == 4)
            {
                inputPanel1.Enabled = true;
            }
            else
            {
                inputPanel1.Enabled = false;
            }
        }

        /// <summary>
        /// Grouping by a field leaves only that field's checkbox enabled. The others and Notes are
        /// unchecked and disabled, and the time option is forced to elapsed with actual disabled.
        /// Choosing "None" re-enables every control but does not re-check any. Text that matches no
        /// case changes nothing.
        /// </summary>
        private void vpGroupBy_SelectedIndexChanged( object sender,System.EventArgs e )
		{
			switch( vpGroupBy.Text )
			{
				case "None":
					chkProjects.Enabled = true;
					chkCategories.Enabled = true;
					chkDescriptions.Enabled = true;
					chkNotes.Enabled = true;
					radioActualTime.Enabled = true;
					break;
				case "Description":
					chkProjects.CheckState = CheckState.Unchecked;
					chkProjects.Enabled = false;
					chkCategories.CheckState = CheckState.Unchecked;
					chkCategories.Enabled = false;
					chkDescriptions.Enabled = true;
					chkNotes.CheckState = CheckState.Unchecked;
					chkNotes.Enabled = false;
					radioElapsedTime.Checked = true;
					radioActualTime.Enabled = false;
					break;
				case "Project":
					chkDescriptions.CheckState = CheckState.Unchecked;
					chkDescriptions.Enabled = false;
					chkCategories.CheckState = CheckState.Unchecked;
					chkCategories.Enabled = false;
					chkProjects.Enabled = true;
					chkNotes.CheckState = CheckState.Unchecked;
					chkNotes.Enabled = false;
					radioElapsedTime.Checked = true;
					radioActualTime.Enabled = false;
					break;
				case "Category":
					chkDescriptions.CheckState = CheckState.Unchecked;
					chkDescriptions.Enabled = false;
					chkProjects.CheckState = CheckState.Unchecked;
					chkProjects.Enabled = false;
					chkCategories.Enabled = true;
					chkNotes.CheckState = CheckState.Unchecked;
					chkNotes.Enabled = false;
					radioElapsedTime.Checked = true;
					radioActualTime.Enabled = false;
					break;
			}
		}
		#endregion
		#region ArrayList manipulation
		/// <summary>
		/// Removes rows in place unless the row's s[1] is among the selected projects and its s[2]
		/// among the selected categories. Example: with projects {P1} and categories {C1, C2}, a
		/// row with P1, C2 is kept and one with P2, C1 is removed. If nothing is selected in a
		/// list, every row is removed. Returns unchanged only when both Select All boxes are
		/// checked.
		/// </summary>
		private void RestrictList( ref ArrayList ar )
		{
			// restrict the list to rows only chosen in categories and projects
			bool bInList = false;
			string sCheck = string.Empty;

			if( chkAllProjects.CheckState == CheckState.Checked &&
				chkAllCategories.CheckState == CheckState.Checked)
			{
				// return with no change
				return;
			}
			// grab all chosen projects and categories
			ArrayList arProjects = lstProjects.Selected();
			ArrayList arCategories = lstCategories.Selected();

			// check each timecard in the little report
			int i = 0;
			while( i<ar.Count )
			{
				// Each pivot row must be a string[]; any other element makes this cast throw.
				string [] s = (string[]) ar[i];
				// does this timecard have the right project
				bInList = false;
				for( int j=0;j < arProjects.Count && !bInList; j++ )
				{
					sCheck = (string) arProjects[j];
					if( sCheck == s[1] )
					{
						bInList = true;
						break;
					}
				}
				// if in the project list check category
				if( bInList )
				{
					// does this timecard have the right category
					bInList = false;
					for( int j=0;j < arCategories.Count && !bInList; j++ )
					{
						sCheck = (string) arCategories[j];
						if( sCheck == s[2] )
						{
							bInList = true;
							break;
						}
					}
				}
				// i advances only for a kept row, because RemoveAt shifts the next row into
				// position i.
				if( bInList )
				{
					i++;
				}
				else
				{
					ar.RemoveAt( i );
				}
			}
		}

		/// <summary>
		/// Merges rows that share the group column (0 Description, 1 Project, 2 Category). For each
		/// row, later rows with the same key are folded into it and removed. Only the per-day hour
		/// columns are combined; other columns keep the first row's values.
		/// </summary>
		private void GroupList( ref ArrayList ar )
		{
			int index = 0;
			string sCheck = string.Empty;

			if( vpGroupBy.Text == "None" )
			{
				return;
			}
			if( vpGroupBy.Text == "Description" )
			{
				index = 0;
			}
			else if( vpGroupBy.Text == "Project" )
			{
				index = 1;
			}
			else if( vpGroupBy.Text == "Category" )
			{
				index = 2;
			}
			else
			{
				return;
			}

			// Uses .Date on both ends, so the time of day does not change the day count.
			TimeSpan ts = dpEndDate.Value.Date - dpBeginDate.Value.Date;
			// There is one slot per day with both ends included, so a begin date six days before
			// the end gives 6 + 1 = 7 slots. A begin after the end gives none.
			int iArrayLength = Math.Max(int.Parse(ts.TotalDays.ToString()) + 1, 0);
			// Scratch totals, one per day, zeroed before each merge.
			float [] timeUsed = new float[iArrayLength ];

			// for each row in ar getting rid of same from further down in the list
			for( int i=0; i<ar.Count; i++ )
			{
				string [] s = (string[]) ar[i];
				//find a match
				sCheck = s[index];
				for( int j=i+1; j<ar.Count; j++ )
				{
					string [] c = (string[]) ar[j];
					if(sCheck == c[index])
					{		
						// zero out the above array
						for( int a=0;a<iArrayLength;a++ )
						{
							timeUsed[a] = 0.00f;
						}
						// Day a's hours sit at column 4 + 11a: day 0 at 4, day 1 at 15, day 2 at
						// 26. A day is skipped when either cell is "Active" or the later row's
						// cell is empty.
						for( int a=0; a<iArrayLength; a++ )
						{
							// this code has to be changed if the total header line is edited
							if (s[4+(a*11)].ToString() != "Active" && c[4+(a*11)].ToString() != "Active" && c[4+(a*11)].ToString() != string.Empty)
							{
								if (s[4+(a*11)].ToString() == string.Empty)
								{
									// The number is the text before the first space, so a value
									// must look like "1.5 hrs". When the earlier row's cell is
									// empty, the later row's value is taken as is.
									timeUsed[a] = (float.Parse(c[4+(a*11)].ToString().Substring(0,c[4+(a*11)].ToString().IndexOf(" "))));
								}
								else
								{
									// Example: "2.5 hrs" plus "1 hrs" gives 3.5, written back
									// below as "3.5 hrs".
									timeUsed[a] = (float.Parse(s[4+(a*11)].ToString().Substring(0,s[4+(a*11)].ToString().IndexOf(" ")))) + (float.Parse(c[4+(a*11)].ToString().Substring(0,c[4+(a*11)].ToString().IndexOf(" "))));
								}
								s[4+(a*11)] = (timeUsed[a].ToString() + " hrs");
							}
						}
						// j-- undoes the loop's increment, so the row that slid into position j is
						// still checked.
						ar.RemoveAt( j );
						j--;
					}
				}
			}
		}

		#endregion

		#region menu events
        /// <summary>
        /// Restricting before grouping means merged totals only include the selected projects and
        /// categories. The HTML is handed to a modal preview form, which is disposed when it
        /// closes.
        /// </summary>
        private void mnuPreview_Click(object sender, EventArgs e)
		{
            WaitCursor.Show(true);

			// grab the pivot table
			ArrayList ar = TaskDB.GetPivotTable( dpBeginDate.Value, dpEndDate.Value );
			RestrictList( ref ar );
			GroupList( ref ar );
			string html = CreateHTML( ar );
            frmReportPreview frmRP = new frmReportPreview(html);

			// new to set title: Modal Doesnt allow blank titles
			this.Text = "";
            frmRP.ShowDialog();
			this.Text = Global.Const.AppName;

            frmRP.Dispose();
            frmRP = null;

            WaitCursor.Show(false);
		}

		private void mnuOpenTemplate_Click( object sender, System.EventArgs e)
		{
            // Suppresses the input panel handler while the template dialog is open.
            m_bSkipSIP = true;

			// spawn frmTemplate
            frmTemplate frmT = new frmTemplate(frmTemplate.Const.OpenTemplate);
            
			// spawn modal
            // new to set title: Modal Doesnt allow blank titles
            this.Text = "";
            frmT.ShowDialog();
            this.Text = Global.Const.AppName;

			// pull back the template selected
            string sName = frmT.SelectedTemplate;
			// An empty name means the dialog was cancelled. The flag is reset before returning.
			if( sName == string.Empty )
			{
				m_bSkipSIP = false;
				frmT.Dispose();
				return;
			}
			ArrayList ar = TaskDB.GetReportTemplate( sName );
			LoadTemplate( ar );

            frmT.Close();
            frmT.Dispose();
            frmT = null;

            // Switches back to the Dates page after loading.
            tpDates.Show();
            dpBeginDate.Value = dpBeginDate.Value; //REMOVES FOCUS!!!!!!!
            this.m_bSkipSIP = false;
		}

		/// <summary>
		/// Each entry is a string[] of [name, value]. The first pass maps names through a shared
		/// Hashtable to a control and sets it; names not in the table, such as "Favorite",
		/// "Category" and "Project", are skipped. A boolean counts as true only for the exact text
		/// "True". The second pass rebuilds both lists from the "Category" and "Project" entries,
		/// all selected, so the lists hold only the saved items.
		/// </summary>
		private void LoadTemplate( ArrayList arSettings )
		{
            // The lookup table is built on the first call and kept in CustomLookup.values for
            // every later call.
            if (CustomLookup.values == null)
            {
                // define a static hash for speed
                Hashtable ht = new Hashtable(20, 0.5F);
                ht.Add("AllCategories", 0);
                ht.Add("AllProjects", 1);
                ht.Add("GroupBy", 2);
                ht.Add("CategoryField", 3);
                ht.Add("DescriptionField", 4);
                ht.Add("ProjectsField", 5);
                ht.Add("NotesField", 6);
                ht.Add("Footer", 7);
                ht.Add("Title", 8);
                ht.Add("SubTitle", 9);
                CustomLookup.values = ht;
            }
			// grab the template
			string [] s = new string[2];
			CustomMultiSelectListItem listItem = null;
			for( int i=0; i<arSettings.Count; i++ )
			{
				s = (string[]) arSettings[i];

				object oIndex = CustomLookup.values[s[0].ToString()];
				if( oIndex == null )
				{
					continue;
				}
				// The table stores boxed ints, so unboxing to int matches the case labels.
				switch( (int) oIndex )
				{
					case 0:  // allcategories
						chkAllCategories.Checked = ( s[1].ToString() == "True" ) ? true : false;
						break;
					case 1: // allprojects
						chkAllProjects.Checked = ( s[1].ToString() == "True" ) ? true : false;
						break;
					case 2: // groupby
						vpGroupBy.Text = s[1].ToString();
						break;
					case 3: // categoryfield
						chkCategories.Checked = ( s[1].ToString() == "True" ) ? true : false;
						break;
					case 4: // descriptionsfield
						chkDescriptions.Checked = ( s[1].ToString() == "True" ) ? true : false;
						break;
					case 5: // projectsfield
						chkProjects.Checked = ( s[1].ToString() == "True" ) ? true : false;
						break;
					case 6: // notesfield
						chkNotes.Checked = ( s[1].ToString() == "True" ) ? true : false;
						break;
					case 7: // footer
						txtFooter.Text = s[1].ToString();
						break;
					case 8: // title
						txtTitle.Text = s[1].ToString();
						break;
                    case 9: // subtitle
                        txtSubTitle.Text = s[1].ToString();
                        break;
				}
			}

			// for category and project foReach single record list not single values
			lstCategories.ClearList();
			lstProjects.ClearList();
			for( int i=0; i<arSettings.Count; i++ )
			{
				s = (string[]) arSettings[i];
				listItem = new CustomMultiSelectListItem(s[1].ToString());
				// Set all items to selected first
				listItem.Selected = true;
				if( s[0].ToString() == "Category" )
				{
					// load the category to the category list
					lstCategories.AddItem( listItem );
				}
				else if( s[0].ToString() == "Project" )
				{
					// load the project to the project list
					lstProjects.AddItem( listItem );
				}
			}

			// the 'Select All' is not packaged with the data
			// check it, if all are checked
			if( chkAllProjects.Checked )
			{
				// Select All is reapplied after the lists are rebuilt, because ClearList and
				// AddItem ran after the checkbox was set.
				lstProjects.SelectAll( true );
			}
			if( chkAllCategories.Checked )
			{
				lstCategories.SelectAll( true );
			}

		}

		/// <summary>
		/// Packs the settings into one string array. s[0] is the template name, followed by
		/// name/value pairs, so each name is at an odd index and its value at the next, even index.
		/// Only selected list items are stored, and LoadTemplate restores them as the entire list.
		/// </summary>
		private void mnuSaveTemplate_Click( object sender,System.EventArgs e )
		{
            m_bSkipSIP = true;

			// spawn frmTemplate
            frmTemplate frmT = new frmTemplate(frmTemplate.Const.SaveTemplate);
			// spawn modal
            // new to set title: Modal Doesnt allow blank titles
            this.Text = "";
            frmT.ShowDialog();
            this.Text = Global.Const.AppName;
			// pull back the template selected
            if (frmT.SelectedTemplate == string.Empty)
			{
				m_bSkipSIP = false;
				frmT.Dispose();
				return;
			}
			// calculate the jagged array position
			int nArSize;
			// this is a 2 d array packaged up as 1d from a 1 dim array  +23 seems to work
			nArSize = 23;
			// The 23 fixed slots are the name plus 11 pairs (Favorite through SubTitle). Each
			// selected category and project adds a pair. Example: 2 categories and 1 project give
			// 23 + 4 + 2 = 29 slots.
			ArrayList col = lstCategories.Selected();
			nArSize += 2 * col.Count;
			ArrayList arProj = lstProjects.Selected();
			nArSize += 2 * arProj.Count;
			string [] s = new string[nArSize];
			// feed the array
			s[0] = frmT.SelectedTemplate;
			s[1] = "Favorite";
            s[2] = (frmT.IsFavorite == true) ? "True" : "False";
			s[3] = "AllCategories";
			s[4] = ( chkAllCategories.Checked == true ) ? "True" : "False";
			s[5] = "AllProjects";
			s[6] = ( chkAllProjects.Checked == true ) ? "True" : "False";
			s[7] = "GroupBy";
			s[8] = vpGroupBy.Text;
			s[9] = "CategoryField";
			s[10] = ( chkCategories.Checked == true ) ? "True" : "False";
			s[11] = "DescriptionField";
			s[12] = ( chkDescriptions.Checked == true ) ? "True" : "False";
			s[13] = "ProjectsField";
			s[14] = ( chkProjects.Checked == true ) ? "True" : "False";
			s[15] = "NotesField";
			s[16] = ( chkNotes.Checked == true ) ? "True" : "False";
			s[17] = "Footer";
			s[18] = txtFooter.Text;
			s[19] = "Title";
			s[20] = txtTitle.Text;
			s[21] = "SubTitle";
			s[22] = txtSubTitle.Text;
			// catagory list - interate through the loop and set up the static fields
			int j=0;
			int i = 23;
			// Categories fill 23 up to 23 + 2 × count. With 2 categories that is 23 to 26, and i
			// ends at 27, where projects start.
			for( ; i<2*col.Count+23; i+=2 )
			{
				s[i] = "Category";
				s[i+1] = ( string ) col[j];
				j++;
			}
			// project list - interate through the loop and set up the static fields.
			j=0;
			// Projects continue from where categories stopped. In the example, the single project
			// takes 27 and 28.
			for( int r=i; r<2*arProj.Count+i; r+=2 )
			{
				s[r] = "Project";
				s[r+1] = ( string ) arProj[j];
				j++;
			}
			// save it
			TaskDB.SaveReportTemplate( s );

            frmT.Close();
            frmT.Dispose();
            frmT = null;
            m_bSkipSIP = false;
		}

		private void mnuDeleteTemplate_Click( object sender, System.EventArgs e)
		{
			// spawn frmTemplate
            frmTemplate frmT = new frmTemplate(frmTemplate.Const.DeleteTemplate);

			// spawn modal
            // new to set title: Modal Doesnt allow blank titles
            this.Text = "";
            frmT.ShowDialog();
            this.Text = Global.Const.AppName;

			// pull back the template selected
            string sName = frmT.SelectedTemplate;
            frmT.Dispose();
            if (sName != string.Empty)
			{
				// Button2 makes No the default answer, so a stray confirm does not delete the
				// template.
				if( MessageBox.Show( "You are about to delete template '" + sName + "'.\r\nAre you sure?",Global.Const.AppName,MessageBoxButtons.YesNo,MessageBoxIcon.Question,MessageBoxDefaultButton.Button2 ) == DialogResult.Yes )
				{
					TaskDB.DeleteReportTemplate( sName );
				}
			}
		}

		/// <summary>
		/// An empty FileName means no file was chosen, and nothing is written. Otherwise any
		/// existing file is deleted, the report is built through the same pipeline as Preview, and
		/// the HTML is written out.
		/// </summary>
		private void mnuHTML_Click( object sender,System.EventArgs e )
		{
			// open the save file dialog
			SaveFileDialog SFD = new SaveFileDialog();
			SFD.Filter = "HTML | .htm";
			SFD.FilterIndex = 1;
			SFD.ShowDialog();
			string sPath = SFD.FileName;
			if( sPath != string.Empty )
			{
				if( File.Exists( sPath ) )
				{
					File.Delete( sPath );
				}
                WaitCursor.Show(true);

				// grab the pivot table
				ArrayList ar = TaskDB.GetPivotTable( dpBeginDate.Value,dpEndDate.Value );
				RestrictList( ref ar );
				GroupList( ref ar );
				string html = CreateHTML( ar );

				// StreamWriter is closed right after the single write, which flushes the text to
				// the file.
				StreamWriter sw = File.CreateText( sPath );
				sw.Write( html );
				sw.Close();
				sw = null;

                WaitCursor.Show(false);

				MessageBox.Show( "Success saving report to '" + SFD.FileName + "'.",Global.Const.AppName,MessageBoxButtons.OK,MessageBoxIcon.Information,MessageBoxDefaultButton.Button1 );
			}
            SFD = null;
		}

		/// <summary>
		/// Same flow as mnuHTML_Click, but the rows go through CreateCSV.
		/// </summary>
		private void mnuCSV_Click( object sender,System.EventArgs e )
		{
			// open the save file dialog
			SaveFileDialog SFD = new SaveFileDialog();
			SFD.Filter = "CSV | .csv";
			SFD.FilterIndex = 1;
			SFD.ShowDialog();
			string sPath = SFD.FileName;
			if( sPath != string.Empty )
			{
				if( File.Exists( sPath ) )
				{
					File.Delete( sPath );
				}
                WaitCursor.Show(true);

				// grab the pivot table
				ArrayList ar = TaskDB.GetPivotTable( dpBeginDate.Value,dpEndDate.Value );
				RestrictList( ref ar );
				GroupList( ref ar );
				string csv = CreateCSV( ar );

				StreamWriter sw = File.CreateText( sPath );
				sw.Write( csv );
				sw.Close();
				sw = null;

                WaitCursor.Show(false);

				MessageBox.Show( "Success saving report to '" + SFD.FileName + "'.",Global.Const.AppName,MessageBoxButtons.OK,MessageBoxIcon.Information,MessageBoxDefaultButton.Button1 );
			}
            SFD = null;
		}
		#endregion
		#region DateTimePicker popup hide
		/// <summary>
		/// A tap on the form outside a page closes both date popups before normal mouse handling.
		/// </summary>
		protected override void OnMouseDown( System.Windows.Forms.MouseEventArgs e )
		{
			dpBeginDate.ShowPopup( false );
			dpEndDate.ShowPopup( false );
			base.OnMouseDown( e );
		}

		/// <summary>
		/// Same action as mnuHidePopup and tpPaint. The separate methods exist to match the
		/// MouseEventHandler, EventHandler and PaintEventHandler signatures. The Filter and Misc
		/// paint handlers call this directly with nulls.
		/// </summary>
		private void HidePopup( object sender,MouseEventArgs e )
		{
			dpBeginDate.ShowPopup( false );
			dpEndDate.ShowPopup( false );
		}

		private void mnuHidePopup( object sender,EventArgs e )
		{
			dpBeginDate.ShowPopup( false );
			dpEndDate.ShowPopup( false );
		}

		private void tpPaint( object sender,PaintEventArgs e )
		{
			 dpBeginDate.ShowPopup( false );
			 dpEndDate.ShowPopup( false );
		}
		#endregion

        #region help
        private void mnuHelp_Click(object sender, System.EventArgs e)
        {
            // Uses the Process class from OpenNETCF.Diagnostics to start peghelp.exe, opening
            // ptc.htm at the create_report anchor.
            Process.Start( "peghelp.exe" , "ptc.htm#create_report" );
        }
        #endregion
    }
}
