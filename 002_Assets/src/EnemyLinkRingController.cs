/*
 * Keeps a ring effect on its character's sorting layer and render layer. On Start and on every
 * OnEnable, all child renderers, inactive ones included, get the character's sorting layer where
 * the sorting helper allows it. While the ring is enabled, its layer and its children's layers
 * follow the character's layer. OnHide deactivates the ring and returns it to
 * StageGimmickSpawner's pool. With no CharacterController set, both passes do nothing.
 */
using System;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Battle.Const;
using UniRx;
using UnityEngine;

public class EnemyLinkRingController : MonoBehaviour
{
	public AbstractCharacterController CharacterController { get; set; }

	public BattleConstBase.StageGimmickEffectType GimmickEffectType { get; set; }

	/// <summary>
	/// Start covers the case where CharacterController was assigned only after the first OnEnable
	/// had already run with it null. On reuse from the pool, only OnEnable runs.
	/// </summary>
	private void Start()
	{
		if (!(CharacterController == null))
		{
			Renderer[] componentsInChildren = GetComponentsInChildren<Renderer>(includeInactive: true);
			componentsInChildren.ForEach(delegate(Renderer x)
			{
				if (BattleManager.Instance.BattleSortingLayer.CanResetSortingLayer(x))
				{
					BattleManager.Instance.BattleSortingLayer.SetSortingLayerName(x, CharacterController.SortingLayerName.Value);
				}
			});
		}
	}

	private void OnEnable()
	{
		if (!(CharacterController == null))
		{
			Renderer[] componentsInChildren = GetComponentsInChildren<Renderer>(includeInactive: true);
			componentsInChildren.ForEach(delegate(Renderer x)
			{
				if (BattleManager.Instance.BattleSortingLayer.CanResetSortingLayer(x))
				{
					BattleManager.Instance.BattleSortingLayer.SetSortingLayerName(x, CharacterController.SortingLayerName.Value);
				}
			});
			// The subscription ends on disable, so re-enabling a pooled ring does not stack
			// subscriptions.
			CharacterController.Layer.TakeUntilDisable(this).Subscribe(delegate(int layer)
			{
				base.gameObject.layer = layer;
				GameObject[] children = base.gameObject.GetChildren(recursive: true);
				foreach (GameObject gameObject in children)
				{
					gameObject.layer = layer;
				}
			}, delegate(Exception ex)
			{
			});
		}
	}

	public void OnHide()
	{
		base.gameObject.SetActive(value: false);
		SingletonMonoBehaviour<StageGimmickSpawner>.Instance.AddUsedEnemyLinkRing(this);
	}
}
