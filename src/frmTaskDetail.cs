/*
 * Shows one task record, passed in as a string array, as a read-only page drawn by hand rather
 * than with visible controls. On the first paint, OnPaint draws every field into an off-screen
 * bitmap: FillNextPosition handles the one-line fields and FillLastPosition wraps the notes, with
 * WriteNoteLine splitting them across pages and growing the bitmap when needed. Hidden labels
 * supply the fonts and act as moving cursors for where the next row goes. Each later paint copies
 * the current page of that bitmap to the screen, and taps near the top or bottom change the page.
 * Menu choices record a return type and close the form so the caller can act on it.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using Microsoft.WindowsCE.Forms;
using OpenNETCF.Data;

namespace PocketTimeCard
{
	public class frmTaskDetail : System.Windows.Forms.Form
	{
		private class Const
		{
			public const int TextLimit=30;
		}

		//The data
		string[] m_dr = null;

		private System.Windows.Forms.Label lblDate;
		private System.Windows.Forms.Label lblTaskDescription;
		private System.Drawing.Image backgroundImage;

		//for gdi
		Bitmap m_bmp=null;
		/// <summary>
		/// The bitmap and its graphics stay null until the first paint; once m_g is non-null, all
		/// pages are already drawn.
		/// </summary>
		Graphics m_g = null;

		SolidBrush m_brushFore = null;
		SolidBrush m_brushDisabled=null;
		SolidBrush m_brushFrame = null;
		SolidBrush m_brushLabel = null;
		Pen m_penFrame = null;
		private System.Windows.Forms.Label m_lblDetail;
		private System.Windows.Forms.Label lblLine;
		private System.Windows.Forms.Label m_lblLabel;
		private System.Windows.Forms.MainMenu mnu;
		private System.Windows.Forms.MenuItem mnuEdit;
		private System.Windows.Forms.MenuItem mnuTools;
		private System.Windows.Forms.MenuItem mnuStartStop;
		private System.Windows.Forms.MenuItem mnuCopy;
		private System.Windows.Forms.MenuItem mnuDelete;
		/// <summary>
		/// m_PagesDrawn counts the pages the notes have filled; m_CurrentPage is the page on
		/// screen, kept between 1 and m_PagesDrawn by OnMouseDown.
		/// </summary>
		int m_PagesDrawn = 1;
		int m_CurrentPage = 1;

		/// <summary>
		/// Set by a menu handler just before closing; if the form is closed any other way it keeps
		/// its default value.
		/// </summary>
		Global.Const.ReturnType m_ReturnType;

		public Global.Const.ReturnType RetVal
		{
			get{return m_ReturnType;}
		}

		public frmTaskDetail(string[] dr, bool bIsActive)
		{
			WaitCursor.Show(true);
			//
			// Initialization
			//
			InitializeComponent();
			// Fields by index: 1 date, 2 description, 3 project, 4 category, 5 notes, 6 elapsed,
			// and 7 through 16 as five start and end time pairs.
			m_dr = dr;

			//
			// Menu items
			//
			mnu = new MainMenu();
			
			mnuEdit = new MenuItem();
			mnuEdit.Text = "Edit";
			mnuEdit.Click+=new EventHandler(mnuEdit_Click);
			mnu.MenuItems.Add(mnuEdit);

			mnuTools = new MenuItem();
			mnuTools.Text = "Tools";
			mnu.MenuItems.Add(mnuTools);
			{
				mnuStartStop = new MenuItem();
				// Both texts lead to the same StartStop return value; the caller decides what
				// starting or stopping means.
				if (bIsActive)
				{
					mnuStartStop.Text = "Stop Task";
				}
				else
				{
					mnuStartStop.Text = "Start Task";
				}
				mnuStartStop.Click+=new EventHandler(mnuStartStop_Click);
				mnuTools.MenuItems.Add(mnuStartStop);

				mnuCopy = new MenuItem();
				mnuCopy.Text = "Copy to New Task";
				mnuCopy.Click+=new EventHandler(mnuCopy_Click);
				mnuTools.MenuItems.Add(mnuCopy);

				MenuItem mnuEmpty = new MenuItem();
				mnuEmpty.Text = "-";
				mnuTools.MenuItems.Add(mnuEmpty);

				mnuDelete = new MenuItem();
				mnuDelete.Text = "Delete Task";
				mnuDelete.Click+=new EventHandler(mnuDelete_Click);
				mnuTools.MenuItems.Add(mnuDelete);
			}

			Menu = mnu;
			WaitCursor.Show(false);
		}

		/// <summary>
		/// Draws one label and value row at the hidden labels' current positions, then moves both
		/// labels down by their own height (16 pixels as laid out) so the next row lands below.
		/// </summary>
		private void FillNextPosition(string sLabel, string sText, ref Graphics g)
		{
			g.DrawString(sLabel, m_lblLabel.Font, m_brushLabel, m_lblLabel.Left, m_lblLabel.Top);
			g.DrawString(sText, m_lblDetail.Font, m_brushFrame, m_lblDetail.Left, m_lblDetail.Top);
			m_lblLabel.Top = m_lblLabel.Bottom;
			m_lblDetail.Top = m_lblDetail.Bottom;
		}
		
		/// <summary>
		/// Puts the label on its own row and the text below it from the label's left edge, then
		/// wraps words to the form width less 10 pixels, handing each finished row to
		/// WriteNoteLine.
		/// </summary>
		private void FillLastPosition(string sLabel, string sText, ref Graphics g)
		{
			g.DrawString(sLabel, m_lblLabel.Font, m_brushLabel, m_lblLabel.Left, m_lblLabel.Top);

			//set up the details
			m_lblDetail.Top = m_lblLabel.Bottom;
			m_lblDetail.Left = m_lblLabel.Left;

			char[] separators = " \r\n".ToCharArray();
			
			string[] sWords = sText.Split(separators);
			string sRowText = "";
			
			SizeF sz;
			foreach (string sWord in sWords)
			{
				// Measures the row as it would be with this word added; if that is too wide, the
				// current row is written out and the word starts the next row.
				sz = g.MeasureString(sRowText + " " + sWord, m_lblDetail.Font);
				if (sz.Width > this.Width-10)
				{
					//flush the line
					WriteNoteLine(sRowText, ref g);

					//and start this last one
					sRowText = sWord;
				}
				else
				{
					if (sRowText.Length == 0)
					{
						sRowText = sWord;
					}
					else
					{
						sRowText += " " + sWord;
					}
				}
			}
			//flush the line
			WriteNoteLine(sRowText, ref g);	
		}

		/// <summary>
		/// Before drawing a row, starts a new page if the row would pass the bottom of the last
		/// page. Example: form height 300, one page drawn, label bottom 290, row height 16 gives
		/// 306 &gt; 300, so Next and Prev markers are drawn and the page count becomes 2.
		/// </summary>
		private void WriteNoteLine(string s, ref Graphics g)
		{
			//check whether we have more content to paint and just got to the end of the client area
			if (g.MeasureString(s, m_lblDetail.Font).Height+m_lblDetail.Bottom>this.Height*m_PagesDrawn)
			{
				g.DrawString("                    Next >>", m_lblDetail.Font, m_brushLabel, m_lblDetail.Left, m_lblDetail.Top);
				m_lblDetail.Top = m_lblDetail.Bottom+6;
				m_PagesDrawn++;

				// The bitmap grows by a page when the notes need more pages than it holds.
				if (this.Height*m_PagesDrawn > m_bmp.Height)
				{
					Bitmap bmp = new Bitmap(Width, this.Height*m_PagesDrawn);
					// g is passed by ref so that replacing it here also replaces the caller's m_g;
					// the old bitmap is copied into the larger one before being disposed.
					g.Dispose();
					g = Graphics.FromImage(bmp);
					g.DrawImageUnscaled(m_bmp, 0, 0);
					m_bmp.Dispose();
					m_bmp = bmp;
				}

				//draw the background
				g.DrawImage(backgroundImage, 0, this.Height*(m_PagesDrawn-1));

				//print the previous comment
				g.DrawString("                    << Prev", m_lblDetail.Font, m_brushLabel, m_lblDetail.Left, m_lblDetail.Top+4);
				m_lblDetail.Top = m_lblDetail.Bottom;
			}

			g.DrawString(s, m_lblDetail.Font, m_brushFrame, m_lblDetail.Left, m_lblDetail.Top);
			m_lblDetail.Top = m_lblDetail.Bottom;
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose (disposing);
			backgroundImage.Dispose();
			backgroundImage = null;
			// The bitmap and its graphics are made by the first paint.
			if (m_g != null)
			{
				m_bmp.Dispose();
				m_bmp = null;
				m_g.Dispose();
				m_g = null;
			}
			// The brushes and pen are made by the first paint too.
			if (m_brushFrame != null)
			{
				m_brushFrame.Dispose();
				m_penFrame.Dispose();
				m_brushFore.Dispose();
				m_brushDisabled.Dispose();
				m_brushLabel.Dispose();
			}
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Builds labels that are never shown; their fonts, positions and text serve only as
		/// templates when drawing into the bitmap. The background comes from an embedded resource.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblDate = new System.Windows.Forms.Label();
			this.lblTaskDescription = new System.Windows.Forms.Label();
			this.m_lblDetail = new System.Windows.Forms.Label();
			this.m_lblLabel = new System.Windows.Forms.Label();
			this.lblLine = new System.Windows.Forms.Label();
			// 
			// lblDate
			// 
			this.lblDate.Location = new System.Drawing.Point(8, 0);
			this.lblDate.Size = new System.Drawing.Size(224, 16);
			this.lblDate.Text = "Task Date";
			this.lblDate.Visible = false;
			this.lblDate.Parent = this;
			// 
			// lblTaskDescription
			// 
			this.lblTaskDescription.Font = new System.Drawing.Font("Tahoma", 9F, FontStyle.Bold);
			this.lblTaskDescription.Location = new System.Drawing.Point(8, 24);
			this.lblTaskDescription.Size = new System.Drawing.Size(224, 24);
			this.lblTaskDescription.Text = "TaskDescription";
			this.lblTaskDescription.Visible = false;
			this.lblTaskDescription.Parent = this;
			// 
			// m_lblDetail
			// 
			this.m_lblDetail.Font = new System.Drawing.Font("Tahoma", 9.75F, FontStyle.Regular);
			this.m_lblDetail.Location = new System.Drawing.Point(72, 64);
			this.m_lblDetail.Size = new System.Drawing.Size(160, 16);
			this.m_lblDetail.Visible = false;
			this.m_lblDetail.Parent = this;
			// 
			// m_lblLabel
			// 
			this.m_lblLabel.Font = new System.Drawing.Font("Tahoma", 9.75F, FontStyle.Regular);
			this.m_lblLabel.ForeColor = System.Drawing.Color.Navy;
			this.m_lblLabel.Location = new System.Drawing.Point(8, 64);
			this.m_lblLabel.Size = new System.Drawing.Size(56, 16);
			this.m_lblLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.m_lblLabel.Visible = false;
			this.m_lblLabel.Parent = this;
			// 
			// lblLine
			// 
			this.lblLine.ForeColor = System.Drawing.Color.Navy;
			this.lblLine.Location = new System.Drawing.Point(8, 40);
			this.lblLine.Size = new System.Drawing.Size(224, 16);
			this.lblLine.Text = "_________________________________";
			this.lblLine.Visible = false;
			this.lblLine.Parent = this;
			// 
			// frmTaskDetail
			// 
			this.backgroundImage = new System.Drawing.Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("PocketTimeCard.Images.DetailsBackground.JPG"));

			this.Text = Global.Const.AppName;
		}
		#endregion

		/// <summary>
		/// Paints the scaled background, builds the off-screen pages only on the first paint, then
		/// draws the bitmap shifted up by whole form heights so the current page shows; page 2 of a
		/// 300-high form is drawn at y = -300.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			CreateGdiObjects();	//To solve the resultant context issue after form switching

			//paint background
			e.Graphics.DrawImage(backgroundImage, this.ClientRectangle, new Rectangle(0, 0, backgroundImage.Width, backgroundImage.Height), GraphicsUnit.Pixel);

				//only if not showing currently
				if (m_g==null){
					//initialize bitmap etc
					m_bmp = new Bitmap(Width,Height*2);
					// Bitmap holds two form heights, room for two pages; WriteNoteLine adds more.
					m_g = Graphics.FromImage(m_bmp);

					//paint background
					m_g.DrawImage(backgroundImage, this.ClientRectangle, new Rectangle(0, 0, backgroundImage.Width, backgroundImage.Height), GraphicsUnit.Pixel);

					// The fill methods move these labels down as they draw, so they are put back
					// at the first row before drawing starts.
					m_lblDetail.Location = new Point(72, 64);
					m_lblLabel.Location = new Point(8, 64);

					//start drawing
					m_g.DrawString(DateTime.Parse(m_dr[1].ToString()).ToShortDateString(), lblDate.Font, m_brushFrame, lblDate.Left, lblDate.Top);
					m_g.DrawString(m_dr[2].ToString(), lblTaskDescription.Font, m_brushFrame, lblTaskDescription.Left, lblTaskDescription.Top);
					m_g.DrawString(this.lblLine.Text, lblLine.Font, m_brushFrame, lblLine.Left, lblLine.Top);
					
					//fill individual labels
					string sProject = m_dr[3].ToString().Trim();
					// Blank optional fields are skipped, so the rows after them move up.
					if (sProject.Trim().Length>0)
					{
						FillNextPosition("Project:", sProject, ref m_g);
					}

					string sCategory = m_dr[4].ToString().Trim();
					if (sCategory.Trim().Length>0)
					{
						FillNextPosition("Category:", sCategory, ref m_g);
					}

					string sElapsed = m_dr[6].ToString().Trim();
					if (sElapsed.Trim().Length>0)
					{
						FillNextPosition("Elapsed:", sElapsed, ref m_g);
					}

					//times
					string sTimeStart = m_dr[7].ToString().Trim();
					string sTimeEnd = m_dr[8].ToString().Trim();
					string sTimes = "";
					// A pair is shown only when its start is set; an empty end still prints,
					// giving for example "9:00 - ".
					if (sTimeStart.Length>0)
					{
						sTimes = sTimeStart+ " - " + sTimeEnd;
					}
					if (sTimes.Length>0)
					{
						FillNextPosition("Times:", sTimes, ref m_g);
					}

					sTimeStart = m_dr[9].ToString().Trim();
					sTimeEnd = m_dr[10].ToString().Trim();
					sTimes = "";
					if (sTimeStart.Length>0)
					{
						sTimes = sTimeStart+ " - " + sTimeEnd;
					}
					if (sTimes.Length>0)
					{
						// Later pairs get an empty label so they line up under the first Times
						// row.
						FillNextPosition("", sTimes, ref m_g);
					}

					sTimeStart = m_dr[11].ToString().Trim();
					sTimeEnd = m_dr[12].ToString().Trim();
					sTimes = "";
					if (sTimeStart.Length>0)
					{
						sTimes = sTimeStart+ " - " + sTimeEnd;
					}
					if (sTimes.Length>0)
					{
						FillNextPosition("", sTimes, ref m_g);
					}

					sTimeStart = m_dr[13].ToString().Trim();
					sTimeEnd = m_dr[14].ToString().Trim();
					sTimes = "";
					if (sTimeStart.Length>0)
					{
						sTimes = sTimeStart+ " - " + sTimeEnd;
					}
					if (sTimes.Length>0)
					{
						FillNextPosition("", sTimes, ref m_g);
					}

					sTimeStart = m_dr[15].ToString().Trim();
					sTimeEnd = m_dr[16].ToString().Trim();
					sTimes = "";
					if (sTimeStart.Length>0)
					{
						sTimes = sTimeStart+ " - " + sTimeEnd;
					}
					if (sTimes.Length>0)
					{
						FillNextPosition("", sTimes, ref m_g);
					}

					//Notes field last, could be long
					string sNotes = m_dr[5].ToString().Trim();
					if (sNotes.Trim().Length>0)
					{
						FillLastPosition("Notes:", sNotes, ref m_g);
					}
				}

				//a simple blitting
				e.Graphics.DrawImage(m_bmp, 0, 0-(Height*(m_CurrentPage-1)));
		}

		/// <summary>
		/// A tap in the top quarter goes back a page and one in the bottom quarter goes forward; on
		/// a 300-high form that means Y below 75 or above 225. Invalidate with Update repaints at
		/// once.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown (e);
			
			//check for page change
			if (e.Y < this.Height*0.25)
			{
				if (m_CurrentPage>1)
				{
					//page up, we block going too far up..this is primitive
					m_CurrentPage--;
					this.Invalidate();
					this.Update();
				}
			}
			else if (e.Y > this.Height*0.75)
			{
				if (m_CurrentPage<m_PagesDrawn)
				{
					//page down.
					m_CurrentPage++;
					this.Invalidate();
					this.Update();
				}
			}
		}

		/// <summary>
		/// Runs on every paint but creates only the objects that are still null, so later paints
		/// reuse the same brushes and pen.
		/// </summary>
		private void CreateGdiObjects()
		{
			//Only create if not already made

			//common brushes etc
			if (m_brushFrame==null){m_brushFrame = new SolidBrush(SystemColors.WindowFrame);}
			if (m_penFrame==null){m_penFrame = new Pen(SystemColors.GrayText);}
			if (m_brushFore == null){m_brushFore = new SolidBrush(Color.White);}
			if (m_brushDisabled == null){m_brushDisabled = new SolidBrush(SystemColors.GrayText);}
			if (m_brushLabel == null){m_brushLabel = new SolidBrush(Color.Navy);}
		}

		/// <summary>
		/// Each menu handler records its choice in m_ReturnType and closes the form; the caller
		/// reads the choice through RetVal.
		/// </summary>
		private void mnuEdit_Click(object sender, EventArgs e)
		{
			m_ReturnType = Global.Const.ReturnType.Edit;
			this.Close();
		}

		private void mnuStartStop_Click(object sender, EventArgs e)
		{
			m_ReturnType = Global.Const.ReturnType.StartStop;
			this.Close();
		}

		private void mnuCopy_Click(object sender, EventArgs e)
		{
			m_ReturnType = Global.Const.ReturnType.Copy;
			this.Close();
		}

		private void mnuDelete_Click(object sender, EventArgs e)
		{
			m_ReturnType = Global.Const.ReturnType.Delete;
			this.Close();
		}
	}
}
