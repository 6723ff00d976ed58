/*
 * Fills one quest detail row with its title, subtitle and a start-to-end range that shows only
 * hours and minutes, such as 10:00～12:00.
 */
using Burst.Shared.Dto.Home;
using UnityEngine;
using UnityEngine.UI;

public class EventNoticeQuestItemPrefabController : MonoBehaviour
{
    public Text TitleText;

    public Text SubTitleText;

    public Text TimeText;

    public void Set(EventNoticeQuestDetailDto data)
    {
        TitleText.text = data.Title;
        SubTitleText.text = data.SubTitle;
        TimeText.text = string.Format("{0}～{1}", data.StartDate.ToString("HH:mm"), data.EndDate.ToString("HH:mm"));
    }
}
