// Replacement for InTheHand.AdoceNet, the handheld's database API, over SQLite (Mono.Data.Sqlite).
// The SQL that the program sends stays as it is; what differs from SQLite is done here:
// "delete TABLE where ..." gets its FROM, and a datetime column compares and sorts as a date
// through the DATE collation, so that the short-date strings that the program writes work.
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace InTheHand.AdoceNet
{
	public class Connection : IDisposable
	{
		private SqliteConnection m_cn;

		static Connection()
		{
			SqliteFunction.RegisterFunction(typeof(DateCollation));
		}

		public ConnectionState State
		{
			get { return m_cn == null ? ConnectionState.Closed : m_cn.State; }
		}

		/// <summary>
		/// Opens an existing data file; a missing file fails, and a file that is no database
		/// fails on its first statement.
		/// </summary>
		public void Open(string sFileName)
		{
			m_cn = new SqliteConnection("Data Source=" + sFileName + ";FailIfMissing=True");
			m_cn.Open();
		}

		/// <summary>
		/// Runs a query and reads all of its rows at once, so the connection is free for other
		/// statements while the recordset is walked.
		/// </summary>
		public Recordset Execute(string sSQL)
		{
			using (SqliteCommand cmd = new SqliteCommand(Translate(sSQL), m_cn))
			using (SqliteDataReader reader = cmd.ExecuteReader())
			{
				string[] sNames = new string[reader.FieldCount];
				for (int i = 0; i < sNames.Length; i++)
					sNames[i] = reader.GetName(i);
				ArrayList arRows = new ArrayList();
				while (reader.Read())
				{
					object[] values = new object[sNames.Length];
					for (int i = 0; i < values.Length; i++)
					{
						if (reader.IsDBNull(i))
							values[i] = DBNull.Value;
						else if (string.Compare(reader.GetDataTypeName(i), "datetime", true) == 0)
							values[i] = DateTime.Parse(reader.GetString(i));
						else
							values[i] = reader.GetValue(i);
					}
					arRows.Add(values);
				}
				return new Recordset(sNames, arRows);
			}
		}

		public int ExecuteNonQuery(string sSQL)
		{
			using (SqliteCommand cmd = new SqliteCommand(Translate(sSQL), m_cn))
				return cmd.ExecuteNonQuery();
		}

		public void Close()
		{
			if (m_cn != null)
				m_cn.Close();
		}

		public void Dispose()
		{
			if (m_cn != null)
				m_cn.Dispose();
			m_cn = null;
		}

		private static string Translate(string sSQL)
		{
			sSQL = Regex.Replace(sSQL, @"^\s*delete\s+(?!from\b)", "delete from ", RegexOptions.IgnoreCase);
			if (Regex.IsMatch(sSQL, @"^\s*create\s+table\b", RegexOptions.IgnoreCase))
				sSQL = Regex.Replace(sSQL, @"\bdatetime\b", "datetime collate DATE", RegexOptions.IgnoreCase);
			return sSQL;
		}

		/// <summary>
		/// Compares two values as dates when both read as dates, and as text otherwise.
		/// </summary>
		[SqliteFunction(Name = "DATE", FuncType = FunctionType.Collation)]
		private class DateCollation : SqliteFunction
		{
			public override int Compare(string sParam1, string sParam2)
			{
				DateTime dt1, dt2;
				if (DateTime.TryParse(sParam1, out dt1) && DateTime.TryParse(sParam2, out dt2))
					return dt1.CompareTo(dt2);
				return string.CompareOrdinal(sParam1, sParam2);
			}
		}
	}
}
