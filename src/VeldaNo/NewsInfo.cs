/*
 * Builds one news entry from JSON, including a tag that is cleared once its day count runs out and
 * a display date formatted for the UI.
 */
using System;

namespace VeldaNo
{ 
    public class NewsInfo
    {
        public string ID;
        public NewsType Type;
        public bool IsTop;
        public int Sort;
        public NewsTagType TagType;
        public int TagDays;
        public System.DateTime DisplayDate;
        public string DisplayDateUIValue;
        public string Title;
        public string Content;
        public string LinkURL;

        public NewsInfo(){ }
        public NewsInfo(JSON json)
        {
            ID = json.ToString("act_id");
            Type = (NewsType)json.ToInt("actType");
            IsTop = json.ToBoolean("top");
            Sort = json.ToInt("priority");
            TagType = (NewsTagType)json.ToInt("actHot");
            TagDays = json.ToInt("actHotday");
            Title = json.ToString("title");
            Content = json.ToString("abstract");
            LinkURL = json.ToString("htmlFileUrl");

            long dpTime;
            // A failing read of displayStartTime falls back to 0, which puts the display date at
            // 1970-01-01.
            try
            {
                dpTime = json.ToInt64("displayStartTime");
            }
            catch (Exception)
            {
                dpTime = 0;
            }

            // The tag lasts TagDays days of 86400 seconds after the start time. For example,
            // TagDays 3 keeps it for 259200 seconds, and after that the current UTC+8 timestamp
            // passes the limit and TagType becomes None.
            if (DateTimeTools.GetUtc8CurrentTimestamp() > dpTime + 86400 * TagDays)
            {
                TagType = NewsTagType.None;
            }

            DisplayDate = new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(dpTime);
            // In a .NET custom format, "/" is the culture's date separator, so the text can differ
            // from yyyy/MM/dd under some cultures.
            DisplayDateUIValue = DisplayDate.ToString("yyyy/MM/dd");
        }
    }
}
