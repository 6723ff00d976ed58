/*
 * Fills one ranking row: the rank with the 位 suffix, the user name cut to three characters plus a
 * period ("abcdef" becomes "abc."), and the attack point total.
 */
using Burst.Shared.Dto.Battle.Const;
using UnityEngine;
using UnityEngine.UI;

public class UIRaidOrderPrefabController : MonoBehaviour
{
    public Text TopText;
    public Text CenterText;
    public Text BottomText;
    public Image ForeImage;

    public void SetData(string userName,int totalAtkPoint,int rank)
    {

	TopText.text = rank + " 位";
	CenterText.text = userName.Length <= 3 ? userName : userName.Substring(0,3)+".";
	BottomText.text = totalAtkPoint.ToString();
	TopText.color = Color.white;
	CenterText.color = Color.white;
	BottomText.color = Color.white;
	ForeImage.color = Color.black;
    }

    /// <summary>
    /// The viewer's own row inverts the colors: black text on a yellow image instead of white text
    /// on black.
    /// </summary>
    public void SetDataMine(string userName, int totalAtkPoint, int rank)
    {

	TopText.text = rank + " 位";
	CenterText.text = userName.Length <= 3 ? userName : userName.Substring(0, 3) + ".";
	BottomText.text = totalAtkPoint.ToString();
	TopText.color = Color.black;
	CenterText.color = Color.black;
	BottomText.color = Color.black;
	ForeImage.color = Color.yellow;
    }
}
