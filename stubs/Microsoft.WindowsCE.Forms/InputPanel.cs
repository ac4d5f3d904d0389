// Stand-in for Microsoft.WindowsCE.Forms.InputPanel, the handheld's soft keyboard. There is no
// keyboard to show here: it only keeps Enabled, raises EnabledChanged and reports the desktop area
// of a 240x320 screen that the keyboard would leave free.
using System;
using System.Drawing;

namespace Microsoft.WindowsCE.Forms
{
	public class InputPanel
	{
		private bool m_bEnabled;

		public event EventHandler EnabledChanged;

		public bool Enabled
		{
			get { return m_bEnabled; }
			set
			{
				if (m_bEnabled == value)
					return;
				m_bEnabled = value;
				if (EnabledChanged != null)
					EnabledChanged(this, EventArgs.Empty);
			}
		}

		public Rectangle VisibleDesktop
		{
			get { return new Rectangle(0, 26, 240, m_bEnabled ? 188 : 268); }
		}
	}
}
