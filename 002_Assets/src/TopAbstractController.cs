/*
 * Base for the top-screen panels. Subclasses override the three null-returning properties, and
 * Init clears pending voice subscriptions, then registers the panel as TopManager's current one
 * for later transitions.
 */
using Assets.Scripts.Components.Common;
using UnityEngine;

public class TopAbstractController : MonoBehaviour
{
    public virtual TopAbstractController CurrentController
    {
        get { return null; }
    }
    public virtual TopAbstractController NextController { get { return null; } }
    public virtual string Title { get { return null; } }

    protected void Init()
    {
        SingletonMonoBehaviour<TopManager>.Instance.DisposeAndNew();
        SingletonMonoBehaviour<TopManager>.Instance.CurrentController = CurrentController;
    }
}
