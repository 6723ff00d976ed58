/*
 * Shows one guild member as an animated icon. Set takes the member's character with the smallest
 * DeckPositionId, waits until its motion prefab is in the shared
 * UIGvGSecondRoundManager.MotionDict, clones it hidden under MotionParent and wires the button.
 * ShowCharacter waits for Set to finish, re-reads the member and user by Uid from the manager's
 * current SecondRoundDto, then fills the name and HP and shows either the motion or the grave. Set
 * must reach its first yield before ShowCharacter starts, or ShowCharacter finds no member and
 * exits.
 */
using System;
using System.Collections;
using System.Linq;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.GvG;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ギルド対抗戦2回戦キャラアイコンプレハブ
/// </summary>
public class GvGPlayerIconPrefabController : MonoBehaviour
{
    #region フィールド

    /// <summary>
    /// モーション地点スケール
    /// </summary>
    private const float MotionScale = 110.0f;

    /// <summary>
    /// もくぐるくる
    /// </summary>
    public GameObject LoadingImages;

    /// <summary>
    /// モーションの親
    /// </summary>
    public GameObject MotionParent;

    /// <summary>
    /// 墓
    /// </summary>
    public GameObject DeadSoul;

    /// <summary>
    /// ボタン
    /// </summary>
    public Button CharacterButton;

    /// <summary>
    /// 名前
    /// </summary>
    public Text PlayerName;

    /// <summary>
    /// HP
    /// </summary>
    public Slider PlayerHitPoint;

    /// <summary>
    /// 保持モーションアセット
    /// </summary>
    private GameObject _motionAsset;

    /// <summary>
    /// 完了しているか
    /// </summary>
    private bool _isCompleted;

    /// <summary>
    /// プレイヤー
    /// </summary>
    private bool _isPlayer;

    /// <summary>
    /// ユーザーギルド対抗情報
    /// </summary>
    private UserGvGDto _userGvGDto;

    /// <summary>
    /// メンバー情報
    /// </summary>
    private UserGvGSecondBattleMemberDto _memberDto;

    #endregion

    #region Unity イベント

    /// <summary>
    /// 起動
    /// </summary>
    private void Awake()
    {
        // Scales the parent once, so each motion later parented here is drawn 110 times its local
        // size in x and y.
        MotionParent.transform.localScale = new Vector3(MotionScale, MotionScale, 1);
        // The loading indicator stays on until ShowCharacter finishes or either method exits early
        // on empty data.
        LoadingImages.SetActive(true);
    }

    #endregion

    #region パブリック メソッド

    /// <summary>
    /// 設定
    /// </summary>
    /// <param name="memberDto">メンバーDto</param>
    /// <param name="sortingOrder">順序</param>
    /// <param name="isPlayer">プレイヤーかどうか</param>
    public IEnumerator Set(UserGvGSecondBattleMemberDto memberDto, int sortingOrder, bool isPlayer)
    {
        // With no member or no characters nothing is loaded, the loader is hidden and _isCompleted
        // stays false.
        if (memberDto == null || memberDto.SecondBattleCharacterDtos == null
            || !memberDto.SecondBattleCharacterDtos.Any())
        {
            LoadingImages.SetActive(false);
            yield break;
        }

        _isPlayer = isPlayer;
        _memberDto = memberDto;
        // Only the character with the smallest DeckPositionId is shown; OrderBy is stable, so ties
        // keep list order.
        var dto = memberDto.SecondBattleCharacterDtos.OrderBy(x => x.DeckPositionId).First();

        // Polls once per frame until the tactical situation loader has added this character's
        // motion to the dictionary.
        while (!UIGvGSecondRoundManager.MotionDict.ContainsKey(dto.CharacterId))
        {
            yield return null;
        }

        var motion = UIGvGSecondRoundManager.MotionDict[dto.CharacterId];

        // The wait spans frames, so the icon may be destroyed by now; Unity's == null is true for
        // destroyed objects.
        if (MotionParent == null)
        {
            yield break;
        }

        var instantiatedMotion = (GameObject) Instantiate(motion, Vector3.zero, Quaternion.identity);
        var scale = instantiatedMotion.transform.localScale;
        instantiatedMotion.name = dto.CharacterId.ToString();
        instantiatedMotion.transform.SetParent(MotionParent.transform);
        // Enemy icons negate the prefab's x scale to mirror the motion horizontally.
        instantiatedMotion.transform.localScale = !_isPlayer
            ? new Vector3(scale.x * -1, scale.y, 1)
            : scale;
        instantiatedMotion.transform.localPosition = Vector3.zero;
        // Takes every SpriteRenderer under MotionParent, inactive ones included, and raises its
        // order, e.g. 5 with sortingOrder 300 becomes 305.
        var spriteRenderers = instantiatedMotion.transform.parent.GetComponentsInChildren<SpriteRenderer>(true);
        spriteRenderers.ForEach(y => y.sortingOrder += sortingOrder);
        instantiatedMotion.SetActive(false);
        _motionAsset = instantiatedMotion;

        CharacterButton.gameObject.SetActive(true);
        CharacterButton.interactable = true;
        // The handler reads the fields at click time, so it passes the values ShowCharacter stores
        // later.
        CharacterButton.OnClickResistOverlapAction(() =>
        {
            UIGvGSecondRoundManager.Instance.SelectedUserGvGDto = _userGvGDto;
            UIGvGSecondRoundManager.Instance.SelectedBattleMemberDto = _memberDto;
            UIGvGSecondRoundManager.Instance.OnClickCharacterMotion(_isPlayer);
        }, 0.5f);
        yield return null;
        // Set one frame after setup; ShowCharacter waits on this flag.
        _isCompleted = true;
    }

    /// <summary>
    /// キャラ表示
    /// </summary>
    public IEnumerator ShowCharacter()
    {
        if (_memberDto == null || _memberDto.SecondBattleCharacterDtos == null
            || !_memberDto.SecondBattleCharacterDtos.Any())
        {
            LoadingImages.SetActive(false);
            yield break;
        }

        while (!_isCompleted)
        {
            yield return null;
        }

        try
        {
            var secondRoundDto = UIGvGSecondRoundManager.Instance.ApiController.SecondRoundDto;
            // Replaces the stored member and finds the user with the same Uid; First throws when
            // no Uid matches, which ends in the catch with the display left as it was.
            _memberDto = !_isPlayer
                ? secondRoundDto.TargetSecondBattleMemberDtos.First(x => x.Uid == _memberDto.Uid)
                : secondRoundDto.SelfSecondBattleMemberDtos.First(x => x.Uid == _memberDto.Uid);
            _userGvGDto = !_isPlayer
                ? secondRoundDto.TargetTeamGvGDto.UserGvGDtos.First(x => x.Uid == _memberDto.Uid)
                : secondRoundDto.SelfTeamGvGDto.UserGvGDtos.First(x => x.Uid == _memberDto.Uid);

            PlayerName.text = _userGvGDto.NickName;
            // E.g. three characters with MaxHitPoint 1000 and HitPoint 500, 0, 1000 give 1500 of
            // 3000; a lost member shows 0.
            PlayerHitPoint.maxValue = _memberDto.SecondBattleCharacterDtos.Sum(x => x.MaxHitPoint);
            PlayerHitPoint.value = _memberDto.IsLose
                ? 0
                : _memberDto.SecondBattleCharacterDtos.Sum(x => x.HitPoint);

            if (_motionAsset != null)
            {
                _motionAsset.SetActive(true);
            }
            // A lost member shows the grave in place of the motion.
            MotionParent.SetActive(!_memberDto.IsLose);
            DeadSoul.SetActive(_memberDto.IsLose);
            LoadingImages.SetActive(false);
        }
        catch (Exception)
        {
        }
    }

    #endregion
}
