/*
 * Resolves the current language from Localization, picks the first existing localization file for
 * a language, finds keys whose text matches a string, and rewrites a key,value localization file.
 * A path from GetLocalizationFilepath can be passed to SaveLocalizationText, which runs each value
 * through FormatLocalizeText before comparing and writing it. SaveLocalizationText removes every
 * key it finds in the file from the caller's dictionary and appends the remaining keys at the end.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// テキストのローカライズを行う為のクラス
/// </summary>
public class Localizer
{
    /// <summary>
    /// Member names must match the strings held in Localization.language, because
    /// GetCurrentLanguage compares them by ToString.
    /// </summary>
    public enum Language
    {
        Japanese,
        TraditionalChinese,
    }

    /// <summary>ローカライズファイルのパス</summary>
    public static readonly Dictionary<Language, string[]> LocalizeFilePaths = new Dictionary<Language, string[]>()
    {
        { Language.Japanese,          new string[] { "Assets/Resources/Localization.txt" ,
                                                     "Assets/Localize/Resources/Localization.txt"
                                                   }},

        { Language.TraditionalChinese,new string[] { "Assets/Resources/Localization_zh-tw.txt",
                                                     "Assets/Localize/Resources/Localization_zh-tw.txt"
                                                   }},
    };


    /// <summary>
    /// 現在選択されている言語を取得
    /// </summary>
    /// <returns>現在選択されている言語</returns>
    public static Language GetCurrentLanguage()
    {
        string language = Localization.language;
        // Falls back to Japanese when no member name matches, for example when the language string
        // is unknown.
        Language args = Language.Japanese;

        // 現在の言語を判別
        var languages = Enum.GetValues(typeof(Language));
        foreach (var state in languages)
        {
            // This is an exact, case-sensitive name match, so "TraditionalChinese" yields
            // TraditionalChinese.
            if (state.ToString() == language)
            {
                args = (Language)state;
            }
        }

        return args;
    }


    /// <summary>
    /// ローカライズファイルのパスを取得
    /// </summary>
    /// <param name="language">取得したい言語</param>
    /// <returns>現在の言語のローカライズファイルパス</returns>
    public static string GetLocalizationFilepath(Language language)
    {
        string[] output = null;
        if (LocalizeFilePaths.TryGetValue(language, out output))
        {
            // Candidates are tried in array order, so the Assets/Resources file is chosen over the
            // Assets/Localize one when both exist.
            string targetPath = output.FirstOrDefault(p => File.Exists(p));
            if ( ! string.IsNullOrEmpty(targetPath) )
            {
                return targetPath;
            }
        }

        // Reached both when the language has no entry and when none of its candidate files exist.
        throw new FileNotFoundException(language + "のローカライズファイルが存在しません");
    }

    /// <summary>
    /// ローカライズテキスト内に存在するキー名をリストで返す
    /// </summary>
    /// <param name="text">検索文字列</param>
    /// <returns>該当したキー</returns>
    public static List<string> SearchDuplicateLocalizeTextKey(string text)
    {
        // 現在の言語内に、同じテキストがあるか検証
        var dict = Localization.dictionary;
        var list = new List<string>();
        foreach (var item in dict)
        {
            if (item.Value.Length == 0) { continue; }

            var same = Array.Find(item.Value, val => val == text);
            // Because the check is IsNullOrEmpty, searching for an empty string never adds a key,
            // and each key is added at most once.
            if ( ! string.IsNullOrEmpty(same) )
            {
                list.Add(item.Key);
            }
        }

        return list;
    }


    /// <summary>
    /// ローカライズテキストを保存する
    /// </summary>
    /// <param name="changeDict">保存するキーと文字列</param>
    /// <param name="prefabPath">保存先のローカライズファイルのパス</param>
    public static void SaveLocalizationText(Dictionary<string, string> changeDict, string prefabPath)
    {
        var allList = File.ReadAllLines(prefabPath).ToList();
        for (int allIndex = 0; allIndex < allList.Count; allIndex++)
        {
            var item = allList[allIndex];

            // コメントアウト、改行コードは飛ばす
            if (item.StartsWith("#") || item.StartsWith("\n") || item.StartsWith("\r"))
            {
                continue;
            }

            var needKey = item.Split(new char[]{','});
            // A line without a comma has no key,value pair and is kept as it is.
            if (2 > needKey.Length) 
            {
                continue;
            }

            // 編集が必要なキー検索
            var key = needKey[0];
            var val = needKey[1];
            if (changeDict.ContainsKey(key))
            {
                // The new value is formatted first so that it is compared in the same encoded form
                // that is stored in the file.
                var saveText = FormatLocalizeText(changeDict[key]);

                // 値を変更する必要があるなら書き換える
                if (saveText != val)
                {
                    Debug.Log(string.Format("Replace Localize text (key:{0}, text:{1})", key, saveText));
                    allList[allIndex] = string.Format("{0},{1}", key, saveText);
                }

                // 使ったキーは取り除く
                changeDict.Remove(key);

                // 残りのキーが0なら処理終了
                if (changeDict.Count() == 0) { break; }
            }
        }

        // 追加が必要なものはここで追加する
        foreach (var need in changeDict)
        {

            var saveText = FormatLocalizeText(need.Value);
            Debug.Log(string.Format("Regist Localize text (key:{0}, text:{1})", need.Key, saveText));
            // Keys not found in the file are appended as new lines after all existing ones.
            allList.Add(string.Format("{0},{1}", need.Key, saveText));
        }

        // Writes the whole file back as UTF-8 with a byte order mark.
        File.WriteAllLines(prefabPath, allList.ToArray(), new System.Text.UTF8Encoding(true));
    }

    /// <summary>
    /// ローカライズファイル用に、テキストをフォーマットする
    /// </summary>
    /// <param name="text">フォーマットするテキスト</param>
    /// <returns>フォーマット後のテキスト</returns>
    public static string FormatLocalizeText(string text)
    {
        // 改行を\nに、,はそのままだと読み取れないので、""で囲む
        text = text.Replace("\n", "\\n").Replace("\r", string.Empty);
        // Example: a,b followed by a newline and then c becomes a,b\nc wrapped in double quotes,
        // and carriage returns are dropped.
        if (0 <= text.IndexOf(','))
        {
            text = "\"" +  text + "\"";
        }

        return text;
    }
}
