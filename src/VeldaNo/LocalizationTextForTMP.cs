/*
 * Same as the Text variant but for a TextMeshProUGUI: CheckTarget fills Target from the GameObject
 * on first use, and SetStr skips writing when no such component exists.
 */
using TMPro;
using UnityEngine;

namespace VeldaNo
{
    /// <summary> UI多语系TEXT </summary>
    public class LocalizationTextForTMP : LocalizationTextBase
    {
        public TextMeshProUGUI Target;

        public override void SetStr(string s)
        {
            if (this.CheckTarget())
            {
                this.Target.text = s;
            }
        }

        protected override bool CheckTarget()
        {
            if (this.Target != null)
            {
                return true;
            }

            this.Target = GetComponent<TextMeshProUGUI>();
            return this.Target != null;
        }
    }
}
