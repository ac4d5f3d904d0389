// Stand-in for the DateTimePickerControl library, a date picker for the handheld: it hands on to
// Windows Forms' own DateTimePicker, which opens and closes its calendar by itself.
namespace DateTimePickerControl
{
	public enum DateTimePickerFormat { Long = 1, Short = 2 }

	public class DateTimePicker : System.Windows.Forms.DateTimePicker
	{
		public new DateTimePickerFormat Format
		{
			get { return (DateTimePickerFormat)base.Format; }
			set { base.Format = (System.Windows.Forms.DateTimePickerFormat)value; }
		}

		/// <summary>
		/// The library's way to close its calendar popup; Windows Forms closes it on its own.
		/// </summary>
		public void ShowPopup(bool bShow)
		{
		}
	}
}
