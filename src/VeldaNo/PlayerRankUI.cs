/*
 * Shows a rank as up to three sprites: a background, a label and an optional number. A single map
 * from each PlayerRank value to its three sprite names is built from the enum's names on first use
 * and shared by every instance through a static field. Set calls Init lazily, then swaps the
 * sprites, hiding the number when a rank has none.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VeldaNo
{
    public class PlayerRankUI : MonoBehaviour
    {
        [SerializeField] private VariableImage _bg = null;
        [SerializeField] private VariableImage _str = null;
        [SerializeField] private VariableImage _num = null;

        public void Set(PlayerRank rank)
        {
            Init();
            // The indexer throws if the rank has no entry in the map.
            Tuple<string, string, string> t = _rankStrMap[rank];
            _bg.ChangeSprite(t.Item1);
            _str.ChangeSprite(t.Item2);
            // Ranks whose names do not end in a digit have a null third item, so their number
            // object is hidden.
            if (string.IsNullOrEmpty(t.Item3))
            {
                _num.gameObject.SetActive(false);
            }
            else
            {
                _num.gameObject.SetActive(true);
                _num.ChangeSprite(t.Item3);
            }
        }

        /// <summary>
        /// Static, so it is built by the first Set call on any instance and reused afterwards.
        /// </summary>
        private static Dictionary<PlayerRank, Tuple<string, string, string>> _rankStrMap = null;
        private void Init()
        {
            if (_rankStrMap != null)
            {
                return;
            }
            _rankStrMap = new Dictionary<PlayerRank, Tuple<string, string, string>>();
            string[] names = Enum.GetNames(typeof(PlayerRank));
            string name;
            // Each key is (PlayerRank)i, which matches names[i] only when the enum's values run 0,
            // 1, 2 and so on in name order.
            for (int i = 0; i < names.Length; i++)
            {
                name = names[i];
                char lastChar = name[name.Length - 1];
                string strBG = null;
                string num = null;
                // Only the last character is checked. Example: a name X12 gives strBG X1 and num
                // X12, so the tuple is (BG_X1, X1, X12).
                if (lastChar >= '0' && lastChar <= '9')
                {
                    strBG = name.Substring(0, name.Length - 1);
                    // The number sprite name is simply the full enum name.
                    num = strBG + lastChar;
                }
                else
                {
                    strBG = name;
                    num = null;
                }
                _rankStrMap.Add((PlayerRank)i, new Tuple<string, string, string>("BG_" + strBG, strBG, num));
            }
        }
    }
}
