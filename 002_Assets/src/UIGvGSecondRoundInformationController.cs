/*
 * Holds the board text element and a disposable handle for the information controller.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public partial class UIGvGSecondRoundInformationController : MonoBehaviour
{
    public Text BoardText;
    private IDisposable _disposable;
}
