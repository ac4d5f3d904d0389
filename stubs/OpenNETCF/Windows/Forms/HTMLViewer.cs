// Stand-in for OpenNETCF.Windows.Forms.HTMLViewer, an HTML renderer: it renders nothing and shows
// the page's text, a table row a line and its cells apart by tabs.
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace OpenNETCF.Windows.Forms
{
	public class HTMLViewer : TextBox
	{
		private string m_source;

		public HTMLViewer()
		{
			Multiline = true;
			ReadOnly = true;
			ScrollBars = ScrollBars.Both;
		}

		public string Source
		{
			get { return m_source; }
			set
			{
				m_source = value;
				string sText = Regex.Replace(value, @"</(tr|h\d|p|title)>|<br\s*/?>", "\r\n", RegexOptions.IgnoreCase);
				sText = Regex.Replace(sText, @"</t[dh]>", "\t", RegexOptions.IgnoreCase);
				Text = WebUtility.HtmlDecode(Regex.Replace(sText, "<[^>]*>", ""));
			}
		}
	}
}
