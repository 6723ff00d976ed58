namespace Assets.Scripts.Core
{
    public enum TransformType
    {
        /// <summary>No page chosen yet; below the page indexes, which start at 0.</summary>
        None = -1,
        Evolution,
        Rebirth,
    }
}
