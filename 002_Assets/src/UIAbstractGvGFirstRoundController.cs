using Assets.Scripts.Components.Common;
using UnityEngine;

/// <summary>
/// GvGタウン画面 コントローラ 抽象クラス
/// </summary>
public abstract class UIAbstractGvGFirstRoundController : MonoBehaviour {

    /// <summary>
    /// 大タイトル タスクキーとの紐付け用
    /// </summary>
    public abstract string Title { get; }

    /// <summary>
    /// 小タイトル タスクキーとの紐付け用
    /// </summary>
    public abstract string SubTitle { get; }

    /// <summary>
    /// 次画面の Controller
    /// </summary>
    public abstract UIAbstractGvGFirstRoundController NextController { get; }

    /// <summary>
    /// 前面の Controller
    /// </summary>
    public abstract UIAbstractGvGFirstRoundController PreviousController { get; }

    /// <summary>
    /// 戻るボタン クリック時に実行する Action
    /// </summary>
    public abstract UnityEngine.Events.UnityAction BackButtonAction { get; }

    /// <summary>
    /// GameObjectが有効になったとき
    /// </summary>
    public void OnEnable() {

    }

    /// <summary>
    /// GameObjectが無効になったとき
    /// </summary>
    private void OnDisable() {

    }
}
