/*
 * Shows a level heading by parsing the numeric level id into a profile text key offset by 62; for
 * example, "01" gives key "63".
 */
using UnityEngine;
using UnityEngine.UI;

namespace VeldaNo
{
    public class TimingGradeUI : MonoBehaviour
    {
        [SerializeField]
        private Text _levelText;

        public void RefreshUI(string levelID)
        {
            int index = int.Parse(levelID)-1;
            _levelText.text = UIConfigMgr.Inst.GetText(UIConfigType.ProfileConfig, (63 + index).ToString());
        }
    }
}
