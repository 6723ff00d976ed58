/*
 * Shows one reward line. SetData stores the target amount and displays 0. IncrementRewardCount
 * then counts the number up over AnimationTime seconds and ends on the exact amount.
 */
using System.Collections;
using Assets.Scripts.Core.EasingFunctions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 探索向けの結果報酬PrefabController
/// </summary>
public class QuestResultRewardPrefabController : MonoBehaviour
{
    #region Const
    /// <summary>アニメーション時間</summary>
    private const float AnimationTime = 0.3f;

    #endregion
    #region SerializeField

    // 取得報酬アイテム名
    public Text NameText;

    // 取得報酬数
    public Text ValueText;

    #endregion
    private int _value;

    /// <summary>
    /// 個別報酬：表示の設定
    /// </summary>
    /// <param name="nameText"></param>
    /// <param name="valueText"></param>
    public void SetData(string nameText, int valueText)
    {
        NameText.text = nameText;

        _value = valueText;

        SetValueText(0);
    }

    /// <summary>
    /// 個別報酬：カウントアニメーション
    /// </summary>
    /// <returns></returns>
    public IEnumerator IncrementRewardCount()
    {
        var startTime = Time.time;
        var currentTime = Time.time;
        IEasingFunction easingFunction = EasingFunctionFactory.Create(EaseType.Linear);
        var fromValue = 0;
        var toValue = _value;

        // A zero amount skips the animation and keeps the 0 that SetData wrote.
        if (_value == 0)
        {
            yield break;
        }

        while (currentTime < startTime + AnimationTime)
        {
            var percentage = (currentTime - startTime) / AnimationTime;
            // The cast to int truncates the eased value, so the exact amount is written only by
            // the call after the loop.
            var value = (int)easingFunction.Calculate(fromValue, toValue, percentage);

            SetValueText(value);
            
            currentTime += Time.deltaTime;
            
            yield return null;
        }

        SetValueText(toValue);
    }

    private void SetValueText(int value)
    {
        // The custom format prints an empty string for zero, hence the explicit "0". For example,
        // 12345 becomes 12,345, using the current culture's group separator.
        ValueText.text = value != 0 ? value.ToString("##,###") : "0";
    }
}
