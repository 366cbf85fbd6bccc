// The signed-in account (online play).
using DALROVAN.User;

public class Account
{
	public static Account current { get; set; } = new Account();

	public UserInfo userInfo { get; set; }
}
