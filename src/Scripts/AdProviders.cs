/// <summary>
/// The ad networks known to the game; NativeX is the only value.
/// </summary>
public enum AdProviders
{
	NativeX
}
