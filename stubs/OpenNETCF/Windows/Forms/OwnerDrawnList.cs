// Stand-in for OpenNETCF.Windows.Forms.OwnerDrawnList: a small list control that paints each of
// its Items through OnDrawItem, one ItemHeight row each, the SelectedIndex row as Selected.
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace OpenNETCF.Windows.Forms
{
	public enum DrawItemState { None = 0, Selected = 1 }

	public class OwnerDrawnList : Control
	{
		private ArrayList m_items = new ArrayList();
		private int m_itemHeight = 16;
		private int m_selectedIndex = -1;
		private bool m_bShowScrollbar = true;

		public ArrayList Items
		{
			get { return m_items; }
		}

		public int ItemHeight
		{
			get { return m_itemHeight; }
			set { m_itemHeight = value; Invalidate(); }
		}

		public bool ShowScrollbar
		{
			get { return m_bShowScrollbar; }
			// This stub only stores the flag, draws no scrollbar and paints every row from the
			// top, whereas OpenNETCF's list shows a scrollbar and scrolls its rows.
			set { m_bShowScrollbar = value; }
		}

		public int SelectedIndex
		{
			get { return m_selectedIndex; }
			set { m_selectedIndex = value; Invalidate(); }
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.Clear(BackColor);
			for (int i = 0; i < m_items.Count; i++)
			{
				DrawItemState state = (i == m_selectedIndex) ? DrawItemState.Selected : DrawItemState.None;
				Rectangle rc = new Rectangle(0, i * m_itemHeight, Width, m_itemHeight);
				OnDrawItem(this, new DrawItemEventArgs(e.Graphics, Font, rc, i, state));
			}
			base.OnPaint(e);
		}

		protected virtual void OnDrawItem(object sender, DrawItemEventArgs e)
		{
		}
	}
}
