using System;
using System.Collections;
using System.IO;

namespace PocketTimeCard
{
	/// <summary>
	/// Named string values kept in one settings file in the working folder, one "name=value" per
	/// line. Every new Settings reads the file again, and SetValue saves it at once.
	/// </summary>
	public class Settings
	{
		private const string FileName = "PocketTimeCard.settings";
		private Hashtable m_values = new Hashtable();
		private Hashtable m_defaults = new Hashtable();

		public Settings()
		{
			if (File.Exists(FileName))
			{
				foreach (string sLine in File.ReadAllLines(FileName))
				{
					int iPos = sLine.IndexOf('=');
					if (iPos > 0)
						m_values[sLine.Substring(0, iPos)] = sLine.Substring(iPos + 1);
				}
			}
		}

		/// <summary>
		/// Each row of sDefaults is a name and the value returned while nothing is stored for it.
		/// </summary>
		public Settings(string[,] sDefaults) : this()
		{
			for (int i = 0; i < sDefaults.GetLength(0); i++)
				m_defaults[sDefaults[i, 0]] = sDefaults[i, 1];
		}

		public string GetString(string sName)
		{
			if (m_values.ContainsKey(sName))
				return (string)m_values[sName];
			return (string)m_defaults[sName];
		}

		public bool GetBool(string sName)
		{
			return bool.Parse(GetString(sName));
		}

		public void SetValue(string sName, string sValue)
		{
			m_values[sName] = sValue;
			using (StreamWriter sw = new StreamWriter(FileName))
			{
				foreach (DictionaryEntry de in m_values)
					sw.WriteLine(de.Key + "=" + de.Value);
			}
		}

		public void SetValue(string sName, bool bValue)
		{
			SetValue(sName, bValue.ToString());
		}
	}
}
