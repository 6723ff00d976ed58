/*
 * Runs the talk list screen, which has two tabs, each tied by index to a button, a scroll view and
 * a TalkType value. Awake picks the starting tab, optionally from the static TempTalkType, and
 * Start wires the buttons and loads that tab. GetData calls RequestApi until OnSuccess has cached
 * the tab's scroll controller, after which switching tabs only refreshes visibility and button
 * styling. The first OnSuccess also shows the scene and plays the voice lines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Common;
using Burst.Shared.Dto.TalkList;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public partial class UITalkListManager : SingletonMonoBehaviour<UITalkListManager>
{
    public GameObject EmptyText;
    public Button[] Buttons;
    public GameObject[] ScrollViews;
    public Sprite OffImage;
    public Sprite OnImage;
    public GameObject TalkPrefab;

    /// <summary>
    /// Member names double as the message ShowEmptyText displays through ToString when a tab has no
    /// talks.
    /// </summary>
    public enum TalkType
    {
        フレンドがいません = 0,
        履歴はありません = 1
    }

    /// <summary>
    /// Read once in Awake and then cleared, so a chosen tab applies only to the next opening of the
    /// screen.
    /// </summary>
    [NonSerialized]
    public static TalkType? TempTalkType;

    [NonSerialized]
    public TalkType CurrentType;
    private int _currentTypeInt;
    private TalkListScrollViewController[] _uiScrollViewControllers;
    private Dictionary<TalkType, TalkDto[]> _dict;

    private bool _isInitDisp = true;

    private void Awake()
    {
        // Sized to the number of TalkType members, and an entry stays null until that tab's data
        // has arrived, which is how GetData tells loaded tabs apart.
        this._uiScrollViewControllers = new TalkListScrollViewController[Enum.GetNames(typeof(TalkType)).Length];

        if (TempTalkType != null)
        {
            this.CurrentType = TempTalkType.Value;
            TempTalkType = null;
        }
        else
        {
            this.CurrentType = TalkType.フレンドがいません;
        }
        this._currentTypeInt = (int)this.CurrentType;

        this._dict = new Dictionary<TalkType, TalkDto[]>();
        // The view is activated before the lookup in OnSuccess because GetComponentInChildren
        // skips inactive objects by default, and ChangeView may hide it again.
        this.ScrollViews[this._currentTypeInt].SetActive(true);
        base.Awake();
    }

    private void Start()
    {
        // Each button index equals the TalkType value and the ScrollViews index it switches to.
        this.Buttons[0].OnClickResistOverlapAction(() =>
        {
            OnClickChangeView(0);
        }, 2);

        this.Buttons[1].OnClickResistOverlapAction(() =>
        {
            OnClickChangeView(1);
        }, 2);

        GetData();

        GlobalNavigatorSubMenuManager.Instance.TalkButton.GetComponent<ButtonBalloonController>().Set("");
    }

    IEnumerator OnSuccess(TalkDto[] data)
    {
        try
        {
            // [Connect]くんが追加されている関係でlistの要素数が0になってる場合もあるためAnyでチェック追加。
            if (data.Any() && !this._dict.ContainsKey(this.CurrentType))
            {
                this._dict.Add(this.CurrentType, data);
            }

            // Caching the controller here marks the tab as loaded even when no talks came back, so
            // later GetData calls do not request again.
            _uiScrollViewControllers[_currentTypeInt] = this.ScrollViews[_currentTypeInt].GetComponentInChildren<TalkListScrollViewController>();
            if (this._dict.ContainsKey(this.CurrentType) && this._dict[this.CurrentType].Any())
            {
                // CreateItem runs over several frames, so the list fills in after ChangeView and
                // InitButton below have already run.
                StartCoroutine(this._uiScrollViewControllers[_currentTypeInt].CreateItem(this._dict[this.CurrentType]));
            }

            ChangeView();
            InitButton();
        }
        catch (Exception)
        {
        }

        // Only the first OnSuccess on this screen shows the scene and starts the voice lines, and
        // later tab loads stop here.
        if (!this._isInitDisp) yield break;

        yield return StartCoroutine(GlobalNavigatorController.Instance.ShowScene());

        this.gameObject.PlayVoiceAsync(
            new[] {
                Voice.あなたのトークリストです,
                Voice.チームメンバーやフレンドとメッセージのやり取りができます
            },
            3F
        ).Subscribe();

        this._isInitDisp = false;
    }

    private void InitButton()
    {
        var list = this.Buttons.Select((v, i) => new { v, i });
        foreach (var stbuttton in list)
        {
            // The selected tab's button gets OnImage with black text, and every other button gets
            // OffImage with yellow text.
            if ((int)this.CurrentType == stbuttton.i)
            {
                stbuttton.v.GetComponent<Image>().sprite = this.OnImage;
                stbuttton.v.GetComponentInChildren<Text>().color = Color.black;
            }
            else
            {
                stbuttton.v.GetComponent<Image>().sprite = this.OffImage;
                stbuttton.v.GetComponentInChildren<Text>().color = Color.yellow;
            }
        }
    }

    public void OnClickChangeView(int type)
    {
        this.CurrentType = (TalkType )type;
        this._currentTypeInt = type;
        this.ScrollViews[_currentTypeInt].SetActive(true);

        GetData();
    }

    private void GetData()
    {
        if (this._uiScrollViewControllers[_currentTypeInt] != null)
        {
            ChangeView();
            InitButton();
            return;
        }

        RequestApi();
    }

    private void ChangeView()
    {
        var list = this.ScrollViews.Select((v, i) => new { v, i });
        foreach (var stScorollView in list)
        {
            if (this._currentTypeInt == stScorollView.i)
            {
                // A tab whose dictionary entry is missing or empty shows the empty message instead
                // of its scroll view.
                if (this._dict.ContainsKey(this.CurrentType) && this._dict[this.CurrentType].Any())
                {
                    this.HideEmptyText();
                    stScorollView.v.SetActive(true);
                }
                else
                {
                    //フレンドおらんかったら
                    this.ShowEmptyText(this.CurrentType.ToString());
                    stScorollView.v.SetActive(false);
                }
            }
            else
            {
                stScorollView.v.SetActive(false);
            }
        }
    }

    public void ShowEmptyText(string text = null)
    {
        // Nothing changes when EmptyText is unset or destroyed, or when no text is given, so a
        // call with the default argument leaves the message as it is.
        if (!this.EmptyText) return;
        if (text == null) return;

        this.EmptyText.GetComponent<Text>().text = text;
        EmptyText.SetActive(true);
    }

    public void HideEmptyText()
    {
        if (this.EmptyText)
        {
            this.EmptyText.SetActive(false);
        }
    }
}
