// The names are stored (sharedkey.txt): keep them as they are.
public enum LOGIN_TYPE
{
	NONE,
	FACEBOOK,
	EMAIL,
	REGISTER_EMAIL,
	GUEST
}
