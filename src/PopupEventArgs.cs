/*
 * Wraps a single Point, PopupPoint, as event data and declares the matching handler delegate that
 * receives the sender with it.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using OpenNETCF.Windows.Forms;

namespace PocketTimeCard {
	#region PopupEventArgs
	public class PopupEventArgs : EventArgs {

		public Point PopupPoint = new Point();

		public PopupEventArgs(Point pt) {
			PopupPoint = pt;
		}
	}

	public delegate void PopupEventHandler(object sender, PopupEventArgs e);
	#endregion
}
