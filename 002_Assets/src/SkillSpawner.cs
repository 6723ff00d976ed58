/*
 * Pools particle effects wrapped in BattleParticleController. One shared queue holds trigger
 * effects made from TriggerEffectPrefab. A per-id queue holds skill effects and is shared by
 * SpawnExecutionSkillEffect and SpawnTriggerSkillEffect. Each spawn reuses or instantiates an
 * instance, places it under ParentObject at the given position, and registers callbacks through
 * SetEventAction. The first callback deactivates the instance and re-queues it, and the others
 * carry the battle-side actions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore.Skills.Concretes;
using Assets.Scripts.Extensions;
using UnityEngine;

public class SkillSpawner : SingletonMonoBehaviour<SkillSpawner>
{
	public GameObject TriggerEffectPrefab;

	public GameObject ParentObject;

	private readonly Queue<BattleParticleController> _usedTriggerEffectQueue = new Queue<BattleParticleController>();

	private readonly Dictionary<int, Queue<BattleParticleController>> _usedExecutionEffectQueue = new Dictionary<int, Queue<BattleParticleController>>();

	public void SpawnTriggerEffect(AbstractCharacterController characterController, AbstractSkillEffect[] skillEffects)
	{
		BattleParticleController battleParticleController;
		// A reused instance already has its BattleParticleController. A new one gets the component
		// added below.
		if (_usedTriggerEffectQueue.Count > 0)
		{
			battleParticleController = _usedTriggerEffectQueue.Dequeue();
			battleParticleController.gameObject.SetActive(value: true);
		}
		else
		{
			GameObject effectObject = UnityEngine.Object.Instantiate(TriggerEffectPrefab);
			battleParticleController = effectObject.AddComponent<BattleParticleController>();
		}
		battleParticleController.transform.SetParent(ParentObject.transform);
		battleParticleController.transform.position = characterController.transform.parent.position;
		Action fireEvent = delegate
		{
			battleParticleController.gameObject.SetActive(value: false);
			AddUsedTriggerEffect(battleParticleController);
		};
		// Runs each effect's SpawnEffectAction where one is set, then calls
		// InitializeCastTurn(false) on the caster's skill.
		Action fireAction = delegate
		{
			skillEffects.ForEach(delegate(AbstractSkillEffect x)
			{
				if (x.SpawnEffectAction != null)
				{
					x.SpawnEffectAction();
				}
			});
			characterController.Skill.InitializeCastTurn(false);
		};
		battleParticleController.SetEventAction(fireEvent, null, null, fireAction);
	}

	public BattleParticleController SpawnExecutionSkillEffect(int effectId, AbstractCharacterController trigger, AbstractCharacterController target, AbstractSkillEffect skillEffect)
	{
		return SpawnExecutionSkillEffect(effectId, trigger, target, target.transform.parent.position, skillEffect);
	}

	public BattleParticleController SpawnExecutionSkillEffect(int effectId, AbstractCharacterController trigger, AbstractCharacterController target, Vector3 position, AbstractSkillEffect skillEffect)
	{
		BattleParticleController battleParticleController;
		// Because this queue is shared with SpawnTriggerSkillEffect, an instance released by
		// either method can be reused by the other for the same id.
		if (_usedExecutionEffectQueue.ContainsKey(effectId) && _usedExecutionEffectQueue[effectId].Count > 0)
		{
			battleParticleController = _usedExecutionEffectQueue[effectId].Dequeue();
			battleParticleController.gameObject.SetActive(value: true);
		}
		else
		{
			if (!BattleEffectLoader.Instance.TryGetEffectAsset(effectId, out var effectAsset))
			{
				return null;
			}
			GameObject effectObject = UnityEngine.Object.Instantiate(effectAsset, position, Quaternion.identity);
			battleParticleController = effectObject.AddComponent<BattleParticleController>();
		}
		battleParticleController.transform.SetParent(ParentObject.transform);
		battleParticleController.transform.position = position;
		// The closure captures effectId, so the instance goes back into the queue it belongs to.
		Action fireEvent = delegate
		{
			battleParticleController.gameObject.SetActive(value: false);
			AddUsedSkillEffect(effectId, battleParticleController);
		};
		Action fireAction = delegate
		{
			if (skillEffect.SkillExecuteActions != null && skillEffect.SkillExecuteActions.Any())
			{
				skillEffect.SkillExecuteActions.ForEach(delegate(UnityEngine.Events.UnityAction x)
				{
					x();
				});
			}
			// The Unity bool conversion skips OnSkillEnd when trigger is null or has been
			// destroyed.
			if ((bool)trigger)
			{
				trigger.Skill.OnSkillEnd(target.Character.DeckPosition);
			}
		};
		// Does the same as fireAction, but first plays the skill sound. A SoundEffectId of zero or
		// less plays nothing.
		Action affectAction = delegate
		{
			if (skillEffect.SkillMaster.SoundEffectId > 0)
			{
				BattleSoundEffectManager.Instance.PlaySkillSe(skillEffect.SkillMaster.SoundEffectId);
			}
			if (skillEffect.SkillExecuteActions != null && skillEffect.SkillExecuteActions.Any())
			{
				skillEffect.SkillExecuteActions.ForEach(delegate(UnityEngine.Events.UnityAction x)
				{
					x();
				});
			}
			if ((bool)trigger)
			{
				trigger.Skill.OnSkillEnd(target.Character.DeckPosition);
			}
		};
		// fireAction is passed as the second argument and affectAction as the fourth.
		battleParticleController.SetEventAction(fireEvent, fireAction, null, affectAction);
		return battleParticleController;
	}

	public BattleParticleController SpawnTriggerSkillEffect(int effectId, AbstractCharacterController target)
	{
		return SpawnTriggerSkillEffect(effectId, target.transform.parent.position);
	}

	/// <summary>
	/// The optional fireAction is passed to SetEventAction as is. With null, only the pooling
	/// callback is registered.
	/// </summary>
	public BattleParticleController SpawnTriggerSkillEffect(int effectId, Vector3 position, Action fireAction = null)
	{
		BattleParticleController battleParticleController;
		if (_usedExecutionEffectQueue.ContainsKey(effectId) && _usedExecutionEffectQueue[effectId].Count > 0)
		{
			battleParticleController = _usedExecutionEffectQueue[effectId].Dequeue();
			battleParticleController.gameObject.SetActive(value: true);
		}
		else
		{
			if (!BattleEffectLoader.Instance.TryGetEffectAsset(effectId, out var effectAsset))
			{
				return null;
			}
			GameObject effectObject = UnityEngine.Object.Instantiate(effectAsset, position, Quaternion.identity);
			battleParticleController = effectObject.AddComponent<BattleParticleController>();
		}
		battleParticleController.transform.SetParent(ParentObject.transform);
		battleParticleController.transform.position = position;
		Action fireEvent = delegate
		{
			battleParticleController.gameObject.SetActive(value: false);
			AddUsedSkillEffect(effectId, battleParticleController);
		};
		battleParticleController.SetEventAction(fireEvent, null, null, fireAction);
		return battleParticleController;
	}

	public void AddUsedTriggerEffect(BattleParticleController controller)
	{
		_usedTriggerEffectQueue.Enqueue(controller);
	}

	public void AddUsedSkillEffect(int effectId, BattleParticleController controller)
	{
		if (_usedExecutionEffectQueue.ContainsKey(effectId))
		{
			_usedExecutionEffectQueue[effectId].Enqueue(controller);
			return;
		}
		Queue<BattleParticleController> queue = new Queue<BattleParticleController>();
		queue.Enqueue(controller);
		_usedExecutionEffectQueue.Add(effectId, queue);
	}

	/// <summary>
	/// Clears the per-id skill effect queue by destroying its pooled instances. The shared
	/// trigger-effect queue is left untouched.
	/// </summary>
	public void DestroyTriggerEffect(int effectId)
	{
		if (!_usedExecutionEffectQueue.ContainsKey(effectId))
		{
			return;
		}
		while (_usedExecutionEffectQueue[effectId].Count > 0)
		{
			BattleParticleController battleParticleController = _usedExecutionEffectQueue[effectId].Dequeue();
			UnityEngine.Object.Destroy(battleParticleController.gameObject);
		}
	}
}
