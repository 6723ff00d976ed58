/*
 * Lets the player pick an enemy target by clicking and keeps a target icon placed and layered on
 * the chosen enemy. SubscribeTargetIcon listens to the battle's input stream and runs GetHitObject
 * while the battle is ready. That method finds an enemy-tagged collider under the mouse. The
 * collider's parent name becomes a deck position given to BattleManager. ChangePosition and
 * ChanageSortingLayer then place the icon and set its layer from the character at the current
 * target position.
 */
using Assets.Scripts.Components.Common;
using static Burst.Shared.Common.AppCode;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.Core.Battle.BattleCore
{
    /// <summary>ターゲットアイコンの基礎</summary>
    public class TargetMotion
    {
        /// <summary> ターゲットアイコンのオフセット </summary>
        private readonly Vector3 _offset = new Vector3(0f, 0.7f);

        /// <summary> Battle マネージャ </summary>
        protected readonly BattleManager BattleManager;
        /// <summary> ターゲットアイコンコントローラ </summary>
        protected readonly TargetController TargetController;

        /// <summary> ターゲットアイコンのオフセット </summary>
        protected virtual Vector3 Offset { get { return _offset; } }

        /// <summary>
        /// The BattleManager is read once from the singleton here, but several methods below read
        /// the singleton again at call time instead of using this field.
        /// </summary>
        public TargetMotion(TargetController controller)
        {
            BattleManager = SingletonMonoBehaviour<BattleManager>.Instance;

            TargetController = controller;
        }

        /// <summary> ターゲットアイコンを表示する </summary>
        public virtual void SubscribeTargetIcon()
        {
            // Input is ignored until BattleManager.IsReady. The hit collider's parent object name
            // must be an integer deck position; for example, a parent named "3" becomes
            // (DeckPosition)3, and a name that is not a number makes int.Parse throw.
            BattleManager.InputObservable.Where(x => SingletonMonoBehaviour<BattleManager>.Instance.IsReady).Subscribe(
                x =>
                {
                    //敵にRayが当たっているか判定 Rayが当たっていたらそのコライダーを返す
                    var hitObject = GetHitObject();

                    //hitObjectがヌルならここで終了する
                    if (!hitObject.HasValue)
                    {
                        // Clicks that do not land on an enemy leave the current target and icon
                        // unchanged.
                        return;
                    }

                    // ターゲットポジションが変更されているかチェックする（親要素に位置情報を紐つけしている為）
                    if (BattleManager.TrySetTargetDeckPosition((DeckPosition)int.Parse(hitObject.Value.collider.transform.parent.name)))
                    {
                        //ターゲットアイコン移動
                        TargetController.OnEnableTargetIcon();
                    }
                },
                ex =>
                {}
                );
        }

        /// <summary>敵キャラクターに当たった場合、そのコライダーを返す</summary>
        protected RaycastHit2D? GetHitObject()
        {
            //マウスのある座標をRayのポイントに
            var rayPoint = (Vector2)(Camera.main.ScreenToWorldPoint(Input.mousePosition));
            //当たっている場所にコライダーがあるか
            var overLapCollider = Physics2D.OverlapPoint(rayPoint);

            // OverlapPoint is checked first, so the raycast below runs only when some collider
            // lies under the mouse point.
            if (!overLapCollider) { return null; }

            //Rayを飛ばす
            var hit2D = Physics2D.Raycast(rayPoint, -Vector2.up);

            //Rayが何かに当たっているならば
            if (!hit2D)
            {
                // No hit from the downward ray means there is no target.
                return null;
            }

            //位置パラメーターから取得したRayから、コライダーを取得し、タグを確認　Enemyならそのコライダーを返す
            return hit2D.collider.tag == "Enemy" ? (RaycastHit2D?)hit2D : null;
        }

        /// <summary>描画位置を設定する</summary>
        public void ChangePosition()
        {
            // This method reads the singleton again, so it returns quietly if the manager is
            // already gone.
            var battleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            if (battleManager == null) { return; }

            // Takes TargetDeckPosition.Value, so a target position must already be set.
            var chara = battleManager.GetTargetCharacterController(battleManager.TargetDeckPosition.Value);
            // Example: a base position of (1, 2, 0) with the default offset of (0, 0.7) places the
            // icon at (1, 2.7, 0); subclasses can override Offset.
            TargetController.transform.position = chara.BasePosition + Offset;
        }

        /// <summary>SortingLayerを変更する</summary>
        protected void ChanageSortingLayer(string sortingLayerName)
        {
            // The layer is changed only when BattleSortingLayer reports that the renderer's layer
            // can be reset; otherwise the icon keeps its current layer.
            if (SingletonMonoBehaviour<BattleManager>.Instance.BattleSortingLayer.CanResetSortingLayer(TargetController.SelfSpriteRenderer))
            {
                SingletonMonoBehaviour<BattleManager>.Instance.BattleSortingLayer.SetSortingLayerName(TargetController.SelfSpriteRenderer, sortingLayerName);
            }
        }

        /// <summary>SortingLayerを変更する</summary>
        public virtual void ChanageSortingLayer()
        {
            // Returns when there is no manager or no target yet, so this can be called before any
            // target is chosen.
            if (BattleManager == null || BattleManager.TargetDeckPosition == null)
            {
                return;
            }

            var chara = BattleManager.GetTargetCharacterController(BattleManager.TargetDeckPosition.Value);
            if (chara == null)
            {
                return;
            }

            // Copies the target character's current sorting layer name, so the icon is drawn on
            // that character's layer.
            ChanageSortingLayer(chara.SortingLayerName.Value);
        }

    }
}
