/*
 * Auto-battle button: a click toggles the root manager's auto command, and ChangeSprite shows the
 * stop sprite while auto is active.
 */
using Assets.Scripts.Components.Common;
using UnityEngine;
using UnityEngine.UI;

public class UIAutoController : MonoBehaviour {
	public Image ButtonImage;
	public Sprite AutoSprite;
	public Sprite StopSprite;
	private UIRootManager _uiRootManager;
	/// <summary>
	/// Looked up on first use and cached afterwards.
	/// </summary>
	private UIRootManager UiRootManager => _uiRootManager ?? (_uiRootManager = SingletonMonoBehaviour<UIRootManager>.Instance);

	public void OnClick() {
		UiRootManager.AutoCommand.ChangeActivating();
	}

	public void ChangeSprite(bool isActivating) {
		ButtonImage.sprite = isActivating ? StopSprite : AutoSprite;
	}
}
