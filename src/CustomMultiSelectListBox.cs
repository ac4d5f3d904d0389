/*
 * Shows a scrollable list in which each item carries a description and a selected flag; tapping or
 * dragging across rows toggles those flags. Items live in m_list. On each paint the off-screen
 * bitmap is created if it does not exist yet, RecalcItems derives row height and visible row count
 * from the font and the scroll position, and DrawItems paints the background, highlights and text
 * into the bitmap, which is then copied to the screen. The scroll bar value is the index of the
 * top item. List changes and ResetScrollPos set m_scrollDirty so the next paint lays out the bar
 * again. Mouse handling depends on geometry from the last paint, and every toggle raises
 * SelectedItemChanged.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Imaging;

using OpenNETCF.Windows.Forms;

namespace PocketTimeCard {
	/// <summary>
	/// リスト項目の表示属性を保持するリストアイテム
	/// </summary>
	public class CustomMultiSelectListItem {
        private string m_description;
		private bool m_selected = false;
		
        /// <summary>
        /// リスト項目を生成する
        /// </summary>
        /// <param name="description">項目の表示文字列</param>
        public CustomMultiSelectListItem(string description) {
            // The description is stored as given; the list box shows it and Selected() returns it.
            this.Description = description;
		}

        public string Description {
            get { return m_description; }
            set { m_description = value; }
        }

        /// <summary>
        /// Starts false; the list box's mouse handlers and SelectAll flip or set it.
        /// </summary>
        public bool Selected {
            get { return m_selected; }
            set { m_selected = value; }
        }
    }

    public class CustomMultiSelectListBox : System.Windows.Forms.Control {
        /// <summary>
        /// 選択されたリスト項目一覧を返す
        /// </summary>
        /// <returns>選択されたリスト項目一覧</returns>
        public ArrayList Selected() {
            // Collects descriptions, not item objects, in list order; returns an empty list when
            // nothing is flagged.
            ArrayList list = new ArrayList();
            for (int index=0; index<m_list.Count; index++) {
                CustomMultiSelectListItem item = m_list[index] as CustomMultiSelectListItem;
                if (item.Selected) {
                    list.Add(item.Description);
                }
            }
            return list;
        }

        /// <summary>
        /// リスト項目を全て選択状態/非選択状態にする
        /// </summary>
        /// <param name="Selected">全て選択状態にする時はtrue</param>
        public void SelectAll(bool Selected) {
            for (int index = 0; index < m_list.Count; index++) {
                CustomMultiSelectListItem item = m_list[index] as CustomMultiSelectListItem;
                item.Selected = Selected;
            }
            // Update after Invalidate forces the repaint to happen now rather than when the
            // message queue gets to it.
            Invalidate();
            Update();
        }

        public Image BackgroundImage {
            set {
                // Disposes the current image before storing the new one, so a current image must
                // exist. The control then owns the new image and disposes it in Dispose.
                backgroundImage.Dispose();
                backgroundImage = null;
                backgroundImage = value;
            }
        }

        /// <summary>
        /// Releases every drawing object the control created or was given (background, scroll bar,
        /// bitmap, fonts, pens, brushes), then lets the base class clean up.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (backgroundImage != null) {
                backgroundImage.Dispose();
                backgroundImage = null;
            }
            if (m_scrollBar != null) {
                m_scrollBar.Dispose();
                m_scrollBar = null;
            }
            if (m_bmp != null) {
                m_bmp.Dispose();
                m_bmp = null;
            }
            // The icon array and attributes are only dropped, not disposed here.
            m_icons = null;
            m_iconAttributes = null;

            if (m_fontSummary != null) {   // 項目名
                m_fontSummary.Dispose();
                m_fontSummary = null;
            }
            if (m_fontDetails != null) {   // 作業概要
                m_fontDetails.Dispose();
                m_fontDetails = null;
            }
            if (m_penSep != null) {
                m_penSep.Dispose();
                m_penSep = null;
            }
            if (m_penProgress != null) {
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
            if (m_brushSelText!=null ) {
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
            if (m_brushProgressComplete != null) {
                m_brushProgressComplete.Dispose();
                m_brushProgressComplete = null;
            }
            if (m_brushOpenText != null) {
                m_brushOpenText.Dispose();
                m_brushOpenText = null ;
            }
            base.Dispose(disposing);
        }

		private ArrayList m_list;
        /// <summary>
        /// Always equals m_scrollValue after RecalcItems.
        /// </summary>
        private int m_topItem;					// 一番上にある要素
        /// <summary>
        /// Rounded up, so a partly visible last row counts.
        /// </summary>
        private int m_visibleCount;				// ビュワーに表示可能なアイテム数
        private int m_itemHeight;				// 1行の高さ

        private int m_textHeight;				// テキスト行の高さ
        private VScrollBar m_scrollBar;			// スクロール用バー
		private int m_scrollValue;				// スクロール位置
		/// <summary>
		/// -1 means no row has been pressed or dragged over since the last mouse up.
		/// </summary>
		private int m_dragitem = -1;			// ドラッグ中の項目
		/// <summary>
		/// Created on the first paint at that moment's size, minus the scroll bar strip.
		/// </summary>
		private Bitmap m_bmp;					// メモリビットマップ
		private Image backgroundImage;

        private Bitmap[] m_icons;               // アイコン

        private ImageAttributes m_iconAttributes;// アイコン描画属性

        private Font m_fontSummary;				// 項目名のフォント
        private Font m_fontDetails;				// 作業概要のフォント
        private Pen m_penSep;					// 区切り線
        private Pen m_penProgress;				// プログレスバー枠
        private SolidBrush m_brushText;			// 作業概要文字列ブラシ
        private SolidBrush m_brushClosedText;	// 締め時文字列ブラシ
        private SolidBrush m_brushSelText;		// 文字列ブラシ
        private SolidBrush m_brushSelBack;		// 文字列背景ブラシ
        private SolidBrush m_brushProgress;		// プログレスバー
        private SolidBrush m_brushProgressComplete; // プログレスバー(達成)
        private SolidBrush m_brushOpenText;		// オープン文字列ブラシ

        /// <summary>
        /// Starts true so the first paint lays out the scroll bar.
        /// </summary>
        private bool m_scrollDirty = true;		// スクロールバー再計算要求

		/// <summary>
		/// リストボックスを生成する
		/// </summary>
		/// <param name="iBackground">背景画像</param>
		public CustomMultiSelectListBox(Image iBackground) {
			// The image is owned from here on. It must not be null, because DrawItems reads its
			// size on every paint.
			backgroundImage = iBackground;
			this.BackColor = Const.BackColor;
			this.ForeColor = Const.ForeColor;
            // Runs after ForeColor is set because the text brush takes that color.
            CreateGdiObjects();
            m_icons = new Bitmap[1];
            m_icons[0] = Global.LoadImage( "pri_normal.bmp" );
            m_iconAttributes = new ImageAttributes();
            // Yellow pixels become transparent when the icon is drawn with these attributes.
            m_iconAttributes.SetColorKey( Color.Yellow, Color.Yellow);
			m_list = new ArrayList();
			m_scrollBar = new VScrollBar();
			m_scrollBar.ValueChanged += new EventHandler(scrollBar_ValueChanged);
			this.Controls.Add(m_scrollBar);
		}

        /// <summary>
        /// リストアイテムを追加する
        /// </summary>
        /// <param name="item">リストアイテム</param>
		public void AddItem(CustomMultiSelectListItem item) {
			// No repaint is requested; the item appears at the next paint, which also lays out the
			// scroll bar again.
			m_list.Add(item);
			m_scrollDirty = true;
		}

        /// <summary>
        /// リストアイテムをクリアする
        /// </summary>
		public void ClearList() {
			// The scroll position is kept; ResetScrollPos returns to the top.
			m_list.Clear();
			m_scrollDirty = true;
			Invalidate();
		}
		
        /// <summary>
        /// スクロールバーの位置をリセットする
        /// </summary>
		public void ResetScrollPos() {
			m_scrollValue = 0;
			m_scrollDirty = true;
			Invalidate();
		}
		
        /// <summary>
        /// 描画
        /// </summary>
        /// <param name="e">描画枠状態</param>
		protected override void OnPaint(PaintEventArgs e) {
			// Sets up the buffer and scroll bar placement on the first paint only.
			CreateMemoryBitmap();
			// 表示項目の調整
            RecalcItems(e.Graphics);
			// 描画
            Graphics gDraw = Graphics.FromImage(m_bmp);
            DrawItems(gDraw);
            // 画面に転送
            e.Graphics.DrawImage(m_bmp, 0, 0);
            gDraw.Dispose();
		}

        /// <summary>
        /// 背景描画
        /// </summary>
        /// <param name="e">描画枠状態</param>
		protected override void OnPaintBackground(PaintEventArgs e) {
		}

		/// <summary>
		/// マウス移動ハンドラ
		/// </summary>
		/// <param name="e">イベント状態</param>
		protected override void OnMouseMove(MouseEventArgs e) {
			// Uses the row geometry from the last paint; before any paint no row is found.
			int dragitem = HitTest(e.X, e.Y);
			// Toggles only when the pointer reaches a row other than the last one toggled, so
			// staying in a row flips it once. Returning to an earlier row flips it again. A mouse
			// that moves with no button down flips nothing.
			if (dragitem != -1 && dragitem != m_dragitem && e.Button != MouseButtons.None) {
				m_dragitem = dragitem;

                CustomMultiSelectListItem item = m_list[dragitem] as CustomMultiSelectListItem;
				item.Selected = !item.Selected;
				OnSelectedItemChanged(new EventArgs());
			}
			// Repaints on every move, even when nothing toggled.
			Invalidate();
			Update();
			base.OnMouseMove(e);
		}

        /// <summary>
        /// マウスアップハンドラ
        /// </summary>
        /// <param name="e">イベント状態</param>
		protected override void OnMouseUp(MouseEventArgs e) {
			base.OnMouseUp(e);
			// Clearing the dragged row makes the next press start a fresh sweep.
			m_dragitem = -1;
		}

        /// <summary>
        /// マウスダウンハンドラ
        /// </summary>
        /// <param name="e">イベント状態</param>
		protected override void OnMouseDown(MouseEventArgs e) {
			// Recording the pressed row stops the next move inside the same row from toggling it
			// back. A press outside any row stores -1, so the first row entered by dragging
			// toggles. Trace: press row 2 (on), drag into row 3 (on), drag back into row 2 (off).
			int dragitem = HitTest(e.X, e.Y);
			m_dragitem = dragitem;
			if (dragitem != -1) {
                CustomMultiSelectListItem item = m_list[dragitem] as CustomMultiSelectListItem;
				item.Selected = !item.Selected;
				OnSelectedItemChanged(new EventArgs());
			}
			Invalidate();
			Update();
			base.OnMouseDown(e);
		}

        /// <summary>
        /// リストアイテム変化時のハンドラを登録する
        /// </summary>
		public event EventHandler SelectedItemChanged;
		
        /// <summary>
        /// リストアイテム変化時のハンドラ
        /// </summary>
        /// <param name="e">変化状態</param>
		protected virtual void OnSelectedItemChanged(EventArgs e) {
			// With no subscribers nothing is raised.
			if (SelectedItemChanged != null) {
				SelectedItemChanged( this, e);
			}
		}
		
        /// <summary>
        /// スクロールバー変化時のハンドラ
        /// </summary>
        /// <param name="sender">通知元</param>
        /// <param name="e">通知状態</param>
		private void scrollBar_ValueChanged(object sender, EventArgs e) {
			// The new value becomes the top item index at the next paint.
			m_scrollValue = m_scrollBar.Value;
			Invalidate();
		}
		
        /// <summary>
        /// 表示項目の再計算
        /// </summary>
        /// <param name="g">描画枠</param>
		private void RecalcItems(Graphics g) {
			// The row height follows the bold summary font. If "W" measures 14 px, rows are 19 px,
			// and a 200 px tall control shows (200 + 18) / 19 = 11 rows.
			m_textHeight = g.MeasureString( "W", m_fontSummary).ToSize().Height;	// フォント高さ
			m_itemHeight = m_textHeight + 5;		// リスト行高さ
			m_topItem = m_scrollValue;				// 表示先頭行 = スクロール位置
			m_visibleCount = (this.Height + m_itemHeight-1) / m_itemHeight;	// ビュワー行数

			// スクロールバーのレイアウトを調整
			if (m_scrollDirty ) {
				RecalcScrollBar();
			}
		}

        /// <summary>
        /// スクロールバーの表示属性を計算
        /// </summary>
        private void RecalcScrollBar() {
            // Maximum is the item count, so the value can range up to the last item as top row.
            m_scrollBar.Maximum = m_list.Count;
            // A page scroll moves one row less than the visible count, at least 1; 11 visible rows
            // gives 10.
            m_scrollBar.LargeChange = Math.Max(m_visibleCount-1,1);
            // Disabled while every item fits on screen in whole rows.
            m_scrollBar.Enabled = (this.Height / m_itemHeight < m_list.Count) ? true : false;
            m_scrollBar.Value = m_scrollValue;
            m_scrollDirty = false;
            // Called during a paint, this queues another paint with the new bar state.
            Invalidate();
		}
		
        /// <summary>
        /// 項目の描画
        /// </summary>
        /// <param name="g">描画枠</param>
        private void DrawItems(Graphics g) {
            // The whole background image is stretched over the full client area, the scroll bar
            // strip included.
            Rectangle srcRect = new Rectangle( 0, 0, backgroundImage.Width, backgroundImage.Height);
            g.DrawImage(backgroundImage, ClientRectangle, srcRect, GraphicsUnit.Pixel);
            // The frame skips the scroll bar strip and ends one pixel above the bottom so its
            // lower edge stays visible.
            Rectangle rect = new Rectangle(0, 0, this.Width - Const.ScrollBarWidth, this.Height-1);

            SolidBrush brush = null;

   			int top=0;
			int index=0;
			for (int pos = 0; pos < m_visibleCount; pos++) {
				index = pos + m_topItem;
				// Rows past the end of the list are left as background.
				if (index < m_list.Count) {
                    CustomMultiSelectListItem item = m_list[index] as CustomMultiSelectListItem;

					bool selected = item.Selected;
					if (selected) {
						g.FillRectangle(m_brushSelBack, 0, top, rect.Width, m_itemHeight);
					}

					// ブラシ
					brush = m_brushText;

                    string strDisp = item.Description;
                    // Descriptions over TextLimit (30) characters are cut and marked; a
                    // 45-character text is shown as 30 characters plus "...".
                    if (strDisp.Length > Const.TextLimit) {
                        strDisp = strDisp.Substring(0, Const.TextLimit) + "...";
                    }
                    // Text starts at x = ColTask (15), 2 px below the row top.
                    g.DrawString(strDisp, m_fontSummary, selected ? m_brushSelText : brush,
                        Const.ColTask, top+2);

					top += m_itemHeight;
                    // Each drawn row gets a separator on its lower edge unless that edge is at or
                    // past the control's bottom.
                    if (top < this.Height)
             			g.DrawLine(m_penSep, 0, top, rect.Width, top);

				}
			}
            Pen pen = new Pen(Color.Black);
            g.DrawRectangle(pen, rect);
            if (pen != null) pen.Dispose();
            g.Dispose();
		}

        /// <summary>
        /// プログレスバーの描画
        /// </summary>
        /// <param name="g">描画枠</param>
        /// <param name="progress">進捗率</param>
        /// <param name="enabled">未達成の時はtrue</param>
        /// <param name="x">横位置</param>
        /// <param name="y">縦位置</param>
        private void DrawProgress(Graphics g, int progress, bool enabled, int x, int y) {
            // The fill width scales with progress out of 100; 50 gives 50 * 48 / 100 = 24 px. The
            // frame is always full width, and both sit 2 px below y.
            g.FillRectangle(enabled ? m_brushProgress : m_brushProgressComplete, x, y + 2, progress * Const.ProgressWidth / 100, Const.ProgressHeight);
            g.DrawRectangle(m_penProgress, x, y + 2, Const.ProgressWidth, Const.ProgressHeight);
            g.Dispose();
        }
		
        /// <summary>
        /// 位置からリストアイテムを取得する
        /// </summary>
        /// <param name="x">横位置</param>
        /// <param name="y">縦位置</param>
        /// <returns>リストアイテムの番号(-1 は該当無し)</returns>
        public int HitTest(int x, int y) {
			// Only y is checked. Rows are walked from the top item, and the first row whose band
			// [top, top + m_itemHeight) holds y wins; with 19 px rows and top item 5, y = 40 hits
			// row index 7. Running past the list end or the control height gives -1.
			int top = 0;
			int index=0;
			for (int pos = 0; pos < m_visibleCount; pos++) {
				index = pos + m_topItem;
                if (index >= m_list.Count)
                    return -1;
				if (y >= top  && y < top + m_itemHeight) {
					return index;
				}
                top += m_itemHeight;
                if (top > this.Height)
					return -1;
			}
			return -1;
		}
		
        /// <summary>
        /// ブラシとフォントの生成
        /// </summary>
        private void CreateGdiObjects() {
            // Summary and details share face and size and differ only in weight.
            m_fontSummary = new Font(Const.FontName, Const.FontSize, FontStyle.Bold);
			m_fontDetails = new Font(Const.FontName, Const.FontSize, FontStyle.Regular);
			m_brushText = new SolidBrush( this.ForeColor );
			m_brushClosedText = new SolidBrush( Const.ClosedForeColor );
			m_brushOpenText = new SolidBrush( Const.OpenForeColor );
            m_brushSelText = new SolidBrush( Const.SelForeColor );
            m_brushSelBack = new SolidBrush( Const.SelBackColor );
            m_penSep = new Pen( Const.SepLine );
            m_brushProgress = new SolidBrush(Const.ProgressColor);
            m_brushProgressComplete = new SolidBrush(Const.ProgressCompleteColor);
            m_penProgress = new Pen(Const.ProgressFrameColor);
		}
		
        /// <summary>
        /// 描画用のメモリーを確保する
        /// </summary>
        private void CreateMemoryBitmap() {
		    // The bitmap and the bar's position are set once. The bar fills the right strip for
		    // the full height, and the bitmap covers the rest.
		    if ( m_bmp == null ) {
		        m_bmp = new Bitmap( this.Width - Const.ScrollBarWidth, this.Height );
				m_scrollBar.Left = this.Width - Const.ScrollBarWidth;
				m_scrollBar.Top = 0;
				m_scrollBar.Width = Const.ScrollBarWidth;
				m_scrollBar.Height = this.Height;
			}
		}

		/// <summary>
		/// 定数定義
		/// </summary>
		private class Const {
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
		}
    }
}
