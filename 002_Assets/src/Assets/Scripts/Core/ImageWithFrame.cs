/*
 * On is 0 and Off is 1, so the default value is On.
 */
namespace Assets.Scripts.Core
{
    public enum ImageWithFrame
    {
        On,
        Off,
    }
}
