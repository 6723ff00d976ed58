/*
 * Sanctuary quest selection screen. Start asks QuestSelectApi for sanctuary data and polls each
 * frame until it arrives. It then records the sanctuary type, fills the mode select panel, shows
 * the scene, builds a hidden character detail view, and after a frame end creates a Photon manager
 * flagged for sanctuary play. OnSelectQuestMode checks the character limit, records the mode, and
 * switches panels only after the quest list has loaded.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// 聖域クエスト選択画面マネージャー
/// </summary>
public class SanctuaryQuestSelectManager : QuestSelectManager
{
    // Use this for initialization
    private IEnumerator Start()
    {
        IsQuestTutorial = false;

        GlobalObject = SingletonMonoBehaviour<GlobalObject>.Instance;
        SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.PageTitle = QuestModeSelect.Title;
        SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.PageSubTitle = QuestModeSelect.SubTitle;

        QuestSelectApi.OnLoadSactuary();
        // No timeout: if SanctuaryTop never arrives, this coroutine waits forever.
        while (QuestSelectApi.SanctuaryTop == null)
        {
            yield return null;
        }
        SelectedSanctuaryType = QuestSelectApi.SanctuaryTop.SanctuaryType;
        //問答無用で継承しています
        var modeSelect = (SanctuaryQuestModeSelectController)QuestModeSelect;

        modeSelect.Set();

        StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.ShowScene());

        // キャラクター詳細画面の作成.
        var characterDetailObject = Instantiate(CharacterDetailPrefab, Vector3.zero, Quaternion.identity);
        characterDetailObject.transform.SetParent(transform, false);
        // Last sibling so it draws above the other children; it starts deactivated.
        characterDetailObject.transform.SetAsLastSibling();
        CharacterDetail = characterDetailObject.GetComponent<CharacterDetailPrefabController>();
        characterDetailObject.SetActive(false);

        yield return new WaitForEndOfFrame();

        MultiQuestPhotonManager = new GameObject("MultiQuestPhotonManager").AddComponent<MultiQuestPhotonManager>();
        MultiQuestPhotonManager.IsSanctuaryQuest = true;
    }

    private void OnDestroy()
    {
        // Records this scene in the global history before teardown.
        GlobalSceneHistory.AddHistory("SanctuaryQuestSelectScene", null);

        if (BattleApi)
        {
            // オブジェクトを削除
            Destroy(BattleApi.gameObject);
        }
        base.OnDestroy();
    }

    public override void OnSelectQuestMode(QuestMode mode)
    {
        // With MaxCharacterCount 100 and 101 equipped characters, a notice is shown and no mode is
        // selected. Exactly 100 passes.
        if (SingletonMonoBehaviour<GlobalObject>.Instance.UserEquipCharacters.Count() > SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.MaxCharacterCount)
        {
            CharacterOverNoticeManager.Instance.Create();
            return;
        }

        SingletonMonoBehaviour<GlobalObject>.Instance.LastSelectedQuestMode = mode.ToString();
        SelectedQuestType = Burst.Shared.Common.AppCode.QuestType.聖域;
        SelectedQuestMode = mode;

        // Runs only after OnLoadQuest has finished. Solo and multi-recruit open the event quest
        // list. Multi-join goes to deck selection. Both multi modes clear SelectedHelper first.
        UnityEngine.Events.UnityAction action = () =>
        {
            switch (mode)
            {
                case QuestMode.ソロ:
                    StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(new[] { QuestModeSelect.gameObject }, new[] { EventQuestSelect.gameObject }, EventQuestSelect.Title, EventQuestSelect.SubTitle, EventQuestSelect.BackButtonAction));
                    break;
                case QuestMode.マルチ募集:
                    SelectedHelper = null;
                    StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(new[] { QuestModeSelect.gameObject }, new[] { EventQuestSelect.gameObject }, EventQuestSelect.Title, EventQuestSelect.SubTitle, EventQuestSelect.BackButtonAction));
                    break;
                case QuestMode.マルチ参加:
                    SelectedHelper = null;
                    StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(new[] { QuestModeSelect.gameObject }, new[] { QuestSelectDeckSelect.gameObject }, QuestSelectDeckSelect.Title, QuestSelectDeckSelect.SubTitle, QuestSelectDeckSelect.BackButtonAction));
                    break;
                default:
                    break;
            }
        };

        QuestSelectApi.OnLoadQuest(SelectedQuestType, action);
    }
}
