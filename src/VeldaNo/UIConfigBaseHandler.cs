/*
 * Base for config handlers that load one text asset per UIConfigType and parse it as JSON. Init
 * loads at most once until LanguageChanged or ResetInitState clears the flag; it then calls the
 * subclass's ClearData before its Init(JSON), so each reload replaces the old tables.
 */
using ValriZo;

namespace VeldaNo
{
    public abstract class UIConfigBaseHandler
    {
        public readonly UIConfigType Type;
        private bool _inited = false;

        private readonly string _abCategory;
        private readonly bool _byLanguage = true;
        protected abstract void ClearData();
        protected abstract void Init(JSON json);

        public UIConfigBaseHandler(UIConfigType type, bool byLanguage, string abCategory = "Config")
        {
            Type = type;
            _abCategory = abCategory;
            _byLanguage = byLanguage;
        }

        public UIConfigBaseHandler Init()
        {
            if (_inited)
            {
                return this;
            }

            // With byLanguage the name is the type name plus the current LanguageKey, e.g. type
            // TeamConfig and key "_en" give "TeamConfig_en".
            string fileName = Type.ToString();
            if (_byLanguage)
            {
                fileName += ISingleton<UIConfigMgr>.Inst.LanguageKey;
            }

            UnityEngine.TextAsset asset = null;
            try
            {
                asset = AssetLoader.Load<UnityEngine.TextAsset>(_abCategory, fileName, "." + ResType.txt);
            }
            catch
            {
                // Resources.Load is tried only when AssetLoader.Load throws; a null result without
                // an exception skips it.
                if (asset == null)
                {
                    asset = (UnityEngine.Resources.Load(_abCategory + "/" + fileName) as UnityEngine.TextAsset);
                }
            }

            // Without an asset the flag stays false, so the next Init call tries again.
            if (asset == null)
            {
                return this;
            }

            _inited = true;
            ClearData();
            JSON j = new JSON();
            j.serialized = asset.text;
            Init(j);

            return this;
        }

        public void LanguageChanged()
        {
            if (_byLanguage)
            {
                _inited = false;
            }
        }

        public void ResetInitState()
        {
            _inited = false;
        }
    }
}
