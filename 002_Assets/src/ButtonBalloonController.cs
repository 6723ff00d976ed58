using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 通知バルーン
/// </summary>
public class ButtonBalloonController : MonoBehaviour
{
    /// <summary>
    /// 通知バルーン
    /// </summary>
    public GameObject NoticeBalloon;

    /// <summary>
    /// 通知バルーンテキスト
    /// </summary>
    public Text NoticeBalloonText;

    /// <summary>
    /// 設定
    /// </summary>
    /// <param name="text">表示する文章</param>
    public void Set(string text = "")
    {
        NoticeBalloonText.text = text;
        // An empty or null text hides the balloon; calling with no argument clears it.
        NoticeBalloon.SetActive(!string.IsNullOrEmpty(text));
    }
}
