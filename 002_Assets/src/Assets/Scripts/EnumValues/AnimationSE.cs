/*
 * Explicit codes grouped by hundreds: 101 to 103, 201 to 203, 301, 401 to 407, and 901. A new
 * member needs a value that is not used yet.
 */
namespace Assets.Scripts.EnumValues
{
    public enum AnimationSE
    {
        強化素材投入時 = 101,
        強化素材投入後の発光時 = 102,
        強化レベルアッププラスアップ = 103,

        進化素材投入時 = 201,
        進化進むアイコン高速回転 = 202,
        進化はじける時 = 203,

        強化進化素材出現 = 301,

        ガチャジッパー開く = 401,
        ガチャ箱開く = 402,
        ガチャつまみ回転毎 = 403,
        ガチャアイテムが飛び出す = 404,
        ガチャアイテムが降りてくる = 405,
        ガチャアイテムが降りてきて静止後 = 406,
        レア6確定時の出だし = 407,

        最後にキラーン = 901,
    }
}
