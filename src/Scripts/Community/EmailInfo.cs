using UnityEngine;

public class EmailInfo
{
				public string name;
				public string lastName;
				public string email;
				/// <summary>
				/// A stored value already matching 32 lower-case hex characters is taken as a hash
				/// and not hashed again.
				/// </summary>
				public string password; // the password's MD5 (lower-case hex), as the server checks it; never the password itself
		
				public EmailInfo()
				{
								name = string.Empty;
								lastName = string.Empty;
								email = PlayerPrefs.GetString ("BigTimeEmail", string.Empty);
								password = PlayerPrefs.GetString ("BigTimePassword", string.Empty);
								if (password != string.Empty && !System.Text.RegularExpressions.Regex.IsMatch (password, "^[0-9a-f]{32}$")) {
												// a password saved in plain text by an earlier version: keep only its MD5
												password = TALNETRO.MD5Core.GetHashString (password).ToLower ();
												PlayerPrefs.SetString ("BigTimePassword", password);
								}
				}
}
