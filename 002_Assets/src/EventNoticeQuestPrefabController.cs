/*
 * Builds one day's block of quest notices: a header with the date and weekday, then one detail row
 * per entry under ItemParent, with a break bar between rows but not after the last.
 */
using System.Linq;
using Burst.Shared.Dto.Home;
using UnityEngine;
using UnityEngine.UI;

public class EventNoticeQuestPrefabController : MonoBehaviour
{
    public Text DateText;
    public Transform ItemParent;
    public GameObject EventNoticeItemPrefab;
    public GameObject BreakBarPrefab;

    public void Set(EventNoticeQuestDto data)
    {
        // cnt counts from 1, so the bar is skipped only after the final detail; with three
        // details, bars follow the first and second.
        var cnt = 1;
        var maxcnt = data.Details.Count();

        // "ddd" gives the current culture's abbreviated day name, upper-cased and placed in
        // brackets after the month / day text.
        var week = data.Date.ToString("ddd").ToUpper();
        DateText.text = string.Format("{0} ({1})", data.Date.ToString("M / d"), week);

        foreach (var detail in data.Details)
        {
            var item = (GameObject)Instantiate(EventNoticeItemPrefab);
            item.transform.SetParent(ItemParent, false);
            var controller = item.GetComponent<EventNoticeQuestItemPrefabController>();
            controller.Set(detail);

            if (cnt != maxcnt)
            {
                var breakbar = (GameObject)Instantiate(BreakBarPrefab);
                breakbar.transform.SetParent(ItemParent, false);
            }
            cnt++;
        }
    }
}
