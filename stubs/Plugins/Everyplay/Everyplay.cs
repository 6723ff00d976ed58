// Stand-in for the Everyplay SDK (gameplay video recording and sharing). No device records here:
// Everyplay is not supported here, so recording never becomes ready or starts and its events are
// never raised; the settings calls are accepted and do nothing.
#pragma warning disable 67 // nothing records, so the events are never raised
using System;

public static class Everyplay
{
    public enum FaceCamPreviewOrigin
    {
        TopLeft = 0,
        TopRight,
        BottomLeft,
        BottomRight,
    }

    public static event Action<bool> ReadyForRecording;
    public static event Action RecordingStarted;
    public static event Action RecordingStopped;
    public static event Action<int> UploadDidStart;
    public static event Action<int, float> UploadDidProgress;
    public static event Action<int> UploadDidComplete;
    public static event Action FaceCamSessionStopped;

    public static bool IsSupported() { return false; }

    public static bool IsInitialized() { return false; }

    /// <summary>Would open Everyplay's own video screen; there is none here.</summary>
    public static void Show() { }

    public static bool IsRecordingSupported() { return false; }

    public static bool IsRecording() { return false; }

    public static void StopRecording() { }

    public static void SetDisableSingleCoreDevices(bool disable) { }

    public static void SetThumbnailHideUI(bool hideUI) { }

    public static void SetMetadata(string key, object value) { }

    public static void ShowSharingModal() { }

    public static bool FaceCamIsSessionRunning() { return false; }

    public static void FaceCamStartSession() { }

    public static void FaceCamStopSession() { }

    public static void FaceCamSetAudioOnly(bool audioOnly) { }

    public static void FaceCamSetPreviewVisible(bool visible) { }

    public static void FaceCamSetPreviewScaleRetina(bool autoScale) { }

    public static void FaceCamSetPreviewSideWidth(int width) { }

    public static void FaceCamSetPreviewBorderWidth(int width) { }

    public static void FaceCamSetPreviewPositionX(int x) { }

    public static void FaceCamSetPreviewPositionY(int y) { }

    public static void FaceCamSetPreviewBorderColor(float r, float g, float b, float a) { }

    public static void FaceCamSetPreviewOrigin(FaceCamPreviewOrigin origin) { }
}
