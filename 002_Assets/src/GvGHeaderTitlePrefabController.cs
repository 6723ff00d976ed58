/*
 * Sets a header label's text, and SetTopHeader also fixes the font size to 42 before writing.
 */
using UnityEngine;
using UnityEngine.UI;

public class GvGHeaderTitlePrefabController : MonoBehaviour
{
    public Text HeaderText;
    
    public void Set(string text)
    {
        HeaderText.text = text;
    }
    
    public void SetTopHeader(string text)
    {
        HeaderText.fontSize = 42;
        Set(text);
    }
}
