/*
 * Relays an animation event to QuestResultController so it can end the result motion.
 */
using Assets.Scripts.Components.Common;
using UnityEngine;

public class QuestResultAnimationController : MonoBehaviour
{
    void OnAnimationEnd()
    {
        // クエスト報酬を見る際のアニメーション終了イベント　UI帰還演出を開始するアニメーション
        QuestResultController.Instance.OnAnimationEnd();
    }
}
