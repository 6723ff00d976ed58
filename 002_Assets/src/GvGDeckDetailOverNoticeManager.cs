/// <summary>
/// 聖戦2ラウンドお知らせマネージャー（編成詳細）（プレイヤーと攻撃対象）
/// </summary>
public class GvGDeckDetailOverNoticeManager : NoticeManager
{
    /// <summary>
    /// Set by the first Awake or found lazily by Instance through FindObjectOfType; OnDestroy sets
    /// it back to null.
    /// </summary>
    private static GvGDeckDetailOverNoticeManager _instance;

    public GvGDeckDetailOverNoticeShortController DeckDetailOverNoticeShortController;

    public void Create(bool isPlayer)
    {
        // The short controller fills the panel for the player side when isPlayer is true,
        // otherwise for the attack target, and then shows it.
        DeckDetailOverNoticeShortController.CreateDeckDetails(isPlayer);
    }

    protected override void OnLevelWasLoaded()
    {
        // Each level load hides the detail panel.
        DeckDetailOverNoticeShortController.gameObject.SetActive(false);
    }

    public static GvGDeckDetailOverNoticeManager Instance
    {
        get
        {
            if (_instance != null)
            {
                return _instance;
            }

            _instance = FindObjectOfType<GvGDeckDetailOverNoticeManager>();
            return _instance;
        }
    }

    public static bool Exists
    {
        get
        {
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
            // A later copy removes only its own component, keeping the first registered instance.
            Destroy(this);
        }
    }

    public void OnDestroy()
    {
        _instance = null;
    }
}
