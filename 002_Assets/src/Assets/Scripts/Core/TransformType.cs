namespace Assets.Scripts.Core
{
    public enum TransformType
    {
        Evolution,
        Rebirth,
    }
}
