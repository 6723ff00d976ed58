/*
 * Scales the drag threshold by the canvas scale factor once at startup; a factor of 1.3 gives
 * ceil(10.4) = 11 pixels.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class EventSystemPixelDragThresholdSetter : MonoBehaviour
{
    private const float DefaultDragThreshold = 8f;

    public EventSystem SceneEventSystem;
    public Canvas SceneMainCanvas;

    // Use this for initialization
    private void Start()
    {
        SceneEventSystem.pixelDragThreshold = Mathf.CeilToInt(DefaultDragThreshold * SceneMainCanvas.scaleFactor);
    }
}
