using Assets.Scripts.Core;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ソート表示タイプトグルのスタイル
/// </summary>
public class SortDisplayTypeToggleStyle : MonoBehaviour
{
	/// <summary>
	/// ソートトグル
	/// </summary>
	public Toggle Toggle;
	
	/// <summary>
	/// ソートのテキスト
	/// </summary>
	public Text Text;

	void ToggleValuceChanged(bool isOn)
	{
		// Black marks the selected sort, the shared yellow marks the others.
		Text.color = isOn ? (Color32)Color.black : ClientConst.CommonYellowColor32;
	}
}
