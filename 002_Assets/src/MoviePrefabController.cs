/*
 * Binds one story movie entry to its UI: Set stores the detail and shows the title, then either
 * enables the button and shows the play icon, or disables the button and shows the unlock
 * condition text.
 */
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.StoryMovie;
using UnityEngine;
using UnityEngine.UI;

public class MoviePrefabController : MonoBehaviour
{
    #region パブリック変数

    [SerializeField]
    public Button Button;
    [SerializeField]
    public Image PlayIcon;
    [SerializeField]
    public GameObject Condition;
    [SerializeField]
    public Text Title;

    public StoryMovieDetailDto DetailDto;

    #endregion

    public void Set(StoryMovieDetailDto data)
    {
        DetailDto = data;
        Title.text = data.Title;
        Button.interactable = data.CanPlay;
        PlayIcon.gameObject.SetActive(data.CanPlay);
        if (!data.CanPlay)
        {
            Condition.SetActive(true);
            Condition.GetComponent<Text>().text = data.Condition;
        }
        else
        {
            Condition.SetActive(false);
            // Unread playable movies get a yellow icon and read ones a white icon; ChangeIconColor
            // applies the read colour later.
            if (!data.IsRead)
            {
                PlayIcon.color = Color.yellow;
            }
            else
            {
                PlayIcon.color = Color.white;
            }
        }
    }

    public void ChangeIconColor()
    {
        PlayIcon.color = Color.white;
    }
}
