/*
 * Passes drag events on the burst ring to a UIBurstRingMotion that BattleActivator builds from the
 * ring's RectTransform. Start waits for BattleManager and its activator, then hides the ring;
 * UIBurstAlertController also hides it when the alert ends.
 */
using System.Collections;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;

public class UIBurstRingController :
    MonoBehaviour
    , IBeginDragHandler
    , IDragHandler
    , IEndDragHandler
{
    public RectTransform RingRectTransform;

    private UIBurstRingMotion UiBurstRingMotion { get; set; }

    IEnumerator Start()
    {
        while (!SingletonMonoBehaviour<BattleManager>.Exists ||
               SingletonMonoBehaviour<BattleManager>.Instance.BattleActivator == null)
        {
            yield return null;
        }

        UiBurstRingMotion = (UIBurstRingMotion) SingletonMonoBehaviour<BattleManager>.Instance.BattleActivator.CreateInstance(BattleActivator.InstanceType.UIBurstRingMotion, RingRectTransform);
        // The ring stays hidden until other code activates it.
        RingRectTransform.gameObject.SetActive(false);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Drag events that arrive before the motion exists, or that carry null data, are ignored;
        // the same check guards the other two handlers.
        if (UiBurstRingMotion == null || eventData == null)
        {
            return;
        }
        UiBurstRingMotion.OnBeginDrag(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (UiBurstRingMotion == null || eventData == null)
        {
            return;
        }
        UiBurstRingMotion.OnDrag(eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (UiBurstRingMotion == null || eventData == null)
        {
            return;
        }
        UiBurstRingMotion.OnEndDrag(eventData);
    }
}
