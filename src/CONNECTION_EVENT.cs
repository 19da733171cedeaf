/// <summary>
/// Events of the connection itself; NetworkController broadcasts CONNECTION_CLOSED once when the
/// link to the server drops.
/// </summary>
public enum CONNECTION_EVENT
{
    CONNECTION_CLOSED
}
