/// <summary>
/// phone is an alias that shares SMS's value 0; EMAIL is 1.
/// </summary>
public enum CONTACT_TYPE
{
	SMS,
	phone = SMS,
	EMAIL
}
