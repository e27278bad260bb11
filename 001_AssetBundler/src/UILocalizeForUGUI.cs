/*
 * Sets the sibling Text component's text once, at Start, from the Localization entry for the
 * serialized key. An empty or unknown key leaves the text unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// テキストの自動翻訳を行う為のクラス
/// </summary>
[RequireComponent(typeof(Text))]
public class UILocalizeForUGUI : MonoBehaviour
{
    /// <summary>ローカライズキー</summary>
    [SerializeField] private string localizeKey;

    /// <summary>
    /// 初期処理
    /// </summary>
    void Start()
    {
        OnLocalize();
    }

    /// <summary>
    /// ローカライズ実行処理
    /// </summary>
    private void OnLocalize()
    {
        if (string.IsNullOrEmpty(localizeKey)) { return; }

        if (Localization.Exists(localizeKey))
        {
            Text text = GetComponent<Text>();
            text.text = Localization.Get(localizeKey);
        }
    }
}
