/*
 * Runs the timeline list scene. On load it stores how to go back home, picks the opening list tab
 * and resets the scene history. It then wires three tab buttons, each of which switches to one
 * list panel. A switch shows only the list panel whose index matches the current type and runs the
 * navigator transition with the buttons locked. It then starts that panel's data load and
 * highlights the matching button. The enum value of CurrentType indexes both Buttons and
 * ListPanelControllers, so both arrays must follow the enum order.
 */
using System.Collections;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// タイムラインリストページ管理クラス
/// </summary>
public class UITimelineListManager : SingletonMonoBehaviour<UITimelineListManager>
{
    /// <summary>
    /// 取得できるデータないときにでる文字
    /// </summary>
    public GameObject EmptyText;

    /// <summary>
    /// 表示パネル
    /// </summary>
    public GameObject MainPanel;
    
    /// <summary>
    /// 表示するパネルコントローラ群
    /// </summary>
    public UITimelineListPanelController[] ListPanelControllers;

    /// <summary>
    /// 切り替えボタン
    /// </summary>
    public Button[] Buttons;

    public Sprite OffImage;
    public Sprite OnImage;

    public GameObject ListMenuPanel;
    
    /// <summary>
    /// 現在のタイムラインリストタイプ
    /// </summary>
    public TimelineListType CurrentType;
    
    /// <summary>
    /// ListPanelControllers[CurrentTypeInt] throws for any type value past the end of that array.
    /// </summary>
    private int CurrentTypeInt => (int)CurrentType;
    
    #region unityFunction

    /// <summary>
    /// 初期化
    /// </summary>
    private new void Awake()
    {
        var gon = GlobalObject.Instance;
        // These params are replaced on every load, so the timeline scene's back action is the one
        // set here, which loads HomeScene.
        gon.TimelineSceneParams = new TimelineSceneParams
        {
            IsTeam = false,
            BackAction = () =>
            {
                GlobalNavigatorController.Instance.LoadScene("HomeScene");
            }
        };
        
        // A type left in GlobalObject by another scene picks the opening tab once. It is cleared
        // after reading, so the next load without one falls back to 新着.
        if (GlobalObject.Instance.TimelineListType == null)
        {
            CurrentType = TimelineListType.新着;
        }
        else
        {
            CurrentType = GlobalObject.Instance.TimelineListType!.Value;
            GlobalObject.Instance.TimelineListType = null;
        }

        // History is reset here and this scene's own entry is added later in OnDestroy.
        GlobalSceneHistory.Reset();

        base.Awake();
    }

    /// <summary>
    /// 開始時処理
    /// </summary>
    private IEnumerator Start()
    {
        // This is started without waiting, so the handlers below are bound while the first switch
        // runs. The buttons stay non-interactable until that switch ends.
        StartCoroutine(SwitchPanel(CurrentTypeInt));

        // ボタンアクションセット
        Buttons[0].OnClickResistOverlapAction(() =>
        {
            CurrentType = TimelineListType.人気;
            StartCoroutine(SwitchPanel(CurrentTypeInt));
        });
        Buttons[1].OnClickResistOverlapAction(() =>
        {
            CurrentType = TimelineListType.フレンドとチーム;
            StartCoroutine(SwitchPanel(CurrentTypeInt));
        });
        Buttons[2].OnClickResistOverlapAction(() =>
        {
            CurrentType = TimelineListType.新着;
            StartCoroutine(SwitchPanel(CurrentTypeInt));
        });

        // The voice plays only after the navigator's ShowScene coroutine has finished.
        yield return StartCoroutine(GlobalNavigatorController.Instance.ShowScene());

        gameObject.PlayVoiceAsync(Assets.Scripts.EnumValues.Voice.このゲームで遊んでいるプレイヤーのタイムラインを見る事ができます).Subscribe();
    }

    /// <summary>
    /// 選択中のボタンを光らせる処理
    /// </summary>
    private void SetButton()
    {
        foreach (var (v, i) in Buttons.Select((v, i) => (v, i)))
        {
            // Inactive buttons keep whatever sprite and text colour they had.
            if (!v.IsActive()) continue;

            // Example: with CurrentType at value 1, button 1 gets OnImage and black text, and the
            // other active buttons get OffImage and yellow text.
            if (CurrentTypeInt == i)
            {
                v.GetComponent<Image>().sprite = OnImage;
                v.GetComponentInChildren<Text>().color = Color.black;
            }
            else
            {
                v.GetComponent<Image>().sprite = OffImage;
                v.GetComponentInChildren<Text>().color = Color.yellow;
            }
        }
        
    }

    /// <summary>
    /// パネル切り替え処理
    /// </summary>
    public IEnumerator SwitchPanel(int index)
    {
        CurrentType = (TimelineListType)index;

        // Locking every button stops a second switch from starting mid-transition. They are
        // re-enabled once the navigator coroutine ends.
        Buttons.ForEach(x => x.interactable = false);

        var hidePanels = ListPanelControllers.Select(x => x.gameObject).Select((v, i) => (v, i))
            .Where(v => v.i != CurrentTypeInt).Select(x => x.v).ToList();
        var showPanels = ListPanelControllers.Select(x => x.gameObject).Select((v, i) => (v, i))
            .Where(v => v.i == CurrentTypeInt).Select(x => x.v).ToList();

        // The menu panel joins the shown set only while it is inactive, so it is turned on once
        // and then left alone.
        if (!ListMenuPanel.activeSelf)
        {
            showPanels.Add(ListMenuPanel);
        }
        
        EmptyText.SetActive(false);

        // The callback passed here starts SetView on the selected panel, which clears its list and
        // requests the first batch.
        yield return StartCoroutine(GlobalNavigatorController.Instance.SwitchPanel(
            hidePanels.ToArray(),
            showPanels.ToArray(),
            "みんなのタイムライン",
            string.Empty,
            null,
            null,
            () => { StartCoroutine(ListPanelControllers[CurrentTypeInt].SetView()); },
            null));

        Buttons.ForEach(x => x.interactable = true);
        
        SetButton();
    }

    private void OnDestroy()
    {
        // This adds the scene to history after Awake's Reset, so a later scene can come back here.
        GlobalSceneHistory.AddHistory("TimelineListScene");
        base.OnDestroy();
    }

    #endregion
}
