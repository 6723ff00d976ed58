using UnityEngine;
using Assets.Scripts.Components.Common;

/// <summary>
/// シーン別にヘッダーの表示等を制御するクラス
/// </summary>
public class GlobalNavigatorSettings : SingletonMonoBehaviour<GlobalNavigatorSettings>
{
  /// <summary>
  /// ページのタイトル
  /// </summary>
  public string PageTitle;

  /// <summary>
  /// ページのサブタイトル
  /// </summary>
  public string PageSubTitle;

  /// <summary>
  /// グローバルヘッダーを表示するかどうか
  /// </summary>
  public bool ShowGlobalHeader = true;

  /// <summary>
  /// グローバルフッターを表示するかどうか
  /// </summary>
  public bool ShowGlobalFooter = true;

  /// <summary>
  /// シーンロード後、自動的にフェードインするか
  /// </summary>
  [Tooltip("シーンロード後、自動的にフェードインするか")]
  public bool AutoDisplay = true;

  /// <summary>
  /// GlobalNavigtor.ShowScene時にローディング表示を消すか
  /// </summary>
  [Tooltip("GlobalNavigtor.ShowScene時にローディング表示を消すか")]
  public bool AutoEndLoading = true;
}
