// Part of the PocketOutlook stand-in: the items of a folder, with the store's filters. A filter
// compares properties with values, such as [Start] >= "12/14/2026" or [Complete] = false, joined
// by and / or (and binds first); dates compare as dates, by the day when no time is given.
using System;
using System.Collections;
using System.Linq;
using System.Text.RegularExpressions;

namespace PocketOutlook
{
	public class ItemCollection
	{
		private object[] m_items;
		private int m_found = -1;

		internal ItemCollection(object[] items)
		{
			m_items = items;
		}

		public bool IncludeRecurrences { get; set; }

		public int Count
		{
			get { return m_items.Length; }
		}

		/// <summary>
		/// Counted from 1.
		/// </summary>
		public object Item(int iIndex)
		{
			return m_items[iIndex - 1];
		}

		public ItemCollection Restrict(string sFilter)
		{
			return Restrict(item => Matches(item, sFilter));
		}

		internal ItemCollection Restrict(Func<object, bool> filter)
		{
			return new ItemCollection(m_items.Where(filter).ToArray());
		}

		/// <summary>
		/// The first item that the filter takes, or null; FindNext goes on from it.
		/// </summary>
		public object Find(string sFilter)
		{
			m_filter = sFilter;
			m_found = -1;
			return FindNext();
		}

		public object FindNext()
		{
			while (++m_found < m_items.Length)
				if (Matches(m_items[m_found], m_filter))
					return m_items[m_found];
			return null;
		}

		private string m_filter;

		/// <summary>
		/// Sorts by "[Property]", keeping the order of equal items.
		/// </summary>
		public void Sort(string sProperty, bool bDescending)
		{
			string sName = sProperty.Trim('[', ']');
			Func<object, object> key = item => item.GetType().GetProperty(sName).GetValue(item, null);
			m_items = (bDescending ? m_items.OrderByDescending(key) : m_items.OrderBy(key)).ToArray();
		}

		private static bool Matches(object item, string sFilter)
		{
			foreach (string sOr in Regex.Split(sFilter, @"\s+or\s+", RegexOptions.IgnoreCase))
			{
				bool bAll = true;
				foreach (string sAnd in Regex.Split(sOr, @"\s+and\s+", RegexOptions.IgnoreCase))
				{
					Match m = Regex.Match(sAnd.Trim(), "^\\[(\\w+)\\]\\s*(<=|>=|<>|=|<|>)\\s*\"?([^\"]*)\"?$");
					if (!m.Success)
						throw new ArgumentException("Bad filter: " + sFilter);
					object value = item.GetType().GetProperty(m.Groups[1].Value).GetValue(item, null);
					// A date given without a time takes in the whole of that day.
					if (value is DateTime && !m.Groups[3].Value.Contains(":"))
						value = ((DateTime)value).Date;
					int iCompare = ((IComparable)value).CompareTo(Convert.ChangeType(m.Groups[3].Value, value.GetType()));
					switch (m.Groups[2].Value)
					{
						case "=": bAll &= iCompare == 0; break;
						case "<>": bAll &= iCompare != 0; break;
						case "<": bAll &= iCompare < 0; break;
						case "<=": bAll &= iCompare <= 0; break;
						case ">": bAll &= iCompare > 0; break;
						case ">=": bAll &= iCompare >= 0; break;
					}
				}
				if (bAll)
					return true;
			}
			return false;
		}
	}
}
