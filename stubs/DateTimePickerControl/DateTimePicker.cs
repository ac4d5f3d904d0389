// Stand-in for the DateTimePickerControl library, a date picker for the handheld: it hands on to
// Windows Forms' own DateTimePicker, which opens and closes its calendar by itself.
namespace DateTimePickerControl
{
	using System;
	using System.Drawing;
	using System.Reflection;
	using System.Windows.Forms;

	public enum DateTimePickerFormat { Long = 1, Short = 2 }

	public class DateTimePicker : System.Windows.Forms.DateTimePicker
	{
		private DateTimePickerFormat m_format = DateTimePickerFormat.Long;
		private bool m_bNoDate;

		public DateTimePicker()
		{
			// Mono's calendar gives a day a cell of the font's Height, less than the line it
			// draws, and its line limit then draws no day at all: the limit is lifted. A pick of
			// the day that the calendar opened on is a pick too.
			FieldInfo field = typeof(System.Windows.Forms.DateTimePicker).GetField("month_calendar", BindingFlags.NonPublic | BindingFlags.Instance);
			FieldInfo format = typeof(MonthCalendar).GetField("centered_format", BindingFlags.NonPublic | BindingFlags.Instance);
			if (field != null && format != null)
			{
				MonthCalendar calendar = (MonthCalendar)field.GetValue(this);
				((StringFormat)format.GetValue(calendar)).FormatFlags &= ~StringFormatFlags.LineLimit;
				calendar.DateSelected += new DateRangeEventHandler(calendar_DateSelected);
			}
		}

		public new DateTimePickerFormat Format
		{
			get { return m_format; }
			set { m_format = value; ShowFormat(); }
		}

		/// <summary>
		/// The library holds "no date" as DateTime.MinValue: the picker then shows no date and
		/// gives DateTime.MinValue back until a date is picked.
		/// </summary>
		public new DateTime Value
		{
			get { return m_bNoDate ? DateTime.MinValue : base.Value; }
			set
			{
				m_bNoDate = value == DateTime.MinValue;
				if (!m_bNoDate)
					base.Value = value;
				ShowFormat();
			}
		}

		protected override void OnValueChanged(EventArgs e)
		{
			m_bNoDate = false;
			ShowFormat();
			base.OnValueChanged(e);
		}

		private void calendar_DateSelected(object sender, DateRangeEventArgs e)
		{
			if (m_bNoDate)
				OnValueChanged(EventArgs.Empty);
		}

		private void ShowFormat()
		{
			base.CustomFormat = " ";
			base.Format = m_bNoDate ? System.Windows.Forms.DateTimePickerFormat.Custom : (System.Windows.Forms.DateTimePickerFormat)m_format;
		}

		/// <summary>
		/// The library's way to close its calendar popup; Windows Forms closes it on its own.
		/// </summary>
		public void ShowPopup(bool bShow)
		{
		}
	}
}
