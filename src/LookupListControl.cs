using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Collections;
using System.Windows.Forms;
using OpenNETCF.Windows.Forms;

namespace PocketTimeCard
{
	/// <summary>
	/// Owner-drawn list of lookup items. Each row shows the abbreviation in bold above the
	/// description in regular type, drawn over a background picture, with a vertical scroll bar on
	/// the right.
	/// </summary>
	public class LookupListControl : Control
	{
		private class Const  
		{
			public const string FontName = "Arial";
			public const float FontSize = 9;
			public const int IconSize = 13;		// icon size
			public const int TextLimit = 40;	// Character limit on the front text; 40 characters when NON-BOLD
			public const int BoldTextLimit = 15;// Character limit on the front text; 15 characters when BOLD
			public const int ColTask = 15;		// X-position of task icon
			public const int ColDate = 155;		// X-position of date icon
			public const int ScrollBarWidth = 14;		// Width of the scroll bar
			public const int ProgressHeight = 8;		// Budget Progress bar height
			public const int ProgressWidth = 48;		// Budget Progress bar width

			public static Color ForeColor = SystemColors.WindowText;	// normal text color
			public static Color BackColor = SystemColors.Window;			// normal background color
			public static Color SelBackColor = SystemColors.Highlight;		// Selected item background color
			public static Color SelForeColor = SystemColors.HighlightText;		//  selected text color
			public static Color ClosedForeColor = Color.Gray;	// closed item text color
			public static Color OpenForeColor=Color.Red;		// open item text color
			public static Color SepLine = Color.DarkGray;		// color of the separation line between items
			public static Color ProgressColor = Color.Peru;		// color of the budget progress bar
			public static Color ProgressCompleteColor = Color.Gray;	// color of the budget progress bar when the item is closed
			public static Color ProgressFrameColor = Color.Gray;	// color of the frame around budget progress bar when the item is closed
		}

		// item list
		private ArrayList m_list;
		// selected item position
		int m_selItem = -1;
		// index of the first item in the view
		private int m_topItem;
		// count of visible items
		private int m_visibleCount;
		// items' height in pixels
		private int m_itemHeight;
		// detail text height in pixels;
		private int m_textHeight;
		// scroll bar object
		private VScrollBar m_scrollBar;
		// current scroll position (item number)
		private int m_scrollValue;
		// indicates that its time to recalc scroll bar parameters;
		bool m_scrollDirty = true;
		Bitmap m_bmp;
		// icons array
		Bitmap[] m_icons;
		ImageAttributes m_iconAttributes;
		// fonts and GDI objects
		Font m_fontSummary;
		Font m_fontDetails;
		Pen m_penSep;
		Pen m_penProgress;
		SolidBrush m_brushText;
		SolidBrush m_brushClosedText;
		SolidBrush m_brushSelText;
		SolidBrush m_brushSelBack;
		SolidBrush m_brushProgress;
		SolidBrush m_brushProgressComplete;
		SolidBrush m_brushOpenText;

		// background image
		private Image backgroundImage;

		/// <summary>
		/// The background image is stretched over the whole client area on every paint, so it must
		/// be non-null before the first paint.
		/// </summary>
		public LookupListControl(Image iBackground)
		{
			// initialize background image
			backgroundImage = iBackground;
			// initialize control's colors
			BackColor = Const.BackColor;
			ForeColor = Const.ForeColor;

			// init GDI resources
			CreateGdiObjects();
			// init icons array
			m_icons = new Bitmap[1];
			m_icons[0] = Global.LoadImage("pri_normal.bmp");

			m_iconAttributes = new ImageAttributes();
			// Using yellow as both the low and high key makes pure yellow pixels transparent when
			// an icon is drawn with these attributes.
			m_iconAttributes.SetColorKey(Color.Yellow, Color.Yellow);
			// create item list
			m_list = new ArrayList();
			// create scroll bar
			m_scrollBar = new VScrollBar();
			m_scrollBar.ValueChanged+=new EventHandler(scrollBar_ValueChanged);
			// The scroll bar is a child control; its bounds are set on the first paint, once Width
			// and Height are known.
			Controls.Add(m_scrollBar);
		}

		protected override void Dispose(bool disposing)
		{
			// free managed objects
			if (m_scrollBar != null) {
				m_scrollBar.Dispose();
				m_scrollBar = null;
			}
			// free bitmaps
			if (m_bmp != null) {
				m_bmp.Dispose();
				m_bmp = null;
			}
			// free icons array
			if (m_icons != null)
				m_icons[0].Dispose();
			m_icons = null;
			m_iconAttributes = null;
			// free GDI-objects
			if (m_fontSummary != null) {
				m_fontSummary.Dispose();
				m_fontSummary = null;
			}
			if(m_fontDetails != null) {
				m_fontDetails.Dispose();
				m_fontDetails = null;
			}
			if (m_penSep != null) {
				m_penSep.Dispose();
				m_penSep = null;
			}
			if(m_penProgress != null) {
				m_penProgress.Dispose();
				m_penProgress = null;
			}
			if (m_brushText != null) {
				m_brushText.Dispose();
				m_brushText = null;
			}
			if (m_brushClosedText != null) {
				m_brushClosedText.Dispose();
				m_brushClosedText = null;
			}
			if (m_brushSelText != null) {
				m_brushSelText.Dispose();
				m_brushSelText = null;
			}
			if (m_brushSelBack != null) {
				m_brushSelBack.Dispose();
				m_brushSelBack = null;
			}
			if (m_brushProgress != null) {
				m_brushProgress.Dispose();
				m_brushProgress = null;
			}
			if(m_brushProgressComplete != null) {
				m_brushProgressComplete.Dispose();
				m_brushProgressComplete = null;
			}
			if (m_brushOpenText != null) {
				m_brushOpenText.Dispose();
				m_brushOpenText = null;
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Returns an empty string when nothing is selected (-1).
		/// </summary>
		public string SelectedLookup
		{
			get
			{
				if (m_selItem < 0) {
					return string.Empty;
				}
				LookupListItem listItem = m_list[m_selItem] as LookupListItem;
				return listItem.Abbreviation;
			}
		}

		public int SelectedItem
		{
			get
			{
				return m_selItem;
			}
			set
			{
				// Accepts -1 (no selection) up to the last index. Out-of-range values and the
				// current value are ignored, with no repaint.
				if (value >= -1 && value < m_list.Count && value != m_selItem) {
					m_selItem = value;
					Invalidate();
				}
			}
		}

		public Image BackgroundImage
		{
			set
			{
				backgroundImage.Dispose();
				backgroundImage = null;
				backgroundImage = value;
			}
		}

		public void AddItem(LookupListItem item)
		{
			m_list.Add(item);
			// Adding does not repaint; the scroll range is recomputed at the next paint.
			m_scrollDirty = true;
		}

		// Remove all items from the list
		public void ClearList()
		{
			m_list.Clear();
			m_selItem = -1;
			m_scrollDirty = true;
			Invalidate();
		}

		// Clear scroll position and selected item
		public void ResetScrollPos()
		{
			// The scroll bar itself only moves at the next paint, when the dirty flag makes
			// RecalcScrollBar push m_scrollValue into it.
			m_scrollValue = 0;
			m_selItem = -1;
			m_scrollDirty = true;
			Invalidate();
		}

		/// <summary>
		/// Double-buffered: items are drawn into m_bmp and copied to the screen in one call.
		/// RecalcItems must run before DrawItems because it sets m_topItem and m_visibleCount.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			// create memory bitmap
			CreateMemoryBitmap();
			// recalc item parameters
			RecalcItems(e.Graphics);
			// create memory device context
			Graphics gr = Graphics.FromImage(m_bmp);
			// paint items
			DrawItems(gr);
			e.Graphics.DrawImage(m_bmp, 0, 0);
			gr.Dispose();
		}

		/// <summary>
		/// Left empty because DrawItems covers the whole area with the background image, which
		/// avoids flicker.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// nothing to do
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			// check if the item has been selected
			m_selItem = HitTest(e.X, e.Y);
			Invalidate();
			// Update repaints now, so the highlight shows before the base MouseDown handlers run.
			Update();
			base.OnMouseDown(e);
		}

		private void scrollBar_ValueChanged(object sender, EventArgs e)
		{
			// update scroll value
			m_scrollValue = m_scrollBar.Value;
			Invalidate();
		}

		/// <summary>
		/// Rows are two text lines plus 5 pixels. For example, a 14-pixel "W" gives 33-pixel rows.
		/// </summary>
		private void RecalcItems(Graphics g)
		{
			// calculate text parameters
			m_textHeight = g.MeasureString("W", m_fontSummary).ToSize().Height;
			m_itemHeight = m_textHeight * 2 + 5;
			// set view parameters
			m_topItem = m_scrollValue;
			// Rounds up so a partly visible bottom row counts: Height 200 gives (200 + 32) / 33 =
			// 7.
			m_visibleCount = (Height + m_itemHeight - 1) / m_itemHeight;
			// recalc scroll bar variables
			if( m_scrollDirty)
				RecalcScrollBar();
		}

		private void RecalcScrollBar()
		{
			// LargeChange is one less than the visible rows, with a minimum of 1, so paging keeps
			// one row of overlap. The bar is disabled when every item fits.
			m_scrollBar.Maximum = m_list.Count;
			m_scrollBar.LargeChange = Math.Max(m_visibleCount - 1, 1);
			m_scrollBar.Enabled = (m_visibleCount < m_list.Count);
			m_scrollBar.Value = m_scrollValue;
			// Clearing the flag before the Invalidate keeps the follow-up paint from recalculating
			// again.
			m_scrollDirty = false;
			Invalidate();
		}

		private void DrawItems(Graphics g)
		{
			Rectangle rSrc = new Rectangle(0, 0, backgroundImage.Width, backgroundImage.Height);
			g.DrawImage(backgroundImage, ClientRectangle, rSrc, GraphicsUnit.Pixel);

			// Excludes the scroll bar strip. The height is one less so the frame's bottom edge
			// falls inside the bitmap.
			Rectangle rc = new Rectangle(0, 0, Width - Const.ScrollBarWidth, Height - 1);		// this is the drawing region
			SolidBrush textBrush = null;
			int y = 0;
			int index = 0;
			// draw items
			for (int i = 0; i < m_visibleCount; i++)
			{
				// get current item
				index = i + m_topItem;
				// Rows past the end of the list show only the background.
				if (index < m_list.Count)
				{
					// select drawing color
					bool selected = m_selItem == index;
					if (selected)
						g.FillRectangle(m_brushSelBack, 0, y, rc.Width, m_itemHeight);

					// get current listitem structure
					LookupListItem currentItem = m_list[index] as LookupListItem;

					// draw icon and text
					textBrush  = m_brushText;
					// draw summary and details text
					string summary = currentItem.Abbreviation;
					// Text over 40 characters is cut to 40 and "..." is appended, so 45 characters
					// become 43.
					if (summary.Length > Const.TextLimit)
						summary = summary.Substring(0, Const.TextLimit) + "...";
					g.DrawString(summary, m_fontSummary, selected ? m_brushSelText : textBrush , Const.ColTask, y + 2);
					string detail = currentItem.Description;
					if (detail.Length > Const.TextLimit)
						detail = detail.Substring(0, Const.TextLimit) + "...";
					int yPos = y + m_textHeight;

					g.DrawString(detail, m_fontDetails, selected ? m_brushSelText : textBrush, Const.ColTask, yPos);

					// step down
					y += m_itemHeight;
					// test for view border
					if (y < Height)
						g.DrawLine(m_penSep, 0, y, rc.Width, y);
				}
			}
			// draw frame
			Pen penDark = new Pen(Color.Black);
			g.DrawRectangle(penDark, rc);
			// free local GDI resources
			if(penDark != null)
				penDark.Dispose();
			g.Dispose();
		}

		private void DrawProgress(Graphics g, int progress, bool enabled, int x, int y)
		{
			// Fill width is the progress percent of ProgressWidth in integer math: 50 gives 24
			// pixels, and 100 fills the 48-pixel frame.
			g.FillRectangle(enabled ? m_brushProgress : m_brushProgressComplete, x, y + 2, progress * Const.ProgressWidth / 100, Const.ProgressHeight);
			g.DrawRectangle(m_penProgress, x, y + 2, Const.ProgressWidth, Const.ProgressHeight);
			g.Dispose();
		}

		/// <summary>
		/// Returns the list index of the row under y, or -1. Only y is tested, and the comparisons
		/// are strict, so y on a row boundary returns -1.
		/// </summary>
		public int HitTest(int x, int y)
		{
			int yTop = 0;
			int i;
			for (i = 0; i < m_visibleCount; i++)
			{
				int item = i + m_topItem;
				if (item >= m_list.Count)
					return -1;
				if (y > yTop && y < yTop + m_itemHeight)		// Check the Y, but could be updated to check X as well
					return item;
				yTop += m_itemHeight;
				// Stops once the rows run past the control's bottom.
				if (yTop > Height)
					return -1;
			}
			return -1;
		}

		private void CreateGdiObjects()
		{
			// Both fonts share a name and size; only the summary is bold.
			m_fontSummary = new Font(Const.FontName, Const.FontSize, FontStyle.Bold);
			m_fontDetails = new Font(Const.FontName, Const.FontSize, FontStyle.Regular);
			// Uses ForeColor, so the constructor sets ForeColor before calling this.
			m_brushText = new SolidBrush(ForeColor);
			m_brushClosedText = new SolidBrush(Const.ClosedForeColor);
			m_brushOpenText=new SolidBrush(Const.OpenForeColor);
			m_brushSelText = new SolidBrush(Const.SelForeColor);
			m_brushSelBack = new SolidBrush(Const.SelBackColor);
			m_penSep = new Pen(Const.SepLine);
			m_brushProgress = new SolidBrush(Const.ProgressColor);
			m_brushProgressComplete = new SolidBrush(Const.ProgressCompleteColor);
			m_penProgress = new Pen(Const.ProgressFrameColor);
		}

		private void CreateMemoryBitmap()
		{
			// create memory bitmap
			if (m_bmp == null) {
				// Built only once, sized from Width and Height at the first paint, without the
				// scroll bar strip.
				m_bmp = new Bitmap(Width - Const.ScrollBarWidth, Height);
				// set scroll bar parameters
				m_scrollBar.Left = Width - Const.ScrollBarWidth;
				m_scrollBar.Top = 0;
				m_scrollBar.Width = Const.ScrollBarWidth;
				m_scrollBar.Height = Height;
			}
		}
	}
}
