/*
 * Lists the rooms that can be joined, either nearby or for an entered pass code. Each time the
 * screen is enabled, CreateButton reads the lobby's rooms from the manager's Photon manager,
 * clears the scroll view and waits one frame. It then builds one row per room, or shows the
 * not-found panel, and plays the matching voice line. _disposable holds the current voice
 * subscription: re-search, CreateButton and OnDisable each dispose it, so a new voice never
 * overlaps the old one.
 */
using System;
using System.Linq;
using Assets.Scripts.EnumValues;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.MultiQuest;
using UnityEngine;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Extensions;
using System.Collections;
using UnityEngine.Events;
using UnityEngine.UI;
using UniRx;

public class MultiJoinRecruitSelectController : AbstractQuestSelectController
{
    public Button ReSearch;
    
    public GameObject NotFoundPanel;

    public GameObject MultiJoinRecruitSelectPrefab;

    public UIScrollViewController ScrollView;

    public RectTransform ScrollViewRectTransform;

    public override string Title
    {
        get { return SingletonMonoBehaviour<QuestSelectManager>.Instance.AppendQuestModeToTitle(string.Empty); }
    }

    public override string SubTitle
    {
        get
        {
            var passCode = SingletonMonoBehaviour<QuestSelectManager>.Instance.InputPassCode;
            // With a pass code the subtitle is the code followed by the room list label; otherwise
            // it is the nearby recruitment list label.
            return !string.IsNullOrEmpty(passCode) ? passCode + "ルームリスト" : "近くの募集リスト";
        }
    }

    public override AbstractQuestSelectController PreviousController
    {
        get
        {
            return SingletonMonoBehaviour<QuestSelectManager>.Instance.QuestSelectDeckSelect;
        }
    }

    public override UnityAction BackButtonAction
    {
        get
        {
            return () => SingletonMonoBehaviour<QuestSelectManager>.Instance.OnGoBack(this);
        }
    }

    IDisposable _disposable = null;
    
    void Awake()
    {
        ReSearch.OnClickResistOverlapAction(() =>
        {
            // The running voice is stopped before the manager starts a new room search.
            if (_disposable != null)
            {
                _disposable.Dispose();
            }
            SingletonMonoBehaviour<QuestSelectManager>.Instance.OnReSearchRecruitRoom();
        }, 0.8f);
    }

    void OnEnable()
    {
        // The room list coroutine is started before base.OnEnable runs.
        StartCoroutine(CreateButton());
        
        base.OnEnable();
    }

    public IEnumerator CreateButton()
    {
        // The room collection is read once, before the frame wait; the rows are built from the
        // values in this collection.
        var rooms = SingletonMonoBehaviour<QuestSelectManager>.Instance.MultiQuestPhotonManager.Lobby.Rooms;

        ScrollView.ClearContents();
        gameObject.SetActive(true);

        // Waits until the end of the frame after the clear before building or hiding anything.
        yield return new WaitForEndOfFrame();
        
        if(rooms != null && rooms.Values.Any())
        {
            NotFoundPanel.SetActive(false);
            // Yields until the scroll view has created every row, so the found voice plays only
            // after the list is built.
            yield return StartCoroutine(ScrollView.CreateScrollView(rooms.Values, MultiJoinRecruitSelectPrefab, SetElementData, ScrollViewType.Vertical));

            if (_disposable != null)
            {
                _disposable.Dispose();
            }
            // First() takes a single emission of the voice stream; the handlers are empty, so the
            // subscription is kept only for disposal.
            _disposable = gameObject.PlayVoiceAsync(Voice.対象のルームが見つかりました).First()
                .Subscribe(_ =>
                    {
                    }, 
                    ex =>
                    {
                    },
                    () =>
                    {
                    });
        }
        else
        {
            NotFoundPanel.SetActive(true);
            if (_disposable != null)
            {
                _disposable.Dispose();
            }
            // The not-found case plays two voice lines in sequence, with 0 passed as the extra
            // argument.
            _disposable = gameObject.PlayVoiceAsync(new Voice[] {Voice.対象のルームが見つかりませんでした,  Voice.再検索してみましょう}, 0f).First()
                .Subscribe(_ =>
                    {
                    }, 
                    ex =>
                    {
                    },
                    () =>
                    {
                    });
        }
    }

    private void SetElementData(GameObject target, MultiQuestRoomParameter room, int index)
    {
        // The row prefab must carry a MultiJoinRecruitSelectPrefabController; the long-tap
        // callback opens the room leader's character detail.
        var controller = target.GetComponent<MultiJoinRecruitSelectPrefabController>();
        controller.SetData(room, () => {
            SingletonMonoBehaviour<QuestSelectManager>.Instance.ShowCharacterDetail(gameObject,
                room.LeaderCharacter,
                QuestSelectManager.Panel.MultiJoinRecruit);
        });
    }

    void OnDisable()
    {
        // Hides the not-found panel so it does not show before the next CreateButton decides.
        NotFoundPanel.SetActive(false);

        // CreateButton may not have assigned a subscription yet if the screen is disabled early.
        if (_disposable != null)
        {
            _disposable.Dispose();
        }
 
        base.OnDisable();
    }
}
