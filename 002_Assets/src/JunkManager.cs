/*
 * A singleton that exposes, under Mobage, a dictionary of ActionLog values keyed by string. The
 * reference is readonly, but any caller can change its entries.
 */
using System.Collections.Generic;
using Assets.Scripts.Components.Common;
using MobageAdSDK.Unity;

/// <summary>
/// 広告SDK(Mobage)へ送る行動記録を保持するマネージャー
/// </summary>
public class JunkManager : SingletonMonoBehaviour<JunkManager>
{
    public readonly MobageActionLogs Mobage = new MobageActionLogs();

    public class MobageActionLogs
    {
        /// <summary>
        /// リソース種別ごとの最新の行動記録
        /// </summary>
        public readonly Dictionary<string, ActionLog> CurrentParameters = new Dictionary<string, ActionLog>();
    }
}
