using System;

/// An asset bundle the platform loads: where it is downloaded from.
[Serializable]
public class AssetInfo
{
	public string Url;
}
