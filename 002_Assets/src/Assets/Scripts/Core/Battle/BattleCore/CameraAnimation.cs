/*
 * Animates a battle camera's position and orthographic size frame by frame through coroutines that
 * each report to an IObserver<Unit>. Every timed animation reads its start value, accumulates
 * Time.deltaTime until a fixed duration passes or the token is cancelled, feeds the elapsed
 * fraction to an easing function, then snaps to the final value and sends OnNext followed by
 * OnCompleted. Exceptions thrown while stepping go to OnError and end the coroutine. Target
 * positions come from the CameraController's base positions or from the camera's current position,
 * and the shake methods share one stored start position. The (observer, cancel) signature matches
 * the form UniRx's Observable.FromCoroutine accepts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Core.EasingFunctions;
using Burst.Shared.Dto.Battle.Const;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.Core.Battle.BattleCore
{
    /// <summary>
    /// Wraps one CameraController and its Camera component; holds no per-animation state except
    /// _animationStartPosition, so starting several shakes at once makes them overwrite each
    /// other's restore point.
    /// </summary>
    public class CameraAnimation
    {
        /// <summary>
        /// Only ZoomCameraAsync reads this; it maps each value to a target orthographic size.
        /// </summary>
        public enum MotionType
        {
            Default,
            PlayerAttack,
            BurstAttack,
            TargetMode,
            EncountBoss,
        }

        /// <summary>
        /// Keys for _shakeTimes and _shakeWidthes; every value declared here has an entry in both
        /// dictionaries.
        /// </summary>
        public enum ShakeType
        {
            Default,
            Critical,
            OverKill,
            ShieldBreak,
        }

        /// <summary>
        /// Orthographic size is half the visible height, so a smaller value zooms in: 5 is the
        /// tightest view, 7 the default, and 7.5 shows slightly more than default.
        /// </summary>
        private const float OrthographicSizeZoomImpact = 7.5f;
        private const float OrthographicSizeDefault = 7;
        private const float OrthographicSizeZoom = 6;
        private const float OrthographicSizeZoomMax = 5;
        /// <summary>
        /// Duration in seconds of every move animation, measured by summed frame deltas; at 60 fps
        /// this is about 12 frames.
        /// </summary>
        private const float MovingSpeed = 0.2f;
        private const float ZoomSpeed = 0.2f;
        /// <summary>
        /// Besides setting the sine frequency of the unbounded shakes, this value is also the x
        /// offset added in ForcusPlayerAttackAsync.
        /// </summary>
        private const float ShakeSpeed = 1.5f;
        /// <summary>
        /// Divisor for the sine offset, so each frame of an unbounded shake moves the camera by at
        /// most 1/7, about 0.143 units.
        /// </summary>
        private const float ShakeWidth = 7;
        private const float ShakeHeight = 7;
        /// <summary>
        /// Width passed to the Shake easing by HorizontalFixedShakeAsync, and the vertical
        /// counterpart by VerticalFixedShakeAsync.
        /// </summary>
        private const float ShakeFixedWidth = 0.7f;
        private const float ShakeFixedHeight = 0.7f;

        private readonly CameraController _cameraController;
        private readonly Camera _camera;
        /// <summary>
        /// Restore point for the shake methods, written at the start of each shake; the fixed
        /// shakes snap back to whatever it holds when they finish.
        /// </summary>
        private Vector3 _animationStartPosition;

        /// <summary>
        /// Duration in seconds of VerticalHorizontalFixedShakeAsync for each shake type;
        /// ShieldBreak runs 0.3 s, the others 0.2 s.
        /// </summary>
        private readonly Dictionary<ShakeType, float> _shakeTimes = new Dictionary<ShakeType, float>
        {
            { ShakeType.Default, 0.2f },
            { ShakeType.Critical, 0.2f },
            { ShakeType.OverKill, 0.2f },
            { ShakeType.ShieldBreak, 0.3f },
        };

        /// <summary>
        /// Width handed to the Shake easing for both axes; Critical uses half the Default width and
        /// ShieldBreak the largest.
        /// </summary>
        private readonly Dictionary<ShakeType, float> _shakeWidthes = new Dictionary<ShakeType, float>
        {
            { ShakeType.Default, 0.3f },
            { ShakeType.Critical, 0.15f },
            { ShakeType.OverKill, 0.3f },
            { ShakeType.ShieldBreak, 0.5f },
        };

        /// <summary>
        /// If the controller's GameObject has no Camera component, _camera stays null and every
        /// zoom method exits at once.
        /// </summary>
        public CameraAnimation(CameraController cameraController)
        {
            _cameraController = cameraController;
            _camera = _cameraController.GetComponent<Camera>();
        }

        /// <summary>
        /// Unity's bool conversion treats a destroyed controller as false, so a step after the
        /// camera object is destroyed is skipped instead of throwing.
        /// </summary>
        private void SetCameraPosition(Vector3 position)
        {
            if (!_cameraController)
            {
                return;
            }

            _cameraController.transform.position = position;
        }

        private void SetOrthographicSize(float size)
        {
            if (!_camera)
            {
                return;
            }

            _camera.orthographicSize = size;
        }

        /// <summary>
        /// Resets the zoom instantly with no animation or observer notification.
        /// </summary>
        public void ZoomHomeCamera()
        {
            if (!_camera)
            {
                return;
            }

            _camera.orthographicSize = OrthographicSizeDefault;
        }

        /// <summary>
        /// Eases the size from its current value to 7.5 over 0.2 s with a cubic ease-in, so the
        /// change starts slowly and speeds up toward the end.
        /// </summary>
        public IEnumerator ZoomBurstChainAsync(
            IObserver<Unit> observer, CancellationToken cancel)
        {
            // Exiting here sends nothing to the observer, so a subscriber waiting for completion
            // gets neither OnNext nor OnCompleted.
            if (!_camera)
            {
                yield break;
            }

            // Elapsed time is startTime plus summed deltas rather than re-reading Time.time, so
            // the fraction follows the frames actually rendered.
            float startTime = Time.time;
            float currentTime = Time.time;
            IEasingFunction easingFunction = EasingFunctionFactory.Create(EaseType.EaseInCubic);
            float fromSize = _camera.orthographicSize;

            // Cancellation only stops the stepping; the code after the loop still snaps to the
            // target and completes the observer.
            while (currentTime < startTime + ZoomSpeed && !cancel.IsCancellationRequested)
            {
                try
                {
                    // The fraction runs from 0 to just under 1; for example, after six 1/60 s
                    // frames the sum is 0.1 s and the fraction is 0.1 / 0.2 = 0.5.
                    float percentage = (currentTime - startTime) / ZoomSpeed;
                    float size = easingFunction.Calculate(fromSize, OrthographicSizeZoomImpact, percentage);
                    SetOrthographicSize(size);
                    currentTime += Time.deltaTime;
                }
                catch (System.Exception ex)
                {
                    observer.OnError(ex);
                    yield break;
                }

                // C# forbids yield return inside a try that has a catch clause, so the frame wait
                // sits after the try block.
                yield return null;
            }

            // Setting the exact target here covers the last partial step the loop never reaches
            // and the cancelled case.
            SetOrthographicSize(OrthographicSizeZoomImpact);
            observer.OnNext(Unit.Default);
            observer.OnCompleted();
        }

        /// <summary>
        /// Same timing as ZoomBurstChainAsync but with linear easing and a target chosen from the
        /// motion type.
        /// </summary>
        public IEnumerator ZoomCameraAsync(
            IObserver<Unit> observer, CancellationToken cancel, MotionType typeMotion)
        {
            if (!_camera)
            {
                yield break;
            }

            float toSize;
            // BurstAttack and EncountBoss go to 5, PlayerAttack and TargetMode to 6, and Default
            // to 7.
            switch (typeMotion)
            {
                case MotionType.BurstAttack:
                case MotionType.EncountBoss:
                    toSize = OrthographicSizeZoomMax;
                    break;
                case MotionType.PlayerAttack:
                case MotionType.TargetMode:
                    toSize = OrthographicSizeZoom;
                    break;
                default:
                    toSize = OrthographicSizeDefault;
                    break;
            }

            float startTime = Time.time;
            float currentTime = Time.time;
            IEasingFunction easingFunction = EasingFunctionFactory.Create(EaseType.Linear);
            float fromSize = _camera.orthographicSize;

            while (currentTime < startTime + ZoomSpeed && !cancel.IsCancellationRequested)
            {
                try
                {
                    float percentage = (currentTime - startTime) / ZoomSpeed;
                    float size = easingFunction.Calculate(fromSize, toSize, percentage);
                    SetOrthographicSize(size);
                    currentTime += Time.deltaTime;
                }
                catch (System.Exception ex)
                {
                    observer.OnError(ex);
                    yield break;
                }

                yield return null;
            }

            SetOrthographicSize(toSize);
            observer.OnNext(Unit.Default);
            observer.OnCompleted();
        }

        /// <summary>
        /// Moves the camera near the boss over MovingSpeed with a quartic ease-out, so most of the
        /// travel happens early and it settles gently.
        /// </summary>
        public IEnumerator ForcusBossEncountAsync(
            IObserver<Unit> observer, CancellationToken cancel, Vector3 bossPosition)
        {
            if (!_cameraController)
            {
                yield break;
            }

            float startTime = Time.time;
            float currentTime = Time.time;
            IEasingFunction easingFunction = EasingFunctionFactory.Create(EaseType.EaseOutQuart);
            Vector3 from = _cameraController.transform.position;
            // The target is offset from the boss by +1.1 in x and -1.2 in y, and keeps the base z
            // so the camera depth does not change; a boss at (4, 2) gives (5.1, 0.8).
            Vector3 to = new Vector3(
                bossPosition.x + 1.1f,
                bossPosition.y - 1.2f,
                _cameraController.CameraBasePosition.z);

            // Each axis is eased separately with the same fraction, so the three axes start and
            // arrive together.
            while (currentTime < startTime + MovingSpeed && !cancel.IsCancellationRequested)
            {
                try
                {
                    float percentage = (currentTime - startTime) / MovingSpeed;
                    float positionX = easingFunction.Calculate(from.x, to.x, percentage);
                    float positionY = easingFunction.Calculate(from.y, to.y, percentage);
                    float positionZ = easingFunction.Calculate(from.z, to.z, percentage);
                    SetCameraPosition(new Vector3(positionX, positionY, positionZ));
                    currentTime += Time.deltaTime;
                }
                catch (System.Exception ex)
                {
                    observer.OnError(ex);
                    yield break;
                }

                yield return null;
            }

            SetCameraPosition(to);
            observer.OnNext(Unit.Default);
            observer.OnCompleted();
        }

        /// <summary>
        /// Moves toward the enemy side for a player's attack, keeping the base height and depth.
        /// </summary>
        public IEnumerator ForcusPlayerAttackAsync(IObserver<Unit> observer, CancellationToken cancel)
        {
            if (!_cameraController)
            {
                yield break;
            }

            float startTime = Time.time;
            float currentTime = Time.time;
            IEasingFunction easingFunction = EasingFunctionFactory.Create(EaseType.EaseOutQuart);
            Vector3 from = _cameraController.transform.position;
            // The x target is the enemy-side base x plus 1.5; for example an enemy-side x of 5
            // gives a target x of 6.5.
            Vector3 to = new Vector3(
                _cameraController.CameraBasePositionEnemySide.x,
                _cameraController.CameraBasePosition.y,
                _cameraController.CameraBasePosition.z) + new Vector3(ShakeSpeed, 0, 0);

            while (currentTime < startTime + MovingSpeed && !cancel.IsCancellationRequested)
            {
                try
                {
                    float percentage = (currentTime - startTime) / MovingSpeed;
                    float positionX = easingFunction.Calculate(from.x, to.x, percentage);
                    float positionY = easingFunction.Calculate(from.y, to.y, percentage);
                    float positionZ = easingFunction.Calculate(from.z, to.z, percentage);
                    SetCameraPosition(new Vector3(positionX, positionY, positionZ));
                    currentTime += Time.deltaTime;
                }
                catch (System.Exception ex)
                {
                    observer.OnError(ex);
                    yield break;
                }

                yield return null;
            }

            SetCameraPosition(to);
            observer.OnNext(Unit.Default);
            observer.OnCompleted();
        }

        /// <summary>
        /// Mirror of ForcusPlayerAttackAsync toward the player side, with the 1.5 offset applied in
        /// the negative x direction.
        /// </summary>
        public IEnumerator ForcusEnemyAttackAsync(IObserver<Unit> observer, CancellationToken cancel)
        {
            if (!_cameraController)
            {
                yield break;
            }

            float startTime = Time.time;
            float currentTime = Time.time;
            IEasingFunction easingFunction = EasingFunctionFactory.Create(EaseType.EaseOutQuart);
            Vector3 from = _cameraController.transform.position;
            Vector3 to = new Vector3(
                _cameraController.CameraBasePositionPlayerSide.x,
                _cameraController.CameraBasePosition.y,
                _cameraController.CameraBasePosition.z) + new Vector3(-1.5f, 0, 0);

            while (currentTime < startTime + MovingSpeed && !cancel.IsCancellationRequested)
            {
                try
                {
                    float percentage = (currentTime - startTime) / MovingSpeed;
                    float positionX = easingFunction.Calculate(from.x, to.x, percentage);
                    float positionY = easingFunction.Calculate(from.y, to.y, percentage);
                    float positionZ = easingFunction.Calculate(from.z, to.z, percentage);
                    SetCameraPosition(new Vector3(positionX, positionY, positionZ));
                    currentTime += Time.deltaTime;
                }
                catch (System.Exception ex)
                {
                    observer.OnError(ex);
                    yield break;
                }

                yield return null;
            }

            SetCameraPosition(to);
            observer.OnNext(Unit.Default);
            observer.OnCompleted();
        }

        /// <summary>
        /// Centres the camera on the given position in x and y while keeping the base depth.
        /// </summary>
        public IEnumerator ForcusBurstAttackAsync(IObserver<Unit> observer,
            CancellationToken cancel, Vector3 position)
        {
            if (!_cameraController)
            {
                yield break;
            }

            float startTime = Time.time;
            float currentTime = Time.time;
            IEasingFunction easingFunction = EasingFunctionFactory.Create(EaseType.EaseOutQuart);
            Vector3 from = _cameraController.transform.position;
            Vector3 to = new Vector3(position.x, position.y, _cameraController.CameraBasePosition.z);

            while (currentTime < startTime + MovingSpeed && !cancel.IsCancellationRequested)
            {
                try
                {
                    float percentage = (currentTime - startTime) / MovingSpeed;
                    float positionX = easingFunction.Calculate(from.x, to.x, percentage);
                    float positionY = easingFunction.Calculate(from.y, to.y, percentage);
                    float positionZ = easingFunction.Calculate(from.z, to.z, percentage);
                    SetCameraPosition(new Vector3(positionX, positionY, positionZ));
                    currentTime += Time.deltaTime;
                }
                catch (System.Exception ex)
                {
                    observer.OnError(ex);
                    yield break;
                }

                yield return null;
            }

            SetCameraPosition(to);
            observer.OnNext(Unit.Default);
            observer.OnCompleted();
        }

        /// <summary>
        /// Returns the camera to CameraBasePosition over MovingSpeed with a quartic ease-out.
        /// </summary>
        public IEnumerator HomePositionAsync(IObserver<Unit> observer, CancellationToken cancel)
        {
            if (!_cameraController)
            {
                yield break;
            }

            float startTime = Time.time;
            float currentTime = Time.time;
            IEasingFunction easingFunction = EasingFunctionFactory.Create(EaseType.EaseOutQuart);
            Vector3 from = _cameraController.transform.position;
            // The final snap uses this copy taken at the start, while the loop below re-reads
            // CameraBasePosition on every frame.
            Vector3 basePosition = _cameraController.CameraBasePosition;

            while (currentTime < startTime + MovingSpeed && !cancel.IsCancellationRequested)
            {
                try
                {
                    float percentage = (currentTime - startTime) / MovingSpeed;
                    float positionX = easingFunction
                        .Calculate(from.x, _cameraController.CameraBasePosition.x, percentage);
                    float positionY = easingFunction
                        .Calculate(from.y, _cameraController.CameraBasePosition.y, percentage);
                    float positionZ = easingFunction
                        .Calculate(from.z, _cameraController.CameraBasePosition.z, percentage);
                    SetCameraPosition(new Vector3(positionX, positionY, positionZ));
                    currentTime += Time.deltaTime;
                }
                catch (System.Exception ex)
                {
                    observer.OnError(ex);
                    yield break;
                }

                yield return null;
            }

            SetCameraPosition(basePosition);
            observer.OnNext(Unit.Default);
            observer.OnCompleted();
        }

        /// <summary>
        /// Shifts the camera 3.3 units toward negative x from wherever it currently is, so repeated
        /// calls keep moving it further.
        /// </summary>
        public IEnumerator ForwardPositionAsync(IObserver<Unit> observer, CancellationToken cancel)
        {
            if (!_cameraController)
            {
                yield break;
            }

            float startTime = Time.time;
            float currentTime = Time.time;
            IEasingFunction easingFunction = EasingFunctionFactory.Create(EaseType.EaseOutQuart);
            Vector3 from = _cameraController.transform.position;
            // Relative to the current position; starting at x = 2 the target is x = -1.3.
            Vector3 to = _cameraController.transform.position + new Vector3(-3.3f, -0, 0);

            while (currentTime < startTime + MovingSpeed && !cancel.IsCancellationRequested)
            {
                try
                {
                    float percentage = (currentTime - startTime) / MovingSpeed;
                    float positionX = easingFunction.Calculate(from.x, to.x, percentage);
                    float positionY = easingFunction.Calculate(from.y, to.y, percentage);
                    float positionZ = easingFunction.Calculate(from.z, to.z, percentage);
                    SetCameraPosition(new Vector3(positionX, positionY, positionZ));
                    currentTime += Time.deltaTime;
                }
                catch (System.Exception ex)
                {
                    observer.OnError(ex);
                    yield break;
                }

                yield return null;
            }

            SetCameraPosition(to);
            observer.OnNext(Unit.Default);
            observer.OnCompleted();
        }

        /// <summary>
        /// Shifts the camera 3.3 units along x relative to its current position; the direction
        /// depends on which side acts.
        /// </summary>
        public IEnumerator BackwardPositionAsync(
            IObserver<Unit> observer, CancellationToken cancel, BattleConstBase.PlayerType playerType)
        {
            if (!_cameraController)
            {
                yield break;
            }

            float startTime = Time.time;
            float currentTime = Time.time;
            IEasingFunction easingFunction = EasingFunctionFactory.Create(EaseType.EaseOutQuart);
            Vector3 from = _cameraController.transform.position;
            // Player moves toward positive x (+3.3); any other player type moves toward negative
            // x, the same direction ForwardPositionAsync uses.
            Vector3 to = playerType == BattleConstBase.PlayerType.Player
                ? _cameraController.transform.position + new Vector3(3.3f, -0, 0)
                : _cameraController.transform.position + new Vector3(-3.3f, -0, 0);

            while (currentTime < startTime + MovingSpeed && !cancel.IsCancellationRequested)
            {
                try
                {
                    float percentage = (currentTime - startTime) / MovingSpeed;
                    float positionX = easingFunction.Calculate(from.x, to.x, percentage);
                    float positionY = easingFunction.Calculate(from.y, to.y, percentage);
                    float positionZ = easingFunction.Calculate(from.z, to.z, percentage);
                    SetCameraPosition(new Vector3(positionX, positionY, positionZ));
                    currentTime += Time.deltaTime;
                }
                catch (System.Exception ex)
                {
                    observer.OnError(ex);
                    yield break;
                }

                yield return null;
            }

            SetCameraPosition(to);
            observer.OnNext(Unit.Default);
            observer.OnCompleted();
        }

        /// <summary>
        /// Jitters the camera in x every frame until the token is cancelled; it has no duration of
        /// its own.
        /// </summary>
        public IEnumerator HorizontalShakeAsync(IObserver<Unit> observer, CancellationToken cancel)
        {
            if (!_cameraController)
            {
                yield break;
            }

            // Only the start position is recorded; the loop below does not read it.
            _animationStartPosition = _cameraController.transform.position;

            // Ends only on cancellation, after which OnNext and OnCompleted are sent.
            while (!cancel.IsCancellationRequested)
            {
                try
                {
                    // Skipped while Time.timeScale is about zero, so the camera does not jitter
                    // when the game is paused.
                    if (!Mathf.Approximately(Time.timeScale, 0))
                    {
                        // The offset sin(frameCount × 1.5) / 7 is added to the position the
                        // previous frame left, so the offsets accumulate instead of swinging
                        // around a fixed centre.
                        SetCameraPosition(new Vector3(
                            _cameraController.transform.position.x + Mathf
                                .Sin(Time.frameCount * ShakeSpeed) / ShakeWidth,
                            _cameraController.transform.position.y,
                            _cameraController.transform.position.z));
                    }
                }
                catch (System.Exception ex)
                {
                    observer.OnError(ex);
                    yield break;
                }

                yield return null;
            }

            observer.OnNext(Unit.Default);
            observer.OnCompleted();
        }

        /// <summary>
        /// A bounded 0.3 s horizontal shake that starts from CameraBasePosition, not from the
        /// current position.
        /// </summary>
        public IEnumerator HorizontalFixedShakeAsync(IObserver<Unit> observer, CancellationToken cancel)
        {
            if (!_cameraController)
            {
                yield break;
            }

            // Because this is the base position, a camera that was moved away first jumps back to
            // the base before shaking.
            _animationStartPosition = _cameraController.CameraBasePosition;

            float startTime = Time.time;
            float currentTime = Time.time;
            IEasingFunction easingFunction = EasingFunctionFactory.Create(EaseType.Shake);
            Vector3 startPosition = _animationStartPosition;

            while (currentTime < startTime + 0.3f && !cancel.IsCancellationRequested)
            {
                try
                {
                    float percentage = (currentTime - startTime) / 0.3f;
                    // The result of the Shake easing is added to the start x below, so it serves
                    // as an offset rather than an absolute position.
                    float positionX = easingFunction.Calculate(startPosition.x, ShakeFixedWidth, percentage);
                    float deltaTime = Time.deltaTime;

                    // A frame with zero delta, such as while paused, neither moves the camera nor
                    // advances time, so the 0.3 s is measured in unpaused time only.
                    if (!Mathf.Approximately(deltaTime, 0))
                    {
                        SetCameraPosition(new Vector3(
                            startPosition.x + positionX, startPosition.y, startPosition.z));
                        currentTime += deltaTime;
                    }
                }
                catch (System.Exception ex)
                {
                    observer.OnError(ex);
                    yield break;
                }

                yield return null;
            }

            // Restores the stored start position, which another shake may have rewritten during
            // this one.
            SetCameraPosition(_animationStartPosition);
            observer.OnNext(Unit.Default);
            observer.OnCompleted();
        }

        /// <summary>
        /// Vertical twin of HorizontalShakeAsync: it runs until cancellation and skips frames while
        /// timeScale is zero.
        /// </summary>
        public IEnumerator VerticalShakeAsync(IObserver<Unit> observer, CancellationToken cancel)
        {
            if (!_cameraController)
            {
                yield break;
            }

            _animationStartPosition = _cameraController.transform.position;

            while (!cancel.IsCancellationRequested)
            {
                try
                {
                    if (!Mathf.Approximately(Time.timeScale, 0))
                    {
                        // The y offset uses the same sin(frameCount × 1.5) / 7 formula and also
                        // builds up from frame to frame.
                        SetCameraPosition(new Vector3(
                            _cameraController.transform.position.x,
                            _cameraController.transform.position.y +
                                Mathf.Sin(Time.frameCount * ShakeSpeed) / ShakeWidth,
                            _cameraController.transform.position.z));
                    }
                }
                catch (System.Exception ex)
                {
                    observer.OnError(ex);
                    yield break;
                }

                yield return null;
            }

            observer.OnNext(Unit.Default);
            observer.OnCompleted();
        }

        /// <summary>
        /// Vertical twin of HorizontalFixedShakeAsync that starts from the current position rather
        /// than the base position.
        /// </summary>
        public IEnumerator VerticalFixedShakeAsync(IObserver<Unit> observer, CancellationToken cancel)
        {
            if (!_cameraController)
            {
                yield break;
            }

            // Taking the current position keeps any earlier move in place, so the shake returns to
            // that position.
            _animationStartPosition = _cameraController.transform.position;

            float startTime = Time.time;
            float currentTime = Time.time;
            IEasingFunction easingFunction = EasingFunctionFactory.Create(EaseType.Shake);
            Vector3 startPosition = _animationStartPosition;

            while (currentTime < startTime + 0.3f && !cancel.IsCancellationRequested)
            {
                try
                {
                    float percentage = (currentTime - startTime) / 0.3f;
                    float positionY = easingFunction.Calculate(startPosition.y, ShakeFixedHeight, percentage);
                    float deltaTime = Time.deltaTime;

                    if (!Mathf.Approximately(deltaTime, 0))
                    {
                        SetCameraPosition(new Vector3(
                            startPosition.x, startPosition.y + positionY, startPosition.z));
                        currentTime += deltaTime;
                    }
                }
                catch (System.Exception ex)
                {
                    observer.OnError(ex);
                    yield break;
                }

                yield return null;
            }

            SetCameraPosition(_animationStartPosition);
            observer.OnNext(Unit.Default);
            observer.OnCompleted();
        }

        /// <summary>
        /// Shakes both axes from CameraBasePosition with a duration and width chosen by shake type,
        /// then snaps back to the base.
        /// </summary>
        public IEnumerator VerticalHorizontalFixedShakeAsync(
            IObserver<Unit> observer, CancellationToken cancel, ShakeType shakeType)
        {
            if (!_cameraController)
            {
                yield break;
            }

            // These lookups sit outside the try block, so a value with no dictionary entry throws
            // out of the coroutine instead of reaching observer.OnError.
            float shakeTime = _shakeTimes[shakeType];
            float shakeWidth = _shakeWidthes[shakeType];

            // Starting from the base position means the camera first jumps there; for ShieldBreak
            // the shake lasts 0.3 s with width 0.5.
            _animationStartPosition = _cameraController.CameraBasePosition;

            float startTime = Time.time;
            float currentTime = Time.time;
            IEasingFunction easingFunction = EasingFunctionFactory.Create(EaseType.Shake);
            Vector3 startPosition = _animationStartPosition;

            while (currentTime < startTime + shakeTime && !cancel.IsCancellationRequested)
            {
                try
                {
                    float percentage = (currentTime - startTime) / shakeTime;
                    // Both axes share the same width and fraction; the x and y offsets differ only
                    // through the start coordinate passed to the easing.
                    float positionX = easingFunction.Calculate(startPosition.x, shakeWidth, percentage);
                    float positionY = easingFunction.Calculate(startPosition.y, shakeWidth, percentage);
                    float deltaTime = Time.deltaTime;

                    if (!Mathf.Approximately(deltaTime, 0))
                    {
                        SetCameraPosition(new Vector3(
                            startPosition.x + positionX, startPosition.y + positionY, startPosition.z));
                        currentTime += deltaTime;
                    }
                }
                catch (System.Exception ex)
                {
                    observer.OnError(ex);
                    yield break;
                }

                yield return null;
            }

            // Ends on the base position even if the camera was elsewhere before the shake began.
            SetCameraPosition(_animationStartPosition);
            observer.OnNext(Unit.Default);
            observer.OnCompleted();
        }
    }
}
