/*
 * Waits each frame until the BattleManager singleton exists and has a BattleActivator, then has
 * the activator build a UIGuardFlickCursorMotion for this controller and keeps it. The two public
 * methods pass a deck position, or a disable request, straight to that motion object; if they are
 * called before Start has built it, they hit a null reference.
 */
using System.Collections;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle;
using Assets.Scripts.Core.Battle.BattleCore;
using static Burst.Shared.Common.AppCode;
using UnityEngine;

public class UIGuardFlickCursorController : MonoBehaviour
{
    /// <summary>
    /// バーストフリック用カーソル右画像
    /// </summary>
    public GameObject FlickGameObjectR;

    /// <summary>
    /// バーストフリック用カーソル左画像
    /// </summary>
    public GameObject FlickGameObjectL;

    private UIGuardFlickCursorMotion _uiGuardFlickCursor;

    /// <summary>
    /// (Unity) GameObjectの初期化時に呼ばれる
    /// </summary>
    private IEnumerator Start()
    {
        // バトルマネージャー::バトル起動クラスの初期化待ち
        var isWait = true;
        while (isWait)
        {
            isWait = (!SingletonMonoBehaviour<BattleManager>.Exists ||
                      SingletonMonoBehaviour<BattleManager>.Instance.BattleActivator == null);

            if (isWait)
            {
                yield return null;
            }
        }

        // The activator returns a general object, which is cast here to the motion type that was
        // asked for.
        _uiGuardFlickCursor =
            (UIGuardFlickCursorMotion)
            SingletonMonoBehaviour<BattleManager>.Instance.BattleActivator
                .CreateInstance(BattleActivator.InstanceType.UIGuardFlickCursorMotion, this);
    }

    public void OnEnabledFlick(DeckPosition deckPosition)
    {
        _uiGuardFlickCursor.EnabledFlick(deckPosition);
    }

    public void OnDisabledFlick()
    {
        _uiGuardFlickCursor.DisabledFlick();
    }
}
