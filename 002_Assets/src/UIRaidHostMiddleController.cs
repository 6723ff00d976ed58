/*
 * Lists the quest types within the stage the manager has selected. Each time the panel is enabled,
 * CreateView compares the manager's StageId with the id cached from the previous build. Only when
 * they differ does it destroy the old buttons, wait until the end of the frame, and instantiate
 * one middle button per quest type under ObjParent. The cached id and the controller list are the
 * state kept across activations.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Guild
/// Assets/Scripts/Sources/View/UI/Display/GuildRaid/Host/UIRaidHostMiddleController.cs
/// </summary>
public class UIRaidHostMiddleController: UIAbstractRaidModeController
{
    public GameObject ObjParent;
    public GameObject RaidMiddleBtnPrefab;

    /// <summary>
    /// The stage id the current buttons were built for.
    /// </summary>
    private int _stageId;
    /// <summary>
    /// Controllers of the buttons from the last rebuild, kept so the next rebuild can destroy them.
    /// </summary>
    private readonly List<RaidMiddlePrefabController> _controllers = new List<RaidMiddlePrefabController>();

    public override string Title
    {
        get { return "レイドクエスト（ホスト）"; }
    }

    public override string SubTitle
    {
        // Read fresh whenever the title bar asks: the current ticket's name and held count, joined
        // by a full-width colon.
        get { return string.Format("{0}：{1}", SingletonMonoBehaviour<UIRaidModeManager>.Instance.CurrentTicket.QuestTicketMaster.Name ,SingletonMonoBehaviour<UIRaidModeManager>.Instance.CurrentTicket.ItemCount); }
    }

    public override UIAbstractRaidModeController NextController
    {
        get { return SingletonMonoBehaviour<UIRaidModeManager>.Instance.RaidHostSmallPanel; }
    }

    public override UIAbstractRaidModeController PreviousController
    {
        get { return SingletonMonoBehaviour<UIRaidModeManager>.Instance.RaidHostLargePanel; }
    }

    public override UnityEngine.Events.UnityAction BackButtonAction
    {
        get { return () => { SingletonMonoBehaviour<UIRaidModeManager>.Instance.OnGoBack(this); }; }
    }

    public override UIRaidModeManager.RaidDisplay CurrentDisplay
    {
        get { return UIRaidModeManager.RaidDisplay.RaidHostMiddle; }
    }

    public override Voice[] CurrentVoice
    {
        get { return new[] {Voice.クエストタイトルを選択してください}; }
    }

    private void OnEnable()
    {
        // When a rebuild is needed, the coroutine pauses at its frame-end wait, so base.OnEnable
        // runs before the new buttons exist.
        StartCoroutine(CreateView());

        base.OnEnable();
    }

    public IEnumerator CreateView()
    {
        if (SingletonMonoBehaviour<UIRaidModeManager>.Instance.StageId != _stageId)
        {
            _controllers.ForEach(x => x.PrefabDestroy());
            _controllers.Clear();

            yield return new WaitForEndOfFrame();


            // Filtering to the selected stage and grouping by TypeId gives one button per quest
            // type; for example, stage entries with type ids 1, 1, 2 make two buttons.
            var raidQuests = SingletonMonoBehaviour<UIRaidModeManager>.Instance.RaidMasterList
                .Where(x => x.StageId == SingletonMonoBehaviour<UIRaidModeManager>.Instance.StageId).GroupBy(x => x.TypeId);

            raidQuests.ForEach(x =>
            {
                var obj = (GameObject)Instantiate(RaidMiddleBtnPrefab, Vector3.zero, Quaternion.identity);
                // Passing false for worldPositionStays keeps the prefab's local layout relative to
                // ObjParent instead of keeping its world position.
                obj.transform.SetParent(ObjParent.transform, false);

                var middlePrefabController = obj.GetComponentInChildren<RaidMiddlePrefabController>();
                middlePrefabController.SetMiddleData(x.ToArray(), true);

                _controllers.Add(middlePrefabController);
            });
        }

        // The id is recorded whether or not a rebuild happened, so re-enabling with the same stage
        // reuses the existing buttons.
        _stageId = SingletonMonoBehaviour<UIRaidModeManager>.Instance.StageId;
    }
}
