/*
 * Maps a bool to an int: true gives 1, false gives 0.
 */
namespace Assets.Scripts.Extensions
{
    public static class BoolExtensions
    {
        public static int ToInt(this bool value)
        {
            return value ? 1 : 0;
        }
    }
}
