/*
 * Sets the balloon text, keeping the previous text when given null or empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class PelvitroBalloonController : MonoBehaviour
{
	public Text Text;
	public void Set(string text)
	{
		if (string.IsNullOrEmpty(text)) return;
		Text.text = text;
	}
}
