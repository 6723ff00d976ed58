/*
 * Holds the current friend count as a reactive value and formats it with the maximum as the page
 * subtitle. Awake must run before Set, because Awake creates FriendCount. Set stores the maximum
 * and pushes the text to GlobalNavigatorSettings, while UpdateCount and AddCount change only the
 * count and do not push the text.
 */
using Assets.Scripts.Components.Common;
using UniRx;
using UnityEngine;

public class UIFriendCountController : MonoBehaviour
{
    private int _maxCount;

    public string Text
    {
        get { return GetText(); }
    }

    /// <summary>
    /// Null until Awake runs.
    /// </summary>
    public ReactiveProperty<int> FriendCount { get; private set; }

    private void Awake()
    {
        FriendCount = new ReactiveProperty<int>();
    }

    public void Set(int count, int maxCount)
    {
        _maxCount = maxCount;
        FriendCount.Value = count;

        SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.PageSubTitle = Text;
    }

    /// <summary>
    /// 増加数なし
    /// </summary>
    public void UpdateCount(int count)
    {
        FriendCount.Value = count;
    }

    /// <summary>
    /// 増加数あり
    /// </summary>
    public void AddCount(int addCount)
    {
        // For example, a count of 10 with AddCount(-1) gives 9.
        FriendCount.Value += addCount;
    }

    private string GetText()
    {
        // For example, 12 friends out of 50 gives the count part "12/50".
        return $"現在のフレンド人数: {FriendCount.Value}/{_maxCount}";
    }
}
