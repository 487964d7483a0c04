// Stand-in for the Facebook sign-in SDK: Login signs in this machine's user, who has no friends here, and every
// picture is a blank placeholder PNG. No network is used.
using System;

public static class FB
{
	// A 1x1 PNG header (signature and IHDR), enough for a texture to read its size.
	static readonly byte[] blankPicture = {
		0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52,
		0, 0, 0, 1, 0, 0, 0, 1, 8, 6, 0, 0, 0, 0x1F, 0x15, 0xC4, 0x89 };

	public static bool IsLoggedIn { get; private set; }
	public static string UserId { get; private set; }
	public static string UserName { get; private set; }
	public static string[] FriendIds { get { return new string[0]; } }

	/// <summary>Signs in the machine's user and answers the callback with success.</summary>
	public static void Login(Action<bool> callback)
	{
		UserName = Environment.UserName;
		UserId = "user-" + UserName;
		IsLoggedIn = true;
		callback(true);
	}

	public static void Logout()
	{
		IsLoggedIn = false;
		UserId = UserName = null;
	}

	public static byte[] Picture(string userId) { return (byte[])blankPicture.Clone(); }
}
