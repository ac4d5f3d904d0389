/*
 * Runs a dialog for a custom list in one of two modes: add mode takes a new abbreviation and
 * description in two text boxes, and delete mode lists the given entries so several can be picked.
 * The constructor fixes the mode, and InitializeComponentOptimized and OnPaint branch on it to
 * build different controls and headings. Both the action item and Cancel just close the form; the
 * caller tells them apart through m_bCancel and then reads GetNewItem or GetDeleteItems, which
 * return null when nothing usable was entered.
 */
namespace PocketTimeCard
{
	using System;
	using System.Diagnostics;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.Windows.Forms;
	using Microsoft.WindowsCE.Forms;
	using System.Collections;

	/// <summary>
	/// Summary description for frmAdd.
	/// </summary>
	public class frmAddCustom : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox txtAbbreviation;
		private System.Windows.Forms.TextBox txtDescription;
		private System.Windows.Forms.MenuItem mnuDoIt;
		private System.Windows.Forms.MenuItem mnuCancel;
		private System.Windows.Forms.MenuItem mnuHelp;
		private bool m_bAdd;
		private Font m_fNormal;
		private Font m_fBold;
		/// <summary>
		/// Set to true only by Cancel; the Add or Delete item leaves it false, so it is how the
		/// caller tells the two closes apart.
		/// </summary>
		public bool m_bCancel;
		private Image m_backgroundImage;
		private string m_sListName;
		private ArrayList m_customList;
		private CustomMultiSelectListBox lstCustom; 

		/// <summary>
		/// sCustomList is kept only in delete mode, where each element must be a string array whose
		/// first entry is shown in the list; in add mode it is ignored.
		/// </summary>
		public frmAddCustom(bool bAdd, string sListName, Image backgroundImage, System.Collections.ArrayList sCustomList)
		{
			m_fNormal = new Font("Tahoma", 9.75f, FontStyle.Regular);
			m_fBold = new Font("Tahoma", 9.75f, FontStyle.Bold);

			if(bAdd)
			{
				m_bAdd = true;
			}
			else
			{
				m_bAdd = false;
				m_customList = sCustomList;
			}

			m_sListName = sListName;
			m_bCancel = false;
			m_backgroundImage = backgroundImage;

			InitializeComponentOptimized();
		}

		private void InitializeComponentOptimized()
		{
			if(m_bAdd)
			{
				// Position and place our controls
				this.txtAbbreviation = new TextBox();

				this.txtAbbreviation.Bounds = new Rectangle(8, 76, 172, 20);
				this.txtAbbreviation.Font = m_fNormal;
				this.txtAbbreviation.Parent = this;

				this.txtDescription = new TextBox();
				this.txtDescription.Bounds = new Rectangle(8, 125, 172, 20);
				this.txtDescription.Font = m_fNormal;
				this.txtDescription.Parent = this;
			}
			else
			{
				// In delete mode the background image goes to the list box instead of being
				// painted by the form; the list fills the form below a 24 pixel strip where
				// OnPaint draws its heading.
				this.lstCustom = new CustomMultiSelectListBox(m_backgroundImage);
				this.lstCustom.Bounds = new Rectangle(0, 24, this.Width, this.Height - 24);
				this.lstCustom.SelectedItemChanged += new System.EventHandler(this.lstCustom_SelectedItemChanged);
				this.lstCustom.Parent = this;

				string[] abbreviationDescription = new string[2];
				for(int i = 0; i < m_customList.Count; i++)
				{
					abbreviationDescription = (string[])m_customList[i];

					// Only element 0 of each entry is listed; the second element is not shown.
					CustomMultiSelectListItem item = new CustomMultiSelectListItem(abbreviationDescription[0].ToString());
					this.lstCustom.AddItem(item);
				}

			}

			MainMenu mnuMain = new MainMenu();
			this.Menu = mnuMain;

			this.mnuDoIt = new MenuItem();
			if (m_bAdd)
			{
				this.mnuDoIt.Text = "Add";
			}
			else
			{
				this.mnuDoIt.Text = "Delete";
			}
			this.mnuDoIt.Click += new System.EventHandler(this.mnuDoIt_Click);
			mnuMain.MenuItems.Add(this.mnuDoIt);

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

		protected override void OnPaint(PaintEventArgs e)
		{
			SolidBrush bBlack = new System.Drawing.SolidBrush(System.Drawing.SystemColors.WindowFrame);

			Bitmap drawingSurface = new Bitmap(this.Width, this.Height);
			Graphics gOffScreen = Graphics.FromImage(drawingSurface);
			SolidBrush bControl = new SolidBrush(System.Drawing.SystemColors.Control);
			gOffScreen.FillRectangle(bControl, 0, 0, this.Width, this.Height);

			if(m_bAdd)
			{
				// Source and destination are both the client rectangle, so the top left of the
				// background is copied at its own size with no scaling.
				gOffScreen.DrawImage(m_backgroundImage, this.ClientRectangle, this.ClientRectangle, GraphicsUnit.Pixel);

				// DescriptionList and ProjectList get their own heading; any other list name falls
				// through to the category heading.
				if(m_sListName == "DescriptionList")
				{
					gOffScreen.DrawString("Enter New Custom Description", 
						m_fBold, 
						bBlack,
						8f, 
						10.0f);
				}
				else if (m_sListName == "ProjectList") 
				{
					gOffScreen.DrawString("Enter New Custom Project", 
						m_fBold, 
						bBlack,
						8f, 
						10.0f);
				}
				else
				{
					gOffScreen.DrawString("Enter New Custom Category", 
						m_fBold, 
						bBlack,
						8f, 
						10.0f);
				}

				gOffScreen.DrawString("New Abbreviation:", 
					m_fNormal, 
					bBlack,
					8, 
					59);

				gOffScreen.DrawString("New Description:", 
					m_fNormal, 
					bBlack,
					8, 
					108);
			}
			else
			{
				gOffScreen.DrawString("Select Items to Delete:", 
					m_fBold, 
					bBlack,
					0, 
					4);
			}
			e.Graphics.DrawImage(drawingSurface, 0, 0);
			gOffScreen.Dispose();
			drawingSurface.Dispose();
			bControl.Dispose();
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

		private void mnuDoIt_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void mnuCancel_Click(object sender, System.EventArgs e)
		{
			m_bCancel = true;
			this.Close();
		}

		private void lstCustom_SelectedItemChanged(object sender, System.EventArgs e)
		{

		}

		/// <summary>
		/// Returns a one element list holding a two string array of abbreviation and description,
		/// e.g. typing MTG and Meeting gives one array {MTG, Meeting}. It is null in delete mode,
		/// where the text boxes were never created, and whenever the abbreviation is empty; an
		/// empty description is still accepted.
		/// </summary>
		public ArrayList GetNewItem
		{
			get
			{
				if(this.txtAbbreviation != null && this.txtAbbreviation.Text != string.Empty)
				{		
					ArrayList arData = new ArrayList();
					string[] sData = new string[2];
					sData[0]= this.txtAbbreviation.Text;
					sData[1]= this.txtDescription.Text;
					arData.Add(sData);
					return arData;
				}
				return null;
			}
		}

		/// <summary>
		/// Returns the ToString value of each selected list item; null in add mode and when nothing
		/// is selected, so callers never receive an empty array.
		/// </summary>
		public string[] GetDeleteItems
		{
			get
			{
				if(this.lstCustom != null)
				{		
					System.Collections.ArrayList arSelectedItems = this.lstCustom.Selected();

					if(arSelectedItems.Count == 0)
						return null;

					string[] sData = new string[arSelectedItems.Count];
					for(int i = 0; i < arSelectedItems.Count; i++)
					{
						sData[i] = arSelectedItems[i].ToString();
					}
					return sData;
				}
				return null;
			}
		}

        /// <summary>
        /// The help topic is opened only in add mode; in delete mode the Help item does nothing.
        /// </summary>
        private void mnuHelp_Click(object sender, System.EventArgs e)
        {
            if (m_bAdd)
            {
                OpenNETCF.Diagnostics.Process.Start("peghelp.exe", "ptc.htm#import");
            }
        }
	}
}
