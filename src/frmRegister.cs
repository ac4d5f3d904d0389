/*
 * Shows a registration dialog that either accepts a code or lets the user continue in preview
 * mode. Register compares the typed text with one fixed code; on a match it saves that code under
 * "UID" through Settings, sets the flag exposed by Registered and closes, otherwise it shows an
 * error and stays open. The caller should read Registered after the form closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PocketTimeCard
{
	public class frmRegister : System.Windows.Forms.Form
	{

		private System.Windows.Forms.Button btnRegister;
		private System.Windows.Forms.TextBox txtRegistrationNumber;
		private System.Windows.Forms.Button btnPreview;
		private Microsoft.WindowsCE.Forms.InputPanel inputPanel1;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.Label lblRegister;
		/// <summary>
		/// Starts false, so any close other than a matching code reports unregistered.
		/// </summary>
		private bool m_bRegistered;

		public frmRegister()
		{
			InitializeComponent();
			m_bRegistered = false;

			lblRegister.Text = "Pocket Time Card Evaluation Version\r\n\r\n" + "Please register at www.handango.com and enter registration code below.\r\n\r\n"
				+ "If you choose to preview Pocket Time Card, you will be limited to entering 10 tasks.";
		}

		public bool Registered
		{
			get {return m_bRegistered;}
		}

		protected override void Dispose( bool disposing ) 
		{
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.btnRegister = new System.Windows.Forms.Button();
			this.txtRegistrationNumber = new System.Windows.Forms.TextBox();
			this.btnPreview = new System.Windows.Forms.Button();
			this.lblRegister = new System.Windows.Forms.Label();
			this.inputPanel1 = new Microsoft.WindowsCE.Forms.InputPanel();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			// 
			// btnRegister
			// 
			this.btnRegister.Location = new System.Drawing.Point(40, 160);
			this.btnRegister.Size = new System.Drawing.Size(64, 24);
			this.btnRegister.Text = "Register";
			this.btnRegister.Click += new System.EventHandler(this.btnRegister_Click);
			// 
			// txtRegistrationNumber
			// 
			this.txtRegistrationNumber.Location = new System.Drawing.Point(40, 128);
			this.txtRegistrationNumber.Size = new System.Drawing.Size(160, 22);
			this.txtRegistrationNumber.Text = "";
			// 
			// btnPreview
			// 
			this.btnPreview.Location = new System.Drawing.Point(128, 160);
			this.btnPreview.Size = new System.Drawing.Size(72, 24);
			this.btnPreview.Text = "Preview";
			this.btnPreview.Click += new System.EventHandler(this.btnPreview_Click);
			// 
			// lblRegister
			// 
			this.lblRegister.Location = new System.Drawing.Point(8, 8);
			this.lblRegister.Size = new System.Drawing.Size(224, 120);
			// 
			// frmRegister
			// 
			this.Controls.Add(this.lblRegister);
			this.Controls.Add(this.btnPreview);
			this.Controls.Add(this.txtRegistrationNumber);
			this.Controls.Add(this.btnRegister);
			this.Menu = this.mainMenu1;
			this.Text = "Pocket Time Card";
		}
		#endregion

		private void btnRegister_Click(object sender, System.EventArgs e)
		{
			// Exact, case-sensitive comparison with no trimming, so added spaces fail.
			if(txtRegistrationNumber.Text == "UXQ9DX")
			{
				Settings objSettings;
				objSettings = new Settings();
				objSettings.SetValue("UID", "UXQ9DX");
				MessageBox.Show("Thank you for registering Pocket Time Card.", Global.Const.AppName, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
				// Set before Close so the caller sees true afterwards.
				m_bRegistered = true;
				this.Close();
			}
			else
			{
				MessageBox.Show("Not a valid registration code\r\nTry again.", Global.Const.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1 );
			}
		}

		/// <summary>
		/// Saves nothing; Registered stays false.
		/// </summary>
		private void btnPreview_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
	}
}
