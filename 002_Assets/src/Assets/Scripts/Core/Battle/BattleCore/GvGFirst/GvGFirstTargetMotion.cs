/*
 * Turns a tap on a boss part into a target choice: the hit object's name must contain Part-
 * followed by a digit, and that digit becomes the target deck position. The sorting layer for any
 * target always follows the boss.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using static Burst.Shared.Common.AppCode;
using Assets.Scripts.Core.Utility;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.Core.Battle.BattleCore.GvGFirst
{
    public class GvGFirstTargetMotion : TargetMotion
    {
        private readonly Vector3 _offset = Vector3.zero;
        /// <summary>
        /// Match searches anywhere in the name and takes one digit, so Part-3 yields 3 and Part-12
        /// yields 1.
        /// </summary>
        private readonly Regex _regex = new Regex(@"Part-(?<partId>\d{1})");

        public GvGFirstTargetMotion(TargetController controller) : base(controller)
        {
        }

        protected override Vector3 Offset
        {
            get { return _offset; }
        }

        public override void SubscribeTargetIcon()
        {
            // Input is ignored until the battle is ready; errors are swallowed, which under Rx
            // still ends this subscription.
            BattleManager
                .InputObservable
                .Where(x => BattleManager.Instance.IsReady)
                .Subscribe(x =>
                {
                    var hitObject = GetHitObject();
                    if (hitObject == null) return;
                    var match = _regex.Match(hitObject.Value.transform.gameObject.name);
                    if (!match.Success) return;

                    var partId = match.Groups["partId"].Value;

                    // The digit is cast straight to DeckPosition, and the target icon is enabled
                    // only if BattleManager accepts it.
                    if (BattleManager.TrySetTargetDeckPosition((DeckPosition)int.Parse(partId)))
                    {
                        TargetController.OnEnableTargetIcon();
                    }
                }, ex => { });
        }

        public override void ChanageSortingLayer()
        {
            if (BattleManager == null) return;

            var characterController = BattleManager.GetTargetCharacterController(BattleManager.TargetDeckPosition.Value);
            if (characterController == null) return;

            ChanageSortingLayer(BattleManager.Battle.EntityBossController.SortingLayerName.Value);
        }
    }
}
