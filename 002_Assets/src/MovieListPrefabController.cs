/*
 * Builds one story version's movie list: Set keeps the story controller and starts a coroutine
 * that fills a vertical scroll view with one movie item per detail.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.StoryMovie;
using UnityEngine;

public class MovieListPrefabController : MonoBehaviour
{
    #region パブリック変数

    [SerializeField]
    public UIScrollViewController ScrollViewController;
    [SerializeField]
    public GameObject MoviePrefab;

    #endregion

    #region プライベート変数

    private StoryMovieController _storyMovieController;

    #endregion

    public void Set(StoryMovieDetailDto[] data, StoryMovieController storyMovieController)
    {
        _storyMovieController = storyMovieController;
        StartCoroutine(ScrollViewController.CreateScrollView(data, MoviePrefab, SetDataToScrollView, ScrollViewType.Vertical));
    }

    private void SetDataToScrollView(GameObject targetObj, StoryMovieDetailDto data, int index)
    {
        var controller = targetObj.GetComponentInChildren<MoviePrefabController>();
        controller.Set(data);

        // Only entries that MoviePrefabController.Set made interactable (CanPlay) get a tap
        // handler, and it passes this item's controller to PlayFullScreenMovie.
        if (controller.Button.interactable)
        {
            controller.Button.OnClickResistOverlapAction(() => _storyMovieController.PlayFullScreenMovie(controller), 2.0f);
        }
    }
}
