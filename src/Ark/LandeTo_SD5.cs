/*
 * Fetches a third-party user profile over HTTP in a coroutine. On success it copies selected JSON
 * fields into wechatParam and passes the id and access token to the stored loginOrBind delegate;
 * on a network error it calls thirdPartyFailed instead. SavePlayerData assigns five strings to
 * fields and then calls the parameterless overload.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

namespace Ark {
    public class LandeTo_SD5 : LandeTo {
        protected override IEnumerator RetreveUserInfo(string url) {
            ArkDebug.Log("WeChatLogin RetreveUserInfo");
            WWW retreveUserInfoFromWeChat = new WWW(url);
            // Yielding the WWW suspends the coroutine until the request finishes, so error and
            // text are only read once it has completed.
            yield return retreveUserInfoFromWeChat;
            if (!string.IsNullOrEmpty(retreveUserInfoFromWeChat.error)) {
                ArkDebug.Log("WeChatLogin RetreveUserInfo error: " + retreveUserInfoFromWeChat.error);
                thirdPartyFailed("wechat", lastThirdPartyLoginInputParameter.callback, url, lastThirdPartyLoginInputParameter.extraLocalData);
                yield break;
            }
            JSON resultData = new JSON();
            resultData.serialized = retreveUserInfoFromWeChat.text;

            // The raw response text is kept whole in UserInfo, as well as being parsed into the
            // fields below.
            wechatParam.UserInfo.serialized = retreveUserInfoFromWeChat.text;
            wechatParam.UserName = resultData.ToString("nickname");
            wechatParam.ImageUrl = resultData.ToString("headimgurl");
            wechatParam.UserId = resultData.ToString("unionid");
            wechatParam.Gender = resultData.ToInt("sex");

            // This local shadows the field fromType that SavePlayerData assigns, so that field is
            // left unchanged here.
            string fromType = "wechat";
            // AccessToken is not set in this method, so whatever value wechatParam already holds
            // is what gets sent.
            lastThirdPartyLoginInputParameter.loginOrBind(lastThirdPartyLoginInputParameter.callback, lastThirdPartyLoginInputParameter.gameUrl, fromType, wechatParam.UserId, wechatParam.AccessToken, lastThirdPartyLoginInputParameter.timeout, lastThirdPartyLoginInputParameter.extraLocalData);
        }

        public void SavePlayerData(string type, string id, string token, string auto, string code)
        {
            fromType = type;
            fromId = id;
            fromToken = token;
            autoId = auto;
            inviteCode = code;
            // The parameterless overload is called last, so it sees all five values just assigned.
            SavePlayerData();
        }
    }
}
