[Beebyte.Obfuscator.Skip]
public enum FriendStatus
{
	/// <summary>
	/// The stored numbers count from 0, and None is 4, not 0.
	/// </summary>
	Wait = 0,		// receive invitation
	Request = 1,	// soon request
	Complete = 2,	// friend
	Cancel = 3,		// closed
	None = 4,		// no friend
}
