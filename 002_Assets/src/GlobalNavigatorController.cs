/*
 * Drives a persistent navigation overlay: header and footer with player stats, animated title and
 * subtitle panels, a back button, a loading overlay and scene transitions. LoadScene starts
 * LoadLevelAsync, which holds scene activation, shows the loading overlay and blocks input until
 * the new scene is active. Unity then calls OnLevelWasLoaded, which reads the new scene's
 * GlobalNavigatorSettings and hides the tagged canvases. If auto display is on, ShowScene then
 * animates the title and fades those canvases in. SwitchPanel swaps panels inside a scene using
 * the same title and fade steps. The show flags, the loading state and SubscribedBackButtonAction
 * are shared across these paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Extensions;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;
using Assets.Scripts.Core.EasingFunctions;
using System.Collections;

/// <summary>
/// Single instance reached through the SingletonMonoBehaviour base; Start keeps it alive across
/// scene loads.
/// </summary>
public class GlobalNavigatorController : SingletonMonoBehaviour<GlobalNavigatorController>
{
	private bool _showHeader = true;
    private bool _showFooter = true;
	/// <summary>
	/// Set from the text passed to SetTitle; SetHeaderFooterActive applies it to the title panel.
	/// </summary>
	private bool _showTitle;
	/// <summary>
	/// Set by SetTitle and SetSubTitle; it also decides whether the subtitle drops and whether its
	/// text is written.
	/// </summary>
	private bool _showSubTitle;
    /// <summary>
    /// Copied from the scene settings on each load; when false, ShowScene must be started by other
    /// code.
    /// </summary>
    private bool _autoDisplay = true;
    /// <summary>
    /// When false, ShowScene leaves the loading overlay up; only EndLoading or the timeout in
    /// Update clears it.
    /// </summary>
    private bool _autoEndLoading = true;

    /// <summary>
    /// Seconds a non-endless loading overlay may stay up before Update forces EndLoading.
    /// </summary>
    private const float MaxLoadingTime = 15f;

    public Text NameText;
    public Slider ExpSlider;
	public Text NeedExpText;
    public Slider ApSlider;
    public Text CurrentApText;
    public Text RankText;
    public Text DiamondText;
	public Text GoldText;
	public Image DiamondImage;
	public Image GoldImage;
	public GameObject HeaderPanel;
    public GameObject FooterPanel;
    public Image TitlePanel;
    public Image SubTitlePanel;
    public Text TitleText;
    public Text SubTitleText;
    public Button BackButton;
    public Image BackButtonImage;
    public Button EventScheduleButton;
    public Text DayOfWeekText;
    public Text DayText;
    public CanvasGroup GlobalNavigatorCanvasGroup;
	/// <summary>
	/// Raised resting Y of the title panel, captured in Start. The dropped Y is this value minus
	/// _dropHeight.
	/// </summary>
	private float _defaultTitlePanelLocalPositionY;
	/// <summary>
	/// Raised resting Y of the subtitle panel. It drops twice as far as the title, to this value
	/// minus 2 * _dropHeight.
	/// </summary>
	private float _defaultSubTitlePanelLocalPositionY;
	private const float TitleAnimationSpeed = 0.2f;
	private const float CanvasShowAnimationSpeed = 0.4f;
	private const float CanvasHideAnimationSpeed = 0.2f;
	/// <summary>
	/// Ten percent of the canvas pixel height. For example, a height of 1920 gives 192: the title
	/// drops 192 units and the subtitle drops 384.
	/// </summary>
	private float _dropHeight;


    /// <summary>
    /// Runs as a coroutine. The panel positions must be captured before anything moves them, and
    /// before the first drop animation reads them.
    /// </summary>
    private IEnumerator Start()
    {
		// Keeps the navigator across scene loads, so OnLevelWasLoaded fires on this same instance
		// for every scene.
		DontDestroyOnLoad(this.gameObject);
		
		_defaultTitlePanelLocalPositionY = TitlePanel.transform.localPosition.y;
		_defaultSubTitlePanelLocalPositionY = SubTitlePanel.transform.localPosition.y;
        _dropHeight = GetComponent<Canvas>().pixelRect.size.y * 0.1f;

        _showFooter = true;

        _showTitle = false;

        yield return StartCoroutine(LoadAssetBundles());

        HeaderPanel.SetActive(false);
        FooterPanel.SetActive(false);

        TitlePanel.gameObject.SetActive(false);
        SubTitlePanel.gameObject.SetActive(false);

        NameText.text = string.Empty;
        ExpSlider.value = 0;
        NeedExpText.text = string.Empty;
        ApSlider.value = 0;
        CurrentApText.text = string.Empty;
        RankText.text = string.Empty;
        DiamondText.text = string.Empty;
        GoldText.text = string.Empty;

        DiamondImage.enabled = false;
        GoldImage.enabled = false;

        // The navigator's own CanvasGroup starts fully transparent. The block is skipped when no
        // group is attached.
        var globalNavigatorCanvasGroup = GetComponent<CanvasGroup>();
        if (globalNavigatorCanvasGroup)
        {
            globalNavigatorCanvasGroup.alpha = 0f;
        }

        // Refreshes the stat texts. The Merge with Observable.Return fills them once at once;
        // after that they refill each time OnLevelLoaded changes from null to set. Throttle waits
        // 100 ms on the thread pool, and ObserveOn moves the work back to the main thread, because
        // Unity objects may only be touched there.
        this.ObserveEveryValueChanged(x => x.OnLevelLoaded != null)
            .Where(x => x)
            .Throttle(TimeSpan.FromMilliseconds(100), Scheduler.ThreadPool)
            .ObserveOn(Scheduler.MainThread)
            .Select(x => Unit.Default)
            .Merge(Observable.Return(0).Select(x => Unit.Default))
            .Subscribe(x =>
            {
                var user = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo;
                // No user data is loaded yet, so the fields keep their current values.
                if (user == null)
                {
                    return;
                }

                this.NameText.text = user.Nickname;

                // A NextLevelExp of zero marks the top rank: the bar is shown full.
                if (user.NextLevelExp == 0)
                {
                    // ランク最大時
                    this.ExpSlider.value = this.ExpSlider.maxValue;
                    this.NeedExpText.text = "MAX";
                }
                else
                {
                    // Progress is measured within the current level. For example, CurrentLevelExp
                    // 100, NextLevelExp 250 and Exp 180 give a max of 150, a value of 80 and a
                    // remaining count of 70.
                    this.ExpSlider.maxValue = user.NextLevelExp - user.CurrentLevelExp;
                    this.ExpSlider.value = user.Exp - user.CurrentLevelExp;
                    this.NeedExpText.text = string.Format("あと {0}", this.ExpSlider.maxValue - this.ExpSlider.value);
                }

                // Fraction of the maximum. For example, 30 of 50 gives 0.6, which assumes the
                // slider's range is 0 to 1.
                this.ApSlider.value = (float)user.ActionPoint / (float)user.MaxActionPoint;
                // When points exceed the maximum, the current value is shown in yellow rich text.
                this.CurrentApText.text = user.MaxActionPoint >= user.ActionPoint
                    ? user.ActionPoint + "/" + user.MaxActionPoint
                    : string.Format("<color=yellow>{0}</color>/{1}", user.ActionPoint, user.MaxActionPoint);
                this.RankText.text = user.Rank.ToString();
                this.DiamondText.text = user.Diamond.ToString();
                this.GoldText.text = user.Gold.ToString();
            },
            () =>
            {
                // Completion callback; it creates no quest notice while the tutorial is running.
                if (SingletonMonoBehaviour<GlobalObject>.Instance.IsTutorial)
                {
                    return;
                }
                EventNoticeManager.Instance.Create(EventNoticeType.Quest);
            });

        // DateTime.Now is polled every frame, but DistinctUntilChanged on the date lets the texts
        // update only on the first frame and when the day changes. "ddd" gives the culture's short
        // day name, which is then upper-cased.
        this.ObserveEveryValueChanged(_ => DateTime.Now)
            .Select(now => now.Date)
            .DistinctUntilChanged()
            .Subscribe(now =>
            {
                DayOfWeekText.text = now.ToString("ddd").ToUpper();
                DayText.text = now.Day.ToString();
            });
    }

	private IEnumerator LoadAssetBundles()
    {
        yield break;
    }

    private bool _endlessLoading;
    private float _loadingTime;

	/// <summary>
	/// Loading timeout. Time accumulates only while a non-endless overlay is shown. It is reset to
	/// zero only by EndLoading or EndLoadingImmediately, so StartLoading during an ongoing load
	/// does not restart the count.
	/// </summary>
	private void Update()
    {
        if (!this.IsLoading || _endlessLoading)
        {
            return;
        }
        _loadingTime += Time.deltaTime;
        if (_loadingTime > MaxLoadingTime)
        {
            this.EndLoading();
        }
    }

	/// <summary>
	/// One-shot callback: OnLevelWasLoaded invokes it once and then clears it. Setting it also
	/// triggers the stat refresh in Start.
	/// </summary>
	public UnityAction OnLevelLoaded;

	private void OnLevelWasLoaded()
	{
		// The loaded scene may ask for the next one at once (the battle and result data holders do).
		_isLoadingScene = false;
		// Settings must be read before the header and footer are toggled and before _autoDisplay
		// is tested below.
		SetGlobalNavigatorSettings();
        SetHeaderFooterActive();
		
		// 表示しているシーンのCanvasGroupから透明化
		// - 初期化処理をしていると、稀にAlphaが1のまま表示される時がある為
		var canvasGroups = FindCanvas();
		// The canvases start at alpha 0 so that ShowScene can fade them in. A tagged object
		// without a CanvasGroup yields a null entry here.
		canvasGroups.ForEach(x => x.alpha = 0f);

        if (_autoDisplay)
        {
            StartCoroutine(ShowScene());
        }

        if (OnLevelLoaded != null)
        {
            OnLevelLoaded();
            // Cleared after the call, so a callback set for one load never fires on a later one.
            OnLevelLoaded = null;
        }

		// サブメニュー表示後に無効化された時の対策
		if (!GlobalNavigatorCanvasGroup.interactable)
		{
			GlobalNavigatorCanvasGroup.interactable = true;
		}
	}

	/// <summary>
	/// Order matters: the back key is paused, the title animates, the canvases fade in, and only
	/// then are loading, the back button and the back key released.
	/// </summary>
	public IEnumerator ShowScene()
	{
		bool isBackKey = false;
        if (SingletonMonoBehaviour<GlobalSceneHistory>.Instance.BackKeyEnabled)
        {
            // バックキーを一旦無効にする
            SingletonMonoBehaviour<GlobalSceneHistory>.Instance.BackKeyEnabled = false;
            isBackKey = true;
        }

		yield return StartCoroutine(
            SetTitle(SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.PageTitle, SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.PageSubTitle)
		);
		// FindCanvas runs again here, so it finds the tagged canvases of the scene now loaded.
		yield return StartCoroutine(ShowCanvasParallel());

		if (_autoEndLoading && IsLoading)
		{
			EndLoading();
		}

        if (BackButton.gameObject.activeSelf)
        {
            BackButton.enabled = true;
        }

        // The back key stays off in scenes listed in BackKeyDisabledScenes, even if it was on
        // before.
        if (isBackKey && !GlobalSceneHistory.BackKeyDisabledScenes.Contains(Application.loadedLevelName))
        {
            // バックキーを再び有効にする
            SingletonMonoBehaviour<GlobalSceneHistory>.Instance.BackKeyEnabled = true;
        }
	}

	private void SetGlobalNavigatorSettings()
	{
		// Without a settings object in the scene, the flags from the previous scene stay in
		// effect.
		if (!SingletonMonoBehaviour<GlobalNavigatorSettings>.Exists)
		{
			return;
		}

		this._showHeader = SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.ShowGlobalHeader;
        this._showFooter = SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.ShowGlobalFooter;
        this._autoDisplay = SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.AutoDisplay;
		this._autoEndLoading = SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.AutoEndLoading;
	}

	/// <summary>
	/// ヘッダーフッター、タイトルの表示・非表示を切り替える。
	/// </summary>
	private void SetHeaderFooterActive()
	{
    	// Re-reads the settings so that a header or footer change in the scene object is applied
    	// on every toggle.
    	SetGlobalNavigatorSettings();

		HeaderPanel.SetActive(_showHeader);
		// The title flags come from SetTitle and SetSubTitle, not from the settings object.
		TitlePanel.gameObject.SetActive(_showTitle);
		SubTitlePanel.gameObject.SetActive(_showSubTitle);
		FooterPanel.SetActive(_showFooter);
	}

    #region Scene Load
    private bool _isLoadingScene;
    public void LoadScene(string scene, float delaySeconds = 0, UnityAction backAction = null)
    {
        // Only one scene load runs at a time; calls made during a load are dropped. The flag is
        // cleared once the scene is loaded (OnLevelWasLoaded), in the finally block of
        // LoadLevelAsync, or here if starting the coroutine throws.
        if (_isLoadingScene)
        {
            return;
        }
        _isLoadingScene = true;
        try
        {
            // Stored before loading, so the back button of the next scene can fall back to this
            // action.
            this.SubscribedBackButtonAction = backAction;
            StartCoroutine(LoadLevelAsync(scene, delaySeconds));
        }
        catch
        {
            this._isLoadingScene = false;
        }
    }

    /// <summary>
    /// Loads the level async.
    /// </summary>
    /// <param name="scene">Scene.</param>
    /// <param name="delaySeconds">Delay seconds.</param>
    private IEnumerator LoadLevelAsync(string scene, float delaySeconds)
    {
        // Input is blocked while the scene changes, so taps cannot start a second transition.
        var eventSystem = EventSystem.current;
        if (eventSystem)
        {
            eventSystem.enabled = false;
        }

        try
        {
            var asyncLoadLevel = Application.LoadLevelAsync(scene);
            // Activation is held back so the scene cannot switch before the delay has passed and
            // the loading overlay is up.
            asyncLoadLevel.allowSceneActivation = false;
            this.StartLoading();

            yield return new WaitForSeconds(delaySeconds);
            asyncLoadLevel.allowSceneActivation = true;
            while (!asyncLoadLevel.isDone)
            {
                yield return null;
            }

            // One more frame passes after isDone before the input and the flag are restored.
            yield return null;
        }
        finally
        {
            // The finally block runs when the coroutine ends normally or when its iterator is
            // disposed.
            if (eventSystem && !eventSystem.enabled)
            {
                eventSystem.enabled = true;
            }
            this._isLoadingScene = false;
        }
    }

    /// <summary>
    /// Starts the loading.
    /// </summary>
    /// <param name="endless">If set to <c>true</c> endless.</param>
    public void StartLoading(bool endless = false)
    {
        // The endless flag is always overwritten, even when the overlay is already up. Passing
        // true during a normal load therefore turns off the timeout in Update.
        this._endlessLoading = endless;
        if (this.IsLoading) return;        
        this.IsLoading = true;
        SingletonMonoBehaviour<Loading>.Instance.Show();
    }

	/// <summary>
	/// Gets or sets a value indicating whether this instance is loading.
	/// </summary>
	/// <value><c>true</c> if this instance is loading; otherwise, <c>false</c>.</value>
	public bool IsLoading { get; private set; }

	/// <summary>
	/// Ends the loading.
	/// </summary>
	public void EndLoadingImmediately()
	{
		if (!IsLoading)
		{
			return;
		}
		IsLoading = false;
		_loadingTime = 0;

		// Unlike EndLoading, which calls Hide, this calls HideImmediately on the Loading overlay.
		SingletonMonoBehaviour<Loading>.Instance.HideImmediately();
	}

	/// <summary>
	/// Ends the loading.
	/// </summary>
	public void EndLoading()
    {
        if (!this.IsLoading)
        {
            return;
        }
        this.IsLoading = false;
        _loadingTime = 0;

        SingletonMonoBehaviour<Loading>.Instance.Hide();
    }
    #endregion

    public string PreviousTitle { get; set; }

    public IEnumerator SetTitle()
    {
        // Uses the title and subtitle from the current scene's settings. It throws if no settings
        // object exists.
        return SetTitle(
            SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.PageTitle, 
            SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.PageSubTitle);
    }

	private IEnumerator SetTitle(string text, string subText = "", UnityAction backButtonAction = null)
	{
		// An empty or null text hides its panel. If both texts are empty, the panels are raised
		// and nothing drops.
		_showTitle = !string.IsNullOrEmpty(text);
		_showSubTitle = !string.IsNullOrEmpty(subText);

		// Both panels rise to their resting Y before any text changes, so the text never changes
		// in view.
		yield return StartCoroutine(UpTitleSubTitleParallel());

		SetHeaderFooterActive();
        
		if (!_showTitle && !_showSubTitle)
		{
			yield break;
		}

        // The text, the back button and the drop are passed to StartCoroutineContinue in this
        // order.
        yield return this.StartCoroutineContinue(new[]
        {
            SetTitleText(text, subText),
            SetBackButton(backButtonAction),
            DropTitleSubTitleParallel()
        });
	}

	/// <summary>
    /// タイトル横の.subTitleを設定する。
    /// </summary>
    /// <param name="text"></param>
    public void SetSubTitle(string text, bool isAnimation = true)
    {
        // The flag is updated even when the method returns early, so a hidden header still records
        // whether a subtitle exists.
        _showSubTitle = !String.IsNullOrEmpty(text);
        if (!_showHeader || !_showSubTitle)
        {
            return;
        }
        SetHeaderFooterActive();

        if (isAnimation)
        {
            // Raises the subtitle, swaps the text, then drops it again. The title panel is not
            // moved.
            this.StartCoroutineContinue(new[]
            {
                UpSubTitlePanelCoroutine(),
                SetSubTitleText(text),
                DropSubTitlePanelCoroutine()
            });
        }
        else
        {
            StartCoroutine(SetSubTitleText(text));
        }
    }

    public UnityAction SubscribedBackButtonAction { get; set; }

    /// <summary>
    /// BackButtonのActionを設定する。
    /// [ReleaseCandidate]ReleaseCandidateでは、サブメニューを利用する為同時使用には問題あり。
    /// Without an action, a tap runs the one the scene was loaded with, else goes back as the back key does.
    /// </summary>
    private IEnumerator SetBackButton(UnityAction action)
    {
        // Earlier listeners are removed so one tap runs only one action. The fallback chain is
        // evaluated at tap time, so later changes to SubscribedBackButtonAction take effect.
        BackButton.onClick.RemoveAllListeners();
        BackButton.onClick.AddListener(() => (action ?? SubscribedBackButtonAction ?? GlobalSceneHistory.Back)());
        yield return null;
    }

	private IEnumerator SetTitleText(string title, string subTitle)
	{
        // Keeps the outgoing title for callers that need the previous page name.
        PreviousTitle = TitleText.text;

		TitleText.text = title;
		// A hidden subtitle keeps its old text. SetSubTitle or a later SetTitle overwrites it.
		if (_showSubTitle)
		{
			SubTitleText.text = subTitle;
		}

		yield return null;
	}

	private IEnumerator SetSubTitleText(string subTitle)
	{
		SubTitleText.text = subTitle;

		yield return null;
	}

	/// <summary>
	/// Hands over from the current panels to the next ones in one scene. Input, the back key and
	/// the back button are blocked until the next panels have faded in. onComplete runs after input
	/// is restored.
	/// </summary>
	public IEnumerator SwitchPanel(GameObject[] current, GameObject[] next, string nextTitle = "", string nextSubTitle = "",  UnityAction backButtonAction = null, UnityAction onStart = null, UnityAction onBeforeFadeIn = null, UnityAction onComplete = null)
	{
        var eventSystem = EventSystem.current;
        if (eventSystem)
        {
            eventSystem.enabled = false;
        }

        bool isBackKey = false;
        if (SingletonMonoBehaviour<GlobalSceneHistory>.Instance.BackKeyEnabled)
        {
            // バックキーを一旦無効にする
            SingletonMonoBehaviour<GlobalSceneHistory>.Instance.BackKeyEnabled = false;
            isBackKey = true;
        }

        if (BackButton.gameObject.activeSelf)
        {
            BackButton.enabled = false;
        }

		if (onStart != null)
		{
			yield return StartCoroutine(this.ConvertToCoroutine(onStart));
		}

		var currentCanvasGroups = current != null ? current.Select(x => x.GetComponent<CanvasGroup>()).ToArray() : null;
		var nextCanvasGroups = next != null ? next.Select(x => x.GetComponent<CanvasGroup>()).ToArray() : null;

		// 次のCanvasGroupを透明にして有効化
		if (nextCanvasGroups != null)
		{
			// The next panels are activated at alpha 0 before the current ones fade out. Both sets
			// are therefore active during the fade, and the next ones stay invisible.
			nextCanvasGroups.ForEach(x =>
				{
					x.Hide();
					x.alpha = 0f;
					x.gameObject.SetActive(true);
				}
			);
		}

		// 現在のCanvasをフェードアウトし
		if (currentCanvasGroups != null)
		{
			yield return this.StartCoroutineParallel(currentCanvasGroups.Select(x => HideCanvasCoroutine(x)).ToArray());
			// The current GameObjects are deactivated only after all their fades have finished.
			current.ForEach(x => x.SetActive(false));
		}

		// タイトルを変更し、上下移動
		yield return StartCoroutine(SetTitle(nextTitle, nextSubTitle, backButtonAction));

		if (onBeforeFadeIn != null)
		{
			yield return StartCoroutine(this.ConvertToCoroutine(onBeforeFadeIn));
		}
		
		// 次のCanvasをフェードイン
		if (nextCanvasGroups != null)
		{
			yield return this.StartCoroutineParallel(nextCanvasGroups.Select(x => ShowCanvasCoroutine(x)).ToArray());
		}

        if (BackButton.gameObject.activeSelf)
        {
            BackButton.enabled = true;
        }

        if (eventSystem && !eventSystem.enabled)
        {
            eventSystem.enabled = true;
        }

        if (isBackKey)
        {
            // バックキーを再び有効にする
            SingletonMonoBehaviour<GlobalSceneHistory>.Instance.BackKeyEnabled = true;
        }

		if (onComplete != null)
		{
			yield return StartCoroutine(this.ConvertToCoroutine(onComplete));
		}
	}
	
	#region Title Animation
	
	private IEnumerator UpTitleSubTitleParallel()
	{
		// Both panels rise together, and the caller waits for the slower one.
		yield return this.StartCoroutineParallel(new[]
		{
			UpSubTitlePanelCoroutine(),
			UpTitlePanelCoroutine(),
		});
	}
	
	private IEnumerator DropTitleSubTitleParallel()
	{
		yield return this.StartCoroutineParallel(new[]
		{
			DropTitlePanelCoroutine(),
			DropSubTitlePanelCoroutine(),
		});
	}
	
	private IEnumerator UpTitlePanelCoroutine()
	{
		var function = EasingFunctionFactory.Create(EaseType.EaseInExpo);
		
		var startTime = Time.time;
		// Each frame eases from the panel's current Y toward the resting Y. The time fraction is
		// elapsed seconds divided by 0.2, so after 0.1 seconds it is 0.5. The loop ends once the
		// panel reaches the target, and the line after it snaps to the exact Y. A panel already at
		// or above the target skips the loop.
		while (this.TitlePanel.transform.localPosition.y < this._defaultTitlePanelLocalPositionY)
		{
			var percentage = (Time.time - startTime) / TitleAnimationSpeed;
			var currentValue = function.Calculate(TitlePanel.transform.localPosition.y, _defaultTitlePanelLocalPositionY, percentage);
			this.TitlePanel.transform.localPosition = new Vector3(TitlePanel.transform.localPosition.x, currentValue);
			yield return null;
		}
		
		this.TitlePanel.transform.localPosition = new Vector3(TitlePanel.transform.localPosition.x, _defaultTitlePanelLocalPositionY);
	}
	
	private IEnumerator DropTitlePanelCoroutine()
	{
		// A hidden title stays at its raised position.
		if (!_showTitle)
		{
			yield break;
		}

		var function = EasingFunctionFactory.Create(EaseType.EaseOutExpo);

		var startTime = Time.time;
		while (this.TitlePanel.transform.localPosition.y > this._defaultTitlePanelLocalPositionY - _dropHeight)
		{
			var percentage = (Time.time - startTime) / TitleAnimationSpeed;
            // Unlike the rise, the drop eases between fixed start and end points.
            var currentValue = function.Calculate(this._defaultTitlePanelLocalPositionY, this._defaultTitlePanelLocalPositionY - _dropHeight, percentage);
            this.TitlePanel.transform.localPosition = new Vector3(TitlePanel.transform.localPosition.x, currentValue);
            yield return null;
        }

        // Snaps to the exact target, because the last eased step can overshoot it.
        this.TitlePanel.transform.localPosition = new Vector3(TitlePanel.transform.localPosition.x, _defaultTitlePanelLocalPositionY - _dropHeight);
    }

	private IEnumerator UpSubTitlePanelCoroutine()
	{
        var function = EasingFunctionFactory.Create(EaseType.EaseInExpo);

        var startTime = Time.time;
        while (this.SubTitlePanel.transform.localPosition.y < this._defaultSubTitlePanelLocalPositionY)
        {
            var percentage = (Time.time - startTime) / TitleAnimationSpeed;
			var currentValue = function.Calculate(this.SubTitlePanel.transform.localPosition.y, _defaultSubTitlePanelLocalPositionY, percentage);
            this.SubTitlePanel.transform.localPosition = new Vector3(this.SubTitlePanel.transform.localPosition.x, currentValue);
            yield return null;
        }

        this.SubTitlePanel.transform.localPosition = new Vector3(this.SubTitlePanel.transform.localPosition.x, this._defaultSubTitlePanelLocalPositionY);
    }
	
	private IEnumerator DropSubTitlePanelCoroutine()
	{
		if (!this._showSubTitle)
		{
            yield break;
		}

		var function = EasingFunctionFactory.Create(EaseType.EaseOutExpo);

        var startTime = Time.time;
        // The subtitle's target is twice the drop height below its resting Y, which places it
        // under the title.
        while (this.SubTitlePanel.transform.localPosition.y > _defaultSubTitlePanelLocalPositionY - this._dropHeight * 2)
        {
            var percentage = (Time.time - startTime) / TitleAnimationSpeed;
            var currentValue = function.Calculate(this._defaultSubTitlePanelLocalPositionY, this._defaultSubTitlePanelLocalPositionY - this._dropHeight * 2, percentage);
            this.SubTitlePanel.transform.localPosition = new Vector3(this.SubTitlePanel.transform.localPosition.x, currentValue);
            yield return null;
        }

        this.SubTitlePanel.transform.localPosition = new Vector3(this.SubTitlePanel.transform.localPosition.x, _defaultSubTitlePanelLocalPositionY - this._dropHeight * 2);
	}

	#endregion
    
	#region Fade Canvas
	
	/// <summary>
	/// Wraps the fade-in of the tagged canvases in an observable for callers outside the coroutine
	/// code.
	/// </summary>
	public IObservable<Unit> FadeInCanvasGroup()
    {
        return ShowCanvasParallel().ToObservable();
    }
    
	private IEnumerator ShowCanvasParallel()
	{
		var canvasGroups = FindCanvas();
		yield return this.StartCoroutineParallel(canvasGroups.Select(x => ShowCanvasCoroutine(x)).ToArray());
	}
	
	private IEnumerator HideCanvasParallel()
	{
		var canvasGroups = FindCanvas();

        // An open submenu is closed before the scene canvases fade out.
        if (SingletonMonoBehaviour<GlobalNavigatorSubMenuManager>.Instance.IsActiveBackground)
        {
            yield return StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorSubMenuManager>.Instance.HideCurrentSubMenu());
        }

		yield return this.StartCoroutineParallel(canvasGroups.Select(x => HideCanvasCoroutine(x)).ToArray());
	}
	
	/// <summary>
	/// Looks up every object tagged CanvasGroup in the loaded scenes. An object without the
	/// component gives null; the Show and Hide coroutines skip null, but a direct access does not.
	/// </summary>
	private static IEnumerable<CanvasGroup> FindCanvas()
	{
		var taggedObject = GameObject.FindGameObjectsWithTag("CanvasGroup");
		// ToArray takes the list once, so later enumeration does not search the scene again.
		var canvasGroups = taggedObject.Select(x => x.GetComponent<CanvasGroup>()).ToArray();

		return canvasGroups;
	}
	#endregion

	#region Animation Utility

	public static IEnumerator ShowCanvasCoroutine(CanvasGroup canvasGroup)
	{
		if (canvasGroup == null)
		{
			yield break;
		}

        canvasGroup.alpha = 1f;

	    // The "Animation" preference defaults to true when it is not set. When it is off, the
	    // group is simply made opaque.
	    if (PlayerPrefsExtensions.GetBool("Animation", true))
        {
            bool isComplete = false;
            canvasGroup.Show(); isComplete = true;
            while (!isComplete)
            {
                yield return null;
            }
        }
        else
        {
            canvasGroup.alpha = 1;
        }
	}

	public static IEnumerator HideCanvasCoroutine(CanvasGroup canvasGroup)
	{
		if (canvasGroup == null)
		{
			yield break;
		}
		bool isComplete = false;
        canvasGroup.Hide(); isComplete = true;
		while (!isComplete)
		{
			yield return null;
		}
	}
	#endregion

    /// <summary>
    /// Shows a store-rating notice at most once per device. The PlayerPrefs flag is written right
    /// after the notice is created, so it does not appear again whichever button is chosen.
    /// </summary>
    public static void RecommendReview()
    {
        if (PlayerPrefs.HasKey("5acisB61H%&/6Y#J"))
        {
            return;
        }
        NoticeManager.Instance.CreateNotice(
            "レビューのお願い",
            string.Join(Environment.NewLine, new []{"ワールドギミックのレビューを書いて", "アプリを盛り上げて下さると嬉しいです！"}),
            "レビューする",
            () => { Prime31.EtceteraAndroid.openReviewPageInPlayStore(false); },
            "今はしない");
        PlayerPrefs.SetInt("5acisB61H%&/6Y#J", 1);
    }

    /// <summary>
    /// バトル開始パラメータをサーバーへ送り、バトル情報を受け取る
    /// </summary>
    public IEnumerator CreateBattleParameterToServer(Burst.Shared.Dto.Battle.CreateBattleParameter parameter, Action<Burst.Shared.Dto.Battle.Core.BattleApiModel> onSuccess, Action<Exception> onError)
    {
        // Posts the battle start parameters and runs the reply as a coroutine. A BattleApiModel
        // goes to onSuccess and a failure goes to onError.
        yield return ObservableAPI.PostApiAsync<Burst.Shared.Dto.Battle.CreateBattleParameter, Burst.Shared.Dto.Battle.Core.BattleApiModel>("api/BattleApi/CreateBattle", parameter)
            .StartAsCoroutine(onSuccess, onError);
    }

    /// <summary>
    /// マルチクエストのバトル開始パラメータをサーバーへ送り、バトル情報を受け取る
    /// </summary>
    public IEnumerator CreateBattleParameterMultiQuestToServer(Burst.Shared.Dto.Battle.CreateBattleParameter parameter, Action<Burst.Shared.Dto.Battle.Core.BattleApiModel> onSuccess, Action<Exception> onError)
    {
        // Same flow as CreateBattleParameterToServer, but it posts to the multi-quest battle
        // endpoint.
        yield return ObservableAPI.PostApiAsync<Burst.Shared.Dto.Battle.CreateBattleParameter, Burst.Shared.Dto.Battle.Core.BattleApiModel>("api/BattleApi/CreateMultiQuestBattle", parameter)
            .StartAsCoroutine(onSuccess, onError);
    }
}
