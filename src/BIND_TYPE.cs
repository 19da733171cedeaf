/// <summary>
/// The social service an account is bound to (SocialControllerIF.GetBindType). No file names a
/// member yet.
/// </summary>
public enum BIND_TYPE
{
}
