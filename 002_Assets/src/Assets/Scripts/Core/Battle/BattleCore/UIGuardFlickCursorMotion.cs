/*
 * Places the guard flick cursor over one of five deck slots and shows the left and/or right flick
 * arrows that apply there. Each slot has a fixed local position. Position2, at the far left x of
 * -318, shows only the right arrow, and Position4, at the far right x of 382, shows only the left
 * arrow. Any other deck position, and DisabledFlick, park the cursor at _nonPosition with both
 * arrows hidden.
 */
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using UnityEngine;

namespace Assets.Scripts.Core.Battle.BattleCore
{
    public class UIGuardFlickCursorMotion
    {
        private readonly UIGuardFlickCursorController _controller;

        // オブジェクト座標
        private readonly Vector2 _position1 = new Vector2(32f, 223f);

        private readonly Vector2 _position2 = new Vector2(-318f, 13f);

        private readonly Vector2 _position3 = new Vector2(32f, -196f);

        private readonly Vector2 _position4 = new Vector2(382f, 13f);

        private readonly Vector2 _position5 = new Vector2(32f, 13f);

        // オブジェクト座標
        private readonly Vector2 _nonPosition = new Vector2(0, -586f);

        public UIGuardFlickCursorMotion(UIGuardFlickCursorController controller)
        {
            _controller = controller;
        }

        private void SetFlickObject(Vector3 position,bool isFlickLeftActive,bool isFlickRightActive)
        {
            // The Vector2 positions widen to Vector3 with z set to 0.
            _controller.gameObject.transform.localPosition = position;
            _controller.FlickGameObjectL.SetActive(isFlickLeftActive);
            _controller.FlickGameObjectR.SetActive(isFlickRightActive);
        }

        /// <summary>
        /// 演出開始
        /// </summary>
        /// <param name="deckPosition"></param>
        public void EnabledFlick(DeckPosition deckPosition)
        {            
            switch (deckPosition)
            {
                case DeckPosition.Position1:
                    {
                        SetFlickObject(_position1,true,true);
                        break;
                    }
                case DeckPosition.Position2:
                    {
                        SetFlickObject(_position2,false,true);
                        break;
                    }
                case DeckPosition.Position3:
                    {
                        SetFlickObject(_position3,true,true);
                        break;
                    }
                case DeckPosition.Position4:
                    {
                        SetFlickObject(_position4,true,false);                        
                        break;
                    }
                case DeckPosition.Position5:
                    {
                        SetFlickObject(_position5,true,true);
                        break;
                    }
                default:
                    {
                        // An unknown deck position hides the cursor instead of leaving it where it
                        // was.
                        SetFlickObject(_nonPosition,false,false);                        
                        break;
                    }
            }
        }

        // 演出停止
        public virtual void DisabledFlick()
        {
            // Skips the move when both arrows are already hidden, so repeated calls leave the
            // transform alone.
            if (!_controller.FlickGameObjectL.activeSelf && !_controller.FlickGameObjectR.activeSelf)
            {
                return;
            }

            SetFlickObject(_nonPosition, false, false);
        }
    }
}
