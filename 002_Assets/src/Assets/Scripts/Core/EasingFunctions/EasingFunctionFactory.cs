/*
 * Maps each EaseType to one shared easing-function instance, built once when the class is first
 * used, and hands those instances out through Create. Every caller that asks for the same EaseType
 * gets the same object, so a function that kept state would share it between callers; the
 * ease-out, linear, punch, shake and spring classes in this document keep none. A type with no
 * entry yields null rather than an exception.
 */
using Assets.Scripts.Core.EasingFunctions.ConcreteFunctions;
using System.Collections.Generic;

namespace Assets.Scripts.Core.EasingFunctions
{
    /// <summary>
    /// イージング関数の生成を取り扱うクラス
    /// </summary>
    public static class EasingFunctionFactory
    {
        /// <summary>
        /// The collection initializer calls Add once per entry, so a repeated key would throw
        /// during type initialization and every later use of the class would fail with
        /// TypeInitializationException. Each key should match the EaseType its instance reports, as
        /// the shown classes do, because Create looks up only by key. Punch and Shake return
        /// offsets around zero rather than positions between start and target.
        /// </summary>
        private static readonly Dictionary<EaseType, IEasingFunction> EasingFunctions = new Dictionary
            <EaseType, IEasingFunction>()
        {
            //EaseType.後ろに戻ってから進む, ケーブルカー状に動くイージング関数クラス
            {EaseType.EaseInBack, new EaseInBack()},
            //EaseType.和らいで、弾く, バウンドする球状に動くイージング関数クラス
            {EaseType.EaseInBounce, new EaseInBounce()},
            //EaseType.円を描くように加速, 円弧を描くように動くイージング関数クラス
            {EaseType.EaseInCirc, new EaseInCirc()},
            //EaseType.3次関数状に加速, 3次関数状に動くイージング関数クラス
            {EaseType.EaseInCubic, new EaseInCubic()},
            //EaseType.バネ型, バネ型に動くイージング関数クラス
            {EaseType.EaseInElastic, new EaseInElastic()},
            //EaseType.指数関数状に加速, 指数関数状に動くイージング関数クラス
            {EaseType.EaseInExpo, new EaseInExpo()},
            //EaseType.最初と最後を少し戻って進む, ケーブルカー状（左右）に動くイージング関数クラス
            {EaseType.EaseInOutBack, new EaseInOutBack()},
            //EaseType.徐に弾く,バウンドする球状（左右）に動くイージング関数クラス
            {EaseType.EaseInOutBounce, new EaseInOutBounce()},
            //EaseType.円弧を描くように加速, 円弧を描くように動くイージング関数クラス（左右）
            {EaseType.EaseInOutCirc, new EaseInOutCirc()},
            //EaseType.3次関数状に加速, 3次関数状に動くイージング関数クラス（左右）
            {EaseType.EaseInOutCubic, new EaseInOutCubic()},
            //EaseType.バネ型, バネ型に動くイージング関数クラス（左右）
            {EaseType.EaseInOutElastic, new EaseInOutElastic()},
            //EaseType.指数関数状に加速, 指数関数状に動くイージング関数クラス（左右）
            {EaseType.EaseInOutExpo, new EaseInOutExpo()},
            //EaseType.2次関数状に加速, 2次関数状に動くイージング関数クラス（左右）
            {EaseType.EaseInOutQuad, new EaseInOutQuad()},
            //EaseType.4次関数状に加速, 4次関数状に動くイージング関数クラス（左右）
            {EaseType.EaseInOutQuart, new EaseInOutQuart()},
            //EaseType.5次関数状に加速, 5次関数状に動くイージング関数クラス（左右）
            {EaseType.EaseInOutQuint, new EaseInOutQuint()},
            //EaseType.sinの関数状に加速, sinの関数状に動くイージング関数クラス（左右）
            {EaseType.EaseInOutSine, new EaseInOutSine()},
            //EaseType.2次関数状に加速, 2次関数状に動くイージング関数クラス
            {EaseType.EaseInQuad, new EaseInQuad()},
            //EaseType.4次関数状に加速, 4次関数状に動くイージング関数クラス
            {EaseType.EaseInQuart, new EaseInQuart()},
            //EaseType.5次関数状に加速, 5次関数状に動くイージング関数クラス
            {EaseType.EaseInQuint, new EaseInQuint()},
            //EaseType.sinの関数状に加速, sinの関数状に動くイージング関数クラス
            {EaseType.EaseInSine, new EaseInSine()},
            //EaseType.進んだ後に戻る, ケーブルカー状に動くイージング関数クラス
            { EaseType.EaseOutBack, new EaseOutBack() },
            //EaseType.弾んで徐々に終える, バウンドする球状に動くイージング関数クラス
            { EaseType.EaseOutBounce, new EaseOutBounce() },
            //EaseType.円弧を描くように減速, 円弧を描くように動くイージング関数クラス
            { EaseType.EaseOutCirc, new EaseOutCirc() },
            //EaseType.3次関数状に減速, 3次関数状に動くイージング関数クラス
            { EaseType.EaseOutCubic, new EaseOutCubic() },
            //EaseType.バネ型,バネ型に動くイージング関数クラス
            { EaseType.EaseOutElastic, new EaseOutElastic() },
            //EaseType.指数関数状に減速, 指数関数状に動くイージング関数クラス
            { EaseType.EaseOutExpo, new EaseOutExpo() },
            //EaseType.2次関数状に減速, 2次関数状に動くイージング関数クラス
            { EaseType.EaseOutQuad, new EaseOutQuad() },
            //EaseType.4次関数状に減速, 4次関数状に動くイージング関数クラス
            { EaseType.EaseOutQuart, new EaseOutQuart() },
            //EaseType.5次関数状に減速, 5次関数状に動くイージング関数クラス
            { EaseType.EaseOutQuint, new EaseOutQuint() },
            //EaseType.sinの関数状に減速, sinの関数状に動くイージング関数クラス
            { EaseType.EaseOutSine, new EaseOutSine() },
            //EaseType.リニアイージング関数クラス
            { EaseType.Linear, new Linear() },
            // ステータスだめーじ表示用
            { EaseType.Punch, new Punch() },
            // ステータスだめーじ表示用
            { EaseType.Shake, new Shake() },
            { EaseType.Spring, new Spring() },
            { EaseType.EaseInOutQuadBack, new EaseInOutQuadBack() }
        };
        /// <summary>
        /// パラメータで渡された列挙型に基づいて、イージング関数を生成する
        /// </summary>
        /// <param name="easeType">イージングタイプの列挙型</param>
        /// <returns>引数に与えた列挙型に応じたイージングの関数インスタンス</returns>
        public static IEasingFunction Create(EaseType easeType)
        {
            IEasingFunction easingFunction;
            // TryGetValue looks the key up once and avoids the KeyNotFoundException the indexer
            // would throw; repeated calls with one EaseType return the identical cached object,
            // never a fresh one.
            if (EasingFunctions.TryGetValue(easeType, out easingFunction))
            {
                return easingFunction;
            }
            // Reached for any EaseType without an entry, so callers must check for null before
            // calling Calculate or they get a NullReferenceException.
            return null;
        }
    }
}
