/*
 * A swipeable card carousel for picking a tutorial character. Set binds each card to a DTO and a
 * slot number starting at 1, and shows the slot-1 character's stars, name and element colours.
 * During a drag, OnDrag moves every card a small step toward its current or neighbouring slot and
 * blends the background toward the incoming card's element colour. When the drag ends, FixPosition
 * rotates the slots if the swipe was long enough, then animates all cards in parallel with
 * FixPositionCoroutine; the card that lands in slot 1 becomes CurrentCharacter and reopens the
 * status panel. OnDrag and FixPosition share _direction and _beforeDistance, and FixPosition
 * resets both.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.EasingFunctions;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using UnityEngine;
using Burst.Shared.Dto.Top;
using UnityEngine.EventSystems;
using UniRx;
using UnityEngine.UI;

public class TutorialCharactersPrefabController : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    #region SerializeField

    public Image Background;
    public Image BackgroundDot;
    public Image MagicSquareImage;
    public TutorialCharacterPrefabController[] TutorialCharacterPrefabControllers;
    public Animator CharacterStatusAnimator;
    public Image[] HpStarImages;
    public Image[] AttackStarImages;
    public Image[] HitStarImages;
    public Image[] DefenseStarImages;
    public Text CharacterNameText;
    public Text DescriptionText;

    #endregion

    #region Private const

    /// <summary>
    /// Length of the snap animation in seconds, measured against Time.time.
    /// </summary>
    private const float AnimationSpeed = 0.2f;
    /// <summary>
    /// Interpolation factor applied once per drag event, so each event closes 5% of the remaining
    /// gap in position, scale and colour.
    /// </summary>
    private const float Smooth = 0.05f;

    /// <summary> 選択させる距離 </summary>
    private const float Distance = 100.0f;

    #endregion

    #region Private readonly valiables

    /// <summary> カード要素背景カラー 配置情報 </summary>
    private readonly Dictionary<int, Tuple<Vector3, float>> _positions = new Dictionary<int, Tuple<Vector3, float>>
    {
        { 1, Tuple.Create(new Vector3(0, 0, -0.1f), 0.6f) },
        { 2, Tuple.Create(new Vector3(-600, 0, 500f), 0.5f) },
        { 3, Tuple.Create(new Vector3(600f, 0, 500f), 0.5f) }
    };

    #endregion

    #region Private valiables

    /// <summary> スワイプ方向 </summary>
    private Direction _direction = Direction.Neutral;

    /// <summary> 前回の距離 </summary>
    private float _beforeDistance;

    #endregion

    #region Properties

    /// <summary>
    /// The character shown in slot 1. Set assigns it, and FixPositionCoroutine replaces it whenever
    /// a card finishes moving into slot 1.
    /// </summary>
    public TutorialCharacterDto CurrentCharacter { get; set; }

    #endregion

    #region Public methods

    /// <summary>
    /// The card at array index i gets slot i+1, so index 0 starts in front. Only the slot-1 card
    /// updates colours, status and CurrentCharacter. If its element has no colourway, the image
    /// colours stay as they are, but the images are still enabled at the end.
    /// </summary>
    public void Set(TutorialCharacterDto[] data)
    {
        for (var i = 0; i < TutorialCharacterPrefabControllers.Count(); i++)
        {
            var tutorialCharacter = data[i];
            var position = (DeckPosition) (i + 1);
            TutorialCharacterPrefabControllers[i].Set(tutorialCharacter, (int) position);

            //初回は表示するキャラクターデータを表示しておく
            if (position == DeckPosition.Position1)
            {
                var elementType = tutorialCharacter.CharacterMaster.Element;
                Tuple<Color32, Color32> colorway;
                if (ClientConst.ElementBackgroundColorways.TryGetValue(elementType, out colorway))
                {
                    BackgroundDot.color = colorway.Item1;
                    Background.color = colorway.Item2;
                    MagicSquareImage.color = colorway.Item1;
                }

                SetCharacterStatus(tutorialCharacter);
                CurrentCharacter = tutorialCharacter;
            }
        }

        BackgroundDot.enabled = true;
        Background.enabled = true;
        MagicSquareImage.enabled = true;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Hides the status panel as soon as a drag starts; it reappears only when a card settles
        // in slot 1 at the end of the drag.
        OnHide();
    }

    /// <summary>
    /// Pointer left of the press point means a left swipe and right of it means a right swipe. If x
    /// equals the press x, nothing happens. CurrentPosition does not change here; cards only drift
    /// toward the neighbouring slot until FixPosition decides.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
        // If the swipe has just flipped from right to left, all cards are first snapped back to
        // their own slots without reopening the status panel.
        if (eventData.position.x < eventData.pressPosition.x)
        {
            //滑らかに表示するカードを差し替え
            if (_direction == Direction.Right)
                this.StartCoroutineParallel(TutorialCharacterPrefabControllers
                    .Select(x => FixPositionCoroutine(x)).ToArray());

            _direction = Direction.Left;

            TutorialCharacterPrefabControllers.ForEach(x =>
            {
                // On a left swipe each card heads one slot higher, wrapping past the card count to
                // 1. With three cards: 1→2, 2→3, 3→1.
                var nextPosition = x.CurrentPosition + 1;
                if (TutorialCharacterPrefabControllers.Count() < nextPosition) nextPosition = 1;
                Tuple<Vector3, float> currentPositionInfo;
                if (!_positions.TryGetValue(x.CurrentPosition, out currentPositionInfo)) return;

                Tuple<Vector3, float> nextPositionInfo;
                if (!_positions.TryGetValue(nextPosition, out nextPositionInfo)) return;
                // True when the pointer is now closer to the press point than at the previous
                // event, meaning the finger is moving back. The card then drifts toward its
                // current slot instead of the next one.
                var isBeforeDistanceFraster =
                    eventData.pressPosition.x - eventData.position.x < _beforeDistance;

                //滑らかに移動するように少しず変位させているため isBeforeDistanceFraster で距離が逆転しているか調べている
                x.transform.localPosition = Vector3.Slerp(x.transform.localPosition
                    , isBeforeDistanceFraster ? currentPositionInfo.Item1 : nextPositionInfo.Item1
                    , Smooth);

                var nextScale = x.transform.localScale.x;
                var endScale = isBeforeDistanceFraster ? currentPositionInfo.Item2 : nextPositionInfo.Item2;
                var scale = Mathf.Lerp(nextScale, endScale, Smooth);
                x.transform.localScale = new Vector3(scale, scale, scale);
            });

            //背景色変える
            var targetCharacter = TutorialCharacterPrefabControllers.FirstOrDefault(x => x.CurrentPosition == 3);
            Tuple<Color32, Color32> colorway;
            if (ClientConst.ElementBackgroundColorways.TryGetValue(targetCharacter.ElementType,
                out colorway))
            {
                BackgroundDot.color = Color.Lerp(BackgroundDot.color, colorway.Item1, Smooth);
                Background.color = Color.Lerp(Background.color, colorway.Item2, Smooth);
                MagicSquareImage.color = Color.Lerp(MagicSquareImage.color, colorway.Item1, Smooth);
            }

            // Stored so the next OnDrag can tell whether the swipe distance is growing or
            // shrinking.
            _beforeDistance = eventData.pressPosition.x - eventData.position.x;
        }
        else if (eventData.pressPosition.x < eventData.position.x)
        {
            if (_direction == Direction.Left)
                this.StartCoroutineParallel(TutorialCharacterPrefabControllers
                    .Select(x => FixPositionCoroutine(x)).ToArray());

            _direction = Direction.Right;

            TutorialCharacterPrefabControllers.ForEach(x =>
            {
                // On a right swipe each card heads one slot lower, wrapping from 1 to 3: 3→2, 2→1,
                // 1→3.
                var nextPosition = x.CurrentPosition - 1;
                if (nextPosition <= 0) nextPosition = 3;
                Tuple<Vector3, float> currentPositionInfo;
                if (!_positions.TryGetValue(x.CurrentPosition, out currentPositionInfo)) return;

                Tuple<Vector3, float> nextPositionInfo;
                if (!_positions.TryGetValue(nextPosition, out nextPositionInfo)) return;
                var isBeforeDistanceFraster =
                    eventData.position.x - eventData.pressPosition.x < _beforeDistance;

                //滑らかに移動するように少しず変位させているため isBeforeDistanceFraster で距離が逆転しているか調べている
                x.transform.localPosition = Vector3.Slerp(x.transform.localPosition
                    , isBeforeDistanceFraster ? currentPositionInfo.Item1 : nextPositionInfo.Item1
                    , Smooth);

                var nextScale = x.transform.localScale.x;
                var endScale = isBeforeDistanceFraster ? currentPositionInfo.Item2 : nextPositionInfo.Item2;
                var scale = Mathf.Lerp(nextScale, endScale, Smooth);
                x.transform.localScale = new Vector3(scale, scale, scale);
            });

            //背景色変える
            var targetCharacter = TutorialCharacterPrefabControllers.FirstOrDefault(x => x.CurrentPosition == 2);
            Tuple<Color32, Color32> colorway;
            if (ClientConst.ElementBackgroundColorways.TryGetValue(targetCharacter.ElementType,
                out colorway))
            {
                BackgroundDot.color = Color.Lerp(BackgroundDot.color, colorway.Item1, Smooth);
                Background.color = Color.Lerp(Background.color, colorway.Item2, Smooth);
                MagicSquareImage.color = Color.Lerp(MagicSquareImage.color, colorway.Item1, Smooth);
            }

            _beforeDistance = eventData.position.x - eventData.pressPosition.x;
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // Uses the press point and the release point, not the path in between, to measure the
        // swipe length.
        FixPosition(eventData.pressPosition, eventData.position);
    }

    #endregion

    #region Private methods

    /// <summary> カードの位置調整 </summary>
    private void FixPosition(Vector3 startPosition, Vector3 endPosition)
    {
        // Plays the flick sound on every drag end, including drags that did not move horizontally.
        SystemSeController.Play(SystemSE.フリック);

        var isMovedPosition = false;

        // A Left or Right direction always sets isMovedPosition, because both branches start the
        // snap animation; the status panel is then reopened by the coroutine. Only Neutral, a drag
        // with no horizontal movement, shows the status directly.
        switch (_direction)
        {
            case Direction.Left:
                if (Distance <= startPosition.x - endPosition.x)
                {
                    isMovedPosition = true;
                    // Every slot number is updated before any animation starts, so each coroutine
                    // reads its card's new slot.
                    TutorialCharacterPrefabControllers.ForEach(x =>
                    {
                        var position = x.CurrentPosition;
                        var nextPosition = position + 1;
                        if (TutorialCharacterPrefabControllers.Count() < nextPosition) nextPosition = 1;
                        x.CurrentPosition = nextPosition;
                    });
                    this.StartCoroutineParallel(TutorialCharacterPrefabControllers
                        .Select(x => FixPositionCoroutine(x, true)).ToArray());
                }
                else if (startPosition.x - endPosition.x < Distance)
                {
                    isMovedPosition = true;
                    this.StartCoroutineParallel(TutorialCharacterPrefabControllers
                        .Select(x => FixPositionCoroutine(x, true)).ToArray());
                }

                break;
            case Direction.Right:
                if (Distance <= endPosition.x - startPosition.x)
                {
                    isMovedPosition = true;
                    TutorialCharacterPrefabControllers.ForEach(x =>
                    {
                        var position = x.CurrentPosition;
                        var nextPosition = position - 1;
                        // The wrap to slot 3 is fixed here, while the left case wraps by the card
                        // count.
                        if (nextPosition <= 0) nextPosition = 3;
                        x.CurrentPosition = nextPosition;
                    });
                    this.StartCoroutineParallel(TutorialCharacterPrefabControllers
                        .Select(x => FixPositionCoroutine(x, true)).ToArray());
                }
                else if (endPosition.x - startPosition.x < Distance)
                {
                    isMovedPosition = true;
                    this.StartCoroutineParallel(TutorialCharacterPrefabControllers
                        .Select(x => FixPositionCoroutine(x, true)).ToArray());
                }

                break;
        }

        //動かしてなかったらステータス表示
        if (!isMovedPosition)
        {
            SetCharacterStatus(CurrentCharacter);
            OnShow();
        }

        // Resets the shared drag state so the next drag starts with no direction and no prior
        // distance.
        _direction = Direction.Neutral;
        _beforeDistance = 0;
    }

    /// <summary> カードのアニメーション呼び出し </summary>
    private IEnumerator FixPositionCoroutine(TutorialCharacterPrefabController controller, bool isEndDrag = false)
    {
        Tuple<Vector3, float> nextPositionInfo;
        if (!_positions.TryGetValue(controller.CurrentPosition, out nextPositionInfo))
            yield break;

        //動く時間なので滑らかにしたいので線形を指定
        var function = EasingFunctionFactory.Create(EaseType.Linear);

        //徐々に指定したい位置に少しずつ移動させる
        var startTime = Time.time;
        var currentTime = Time.time;
        var startPosition = controller.transform.localPosition;
        var endPosition = nextPositionInfo.Item1;

        var startScale = controller.transform.localScale.x;
        var endScale = nextPositionInfo.Item2;
        // The elapsed time advances by Time.deltaTime after each frame, so percentage runs from 0
        // up to just under 1. For example, at 60 fps about 12 frames fit in 0.2 s.
        while (currentTime < startTime + AnimationSpeed)
        {
            var percentage = (currentTime - startTime) / AnimationSpeed;
            var positionX = function.Calculate(startPosition.x, endPosition.x, percentage);
            var positionY = function.Calculate(startPosition.y, endPosition.y, percentage);
            var positionZ = function.Calculate(startPosition.z, endPosition.z, percentage);
            var scale = function.Calculate(startScale, endScale, percentage);

            controller.transform.localPosition = new Vector3(positionX, positionY, positionZ);
            controller.transform.localScale = new Vector3(scale, scale, scale);
            Tuple<Color32, Color32> endBackgroundColor;
            if (controller.CurrentPosition == (int) DeckPosition.Position1 &&
                ClientConst.ElementBackgroundColorways.TryGetValue(controller.ElementType,
                    out endBackgroundColor))
            {
                // The colour lerp starts from the current colour each frame with a growing t, so
                // the blend speeds up toward the end.
                BackgroundDot.color = Color.Lerp(BackgroundDot.color, endBackgroundColor.Item1, percentage);
                Background.color = Color.Lerp(Background.color, endBackgroundColor.Item2, percentage);
                MagicSquareImage.color = Color.Lerp(MagicSquareImage.color, endBackgroundColor.Item1, percentage);
            }

            currentTime += Time.deltaTime;
            yield return null;
        }

        //誤差でずれているため最後はちゃんと所定の位置に移動させる
        controller.transform.localPosition = new Vector3(endPosition.x, endPosition.y, endPosition.z);
        controller.transform.localScale = new Vector3(endScale, endScale, endScale);

        if (controller.CurrentPosition == (int)DeckPosition.Position1)
        {
            Tuple<Color32, Color32> endBackgroundColor;
            if (ClientConst.ElementBackgroundColorways.TryGetValue(controller.ElementType, out endBackgroundColor)
            )
            {
                BackgroundDot.color = endBackgroundColor.Item1;
                Background.color = endBackgroundColor.Item2;
                MagicSquareImage.color = endBackgroundColor.Item1;
            }

            // The card that lands in slot 1 becomes the selected character and fills the status
            // texts and stars.
            CurrentCharacter = controller.TutorialCharacter;
            SetCharacterStatus(CurrentCharacter);

            //キャラクターを選択した状態で止めたらステータス画面の表示
            if (isEndDrag) OnShow();
        }
    }

    /// <summary> ステータスを表示 </summary>
    private void OnShow()
    {
        // Each method sets its own trigger and resets the opposite one, so a trigger left pending
        // from an earlier call cannot fire afterward.
        CharacterStatusAnimator.SetTrigger(AnimatorParameter.IsShowTutorial.ToString());
        CharacterStatusAnimator.ResetTrigger(AnimatorParameter.IsHide.ToString());
    }

    /// <summary> ステータスを非表示 </summary>
    private void OnHide()
    {
        // The name is cleared while hidden and restored by SetCharacterStatus.
        CharacterNameText.text = string.Empty;
        CharacterStatusAnimator.SetTrigger(AnimatorParameter.IsHide.ToString());
        CharacterStatusAnimator.ResetTrigger(AnimatorParameter.IsShowTutorial.ToString());
    }

    /// <summary> ステータスのセット </summary>
    private void SetCharacterStatus(TutorialCharacterDto data)
    {
        // The loop length comes from HpStarImages, so the other three star arrays need at least as
        // many images. Star i is white when i is below the value: with HpStar 3 and five images,
        // indices 0 to 2 are white and 3 to 4 are black.
        for (var i = 0; i < HpStarImages.Count(); i++)
        {
            HpStarImages[i].color = i < data.HpStar ? Color.white : Color.black;
            AttackStarImages[i].color = i < data.AttackStar ? Color.white : Color.black;
            HitStarImages[i].color = i < data.HitStar ? Color.white : Color.black;
            DefenseStarImages[i].color = i < data.DefenseStar ? Color.white : Color.black;
        }

        CharacterNameText.text = data.CharacterMaster.Name;
        DescriptionText.text = data.Description;
    }

    /// <summary> オブジェクトを描画順に並び替える </summary>
    private void SortSiblingIndex(Unit unit)
    {
        var siblingIndex = 0;
        var tutorialCharacterPrefabControllers =
            TutorialCharacterPrefabControllers.OrderByDescending(x => x.transform.localPosition.z);
        foreach (var tutorialCharacterPrefabController in tutorialCharacterPrefabControllers)
        {
            tutorialCharacterPrefabController.transform.SetSiblingIndex(siblingIndex);
            siblingIndex++;
        }
    }
    #endregion

    #region Enum

    /// <summary>
    /// The member names are passed through ToString as Animator trigger names, so renaming a member
    /// breaks the trigger it drives.
    /// </summary>
    private enum AnimatorParameter
    {
        IsShowTutorial,
        IsHide
    }

    /// <summary> カードの移動構え方向 </summary>
    private enum Direction
    {
        /// <summary>
        /// Neutral means no horizontal drag since the last reset, and FixPosition treats it as a
        /// tap.
        /// </summary>
        Neutral,
        Left,
        Right
    }

    #endregion
}
