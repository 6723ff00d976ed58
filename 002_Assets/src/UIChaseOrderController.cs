/*
 * Fills the order area for a deck position from the room user at that position and cuts the name
 * to three characters plus a dot. It returns whether that user is the local player; for any other
 * player it grays the character image.
 */
using Assets.Scripts.Components.Common;
using static Burst.Shared.Common.AppCode;
using UnityEngine;
using UnityEngine.UI;

public class UIChaseOrderController : MonoBehaviour
{
    public GameObject OrderGameObject;
    public Image CharaImage;
    public Text OrderText;
    public Text UserName;

    public bool SetMultiOderArea(DeckPosition position)
    {
        OrderGameObject.SetActive(true);
        var userInfo = MultiQuestPhotonManager.Instance.RoomUsers[position];
        OrderText.text = $"{userInfo.OrderNumber}P";
        UserName.text = userInfo.UserName.Length <= 3 ? userInfo.UserName : userInfo.UserName.Substring(0, 3) + ".";
        if (GlobalObject.Instance.UserInfo.Uid == userInfo.Uid)
        {
            return true;
        }

        CharaImage.color = Color.gray;
        return false;
    }
}
