/*
 * Shows the party as a ring of four characters on numbered slots, where slot 1 is the front and
 * horizontal drags rotate the ring. Set loads the deck and enables dragging. While the user drags,
 * OnDrag moves every character a small step per event toward its neighbouring slot and tints the
 * background. When the drag ends, FixPosition either shifts each CurrentPosition by one or keeps
 * it, then FixPositionCoroutine animates every character onto its slot. When that animation
 * finishes, the background colours and the status panel follow whichever character is in slot 1.
 */
using Assets.Scripts.Components.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Assets.Scripts.Core;
using Assets.Scripts.Core.EasingFunctions;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.User;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;
using Assets.Scripts.EnumValues;

public class UIHomePartyPrefabController : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
  /// <summary>
  /// Used as a duration in seconds: FixPositionCoroutine compares it against elapsed Time.time and
  /// Time.deltaTime.
  /// </summary>
  private const float AnimationSpeed = 0.2f; // 移動にかける時間
  private const float Smooth = 0.05f; // Lerpをとるときに使う値（1.0であればLerpしない）
  private const float Distance = 100f; // キャラクターを切り替える際の最低ドラッグ距離

  public Image Background; // 背景の半円
  public Image BackgroundDot; // 背景の正方形
  public Image MagicSquareImage; // ドラッグすると切り替わる対象(魔法陣)
  public UIHomePartyCharacterPrefabController[] UIHomePartyCharacterPrefabControllers; // ドラッグすると切り替わる対象(キャラ)
  public CharacterStatusPrefabController CharacterStatusPrefabController;
  /// <summary>
  /// Starts false and is set only at the end of Set, so every drag handler does nothing until a
  /// deck has been loaded.
  /// </summary>
  private bool _dragEnabled;
  /// <summary>
  /// Distance of the previous OnDrag event from the press point, measured in the current drag
  /// direction. Comparing against it tells whether the pointer is now heading back toward where the
  /// press started.
  /// </summary>
  private float _beforeDistance;
  /// <summary>
  /// Set by OnDrag and reset to Neutral by FixPosition; a flip between Left and Right mid-drag
  /// first snaps the ring back to its slots.
  /// </summary>
  private Direction _direction;

  /// <summary>
  /// Maps slot number to a target local position and uniform scale. Slot 1 is front centre at scale
  /// 1, slot 3 is farthest back at half scale, and slots 2 and 4 sit to the left and right.
  /// </summary>
  private readonly Dictionary<int, Tuple<Vector3, float>> _positions = new Dictionary<int, Tuple<Vector3, float>>
  {
    { 1, new Tuple<Vector3, float>(new Vector3(0, 0, -0.1f), 1f) },
    { 2, new Tuple<Vector3, float>(new Vector3(-600, 150, 500), 50 / 64f) },
    { 3, new Tuple<Vector3, float>(new Vector3(0, 0, 1000), 0.5f) },
    { 4, new Tuple<Vector3, float>(new Vector3(600, 150, 500), 50 / 64f) }
  };

  /// <summary>
  /// Used when the deciding slot holds no deck detail. Item1 colours the square and the magic
  /// square, Item2 the half-circle, matching how element colourways are applied.
  /// </summary>
  private readonly Tuple<Color, Color> _noneColorway = new Tuple<Color, Color>(new Color(255 / 255f, 255 / 255f, 0), new Color(255 / 255f, 0.863f, 0));

  private enum Direction
  {
    Neutral,
    Left,
    Right
  }

  private void OnEnable ()
  {   	
  	// Snapping with isEndDrag true also refreshes and shows the status panel, so the first frame
  	// after enabling shows the correct front character.
  	var existsPosition1 = UIHomePartyCharacterPrefabControllers.Any (x => x.CurrentPosition == 1 && x.UserDeckDetail != null);
  	this.StartCoroutineParallel (UIHomePartyCharacterPrefabControllers.Select (x => FixPositionCoroutine (x, existsPosition1, true)).ToArray ());
  }

  /// <summary>
  /// パーティー編成しているキャラクター一覧をセットする
  /// </summary>
  public void Set (UserDeckDto userDeck)
  {
    // キャラクター設定
    for (var i = 0; i < UIHomePartyCharacterPrefabControllers.Count (); i++)
    {
      // Array index i drives deck position i + 1, so the controller at index 0 starts in slot 1.
      var deckPosition = (DeckPosition) (i + 1);
      // A detail whose EquipCharacterId is 0 counts as empty, so that slot is set up with null.
      var userDeckDetail = userDeck.UserDeckDetails.FirstOrDefault (x => x.DeckPositionId == deckPosition && x.EquipCharacterId != default (int));
      StartCoroutine (UIHomePartyCharacterPrefabControllers[i].Set (userDeckDetail, (int) deckPosition));

      // Only the character in Position1 decides the background colours and the status panel; an
      // element missing from the colourway table leaves both unchanged.
      if (userDeckDetail != null && userDeckDetail.DeckPositionId == DeckPosition.Position1)
      {
        var element = userDeckDetail.UserEquipCharacter.CharacterMasterDto.Element;
        if (ClientConst.ElementBackgroundColorways.TryGetValue (element, out var color))
        {
          BackgroundDot.color = color.Item1; // 背景の四角の色を切り替える
          Background.color = color.Item2; // 背景の半円の色を切り替える
          MagicSquareImage.color = color.Item1; // 魔法陣の色を切り替える
          StartCoroutine (CharacterStatusPrefabController.Set (userDeckDetail));
        }
      }
    }

    // The images are enabled here, after the first Set, so the background stays hidden until deck
    // data has arrived.
    BackgroundDot.enabled = true;
    Background.enabled = true;
    MagicSquareImage.enabled = true;
    _dragEnabled = true;
  }

  public void OnBeginDrag (PointerEventData eventData)
  {
    if (!_dragEnabled)
    {
      return;
    }

    // Hides the status panel for the whole drag; FixPositionCoroutine or FixPosition shows it
    // again afterwards.
    CharacterStatusPrefabController.OnHide();
  }

  public void OnDrag (PointerEventData eventData)
  {
    if (!_dragEnabled)
    {
      return;
    }

    // Pointer left of the press point means a left drag, which moves each character to the next
    // higher slot (4 wraps to 1).
    if (eventData.position.x < eventData.pressPosition.x)
    {
      // On a direction flip mid-drag, every character is animated back onto its own slot without
      // touching the status panel (isEndDrag false), so partial movement does not carry over.
      if (_direction == Direction.Right)
      {
        var existsPosition1 = UIHomePartyCharacterPrefabControllers.Any (x => x.CurrentPosition == 1 && x.UserDeckDetail != null);
  			this.StartCoroutineParallel (UIHomePartyCharacterPrefabControllers.Select (x => FixPositionCoroutine (x, existsPosition1, false)).ToArray ());
      }
      
      _direction = Direction.Left;

      UIHomePartyCharacterPrefabControllers.ForEach (x =>
      {
        // With four controllers, slot 4 wraps to 1 and the others go up by one.
        var nextPosition = x.CurrentPosition + 1;

        if (UIHomePartyCharacterPrefabControllers.Count () < nextPosition)
        {
          nextPosition = 1;
        }

        if (!_positions.TryGetValue (x.CurrentPosition, out var currentPositionInfo))
        {
          return;
        }

        if (!_positions.TryGetValue (nextPosition, out var nextPositionInfo))
        {
          return;
        }

        // True when the pointer is now closer to the press point than on the last event. In that
        // case the character eases back toward its current slot instead of the next one.
        var isReverse = eventData.pressPosition.x - eventData.position.x < _beforeDistance;

        // X,Y,Z座標変更
        x.transform.localPosition = Vector3.Slerp(x.transform.localPosition, isReverse ? currentPositionInfo.Item1 : nextPositionInfo.Item1, Smooth);
        
        // スケール変更
        var scale = x.transform.localScale.x;
        // Each event closes 5% of the remaining gap, so motion slows as it nears the target.
        // Example: scale 1 heading for 50/64 (0.78125) becomes 1 + (0.78125 - 1) × 0.05 =
        // 0.9890625.
        var endScale = isReverse ? currentPositionInfo.Item2 : nextPositionInfo.Item2;
        var changeScale = Mathf.Lerp (scale, endScale, Smooth);
        x.transform.localScale = new Vector3 (changeScale, changeScale, changeScale);

        // キャラ変更
        if (x.CurrentPosition == 1 || x.CurrentPosition == 4)
        {
          var startColor = x.CharacterImage.color;
          // On a left drag, the slot-1 character fades toward black as it leaves the front, and
          // the slot-4 character fades toward white as it arrives there. Both flip when reversing.
          var endColor = x.CurrentPosition == 1 ? (isReverse ? Color.white : Color.black) : (isReverse ? Color.black : Color.white);
          x.CharacterImage.color = Color.Lerp (startColor, endColor, Smooth);
        }
      });

      // The character in slot 4 is the one that reaches the front on a left drag, so the
      // background tints toward its element, or toward the empty colourway if it has no deck
      // detail.
      var main = UIHomePartyCharacterPrefabControllers.FirstOrDefault (x => x.CurrentPosition == 4);
      if (main.UserDeckDetail == null)
      {
        BackgroundDot.color = Color.Lerp (BackgroundDot.color, _noneColorway.Item1, Smooth);
        Background.color = Color.Lerp (Background.color, _noneColorway.Item2, Smooth);
        MagicSquareImage.color = Color.Lerp (MagicSquareImage.color, _noneColorway.Item1, Smooth);
      }
      else if (ClientConst.ElementBackgroundColorways.TryGetValue (main.ElementType, out var color))
      {
        BackgroundDot.color = Color.Lerp (BackgroundDot.color, color.Item1, Smooth);
        Background.color = Color.Lerp (Background.color, color.Item2, Smooth);
        MagicSquareImage.color = Color.Lerp (MagicSquareImage.color, color.Item1, Smooth);
      }

      // Stored after every step so the next event can detect reversal.
      _beforeDistance = eventData.pressPosition.x - eventData.position.x;
    }
    else if (eventData.pressPosition.x < eventData.position.x)
    {
      // Mirror of the left-drag branch: a right drag moves each character to the next lower slot,
      // with 1 wrapping to 4.
      if (_direction == Direction.Left)
      {
        var existsPosition1 = UIHomePartyCharacterPrefabControllers.Any (x => x.CurrentPosition == 1 && x.UserDeckDetail != null);
  			this.StartCoroutineParallel (UIHomePartyCharacterPrefabControllers.Select (x => FixPositionCoroutine (x, existsPosition1, false)).ToArray ());
      }

      _direction = Direction.Right;

      UIHomePartyCharacterPrefabControllers.ForEach (x =>
      {
        var nextPosition = x.CurrentPosition - 1;

        if (nextPosition <= 0)
        {
          nextPosition = 4;
        }

        if (!_positions.TryGetValue (x.CurrentPosition, out var currentPositionInfo))
        {
          return;
        }

        if (!_positions.TryGetValue (nextPosition, out var nextPositionInfo))
        {
          return;
        }

        // Reversal test for a right drag: the rightward distance has shrunk since the previous
        // event.
        var isReverse = eventData.position.x - eventData.pressPosition.x < _beforeDistance;

        // X,Y,Z座標変更
        x.transform.localPosition = Vector3.Slerp (x.transform.localPosition, isReverse ? currentPositionInfo.Item1 : nextPositionInfo.Item1, Smooth);

        // スケール変更
        var scale = x.transform.localScale.x;
        var endScale = isReverse ? currentPositionInfo.Item2 : nextPositionInfo.Item2;
        var changeScale = Mathf.Lerp(scale, endScale, Smooth);
        x.transform.localScale = new Vector3(changeScale, changeScale, changeScale);

        // キャラ変更
        if (x.CurrentPosition == 1 || x.CurrentPosition == 2)
        {
          var startColor = x.CharacterImage.color;
          var endColor = x.CurrentPosition == 1 ? (isReverse ? Color.white : Color.black) : (isReverse ? Color.black : Color.white);
          x.CharacterImage.color = Color.Lerp(startColor, endColor, Smooth);
        }
      });

      // The slot-2 character becomes the front one on a right drag, so the background previews its
      // colours.
      var main = UIHomePartyCharacterPrefabControllers.FirstOrDefault (x => x.CurrentPosition == 2);

      if (main.UserDeckDetail == null)
      {
        BackgroundDot.color = Color.Lerp(BackgroundDot.color, _noneColorway.Item1, Smooth);
        Background.color = Color.Lerp(Background.color, _noneColorway.Item2, Smooth);
        MagicSquareImage.color = Color.Lerp(MagicSquareImage.color, _noneColorway.Item1, Smooth);
      }
      else if (ClientConst.ElementBackgroundColorways.TryGetValue (main.ElementType, out var color))
      {
        BackgroundDot.color = Color.Lerp(BackgroundDot.color, color.Item1, Smooth);
        Background.color = Color.Lerp(Background.color, color.Item2, Smooth);
        MagicSquareImage.color = Color.Lerp(MagicSquareImage.color, color.Item1, Smooth);
      }

      // Stored as a positive rightward distance to match the comparison above.
      _beforeDistance = eventData.position.x - eventData.pressPosition.x;
    }
  }

  public void OnEndDrag (PointerEventData eventData)
  {
    if (!_dragEnabled)
    {
      return;
    }

    // Uses the total displacement from the press point, not the last frame's motion, to decide
    // whether the ring rotates.
    FixPosition (eventData.pressPosition, eventData.position);
  }

  // ドラッグを離した後のキャラの位置を調整する
  private void FixPosition (Vector3 startPosition, Vector3 endPosition)
  {
    // The sound plays on every ended drag, whether or not the ring rotates.
    SystemSeController.Play (SystemSE.フリック);
    var notMove = false;
    switch (_direction)
    {
      case Direction.Left:
        // Example: pressed at x = 500 and released at x = 380 gives 120 ≥ 100, so every
        // CurrentPosition goes up by one and slot 4 becomes the new front.
        if (Distance <= startPosition.x - endPosition.x)
        {
          notMove = true;
          // 手を離した段階でドラッグ距離が現在の3キャラ間隔を超えていた場合、一つズレを修正する
          UIHomePartyCharacterPrefabControllers.ForEach (x =>
          {
            // CurrentPosition is updated before the animation starts, because FixPositionCoroutine
            // reads it to pick each target slot.
            var currentPosition = x.CurrentPosition;
            var nextPosition = currentPosition + 1;

            if (UIHomePartyCharacterPrefabControllers.Count () < nextPosition)
            {
              nextPosition = 1;
            }

            x.CurrentPosition = nextPosition;
          });
  			// Recomputed after the shift so it reflects the character that is now in slot 1.
  			var existsPosition1 = UIHomePartyCharacterPrefabControllers.Any (x => x.CurrentPosition == 1 && x.UserDeckDetail != null);
  			this.StartCoroutineParallel (UIHomePartyCharacterPrefabControllers.Select (x => FixPositionCoroutine (x, existsPosition1, true)).ToArray ());
        }
        else if (startPosition.x - endPosition.x < Distance)
        {
          // A drag shorter than Distance animates everyone back to their unchanged slots.
          notMove = true;
          // ドラッグしたけど、3キャラ間隔にするまでにはドラッグ距離が足りなかった時
  			var existsPosition1 = UIHomePartyCharacterPrefabControllers.Any (x => x.CurrentPosition == 1 && x.UserDeckDetail != null);
  			this.StartCoroutineParallel (UIHomePartyCharacterPrefabControllers.Select (x => FixPositionCoroutine (x, existsPosition1, true)).ToArray ());
        }

        break;

      case Direction.Right:
        // Same threshold for a right drag: releasing at least 100 units right of the press point
        // lowers every slot by one, so slot 2 becomes the front.
        if (Distance <= endPosition.x - startPosition.x)
        {
          notMove = true;
          // 手を離した段階でドラッグ距離が現在の3キャラ間隔を超えていた場合、一つズレを修正する
          UIHomePartyCharacterPrefabControllers.ForEach (x =>
          {
            var currentPosition = x.CurrentPosition;
            var nextPosition = currentPosition - 1;

            if (nextPosition <= 0)
            {
              nextPosition = 4;
            }

            x.CurrentPosition = nextPosition;
          });
  			var existsPosition1 = UIHomePartyCharacterPrefabControllers.Any (x => x.CurrentPosition == 1 && x.UserDeckDetail != null);
  			this.StartCoroutineParallel (UIHomePartyCharacterPrefabControllers.Select (x => FixPositionCoroutine (x, existsPosition1, true)).ToArray ());
        }
        else if (endPosition.x - startPosition.x < Distance)
        {
          notMove = true;
          // ドラッグしたけど、3キャラ間隔にするまでにはドラッグ距離が足りなかった時
  			var existsPosition1 = UIHomePartyCharacterPrefabControllers.Any (x => x.CurrentPosition == 1 && x.UserDeckDetail != null);
  			this.StartCoroutineParallel (UIHomePartyCharacterPrefabControllers.Select (x => FixPositionCoroutine (x, existsPosition1, true)).ToArray ());
        }

        break;
    }

    // Both Left and Right set notMove, so this runs only when _direction is still Neutral, meaning
    // no horizontal movement was registered. It re-shows the panel for the current front character
    // without any animation.
    if (!notMove)
    {
      var character = UIHomePartyCharacterPrefabControllers.FirstOrDefault (x => x.CurrentPosition == 1);
      StartCoroutine (CharacterStatusPrefabController.Set (character.UserDeckDetail));
      CharacterStatusPrefabController.OnShow();
    }

    // Resetting here makes the next drag start without a stale direction or reversal baseline.
    _direction = Direction.Neutral;
    _beforeDistance = 0;
  }

  /// <summary>
  /// Runs once per character and lasts about AnimationSpeed. Position and scale are eased linearly
  /// from their current values to the slot in CurrentPosition; a controller whose slot is not in
  /// _positions is left untouched.
  /// </summary>
  private IEnumerator FixPositionCoroutine (UIHomePartyCharacterPrefabController controller, bool existsPosition1, bool isEndDrag = false)
  {
    if (controller == null || !_positions.TryGetValue (controller.CurrentPosition, out var nextPositionInfo))
    {
      yield break;
    }

    var function = EasingFunctionFactory.Create (EaseType.Linear);
    var startTime = Time.time;
    var currentTime = Time.time;

    var startPosition = controller.transform.localPosition;
    var endPosition = nextPositionInfo.Item1;

    var startScale = controller.transform.localScale.x;
    var endScale = nextPositionInfo.Item2;

    // The percentage runs from 0 toward 1 over AnimationSpeed. Example: 0.1 s into 0.2 s gives
    // 0.5.
    while (currentTime < startTime + AnimationSpeed)
    {
      var percentage = (currentTime - startTime) / AnimationSpeed;
      var positionX = function.Calculate(startPosition.x, endPosition.x, percentage);
      var positionY = function.Calculate(startPosition.y, endPosition.y, percentage);
      var positionZ = function.Calculate(startPosition.z, endPosition.z, percentage);
      var scale = function.Calculate (startScale, endScale, percentage);
      controller.transform.localPosition = new Vector3(positionX, positionY, positionZ);
      controller.transform.localScale = new Vector3(scale, scale, scale);

      // When slot 1 holds no deck detail, all the coroutines push the background toward the empty
      // colourway. Otherwise only the coroutine for the slot-1 character drives the colours.
      if (!existsPosition1)
      {
        // Lerping from the current colour by the growing percentage compounds across frames, so
        // the colour reaches its target quickly.
        BackgroundDot.color = Color.Lerp (BackgroundDot.color, _noneColorway.Item1, percentage);
        Background.color = Color.Lerp (Background.color, _noneColorway.Item2, percentage);
        MagicSquareImage.color = Color.Lerp (MagicSquareImage.color, _noneColorway.Item1, percentage);
      }
      else
      {
        if (controller.CurrentPosition == 1 && ClientConst.ElementBackgroundColorways.TryGetValue (controller.ElementType, out var endBackgroundColor))
        {
          BackgroundDot.color = Color.Lerp (BackgroundDot.color, endBackgroundColor.Item1, percentage);
          Background.color = Color.Lerp (Background.color, endBackgroundColor.Item2, percentage);
          MagicSquareImage.color = Color.Lerp (MagicSquareImage.color, endBackgroundColor.Item1, percentage);
        }
      }
      
      currentTime += Time.deltaTime;

      yield return null;
    }

    // The loop can stop short of percentage 1, so the final position and scale are set exactly
    // here.
    controller.transform.localPosition = new Vector3(endPosition.x, endPosition.y, endPosition.z);
    controller.transform.localScale = new Vector3 (endScale, endScale, endScale);

    if (!existsPosition1)
    {
      BackgroundDot.color = _noneColorway.Item1;
      Background.color = _noneColorway.Item2;
      MagicSquareImage.color = _noneColorway.Item1;
      // Each of the coroutines takes this branch when slot 1 is empty, clearing the status panel
      // with null and showing it.
      if (isEndDrag)
      {
        StartCoroutine (CharacterStatusPrefabController.Set (null));
        CharacterStatusPrefabController.OnShow();
      }
    }
    else if (controller.CurrentPosition == 1)
    {
      if (ClientConst.ElementBackgroundColorways.TryGetValue (controller.ElementType, out var endBackgroundColor))
      {
        BackgroundDot.color = endBackgroundColor.Item1;
        Background.color = endBackgroundColor.Item2;
        MagicSquareImage.color = endBackgroundColor.Item1;
      }

      // The status panel is refreshed only after a drag or on enable; a mid-drag direction flip
      // passes false.
      if (isEndDrag)
      {
        StartCoroutine (CharacterStatusPrefabController.Set (controller.UserDeckDetail));
        CharacterStatusPrefabController.OnShow();
      }
    }

    // Only the front character is drawn in full colour; every other slot is tinted black.
    controller.CharacterImage.color = controller.CurrentPosition == 1 ? Color.white : Color.black;
  }

  /// <summary>
  /// Reorders the characters' transforms by depth: the largest local z gets sibling index 0, so it
  /// is drawn first. Nearer characters get later indices and are drawn on top.
  /// </summary>
  private void OnSetSiblingIndex (Unit _)
  {
    int siblingIndex = 0;

    var orderedControllers = UIHomePartyCharacterPrefabControllers.OrderByDescending (x => x.transform.localPosition.z);
    foreach (var controller in orderedControllers)
    {
      controller.transform.SetSiblingIndex (siblingIndex);
      siblingIndex++;
    }
  }
}
