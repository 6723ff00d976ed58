/*
 * Draws a short-lived line between two characters with a LineRenderer. OnShow sets up the renderer
 * and grows the line from its start point to its end point. While both characters live, Update
 * cycles the line's material, and once either dies it hides the line by dropping its vertices.
 * OnHide fades the line out, deactivates the object and returns it to StageGimmickSpawner's pool.
 * SelfLineRenderer and both character properties must be set before OnShow runs.
 */
using System.Collections;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.EasingFunctions;
using UnityEngine;

public class MarkingLineController : MonoBehaviour
{
    private const int ChangeMaterialFrameCount = 3;
    private const float ShowAnimationTime = 0.15f;
    private const float HideAnimationTime = 0.2f;
    private const float LineWidth = 2.0f;
    /// <summary>
    /// Holds the frame of the last material change. Initialize resets it, so the first change comes
    /// three frames after showing.
    /// </summary>
    private int _lastFrameCount;
    private int _materialIndex;
    private readonly Color _showColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    private readonly Color _hideColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);
    private readonly Vector3 _startPositionOffset = new Vector3(0.6f, 0.6f);
    private readonly Vector3 _endPositionOffset = new Vector3(-0.6f, 0.6f);

    //プロパティ------------------------------

    public LineRenderer SelfLineRenderer { get; set; }
    public AbstractCharacterController StartCharacterController { get; set; }
    public AbstractCharacterController EndCharacterController { get; set; }

    //メソッド------------------------------

    private void Initialize()
    {
        if (SingletonMonoBehaviour<BattleManager>.Instance.BattleSortingLayer.CanResetSortingLayer(SelfLineRenderer))
        {
            // When the sorting-layer helper allows it, the line takes the layer of whichever
            // character has the higher BasePosition.y. On a tie, the end character's layer is
            // used.
            var sortingLayerName = StartCharacterController.BasePosition.y > EndCharacterController.BasePosition.y
                ? StartCharacterController.SortingLayerName.Value
                : EndCharacterController.SortingLayerName.Value;
            SingletonMonoBehaviour<BattleManager>.Instance.BattleSortingLayer.SetSortingLayerName(SelfLineRenderer, sortingLayerName);
        }

        // Sets two white, opaque vertices of width 2. A previous OnHide leaves the colour
        // transparent and the vertex count at 0, so these are reset on every show.
        SelfLineRenderer.sortingOrder = 102;
        SelfLineRenderer.SetWidth(LineWidth, LineWidth);
        SelfLineRenderer.SetColors(_showColor, _showColor);
        SelfLineRenderer.SetVertexCount(2);
        _lastFrameCount = Time.frameCount;
    }

    //MonoBehaviour------------------------------

    private void Update()
    {
        try
        {
            // Nothing happens until all three references are assigned. Any exception in this block
            // is caught and discarded.
            if (StartCharacterController == null || EndCharacterController == null || SelfLineRenderer == null)
            {
                return;
            }

            if (!StartCharacterController.Character.IsAlive.Value || !EndCharacterController.Character.IsAlive.Value)
            {
                // Zero vertices hide the line without deactivating it.
                SelfLineRenderer.SetVertexCount(0);
                return;
            }
            SetMaterial();
        }
        catch
        {
            // ignored
        }
    }

    private void SetMaterial()
    {
        // Advances at most once every three frames, and does nothing while the spawner has no
        // material array.
        if (Time.frameCount - _lastFrameCount < ChangeMaterialFrameCount || SingletonMonoBehaviour<StageGimmickSpawner>.Instance.LinkLineMaterials == null)
        {
            return;
        }

        // The index is advanced before use, so the first material applied is index 1. With four
        // materials the sequence runs 1, 2, 3, 0, 1.
        _materialIndex++;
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
        // Both end points are captured once, 0.6 above each character's parent, shifted 0.6 right
        // for the start and 0.6 left for the end. The line does not follow later movement.
        var startPosition = StartCharacterController.transform.parent.position + _startPositionOffset;
        var endPosition = EndCharacterController.transform.parent.position + _endPositionOffset;
        var startTime = Time.time;
        var currentTime = Time.time;
        var easingFunction = EasingFunctionFactory.Create(EaseType.Linear);
        var distance = Vector3.Distance(startPosition, endPosition);

        SelfLineRenderer.SetPosition(0, startPosition);

        while (currentTime < startTime + ShowAnimationTime)
        {
            var percentage = (currentTime - startTime) / ShowAnimationTime;
            // Linear easing moves the end point along the start-to-end direction, so halfway
            // through the 0.15 s it sits at half the distance. The exact end is set after the loop
            // because progress never reaches 1.
            var lineDistance = easingFunction.Calculate(0.0f, distance, percentage);
            var direction = (endPosition - startPosition).normalized;
            var currentPosition = lineDistance * direction + startPosition;
            SelfLineRenderer.SetPosition(1, currentPosition);
            currentTime += Time.deltaTime;
            yield return null;
        }

        SelfLineRenderer.SetPosition(1, endPosition);
    }

    public IEnumerator OnHide()
    {
        SelfLineRenderer.SetColors(_showColor, _showColor);
        // Restores full opacity and waits one frame before the 0.2 s fade starts.
        yield return null;
        var startTime = Time.time;
        var currentTime = Time.time;
        var easingFunction = EasingFunctionFactory.Create(EaseType.EaseOutQuad);

        while (currentTime < startTime + HideAnimationTime)
        {
            var percentage = (currentTime - startTime) / HideAnimationTime;
            var alpha = easingFunction.Calculate(_showColor.a, _hideColor.a, percentage);
            SelfLineRenderer.SetColors(new Color(_showColor.r, _showColor.g, _showColor.b, alpha), new Color(_showColor.r, _showColor.g, _showColor.b, alpha));
            currentTime += Time.deltaTime;
            yield return null;
        }

        SelfLineRenderer.SetColors(_hideColor, _hideColor);
        SelfLineRenderer.SetVertexCount(0);
        gameObject.SetActive(false);
        SingletonMonoBehaviour<StageGimmickSpawner>.Instance.AddUsedMarkingLine(this);
    }
}
