/// <summary>
/// Contract for logging in and out, checking login state and reporting a BIND_TYPE.
/// </summary>
public interface SocialControllerIF
{
	void Login();

	void Logout();

	bool isLoggedIn();

	BIND_TYPE GetBindType();
}
