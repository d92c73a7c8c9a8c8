// The toggles name the lists EARN/PENDING, the panel names its button sets INVITES/TICKETS: one value each.
public enum INVITE_STATUS
{
	EARN,
	INVITES = EARN,
	PENDING,
	TICKETS = PENDING
}
