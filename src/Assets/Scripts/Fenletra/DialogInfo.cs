/// <summary>
/// One popup's texts: the message may hold {0},{1}.. placeholders; buttons are the labels, the first is the positive one.
/// </summary>
public class DialogInfo
{
	public string title;
	public string message;
	public string[] buttons;
}
