using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Reflection;

namespace PocketTimeCard
{
	/// <summary>
	/// Summary description for TaskListControl.
	/// </summary>
	public class TaskListControl : Control
	{
        private class Const
        {
            public static Color ForeColor = SystemColors.WindowText;
            public static Color BackColor = SystemColors.Window;
            public static Color SelBackColor = SystemColors.Highlight;
            public static Color SelForeColor = SystemColors.HighlightText;
            public static Color ClosedForeColor = Color.Gray;
            public static Color OpenForeColor = Color.Red;
            public static Color SepLine = Color.DarkGray;
            public static Color ProgressColor = Color.Peru;
            public static Color ProgressCompleteColor = Color.Gray;
            public static Color ProgressFrameColor = Color.Gray;

            public const string FontName = "Arial";
            public const float FontSize = 9;

            public const int IconSize = 13;

            public const int TextLimit = 30;
            public const int BoldTextLimit = 15;

            public const int ColTask = 15;
            public const int ColDate = 155;

            public const int ScrollBarWidth = 14;
            
            public const int ProgressHeight = 8;
            public const int ProgressWidth = 48;

            public const string StatusOpen = "Open";

            public const string MultipleTimes = "Multiple Times During Day";
            public const string NoTimes = "";
        };

        // List of TaskListItem objects
		private ArrayList m_list = null;

		// Item indexes in the list for an internal offset calculation
		private int m_topItem;
		private int m_visibleCount;

		// Item's height and beginning
		private int m_itemHeight;
		private int m_textHeight;

		// Scroll Bar to handle vertical scroll
		private System.Windows.Forms.VScrollBar m_scrollBar;
		private int m_scrollValue;

        // Selected item
		private int m_selItem = -1;

		// Persistent Bitmap to avoid flickering
		private Bitmap m_bmp = null;

		// List icons pool - not sure there will ever be more than one
		private Bitmap [] m_icons = null;
		private ImageAttributes m_iconAttributes = null;

		// All the WinGDI objects I need for painting
		private Font m_fontSummary;
		private Font m_fontDetails;
		private Pen m_penSep;
		private Pen m_penProgress;
		private SolidBrush m_brushText;
		private SolidBrush m_brushClosedText;
		private SolidBrush m_brushSelText;
		private SolidBrush m_brushSelBack;
		private SolidBrush m_brushProgress;
		private SolidBrush m_brushProgressComplete;
    private SolidBrush m_brushOpenText;
    MouseEventArgs m_MousePosition; // event info around click point
    Bitmap m_bmpCircles;  // bitmap with green circles to display
    int m_iDisplayedCircles;  // # of circles to display
    System.Windows.Forms.Timer tmrPopup;  // timer for showing circles

    /// <summary>
    /// Begin popup event in case they stay in the spot long enough.
    /// </summary>
    public event PopupEventHandler Popup
    {
      // The handler list is changed under the control's lock.
      add   { lock(this) { m_popup += value; } }
      remove { lock(this) { m_popup -= value; } }
    }
    PopupEventHandler m_popup;

    /// <summary>
    /// property to  return SelectedTask
    /// </summary>
    public int SelectedTask
    {
      get{
        if (m_selItem == -1)
          return 0;
        TaskListItem tli = m_list[m_selItem] as TaskListItem;
        return tli.TaskID;
      }
    }
    
    /// <summary>
    /// property to return or set SelectedItem
    /// </summary>
    public int SelectedItem
    {
      get{
        return m_selItem;
      }
      set{
        // The accepted range is -1 (no selection) to Count-1. Setting the current value again does
        // not repaint.
        if (value >= -1 && value < m_list.Count && value != m_selItem)
        {
          m_selItem = value;
          this.Invalidate();
        }
      }
    }

    /// <summary>
    /// property to return MousePosition
    /// </summary>
    public MouseEventArgs MousePosition
    {
      get{
        return m_MousePosition;
      }
    }

    private bool m_displayDate = true;
    /// <summary>
    /// property to return or set DisplayDate option
    /// </summary>
    public bool DisplayDate
    {
      get
      {
        return m_displayDate;
      }
      set{
        m_displayDate = value;
        Invalidate();
      }
    }
		// MUST be set to true after any change in the list
		private bool m_scrollDirty = true;
    /// <summary>
    /// The background image is stretched over the whole client area on every paint.
    /// </summary>
    private System.Drawing.Image backgroundImage;

		// constructor
		public TaskListControl()
		{
      backgroundImage = new System.Drawing.Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("PocketTimeCard.Images.TaskBackground.JPG"));
			this.BackColor = Const.BackColor;
			this.ForeColor = Const.ForeColor;

			CreateGdiObjects();

			m_icons = new Bitmap[1];
			m_icons[0] = Global.LoadImage( "pri_normal.bmp" );
			m_iconAttributes = new ImageAttributes();
			// Yellow is the transparent colour for list icons.
			m_iconAttributes.SetColorKey( Color.Yellow, Color.Yellow );

			m_list = new ArrayList();
			m_scrollBar = new System.Windows.Forms.VScrollBar();
			m_scrollBar.ValueChanged += new EventHandler(this.scrollBar_ValueChanged);
			this.Controls.Add( m_scrollBar );

      tmrPopup = new System.Windows.Forms.Timer();
      tmrPopup.Tick += tmrPopup_Tick;
      tmrPopup.Enabled = false;
      tmrPopup.Interval = 5; // Speed of Display

		}

		protected override void Dispose( bool disposing )
		{
			// What the constructor, CreateGdiObjects and the paints made.
			tmrPopup.Dispose();
			foreach ( IDisposable o in new IDisposable[] { m_fontSummary, m_fontDetails, m_penSep, m_penProgress,
				m_brushText, m_brushClosedText, m_brushOpenText, m_brushSelText, m_brushSelBack, m_brushProgress,
				m_brushProgressComplete, m_bmp, m_bmpCircles, m_icons[0], m_iconAttributes, backgroundImage } )
			{
				if ( o != null )
					o.Dispose();
			}
			base.Dispose( disposing );
		}

		public void AddItem( TaskListItem item )
		{
			m_list.Add( item );
			m_scrollDirty = true;
		}

    /// <summary>
    /// Clear existing list
    /// </summary>
		public void ClearList()
		{
			m_list.Clear();
			m_selItem = -1;
			m_scrollDirty = true;
			Invalidate();
		}

		// Method to reset scroll position
		public void ResetScrollPos()
		{
			// The bar itself picks up the new value on the next paint, through the dirty flag.
			m_scrollValue = 0;
			m_selItem = -1;
			m_scrollDirty = true;
			Invalidate();
		}

		// draw the whole list
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint (e);

			CreateMemoryBitmap();
			// Row height, top item and visible count must be current before DrawItems and HitTest
			// use them.
			RecalcItems(e.Graphics);
			Graphics g = Graphics.FromImage( m_bmp );
			DrawItems(g);

            if ( m_MousePosition != null )
            { 
              if (m_bmpCircles == null)
              { // if no circles bitmap, load it
                m_bmpCircles = Global.LoadImage( "PopupCircles.bmp");
              }
    		      ImageAttributes iconAttributes = new ImageAttributes();
    			    iconAttributes.SetColorKey( Color.Yellow, Color.Yellow);
              // The circles bitmap is a strip of 37x36 frames. The frame number picks the source
              // column, so frame 3 starts at x = 111. The frame is centred on the touch point by
              // the -18 offset, and yellow pixels are transparent.
              g.DrawImage( m_bmpCircles, new Rectangle( 
                m_MousePosition.X-18, m_MousePosition.Y-18,
                 37, 36), 
              m_iDisplayedCircles * 37,0,  37,36, GraphicsUnit.Pixel,iconAttributes);
              iconAttributes.Dispose();
            }

			// blit items
			e.Graphics.DrawImage( m_bmp, 0, 0 );
			g.Dispose();
		}

		//Prevent complete repaint every time. I know what I need to repaint
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// do nothing here
		}

		// forward clicks to parent window
		protected override void OnMouseDown(MouseEventArgs e)
		{
      m_selItem = HitTest( e.X, e.Y ); // Are we on a real item of the list?
			
			// The new selection is repainted immediately, before the popup timer is started or
			// stopped.
			Invalidate();
			Update();
			
      // SelectedTask is 0 when nothing is hit, so only a row whose TaskID is positive starts the
      // popup timer.
      if (SelectedTask > 0)
      { // if we found a valid task, start the clock on the popup!
        m_MousePosition = e;
        tmrPopup.Enabled = true;
      }
      else
      {
        tmrPopup.Enabled = false;
        DisplayCircles(0);
      }
      base.OnMouseDown(e);  // process the event
		}
    /// <summary>
    /// Turn off the damn circles if they lift up!
    /// </summary>
    /// <param name="e"></param>
    protected override void OnClick(EventArgs e)
    {
      tmrPopup.Enabled = false;
      DisplayCircles(0);
      // Click is forwarded only while a press position is held.
      if( m_MousePosition != null )
      {
        base.OnClick(e);
      }
    }

    /// <summary>
    /// Turn off circles if they move off the circle area while the circles are being displayed.
    /// </summary>
    /// <param name="e"></param>
    protected override void OnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove(e);
      if ( m_MousePosition != null )
      {
        // The press stays armed only while the finger is strictly within 17 pixels of the touch
        // point on both axes. Leaving that box stops the timer and clears the circles.
        if (e.X < (m_MousePosition.X+17) && (e.X > (m_MousePosition.X-17)) 
          && (e.Y < (m_MousePosition.Y+17)) && (e.Y > (m_MousePosition.Y-17)))
        {
        }
        else
        {
          tmrPopup.Enabled = false;
          DisplayCircles(0);
        }
      }

    }
		#region INTERNAL METHODS
		
		// just paint
		private void scrollBar_ValueChanged(object sender, EventArgs e)
		{
			m_scrollValue = m_scrollBar.Value;
			Invalidate();
		}

		// calculates items dimensions and visibility
		private void RecalcItems( Graphics g )
		{
			m_textHeight = g.MeasureString( "W", m_fontSummary ).ToSize().Height;
			// Each item has three text lines plus a 5-pixel gap. With a text height of 14 this
			// gives 47 pixels.
			m_itemHeight = m_textHeight * 3 /*3 rows*/ + 5 /* for spaces between items */;

			// The scroll value is an item index, not a pixel offset. Scrolling moves whole rows.
			m_topItem = m_scrollValue;
			// This rounds up so a partly visible last row still counts. With Height 200 and item
			// height 47, (200 + 46) / 47 = 5 rows.
			m_visibleCount = ( Height + m_itemHeight - 1 ) / m_itemHeight;

			// The scroll bar is resynced only after the list or scroll position changed. AddItem,
			// ClearList and ResetScrollPos set the flag.
			if (m_scrollDirty)
				RecalcScrollBar();
		}

		// caclulates scroll bar behaviour and dimensions
		void RecalcScrollBar()
		{
			// The bar's value is the index of the top item. A page step is one less than the
			// visible rows, with a minimum of 1. The bar is enabled only when not every item fits.
			m_scrollBar.Maximum = m_list.Count;
			m_scrollBar.LargeChange = Math.Max(m_visibleCount-1, 1);
			m_scrollBar.Enabled = (m_visibleCount < m_list.Count);
			m_scrollBar.Value = m_scrollValue;
			m_scrollDirty = false;
			Invalidate();
		}

		// draw the fucking list
		private void DrawItems(Graphics g)
		{
      Rectangle imageRect = new Rectangle(0, 0, backgroundImage.Width, backgroundImage.Height);
      
      g.DrawImage( backgroundImage, ClientRectangle, imageRect, GraphicsUnit.Pixel );
      
      Rectangle rc = new Rectangle( 0, 0, Width-Const.ScrollBarWidth, Height-1 );
			
			SolidBrush brush = null;
			int y = 0;
			int index = 0;

			for ( int i = 0; i < m_visibleCount; i++ )
			{
				index = i + m_topItem;
				if ( index >= m_list.Count )
					break;

				bool selected = ( m_selItem == index );

				// fill item background with highlight color if it is selected
				if ( selected )
					g.FillRectangle( m_brushSelBack, 0, y, rc.Width, m_itemHeight );

				// choose appropriate brush to use with text it depends on state
				TaskListItem item = (TaskListItem) m_list[index];
				if (item.ActiveTask)
				  brush = m_brushOpenText;
				else
				  brush = m_brushText;

				// draw item's text
        string line = item.Description;
        // Text longer than 30 characters is cut to 30 and ends with "...", so at most 33
        // characters are drawn.
        if (line.Length > Const.TextLimit) { line = line.Substring(0,Const.TextLimit)+"...";}
        g.DrawString( line, m_fontSummary, selected ? m_brushSelText : brush, Const.ColTask, y+2 );

        line = item.Charge.ToString();
        if (item.Category.Trim().Length > 0)
          { line += " (" + item.Category.ToString() + ")"; }
        if (line.Length > Const.TextLimit) { line = line.Substring(0,Const.TextLimit)+"...";}
        int y1 = y + m_textHeight;
        g.DrawString(line, m_fontDetails, selected ? m_brushSelText : brush, Const.ColTask, y1);

				// draw begin/end times and elapsed time
        int y2 = y + 2 * m_textHeight;
        string times;
			  if ( item.MultipleTimes )
				  times = Const.MultipleTimes;
        else if (item.BeginTime.Trim().Length > 0)
          { times = item.BeginTime + " - " + item.EndTime; }
        else
          { times = Const.NoTimes; }
        // Elapsed time is appended only when there is time text. A task with multiple times gets
        // it too, and a task with no begin time shows an empty line.
        if (times != "") { times += " (" + item.ElapsedTime + ")";}

        g.DrawString(times, m_fontDetails, selected ? m_brushSelText : brush, Const.ColTask, y2);

        y += m_itemHeight;
				// A separator is drawn only when it falls inside the control.
				if ( y < Height )
					g.DrawLine( m_penSep, 0, y, rc.Width, y );


			}

			// draw rectangle around list
			Pen pen = new Pen(Color.Black);
			g.DrawRectangle( pen, rc );

      if (pen != null)
      {
          pen.Dispose();
      }

		}

		// draw progress bar for an item
		private void DrawProgress( Graphics g, int progress, bool enabled, int x, int y )
		{
			// Progress is a percentage, scaled to the 48-pixel frame. A value of 50 fills 24
			// pixels.
			g.FillRectangle( enabled ? m_brushProgress : m_brushProgressComplete, x, y+2, (progress*Const.ProgressWidth/100), Const.ProgressHeight );
			g.DrawRectangle( m_penProgress, x, y+2, Const.ProgressWidth, Const.ProgressHeight );  // (52*????/100) 100% = 52px width
      g.Dispose();
		}

		// return the index of item under a point defined by (x,y) on the control
		public int HitTest( int x, int y )
		{
			int top = 0, i = 0, index = 0;
			for ( i = 0; i < m_visibleCount; i++ )
			{
				index = i + m_topItem;
				if (index >= m_list.Count)
					return -1;

				// The bounds are strict, so the row boundary pixels, where the separator lines are
				// drawn, return -1.
				if (y > top && y < top + m_itemHeight)
					return index;

				top += m_itemHeight;
				if (top > Height)
					break;
			}

			return -1;
		}

		// construct needed GDI objects for drawing
		private void CreateGdiObjects()
		{
			m_fontSummary = new Font( Const.FontName, Const.FontSize, FontStyle.Bold );
			m_fontDetails = new Font( Const.FontName, Const.FontSize, FontStyle.Regular );
			m_brushText = new SolidBrush( ForeColor );
			m_brushClosedText = new SolidBrush( Const.ClosedForeColor );
      m_brushOpenText = new SolidBrush( Const.OpenForeColor );
      m_brushSelText = new SolidBrush( Const.SelForeColor );
			m_brushSelBack = new SolidBrush( Const.SelBackColor );
			m_penSep = new Pen( Const.SepLine );
			m_brushProgress = new SolidBrush( Const.ProgressColor );
			m_brushProgressComplete = new SolidBrush( Const.ProgressCompleteColor );
			m_penProgress = new Pen( Const.ProgressFrameColor );
		}
		
		// remake memory bitmap but only if controls dimensions has changed
		private void CreateMemoryBitmap()
		{
			if ( m_bmp == null )
			{
				// The buffer and scroll bar placement are set on the first paint only. The right
				// 14 pixels are left for the scroll bar.
				m_bmp = new Bitmap( Width-Const.ScrollBarWidth, Height );

				m_scrollBar.Left = Width - Const.ScrollBarWidth;
				m_scrollBar.Top = 0;
				m_scrollBar.Width = Const.ScrollBarWidth;
				m_scrollBar.Height = Height;
			}
		}

    private void tmrPopup_Tick(object sender, System.EventArgs e)
    {// if we have a valid SelectedTask and a mouse position,
      // proceed with the animation
      if (SelectedTask > 0
        && m_MousePosition != null)
      {// check to see if we've drawn everything and fire off the event
        // Frames 1 to 9 are shown on successive ticks, and the tick after frame 9 raises Popup. A
        // press therefore has to last ten timer ticks.
        if (m_iDisplayedCircles == 9)
        { // show the mouse event on the popup
          tmrPopup.Enabled = false; // disable the timer
          DisplayCircles(0);
          Point pt = new Point(m_MousePosition.X,m_MousePosition.Y);
          // Clearing the press position before raising Popup keeps the circles off the next paint
          // and makes OnClick skip the base Click, so a long press raises Popup but not Click.
          m_MousePosition = null;
          m_popup(this, new PopupEventArgs(pt));
        }
        else
        {
          m_iDisplayedCircles++;
          DisplayCircles(m_iDisplayedCircles);
        }
      }
    } // tmrPopup_Tick

    /// <summary>
    /// Display and update the animated circle position.
    /// </summary>
    /// <param name="iCircleCount"></param>
    private void DisplayCircles(int iCircleCount)
    {
      // Calling this with 0 resets the frame counter as well as hiding the circles.
      m_iDisplayedCircles = iCircleCount;
      if (m_bmpCircles == null)
      { // if no circles bitmap, load it
        m_bmpCircles = Global.LoadImage( "PopupCircles.bmp");
      }
      // don't draw everything
      if (m_MousePosition != null)
      {
        // Only the area the circles cover is invalidated. Update then paints it at once, so each
        // frame shows during its own tick.
        Invalidate(new Rectangle(m_MousePosition.X - (m_bmpCircles.Width /2),
          m_MousePosition.Y - (m_bmpCircles.Height /2),
          m_bmpCircles.Width, m_bmpCircles.Height)
        );
      }
      else
      { // manually call invalidate
        Invalidate();
      }
      Update();
    }
    #endregion
  } // TaskListControl

  public class NotesEventArgs : System.EventArgs
  {
    public string sNotes;
    public NotesEventArgs(string str)
    {
      sNotes = str;
    }
  }

  public delegate void NotesEventHandler(object sender, NotesEventArgs e);
}
