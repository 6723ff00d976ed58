/// <summary>
/// GvGメニューお知らせマネージャー
/// </summary>
public class GvGMenuOverNoticeManager : NoticeManager
{
    /// <summary>
    /// Set by the first Awake or found lazily by Instance through FindObjectOfType; cleared in
    /// OnDestroy.
    /// </summary>
    private static GvGMenuOverNoticeManager _instance;

    public GvGMenuOverNoticeShortController MenuOverNoticeShortController;

    /// <summary>
    /// 開催されているかどうかで表示を切り替える
    /// </summary>
    /// <param name="gvgOpenFlg"></param>
    public void Create(bool gvgOpenFlg)
    {
        // Both layouts end in CreateComplete, which binds the shared buttons and shows the panel.
        if (gvgOpenFlg)
        {
            MenuOverNoticeShortController.CreateOpenGvG();
        }
        else
        {
            MenuOverNoticeShortController.CreateCloseGvG();
        }
    }

    protected override void OnLevelWasLoaded()
    {
        // Each level load hides the menu panel.
        MenuOverNoticeShortController.gameObject.SetActive(false);
    }

    public static GvGMenuOverNoticeManager Instance
    {
        get
        {
            if (_instance != null)
            {
                return _instance;
            }

            _instance = FindObjectOfType<GvGMenuOverNoticeManager>();
            return _instance;
        }
    }

    public static bool Exists
    {
        get
        {
            // Relies on Instance, which returns null when no manager is cached or in the scene.
            return Instance != null;
        }
    }

    public void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        else if (Instance != this)
        {
            // A duplicate destroys only its component, keeping the first registered instance.
            Destroy(this);
        }
    }

    public void OnDestroy()
    {
        _instance = null;
    }
}
