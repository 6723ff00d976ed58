/*
 * Plain mutable holder for hit points, attack and defense, passed through the status-type
 * correction.
 */
namespace Burst.Shared.Dto.Character
{
    /// <summary>
    /// キャラクターの各種値
    /// </summary>
    public class CharacterStatusStruct
    {
        public int HitPoint { get; set; }

        public int Attack { get; set; }

        public int Defense { get; set; }
    }
}
