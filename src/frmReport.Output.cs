using System;
using System.Collections;
using System.Net;
using System.Text;

namespace PocketTimeCard
{
	/// <summary>
	/// The report itself, built from GetPivotTable's rows: the ticked fields, then one column per
	/// day from the begin date to the end date, as HTML or as CSV.
	/// </summary>
	public partial class frmReport
	{
		/// <summary>
		/// Returns the header row, then one row of cells per report row. A row holds 0
		/// description, 1 project, 2 category, 3 notes, then 11 slots a day: the elapsed time and
		/// begin/end 1 to 5.
		/// </summary>
		private ArrayList CreateTable(ArrayList ar)
		{
			bool[] bFields = { chkDescriptions.Checked, chkProjects.Checked, chkCategories.Checked, chkNotes.Checked };
			string[] sFieldNames = { "Description", "Project", "Category", "Notes" };
			ArrayList header = new ArrayList();
			for (int i = 0; i < 4; i++)
				if (bFields[i])
					header.Add(sFieldNames[i]);
			int iDays = 0;
			for (DateTime dt = dpBeginDate.Value.Date; dt <= dpEndDate.Value.Date; dt = dt.AddDays(1), iDays++)
				header.Add(dt.ToShortDateString());

			ArrayList table = new ArrayList();
			table.Add(header.ToArray(typeof(string)));
			foreach (string[] s in ar)
			{
				ArrayList row = new ArrayList();
				for (int i = 0; i < 4; i++)
					if (bFields[i])
						row.Add(s[i]);
				for (int d = 0; d < iDays; d++)
				{
					if (radioElapsedTime.Checked)
					{
						row.Add(s[4 + d * 11]);
						continue;
					}
					ArrayList times = new ArrayList();
					for (int p = 0; p < 5; p++)
						if (s[5 + d * 11 + p * 2] != string.Empty)
							times.Add(s[5 + d * 11 + p * 2] + " - " + s[6 + d * 11 + p * 2]);
					row.Add(string.Join(", ", (string[])times.ToArray(typeof(string))));
				}
				table.Add(row.ToArray(typeof(string)));
			}
			return table;
		}

		private string CreateHTML(ArrayList ar)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("<html><head><title>" + WebUtility.HtmlEncode(txtTitle.Text) + "</title></head><body>\r\n");
			sb.Append("<h2>" + WebUtility.HtmlEncode(txtTitle.Text) + "</h2>\r\n");
			sb.Append("<h3>" + WebUtility.HtmlEncode(txtSubTitle.Text) + "</h3>\r\n");
			sb.Append("<table border=\"1\">\r\n");
			string sCell = "th";
			foreach (string[] row in CreateTable(ar))
			{
				sb.Append("<tr>");
				foreach (string sValue in row)
					sb.Append("<" + sCell + ">" + WebUtility.HtmlEncode(sValue) + "</" + sCell + ">");
				sb.Append("</tr>\r\n");
				sCell = "td";
			}
			sb.Append("</table>\r\n");
			sb.Append("<p>" + WebUtility.HtmlEncode(txtFooter.Text) + "</p>\r\n");
			sb.Append("</body></html>\r\n");
			return sb.ToString();
		}

		/// <summary>
		/// A header line, then a line per row. A value holding a comma, a quote or a line break is
		/// quoted, its quotes doubled.
		/// </summary>
		private string CreateCSV(ArrayList ar)
		{
			StringBuilder sb = new StringBuilder();
			foreach (string[] row in CreateTable(ar))
			{
				for (int i = 0; i < row.Length; i++)
				{
					string sValue = row[i];
					if (sValue.IndexOfAny(new char[] { ',', '"', '\r', '\n' }) >= 0)
						sValue = "\"" + sValue.Replace("\"", "\"\"") + "\"";
					sb.Append(i == 0 ? sValue : "," + sValue);
				}
				sb.Append("\r\n");
			}
			return sb.ToString();
		}
	}
}
