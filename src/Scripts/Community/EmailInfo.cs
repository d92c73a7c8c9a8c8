using UnityEngine;

public class EmailInfo
{
				public string name;
				public string lastName;
				public string email;
				public string password; // the password's MD5 (lower-case hex), as the server checks it; never the password itself
		
				public EmailInfo()
				{
								this.name = string.Empty;
								this.lastName = string.Empty;
								this.email = PlayerPrefs.GetString ("BigTimeEmail", string.Empty);
								this.password = PlayerPrefs.GetString ("BigTimePassword", string.Empty);
								if (this.password != string.Empty && !System.Text.RegularExpressions.Regex.IsMatch (this.password, "^[0-9a-f]{32}$")) {
												// a password saved in plain text by an earlier version: keep only its MD5
												this.password = TALNETRO.MD5Core.GetHashString (this.password).ToLower ();
												PlayerPrefs.SetString ("BigTimePassword", this.password);
								}
				}
}
