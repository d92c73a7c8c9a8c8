using System;

/// An asset bundle the platform loads: its name and where it is downloaded from.
[Serializable]
public class AssetInfo
{
	public string BundleName;
	public string Url;
}
