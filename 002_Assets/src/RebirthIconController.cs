/*
 * Controls a popup panel placed above a screen position, with CanvasGroup fade-in and fade-out
 * coroutines wrapped as UniRx observables. SetTransform raises the panel by a scaled offset and
 * moves its pointer triangle to the target x. Show and Hide ramp the alpha linearly over
 * AnimationSpeed seconds, and DisposeAndNew resets the shared CompositeDisposable.
 */
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.EasingFunctions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.Quest;
using System;
using System.Collections;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 餌アイコンパネルコントローラ
/// </summary>
public class RebirthIconController : MonoBehaviour
{
	/// <summary>
	/// アニメーションスピード
	/// </summary>
	private const float AnimationSpeed = 0.2f;

	/// <summary>
	/// 表示座標
	/// </summary>
	private const float DisplayPositionY = 300;

	/// <summary>
	/// ラック表示オブジェクトの配列
	/// </summary>
	public GameObject[] LuckObject = new GameObject[5];

	/// <summary>
	/// ラック表示テキストの配列
	/// </summary>
	public Text[] LuckText = new Text[5];

	/// <summary>
	/// 現在表示しているかどうか
	/// </summary>
	bool _isShowing = false;

	/// <summary>
	/// 現在表示しているGameObject
	/// </summary>
	public GameObject CurrentGameObject;

	/// <summary>
	/// キャラアイコン用パネル
	/// </summary>
	public GameObject CharacterIconPanel;

	public GameObject CharacterIconPrefab;

	/// <summary>
	/// キャンバスグループ
	/// </summary>
	public CanvasGroup CurrentCanvasGroup;

	/// <summary>
	/// 三角座標
	/// </summary>
	public Transform TriangleTransform;

	/// <summary>
	/// 表示座標
	/// </summary>
	public Vector2 CurrenTransform { get; set; }

	/// <summary>
	/// 餌キャラクター
	/// </summary>
	public QuestRebirthMaterialDto[] MaterialCharacters { get; set; }

	/// <summary>
	/// 装備しているキャラクター
	/// </summary>
	public UserEquipCharacterDto[] EquipCharacterDtos { get; set; }

	// 画面の表示位置を設定する
	private void SetTransform()
	{
		var position = CurrentCanvasGroup.transform.position;
		// The offset scales with this object's local y scale: at scale 0.5, the panel sits 150
		// units above CurrenTransform.y.
		position.y = CurrenTransform.y + DisplayPositionY * gameObject.transform.localScale.y;
		CurrentCanvasGroup.transform.position = position;

		var pos = TriangleTransform.position;
		pos.x = CurrenTransform.x;
		TriangleTransform.position = pos;
	}
	
	/// <summary>
	/// Show.
	/// </summary>
	private IObservable<Unit> ShowAsync()
	{
		// FromCoroutine supplies the observer and the cancellation token, so disposing the
		// subscription stops the fade.
		return Observable.FromCoroutine<Unit>(Show);
	}
		
		
	/// <summary>
	/// Show.
	/// </summary>
	private IEnumerator Show(IObserver<Unit> observer, CancellationToken cancel)
	{
		CurrentGameObject.SetActive(true);
		var function = EasingFunctionFactory.Create (EaseType.Linear);
		var startTime = Time.time;
		var currentTime = Time.time;
		while (currentTime < startTime + AnimationSpeed) {
				
			// A cancelled fade exits without completing the observer and leaves alpha at its last
			// partial value.
			if (cancel.IsCancellationRequested) {
				yield break;
			}

			// Time advances by deltaTime each frame; for example, 0.05s into 0.2s gives an alpha
			// of 0.25.
			var percentage = (currentTime - startTime) / AnimationSpeed;
			var alpha = function.Calculate (0.0f, 1.0f, percentage);
			CurrentCanvasGroup.alpha = alpha;

			currentTime += Time.deltaTime;
			yield return null;
		}
		// Alpha is set explicitly here because the loop ends before percentage reaches 1.
		CurrentCanvasGroup.alpha = 1.0f;
		observer.OnNext(Unit.Default);
		observer.OnCompleted();
	}	
		
	/// <summary>
	/// Hide.
	/// </summary>
	private IObservable<Unit> HideAsync()
	{
		return Observable.FromCoroutine<Unit>(Hide);
	}
		
	/// <summary>
	/// Hide.
	/// </summary>
	private IEnumerator Hide(IObserver<Unit> observer, CancellationToken cancel)
	{
		var function = EasingFunctionFactory.Create (EaseType.Linear);
		var startTime = Time.time;
		var currentTime = Time.time;
		while (currentTime < startTime + AnimationSpeed) {
				
			if (cancel.IsCancellationRequested) {
				yield break;
			}

			var percentage = (currentTime - startTime) / AnimationSpeed;
			var alpha = function.Calculate (1.0f, 0.0f, percentage);
			CurrentCanvasGroup.alpha = alpha;

			currentTime += Time.deltaTime;
			yield return null;
		}
		CurrentCanvasGroup.alpha = 0.0f;
		// The object is deactivated only after the fade finishes, and only on the uncancelled
		// path.
		CurrentGameObject.SetActive(false);
		observer.OnNext(Unit.Default);
		observer.OnCompleted();
	}

	/// <summary>
	/// Rxイベントを解除して新規作成
	/// </summary>
	private void DisposeAndNew()
	{
		// An empty container is kept as is. Otherwise it is disposed and replaced, since a
		// disposed CompositeDisposable immediately disposes anything added to it later.
		if (_disposable.Count == 0) {
			return;
		}
		_disposable.Dispose();
		_disposable = new CompositeDisposable();
	}

	private CompositeDisposable _disposable = new CompositeDisposable();

	/// <summary>
	/// 特別視するキャラ 
	/// </summary>
	private readonly System.Collections.Generic.List<CharacterIconController> _characterIconController =
		new System.Collections.Generic.List<CharacterIconController>();
}
