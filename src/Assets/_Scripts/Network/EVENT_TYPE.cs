/// <summary>
/// An event kind with a single value, START.
/// </summary>
public enum EVENT_TYPE
{
	START
}
