/// <summary>
/// Holds a shared sound volume, starting at 1, in a static field.
/// </summary>
public class SettingSoundMusic {
	public static float volumSound = 1;
}
