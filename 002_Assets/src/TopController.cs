/*
 * Title panel. A tap hides the bird animation, then either resumes the tutorial through
 * TopManager.GoToTarget or loads the home scene.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Components.Common;
using UnityEngine.EventSystems;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.EnumValues;
using UniRx;
using UniRx.Triggers;
using Assets.Scripts.Extensions;
using Assets.Scripts.Core;
using Burst.Shared.Dto.Gacha;

public class TopController : TopAbstractController
{
    public Text VersionText;
    public GameObject FlyingBirdPrefab;
    public TutorialStateManager TutorialStateManager;

    private GlobalObject _globalObject;
    
    public override TopAbstractController NextController { get { return SingletonMonoBehaviour<TopManager>.Instance.TopIncrementalDownloadController; } }
    public override string Title { get { return string.Empty; } }

    public override TopAbstractController CurrentController
    {
        get { return this; }
    }

    /// <summary>
    /// Runs Init on every enable, so TopManager treats this panel as current whenever it is shown
    /// again.
    /// </summary>
    private void OnEnable()
    {
        Init();
    }

    private void Start()
    {
        // Cached for OnClick. The click trigger below is added if it is absent, and AddTo disposes
        // the subscription when this object is destroyed.
        _globalObject = SingletonMonoBehaviour<GlobalObject>.Instance;

        // A tap anywhere on the title moves on.
        gameObject.GetOrAddComponent<ObservablePointerClickTrigger>().OnPointerClickAsObservable()
            .Subscribe(OnClick)
            .AddTo(this);
    }

    private void OnClick(PointerEventData x)
    {
        FlyingBirdPrefab.SetActive(false);

        // GoToTarget picks the next panel or scene from the saved tutorial status.
        if (_globalObject.IsTutorial)
        {
            SingletonMonoBehaviour<TopManager>.Instance.GoToTarget();
        }
        else
        {
            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("HomeScene");
        }
    }
}
