/*
 * Carries what an owner-drawn list item needs for painting: the Graphics, font, bounds, index,
 * state flags and colors. The helper methods paint the background and focus rectangle straight
 * onto the supplied Graphics. Only the brushes and pens they create themselves are disposed, so
 * the caller keeps ownership of the Graphics.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace OpenNETCF.Windows.Forms
{
	public class DrawItemEventArgs : System.EventArgs
	{

		private Color backColor;
		private Color foreColor;
		private Font font;
		private int index;
		private Graphics graphics;
		private Rectangle rect;
		private DrawItemState state;

		public DrawItemEventArgs(Graphics graphics, Font font, Rectangle rect, int index, DrawItemState state, 
			Color foreColor, Color backColor)
		{
			this.graphics = graphics;
			this.font = font;
			this.rect = rect;
			this.index = index;
			this.state = state;
			this.foreColor = foreColor;
			this.backColor = backColor;
		}

		/// <summary>
		/// Without explicit colors, the foreground defaults to SystemColors.ControlText and the
		/// background to SystemColors.Window.
		/// </summary>
		public DrawItemEventArgs(Graphics graphics, Font font, Rectangle rect, int index, DrawItemState state)
		{
			this.graphics = graphics;
			this.font = font;
			this.rect = rect;
			this.index = index;
			this.state = state;
			this.foreColor = SystemColors.ControlText;
			this.backColor = SystemColors.Window;
		}
	
		public Rectangle Bounds
		{
			get
			{
				return rect;
			}
		}

		public virtual void DrawBackground()
		{
			Brush bkgrBrush;
			// State is a set of flags: a selected item that also has the focus is highlighted too.
			if ((state & DrawItemState.Selected) == DrawItemState.Selected)
			{
				bkgrBrush = new SolidBrush(SystemColors.Highlight);
			}
			else
			{
				bkgrBrush = new SolidBrush(backColor);
			}
			// Highlight the rectangle:
			Rectangle rt = new Rectangle(rect.X + 1, rect.Y, rect.Width, rect.Height - 1);
			// The fill is moved one pixel right and one down, and its height shrinks by one. For
			// example, bounds (0,0,100,20) fill (1,1,100,19).
			rt.Y += 1;
			graphics.FillRectangle(bkgrBrush, rt);
			bkgrBrush.Dispose();
		}

		public virtual void DrawBackground(Color color)
		{
			Brush bkgrBrush = new SolidBrush(color);
			// Highlight the rectangle:
			Rectangle rt = new Rectangle(rect.X + 1, rect.Y, rect.Width, rect.Height - 1);
			rt.Y += 1;
			graphics.FillRectangle(bkgrBrush, rt);
			bkgrBrush.Dispose();
		}

		public virtual void DrawFocusRectangle()
		{
			// Draw a focus rectangle:
			Rectangle focus = rect;
			// Trimming the width and then inflating by -1 horizontally turns bounds (0,0,100,20)
			// into an outline at (1,0,97,20).
			focus.Width -= 1;
			focus.Inflate(-1, 0);
			Pen focusPen = new Pen(SystemColors.Highlight);
			graphics.DrawRectangle(focusPen, focus);
			focusPen.Dispose();
		}
	
		public DrawItemState State
		{
			get
			{
				return state;
			}
		}

		public Graphics Graphics
		{
			get
			{
				return graphics;
			}
		}

		public int Index
		{
			get
			{
				return index;
			}
		}

		public Font Font
		{
			get
			{
				return font;
			}
		}

		public Color BackColor
		{
			get
			{
				return backColor;
			}
		}

		public Color ForeColor
		{
			get
			{
				return foreColor;
			}
		}
	}
}
