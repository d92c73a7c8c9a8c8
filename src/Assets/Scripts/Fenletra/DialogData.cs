using System.Collections.Generic;

/// <summary>
/// The popup texts of Resources TALNETRO/Data/dialog: {"simple":{key:DialogInfo},"special":{key:DialogInfo}}.
/// </summary>
public class DialogData
{
	public Dictionary<string, DialogInfo> simple = new Dictionary<string, DialogInfo>();
	public Dictionary<string, DialogInfo> special = new Dictionary<string, DialogInfo>();
}
