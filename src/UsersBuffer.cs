using DurakNetwork;

/// <summary>
/// The user's requests to the server.
/// </summary>
public static class UsersBuffer
{
    public static void OnFirstTimeLobbyLoaded()
    {
        NetworkController.Send(USER_COMMAND.FIRST_ENTER_LOBBY);
    }

    public static void SendStatUserAction(STAT_ACTION action)
    {
        NetworkController.Send(USER_COMMAND.USER_STAT_ACTION, new { action = action });
    }
}
