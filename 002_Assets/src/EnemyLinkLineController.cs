/*
 * Draws a two-point line from one character to another for a stage gimmick link. OnShow runs
 * Initialize, then grows the line's tip from the start point to the end point over
 * ShowAnimationTime. While both characters are alive, Update cycles the line's material through
 * the spawner's shared array. OnHide fades the line out, deactivates it and returns it to
 * StageGimmickSpawner's pool. All four properties must be set before OnShow starts, because
 * Initialize and OnShow read them straight away.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.EasingFunctions;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using UniRx;
using UnityEngine;

public class EnemyLinkLineController : MonoBehaviour
{
	/// <summary>
	/// The material advances only after this many frames have passed since the last change. For
	/// example, a change on frame 10 allows the next one on frame 13.
	/// </summary>
	private const int ChangeMaterialFrameCount = 3;

	private const float ShowAnimationTime = 0.15f;

	private const float HideAnimationTime = 0.2f;

	private const float LineWidth = 2f;

	private int _lastFrameCount;

	private int _materialIndex;

	/// <summary>
	/// Line colour for each effect type. A type missing from this table throws KeyNotFoundException
	/// in Initialize and in OnHide.
	/// </summary>
	private readonly Dictionary<BattleConstBase.StageGimmickEffectType, Color32> _lineColors = new Dictionary<BattleConstBase.StageGimmickEffectType, Color32>
	{
		{
			BattleConstBase.StageGimmickEffectType.ダメージ無し,
			new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue)
		},
		{
			BattleConstBase.StageGimmickEffectType.AttackDefenseバフ,
			new Color32(180, 0, byte.MaxValue, byte.MaxValue)
		},
		{
			BattleConstBase.StageGimmickEffectType.BurstAttackバフ,
			ClientConst.CommonYellowColor32
		}
	};

	private readonly Vector3 _startPositionOffset = new Vector3(0f, 0.5f);

	/// <summary>
	/// The offset is chosen by the start character's deck position, not the end character's, and is
	/// added to the end character's parent position.
	/// </summary>
	private readonly Dictionary<DeckPosition, Vector3> _endPositionOffset = new Dictionary<DeckPosition, Vector3>
	{
		{
			DeckPosition.Position1,
			new Vector3(-0.2f, 0.81f)
		},
		{
			DeckPosition.Position2,
			new Vector3(0.3f, 0.8f)
		},
		{
			DeckPosition.Position3,
			new Vector3(0f, 0.47f)
		},
		{
			DeckPosition.Position4,
			new Vector3(-0.2f, 0.5f)
		},
		{
			DeckPosition.Position5,
			new Vector3(0f, 0.5f)
		}
	};

	public LineRenderer SelfLineRenderer { get; set; }

	public AbstractCharacterController StartCharacterController { get; set; }

	public AbstractCharacterController EndCharacterController { get; set; }

	public BattleConstBase.StageGimmickEffectType GimmickEffectType { get; set; }

	/// <summary>
	/// Runs again on every OnShow, so a pooled line that OnHide faded to alpha 0 and cut to zero
	/// vertices gets its colour and its two vertices back.
	/// </summary>
	private void Initialize()
	{
		if (BattleManager.Instance.BattleSortingLayer.CanResetSortingLayer(SelfLineRenderer))
		{
			// Uses the layer of whichever character has the higher BasePosition.y. On a tie the
			// end character's layer is used.
			string nameSortingLayer = ((!(StartCharacterController.BasePosition.y > EndCharacterController.BasePosition.y)) ? EndCharacterController.SortingLayerName.Value : StartCharacterController.SortingLayerName.Value);
			BattleManager.Instance.BattleSortingLayer.SetSortingLayerName(SelfLineRenderer, nameSortingLayer);
		}
		// Copies the start character's layer onto this object and all of its descendants.
		// TakeUntilDisable ends the subscription when the component is disabled, so each reuse
		// subscribes only once.
		StartCharacterController.Layer.TakeUntilDisable(this).Subscribe(delegate(int layer)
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
		SelfLineRenderer.sortingOrder = 102;
		SelfLineRenderer.SetWidth(LineWidth, LineWidth);
		SelfLineRenderer.SetColors(_lineColors[GimmickEffectType], _lineColors[GimmickEffectType]);
		// Vertex 0 is the fixed start point and vertex 1 is the moving tip.
		SelfLineRenderer.SetVertexCount(2);
		// Resets the frame baseline, so the first material swap comes ChangeMaterialFrameCount
		// frames after showing.
		_lastFrameCount = Time.frameCount;
	}

	private void Update()
	{
		try
		{
			if (!(StartCharacterController == null) && !(EndCharacterController == null) && !(SelfLineRenderer == null))
			{
				// Setting zero vertices hides the line, but the object stays active and in use
				// until OnHide returns it to the pool.
				if (!StartCharacterController.Character.IsAlive.Value || !EndCharacterController.Character.IsAlive.Value)
				{
					SelfLineRenderer.SetVertexCount(0);
				}
				else
				{
					SetMaterial();
				}
			}
		}
		catch (Exception)
		{
		}
	}

	private void SetMaterial()
	{
		// Skips the swap if too few frames have passed or if the spawner has no material array.
		if (Time.frameCount - _lastFrameCount < ChangeMaterialFrameCount || SingletonMonoBehaviour<StageGimmickSpawner>.Instance.LinkLineMaterials == null)
		{
			return;
		}
		_materialIndex++;
		// Wraps the index. With four materials it runs 1, 2, 3, 0, 1 and so on.
		if (_materialIndex >= SingletonMonoBehaviour<StageGimmickSpawner>.Instance.LinkLineMaterials.Length)
		{
			_materialIndex = 0;
		}
		_lastFrameCount = Time.frameCount;
		SelfLineRenderer.material = SingletonMonoBehaviour<StageGimmickSpawner>.Instance.LinkLineMaterials[_materialIndex];
	}

	public IEnumerator OnShow()
	{
		Initialize();
		Vector3 startPosition;
		Vector3 endPosition;
		// In this mode the start point gets no offset and the end point is lowered by a further
		// 0.9.
		if (SingletonMonoBehaviour<BattleDataHolder>.Instance.IsGvGFirst)
		{
			startPosition = StartCharacterController.transform.parent.position;
			endPosition = EndCharacterController.transform.parent.position + _endPositionOffset[StartCharacterController.Character.DeckPosition] + new Vector3(0f, -0.9f);
		}
		else
		{
			startPosition = StartCharacterController.transform.parent.position + _startPositionOffset;
			endPosition = EndCharacterController.transform.parent.position + _endPositionOffset[StartCharacterController.Character.DeckPosition];
		}
		float startTime = Time.time;
		float currentTime = Time.time;
		IEasingFunction ease = EasingFunctionFactory.Create(EaseType.Linear);
		float distance = Vector3.Distance(startPosition, endPosition);
		SelfLineRenderer.SetPosition(0, startPosition);
		// Time is advanced by deltaTime each frame. With a steady 0.05 s, percentage goes 0, 0.33,
		// 0.67 and the loop then ends.
		while (currentTime < startTime + ShowAnimationTime)
		{
			float percentage = (currentTime - startTime) / ShowAnimationTime;
			float currentDistance = ease.Calculate(0f, distance, percentage);
			// With linear easing the tip sits at distance × percentage along the start-to-end
			// direction.
			Vector3 position = currentDistance * (endPosition - startPosition).normalized + startPosition;
			SelfLineRenderer.SetPosition(1, position);
			currentTime += Time.deltaTime;
			yield return null;
		}
		// Snaps the tip to the exact endpoint, because the last loop frame stops short of it.
		SelfLineRenderer.SetPosition(1, endPosition);
	}

	public IEnumerator OnHide()
	{
		// Restores full opacity first, then waits one frame before fading.
		SelfLineRenderer.SetColors(_lineColors[GimmickEffectType], _lineColors[GimmickEffectType]);
		yield return null;
		float startTime = Time.time;
		float currentTime = Time.time;
		IEasingFunction ease = EasingFunctionFactory.Create(EaseType.EaseOutQuad);
		while (currentTime < startTime + HideAnimationTime)
		{
			float percentage = (currentTime - startTime) / HideAnimationTime;
			// EaseOutQuad takes alpha from 1 to 0, dropping fastest at the start.
			float alpha = ease.Calculate(1f, 0f, percentage);
			SelfLineRenderer.SetColors(new Color(_lineColors[GimmickEffectType].r / 255f, _lineColors[GimmickEffectType].g / 255f, _lineColors[GimmickEffectType].b / 255f, alpha), new Color(_lineColors[GimmickEffectType].r / 255f, _lineColors[GimmickEffectType].g / 255f, _lineColors[GimmickEffectType].b / 255f, alpha));
			currentTime += Time.deltaTime;
			yield return null;
		}
		// After forcing alpha to 0 and clearing the vertices, the line is deactivated and queued
		// for reuse by the spawner.
		SelfLineRenderer.SetColors(new Color32(_lineColors[GimmickEffectType].r, _lineColors[GimmickEffectType].g, _lineColors[GimmickEffectType].b, 0), new Color32(_lineColors[GimmickEffectType].r, _lineColors[GimmickEffectType].g, _lineColors[GimmickEffectType].b, 0));
		SelfLineRenderer.SetVertexCount(0);
		base.gameObject.SetActive(value: false);
		SingletonMonoBehaviour<StageGimmickSpawner>.Instance.AddUsedEnemyLinkLine(this);
	}
}
