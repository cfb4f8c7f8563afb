/*
 * Writes localized strings into a Unity Text; when Target is unassigned, CheckTarget takes the
 * Text on the same GameObject and keeps it, and SetStr does nothing if there is none.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VeldaNo
{
    /// <summary> UI多语系TEXT </summary>
    public class LocalizationText : LocalizationTextBase
    {
        public Text Target;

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

            this.Target = GetComponent<Text>();
            return this.Target != null;
        }
    }
}
