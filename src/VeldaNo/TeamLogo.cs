/*
 * Holds a team emblem as seven integer part and colour selections. Setup fills them from a JSON
 * object, IsDiff reports whether another emblem differs in any of the seven, and UpdateInfo copies
 * all seven across, so after UpdateInfo(x) IsDiff(x) is false. TeamLogoListEnableInfo holds two
 * integer maps for icon and colour enable entries, both empty when constructed.
 */
using System.Collections.Generic;

namespace VeldaNo
{
    /// <summary>
    /// 車隊隊徽
    /// </summary>
    public class TeamLogo
    {
        public int Frame;
        public int FrameColor;
        public int Pattern;
        public int PatternColor;
        public int Trimming;
        public int TrimmingColor;
        public int Special;

        /// <summary>
        /// 設置資料
        /// </summary>
        public void Setup(JSON json)
        {
            // All seven keys are read; none is checked for presence first.
            Frame = json.ToInt("frame");
            FrameColor = json.ToInt("frame_color");
            Pattern = json.ToInt("pattern");
            PatternColor = json.ToInt("pattern_color");
            Trimming = json.ToInt("trimming");
            TrimmingColor = json.ToInt("trimming_color");
            Special = json.ToInt("special");
        }

        /// <summary>
        /// 檢查是否有改變
        /// </summary>
        public bool IsDiff(TeamLogo data)
        {
            // Every field is compared with no early exit, and the result is true if at least one
            // differs. Passing null throws NullReferenceException on the first comparison.
            bool isNew = false;
            if (!Frame.Equals(data.Frame))
            {
                isNew = true;
            }
            if (!FrameColor.Equals(data.FrameColor))
            {
                isNew = true;
            }
            if (!Pattern.Equals(data.Pattern))
            {
                isNew = true;
            }
            if (!PatternColor.Equals(data.PatternColor))
            {
                isNew = true;
            }
            if (!Trimming.Equals(data.Trimming))
            {
                isNew = true;
            }
            if (!TrimmingColor.Equals(data.TrimmingColor))
            {
                isNew = true;
            }
            if (!Special.Equals(data.Special))
            {
                isNew = true;
            }

            return isNew;
        }

        /// <summary>
        /// 更新資訊
        /// </summary>
        public void UpdateInfo(TeamLogo data)
        {
            Frame = data.Frame;
            FrameColor = data.FrameColor;
            Pattern = data.Pattern;
            PatternColor = data.PatternColor;
            Trimming = data.Trimming;
            TrimmingColor = data.TrimmingColor;
            Special = data.Special;
        }
    }

    /// <summary>
    /// 隊徽啟用資訊
    /// </summary>
    public class TeamLogoListEnableInfo
    {
        /// <summary>图标启用项</summary>
        public Dictionary<int, int> IconEnables;
        /// <summary>颜色启用项</summary>
        public Dictionary<int, int> ColorEnables;

        /// <summary>
        /// 建构
        /// </summary>
        public TeamLogoListEnableInfo()
        {
            // Both maps start empty; nothing here adds entries.
            this.IconEnables = new Dictionary<int, int>();
            this.ColorEnables = new Dictionary<int, int>();
        }
    }
}
