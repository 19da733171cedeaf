/// <summary>
/// The social service an account is bound to (SocialControllerIF.GetBindType).
/// </summary>
public enum BIND_TYPE
{
    NONE,
    FB,
    VK,
    OK
}
