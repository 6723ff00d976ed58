/*
 * Pools shot effect objects by effect id. Spawn takes a queued instance if there is one; otherwise
 * it instantiates the asset from BattleEffectLoader and returns null if the asset is unavailable.
 * Spawn then parents the shot to the shot transform, applies the attacker's sorting layer and
 * restores the scale recorded at first instantiation. AddUsedObject moves a finished shot under
 * ParentObject and queues it for that id.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore;
using Assets.Scripts.Core.Battle.BattleCore.Skills.Concretes;
using Assets.Scripts.Extensions;
using UnityEngine;

public class ShotSpawner : SingletonMonoBehaviour<ShotSpawner>
{
	public GameObject ParentObject;

	/// <summary>
	/// Inactive shot instances waiting for reuse, keyed by effect id.
	/// </summary>
	private readonly Dictionary<int, Queue<GameObject>> _usedObjectQueue = new Dictionary<int, Queue<GameObject>>();

	/// <summary>
	/// The local scale of the first instance created for each id, which Spawn applies to every
	/// later shot with that id.
	/// </summary>
	private readonly Dictionary<int, Vector3> _shotScale = new Dictionary<int, Vector3>();

	public GameObject Spawn(AttackMotion attackMotion, Transform shotTransform, AbstractCharacterController characterController, AbstractCharacterController targetCharacterController)
	{
		GameObject shotObject;
		if (_usedObjectQueue.ContainsKey(attackMotion.ShotEffectId) && _usedObjectQueue[attackMotion.ShotEffectId].Count > 0)
		{
			shotObject = _usedObjectQueue[attackMotion.ShotEffectId].Dequeue();
			shotObject.SetActive(true);
		}
		else
		{
			if (!BattleEffectLoader.Instance.TryGetEffectAsset(attackMotion.ShotEffectId, out var effectAsset))
			{
				return null;
			}
			shotObject = UnityEngine.Object.Instantiate(effectAsset, shotTransform.position, Quaternion.identity);
			if (!_shotScale.ContainsKey(attackMotion.ShotEffectId))
			{
				_shotScale.Add(attackMotion.ShotEffectId, shotObject.transform.localScale);
			}
		}
		// Parenting with worldPositionStays false keeps local values. The world position is then
		// set explicitly to the shot transform's position.
		shotObject.transform.SetParent(shotTransform, worldPositionStays: false);
		shotObject.transform.position = shotTransform.position;
		SpriteRenderer[] spriteRenderers = shotObject.GetComponentsInChildren<SpriteRenderer>();
		spriteRenderers.ForEach(delegate(SpriteRenderer x)
		{
			if (BattleManager.Instance.BattleSortingLayer.CanResetSortingLayer(x))
			{
				BattleManager.Instance.BattleSortingLayer.SetSortingLayerName(x, characterController.SortingLayerName.Value);
			}
		});
		// Gives reused objects the same starting scale as a fresh instance.
		shotObject.transform.localScale = _shotScale[attackMotion.ShotEffectId];
		return shotObject;
	}

	public void AddUsedObject(int shotEffectId, GameObject usedObject)
	{
		usedObject.transform.parent = ParentObject.transform;
		if (_usedObjectQueue.ContainsKey(shotEffectId))
		{
			_usedObjectQueue[shotEffectId].Enqueue(usedObject);
			return;
		}
		Queue<GameObject> queue = new Queue<GameObject>();
		queue.Enqueue(usedObject);
		_usedObjectQueue.Add(shotEffectId, queue);
	}

	/// <summary>
	/// Drops all queued references without destroying the queued objects.
	/// </summary>
	public void ResetQueue()
	{
		_usedObjectQueue.Clear();
	}

	/// <summary>
	/// Destroys the pooled instances for one id. The now-empty queue stays in the dictionary.
	/// </summary>
	public void DestoryEffect(int effectId)
	{
		if (!_usedObjectQueue.ContainsKey(effectId))
		{
			return;
		}
		while (_usedObjectQueue[effectId].Count > 0)
		{
			GameObject shotObject = _usedObjectQueue[effectId].Dequeue();
			UnityEngine.Object.Destroy(shotObject.gameObject);
		}
	}
}
