namespace Assets.Scripts.Core.ClientCache
{
    /// <summary>
    /// PlayerPrefs key names. Changing a value orphans whatever players already saved under the old
    /// key.
    /// </summary>
    public class PlayerPrefsKey
    {
        public static string SpeechList(string channel, int rotationNumber)
        {
            // One key per channel and rotation number.
            return string.Format("=SSPZ+YJZ4-{0}-{1}", channel, rotationNumber);
        }
        
        public static string SpeechListMaxRotationNumber(string channel)
        {
            // No separator between the prefix and the channel, unlike SpeechList.
            return string.Format("C0qTV.+x1K{0}", channel);
        }

        /// <summary>
        /// デバイスユニークキー
        /// </summary>
        public const string DeviceGuid = "?0naoRGE&P&kty9z";

        /// <summary>
        /// デバイスパスワード
        /// </summary>
        public const string DevicePassword = "Wx3-qBrOpf2SiM3I";

        /// <summary>
        /// トーク番号リスト
        /// </summary>
        public const string TalkList = "Zot*GQSu?&";

        /// <summary>
        /// 設定画面 動画レック表示可能
        /// </summary>
        public const string SettingMovieRecActive = "3fxFAV75JM";

        /// <summary>
        /// 設定画面 BGM音量
        /// </summary>
        public const string SettingBgmVolume = "?@jZg2u5ZE?sCrBD";

        /// <summary>
        /// 設定画面 SE音量
        /// </summary>
        public const string SettingSeVolume = "N#C5KV%jTq";

        /// <summary>
        /// 設定画面 ボイス音量
        /// </summary>
        public const string SettingVoiceVolume = "KIec@ghJ*V";

        /// <summary>
        /// 設定画面 バトルSE音量
        /// </summary>
        public const string SettingBattleSeVolume = "9-eEj-p3Os";

        /// <summary>
        /// 設定画面 音有効
        /// </summary>
        public const string SettingSoundActive = "iMS161K2NF";

        /// <summary>
        /// 設定画面 オートバーストアタック
        /// </summary>
        public const string SettingAutoBurstAttack = "G62%Z_v8U*dFu";

        /// <summary>
        /// 設定画面 端末振動
        /// </summary>
        public const string SettingVibrate = "6_1kw@jAbf*ur";

        /// <summary>
        /// 設定画面 カメラ演出
        /// </summary>
        public const string SettingCameraShake = ")9Vevm8XW#zH:p33";

        /// <summary>
        /// デバイス通知 トークン
        /// </summary>
        public const string DeviceToken = "QFFufAzw-ueoa0=*";

        /// <summary>
        /// マルチクエストのストア制　パスコード
        /// </summary>
        public const string MultiQuestPassCode = "*zVWq&DH=h";

        /// <summary>
        /// ResetUserでかぶらないようにプレイヤープレファレンスを変更
        /// </summary>
        public const string ResetUser = "fbSP.RH%eEek@#6#";
        
        #region Audit情報送信フラグ

        /// <summary>
        /// Jailbrokenをサーバーに送ったかフラグ
        /// </summary>
        public const string HasSentJailBroken = "%Q1HtFc.Y9OkRw1+";

        #endregion

        #region AP全回復

        /// <summary>
        /// AP全回復通知をみるかどうか
        /// </summary>
        public const string ApFullRecoveryNotificationEnable = "mgbDKTLwVynK=dUa";

        #endregion

        #region アプリストアレビュー

        /// <summary>
        /// レビューを促すダイアログを表示したか
        /// </summary>
        public const string AskedReview = "5acisB61H%&/6Y#J";

        #endregion

        #region PushNotification

        /// <summary>
        /// Keys in this region have no summary and are left undescribed.
        /// </summary>
        public const string EventPushNotificationKey = "115w+yJwgCz!?";

        public const string GvGNotificationEnabled = "8u9gDdY83/mYR8a3";

        public const string GvGPushNotificationKey = "Np2!MXbmTz#-j-r#";

        #endregion

        #region 端末クラッシュ対策リポート

        /// <summary>
        /// バージョンごとに削除処理実行
        /// </summary>
        public const string CacheClearVersion116 = "=M!z88YAvOUen1mq";


        #endregion
    }
}
