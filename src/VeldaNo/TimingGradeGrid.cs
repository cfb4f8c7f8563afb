/*
 * Fills one time-attack result row with a stage's track name, a formatted time and a car name,
 * each looked up through UIConfigMgr or TimeConverter.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VeldaNo
{
    public class TimingGradeGrid : MonoBehaviour
    {
        [SerializeField]
        private Text _trackText;

        [SerializeField]
        private Text _gradeText;

        [SerializeField]
        private Text _carNameText;

        public void RefreshUI(string stageId,float second,string carId)
        {
            RefreshStageUI(stageId);
            RefreshGradeUI(second);
            RefreshCarUI(carId);
        }

        public void RefreshStageUI(string stageId)
        {
            BattleSiteUIInfo _battleSiteInfo = UIConfigMgr.Inst.StageConfig.GetUIInfo(stageId);
            // When the stage has no UI info, the track text is left as it was.
            if (_battleSiteInfo != null)
            {
                _trackText.text = _battleSiteInfo.Track;
            }
        }

        public void RefreshGradeUI(float second)
        {
            _gradeText.text = TimeConverter.SecondConvert(second);
        }

        public void RefreshCarUI(string carId)
        {
            // Null or empty car ids show "---" instead of a config name lookup.
            if (string.IsNullOrEmpty(carId))
            {
                _carNameText.text = "---";
            }
            else
            {
                _carNameText.text = UIConfigMgr.Inst.CarUIConfig.GetName(carId);
            }
        }
    }
}
