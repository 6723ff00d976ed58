namespace Assets.Scripts.Core
{
    public enum ScrollViewType
    {
        Horizontal,
        Vertical,
        /// <summary>
        /// Member order fixes the implicit values 0 to 3.
        /// </summary>
        VerticalPager,
        Homu,
    }
}
