using DurakNetwork;

/// <summary>
/// The lobby's requests to the server.
/// </summary>
public static class LobbyBuffer
{
    public static void GetLobbyData()
    {
        NetworkController.Send(LOBBY_COMMAND.GET_LOBBY_DATA);
    }
}
