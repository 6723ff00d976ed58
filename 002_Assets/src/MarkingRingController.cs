/*
 * Applies a character's sorting layer to a marker ring's renderers, and returns the ring to
 * StageGimmickSpawner's pool when it is hidden.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using UnityEngine;

public class MarkingRingController : MonoBehaviour
{
    //プロパティ

    public AbstractCharacterController CharacterController { get; set; }

    /// <summary>
    /// OnEnable runs before Start, so if CharacterController is assigned after the ring is created,
    /// this pass is the one that applies the layer. Later re-activations go through OnEnable.
    /// Inactive child renderers are included, and each is changed only if the helper allows it.
    /// </summary>
    private void Start()
    {
        if (CharacterController == null)
        {
            return;
        }

        var renderers = GetComponentsInChildren<Renderer>(true);
        renderers.ForEach(x =>
        {
            if (SingletonMonoBehaviour<BattleManager>.Instance.BattleSortingLayer.CanResetSortingLayer(x))
            {
                SingletonMonoBehaviour<BattleManager>.Instance.BattleSortingLayer.SetSortingLayerName(x, CharacterController.SortingLayerName.Value);

            }
        });
    }

    private void OnEnable()
    {
        if (CharacterController == null)
        {
            return;
        }

        var renderers = GetComponentsInChildren<Renderer>(true);
        renderers.ForEach(x =>
        {
            if (SingletonMonoBehaviour<BattleManager>.Instance.BattleSortingLayer.CanResetSortingLayer(x))
            {
                SingletonMonoBehaviour<BattleManager>.Instance.BattleSortingLayer.SetSortingLayerName(x, CharacterController.SortingLayerName.Value);

            }
        });
    }

    //メソッド------------------------------

    public void OnHide()
    {
        // Deactivates the ring first, then hands it back to the spawner for reuse.
        gameObject.SetActive(false);
        SingletonMonoBehaviour<StageGimmickSpawner>.Instance.AddUsedMarkingRing(this);
    }
}
