using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// ギルド対抗戦2回戦UIコントローラー抽象基底
/// </summary>
public abstract class UIAbstractGvGSecondRoundController : MonoBehaviour
{
    /// <summary>
    /// タイトル
    /// </summary>
    public abstract string Title { get; }

    /// <summary>
    /// サブタイトル
    /// </summary>
    public abstract string SubTitle { get; }

    /// <summary>
    /// 次のコントローラー
    /// </summary>
    public abstract UIAbstractGvGSecondRoundController NextController { get; }

    /// <summary>
    /// 前のコントローラー
    /// </summary>
    public abstract UIAbstractGvGSecondRoundController PreviousController { get; }

    /// <summary>
    /// 戻るボタン押下時アクション
    /// </summary>
    public abstract UnityAction BackButtonAction { get; }

    /// <summary>
    /// 起動時
    /// </summary>
    public void OnEnable()
    {

    }

    /// <summary>
    /// シーン終了時
    /// </summary>
    private void OnDisable()
    {
    }
}
