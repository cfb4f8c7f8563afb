/*
 * Base for components that show a configured text chosen by Type and ID. Each registers with the
 * manager on Awake and unregisters on destroy, and Refresh looks up the text, turns literal "\n"
 * sequences into line breaks, applies any stored format arguments and hands the result to the
 * subclass's SetStr.
 */
using ValriZo;
using UnityEngine;

namespace VeldaNo
{
    /// <summary> UI多语系TEXT </summary>
    public abstract class LocalizationTextBase : MonoBehaviour
    {
        public UIConfigType Type;
        public string ID;

        private object[] _formatValues;

        public abstract void SetStr(string s);
        protected abstract bool CheckTarget();

        void Awake()
        {
            ISingleton<UIConfigMgr>.Inst.RegisterLocalization(this);
            this.Refresh();
        }

        void OnDestroy()
        {
            ISingleton<UIConfigMgr>.Inst.UnregisterLocalization(this);
        }

        public void Refresh()
        {
            if (!this.CheckTarget())
            {
                return;
            }

            string value = ISingleton<UIConfigMgr>.Inst.GetText(this.Type, this.ID).Replace("\\n", "\n");
            if (this._formatValues != null && this._formatValues.Length > 0)
            {
                // string.Format throws FormatException when the text has more placeholders than
                // stored arguments.
                value = string.Format(value, _formatValues);
            }

            this.SetStr(value);
        }

        public void SetFormatValue(params object[] arg)
        {
            this._formatValues = arg;
            this.Refresh();
        }
    }
}
