/*
 * Shows a block of HTML in a form by placing an HTMLViewer over the whole form, sized to the form
 * once at construction; disposing the form disposes the viewer first.
 */
using System.Drawing;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using OpenNETCF.Data;

namespace PocketTimeCard
{
	public class frmReportPreview : System.Windows.Forms.Form
	{
		OpenNETCF.Windows.Forms.HTMLViewer html;

		public frmReportPreview(string sHTMLSource)
		{
			InitializeComponent();

			html = new OpenNETCF.Windows.Forms.HTMLViewer();
			html.Location = new Point(0,0);
			html.Size = new Size(Width, Height);
			html.Source = sHTMLSource;
			html.Parent = this;
			html.Show();
		}

		protected override void Dispose( bool disposing )
		{
			if( html != null ){html.Dispose();}html=null;
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			// 
			// frmReportPreview
			// 

			this.Text = Global.Const.AppName;
		}

	}
}
