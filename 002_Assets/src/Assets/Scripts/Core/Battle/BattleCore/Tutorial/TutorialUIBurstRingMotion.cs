/*
 * Burst ring motion for tutorial battles with empty drag handlers, so dragging the ring goes
 * through none of the base drag handling.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Core.Battle.BattleCore.Tutorial
{
    public class TutorialUIBurstRingMotion : UIBurstRingMotion
    {
        public TutorialUIBurstRingMotion(RectTransform rectTransform)
            : base(rectTransform)
        {
        }

        public override void OnDrag(PointerEventData eventData)
        {
        }

        public override void OnEndDrag(PointerEventData eventData)
        {
        }
    }
}
