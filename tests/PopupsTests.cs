/*
 * Tests popups shown under PopupManager: the login-failure popup, the debug popup, the chat dialog
 * with its send, reply and back handling, the action dialog that opens over the chat, and queue
 * order. Popups are located by their "(Clone)" paths. Server messages and clicks go through
 * Host.Run, and outgoing requests are read from Host.server.Received. Each test starts a fresh
 * host, but several rely on a popup opened by an earlier step staying until a close control, a
 * back action or a following queued popup changes it.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("engine")]
public class PopupsTests
{
    const string Chat = "PopupManager/DialogPopup(Clone)";
    /// <summary>
    /// Items arrive newest first. The user name is longer than the shown limit and is cut to its
    /// first 35 characters plus "...".
    /// </summary>
    const string Conversation = "send MESSAGES_COMMAND.CONV_MESSAGES {\"avatar\":{\"avatarUrl\":\"av/7.png\",\"frameUrl\":\"fr/2.png\"},"
        + "\"userName\":\"0123456789012345678901234567890123456789_long\",\"isOnline\":true,\"withUserId\":7,"
        + "\"items\":[{\"message\":\"newest\",\"isMyMsg\":false},{\"message\":\"oldest\",\"isMyMsg\":true}]}";

    /// <summary>
    /// Each entry is "clone name:text", so the result shows both which prefab was used for a
    /// message and the display order.
    /// </summary>
    static string[] Messages()
    {
        return EngineHost.Find(Chat + "/Scroll/Content").GetComponentsInChildren<DialogElementScript>()
            .Select(e => e.name + ":" + e.transform.Find("Message").GetComponent<Text>().text).ToArray();
    }

    /// <summary>
    /// Waits until at least count requests have arrived, then formats every received request as
    /// enum name, space and data, not just the first count.
    /// </summary>
    static string[] Requests(int count)
    {
        Assert.True(EngineHost.RunUntil(() => Host.server.Received.Count >= count));
        return Host.server.Received.Select(r => Host.ParseEnum(r.command.ToString()) + " " + r.data).ToArray();
    }

    [Fact]
    public void LoginFailShowsTheCodesTextAndEachCloseControlClosesItUntilWaitLogin()
    {
        TestHost.Start();
        const string popup = "PopupManager/LoginFailPopup(Clone)";
        // Each code is paired with its expected body text and the control used to close it. -1 and
        // 42 both fall back to the same unknown-error text, and confirm, background and close
        // buttons are each exercised.
        var cases = new[] {
            (-1, "Неизвестная ошибка", "Panel/ConfirmButton"), (0, "Отсутствует соединение с сервером.", "Background"),
            (1000, "Неправильный логин.", "Panel/CloseButton"), (1001, "Неправильный пароль.", "Panel/ConfirmButton"),
            (1002, "Аккаунт уже используется.", "Background"), (42, "Неизвестная ошибка", "Panel/CloseButton") };
        foreach (var (code, text, control) in cases)
        {
            Host.Run("send LOGIN_COMMAND.LOGIN_FAIL {\"error\":" + code + "}");
            Assert.Equal("Ошибка входа", TestHost.TextAt(popup + "/Panel/Header"));
            Assert.Equal(text, TestHost.TextAt(popup + "/Panel/Text"));
            Host.Run("click " + popup + "/" + control);
            Assert.Null(EngineHost.Find(popup));
        }

        Host.Run("send LOGIN_COMMAND.LOGIN_FAIL {\"error\":1000}");
        // WaitLogin, called by name, changes the header and hides the confirm button. The
        // background no longer closes the popup; only the close button does.
        EngineHost.Call(EngineHost.Find(popup).GetComponent<LoginFailPopupScript>(), "WaitLogin");
        Assert.Equal("Ожидание входа", TestHost.TextAt(popup + "/Panel/Header"));
        Assert.False(EngineHost.Find(popup + "/Panel/ConfirmButton").activeSelf);
        Host.Run("click " + popup + "/Background");
        Assert.NotNull(EngineHost.Find(popup));
        Host.Run("click " + popup + "/Panel/CloseButton");
        Assert.Null(EngineHost.Find(popup));
    }

    [Fact]
    public void DebugPopupShowsItsTextAndAddedLinesInADebugBuildAndElseClosesAtOnce()
    {
        TestHost.Start(debugBuild: true);
        // In a debug build an added line is joined to the first with " \n ". Outside a debug build
        // the popup is gone within one frame.
        new DebugPopupView { text = "first" }.addToQueue();
        EngineHost.Find("PopupManager/DebugPopup(Clone)").GetComponent<PopupDebug>().AddText("second");
        Assert.Equal("first \n second", TestHost.TextAt("PopupManager/DebugPopup(Clone)/Text"));

        TestHost.Start();
        new DebugPopupView { text = "first" }.addToQueue();
        EngineHost.Frame();
        Assert.Null(EngineHost.Find("PopupManager/DebugPopup(Clone)"));
    }

    [Fact]
    public void ChatShowsThePartnerAndMessagesSendsTypedTextAndAddsReplies()
    {
        TestHost.Start();
        Host.Run(Conversation);
        // The avatar sprites are named after the URLs they were loaded from.
        Assert.Equal(new[] { "av/7.png", "fr/2.png" }, new[] { "Picture", "Frame" }.Select(n => EngineHost.Find(Chat + "/Top/Avatar/" + n).GetComponent<Image>().sprite.name));
        Assert.Equal("01234567890123456789012345678901234...", TestHost.TextAt(Chat + "/Top/Name"));
        Assert.Equal("ONLINE", TestHost.TextAt(Chat + "/Top/Online"));
        Assert.Equal("online", EngineHost.Find(Chat + "/Top/OnlineUnderline").GetComponent<Image>().sprite.name);
        // The incoming newest-first list is shown oldest first, and isMyMsg picks MyMessage or
        // NotMyMessage.
        Assert.Equal(new[] { "MyMessage(Clone):oldest", "NotMyMessage(Clone):newest" }, Messages());

        InputField input = EngineHost.Find(Chat + "/Bottom/Input").GetComponent<InputField>();
        // Text that is only spaces is not sent and stays in the field.
        input.text = "   ";
        Host.Run("click " + Chat + "/Bottom/SendButton");
        Assert.Equal("   ", input.text);
        // A newline is sent as a space, the field is cleared, and the request targets withUserId
        // 7.
        input.text = "see\nyou";
        Host.Run("click " + Chat + "/Bottom/SendButton");
        Assert.Equal("", input.text);
        Assert.Equal(new[] { "SEND_MESSAGE_TO_USER {\"userId\":7,\"text\":\"see you\"}" }, Requests(1));

        Host.Run("send MESSAGES_COMMAND.SEND_MESSAGE_TO_USER {\"message\":\"see you\",\"isMyMsg\":true,\"isOnline\":true}");
        // A new-message count arriving while the chat is open makes the client ask for the last
        // message of user 7.
        Host.Run("send MESSAGES_COMMAND.COUNT_CONV_NEW 3");
        Assert.Equal("LAST_CONV_MESSAGE {\"userId\":7}", Requests(2)[1]);
        // The reply is appended after the earlier ones, and isOnline false switches the label and
        // underline to offline.
        Host.Run("send MESSAGES_COMMAND.LAST_CONV_MESSAGE {\"message\":\"bye\",\"isMyMsg\":false,\"isOnline\":false}");
        Assert.Equal(new[] { "oldest", "newest", "see you", "bye" }, Messages().Select(m => m.Split(':')[1]));
        Assert.Equal("OFFLINE", TestHost.TextAt(Chat + "/Top/Online"));
        Assert.Equal("offline", EngineHost.Find(Chat + "/Top/OnlineUnderline").GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void AFailedSendShowsTheMessageDialogOverTheChatWhoseButtonClosesBothAndKeepsTheQueue()
    {
        TestHost.Start();
        Host.Run(Conversation);
        // The login failure is queued behind the open chat. The empty send reply adds no message
        // and raises the action dialog instead.
        Host.Run("send LOGIN_COMMAND.LOGIN_FAIL {\"error\":1001}");
        Host.Run("send MESSAGES_COMMAND.SEND_MESSAGE_TO_USER {\"message\":\"\",\"isMyMsg\":true}");
        Assert.Equal(2, Messages().Length);

        const string dialog = "PopupManager/DialogWithActionPopup(Clone)";
        Assert.Equal("Сообщение", TestHost.TextAt(dialog + "/Header"));
        Assert.StartsWith("Невозможно отправить сообщение.", TestHost.TextAt(dialog + "/Text"));
        // The action button closes the dialog and the chat together. The queued login popup then
        // shows, so the queue survives.
        Host.Run("click " + dialog + "/ActionButton");
        Assert.Null(EngineHost.Find(Chat));
        Assert.Null(EngineHost.Find(dialog));
        Assert.NotNull(EngineHost.Find("PopupManager/LoginFailPopup(Clone)"));
    }

    [Fact]
    public void TheBackKeyClosesTheDialogOverTheChatBeforeTheChat()
    {
        TestHost.Start();
        Host.Run(Conversation);
        Host.Run("send MESSAGES_COMMAND.SEND_MESSAGE_TO_USER {\"message\":\"\",\"isMyMsg\":true}");
        // The first back action closes only the topmost dialog, after a frame; the second closes
        // the chat.
        Host.Run("call PopupManager BackAction");
        EngineHost.Frame();
        Assert.Null(EngineHost.Find("PopupManager/DialogWithActionPopup(Clone)"));
        Assert.NotNull(EngineHost.Find(Chat));
        Host.Run("call PopupManager BackAction");
        Assert.Null(EngineHost.Find(Chat));
    }

    [Fact]
    public void ThePhoneBackButtonClosesTheChatMarkingItRead()
    {
        TestHost.Start();
        // Android is set only while the chat is built. The finally restores LinuxPlayer for later
        // tests.
        Application.platform = RuntimePlatform.Android;
        try
        {
            Host.Run(Conversation);
        }
        finally
        {
            Application.platform = RuntimePlatform.LinuxPlayer;
        }
        Host.Run("click " + Chat + "/Top/BackButton");
        Assert.Null(EngineHost.Find(Chat));
        // Closing with the back button marks the conversation with user 7 as read and asks for the
        // new-message count with status 1.
        Assert.Equal(new[] { "MARK_CONV_AS {\"userId\":7}", "COUNT_CONV_NEW {\"status\":1}" }, Requests(2));
    }

    [Fact]
    public void TwoQueuedPopupsShowOneAfterTheOther()
    {
        TestHost.Start(debugBuild: true);
        // Only the first queued popup shows; closing it brings up the next.
        new LoginFailPopupView { error = 1000 }.addToQueue();
        new DebugPopupView { text = "next" }.addToQueue();
        EngineHost.Frame();
        Assert.NotNull(EngineHost.Find("PopupManager/LoginFailPopup(Clone)"));
        Assert.Null(EngineHost.Find("PopupManager/DebugPopup(Clone)"));

        Host.Run("click PopupManager/LoginFailPopup(Clone)/Panel/CloseButton");
        Assert.Null(EngineHost.Find("PopupManager/LoginFailPopup(Clone)"));
        Assert.Equal("next", TestHost.TextAt("PopupManager/DebugPopup(Clone)/Text"));
    }
}
