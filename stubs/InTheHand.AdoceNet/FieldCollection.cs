// Part of the replacement for InTheHand.AdoceNet over SQLite: one row's fields, and a field.
using System;

namespace InTheHand.AdoceNet
{
	public class FieldCollection
	{
		private string[] m_names;
		private object[] m_values;

		internal FieldCollection(string[] sNames, object[] values)
		{
			m_names = sNames;
			m_values = values;
		}

		/// <summary>
		/// The field of that column, or null when the row has no such column.
		/// </summary>
		public Field this[string sName]
		{
			get
			{
				for (int i = 0; i < m_names.Length; i++)
					if (string.Compare(m_names[i], sName, true) == 0)
						return this[i];
				return null;
			}
		}

		public Field this[int iIndex]
		{
			get { return new Field(m_values[iIndex]); }
		}
	}

	public class Field
	{
		private object m_value;

		internal Field(object value)
		{
			m_value = value;
		}

		/// <summary>
		/// DBNull for NULL, a DateTime for a datetime column.
		/// </summary>
		public object Value
		{
			get { return m_value; }
		}

		public override string ToString()
		{
			return m_value.ToString();
		}
	}
}
