/// <summary>
/// Button count for a dialog: ONE keeps OpenDialog from showing a second, negative button.
/// </summary>
public enum BUTTON_NUM
{
	NONE,
	ONE
}
