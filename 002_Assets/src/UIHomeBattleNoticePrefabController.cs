/*
 * Shows one battle notice: activates itself, sets its text and plays its animation.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIHomeBattleNoticePrefabController : MonoBehaviour
{
	public Text Text;

	public Animation Animation;

	public void Set(string text)
	{
		this.gameObject.SetActive(true);

		Text.text = text;

		Animation.Play();
	}
}
