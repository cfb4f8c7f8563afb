/*
 * Shows the remaining time of a limited-time store offer and runs a callback when that time runs
 * out. SetLimitDate starts or stops a single countDown coroutine. The coroutine recomputes the
 * remaining time from the clock every second and formats it with the serialized text templates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace VeldaNo
{    
    public class StoreItemCountDownTimerUI : MonoBehaviour
    {
        [SerializeField]
        private GameObject showCountDownTimerUI;
        [SerializeField]
        private Text countDownTimerText;

        private Coroutine countDownCoroutine;
        private Action timesUpAction;

        [SerializeField]
        private string moreThanOneDayTextValue = "剩餘時間: {0}天";
        [SerializeField]
        private string lessThanOneDayTextValue = "剩餘時間: {0}小時{1}分{2}秒";
        [SerializeField]
        private string timesUpTextValue = "優惠結束";

        /// <summary>
        /// Stops any running countdown first, so only one coroutine writes the label. Hiding also
        /// drops the callback.
        /// </summary>
        public void SetLimitDate(bool isShow, long endTimeStamp, Action onTimesUp = null)
        {
            if (countDownCoroutine != null) {
                StopCoroutine(countDownCoroutine);
                countDownCoroutine = null;
            }
            if (isShow) {
                showCountDownTimerUI.SetActive(true);
                timesUpAction = onTimesUp;
                countDownCoroutine = StartCoroutine(countDown(endTimeStamp));
            }
            else {
                showCountDownTimerUI.SetActive(false);                
                timesUpAction = null;
            }
        }

        private IEnumerator countDown(long endTimeStamp)
        {


            // The timestamp counts seconds since the Unix epoch and is compared against the
            // current UTC time.
            DateTime endTime = new DateTime(1970, 1, 1, 0, 0, 0, 0).AddSeconds(endTimeStamp);
            TimeSpan lastTimeSpan = endTime.Subtract(DateTime.UtcNow);

            while (lastTimeSpan.TotalSeconds > 0)
            {
                if (lastTimeSpan.TotalDays >= 1)
                {
                    // Days are rounded up: 1 day and 2 hours gives TotalDays of about 1.08, so 2
                    // is shown.
                    countDownTimerText.text = string.Format(moreThanOneDayTextValue, Mathf.Ceil((float)lastTimeSpan.TotalDays));
                }
                else
                {
                    // Under one day, the hour, minute and second parts are shown.
                    countDownTimerText.text = string.Format(lessThanOneDayTextValue, lastTimeSpan.Hours, lastTimeSpan.Minutes, lastTimeSpan.Seconds);
                }
                yield return new WaitForSeconds(1);
                // The remaining time is recomputed from the clock on each pass, not reduced by one
                // second, so delays in WaitForSeconds do not add up.
                lastTimeSpan = endTime.Subtract(DateTime.UtcNow);
            }
            // If the end time has already passed, the loop is skipped and the times-up text and
            // callback come at once.
            countDownTimerText.text = timesUpTextValue;
            if (timesUpAction != null) {
                timesUpAction();
            }
        }

    }
}
