/*
 * Explicit codes: 5, then 10 to 140 in steps of 10. A new member needs a value that is not used
 * yet.
 */
namespace Assets.Scripts.EnumValues
{
    public enum BGM
    {
        オープニング = 5,
        メインテーマ = 10,
        ホームテーマ = 20,
        バトル勝利のテーマ = 30,
        通常バトル = 40,
        通常バトルボス = 50,
        聖戦ホームテーマ = 60,
        聖戦レイド = 70,
        聖戦RTB = 80,
        聖域バトル = 90,
        聖域バトルボス = 100,
        レイドバトル = 110,
        イベント用のバトル = 120,
        イベント用のバトルボス = 130,
        メンテ画面 = 140,

    }
}
