/*
 * Thirty-nine members with implicit values 0 to 38 in declaration order, so inserting or moving
 * one renumbers every member after it.
 */
namespace Assets.Scripts.Core
{
    public enum ClientTutorialState
    {
        バトルリザルトからホームへ,
        ホームからダイヤガチャへサブメニュー開く,
        ホームからダイヤガチャへ,
        ダイヤガチャトップ,
        ダイヤガチャ購入ポップアップ,
        ダイヤガチャ結果からホームへ,
        ホームから強化合成へサブメニュー開く,
        ホームから強化合成へ,
        強化合成ベース選択,
        強化合成素材選択,
        強化合成確認,
        強化合成アニメーション,
        強化合成トップからパーティトップへサブメニュー開く,
        強化合成トップからパーティトップへ,
        パーティトップ,
        パーティメンバー編成入れ替え元キャラクター選択,
        パーティメンバー編成入れ替えキャラクター選択,
        パーティメンバー編成セーブ,
        パーティトップからホームへ,
        ホームのバトルメニュー開く,
        バトルメニューのクエスト,
        クエストモード選択,
        クエストタイプ選択,
        クエストステージ選択,
        クエストエリア選択,
        クエスト助っ人選択,
        クエストパーティ選択,
        クエストリザルト,
        /// <summary>
        /// This member is 28; the ten after it run from 29 to 38.
        /// </summary>
        その他機能のチュートリアル終了,
        レイドチュートリアル,
        レイドトップ,
        レイドモード選択,
        レイドステージ選択,
        レイドタイプ選択,
        レイド難易度選択,
        レイド助っ人選択,
        レイドパーティ選択,
        レイド交換所,
        レイド景品選択
    }
}
