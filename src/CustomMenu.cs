/*
 * Provides a hidden popup list whose rows are drawn by the class itself. The constructor sizes
 * rows from the font. Show places the list, preselects the first row, brings it to the front and
 * captures the mouse. While the pointer is over the list, moving it moves the selection to the row
 * under it. Mouse up clears the selection and releases capture, and a click hides the list before
 * the base click handling runs.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace PocketTimeCard {
    /// <summary>
    /// オーナードロー描画対応のポップアップメニュー
    /// </summary>
    public class CustomMenu : OpenNETCF.Windows.Forms.OwnerDrawnList {
        private const int DRAW_OFFSET = 4;
        /// <summary>
        /// メニューを生成する
        /// </summary>
        public CustomMenu()
            : base() {
            Graphics g = this.CreateGraphics();
            // Row height is 1.3 times the measured height of "A", truncated, but never less than
            // the inherited height. For example, a 14 px glyph gives 18.2, so the height is 18
            // unless the base value is larger.
            this.ItemHeight = Math.Max((int)(g.MeasureString("A", this.Font).Height * 1.3), this.ItemHeight);
            this.ShowScrollbar = false;
            this.Visible = false;
            g.Dispose();
        }

        /// <summary>
        /// メニューを指定の座標に表示する
        /// </summary>
        /// <param name="pt">メニューの表示位置</param>
        public void Show(Point pt) {
            this.Location = pt;
            this.SelectedIndex = 0;
            this.Visible = true;
            this.BringToFront();
            // Capturing keeps mouse events coming to the menu even outside its bounds; OnMouseMove
            // ignores moves outside the client rectangle.
            this.Capture = true;
        }

        /// <summary>
        /// マウス移動ハンドラ
        /// </summary>
        /// <param name="e">イベント状態</param>
        protected override void OnMouseMove(MouseEventArgs e) {
            if (ClientRectangle.Contains( e.X, e.Y)) {
                // Integer division maps the pointer to a row; with ItemHeight 18, Y = 40 selects
                // row 2.
                SelectedIndex = e.Y / ItemHeight;
                Invalidate();
            }
        }

        /// <summary>
        /// クリック状態変化ハンドラ
        /// </summary>
        /// <param name="e">イベント状態</param>
        protected override void OnClick(EventArgs e) {
            // Hiding first means Click subscribers already see the menu closed.
            Hide();
            base.OnClick(e);
        }

        /// <summary>
        /// マウスアップハンドラ
        /// </summary>
        /// <param name="e">イベント状態</param>
        protected override void OnMouseUp(MouseEventArgs e) {
            SelectedIndex = -1;
            this.Capture = false;
            base.OnMouseUp(e);
        }

        /// <summary>
        /// 描画ハンドラ
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">描画枠状態</param>
        protected override void OnDrawItem(object sender, OpenNETCF.Windows.Forms.DrawItemEventArgs e) {
            Brush brush;
            Rectangle rc = e.Bounds;
            // Text is indented 4 px from the row's left edge.
            rc.X += DRAW_OFFSET;
            if ((e.State & OpenNETCF.Windows.Forms.DrawItemState.Selected) == OpenNETCF.Windows.Forms.DrawItemState.Selected) {
                e.DrawBackground(SystemColors.Highlight);
                // Selected rows shift their text one more pixel right and down over the highlight.
                rc.X += 1;
                rc.Y += 1;
                brush = new SolidBrush(SystemColors.HighlightText);
            }
            else {
                brush = new SolidBrush(SystemColors.ControlText);
            }

            e.Graphics.DrawString(this.Items[e.Index].ToString(), e.Font, brush, rc);
            base.OnDrawItem(sender, e);
            // The brush is created per item, so it is released after drawing.
            brush.Dispose();
        }
    }
}
