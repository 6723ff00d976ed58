/*
 * Spins two loading images in opposite directions by a fixed 3 degrees each frame, driven by a
 * per-frame UniRx stream that stops when this object is destroyed.
 */
using Assets.Scripts.Extensions.UniRx;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class LoadingImageController : MonoBehaviour
{
    public Image LoadingImage1;

    public Image LoadingImage2;
    
    const float RotateSpeed = 3.0f;
    
    void Start()
    {
        // The subscription is disposed when this object is destroyed.
        Observable.EveryUpdate()
            .Subscribe(_ =>
            {
                LoadingImage1.transform.Rotate(Vector3.back * RotateSpeed);
                LoadingImage2.transform.Rotate(Vector3.forward * RotateSpeed);
            })
            .AddTo(this);
    }
}
