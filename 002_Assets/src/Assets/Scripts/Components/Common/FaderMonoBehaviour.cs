/*
 * Runs one alpha fade per component. Settings are assigned, Start resets elapsed time and picks
 * the easing function, and each Update advances time, eases from StartAlpha toward TargetAlpha and
 * hands the alpha to the update callback. That callback defaults to writing alpha into the _Color
 * of every material under this object. Once alpha is within 0.01 of the target, OnComplete fires
 * and the component destroys itself, so a later Fade call adds a fresh one.
 */
using System.Linq;
using Assets.Scripts.Core.EasingFunctions;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Components.Common
{
    public class FaderMonoBehaviour : MonoBehaviour
    {
        private FaderSettings _faderSettings;

        // 毎フレーム呼ばれるアクション
        private UnityAction<float> _onUpdate;

        // 経過時間
        private float _runningTime;

        // 現在のAlpha値
        private float _nowAlpha;

        // フェーディング実行中フラグ
        private bool _isRunning;

        // Easingファンクション
        private IEasingFunction _easingFunction;

        public FaderSettings FaderSettings
        {
            get { return _faderSettings; }

            set
            {
                // Only the first assignment finds no settings; Unity's own Start call then begins
                // the run, while later assignments restart it here.
                var isFirst = _faderSettings == null;
                // Null is ignored, keeping the previous settings and run.
                if (value == null) return;
                _faderSettings = value;

                if (!isFirst)
                {
                    Start();
                }
            }
        }

        public UnityAction<float> OnUpdate
        {
            get
            {
                if (_onUpdate != null)
                {
                    return _onUpdate;
                }
                // Resolved on first use and kept for the component's lifetime.
                _onUpdate = FaderSettings.OnUpdate ?? OnUpdateDefault;
                return _onUpdate;
            }
        }

        /// <summary>
        /// デフォルト動作について
        /// this.gameObjectの中にあるRendererを全て参照して
        /// Renderer.materialsで全てのマテリアルを取得してalphaを変更します
        /// ※マテリアルの _Color プロパティにalphaが存在することが条件
        /// </summary>
        /// <param name="alpha"></param>
        private void OnUpdateDefault(float alpha)
        {
            // Renderer.materials gives per-renderer material instances, so alpha changes affect
            // only this object's renderers.
            var materials = gameObject.GetComponentsInChildren<Renderer>()
                .SelectMany(x => x.materials)
                .ToArray();

            if (!materials.Any())
            {
                return;
            }

            foreach (var material in materials)
            {
                // Material.color reads and writes _Color, so materials without it are skipped.
                if (!material.HasProperty("_Color"))
                {
                    continue;
                }
                var color = material.color;
                color.a = alpha;
                material.color = color;
            }
        }

        public void StopFade()
        {
            // Update then returns early; elapsed time is kept, and assigning settings again
            // restarts from StartAlpha.
            _isRunning = false;
        }

        private void Start()
        {
            _nowAlpha = FaderSettings.StartAlpha;
            _isRunning = true;
            _runningTime = 0;
            // The easing function is chosen once per run.
            _easingFunction = EasingFunctionFactory.Create(FaderSettings.EaseType);
        }

        private void Update()
        {
            if (!_isRunning) return;

            // 全フェードが終わったら
            if (System.Math.Abs(_nowAlpha - FaderSettings.TargetAlpha) <= 0.01)
            {
                if (FaderSettings.OnComplete != null)
                {
                    FaderSettings.OnComplete.Invoke();
                    FaderSettings.OnComplete = null;
                }
                // Removes only this component, not the GameObject.
                Destroy(this);
                return;
            }

            var percentage = CalcPercentage();
            _nowAlpha = _easingFunction.Calculate(FaderSettings.StartAlpha, FaderSettings.TargetAlpha, percentage);
            OnUpdate(_nowAlpha);
        }

        /// <summary>
        /// 進行率を計算する
        /// 0.0f to 1.0fで表す
        /// </summary>
        /// <returns></returns>
        private float CalcPercentage()
        {
            _runningTime += Time.deltaTime;

            // Example: LifeTime 2 and 0.5 s elapsed gives 0.25; the cap at 1 keeps the eased value
            // at the target once time runs out, and a LifeTime of 0 yields 1 on the first frame.
            return System.Math.Min(_runningTime / FaderSettings.LifeTime, 1);
        }
    }
}
