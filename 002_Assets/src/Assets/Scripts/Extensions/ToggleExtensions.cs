/*
 * Reads and sets integer choices where each toggle's object name is its integer value.
 */
using System.Linq;
using UnityEngine.UI;

namespace Assets.Scripts.Extensions
{
	public static class ToggleExtensions
	{
		/// <summary>
		/// トグルの値。トグルのオブジェクト名が値を表す（例: "0", "1"）
		/// </summary>
		public static int GetValue(this Toggle toggle)
		{
			// int.Parse throws FormatException when the name is not an integer.
			return int.Parse(toggle.name);
		}

		/// <summary>
		/// 値が一致するトグルだけをONにする
		/// </summary>
		public static void SetIsOn(this Toggle toggle, int value)
		{
			toggle.isOn = toggle.GetValue() == value;
		}

		/// <summary>
		/// グループ内でONになっているトグルの値
		/// </summary>
		public static int GetValue(this ToggleGroup toggleGroup)
		{
			// Searches the hierarchy under the group, not the toggles registered with it. First
			// throws if no toggle is on.
			return toggleGroup.GetComponentsInChildren<Toggle>().First(x => x.isOn).GetValue();
		}

		/// <summary>
		/// グループ内の値が一致するトグルをONにする
		/// </summary>
		public static void SetValue(this ToggleGroup toggleGroup, int value)
		{
			foreach (var toggle in toggleGroup.GetComponentsInChildren<Toggle>())
			{
				// Every toggle is set on or off, so a value that no toggle carries turns them all
				// off.
				toggle.SetIsOn(value);
			}
		}
	}
}
