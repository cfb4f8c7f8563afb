/*
 * String constants for menu paths in the form ArkEngine/Group/Item, with groups for Settings,
 * About, Debug, Plugin and Core. Because they are const strings, they are compile-time constants
 * and can be used as attribute arguments. Renaming a value moves or renames that menu entry for
 * every place that uses it.
 */
namespace Ark
{
    public static class ArkEditorMenuString
    {
        public const string SETTINGS = "ArkEngine/Settings";

        public const string README = "ArkEngine/About/Readme";
        public const string REPORT = "ArkEngine/About/ReportBug";
        /// <summary>
        /// The last path segment is the version number, so the text of this entry is the version
        /// itself.
        /// </summary>
        public const string VERSION = "ArkEngine/About/3.2.2.1.10214";

        public const string DEBUG = "ArkEngine/Debug/ArkDebug";
        public const string CMD = "ArkEngine/Debug/CommandQuality";

        public const string ARKHOTPATCH = "ArkEngine/Plugin/ArkHotPatch";
        public const string I17GAMEPUSH = "ArkEngine/Plugin/i17GamePush";
        public const string GOOGLEPLAY = "ArkEngine/Plugin/GooglePlay";
        public const string INAPPPURCHASE = "ArkEngine/Plugin/InAppPurchase";
        public const string QQLOGIN = "ArkEngine/Plugin/QQLogin";
        public const string SHORTCUTBADGER = "ArkEngine/Plugin/ShortcutBadger";
        public const string WECHAT = "ArkEngine/Plugin/WeChat";
        public const string WECHATLogin = "ArkEngine/Plugin/WeChatLogin";
        public const string WECHATAPK = "ArkEngine/Plugin/WeChatAPK";
        public const string FACEBOOK = "ArkEngine/Plugin/Facebook";
        public const string LineLogin = "ArkEngine/Plugin/LineLogin";
        public const string Xinge = "ArkEngine/Plugin/Xinge";

        public const string WEBREQUEST = "ArkEngine/Core/WebRequest";
        public const string BESTHTTP = "ArkEngine/Core/BestHttp";

        public const string OLDMACIDFV = "ArkEngine/Core/OLDMACIDFV";

        /// <summary>
        /// Unlike the other entries, this path sits directly under ArkEngine and is not in a group.
        /// </summary>
        public const string ARK_ENGINE_MENU_REFRESH = "ArkEngine/ArkEngineMenuRefresh";
    }
}
