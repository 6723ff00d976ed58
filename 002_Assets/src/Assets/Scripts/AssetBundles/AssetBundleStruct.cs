/*
 * A value-type key that pairs a bundle path with an asset name. Two keys are equal when both
 * strings match by ordinal comparison, and two null strings count as equal.
 */
namespace Assets.Scripts.AssetBundles
{
    public struct AssetBundleStruct : System.IEquatable<AssetBundleStruct>
    {
        public string AssetBundlePath { get; set; }
        public string AssetName { get; set; }

        public override bool Equals(object other)
        {
            return other is AssetBundleStruct && Equals((AssetBundleStruct)other);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Null fields hash as 0, and unchecked lets the multiply by 397 wrap instead of
                // throwing.
                var hashCode = (AssetBundlePath != null ? AssetBundlePath.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (AssetName != null ? AssetName.GetHashCode() : 0);
                return hashCode;
            }
        }

        public bool Equals(AssetBundleStruct other)
        {
            return AssetBundlePath == other.AssetBundlePath && AssetName == other.AssetName;
        }
    }
}
