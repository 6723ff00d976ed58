/*
 * Plays the result screen for a fusion or a plus upgrade on a character. A caller first runs
 * SetFusion or SetPlus; both go through Prepare, which clears the skip flags, hides the buttons
 * and level badges, shows one material slot per material and loads the base character's full image
 * from an asset bundle. The public On methods play one sound each by index into AudioSources, and
 * OnAppearMaterials also arms a one-tap skip outside the tutorial. A skip jumps the panels to
 * their result state and ends in OnFinishedFusionAnimation, which shows the buttons and disposes
 * the skip subscription. ShowStatus and TextEffect are coroutine-backed observables that animate
 * the detail panel and the level text over fixed times.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.Common;
using Burst.Shared.Dto.User;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Character;
using Assets.Scripts.Core.EasingFunctions;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

public partial class FusionEffectPrefabController : MonoBehaviour
{
	/// <summary>
	/// Owns the tap-to-skip subscription; OnFinishedFusionAnimation disposes it, so a tap after the
	/// result is shown does nothing.
	/// </summary>
	private readonly CompositeDisposable _disposable = new CompositeDisposable();

	[SerializeField] 
	public Image BaseCharacterImage;
	[SerializeField] 
	public FusionMaterialPrefabController[] FusionMaterialPrefabControllers;
	[SerializeField] 
	public Animator Animator;
	[SerializeField] 
	public Text TitleLabel;
	[SerializeField] 
	public RectTransform DetailPanelRectTransform;
	[SerializeField] 
	public CanvasGroup DetailPanelCanvasGroup;
	[SerializeField] 
	public Text LevelTextEffect;
	[SerializeField] 
	public CanvasGroup LevelTextEffectCanvasGroup;
	[SerializeField] 
	public RectTransform LevelTextEffectRectTransform;

	[SerializeField] 
	public Button Button;
	[SerializeField] 
	public CanvasGroup ButtonCanvasGroup;
	[SerializeField] 
	public Button ContinueButton;

	[SerializeField] 
	public GameObject LevelUp;
	[SerializeField] 
	public GameObject PlusUp;
	[SerializeField] 
	public GameObject ShockWave;

	[SerializeField] 
	public ExpSliderController ExpSliderController;
	[SerializeField] 
	public FusionEffectStatusFusionController StatusFusionController;
	[SerializeField] 
	public FusionEffectStatusPlusController StatusPlusController;

	[SerializeField] 
	public AudioSource[] AudioSources;
	/// <summary>
	/// Maps each sound effect to its index in AudioSources, so the inspector array needs at least
	/// five sources in this order or Play throws.
	/// </summary>
	static readonly Dictionary<AnimationSE, int> AnimationSEs = new Dictionary<AnimationSE, int>
	{
		{AnimationSE.強化進化素材出現, 0},
		{AnimationSE.強化素材投入時, 1},
		{AnimationSE.強化素材投入後の発光時, 2},
		{AnimationSE.強化レベルアッププラスアップ, 3},
		{AnimationSE.最後にキラーン, 4}
	};
	/// <summary>
	/// Exp snapshots are set only by SetFusion; the skip handler reads _afterExp only on the Fusion
	/// branch.
	/// </summary>
	private ExpDto _beforeExp;
	private ExpDto _afterExp;
	private UserEquipCharacterDto _beforeCharacter;
	private UserEquipCharacterDto _afterCharacter;
	private Dictionary<int, UserEquipCharacterDto> _dicStatus;
	/// <summary>
	/// Captured in Start; TextEffect grows the level text from this height up to EndHeight.
	/// </summary>
	private float _defaultLevelTextEffectHeight;
	/// <summary>
	/// Remembers the loaded bundle so Prepare and OnDestroy can unload it.
	/// </summary>
	private AssetBundleStruct _assetBundleStruct;
	private bool _skipedAnimation;
	private bool _skipedStatusAnimation;

	enum AnimationType
	{
		Fusion,
		Plus
	}
	/// <summary>
	/// Set by SetFusion or SetPlus; picks which result the skip handler shows.
	/// </summary>
	private AnimationType _animationType;

	/// <summary>
	/// Durations are in seconds: the detail panel slides in over 1 s and the level text pops over
	/// 0.5 s while its font grows from 58 to 86.
	/// </summary>
	private const float AnimationSpeedShowStatus = 1f;
	private const float AnimationSpeedTextEffect = 0.5f;
	private const float StartFontSize = 58f;
	private const float EndFontSize = 86f;
	private const float EndHeight = 120f;

	private const string TargetFunctionName = "OnFinishedEffect";
	
	private void Start()
	{
		// Clears scene history and turns off the back key while this screen is up.
		GlobalSceneHistory.Reset();
		SingletonMonoBehaviour<GlobalSceneHistory>.Instance.BackKeyEnabled = false;
		// Must run before any TextEffect, which starts from this height.
		_defaultLevelTextEffectHeight = LevelTextEffectRectTransform.sizeDelta.y;

		// チュートリアル通信形態分岐処理
		if (SingletonMonoBehaviour<GlobalObject>.Instance.IsTutorial)
		{
			// With ignoreParentGroups the button's CanvasGroup no longer inherits alpha or
			// interactable from parent groups.
			ButtonCanvasGroup.ignoreParentGroups = true;
		}
	}
	
	private void OnFinishedFusionAnimation()
	{
		// Writes the final stat gains, then shows the close button; the continue button appears
		// only outside the tutorial and while fusion parameters are not yet at max.
		StatusFusionController.SetFinish(_beforeCharacter, _afterCharacter);
		Button.gameObject.SetActive(true);
		// チュートリアル通信形態分岐処理
		if (SingletonMonoBehaviour<GlobalObject>.Instance.IsTutorial == false
			&& CharacterUtil.IsMaxFusionParameters(_afterCharacter) == false)
		{
			ContinueButton.gameObject.SetActive(true);	
		}
		
		// The guard lets this run more than once; a second call skips the dispose.
		if (_disposable != null && _disposable.IsDisposed == false) 
			_disposable.Dispose();
	}

	private IObservable<Unit> ShowStatusAsync()
	{
		// FromCoroutine hands the coroutine an observer and a cancellation token, so disposing the
		// subscription cancels the animation.
		return Observable.FromCoroutine<Unit>(ShowStatus);
	}

	private IEnumerator ShowStatus(IObserver<Unit> observer, CancellationToken cancel)
	{
		var function = EasingFunctionFactory.Create(EaseType.EaseInQuint);

		var startTime = Time.time;
		var currentTime = Time.time;
		
		// Time advances through its own deltaTime sum, so the loop ends after about 1 s of frames.
		while (currentTime < startTime + AnimationSpeedShowStatus)
		{
			// Unity's bool conversion is false once the object is destroyed, so the coroutine
			// stops quietly if the screen goes away.
			if (!(bool) DetailPanelRectTransform) 
				yield break;

			if (cancel.IsCancellationRequested)
			{
				// A cancel snaps the panel to its end state instead of leaving it half-moved.
				MoveDetailPanelToFinishedPosition();
				yield break;
			}
			
			// For example 0.25 s in gives percentage 0.25; x eases from the panel's current x
			// toward 0 and alpha from 0 toward 1.
			var percentage = (currentTime - startTime) / AnimationSpeedShowStatus;
			var x = function.Calculate(DetailPanelRectTransform.anchoredPosition.x, 0f, percentage);
			var alpha = function.Calculate (0f, 1f, percentage);
			DetailPanelRectTransform.anchoredPosition = new Vector3(x,	DetailPanelRectTransform.anchoredPosition.y);
			DetailPanelCanvasGroup.alpha = alpha;

			currentTime += Time.deltaTime;
			yield return null;
		}

		if (!(bool) DetailPanelRectTransform)
			yield break;

		if (cancel.IsCancellationRequested)
		{
			MoveDetailPanelToFinishedPosition();
			yield break;
		}

		// The last frame ends with percentage below 1, so this sets the exact end position and
		// full alpha.
		MoveDetailPanelToFinishedPosition();
		
		// Emits only after a full, uncancelled run.
		observer.OnNext(Unit.Default);
		observer.OnCompleted();
	}

	private void MoveDetailPanelToFinishedPosition()
	{
		DetailPanelRectTransform.anchoredPosition = new Vector3(0f, DetailPanelRectTransform.anchoredPosition.y);
		DetailPanelCanvasGroup.alpha = 1f;
	}

	private IObservable<Unit> TextEffectAsync()
	{
		return Observable.FromCoroutine<Unit>(TextEffect);
	}

	private IEnumerator TextEffect(IObserver<Unit> observer, CancellationToken cancel)
	{
		// Linear easing over 0.5 s: at 0.25 s percentage is 0.5, giving font size 72, alpha 0.5
		// and a height halfway between the start height and 120.
		var function = EasingFunctionFactory.Create(EaseType.Linear);

		var startTime = Time.time;
		var currentTime = Time.time;

		while (currentTime < startTime + AnimationSpeedTextEffect)
		{
			// Unlike ShowStatus, a cancel here leaves the text at its current size and alpha.
			if (cancel.IsCancellationRequested)
				yield break;
			
			var percentage = (currentTime - startTime) / AnimationSpeedTextEffect;
			var height = function.Calculate(_defaultLevelTextEffectHeight, EndHeight, percentage);
			var alpha = function.Calculate (1f, 0f, percentage);
			var fontSize = function.Calculate(StartFontSize, EndFontSize, percentage);

			// The cast drops the fraction, so 72.9 becomes 72.
			LevelTextEffect.fontSize = (int)fontSize;
			LevelTextEffectCanvasGroup.alpha = alpha;
			LevelTextEffectRectTransform.sizeDelta = new Vector2(LevelTextEffectRectTransform.sizeDelta.x, height);

			currentTime += Time.deltaTime;
			yield return null;
		}

		if (cancel.IsCancellationRequested)
			yield break;
		
		// Sets the exact end state the loop never quite reaches: largest font, full height, fully
		// faded.
		LevelTextEffect.fontSize = (int)EndFontSize;
		LevelTextEffectRectTransform.sizeDelta = new Vector2(LevelTextEffectRectTransform.sizeDelta.x, EndHeight);
		LevelTextEffectCanvasGroup.alpha = 0f;
		
		observer.OnNext(Unit.Default);
		observer.OnCompleted();
	}
	public void OnAppearMaterials()
	{
		// Plays the first sound; the skip is armed only here, so taps before the materials appear
		// are not caught.
		AudioSources[AnimationSEs[AnimationSE.強化進化素材出現]].Play();
		// チュートリアル通信形態分岐処理
		if (!SingletonMonoBehaviour<GlobalObject>.Instance.IsTutorial)
		{
			AttachSkipEvent();
		}
	}

	public void OnThrowMaterials()
	{
		AudioSources[AnimationSEs[AnimationSE.強化素材投入時]].Play();
	}

	public void OnIllumineCharacter()
	{
		AudioSources[AnimationSEs[AnimationSE.強化素材投入後の発光時]].Play();
	}

	public void OnFinishedEffect()
	{
		AudioSources[AnimationSEs[AnimationSE.最後にキラーン]].Play();
	}

	/// <summary>
	/// 強化合成の演出を準備する
	/// </summary>
	public void SetFusion(UserEquipCharacterDto before, ExpDto beforeExp, UserEquipCharacterDto after, ExpDto afterExp,
		UserEquipCharacterDto[] materials, Dictionary<int, UserEquipCharacterDto> afterStatuses)
	{
		// Fusion mode: stores exp and statuses for the skip handler, then shows the fusion panel
		// and fills it with the before values.
		_animationType = AnimationType.Fusion;
		_beforeExp = beforeExp;
		_afterExp = afterExp;
		_dicStatus = afterStatuses;
		// Reads materials.Length, so materials must not be null.
		Prepare(before, after, materials.Length);

		StatusFusionController.FusionPanel.SetActive(true);
		StatusPlusController.PlusPanel.SetActive(false);
		StatusFusionController.Initialize(before, after);
		// The slider starts at the before exp; the last argument marks the character as already at
		// max level.
		ExpSliderController.SetData(beforeExp.Exp, beforeExp.NeedTotalExp, beforeExp.Level, before.Level == before.MaxLevel);
	}

	/// <summary>
	/// プラス強化の演出を準備する
	/// </summary>
	public void SetPlus(UserEquipCharacterDto before, UserEquipCharacterDto after, UserEquipPlusItemDto[] plusItems)
	{
		// Plus mode has no exp slider; only the plus panel is shown.
		_animationType = AnimationType.Plus;
		Prepare(before, after, plusItems.Length);

		StatusFusionController.FusionPanel.SetActive(false);
		StatusPlusController.PlusPanel.SetActive(true);
		StatusPlusController.Initialize(before, after);
	}

	/// <summary>
	/// 両方の演出で共通の準備。素材の数だけ素材枠を出す
	/// </summary>
	private void Prepare(UserEquipCharacterDto before, UserEquipCharacterDto after, int materialCount)
	{
		_beforeCharacter = before;
		_afterCharacter = after;
		// Both skip flags reset on each preparation.
		_skipedAnimation = false;
		_skipedStatusAnimation = false;

		Button.gameObject.SetActive(false);
		ContinueButton.gameObject.SetActive(false);
		LevelUp.SetActive(false);
		PlusUp.SetActive(false);
		DetailPanelCanvasGroup.alpha = 0f;
		// Slots from materialCount on are hidden; materials beyond the slot count get no slot.
		for (var i = 0; i < FusionMaterialPrefabControllers.Length; i++)
		{
			FusionMaterialPrefabControllers[i].gameObject.SetActive(i < materialCount);
		}

		// Releases the bundle from an earlier Prepare before loading a new one into
		// _assetBundleStruct.
		AssetBundleManager.UnloadAssetBundle(_assetBundleStruct.AssetBundlePath);
		// Load errors are swallowed and the image stays as it was; AddTo(this) ends the load if
		// this GameObject is destroyed first.
		CharacterAssetBundle.GetFullObservable(before.CharacterMasterDto.Id, out _assetBundleStruct)
			.Subscribe(sprite => BaseCharacterImage.SetCharacterFullImage(sprite), ex => { })
			.AddTo(this);
	}

	/// <summary>
	/// 画面のタップで演出を飛ばし、結果を表示する
	/// </summary>
	private void AttachSkipEvent()
	{
		// First() takes only the first tap on this object, so the skip runs at most once.
		gameObject.OnPointerClickAsObservable()
			.First()
			.Subscribe(_ =>
			{
				_skipedAnimation = true;
				_skipedStatusAnimation = true;
				MoveDetailPanelToFinishedPosition();
				if (_animationType == AnimationType.Fusion)
				{
					// Jumps the slider to the after exp and shows LevelUp only if the level went
					// up.
					ExpSliderController.SetData(_afterExp.Exp, _afterExp.NeedTotalExp, _afterExp.Level, _afterCharacter.Level == _afterCharacter.MaxLevel);
					LevelUp.SetActive(_afterCharacter.Level > _beforeCharacter.Level);
				}
				else
				{
					// Plus mode always shows its badge on skip.
					PlusUp.SetActive(true);
				}
				// The skip ends in the same finish step, which also disposes this subscription.
				OnFinishedFusionAnimation();
			})
			.AddTo(_disposable);
	}

	private void OnDestroy()
	{
		// Frees the character bundle when the screen is destroyed.
		AssetBundleManager.UnloadAssetBundle(_assetBundleStruct.AssetBundlePath);
	}
}
