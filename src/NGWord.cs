/*
 * Filters user text against a lowercased list of banned words and against a set of allowed
 * characters. NGWordUpdateInit starts a coroutine that downloads the list from the
 * lobby-configured URL at once and then every 60 seconds. Each download is saved to persistent
 * storage and parsed from there. Until one succeeds, Check reloads the bundled DataConfig list on
 * every call. Check rejects empty input, banned words and a leading space, showing a popup for the
 * last two. CheckInputChar strips characters missing from the lazily loaded InputChar set.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using UnityEngine.Events;
using VeldaNo;
using System.Collections;
using UnityEngine.Networking;
using System.IO;
using ValriZo;

public static class NGWord
{
    /// <summary>
    /// Stays null until SetNGWord runs. CheckNGWord walks it directly, so Check loads it first
    /// whenever no download has succeeded.
    /// </summary>
    private static List<string> _invalidWords = null; //無效詞(黑名單)
    /// <summary>
    /// Set only after a downloaded file reads back as a non-empty string. Once it is true, Check
    /// stops reloading the bundled list.
    /// </summary>
    private static bool _hasDownloadNGWord = false;

    private static HashSet<char> _inputChars;

    /// <summary>
    /// Time of the last download attempt, starting at 0. CheckNGWordUpdate compares it against a
    /// gap of 30 to throttle requests.
    /// </summary>
    private static double _timeStamp;
    private static bool isInit = false;

    private const string _ngWordFileName = "NGWord.txt";
    private static string _ngWordUrl = string.Empty;

    public static void SetNGWord(JSON jsonData)
    {
        // Replaces the whole list with the "filter" array and lowercases non-empty entries in
        // place. Empty entries are kept, and CheckNGWord skips them later.
        _invalidWords = jsonData.ToList<string>("filter");
        for(int i = 0;i<_invalidWords.Count;i++){
            if(!string.IsNullOrEmpty(_invalidWords[i])){
                _invalidWords[i] = _invalidWords[i].ToLower();
            }
        }
    }

    public static void NGWordUpdateInit() 
    {
        // Prevents a second polling coroutine. The URL is read only here, so later changes to
        // LobbyConfig are not picked up.
        if (isInit)
            return;

        _ngWordUrl = GameManager.Inst.LobbyConfig.NGWordURL;
        Coroutiner.StartCoroutine(CheckNGWordUpdateCo());

        isInit = true;
    }

    public static IEnumerator CheckNGWordUpdateCo() 
    {
        // The first pass skips the throttle. Later passes wait 60 seconds of scaled game time and
        // still go through CheckNGWordUpdate's interval test.
        CheckNGWordUpdate(true);

        while (true) 
        {
            yield return new WaitForSeconds(60);
            CheckNGWordUpdate();
        }
    }

    public static void CheckNGWordUpdate(bool updateNow = false) 
    {
        // The timestamp is updated before the request starts, so a slow or failed download still
        // counts toward the throttle. An empty URL records the attempt but sends nothing.
        if (updateNow || (DateTimeTools.GetCurrentTimestamp() - _timeStamp > 30)) 
        {
            _timeStamp = DateTimeTools.GetCurrentTimestamp();

            if (!string.IsNullOrEmpty(_ngWordUrl))
            {
                Coroutiner.StartCoroutine(DownloadNGWordFile(_ngWordUrl));
            }
        }
    }

    public static IEnumerator DownloadNGWordFile(string downloadPath) 
    {
        var uwr = new UnityWebRequest(downloadPath, UnityWebRequest.kHttpVerbGET);
        uwr.timeout = 30;

        string savePath = System.IO.Path.Combine(Application.persistentDataPath, _ngWordFileName);
        // DownloadHandlerFile writes the response body to NGWord.txt under persistentDataPath
        // instead of keeping it in memory.
        uwr.downloadHandler = new DownloadHandlerFile(savePath);

        yield return uwr.SendWebRequest();
        // On a network or HTTP error nothing changes: the current list and the download flag stay
        // as they were.
        if (uwr.isNetworkError || uwr.isHttpError)
        {
        }
        else
        {
            // The list is read back from the saved file, not from the request. A non-empty result
            // is parsed as JSON and marks the download as done.
            string retStr = AssetLoader.LoadTextFile(savePath);

            if (!string.IsNullOrEmpty(retStr) && !string.IsNullOrEmpty(retStr)) 
            {
                SetNGWord(new JSON { serialized = retStr });
                _hasDownloadNGWord = true;
            }
        }
    }

    private static void LoadNGWordFromAB() 
    {
        JSON jsonData = ReadJSONFileFromAB();
        SetNGWord(jsonData);
    }

    /// <summary>
    /// 輸入檢測
    /// </summary>
    public static bool Check(string input)
    {
        if (string.IsNullOrEmpty(input))  //輸入的字串不為空
        {
            return false;
        }
        // Reloading here replaces any list set earlier, so the bundled list wins on every call
        // until a download succeeds.
        if (!_hasDownloadNGWord)
        {
            LoadNGWordFromAB();
        }

        
        //輸入文字要過濾關鍵字
        if (!CheckNGWord(input))
        {
            // Shows ProfileConfig text "50" with a single confirm button. The accept button text
            // is null.
            string msg = ISingleton<UIConfigMgr>.Inst.ProfileConfig.GetText("50");
            string cancelOrOKText = ISingleton<UIConfigMgr>.Inst.GetText_Confirm;
            ISingletonMono<PopMsgUIHandler>.Inst.Show(
                 msg
                , null
                , useNative: true
                , btnCancelTxt: cancelOrOKText
                , cancelType: BtnBGColor.Red
                , cancelAction: null
                , cancelPlayAudio: true, cancelAudioName: AudioNames.UI_COMMON_CHECK
                , btnAcceptTxt: null
                , btnBGColor: BtnBGColor.Green
                , acceptAction: null
                , acceptPlayAudio: true, acceptAudioName: AudioNames.UI_COMMON_CHECK
           );
            return false;
        }

        // Checked after the banned-word test, so input that fails both shows only the first popup.
        // Length is always above 0 here because of the empty check.
        if (input.Length > 0 && input[0] == ' ')
        {
            string msg = ISingleton<UIConfigMgr>.Inst.ProfileConfig.GetText("56");
            string cancelOrOKText = ISingleton<UIConfigMgr>.Inst.GetText_Confirm;
            ISingletonMono<PopMsgUIHandler>.Inst.Show(
                 msg
                , null
                , useNative: true
                , btnCancelTxt: cancelOrOKText
                , cancelType: BtnBGColor.Red
                , cancelAction: null
                , cancelPlayAudio: true, cancelAudioName: AudioNames.UI_COMMON_CHECK
                , btnAcceptTxt: null
                , btnBGColor: BtnBGColor.Green
                , acceptAction: null
                , acceptPlayAudio: true, acceptAudioName: AudioNames.UI_COMMON_CHECK
           );
            return false;
        }

        return true;
    }

    /// <summary>
    /// 輸入檢測
    /// </summary>
    private static bool CheckNGWord(string input)
    {
        // For "Bad Word!", lowercasing gives "bad word!" and the loop below gives "badword". A
        // list entry "badword" therefore matches even though the user split it with a space.
        input = input.ToLower();

        string compareStr = string.Empty;

        //去掉空格與標點符號
        foreach (char ch in input)
        {
            if (!char.IsSeparator(ch) && !char.IsPunctuation(ch)) 
            {
                compareStr += ch;
            }
        }

        // Splitting and rejoining removes listed signs that are not Unicode separators or
        // punctuation, such as +, =, $, € and the box-drawing and arrow characters. Many other
        // listed characters are already gone after the loop above.
        string[] strs = compareStr.Split(new char[] { '。', '!', '?', '+', '(', ')', '♀', '♂', '☆', '，', '~', '@', '=', '[', ']', '◎', '㊣', '⊙', ':', '&','%', '<', '>', '△', '◇', '▽', '^', '-', '_', '$', '{', '}', '∴', '※', '∵', '§', '○', '●', '€', '『', '』', '《', '》', '【', '】', '┼',
                '┌', '┬', '┐', 
                '├', '┤', 
                '└', '┴', '┘', '─', '│', '→',
                '←', '↑', '↓', 
                '﹝', '﹞', '〈', '〉'});
        compareStr = string.Empty;
        for (int i = 0; i < strs.Length; i++)
        {
            compareStr += strs[i];
        }

        // Uses a substring match, so a banned word inside a longer word still rejects the input.
        // An empty entry matches every string, and the inner check skips it.
        for (int i = 0; i < _invalidWords.Count; i++)
        {
            string invalidStr = (_invalidWords[i].ToLower());
            if (compareStr.Contains(invalidStr))
            {
                if (!string.IsNullOrEmpty(invalidStr))
                    return false;
            }
        }

        return true;
    }

    private static JSON ReadJSONFile(string path)
    {
        JSON jsonData = new JSON();

        TextAsset textAsset = Resources.Load<TextAsset>(path);
        return GetJSON(textAsset);
    }

    private static JSON ReadJSONFileFromAB()
    {
        TextAsset textAsset = AssetLoader.Load<TextAsset>("DataConfig", "NGWord", ".json");
        return GetJSON(textAsset);
    }

    private static JSON GetJSON(TextAsset asset)
    {
        JSON jsonData = new JSON();
        jsonData.serialized = asset.text;
        Debug.Log(jsonData.serialized);

        return jsonData;
    }

    /// <summary>
    /// Returns true only when at least one character was dropped, and only then rewrites input
    /// through ref. With allowed set {a, b}, "a?b" becomes "ab" and the method returns true. Empty
    /// input returns false and is left unchanged.
    /// </summary>
    public static bool CheckInputChar(ref string input)
    {
        if (string.IsNullOrEmpty(input))  //輸入的字串不為空
        {
            return false;
        }

        LoadInputChar();

        var builder = new StringBuilder();
        bool hasInvalid = false;
        for (int i = 0; i < input.Length; ++i)
        {
            char tChar = input[i];
            if (_inputChars.Contains(tChar))
            {
                builder.Append(tChar);
            }
            else
            {
                hasInvalid = true;
            }
        }

        if (hasInvalid)
        {
            input = builder.ToString();
        }

        return hasInvalid;
    }

    /// <summary>
    /// 讀取全形數字與英文字母從檔案內
    /// </summary>
    private static void LoadInputChar()
    {
        // The set is built once and cached for the lifetime of the static state, so later calls
        // never read the asset again.
        if (_inputChars != null)
            return;

        _inputChars = new HashSet<char>();

        TextAsset textAsset = AssetLoader.Load<TextAsset>("DataConfig", "InputChar", ".txt");
        // Every character in the file becomes allowed, including any line breaks it contains.
        char[] chars = textAsset.text.ToCharArray();

        for (int i = 0; i < chars.Length; ++i)
        {
            _inputChars.Add(chars[i]);
        }
    }
}
