/*
 * Assigns sorting layers to battle characters by their vertical position, and caches each
 * renderer's layer name under its instance ID. SetCharacterSortingLayer orders players and
 * non-null enemies by their parent's y, highest first, and gives the character at index i the
 * layer "MiddleGround{i}". It changes every renderer under that character's grandparent except
 * those whose recorded layer is Particle, BackGround or ForeGround. The cache is filled when a
 * renderer is first checked and updated on every set, which lets repeated calls skip writes that
 * change nothing.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using UnityEngine;

namespace Assets.Scripts.Core.Battle.BattleCore
{
    /// <summary>
    /// レイヤー管理
    /// </summary>
    public class BattleSortingLayer
    {
        protected const string MiddleGroundLayerNameFormat = "MiddleGround{0}";
        protected readonly BattleManager BattleManager;

        /// <summary>
        /// Last known layer name per renderer, keyed by GetInstanceID.
        /// </summary>
        private readonly Dictionary<int, string> _sortingLayers = new Dictionary<int, string>();
        /// <summary>
        /// Renderers on these three layers are never moved to a MiddleGround layer.
        /// </summary>
        private readonly System.Func<string, bool> _canResetSortingLayerFunc =
            (sortingLayerName) =>
                sortingLayerName != "Particle" &&
                sortingLayerName != "BackGround" &&
                sortingLayerName != "ForeGround";

        public BattleSortingLayer()
        {
            BattleManager = SingletonMonoBehaviour<BattleManager>.Instance;
        }

        public virtual IEnumerator Initialize()
        {
            yield break;
        }

        /// <summary>
        /// ソートをしたかどうか(パース変更用）
        /// </summary>
        public bool IsResetSortingLayer { get; set; }

        /// <summary>
        /// SortingLayerを設定できるか
        /// </summary>
        /// <param name="targetRenderer"></param>
        /// <returns></returns>
        public bool CanResetSortingLayer(Renderer targetRenderer)
        {
            var id = targetRenderer.GetInstanceID();
            // On first sight the renderer's current layer is recorded. After that only the cached
            // value is consulted, so a layer changed elsewhere goes unseen.
            if (!_sortingLayers.ContainsKey(id))
            {
                var sortingLayerName = targetRenderer.sortingLayerName;
                AddSortingLayerName(id, sortingLayerName);
            }
            return _canResetSortingLayerFunc(_sortingLayers[id]);
        }

        /// <summary>
        /// SortingLayerを設定する
        /// </summary>
        /// <param name="targetRenderer"></param>
        /// <param name="sortingLayerName"></param>
        public void SetSortingLayerName(Renderer targetRenderer, string sortingLayerName)
        {
            var id = targetRenderer.GetInstanceID();
            // Skips the property write when the cache already holds this name.
            if (_sortingLayers.ContainsKey(id) && _sortingLayers[id] == sortingLayerName) return;

            AddSortingLayerName(id, sortingLayerName);
            targetRenderer.sortingLayerName = sortingLayerName;
        }

        /// <summary>
        /// キャラクターのレイヤーを設定する
        /// </summary>
        /// <param name="isForced"></param>
        public virtual void SetCharacterSortingLayer(bool isForced = false)
        {
            // For example, players at y 2 and 0 and an enemy at y 1 get MiddleGround0,
            // MiddleGround1 and MiddleGround2 in that order. Only enemies are null-filtered.
            var characterControllers =
                BattleManager.Players.Concat(BattleManager.Enemies.Where(x => x != null))
                    .OrderByDescending(x => x.transform.parent.position.y)
                    .ToArray();
            for (var index = 0; index < characterControllers.Length; index++)
            {
                var sortingLayerName = string.Format(MiddleGroundLayerNameFormat, index);
                SetSortingLayerName(characterControllers[index], sortingLayerName, isForced);
            }

            IsResetSortingLayer = false;
        }

        /// <summary>
        /// キャラクターのレイヤー名設定
        /// </summary>
        /// <param name="characterController"></param>
        /// <param name="sortingLayerName"></param>
        /// <param name="isForced"></param>
        protected void SetSortingLayerName(AbstractCharacterController characterController, string sortingLayerName, bool isForced)
        {
            // Renderers are collected from the grandparent, including inactive ones. If all of
            // them are named "Guard", nothing is changed.
            var characterRenderers = characterController.transform.parent.parent.GetComponentsInChildren<Renderer>(true);
            var characterRenderer = characterRenderers.FirstOrDefault(x => x.name != "Guard");
            if (characterRenderer == null)
                return;

            // 強制的に変える
            if (!isForced)
            {
                // Without isForced, a character whose recorded layer already matches is left
                // alone.
                if (characterController.SortingLayerName.Value == sortingLayerName) return;
            }

            characterRenderers
                .Where(x => CanResetSortingLayer(x))
                .ForEach(x =>
                {
                    SetSortingLayerName(x, sortingLayerName);
                });

            // Recorded on the controller so that the next unforced call can return early.
            characterController.SortingLayerName.Value = sortingLayerName;
        }

        private void AddSortingLayerName(int instanceId, string sortingLayerName)
        {
            _sortingLayers[instanceId] = sortingLayerName;
        }
    }
}
