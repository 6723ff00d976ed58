/*
 * Holds the options for one fade; each value option stays null until set, and its getter stores a
 * default on first read: Linear easing, a 1-second lifetime, and start and target alpha of 1.
 */
using Assets.Scripts.Core.EasingFunctions;
using UnityEngine.Events;

namespace Assets.Scripts.Components.Common
{
    public class FaderSettings
    {
        // Easingファンクションの種類
        private EaseType? _easeType;

        // Fading running time
        private float? _lifeTime;

        private float? _startAlpha;
        private float? _targetAlpha;

        // events!
        public UnityAction OnStart { get; set; }
        public UnityAction<float> OnUpdate { get; set; }
        /// <summary>
        /// The fader clears this after invoking it, so a settings object reused for another fade
        /// has no completion callback.
        /// </summary>
        public UnityAction OnComplete { get; set; }

        #region properties

        public EaseType EaseType
        {
            // Assigning inside the getter stores the default, so later reads return the stored
            // value.
            get { return _easeType ?? (_easeType = EaseType.Linear).Value; }
            set { _easeType = value; }
        }

        public float LifeTime
        {
            get { return _lifeTime ?? (_lifeTime = 1).Value; }
            set { _lifeTime = value; }
        }

        public float StartAlpha
        {
            get { return _startAlpha ?? (_startAlpha = 1).Value; }
            set { _startAlpha = value; }
        }

        public float TargetAlpha
        {
            get { return _targetAlpha ?? (_targetAlpha = 1).Value; }
            set { _targetAlpha = value; }
        }

        #endregion
    }
}
