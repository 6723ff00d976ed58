/*
 * Keeps the character-icon sort settings in GlobalObject in step with three toggle groups: element
 * filter, sort condition and display type. Create copies the stored element and condition values
 * onto the toggles and opens the sort dialog. Start subscribes to the toggles so that later user
 * changes are written back. A static instance, found lazily or claimed in Awake, lets other code
 * reach the manager.
 */
using System.Linq;
using Assets.Scripts.Components.Common;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using static Burst.Shared.Common.AppCode;
using Assets.Scripts.Core;
using Assets.Scripts.Extensions;

public class CharacterIconSortManager : NoticeManager
{
    #region Exposed to Inspector

    public CharacterIconSortLongController CharacterIconSortLongController;

    public ToggleGroup ElementToggleGroup;

    public ToggleGroup ConditionToggleGroup;

    public ToggleGroup DisplayTypeToggleGroup;

    #endregion

    #region Private Field

    /// <summary>
    /// Instance.
    /// </summary>
    static CharacterIconSortManager _instance;

    /// <summary>
    /// The condition group's toggles, taken in Start.
    /// </summary>
    private Toggle[] _conditionToggles;

    #endregion

    #region Public Field  

    /// <summary>
    /// 属性別条件ボタンを作成します  
    /// </summary>
    public void Create()
    {
        foreach (Toggle toggle in ElementToggleGroup.GetComponentsInChildren<Toggle>(true))
        {
            // A toggle is turned on when its GetValue number equals the stored element cast to
            // int, and turned off otherwise.
            toggle.isOn = (int)SingletonMonoBehaviour<GlobalObject>.Instance.ElementTypeConditionReactiveProperty.Value == toggle.GetValue();
        }

        foreach (Toggle toggle in ConditionToggleGroup.GetComponentsInChildren<Toggle>(true))
        {
            toggle.isOn = (int)SingletonMonoBehaviour<GlobalObject>.Instance.SortConditionReactiveProperty.Value == toggle.GetValue();
        }

        CharacterIconSortLongController.Create();
    }

    public void Close()
    {
        CharacterIconSortLongController.Close();
    }

    #endregion

    #region Unity Override

    /// <summary>
    /// When a new scene loads, the sort dialog object is deactivated so it does not stay open.
    /// </summary>
    protected override void OnLevelWasLoaded()
    {
        CharacterIconSortLongController.gameObject.SetActive(false);
    }

    #endregion

    #region Public Property

    /// <summary>
    /// Gets the instance.
    /// </summary>
    /// <value>
    /// The instance.
    /// </value>
    public static CharacterIconSortManager Instance
    {
        get
        {
            // Returns the cached instance, or else searches the scene and caches the result. The
            // result stays null when no manager exists, so the search is repeated on the next
            // call.
            if (_instance != null)
            {
                return _instance;
            }

            _instance = FindObjectOfType<CharacterIconSortManager>();

            return _instance;
        }
    }

    /// <summary>
    /// Gets a value indicating whether this <see cref="CharacterIconSortManager"/> is exists.
    /// </summary>
    /// <value>
    ///   <c>true</c> if exists; otherwise, <c>false</c>.
    /// </value>
    public static bool Exists
    {
        get { return Instance != null; }
    }

    #endregion

    #region Unity Method

    public void Awake()
    {
        // The first manager to wake claims the static slot. A later one removes only this
        // component with Destroy(this), which leaves its GameObject in place.
        if (_instance == null)
        {
            _instance = this;
        }
        else if (Instance != this)
        {
            Destroy(this);
        }
    }

    /// <summary>
    /// The toggle turned on in a group names the setting: its element, its condition or its
    /// display item. Only changes count, so opening the scene keeps the stored settings.
    /// </summary>
    private void Start()
    {
        foreach (Toggle toggle in ElementToggleGroup.GetComponentsInChildren<Toggle>(true))
        {
            var element = (ElementType)toggle.GetValue();
            // Where(isOn => isOn) ignores a toggle being switched off, so only a newly selected
            // element is stored. AddTo(this) disposes the subscription when this manager is
            // destroyed.
            toggle.onValueChanged.AsObservable().Where(isOn => isOn)
                .Subscribe(_ => SingletonMonoBehaviour<GlobalObject>.Instance.ElementTypeConditionReactiveProperty.Value = element)
                .AddTo(this);
        }

        _conditionToggles = ConditionToggleGroup.GetComponentsInChildren<Toggle>(true);
        // Unlike the other groups, every condition change, on or off, goes into one merged stream.
        // OnConditionToggleChanged then re-reads the whole group, so a cleared group is recorded
        // too.
        Observable.Merge(_conditionToggles.Select(x => x.onValueChanged.AsObservable()).ToArray()).Select(_ => Unit.Default)
            .Subscribe(OnConditionToggleChanged)
            .AddTo(this);

        foreach (Toggle toggle in DisplayTypeToggleGroup.GetComponentsInChildren<Toggle>(true))
        {
            var display = (SortDisplay)toggle.GetValue();
            toggle.onValueChanged.AsObservable().Where(isOn => isOn)
                .Subscribe(_ => SingletonMonoBehaviour<GlobalObject>.Instance.SortDisplayReactiveProperty.Value = display)
                .AddTo(this);
        }
    }

    public void OnDestroy()
    {
        // Clearing the slot makes the next Instance call search the scene again.
        _instance = null;
    }

    #endregion

    #region Private Method

    /// <summary>
    /// 選択中の条件トグルからソート条件を設定.
    /// </summary>
    private void OnConditionToggleChanged(Unit _)
    {
        Toggle selectedToggle = _conditionToggles.FirstOrDefault(x => x.isOn);
        if (selectedToggle != null)
        {
            SingletonMonoBehaviour<GlobalObject>.Instance.SortConditionReactiveProperty.Value = (SortCondition)selectedToggle.GetValue();
        }
        else
        {
            // With no condition toggle on, the setting falls back to SortCondition.なし.
            SingletonMonoBehaviour<GlobalObject>.Instance.SortConditionReactiveProperty.Value = SortCondition.なし;
        }
    }

    #endregion
}
