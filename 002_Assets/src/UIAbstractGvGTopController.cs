using Assets.Scripts.Components.Common;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public abstract class UIAbstractGvGTopController : MonoBehaviour
{
    /// <summary>
    /// シーン表示時に通信を開始したい場合はアクションを設定する
    /// </summary>
    public virtual UnityAction BeforeFadeInAction { get; set; }

    /// <summary>
    /// Public OnEnable and private OnDisable. A subclass that declares its own OnDisable, as the
    /// final ranking does, hides this one instead of overriding it.
    /// </summary>
    public void OnEnable()
    {
    }

    private void OnDisable()
    {
    }

    #region Utility method

    /// <summary>
    /// タイトル表示用文言
    /// </summary>
    public abstract string Title { get; }

    /// <summary>
    /// 表示用文言（サブ）
    /// </summary>
    public abstract string SubTitle { get; }

    /// <summary>
    /// 次の遷移先コントローラ
    /// </summary>
    public abstract UIAbstractGvGTopController NextController { get; }

    /// <summary>
    /// 前の遷移先コントローラ
    /// </summary>
    public abstract UIAbstractGvGTopController PreviousController { get; }

    /// <summary>
    /// 戻るボタンアクション
    /// </summary>
    public abstract UnityAction BackButtonAction { get; }

    #endregion
}
