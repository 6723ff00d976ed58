using Assets.Scripts.Extensions;
using UnityEngine;

/// <summary>
/// Scene-wide entry point for the notice shown when owned characters exceed the box limit.
/// </summary>
public class CharacterOverNoticeManager : NoticeManager
{
    #region Exposed to Inspector

    public CharacterOverNoticeShortController CharacterOverNoticeShortController;

    #endregion

    #region Private Field

    /// <summary>  
    /// Instance.  
    /// </summary>  
    static CharacterOverNoticeManager _instance;

    #endregion

    #region Public Method

    /// <summary>  
    /// 作成.  
    /// </summary>  
    public void Create()
    {
        CharacterOverNoticeShortController.Create();
    }

    #endregion

    #region Unity Override

    protected override void OnLevelWasLoaded()
    {
        // Hidden on every scene load so a notice from the previous scene does not carry over.
        CharacterOverNoticeShortController.gameObject.SetActive(false);
    }

    #endregion

    #region Public Property

    /// <summary>  
    /// Gets the instance.  
    /// </summary>  
    /// <value>  
    /// The instance.  
    /// </value>  
    public static CharacterOverNoticeManager Instance
    {
        get
        {
            if (_instance != null)
            {
                return _instance;
            }

            // Returns null when no manager is in the scene; Exists relies on this.
            _instance = FindObjectOfType<CharacterOverNoticeManager>();

            return _instance;
        }
    }

    /// <summary>  
    /// Gets a value indicating whether this <see cref="CharacterOverNoticeManager"/> is exists.  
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
        if (_instance == null)
        {
            _instance = this;
        }
        else if (Instance != this)
        {
            // Removes only the duplicate component; its GameObject is kept.
            Destroy(this);
        }
    }

    public void OnDestroy()
    {
        // Clears the shared reference even when a duplicate is the one destroyed.
        _instance = null;
    }

    #endregion
}
