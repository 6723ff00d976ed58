/*
 * Debug panel for reading and deleting PlayerPrefs entries by key. A static constructor fills a
 * shared list with a blank first entry followed by one "FieldName:value" entry per public constant
 * of PlayerPrefsKey. Start builds a combo box from that list, scaled to the canvas, and OnGUI
 * draws it every frame. Each public handler calls TryGetKey to turn the selected entry back into
 * the stored key, then deletes or reads that key and writes the outcome to MessageText.
 */
using Assets.Scripts.Core.ClientCache;
using Assets.Scripts.Core.UnityGui;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// PlayerPrefsの削除・取得をする為のコンポーネント
/// </summary>
public class PlayerPrefsDebug : MonoBehaviour
{
    public Canvas MyCanvas; 
    public Text MessageText;
    public Font SystemFont;

    private static readonly List<GUIContent> _comboBoxList;     //ListBoxに渡すリスト
    private readonly GUIStyle _listStyle = new GUIStyle();

    private ComboBox _comboBoxControl;
    private float _canvasScaleX;
    private float _canvasScaleY;

    static PlayerPrefsDebug()
    {
        _comboBoxList = new List<GUIContent>();
        // Index 0 is the blank "nothing selected" entry, which TryGetKey rejects.
        _comboBoxList.Add(new GUIContent(string.Empty));

        //PlayerPrefsKeyクラスの要素を持つフィールド群
        FieldInfo[] fields = typeof(PlayerPrefsKey).GetFields((BindingFlags.Static | BindingFlags.Public));

        //定数のフィールドだけ取り出して、リストに格納する。
        foreach (FieldInfo fi in fields.Where(f => f.IsLiteral))
        {
            // IsLiteral keeps only const fields; for example, a const named Foo with the value
            // "bar" becomes the entry "Foo:bar".
            _comboBoxList.Add(new GUIContent(string.Format("{0}:{1}", fi.Name, fi.GetValue(null))));
        }
    }

    private void Start()
    {
        // The combo box rectangle is given in canvas units and multiplied by these factors; at
        // scale 2, for example, the box sits at (240, 1080) with a size of 600x100.
        _canvasScaleX = MyCanvas.transform.localScale.x;
        _canvasScaleY = MyCanvas.transform.localScale.y;

        _listStyle.font = SystemFont;
        _listStyle.normal.textColor = Color.white;
        _listStyle.onHover.background =
            _listStyle.hover.background = new Texture2D(2, 2);
        _listStyle.padding.left =
            _listStyle.padding.right =
            _listStyle.padding.top =
            _listStyle.padding.bottom = 4;
        // コンボ ボックス コントロールの作成
        var rect = new Rect((120)*_canvasScaleX, (540)*_canvasScaleY, 300 * _canvasScaleX, 50 * _canvasScaleY);
        _comboBoxControl = new ComboBox (rect, _comboBoxList [0], _comboBoxList.ToArray (), "button", "box", _listStyle);
    }

    private void OnGUI()
    {
        // Must run every GUI pass, because ComboBox draws with immediate-mode GUI and updates
        // SelectedItemIndex from there.
        _comboBoxControl.Show ();
    }

    /// <summary>
    /// PlayerPrefsを全て削除
    /// </summary>
    public void OnDeleteAll()
    {
        // Removes every stored preference, not only the keys listed in the combo box.
        PlayerPrefs.DeleteAll();
        MessageText.text = "全てのPlayerPrefsを削除しました。";
    }

    /// <summary>
    /// 指定したKeyのPlayerPrefsを削除
    /// </summary>
    public void OnDeleteKey()
    {
        string key;
        if (TryGetKey(out key) == false)
        {
            return;
        }

        PlayerPrefs.DeleteKey(key);
        MessageText.text = key + " のPlayerPrefsを削除しました。";
    }

    /// <summary>
    /// 指定したKeyのPlayerPrefsを取得
    /// </summary>
    public void OnGetFloat()
    {
        string key;
        if (TryGetKey(out key) == false)
        {
            return;
        }

        MessageText.text = PlayerPrefs.GetFloat(key).ToString();
    }

    /// <summary>
    /// 指定したKeyのPlayerPrefsを取得
    /// </summary>
    public void OnGetInt()
    {
        string key;
        if (TryGetKey(out key) == false)
        {
            return;
        }

        MessageText.text = PlayerPrefs.GetInt(key).ToString();
    }

    /// <summary>
    /// 指定したKeyのPlayerPrefsを取得
    /// </summary>
    public void OnGetString()
    {
        string key;
        if (TryGetKey(out key) == false)
        {
            return;
        }

        MessageText.text = PlayerPrefs.GetString(key);
    }

    /// <summary>
    /// ComboBoxで選択したキーを取得
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    private bool TryGetKey(out string key)
    {
        key = string.Empty;

        var currentSelectIndex = _comboBoxControl.SelectedItemIndex;
        if (currentSelectIndex == 0)
        {
            MessageText.text = "Keyを選択してください";
            return false;
        }

        // Rebuilds the key from the selected label: the part before ':' is the constant's name,
        // used only in messages, and the part after it is the stored key.
        var content = _comboBoxList[currentSelectIndex];
        var split = content.text.Split(':');
        var fieldName = split[0];

        key = split[1];

        // An absent key is reported and rejected, so the getters never show a default value for an
        // entry that does not exist.
        if (PlayerPrefs.HasKey(key) == false)
        {
            MessageText.text = fieldName + " のPlayerPrefsが存在しません。";
            return false;
        }

        return true;
    }
}
