/*
 * Draws a one-line value field with a drop arrow and turns it into an editor when used. Focus or a
 * click creates a child TextBox over the field and a ListBox added to the top-level form, and a
 * click on the arrow strip opens or closes the list. Picking a row copies it into the editor; a
 * lookup row opens a lookup dialog instead. When the editor loses focus its text is stored in
 * Text, rewritten as "h:mm AM/PM" for the Time format, and pushed to the head of the list as
 * history. Text is set by the constructor, by a returned lookup and by the editor losing focus;
 * typing alone does not change it.
 */
namespace PocketTimeCard
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	public class ValuePicker : Control
	{
		/// <summary>
		/// Off-screen bitmap and its Graphics, created once at the first paint with the control's
		/// size at that time; each paint draws here and copies the result to the screen in one
		/// step.
		/// </summary>
		private Bitmap m_bmp;
		private Graphics m_graphics;
		private SolidBrush m_brushFore;
		private SolidBrush m_brushDisabled;
		private SolidBrush m_brushFrame;
		private Pen m_penFrame;

		/// <summary>
		/// Corners of the drop-arrow triangle, filled in by CreateMemoryBitmap.
		/// </summary>
		private Point[] m_arrowPoints = new Point[3];

		private class Const
		{
			/// <summary>
			/// Arrow is 7 px wide and 4 px high.
			/// </summary>
			public static Size DropArrowSize = new Size(7, 4);

		}


		/// <summary>
		/// Editor and drop list are created on the first DEMode call; the list is parented to the
		/// top-level form so it can extend below this control.
		/// </summary>
		private TextBox m_TextBox;
		private ListBox m_ListBox;
		private string m_strInitialValue;
		/// <summary>
		/// Entries shown in the list and kept as history. With HasLookup, entry 0 is the lookup
		/// command row and history starts at index 1.
		/// </summary>
		private string[] m_strListValues;
		/// <summary>
		/// Parsed times at the same indices as the list entries, built when Format becomes Time and
		/// rebuilt by RecordHistory.
		/// </summary>
		private DateTime[] m_dtListValues;
		/// <summary>
		/// Number of history slots kept; 0 or less turns history off.
		/// </summary>
		private int m_SelectionMemoryLength;
		private bool m_bLookup;

		private ValuePickerFormat m_Format = ValuePickerFormat.General;

		public event EventHandler DataEntryBegin;
		public event NotesEventHandler NotesAvailable;

		public ValuePicker(string strInitialValue, string[] strListValues)
		{
			// -1 means no current-time row has been inserted into the list.
			m_iCurrentTimeIndex = -1;
			m_strInitialValue = strInitialValue;
			m_strListValues = strListValues;	

			this.Text = m_strInitialValue;

			// Subscribing empty handlers keeps both events non-null, since they are raised without
			// a null check.
			this.DataEntryBegin += new System.EventHandler(OnDataEntryBegin);
			this.NotesAvailable += new NotesEventHandler(OnNotesAvailable);
		}

		protected override void Dispose(bool disposing)
		{

			if (m_bmp != null) 
				m_bmp.Dispose();

			if (m_graphics != null) 
				m_graphics.Dispose();

			if (m_brushFore != null) 
				m_brushFore.Dispose();

			if (m_brushDisabled != null) 
				m_brushDisabled.Dispose();

			if (m_brushFrame != null) 
				m_brushFrame.Dispose();

			if (m_penFrame != null) 	
				m_penFrame.Dispose();

			if (m_TextBox != null) 
				m_TextBox.Dispose();

			if (m_ListBox != null) 
				m_ListBox.Dispose();
					
			m_strInitialValue = null;
			m_strListValues = null;
			base.Dispose(disposing);
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus (e);
			// The value is recorded as history whenever the control itself loses focus.
			RecordHistory();
		}

		public int SelectionMemoryLength 
		{
			get {return this.m_SelectionMemoryLength;}
			set {this.m_SelectionMemoryLength = value;}
		}

		public bool HasLookup
		{
			get {return this.m_bLookup;}
			set {this.m_bLookup = value;}
		}

		public string[] ListValues 
		{
			get {return this.m_strListValues;}
			set {this.m_strListValues = value;}
		}

		protected override void OnPaint(PaintEventArgs e)
		{

			CreateMemoryBitmap();		
			CreateGdiObjects();

			// An open list inverts the colors: a frame-colored field with a white arrow.
			if (this.m_ListBox != null && this.m_ListBox.Visible)
			{
				m_graphics.Clear(m_brushFrame.Color);
				m_graphics.FillPolygon(this.m_brushFore, this.m_arrowPoints);
			}
			else
			{
				m_graphics.Clear(m_brushFore.Color);
				m_graphics.FillPolygon(this.m_brushFrame, this.m_arrowPoints);
			}

			Size size = m_graphics.MeasureString(this.Text, this.Font).ToSize();

			// Text starts 4 px in and is centered by its measured height; at Height 20 with text
			// 13 px high, y is 3.
			m_graphics.DrawString(this.Text, this.Font, 
				this.Enabled ? this.m_brushFrame : this.m_brushDisabled, 
				4, (this.Height - size.Height) / 2);

			// The border is inset by one pixel so the right and bottom edges fall inside the
			// client area.
			m_graphics.DrawRectangle(m_penFrame, 0, 0, this.Width - 1, this.Height - 1);
			e.Graphics.DrawImage(m_bmp, 0, 0);
		}
		
		/// <summary>
		/// The background is left unerased; OnPaint covers the whole client area from the bitmap.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// Nothing here.

		}

		protected override void OnGotFocus(EventArgs e)
		{
			// Opens the editor without touching the list; base.OnGotFocus is not called.
			DEMode(false);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown (e);

			// The hit strip is 10 px wide and ends 5 px from the right edge; with Width 100 it
			// covers x 85 to 94, over the arrow at 89 to 96.
			Rectangle rect = new Rectangle(this.Width - 15, 0, 10, this.Height);
			if (rect.Contains(e.X, e.Y))
			{
				DEMode(true);
			}
			else 
			{
				DEMode(false);
			}
		}

		/// <summary>
		/// Builds the editor and list once, raises DataEntryBegin when the editor was hidden, lays
		/// the editor over the field leaving 15 px for the arrow, toggles the list when bDropDown
		/// is set, and ends by focusing the editor.
		/// </summary>
		private void DEMode(bool bDropDown)
		{
			if (m_TextBox == null)
			{
				m_TextBox = new TextBox();
    			m_TextBox.AcceptsTab = true;
				m_TextBox.TextChanged += new EventHandler(m_TextBox_TextChanged);
				m_TextBox.LostFocus += new EventHandler(m_TextBox_LostFocus);
				m_TextBox.GotFocus += new EventHandler(m_TextBox_GotFocus);
				m_TextBox.KeyUp += new KeyEventHandler(m_DE_KeyUp);
				this.Controls.Add(this.m_TextBox);
				m_TextBox.Text = m_strInitialValue;
				m_TextBox.Visible = false;
			}
			if (m_ListBox == null)
			{
				m_ListBox = new ListBox();
				// The height set below leaves each row Height - 4 px; a desktop border would take
				// that room and leave no whole row to show.
				m_ListBox.BorderStyle = BorderStyle.None;
				m_ListBox.SelectedIndexChanged += new EventHandler(m_ListBox_SelectedIndexChanged);
				m_ListBox.KeyUp += new KeyEventHandler(m_DE_KeyUp);
				m_ListBox.Visible = false;
				
				if (this.HasLookup)
				{
					// With a lookup, entry 0 is added without the empty check so the lookup row
					// stays at index 0; later empty entries are skipped.
					m_ListBox.Items.Add(m_strListValues[0].Trim());
					for (int i = 1; i < m_strListValues.Length; i++)
					{
						if (m_strListValues[i] != null && m_strListValues[i] != String.Empty) 
						{
							m_ListBox.Items.Add(m_strListValues[i].Trim());
						}
					}
				}
				else
				{
					for (int i = 0; i < m_strListValues.Length; i++)
					{
						if (m_strListValues[i] != null && m_strListValues[i] != String.Empty) 
						{
							m_ListBox.Items.Add(m_strListValues[i].Trim());
						}
					}
				}
			}

			// DataEntryBegin fires only when the editor goes from hidden to shown, not on each
			// list toggle.
			if (m_TextBox.Visible.Equals(false)) 
			{
				DataEntryBegin(this, null);
			}

			m_TextBox.Visible = true;
			m_TextBox.Top = 0;
			m_TextBox.Left = 0;
			m_TextBox.Height = this.Height;
			m_TextBox.Width = this.Width - 15;

			if (bDropDown)
			{
				if (m_ListBox.Parent == null)
				{
					// The list joins the form on the first drop-down and stays there for later
					// ones.
					this.TopLevelControl.Controls.Add(this.m_ListBox);
					this.m_ListBox.Visible = false;
				}
				
				// On opening a Time list the current-time row is refreshed: the last inserted one
				// is removed first so items line up with m_dtListValues again.
				if (!m_ListBox.Visible && this.Format == ValuePickerFormat.Time)
				{
					if (m_iCurrentTimeIndex != -1) 
					{
						m_ListBox.Items.RemoveAt(m_iCurrentTimeIndex);
						m_iCurrentTimeIndex = -1;
					}

					// Now takes the date of entry 0, so it compares against the parsed entries by
					// time of day only.
					DateTime now = DateTime.Parse(this.m_dtListValues[0].ToShortDateString() + " " + DateTime.Now.ToShortTimeString());		
					bool bInserted = false;


					// Index 0 is never compared. With 8:00, 9:00, 10:00 at 9:30, 9:30 goes in at
					// index 2 and is selected; at exactly 9:00 index 1 is selected; if every entry
					// is earlier nothing is inserted.
					for (int i = 1; i < m_ListBox.Items.Count && !bInserted; i++)
					{
						int nCompare; 
						nCompare = m_dtListValues[i].CompareTo(now);

						if (nCompare > 0 )
						{
							m_ListBox.Items.Insert(i, now.ToShortTimeString());
							m_iCurrentTimeIndex = i;
							m_ListBox.SelectedIndex = i;
							bInserted = true;
						}
						else if (nCompare == 0)
						{	
							m_ListBox.SelectedIndex = i;
							bInserted = true;
						}
					}
				}

				if (m_ListBox.Visible.Equals(false))
				{
					// Opening the list drops unsaved typing and shows the stored Text in the
					// editor again.
					this.m_TextBox.Text = this.Text; // Restore original text
				}

				this.m_ListBox.Visible = !m_ListBox.Visible;

				if (m_ListBox.Visible){
                    m_ListBox.Top = this.Bottom;
					m_ListBox.Left = this.Left;

					// The height is capped when all rows at full control height would not fit
					// below; otherwise each row gets Height - 4 px, so 5 items at Height 20 give
					// 80 px.
					if ((this.Parent.Height - this.Top + m_TextBox.Height - 10) < (this.Height * m_ListBox.Items.Count)) // assigning 10 px for nav bar and dp bar
					{
						m_ListBox.Height = this.Parent.Height - this.Top + m_TextBox.Height - 10;
					}
					else
					{
						m_ListBox.Height = (this.Height - 4) * m_ListBox.Items.Count;
					}
					m_ListBox.Width = this.Width;
                
                    // The list is on the form, so it must be raised above sibling controls it
                    // overlaps.
                    m_ListBox.BringToFront();
				}
			}

			// Focusing the editor runs m_TextBox_GotFocus, which reloads Text only while the list
			// is closed.
			m_TextBox.Focus();
			this.Invalidate();
			// Reselects the inserted time in an open list after focus has moved to the editor. A
			// closed list keeps its selection, which would otherwise write into the field.
			if (m_ListBox.Visible && m_iCurrentTimeIndex != -1)
			{
				this.m_ListBox.SelectedIndex = this.m_iCurrentTimeIndex;
			}
		}

		/// <summary>
		/// List index of the inserted current-time row, or -1; it is removed on the next Time
		/// drop-down and reset when history rebuilds the items.
		/// </summary>
		int	m_iCurrentTimeIndex;
	
		
		/// <summary>
		/// With Width 100 and Height 20 the corners are (89,8), (96,8) and (92,12): a downward
		/// triangle 4 px from the right edge.
		/// </summary>
		private void CreateMemoryBitmap()
		{
			if (m_bmp == null)
			{
				m_bmp = new Bitmap(this.Width, this.Height);
				m_graphics = Graphics.FromImage(m_bmp);
				
				m_arrowPoints[0].X = this.Width - ValuePicker.Const.DropArrowSize.Width - 4;
				m_arrowPoints[0].Y = (this.Height - ValuePicker.Const.DropArrowSize.Height + 1) / 2;

				m_arrowPoints[1].X = m_arrowPoints[0].X + ValuePicker.Const.DropArrowSize.Width;
				m_arrowPoints[1].Y = m_arrowPoints[0].Y;


				m_arrowPoints[2].X = m_arrowPoints[0].X + ValuePicker.Const.DropArrowSize.Width / 2;
				m_arrowPoints[2].Y = m_arrowPoints[0].Y + ValuePicker.Const.DropArrowSize.Height;


			}
		}

		private void CreateGdiObjects()
		{
			// Brushes and pen are made once: frame color for text and arrow, GrayText for border
			// and disabled text, white for the fill.
			if (m_brushFrame == null) 
				m_brushFrame = new SolidBrush(SystemColors.WindowFrame);
		
			if (m_penFrame == null)
				m_penFrame = new Pen(SystemColors.GrayText);

			if (m_brushFore == null) 
				m_brushFore = new SolidBrush(Color.White);

			if (m_brushDisabled == null)
				m_brushDisabled = new SolidBrush(System.Drawing.SystemColors.GrayText);
			
		}

		private void m_TextBox_TextChanged(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Row 0 of a lookup list opens the lookup dialog; any other row is copied into the editor
		/// and the list closes.
		/// </summary>
		private void m_ListBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (this.HasLookup && m_ListBox.SelectedIndex == 0)
			{
				string strOriginal = this.Text;
				string strListName = "";

				// The row text picks the list name; any other text leaves the name empty.
				switch (m_ListBox.Text)
				{
					case "Lookup Description...":
						strListName = "DescriptionList";
						break;

					case "Lookup Project...":
						strListName = "ProjectList";
						break;

					case "Lookup Category...":
						strListName = "CategoryList";
						break;
				}

				frmLookup frmLookup = new frmLookup(strListName); 
				// set title to nothing so it wont be displayed in lookup form
				this.TopLevelControl.Text = "";
				
               	frmLookup.ShowDialog();
				// Reset title
				this.TopLevelControl.Text = Global.Const.AppName;

				// A non-empty pick becomes the value and is recorded at once; otherwise the value
				// from before the dialog is put back.
				if (frmLookup.SelectedText != string.Empty && frmLookup.SelectedText != null) 
				{
					this.Text = frmLookup.SelectedText;
					RecordHistory();

					string note = frmLookup.SelectedNotes;

					if (note != string.Empty)
					{
						// invoke notes handler for button show
						NotesEventArgs e1 = new NotesEventArgs(note);
						// Raised with a null sender.
						NotesAvailable(null, e1);
					}
				}
				else 
				{
					this.Text = strOriginal;
				}

				frmLookup.Close();
				frmLookup.Dispose();

				// Editor and list both close after a lookup, whatever it returned.
				m_TextBox.Hide();
				m_ListBox.Hide();
			}
			else
			{
				this.m_TextBox.Text = this.m_ListBox.Text;
				this.m_TextBox.Focus();
				/*
				We do this to prevent a selindexchange by changing
				the m_ListBox.SelectedIndex.  It's a timing issue, 
				so we rid ourselves of it.
				*/
				this.m_ListBox.Visible = false;
			}

			this.Invalidate();
		}

		private void m_TextBox_LostFocus(object sender, EventArgs e)
		{
			// Commits the editor text into Text: General copies it as is, Time parses hour, minute
			// and AM/PM and writes "h:mm AM/PM".
			int colpos = -1;
			int hour = -1;
			int min = -1;
			string strampm = "";
			string strOutput = "";
            
			try 
			{
				switch (this.Format)
				{
					case ValuePickerFormat.General:
						this.Text = m_TextBox.Text;
						break;
					case ValuePickerFormat.Time:
						if (m_TextBox.Text.Trim().Length == 0)
						{
							this.Text = "";
						} 
						else
						{
							// "14:30" gives 2:30 PM, "3pm" gives 3:00 PM, "9" gives 9:00 AM and
							// "0" gives 12:00 AM.
							colpos = m_TextBox.Text.IndexOf(":");
							// Get hours and minutes
							if(colpos > -1)
							{
								// normal colon format
								hour = Int32.Parse(m_TextBox.Text.Substring(0,colpos));
								// The minute is read from exactly two characters after the colon;
								// "9:5" throws and the catch below clears the editor.
								min = Int32.Parse(m_TextBox.Text.Substring(colpos + 1, 2));

								// get AM/PM
								if (m_TextBox.Text.ToUpper().IndexOf("AM") > -1)
								{
									strampm = "AM";
								}
								else if (m_TextBox.Text.ToUpper().IndexOf("PM") > -1)
                                {
									strampm = "PM";
								}
								else 
								{
									// If no am or pm entry, assume am
									strampm = "AM";
								}	
							} 
							else if (m_TextBox.Text.ToUpper().IndexOf("AM") > -1)
							{
								strampm = "AM";
								hour = Int32.Parse(m_TextBox.Text.Substring(0,m_TextBox.Text.ToUpper().IndexOf("AM")));
								min = 0;
							}
							else if (m_TextBox.Text.ToUpper().IndexOf("PM") > -1)
							{
								strampm = "PM";
								hour = Int32.Parse(m_TextBox.Text.Substring(0,m_TextBox.Text.ToUpper().IndexOf("PM")));
								min = 0;
							}
							else
							{
								hour = Int32.Parse(m_TextBox.Text.Trim());
								min = 0;
								if (hour <= 12)
								{
									// if no hour past 12, assume am
									strampm = "AM";
								}
								else 
								{
									// if hour past 12, assume pm
									strampm = "PM";
								}
							}
							
							if(hour > -1 && min > -1 && strampm != "")
							{
								// normalize
								if (hour == 0)
								{
									// MIDNIGHT! it's am now!
									hour = 12;
									strampm = "AM";
								}
								else if (hour > 12 && hour < 24)
								{
									hour -= 12;
									strampm = "PM";
								}
								else if (hour < 0 || hour >= 24)
								{
									// An hour of 24 or more leaves the switch and keeps the old
									// Text; a minute outside 0 to 59 does the same below.
									break;
								}
								
								if (min >= 0 && min <= 59)
								{
									strOutput = String.Concat(hour.ToString(), ":");
									strOutput = String.Concat(strOutput, min.ToString("00"), " ");
									strOutput = String.Concat(strOutput, strampm);
									this.Text = strOutput;
								}
							}
						}
						break;
				}
			}
			catch 
			{
				// On any parse failure the editor is cleared and Text keeps its old value.
				m_TextBox.Text = "";
			}

			// If focus moved into the list, the editor stays open so the pick can land in it. A mouse
			// click makes the list the form's active control before the list has the focus.
			if (!m_ListBox.Focused && ((ContainerControl)this.TopLevelControl).ActiveControl != m_ListBox)
			{
				m_TextBox.Hide();
				m_ListBox.Hide();	
				RecordHistory();		
			}

			this.Invalidate();
		}

		/// <summary>
		/// Puts Text at the head of the history (index 0, or 1 after the lookup row) and shifts
		/// older entries down until the same value is met; with A, B, C and Text B, slots 0 and 1
		/// become B and A and the loop stops, leaving later slots as the resized array holds them.
		/// Then list items and, for Time, parsed times are rebuilt.
		/// </summary>
		private void RecordHistory()
		{
			if (this.SelectionMemoryLength > 0)
			{
				// The copy is at least SelectionMemoryLength long, so strTemp[i-1] stays in range
				// for every i in the loops below.
				string[] strTemp = new string[Math.Max(m_strListValues.Length, this.SelectionMemoryLength)];
				m_strListValues.CopyTo(strTemp, 0);
				
				m_strListValues = ArrayFunctions.ReDimOneDimensionalStringArray(m_strListValues, this.SelectionMemoryLength); 
							 
				int i;

				if (HasLookup)
				{
					m_strListValues[1] = this.Text; // first item has to be the lookup one
					for (i = 2; i < this.SelectionMemoryLength; i++)
					{
						if (strTemp[i-1] == this.Text) 
						{
							break;
						}
						else
						{
                            // Null slots become empty strings so the list rebuild skips them.
                            if (null == strTemp[i-1])
                            {
                                m_strListValues[i] = string.Empty;
                            }
                            else
                            {
                                m_strListValues[i] = strTemp[i-1];
                            }
                        }
                    }
                }
                else
                {
                    m_strListValues[0] = this.Text;
                    for (i = 1; i < this.SelectionMemoryLength; i++)
                    {
                        if (strTemp[i-1] == this.Text) 
                        {
                            break;
                        }
                        else
                        {
                            if (null == strTemp[i-1])
                            {
                                m_strListValues[i] = string.Empty;
                            }
                            else
                            {
                                m_strListValues[i] = strTemp[i-1];
                            }
                        }
                    }
                }

                if (this.m_ListBox != null)
                {
                    this.m_ListBox.Items.Clear(); // Refresh with new history
                    // The current-time entry went with the old items.
                    m_iCurrentTimeIndex = -1;
                    foreach (string item in m_strListValues)
                    {
                        if (item != null && item != string.Empty)
                        {
                            m_ListBox.Items.Add(item);
                        }
                    }
                    // A time list keeps its parsed values at the same indices as its items.
                    if (this.Format == ValuePickerFormat.Time && m_ListBox.Items.Count > 0)
                    {
                        m_dtListValues = new DateTime[m_ListBox.Items.Count];
                        for (i = 0; i < m_dtListValues.Length; i++)
                            m_dtListValues[i] = DateTime.Parse(m_ListBox.Items[i].ToString());
                    }
                }
            }
        }

        private void m_TextBox_GotFocus(object sender, EventArgs e)
        {
            // With the list closed the editor starts from the stored Text fully selected, so
            // typing replaces it; while the list is open it keeps the row just picked.
            if (!m_ListBox.Visible)
            {
                m_TextBox.Text = Text;              
                m_TextBox.SelectAll();
            }

        }

        public ValuePickerFormat Format
        {
            get {return this.m_Format;}
            // Setting Time parses every list entry, so ListValues must be set first and each entry
            // must be a non-null date or time string, or the setter throws.
            set 
            {
                m_Format = value;
					
                if (m_Format == ValuePickerFormat.Time) 
                {
                    m_dtListValues = new DateTime[m_strListValues.Length];
						
                    for (int i=0; i < m_strListValues.Length; i++)
                    {
                        m_dtListValues[i] = DateTime.Parse(m_strListValues[i].ToString());
                    }
                }
            }
        }

        private void m_DE_KeyUp(object sender, KeyEventArgs e)
        {
            // Key-ups from the editor and the list are passed on as this control's own KeyUp.
            this.OnKeyUp (e);
        }

        private void OnDataEntryBegin (object sender, EventArgs e)
        {

        }

        private void OnNotesAvailable(object sender, NotesEventArgs e)
        {
        }

	}
}
