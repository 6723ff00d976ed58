/// <summary>
/// Holds sorting layer names as string constants, each equal to its identifier, including the
/// capital G in BackGround and ForeGround. Being const, each value is compiled into every caller,
/// so changing one means rebuilding that code.
/// </summary>
public static class SortingLayerName
{
	public const string Default = "Default";
	public const string BackGround = "BackGround";
	/// <summary>
	/// The ten MiddleGround names differ only by a trailing digit, 0 through 9.
	/// </summary>
	public const string MiddleGround0 = "MiddleGround0";
	public const string MiddleGround1 = "MiddleGround1";
	public const string MiddleGround2 = "MiddleGround2";
	public const string MiddleGround3 = "MiddleGround3";
	public const string MiddleGround4 = "MiddleGround4";
	public const string MiddleGround5 = "MiddleGround5";
	public const string MiddleGround6 = "MiddleGround6";
	public const string MiddleGround7 = "MiddleGround7";
	public const string MiddleGround8 = "MiddleGround8";
	public const string MiddleGround9 = "MiddleGround9";
	public const string Particle = "Particle";
	/// <summary>
	/// The three CutIn names are separate strings from BackGround, Particle and Character.
	/// </summary>
	public const string CutInBackGround = "CutInBackGround";
	public const string CutInParticle = "CutInParticle";
	public const string CutInCharacter = "CutInCharacter";
	public const string Character = "Character";
	public const string Bones = "Bones";
	public const string Control = "Control";
	public const string ForeGround = "ForeGround";
	public const string Information = "Information";
}
