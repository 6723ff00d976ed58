/*
 * Swaps the timeline scene between its main view and overlay panels for a character detail, a user
 * profile and a comment list, plus a separate post panel. Start creates one instance of each
 * overlay, hidden; later calls only hide and show those instances through the navigator's
 * SwitchPanel coroutine. Opening an overlay from the main view saves the current title, the header
 * and footer flags, and the panels it hides in the _temp fields. The back routes then restore
 * those saved values. The post panel keeps its own header and footer copy, so toggling it leaves
 * the overlay state alone.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Burst.Shared.Dto.Character;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// タイムラインのパネル切り替え管理クラス
/// </summary>
public class UITimelineSwitchPanelController : MonoBehaviour
{
    /// <summary>
    /// Post has no case in SwitchPanel, which throws ArgumentOutOfRangeException for it. The post
    /// panel is opened and closed through SetTimelinePostPanel.
    /// </summary>
    public enum Panel
    {
        Timeline,
        Detail,
        Profile,
        Post,
        Comment
    }

    /// <summary>
    /// メインパネル(タイムライン部分)
    /// </summary>
    public GameObject MainPanel;
    
    /// <summary>
    /// 切り替えエントリパネル用親
    /// </summary>
    public GameObject Parent;
    
    /// <summary>
    /// タイムライン投稿用パネル
    /// </summary>
    public GameObject TimelinePostPanel;
    
    /// <summary>
    /// プロフィールパネルプレハブ
    /// </summary>
    public GameObject ProfilePrefab;
    
    /// <summary>
    /// 詳細パネルプレハブ
    /// </summary>
    public GameObject DetailPrefab;
    
    /// <summary>
    /// 投稿パネルプレハブ
    /// </summary>
    public GameObject TimelinePostPanelPrefab;
    
    /// <summary>
    /// コメント一覧パネルプレハブ
    /// </summary>
    public GameObject TimelineCommentListPrefab;

    /// <summary>
    /// 一時保管用タイトル
    /// </summary>
    private string _tempTitle;

    /// <summary>
    /// 一時保管用ヘッダー表示状態
    /// </summary>
    private bool _tempIsShowHeader;
    
    /// <summary>
    /// 一時保管用フッター表示状態
    /// </summary>
    private bool _tempIsShowFooter;
 
    /// <summary>
    /// 表示するパネルリスト
    /// </summary>
    private List<GameObject> _tempShowPanels;

    /// <summary>
    /// 詳細パネル
    /// </summary>
    private GameObject _detailObj;

    /// <summary>
    /// プロフィールパネル
    /// </summary>
    private GameObject _profileObj;
 
    /// <summary>
    /// 投稿パネル
    /// </summary>
    private GameObject _postObj;

    /// <summary>
    /// コメント一覧パネル
    /// </summary>
    private GameObject _commentListObj;

    /// <summary>
    /// 一時保管用ヘッダー表示状態(投稿)
    /// </summary>
    private bool _tempIsShowHeaderPost;

    /// <summary>
    /// 一時保管用フッター表示状態(投稿)
    /// </summary>
    private bool _tempIsShowFooterPost;

    #region unityFunction
    
    /// <summary>
    /// 初期化
    /// </summary>
    private void Start()
    {
        // 初期作成
        TimelinePostPanel.SetActive(false);

        // Each overlay is built once here, inactive, and reused by every later switch, so
        // SwitchPanel relies on Start having run first.
        _postObj = Instantiate(TimelinePostPanelPrefab);
        _postObj.transform.SetParent(TimelinePostPanel.transform, false);
        _postObj.SetActive(false);

        _detailObj = Instantiate(DetailPrefab);
        _detailObj.transform.SetParent(Parent.transform, false);
        _detailObj.SetActive(false);

        _profileObj = Instantiate(ProfilePrefab);
        _profileObj.transform.SetParent(Parent.transform, false);
        _profileObj.SetActive(false);

        _commentListObj = Instantiate(TimelineCommentListPrefab);
        _commentListObj.transform.SetParent(Parent.transform, false);
        _commentListObj.SetActive(false);
    }
    #endregion

    /// <summary>
    /// パネルの切り替え
    /// </summary>
    /// <param name="nextPanel">次のパネル</param>
    /// <param name="userEquipCharacter">当該ユーザーのキャラクター情報</param>
    /// <param name="targetUid">ターゲットのUID</param>
    /// <param name="nickName">ユーザー名（他人のプロフィール表示の時に使用）</param>
    /// <param name="targetEntryController">現在対象のエントリー</param>
    public void SwitchPanel(Panel nextPanel, UserEquipCharacterDto userEquipCharacter = null, int targetUid = 0, string nickName = "", TimelineEntryPrefabController targetEntryController = null)
    {
        switch (nextPanel)
        {
            case Panel.Timeline:
                TimelineTopPanelSetting();
                break;
            case Panel.Detail:
                DetailPanelSetting();
                break;
            case Panel.Comment:
                CommentPanelSetting();
                break;
            case Panel.Profile:
                ProfilePanelSetting();
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(nextPanel));
        }
        return;
        
        // トップヘッダーカードへ戻る
        void TimelineTopPanelSetting()
        {
            // Restores the header and footer flags saved when an overlay was opened from the main
            // view. It then hides every overlay and re-shows the panels in _tempShowPanels.
            GlobalNavigatorSettings.Instance.ShowGlobalHeader = _tempIsShowHeader;
            GlobalNavigatorSettings.Instance.ShowGlobalFooter = _tempIsShowFooter;

            StartCoroutine(GlobalNavigatorController.Instance.SwitchPanel(
                new[] { _detailObj, _profileObj, _commentListObj},
                _tempShowPanels.ToArray(),
                _tempTitle,
                string.Empty,
                null,
                null,
                null,
                () =>
                {
                    // The callback sets the title again after the transition, from the saved
                    // _tempTitle.
                    GlobalNavigatorSettings.Instance.PageTitle = _tempTitle;
                }));
        }

        // コメント一覧へ戻る
        void BackToCommentListSetting()
        {
            // Removing the comment list leaves _tempShowPanels holding what the comment list
            // itself hid, so its own back to the top re-shows the right panels.
            _tempShowPanels.Remove(_commentListObj);
            // Header and footer stay hidden, matching what CommentPanelSetting sets for the
            // comment list.
            GlobalNavigatorSettings.Instance.ShowGlobalHeader = false;
            GlobalNavigatorSettings.Instance.ShowGlobalFooter = false;

            StartCoroutine(GlobalNavigatorController.Instance.SwitchPanel(
                new[] { _detailObj, _profileObj },
                new[] { _commentListObj },
                string.Empty,
                string.Empty,
                null,
                null,
                null,
                null));
        }

        // 詳細画面へ移行
        void DetailPanelSetting()
        {
            // The previous list is kept only to check whether the comment list had hidden the post
            // panel.
            var prevShowPanels = _tempShowPanels;
            _tempShowPanels = new List<GameObject>();
            
            _tempShowPanels.Add(MainPanel);

            UnityEngine.Events.UnityAction backAction;
            
            // An active comment list means the detail was opened from it. The saved title and
            // flags stay untouched, so the final return to the top still uses the pre-comment
            // values, and back goes to the comment list.
            if (_commentListObj.activeSelf)
            {
                _tempShowPanels.Add(_commentListObj);
                if (prevShowPanels.Contains(TimelinePostPanel))
                {
                    _tempShowPanels.Add(TimelinePostPanel);
                }
                backAction = BackToCommentListSetting;
            }
            else
            {
                // When opened from the main view, the current title, header and footer are saved
                // for TimelineTopPanelSetting.
                _tempTitle = GlobalNavigatorSettings.Instance.PageTitle;
                _tempIsShowHeader = GlobalNavigatorSettings.Instance.ShowGlobalHeader;
                _tempIsShowFooter = GlobalNavigatorSettings.Instance.ShowGlobalFooter;

                // While posting, header and footer are saved as hidden, so returning keeps them
                // hidden behind the post panel.
                if (TimelinePostPanel.activeSelf)
                {
                    _tempShowPanels.Add(TimelinePostPanel);
                    _tempIsShowHeader = false;
                    _tempIsShowFooter = false;
                }
                
                
                backAction = TimelineTopPanelSetting;
            }

            // Hides the saved panels and shows the detail. One callback turns the header on and
            // the footer off; another passes the character and back action to the detail
            // controller.
            StartCoroutine(GlobalNavigatorController.Instance.SwitchPanel(
                _tempShowPanels.ToArray(),
                new[] { _detailObj },
                "キャラクター詳細",
                string.Empty,
                null,
                () =>
                {
                    GlobalNavigatorSettings.Instance.ShowGlobalHeader = true;
                    GlobalNavigatorSettings.Instance.ShowGlobalFooter = false;
                },
                () =>
                {
                    var tdc = _detailObj.GetComponent<CharacterDetailPrefabController>();
                    tdc.Set(userEquipCharacter, backAction);
                }
            ));
        }

        // コメントへ移行
        void CommentPanelSetting()
        {
            // Always overwrites the saved title and flags. The comment list's back action is
            // TimelineTopPanelSetting, which restores them.
            _tempTitle = GlobalNavigatorSettings.Instance.PageTitle;
            _tempIsShowHeader = GlobalNavigatorSettings.Instance.ShowGlobalHeader;
            _tempIsShowFooter = GlobalNavigatorSettings.Instance.ShowGlobalFooter;

            _tempShowPanels = new List<GameObject>();

            _tempShowPanels.Add(MainPanel);
            if (TimelinePostPanel.activeSelf)
            {
                _tempShowPanels.Add(TimelinePostPanel);
                _tempIsShowHeader = false;
                _tempIsShowFooter = false;
            }

            StartCoroutine(GlobalNavigatorController.Instance.SwitchPanel(
                _tempShowPanels.ToArray(),
                new[] { _commentListObj },
                "コメント",
                string.Empty,
                null,
                () =>
                {
                    GlobalNavigatorSettings.Instance.ShowGlobalHeader = false;
                    GlobalNavigatorSettings.Instance.ShowGlobalFooter = false;
                },
                // コメント一覧
                () =>
                {
                    var tcd = _commentListObj.GetComponent<TimelineCommentListPrefabController>();
                    // targetEntryController is passed through unchanged to the comment list
                    // controller together with the back action.
                    tcd.Set(targetEntryController, TimelineTopPanelSetting);
                }));
        }

        // プロフィール
        void ProfilePanelSetting()
        {
            var prevShowPanels = _tempShowPanels;
            _tempShowPanels = new List<GameObject>();
            _tempShowPanels.Add(MainPanel);
            
            // Fetched before the branch so the back action below can hide ProfileDeckParent before
            // returning to the top.
            var profileController = _profileObj.GetComponent<ProfilePrefabController>();

            UnityEngine.Events.UnityAction backAction;
            
            if (_commentListObj.activeSelf)
            {
                // Example: with the post panel open, opening comments saves [MainPanel,
                // TimelinePostPanel], and a profile then opened from the comments builds
                // [MainPanel, comment list, TimelinePostPanel]. Back removes the comment list,
                // leaving [MainPanel, TimelinePostPanel] for the comment list's own back to
                // re-show.
                _tempShowPanels.Add(_commentListObj);
                if (prevShowPanels.Contains(TimelinePostPanel))
                {
                    _tempShowPanels.Add(TimelinePostPanel);
                }
                backAction = BackToCommentListSetting;
            }
            else
            {
                // Unlike the detail view, this branch neither adds TimelinePostPanel to the hidden
                // set nor clears the saved flags while posting.
                _tempTitle = GlobalNavigatorSettings.Instance.PageTitle;
                _tempIsShowHeader = GlobalNavigatorSettings.Instance.ShowGlobalHeader;
                _tempIsShowFooter = GlobalNavigatorSettings.Instance.ShowGlobalFooter;
                
                backAction = () =>
                {
                    profileController.ProfileDeckParent.SetActive(false);
                    TimelineTopPanelSetting();
                };
            }

            // backAction goes both to the navigator's SwitchPanel and to the profile controller.
            // The title is nickName plus a suffix, so an empty nickName leaves only the suffix.
            StartCoroutine(GlobalNavigatorController.Instance.SwitchPanel(
                _tempShowPanels.ToArray(),
                new[] { _profileObj },
                $"{nickName}のプロフ",
                string.Empty,
                backAction,
                () =>
                {
                    GlobalNavigatorSettings.Instance.ShowGlobalHeader = true;
                    GlobalNavigatorSettings.Instance.ShowGlobalFooter = true;
                },
                () =>
                {
                    profileController.Set(targetUid, backAction);
                }));
        }
    }

    /// <summary>
    /// 投稿画面切り替え
    /// </summary>
    /// <param name="isActive">表示状態</param>
    /// <param name="completeAction">投稿完了時のアクション</param>
    public void SetTimelinePostPanel(bool isActive, TimelinePostParams parameters, Action<object> completeAction = null)
    {
        // The container toggles first. The post instance inside it is only ever activated here, so
        // closing depends on hiding the container.
        TimelinePostPanel.SetActive(isActive);

        // Closing restores the header and footer panel objects from the last open. Closing before
        // any open shows both as hidden, since the bool fields default to false.
        if (!isActive)
        {
            GlobalNavigatorController.Instance.HeaderPanel.SetActive(_tempIsShowHeaderPost);
            GlobalNavigatorController.Instance.FooterPanel.SetActive(_tempIsShowFooterPost);
            return;
        }
        
        _postObj.SetActive(true);
        // These flags are read from GlobalNavigatorSettings but restored directly onto the panel
        // objects. They are kept apart from _tempIsShowHeader, so posting and overlay navigation
        // do not overwrite each other's saved state.
        _tempIsShowHeaderPost = GlobalNavigatorSettings.Instance.ShowGlobalHeader;
        _tempIsShowFooterPost = GlobalNavigatorSettings.Instance.ShowGlobalFooter;
        GlobalNavigatorController.Instance.HeaderPanel.SetActive(false);
        GlobalNavigatorController.Instance.FooterPanel.SetActive(false);

        var tpc = _postObj.GetComponent<TimelinePostPanelController>();
        // parameters and completeAction go to the post controller's Set coroutine; parameters is
        // not read when closing.
        StartCoroutine(tpc.Set(parameters, completeAction));
    }
}
