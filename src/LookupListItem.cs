namespace PocketTimeCard
{
	/// <summary>
	/// One row of the lookup list: the text that is picked and its explanation.
	/// </summary>
	public class LookupListItem
	{
		private string m_abbreviation;
		private string m_description;

		public LookupListItem(string sAbbreviation, string sDescription)
		{
			m_abbreviation = sAbbreviation;
			m_description = sDescription;
		}

		public string Abbreviation
		{
			get { return m_abbreviation; }
		}

		public string Description
		{
			get { return m_description; }
		}
	}
}
