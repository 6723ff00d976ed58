/*
 * Sets up the main second-round panel. In Start it fills the board information, instantiates the
 * header and tactical situation prefabs, and runs their loading coroutines. After that it shows a
 * recovery notice if the API data names a recoverer. ReloadDisplay refreshes the same instances
 * later, and SetActiveCharacterMotionPanel lets the footer flow hide and re-show the character
 * area.
 */
using System.Collections;
using Assets.Scripts.Components.Common;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using UnityEngine;
using UnityEngine.Events;

public class UIGvGSecondRoundMainController : UIAbstractGvGSecondRoundController
{
    public GameObject HeaderPrefab;
    public Transform HeaderPanel;
    public GameObject TacticalSituationPrefab;
    public Transform CharacterDisplayPanel;
    public UIGvGSecondRoundInformationController InformationController;
    private GvGSecondRoundHeaderPrefabController _headerPrefabController;
    private GvGTacticalSituationPrefabController _situationPrefabController;

    /// <summary>
    /// Appends the enum name of the team's SanctuaryType to the fixed title.
    /// </summary>
    public override string Title => "聖戦 本戦 " + SingletonMonoBehaviour<UIGvGSecondRoundManager>.Instance.ApiController.SecondRoundDto.SelfTeamGvGDto.SanctuaryType.ToString();

    public override string SubTitle
    {
        get { return string.Empty; }
    }

    /// <summary>
    /// This is the root panel, so next and previous navigation throw. The manager's OnGoNextPanel
    /// and OnGoBackPanel must not be called with this controller.
    /// </summary>
    public override UIAbstractGvGSecondRoundController NextController
    {
        get { throw new System.NotSupportedException(); }
    }

    public override UIAbstractGvGSecondRoundController PreviousController
    {
        get { throw new System.NotSupportedException(); }
    }

    public override UnityAction BackButtonAction
    {
        get
        {
            return () =>
            {
                // Back leaves this scene for GvGTopScene rather than switching panels.
                SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("GvGTopScene");
            };
        }
    }

    private IEnumerator Start()
    {
        InformationController.SetBoardInformation();

        // The prefab is parented with worldPositionStays false, so it keeps its own local layout
        // under HeaderPanel.
        var headerObject = (GameObject)Instantiate(HeaderPrefab, Vector3.zero, Quaternion.identity);
        headerObject.transform.SetParent(HeaderPanel, false);
        _headerPrefabController = headerObject.GetComponent<GvGSecondRoundHeaderPrefabController>();
        _headerPrefabController.SetData();

        var displayObject = (GameObject)Instantiate(TacticalSituationPrefab, Vector3.zero, Quaternion.identity);
        displayObject.transform.SetParent(CharacterDisplayPanel, false);
        _situationPrefabController = displayObject.GetComponent<GvGTacticalSituationPrefabController>();

        // Start waits for the four situation coroutines so the recovery notice appears only after
        // background, assets, motion and characters are handled.
        yield return this.StartCoroutineContinue(new[]
        {
            _situationPrefabController.GetAssetBunedleBackground(),
            _situationPrefabController.GetAssetBunedle(),
            _situationPrefabController.SetCharacterMotion(),
            _situationPrefabController.ShowCharacter()
        });
        CreateNoticeRecovery();
    }

    /// <summary>
    /// Reuses the controllers created in Start, so it is valid only after Start has instantiated
    /// the prefabs.
    /// </summary>
    public void ReloadDisplay()
    {
        _headerPrefabController.SetData();
        StartCoroutine(_situationPrefabController.ShowCharacter());
        InformationController.SetBoardInformation();
        CreateNoticeRecovery();
    }

    public void SetActiveCharacterMotionPanel(bool isActive)
    {
        _situationPrefabController.CharacterDisplayArea.SetActive(isActive);
    }

    public void CreateNoticeRecovery()
    {
        var dto = SingletonMonoBehaviour<UIGvGSecondRoundManager>.Instance
            .ApiController.SecondRoundDto;

        // Returns without a notice when no recoverer name is present.
        if (string.IsNullOrEmpty(dto.NoticeRecoveryName)) return;

        // The notice tells the player their wiped-out party was recovered with diamonds by the
        // named user. The callback is null and the second label is empty.
        NoticeManager.Instance.CreateNoticeShort(
            "聖戦 本戦",
            string.Format(
            "<color=yellow>{0}</color>さんが{1}全滅したあなたのパーティを{1}ダイヤで回復してくれました！{1}{1}さっそく聖戦を再開しましょう。",
            dto.NoticeRecoveryName, System.Environment.NewLine),
            "確認",
            null,
            string.Empty);
    }
}
