/*
 * Sends the chat's server commands through NetworkController, each with an anonymous object
 * holding its arguments under these member names.
 */
using DurakNetwork;

/// <summary>
/// The chat's requests to the server.
/// </summary>
public static class MessageBuffer
{
    public static void MarkConvAsRead(int userId)
    {
        NetworkController.Send(MESSAGES_COMMAND.MARK_CONV_AS, new { userId = userId });
    }

    public static void GetCountConvNew(MESSAGE_VIEW_STATUS status)
    {
        // The status goes as the enum value itself; how it is written out rests with
        // NetworkController.
        NetworkController.Send(MESSAGES_COMMAND.COUNT_CONV_NEW, new { status = status });
    }

    public static void GetLastConvMessage(int userId)
    {
        NetworkController.Send(MESSAGES_COMMAND.LAST_CONV_MESSAGE, new { userId = userId });
    }

    public static void SendMessageToUser(int userId, string text)
    {
        NetworkController.Send(MESSAGES_COMMAND.SEND_MESSAGE_TO_USER, new { userId = userId, text = text });
    }
}
