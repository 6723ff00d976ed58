/*
 * Shows a tap effect where the player clicks or taps, reusing a single instance. On each frame
 * with a left-button press, the handler ignores the tap while loading, during a tutorial, or when
 * a tutorial manager exists and disallows the effect. Otherwise it hides the current instance and
 * turns the screen point into a world point in front of TargetCamera. It then creates the instance
 * on first use, or moves and reactivates it on later taps.
 */
using Assets.Scripts.Components.Common;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

public class EffectTapController : MonoBehaviour
{
    public GameObject EffectTapPrefab;
    public Camera TargetCamera;
    GameObject _pooledInstance;

    void Awake()
    {
        this.UpdateAsObservable()
            .Where(x => Input.GetMouseButtonDown(0))
            .Subscribe(x =>
            {
                if (SingletonMonoBehaviour<GlobalNavigatorController>.Instance.IsLoading ||
                    SingletonMonoBehaviour<GlobalObject>.Instance.IsTutorial ||
                    (SingletonMonoBehaviour<TutorialStateManager>.Exists && 
                    !SingletonMonoBehaviour<TutorialStateManager>.Instance.IsTapEffect))
                {
                    return;
                }

                // Deactivating first means every tap re-enables the effect object, even when it
                // was still showing.
                if (_pooledInstance != null)
                {
                    _pooledInstance.SetActive(false);
                }     

                var tapPosition = Input.mousePosition;
                // ScreenPointToWorldPointで引数のベクトルは距離を表しているので
                // 引数のz座標が0だと正しく取得できないので、カメラのz座標を反映。よって引数は、Vector3(x,y,z)。
                tapPosition.z = 10;
                var worldPoint = TargetCamera.ScreenToWorldPoint(tapPosition);

                if (_pooledInstance == null)
                {
                    _pooledInstance = Instantiate(EffectTapPrefab, worldPoint, new Quaternion(0, 180, 0, 0));
                    // Passing false keeps the prefab's local values under the new parent, so the
                    // world position is assigned again afterwards.
                    _pooledInstance.transform.SetParent(transform, false);

                    _pooledInstance.transform.position = worldPoint;
                }
                else
                {
                    _pooledInstance.transform.position = worldPoint;
                    _pooledInstance.SetActive(true);
                }
            }, ex => { });
    }
}
