/*
 * Swaps the main panel for either a friend's profile or a character detail view, and later swaps
 * it back, by running GlobalNavigatorController.SwitchPanel coroutines. Start builds both views
 * from prefabs and caches their controllers, so the Show methods only work after Start has run.
 * Before switching, each Show method saves the current page title and subtitle into fields, and
 * its return path writes them back. ShowCharacterDetail also saves the header and footer flags.
 * All of these fields are shared by both methods, so calling a second Show before returning from
 * the first overwrites the saved values.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Assets.Scripts.Components.Common;

public class UIFriendSwitchPanelController : MonoBehaviour
{
    /// <summary>
    /// メインパネル
    /// </summary>
    public GameObject MainPanel;

    /// <summary>
    /// プロフィールパネル
    /// </summary>
    public GameObject ProfileParent;

    /// <summary>
    /// キャラクター詳細パネル
    /// </summary>
    public GameObject CharacterDetailParent;

    /// <summary>
    /// プロフィールプレハブ
    /// </summary>
    public GameObject ProfilePrefab;

    /// <summary>
    /// キャラクター詳細プレハブ
    /// </summary>
    public GameObject CharacterDetailPrefab;

    /// <summary>
    /// プロフィールコントローラー
    /// </summary>
    private ProfilePrefabController _profileController;

    /// <summary>
    /// キャラクター詳細プレハブコントローラー
    /// </summary>
    private CharacterDetailPrefabController _detailController;

    /// <summary>
    /// Page title captured when a Show method starts; each return path writes it back to
    /// GlobalNavigatorSettings.
    /// </summary>
    private string _title;

    private string _subTitle;

    /// <summary>
    /// Header and footer visibility, saved only by ShowCharacterDetail and restored by its return
    /// callback.
    /// </summary>
    private bool _tempIsShowHeader;
    private bool _tempIsShowFooter;


    // Use this for initialization
    void Start()
    {
        // プロフィールプレハブ生成
        var profile = GameObject.Instantiate(ProfilePrefab);
        // Passing false keeps the prefab's local layout relative to the new parent instead of its
        // world position.
        profile.transform.SetParent(ProfileParent.transform, false);
        // ShowProfile and both return paths use this controller, so the prefab must carry
        // ProfilePrefabController.
        this._profileController = profile.GetComponent<ProfilePrefabController>();

        // キャラクター詳細プレハブ生成
        var detail = GameObject.Instantiate(CharacterDetailPrefab);
        detail.transform.SetParent(CharacterDetailParent.transform, false);
        this._detailController = detail.GetComponent<CharacterDetailPrefabController>();
        // The detail instance is activated here, so its visibility then depends on
        // CharacterDetailParent.
        this._detailController.gameObject.SetActive(true);
    }

    /// <summary>
    /// プロフィールシーン表示
    /// </summary>
    public void ShowProfile(int uid, string nickName)
    {
        // The title and subtitle are read before the subtitle is cleared, so the back action can
        // restore the original values.
        this._title = GlobalNavigatorSettings.Instance.PageTitle;
        this._subTitle = GlobalNavigatorSettings.Instance.PageSubTitle;
        GlobalNavigatorSettings.Instance.PageSubTitle = string.Empty;

        // The same back action goes to SwitchPanel and to the profile controller's Set. It ends
        // loading, switches ProfileParent back to MainPanel with the saved titles, hides the
        // profile deck and restores the global title settings.
        UnityAction backAction = () =>
       {
           GlobalNavigatorController.Instance.EndLoading();
           StartCoroutine(
               GlobalNavigatorController.Instance
               .SwitchPanel(new[] { this.ProfileParent }, new[] { this.MainPanel }, this._title, this._subTitle, null, () => 
               {
                   this._profileController.ProfileDeckParent.SetActive(false);
               }
               , null, () => 
               {
                   GlobalNavigatorSettings.Instance.PageTitle = this._title;
                   GlobalNavigatorSettings.Instance.PageSubTitle = this._subTitle;
               }));
       };

        // The profile opens with the nickname plus a fixed suffix as its title and an empty
        // subtitle. Its data is filled in by Set inside a callback.
        StartCoroutine(
                       GlobalNavigatorController.Instance
                       .SwitchPanel(new[] { this.MainPanel }, new[] { this.ProfileParent }, nickName + "のプロフ", string.Empty, backAction, null, () =>
                       {
                           this._profileController.Set(uid, backAction, false);

                       }, null));
    }

    /// <summary>
    /// キャラクター詳細シーン表示
    /// </summary>
    public void ShowCharacterDetail(Burst.Shared.Dto.Character.UserEquipCharacterDto leaderCharacter)
    {
        this._title = GlobalNavigatorSettings.Instance.PageTitle;
        this._subTitle = GlobalNavigatorSettings.Instance.PageSubTitle;

        // These flags are saved because the switch below forces the header on and the footer off.
        this._tempIsShowHeader = GlobalNavigatorSettings.Instance.ShowGlobalHeader;
        this._tempIsShowFooter = GlobalNavigatorSettings.Instance.ShowGlobalFooter;

        StartCoroutine(
                        GlobalNavigatorController.Instance
                        .SwitchPanel(new[] { this.MainPanel }, new[] { this.CharacterDetailParent }, "キャラクター詳細", string.Empty, null,
                    () =>
                {
                    GlobalNavigatorSettings.Instance.ShowGlobalHeader = true;
                    GlobalNavigatorSettings.Instance.ShowGlobalFooter = false;
                },
                        () =>
                        {
                            // The detail controller receives a return callback. It restores the
                            // title, subtitle, header and footer before switching back to
                            // MainPanel.
                            this._detailController.Set(leaderCharacter, () =>
                                                           {
                                                               GlobalNavigatorSettings.Instance.PageTitle = this._title;
                                                               GlobalNavigatorSettings.Instance.PageSubTitle = this._subTitle;
                                                               GlobalNavigatorSettings.Instance.ShowGlobalHeader = _tempIsShowHeader;
                                                               GlobalNavigatorSettings.Instance.ShowGlobalFooter = _tempIsShowFooter;

                                                               StartCoroutine(
                                                                       GlobalNavigatorController.Instance
                                                                       .SwitchPanel(new[] { this.CharacterDetailParent }, new[] { this.MainPanel }, this._title, this._subTitle, null, () =>
                                                                       {
                                                                           // The profile deck is hidden on this return path
                                                                           // too, matching the profile back action.
                                                                           this._profileController.ProfileDeckParent.SetActive(false);
                                                                       }
                                                               , null, null));
                                                           }, false, null);
                        }, null));
    }
}
