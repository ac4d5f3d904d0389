// Part of the replacement for InTheHand.AdoceNet over SQLite: the rows that a query returned,
// walked one at a time.
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;

namespace InTheHand.AdoceNet
{
	public class Recordset : IEnumerable, IDisposable
	{
		private string[] m_names = new string[0];
		private ArrayList m_rows = new ArrayList();
		private int m_position;
		private int m_state = (int)ConnectionState.Closed;

		public Recordset()
		{
		}

		internal Recordset(string[] sNames, ArrayList arRows)
		{
			m_names = sNames;
			m_rows = arRows;
			m_state = (int)ConnectionState.Open;
		}

		/// <summary>
		/// Takes only "CREATE DATABASE 'path'", which makes an empty database file.
		/// </summary>
		public void Open(string sSQL)
		{
			Match m = Regex.Match(sSQL, @"^\s*create\s+database\s+'(.*)'\s*$", RegexOptions.IgnoreCase);
			if (!m.Success)
				throw new NotSupportedException(sSQL);
			File.Create(m.Groups[1].Value.Replace("''", "'")).Close();
		}

		public int State
		{
			get { return m_state; }
		}

		public bool EOF
		{
			get { return m_position >= m_rows.Count; }
		}

		public FieldCollection Fields
		{
			get { return new FieldCollection(m_names, (object[])m_rows[m_position]); }
		}

		public void MoveFirst()
		{
			m_position = 0;
		}

		public void MoveNext()
		{
			m_position++;
		}

		/// <summary>
		/// Yields the current row and each one after it, moving the recordset along.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			for (; !EOF; MoveNext())
				yield return Fields;
		}

		public void Close()
		{
			m_state = (int)ConnectionState.Closed;
		}

		public void Dispose()
		{
			Close();
		}
	}
}
