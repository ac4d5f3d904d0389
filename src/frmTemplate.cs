/*
 * Lets the user open, save or delete a stored template, using one of three layouts chosen by the
 * constructor's mode value. Each layout fills the same custom list with the names from
 * TaskDB.GetTemplateList. Picking a name in the open layout closes the form at once; the save and
 * delete layouts copy the name into a text box and wait for a menu choice. After the form closes,
 * the caller reads SelectedTemplate, and IsFavorite for a save. m_bSave, set by the menu handlers
 * and the closing check, decides whether any name is returned.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using OpenNETCF.Data;

namespace PocketTimeCard
{
	public class frmTemplate : System.Windows.Forms.Form
	{
		/// <summary>
		/// Mode values for the constructor; any value other than OpenTemplate or SaveTemplate gives
		/// the delete layout.
		/// </summary>
		public class Const
		{
			public const int OpenTemplate = 1;
			public const int SaveTemplate = 2;
			public const int DeleteTemplate = 3;
		}
		private Microsoft.WindowsCE.Forms.InputPanel inputPanel1;
		private System.Drawing.Image backgroundImage;

		private System.Windows.Forms.Label lblTemplate;
		private System.Windows.Forms.Label lblList;
		private System.Windows.Forms.TextBox txtTemplateName;
		private System.Windows.Forms.CheckBox chkSaveAsFavorite;
		private CustomMultiSelectListBox lstTemplates;
		private System.Windows.Forms.MenuItem mnuHelp;
		/// <summary>
		/// True unless the user cancelled or declined an overwrite. It starts true, so an open that
		/// closes on selection still returns its pick.
		/// </summary>
		bool m_bSave;

		public frmTemplate(int constType)
		{
			WaitCursor.Show(true);

			m_bSave = true;

			// Loaded before the layouts are built because each one passes it to its list.
			backgroundImage = new Bitmap(Global.LoadImage("TemplateBackground.JPG"));

			InitializeComponent();

			if(constType==frmTemplate.Const.OpenTemplate)
			{
				InitializeComponentOpen();
			}
			else if(constType==frmTemplate.Const.SaveTemplate)
			{
				InitializeComponentSave();
			}
			else
			{
				InitializeComponentDelete();
			}
			WaitCursor.Show(false);
		}

		private void InitializeComponentSave()
		{
			// The input panel's visible desktop height sets the list height below, leaving room
			// for the on-screen keyboard.
			inputPanel1 = new Microsoft.WindowsCE.Forms.InputPanel();
			inputPanel1.Enabled = true;
			
			//
			// Menu
			//
			MainMenu mnu = new MainMenu();
			this.Menu = mnu;

			MenuItem mnuSave = new MenuItem();
			mnuSave.Text = "Save";
			mnuSave.Click +=new EventHandler(mnuSave_Click);	
			mnu.MenuItems.Add(mnuSave);

			MenuItem mnuCancel = new MenuItem();
			mnuCancel.Text = "Cancel";
			mnuCancel.Click +=new EventHandler(mnuCancel_Click);	
			mnu.MenuItems.Add(mnuCancel);

			mnuHelp = new MenuItem();
			mnuHelp.Text = "Help";
			mnuHelp.Click +=new EventHandler(mnuHelpSave_Click);	
			mnu.MenuItems.Add(mnuHelp);
			// The closing check is attached only in the save and delete layouts, so the open
			// layout never runs it.
			this.Closing +=new CancelEventHandler(frmTemplate_Closing);

			//
			// TemplateName Label
			//
			this.lblTemplate = new System.Windows.Forms.Label();
			this.lblTemplate.Location = new System.Drawing.Point(4, 4);
			this.lblTemplate.Size = new System.Drawing.Size(this.Width-4, 17);
			this.lblTemplate.Font = new System.Drawing.Font("Tahoma", 9.75F, FontStyle.Bold);
			this.lblTemplate.Text = "Save Settings as Template Named:";
			this.lblTemplate.Parent = this;

			//
			// Template name
			//
			this.txtTemplateName = new System.Windows.Forms.TextBox();
			this.txtTemplateName.Location = new System.Drawing.Point(4, 22);
			this.txtTemplateName.Size = new System.Drawing.Size(this.Width-8, 20);
			this.txtTemplateName.Font = new System.Drawing.Font("Tahoma", 9.75F, FontStyle.Regular);
			this.txtTemplateName.Parent = this;

			//
			// Show in menu
			//
			this.chkSaveAsFavorite = new System.Windows.Forms.CheckBox();
			this.chkSaveAsFavorite.Location = new System.Drawing.Point(4, 46);
			this.chkSaveAsFavorite.Size = new System.Drawing.Size(240, 17);
			this.chkSaveAsFavorite.Font = new System.Drawing.Font("Tahoma", 9.75F, FontStyle.Regular);
			this.chkSaveAsFavorite.Text = "Show in report menu";
			this.chkSaveAsFavorite.Parent = this;

			//
			// Templates label
			//
			this.lblList = new System.Windows.Forms.Label();
			this.lblList.Location = new System.Drawing.Point(4,65);
			this.lblList.Size = new System.Drawing.Size(150, 17);
			this.lblList.Font = new System.Drawing.Font("Tahoma", 9.75F, FontStyle.Bold);
			this.lblList.Text = "Current Templates:";
			this.lblList.Parent = this;

			this.lstTemplates = new CustomMultiSelectListBox(backgroundImage);
			this.lstTemplates.Location = new Point(0,83);
			this.lstTemplates.Size = new System.Drawing.Size(this.Width, inputPanel1.VisibleDesktop.Height-82);
			this.lstTemplates.SelectedItemChanged+=new EventHandler(lstTemplates_SelectedItemChanged);
			this.lstTemplates.Parent = this;
			// Each stored name becomes one list item, in the order returned.
			ArrayList templates = TaskDB.GetTemplateList();
			CustomMultiSelectListItem lvi;
			for(int i=0;i<templates.Count;i++)
			{
				lvi=new CustomMultiSelectListItem((string)templates[i]);
				lstTemplates.AddItem(lvi);
			}
			//
			this.Text = Global.Const.AppName;
			this.BackColor = SystemColors.Control;
		}

		/// <summary>
		/// Same as the save layout except that the name box is read-only, no favourite check box is
		/// made and the rows sit higher; the name is filled only by picking from the list.
		/// </summary>
		private void InitializeComponentDelete()
		{

			inputPanel1 = new Microsoft.WindowsCE.Forms.InputPanel();
			inputPanel1.Enabled = true;
			Invalidate();
			Update();
			//
			// Menu
			//
			MainMenu mnu = new MainMenu();
			this.Menu = mnu;

			MenuItem mnuSave = new MenuItem();
			mnuSave.Text = "Save";
			mnuSave.Click +=new EventHandler(mnuSave_Click);	
			mnu.MenuItems.Add(mnuSave);

			MenuItem mnuCancel = new MenuItem();
			mnuCancel.Text = "Cancel";
			mnuCancel.Click +=new EventHandler(mnuCancel_Click);	
			mnu.MenuItems.Add(mnuCancel);

			mnuHelp = new MenuItem();
			mnuHelp.Text = "Help";
			mnuHelp.Click +=new EventHandler(mnuHelpDelete_Click);
			mnu.MenuItems.Add(mnuHelp);
			this.Closing +=new CancelEventHandler(frmTemplate_Closing);


			//
			// TemplateName Label
			//
			this.lblTemplate = new System.Windows.Forms.Label();
			this.lblTemplate.Location = new System.Drawing.Point(4, 4);
			this.lblTemplate.Size = new System.Drawing.Size(this.Width-4, 17);
			this.lblTemplate.Font = new System.Drawing.Font("Tahoma", 9.75F, FontStyle.Bold);
			this.lblTemplate.Text = "Select Template to Delete:";
			this.lblTemplate.Parent = this;

			//
			// Template name
			//
			this.txtTemplateName = new System.Windows.Forms.TextBox();
			this.txtTemplateName.Location = new System.Drawing.Point(4, 22);
			this.txtTemplateName.Size = new System.Drawing.Size(this.Width-8, 20);
			this.txtTemplateName.Font = new System.Drawing.Font("Tahoma", 9.75F, FontStyle.Regular);
			this.txtTemplateName.ReadOnly = true;
			this.txtTemplateName.Parent = this;
			
			//
			// Templates label
			//
			this.lblList = new System.Windows.Forms.Label();
			this.lblList.Location = new System.Drawing.Point(4,46);
			this.lblList.Size = new System.Drawing.Size(150, 17);
			this.lblList.Font = new System.Drawing.Font("Tahoma", 9.75F, FontStyle.Bold);
			this.lblList.Text = "Current Templates:";
			this.lblList.Parent = this;

			this.lstTemplates = new CustomMultiSelectListBox(backgroundImage);
			this.lstTemplates.Location = new Point(0,66);
			this.lstTemplates.Size = new System.Drawing.Size(this.Width, inputPanel1.VisibleDesktop.Height-82);
			this.lstTemplates.SelectedItemChanged+=new EventHandler(lstTemplates_SelectedItemChanged);
			this.lstTemplates.Parent = this;
			ArrayList templates = TaskDB.GetTemplateList();
			CustomMultiSelectListItem lvi;
			for(int i=0;i<templates.Count;i++)
			{
				lvi=new CustomMultiSelectListItem((string)templates[i]);
				lstTemplates.AddItem(lvi);
			}
			//
			this.Text = Global.Const.AppName;
			this.BackColor = SystemColors.Control;
		}

		/// <summary>
		/// No text box or check box is made; the other methods use that null text box to tell this
		/// layout apart. The list fills the rest of the form, and Help is the only menu item.
		/// </summary>
		private void InitializeComponentOpen()
		{

			//
			// Menu
			//
			MainMenu mnu = new MainMenu();
			this.Menu = mnu;

			mnuHelp = new MenuItem();
			mnuHelp.Text = "Help";
			mnuHelp.Click +=new EventHandler(mnuHelpOpen_Click);
			mnu.MenuItems.Add(mnuHelp);

			//
			// TemplateName Label
			//
			this.lblTemplate = new System.Windows.Forms.Label();
			this.lblTemplate.Location = new System.Drawing.Point(4, 4);
			this.lblTemplate.Size = new System.Drawing.Size(this.Width-4, 17);
			this.lblTemplate.Font = new System.Drawing.Font("Tahoma", 9.75F, FontStyle.Bold);
			this.lblTemplate.Text = "Select Template to Open:";
			this.lblTemplate.Parent = this;
			
			this.lstTemplates = new CustomMultiSelectListBox(backgroundImage);
			this.lstTemplates.Location = new Point(0,24);
			this.lstTemplates.Size = new System.Drawing.Size(this.Width, this.Height-24);
			this.lstTemplates.SelectedItemChanged+=new EventHandler(lstTemplates_SelectedItemChanged);
			this.lstTemplates.Parent = this;
			ArrayList templates = TaskDB.GetTemplateList();
			CustomMultiSelectListItem lvi;
			for(int i=0;i<templates.Count;i++)
			{
				lvi=new CustomMultiSelectListItem((string)templates[i]);
				lstTemplates.AddItem(lvi);
			}
			//
			this.Text = Global.Const.AppName;
			this.BackColor = SystemColors.Control;
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose (disposing);
		}

		private void InitializeComponent()
		{
			this.Text = Global.Const.AppName;
		}

		/// <summary>
		/// Only the first selected name is used. In save and delete the name is copied into the
		/// text box and the list selection is cleared; in open the form closes.
		/// </summary>
		private void lstTemplates_SelectedItemChanged(object sender, EventArgs e)
		{
			ArrayList arSelected = lstTemplates.Selected();

			if (arSelected.Count > 0)
			{
				string sName = (string)arSelected[0];
	
				if (txtTemplateName!=null)
				{
					//Save
					txtTemplateName.Text=sName;

					//clear selection
					lstTemplates.SelectAll(false);
				}
				else
				{
					//Open
					this.Close();
				}
			}
		}

		/// <summary>
		/// Empty after a cancel or a declined overwrite. Otherwise it returns the text box contents
		/// for save and delete, or, for open, the list pick only when exactly one item is selected.
		/// </summary>
		public string SelectedTemplate
		{
			get
			{
				if (!m_bSave)
				{
					//we have cancelled
					return string.Empty;
				}

				if (txtTemplateName!=null)
				{
					//this one was a save
					return txtTemplateName.Text;
				}
				else
				{
					//An OPEN..we expect only one here
					ArrayList arSelected = lstTemplates.Selected();
					if(arSelected.Count==1)
					{
						return (string) arSelected[0];
					}
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Reads the check box that only the save layout creates.
		/// </summary>
		public bool IsFavorite
		{
			get{return chkSaveAsFavorite.Checked;}
		}

		/// <summary>
		/// Closing runs the closing check next, which can still set m_bSave back to false.
		/// </summary>
		private void mnuSave_Click(object sender, EventArgs e)
		{
			m_bSave = true;
			this.Close();
		}

		private void mnuCancel_Click(object sender, EventArgs e)
		{
			m_bSave = false;
			this.Close();
		}

		/// <summary>
		/// For a save, compares the typed name with every stored name, exact and case-sensitive,
		/// and asks before overwriting. Answering No sets m_bSave to false but does not cancel the
		/// close, so the form closes and returns an empty name. The delete layout has no check box
		/// and takes the else branch.
		/// </summary>
		private void frmTemplate_Closing(object sender, CancelEventArgs e)
		{
			//If we've cancelled..continue on as normal
			if (!m_bSave) return;

			if ((txtTemplateName!=null)
				&& (chkSaveAsFavorite!=null))
			{
				//'Save' style (as opposed to 'Open')

				//Check for template overwrite
				string sName = txtTemplateName.Text;
				bool bFound = false;
				
				ArrayList templates = TaskDB.GetTemplateList();
				for(int i=0; (i<templates.Count) && !bFound; i++)
				{
					if (sName== templates[i].ToString())
					{
						bFound = true;
					}
				}

				//new or overwrite
				if (bFound)
				{
					//overwrite
					DialogResult r = MessageBox.Show("A template named '"+sName+"' already exists.\n\rOverwrite?", Global.Const.AppName, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
					if (r==DialogResult.Yes)
					{
						m_bSave = true;
					}
					else
					{
						m_bSave = false;
					}
				}
				else
				{
					m_bSave = true;
				}
			}
			else
			{
				m_bSave = true;
			}
		}

		/// <summary>
		/// Each help item opens the same help file at the anchor for its layout.
		/// </summary>
		private void mnuHelpSave_Click(object sender, EventArgs e)
		{
			OpenNETCF.Diagnostics.Process.Start("peghelp.exe", "ptc.htm#save_template");
		}

		private void mnuHelpOpen_Click(object sender, EventArgs e)
		{
			OpenNETCF.Diagnostics.Process.Start("peghelp.exe", "ptc.htm#open_template");
		}

		private void mnuHelpDelete_Click(object sender, EventArgs e)
		{
			OpenNETCF.Diagnostics.Process.Start("peghelp.exe", "ptc.htm#delete_template");
		}
	}
}
