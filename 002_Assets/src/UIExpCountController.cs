/*
 * Adds up the experience gained and shows the running total on the Text component of the same
 * GameObject; as a singleton, other code can reach it to call AddExp.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIExpCountController : Assets.Scripts.Components.Common.SingletonMonoBehaviour<UIExpCountController>
{
    private Text _text;

    private int _displayExp;

    /// <summary>
    /// Start
    /// </summary>
    public void Start()
    {
        // AddExp uses this cached Text, so it must not run before Start.
        _text = GetComponent<Text>();
    }

    /// <summary>
    /// 獲得経験値を加算
    /// </summary>
    /// <param name="exp">獲得経験値</param>
    public void AddExp(int exp)
    {
        _displayExp += exp;
        // Example: a total of 1234 shows "001234"; totals over six digits print in full.
        _text.text = string.Format("{0:000000}", _displayExp);
    }
}
