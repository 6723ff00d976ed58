/*
 * Forwards flick cursor calls to a UIBurstFlickCursorMotion. Start creates that motion through
 * BattleActivator once BattleManager and its activator exist; the enable and disable methods pass
 * their arguments straight through.
 */
using System.Collections;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore;
using static Burst.Shared.Common.AppCode;
using UnityEngine;

public class UIBurstFlickCursorController : MonoBehaviour
{
    public GameObject FlickGameObject;
    public RectTransform FlickImage;

    private UIBurstFlickCursorMotion _uiBurstFlickCursor;
    
    private IEnumerator Start()
    {
        while (!SingletonMonoBehaviour<BattleManager>.Exists ||
               SingletonMonoBehaviour<BattleManager>.Instance.BattleActivator == null)
        {
            yield return null;
        }

        _uiBurstFlickCursor = (UIBurstFlickCursorMotion) SingletonMonoBehaviour<BattleManager>.Instance.BattleActivator.CreateInstance(BattleActivator.InstanceType.UIBurstFlickCursorMotion, this);
    }

    public void OnEnabledFlick(DeckPosition deckPosition)
    {
        // _uiBurstFlickCursor is null until Start's wait ends.
        _uiBurstFlickCursor.EnabledFlick(deckPosition);
    }

    /// <summary>
    /// isForce defaults to false and is passed on unchanged.
    /// </summary>
    public virtual void OnDisabledFlick(bool isForce = false)
    {
        _uiBurstFlickCursor.DisabledFlick(isForce);
    }
}
