namespace TALNETRO
{
	public static class LocalizedObject
	{
		// Fills {0}..{n} of a localized template with the values, each coloured when a colour code is given.
		public static string GetNewString(string template, string[] values, string[] colorCodes)
		{
			if (string.IsNullOrEmpty(template) || values == null)
				return template;

			string result = template;
			for (int i = 0; i < values.Length; i++)
			{
				string value = values[i];
				if (colorCodes != null && i < colorCodes.Length && !string.IsNullOrEmpty(colorCodes[i]))
				{
					value = "<color=#" + colorCodes[i] + ">" + value + "</color>";
				}
				result = result.Replace("{" + i + "}", value);
			}
			return result;
		}
	}
}
