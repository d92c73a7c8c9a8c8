using UnityEngine;

public class EmailInfo
{
				public string name;
				public string lastName;
				public string email;
				public string password;
		
				public EmailInfo()
				{
								this.name = string.Empty;
								this.lastName = string.Empty;
								this.email = PlayerPrefs.GetString ("BigTimeEmail", string.Empty);
								this.password = PlayerPrefs.GetString ("BigTimePassword", string.Empty);
				}
}
