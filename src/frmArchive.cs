/*
 * Runs a dialog for archiving or restoring a data file, showing the file path and letting the user
 * adjust a begin and end date. The constructor takes the mode, path and starting dates, and
 * InitializeComponentOptimized seeds the two date pickers with those dates and names the action
 * item Archive or Restore. The action item and Cancel both just close the form; the caller checks
 * m_bCancel and then reads BeginDate and EndDate, which come straight from the pickers so they
 * reflect the user's edits.
 */
namespace PocketTimeCard
{
	using System;
	using System.Drawing;
	using System.Diagnostics;
	using System.Drawing.Imaging;
	using System.Windows.Forms;
	using Microsoft.WindowsCE.Forms;
	using DateTimePicker = DateTimePickerControl.DateTimePicker;
	using DateTimePickerFormat = DateTimePickerControl.DateTimePickerFormat;

	/// <summary>
	/// Summary description for frmSetReminderDate.
	/// </summary>
	public class frmArchive : System.Windows.Forms.Form
	{
		private DateTimePicker dpBeginDate;
		private DateTimePicker dpEndDate;
		private System.Windows.Forms.MenuItem mnuArchive;
		private System.Windows.Forms.MenuItem mnuCancel;
		private System.Windows.Forms.MenuItem mnuHelp;
		private bool m_bArchive;
		private Font m_fNormal;
		private Font m_fBold;
		private string m_sFilePath;
		/// <summary>
		/// Set to true only by Cancel; closing through the Archive or Restore item leaves it false.
		/// </summary>
		public bool m_bCancel;
		private DateTime m_dtBeginDate;
		private DateTime m_dtEndDate;

		public frmArchive(bool bArchive, string sFilePath, DateTime dtBeginDate, DateTime dtEndDate)
		{
			m_fNormal = new Font("Tahoma", 9.75f, FontStyle.Regular);
			m_fBold = new Font("Tahoma", 9.75f, FontStyle.Bold);

			if(bArchive)
			{
				m_bArchive = true;
			}
			else
			{
				m_bArchive = false;
			}

			m_sFilePath = sFilePath;
			m_bCancel = false;

			m_dtBeginDate = dtBeginDate;
			m_dtEndDate = dtEndDate;

			InitializeComponentOptimized();
		}

		/// <summary>
		/// Read live from the picker rather than from m_dtBeginDate, so it returns whatever the
		/// user chose, not the date passed in.
		/// </summary>
		public DateTime BeginDate
		{
			get
			{
				return dpBeginDate.Value;
			}
		}

		public DateTime EndDate
		{
			get
			{
				return dpEndDate.Value;
			}
		}

		private void InitializeComponentOptimized()
		{
			dpBeginDate = new DateTimePicker();
			dpBeginDate.Bounds = new System.Drawing.Rectangle(80, 76, 100, 20);
			dpBeginDate.Font = m_fNormal;
			dpBeginDate.Format = DateTimePickerFormat.Short;
			dpBeginDate.Click += new System.EventHandler(this.dpBeginDate_Click);
			dpBeginDate.Value = m_dtBeginDate;
			dpBeginDate.Parent = this;

			dpEndDate = new DateTimePicker();
			dpEndDate.Bounds = new System.Drawing.Rectangle(80, 105, 100, 20);
			dpEndDate.Font = m_fNormal;
			dpEndDate.Format = DateTimePickerFormat.Short;
			dpEndDate.Click += new System.EventHandler(this.dpEndDate_Click);
			dpEndDate.Value = m_dtEndDate;
			dpEndDate.Parent = this;


			MainMenu mnuMain = new MainMenu();
			this.Menu = mnuMain;

			this.mnuArchive = new MenuItem();
			if (m_bArchive)
			{
				this.mnuArchive.Text = "Archive";
			}
			else
			{
				this.mnuArchive.Text = "Restore";
			}
			this.mnuArchive.Click += new System.EventHandler(this.mnuArchive_Click);
			mnuMain.MenuItems.Add(this.mnuArchive);

			this.mnuCancel = new MenuItem();
			this.mnuCancel.Text = "Cancel";
			this.mnuCancel.Click += new System.EventHandler(this.mnuCancel_Click);
			mnuMain.MenuItems.Add(this.mnuCancel);

			this.mnuHelp = new MenuItem();
			this.mnuHelp.Text = "Help";
			this.mnuHelp.Click += new System.EventHandler(this.mnuHelp_Click);
			mnuMain.MenuItems.Add(this.mnuHelp);

			this.Text = Global.Const.AppName;
		}

		/// <summary>
		/// Tapping the form itself closes both pickers' drop downs before the normal mouse handling
		/// runs.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			dpBeginDate.ShowPopup(false);
			dpEndDate.ShowPopup(false);
			base.OnMouseDown(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			SolidBrush bBlack = new System.Drawing.SolidBrush(System.Drawing.SystemColors.WindowFrame);
			Image imgScreen = Global.LoadImage("ArchiveBackground.JPG");

			Bitmap drawingSurface = new Bitmap(this.Width, this.Height);
			Graphics gOffScreen = Graphics.FromImage(drawingSurface);
			// Both rectangles are the client area, so the top left of the background is copied at
			// its own size with no scaling.
			gOffScreen.DrawImage(imgScreen, this.ClientRectangle, this.ClientRectangle, GraphicsUnit.Pixel);

			// Only the heading wording depends on the mode; the rest of the screen is the same for
			// archive and restore.
			if(m_bArchive)
			{
				gOffScreen.DrawString("Moving data to archive file:", 
					m_fBold, 
					bBlack,
					8f, 
					10.0f);
			}
			else
			{
				gOffScreen.DrawString("Restoring data from archive file:", 
					m_fBold, 
					bBlack,
					8f, 
					10.0f);
			}

			// The path is drawn into a box 8 pixels in from each side and 32 pixels tall, so a
			// long path wraps onto a second line instead of running off the form.
			gOffScreen.DrawString(m_sFilePath, 
				m_fNormal, 
				bBlack,
				new RectangleF(8f, 30f, this.Width - 16f, 32f));

			gOffScreen.DrawString("Begin Date:", 
				m_fNormal, 
				bBlack,
				8, 
				79);

			gOffScreen.DrawString("End Date:", 
				m_fNormal, 
				bBlack,
				8, 
				108);

			e.Graphics.DrawImage(drawingSurface, 0, 0);
			gOffScreen.Dispose();
			drawingSurface.Dispose();
			imgScreen.Dispose();
			bBlack.Dispose();

			base.OnPaint(e);
		}

	    protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
			m_fNormal.Dispose();
			m_fBold.Dispose();
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Text = "frmArchive";
		}

		#endregion

		private void mnuArchive_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void mnuCancel_Click(object sender, System.EventArgs e)
		{
			m_bCancel = true;
			this.Close();
		}

		/// <summary>
		/// Opening one picker closes the other's drop down, so the two calendars do not stay open
		/// together.
		/// </summary>
		private void dpBeginDate_Click(object sender, System.EventArgs e)
		{
			dpEndDate.ShowPopup(false);
		}

		private void dpEndDate_Click(object sender, System.EventArgs e)
		{
			dpBeginDate.ShowPopup(false);
		}

        private void mnuHelp_Click(object sender, System.EventArgs e)
        {
            // Opens the help viewer at the archive topic of the application's help file.
            OpenNETCF.Diagnostics.Process.Start("peghelp.exe", "ptc.htm#archive");
        }
	}
}
