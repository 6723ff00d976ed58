using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;

/// <summary>
/// GvGトップ 左側ボタン制御コンポーネント
/// </summary>
public class UIGvGFirstMenuButtonController : MonoBehaviour {

    /// <summary>
    /// 渡された UI ボタン
    /// </summary>
    public Button SelfButton;

    /// <summary>
    /// ボタン背景画像 UI
    /// </summary>
    public Image ButtonYellowImage;

    /// <summary>
    /// ボタンテキスト UI
    /// </summary>
    public Text ButtonYellowText;

    /// <summary>
    /// ボタンが押せる時の色
    /// </summary>
    private readonly Color32 _enableButtonColor = new Color32(255, 255, 255, 255);

    /// <summary>
    /// ボタンが押せない時の色
    /// </summary>
    private readonly Color32 _disableButtonColor = new Color32(255, 255, 255, 0);

    /// <summary>
    /// ボタンのテキスト色
    /// </summary>
    private readonly Color32 _enableFontColor = new Color32(0, 0, 0, 255);

    /// <summary>
    /// ボタンのテキスト色（選択不可時）
    /// </summary>
    private readonly Color32 _disableFontColor = new Color32(255, 255, 0, 255);
    /// <summary>
    /// ボタンを押したときの処理（SelfButton に登録する）
    /// </summary>
    public UnityEngine.Events.UnityAction OnClickAction
    {
        set { SelfButton.onClick.AddListener(value); }
    }

    /// <summary>
    /// ボタン色を変更する
    /// </summary>
    /// <param name="isActive">ボタンを活性化するならtrue</param>
    public void ChangeColor(bool isActive) {
        // When disabled, the background becomes fully transparent (alpha 0) and the text turns
        // yellow, so the button reads as plain text.
        ButtonYellowImage.color = isActive ? _enableButtonColor : _disableButtonColor;
        ButtonYellowText.color = isActive ? _enableFontColor : _disableFontColor;
    }
}
