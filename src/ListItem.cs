/*
 * Holds a display string and an icon index for a list entry; the text starts empty and the index
 * starts at -1.
 */
namespace PocketTimeCard {
    /// <summary>
    /// 表示文字列とアイコン番号を保持するリスト項目
    /// </summary>
    public class ListItem {
        private string text = "";
        private int imageIndex = -1;
        public ListItem() {
        }
        public string Text {
            get { return text; }
            set { text = value; }
        }
        public int ImageIndex {
            get { return imageIndex; }
            set { imageIndex = value; }
        }
    }
}
