/*
 * Sets up the quest result presentation once the battle objects exist, then forwards animation
 * start and end calls to the QuestResultMotion it created. Calling either one before Start
 * finishes finds QuestResultMotion still null.
 */
using System.Collections;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore;
using UnityEngine;

public class QuestResultController : SingletonMonoBehaviour<QuestResultController>
{
    public GameObject VictoryRear { get; private set; }
    public GameObject VictoryFont { get; private set; }

    public QuestResultMotion QuestResultMotion { get; private set; }

    IEnumerator Start()
    {
        // ちょっとここは時間かかるので、初期化フェーズ後に呼びます
        while (!BattleResourceManager.Exists || !BattleManager.Exists || BattleManager.Instance.BattleActivator == null)
        {
            // Polls once per frame until both managers exist and BattleActivator is assigned,
            // since the motion is created through it.
            yield return null;
        }

        var battleResource = BattleResourceManager.Instance;

        QuestResultMotion = (QuestResultMotion)BattleManager.Instance.BattleActivator.CreateInstance(
            BattleActivator.InstanceType.QuestResultMotion);

        // The rear victory panel is spawned hidden; the front one overrides its Canvas sorting and
        // is moved to first among its siblings.
        VictoryRear = battleResource.Spawn(battleResource.VictoryRearPrefab, battleResource.GameResultRearPanel);
        VictoryRear.SetActive(false);

        VictoryFont = battleResource.Spawn(battleResource.VictoryFrontPrefab, battleResource.GameResultFrontPanel);
        var canvas = VictoryFont.GetComponent<Canvas>();
        canvas.overrideSorting = true;
        VictoryFont.transform.SetAsFirstSibling();
    }

    public void OnAnimationStart()
    {
        StartCoroutine(QuestResultMotion.AnimationStart());
    }

    public void OnAnimationEnd()
    {
        QuestResultMotion.AnimationEnd();
    }
}
