/*
 * Exercises the news popup by sending SUPPORT_COMMAND messages and reading back the scroll list.
 * News, comment pages and polls are written as single-quoted JSON, and poll option vote counts are
 * derived as percent / 10. Entries are read by their vertical position, so index 0 is always the
 * topmost shown entry whatever the sibling order. Outgoing requests are read back with their
 * quotes turned to single, so they compare directly with the written JSON.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The news popup as the example builds it, driven through the server stand-in.</summary>
[Collection("engine")]
public class NewsTests
{
    const string Scroll = "PopupManager/News(Clone)/Window/Scroll";

    static string C(int i) => "{'commentIndex':" + i + ",'avatar':{},'nickName':'n" + i + "','date':'d','text':'t'}";

    static string Comments(int newsId, int count, params int[] indexes) =>
        "{'commentsCount':" + count + ",'newsId':" + newsId + ",'comments':[" + string.Join(",", indexes.Select(C)) + "]}";

    static string Poll(int newsId, bool canVote, int votes, params int[] percents) =>
        "{'newsId':" + newsId + ",'canVote':" + (canVote ? "true" : "false") + ",'votesCount':" + votes + ",'options':["
        + string.Join(",", percents.Select((p, i) => "{'index':" + i + ",'text':'o" + i + "','percent':" + p + ",'votesCount':" + p / 10 + "}")) + "]}";

    /// <summary>
    /// The default text is four backslashes in C#, two in the JSON and one after parsing. So the
    /// view receives a\nb with a literal backslash and shows a line break.
    /// </summary>
    static string Item(int id, string comments = null, string poll = null, string text = "a\\\\nb") =>
        "{'id':" + id + ",'topic':'News " + id + "','previewText':'" + text + "'"
        + (comments == null ? "" : ",'comments':" + comments) + (poll == null ? "" : ",'interview':" + poll) + "}";

    static void Open(params string[] items)
    {
        TestHost.Start();
        Send(SUPPORT_COMMAND.GET_SOME_NEWS, "{'items':[" + string.Join(",", items) + "]}");
        EngineHost.Frame(10);
    }

    // The shown entries, top to bottom.
    static Transform[] Items() => EngineHost.Find(Scroll + "/Content").transform.Cast<Transform>().OrderByDescending(i => i.localPosition.y).ToArray();

    static Transform Part(int item, string path) => Items()[item].Find(path);

    static string TextOf(Transform t) => t.GetComponentInChildren<Text>(true).text;

    static string[] Headers() => Items().Select(i => TextOf(i.Find("Header"))).ToArray();

    static string[] Names(int item) => Part(item, "Comments/Container").Cast<Transform>().Select(c => TextOf(c.Find("Name"))).ToArray();

    // The JSON is written with ' for ".
    static void Send(SUPPORT_COMMAND command, string json, string step = "send") => Host.Run(step + " SUPPORT_COMMAND." + command + " " + json.Replace('\'', '"'));

    static void Click(int item, string path)
    {
        EngineHost.Click(Part(item, path).gameObject);
        EngineHost.Frame();
    }

    static List<string> Sent(SUPPORT_COMMAND command, int atLeast = 1)
    {
        // Waits up to 2 for the given count. A timeout is not an error here, because the caller's
        // asserts decide.
        EngineHost.RunUntil(() => Host.server.Received.Count(r => r.command == (int)command) >= atLeast, 2);
        return Host.server.Received.Where(r => r.command == (int)command).Select(r => r.data?.Replace('"', '\'')).ToList();
    }

    [Fact]
    public void TheListShowsEachEntryWithItsCommentsAndPollAndFailedOnesAsErrors()
    {
        // Id -1 shows as an error entry. An entry without comments or poll hides both parts.
        Open(Item(12, Comments(12, 7, 4, 5, 6), Poll(12, true, 0, 0, 0)), Item(-1), Item(11));

        Assert.Equal(new[] { "News 12", "ОШИБКА", "News 11" }, Headers());
        Assert.Equal("a\nb", TextOf(Items()[2].Find("Text")));
        Assert.Equal(new[] { "n4", "n5", "n6" }, Names(0));
        Assert.Equal(new[] { "o0", "o1" }, Part(0, "Interview/Container").Cast<Transform>().Select(TextOf));
        Assert.False(Part(2, "Comments").gameObject.activeSelf || Part(2, "Interview").gameObject.activeSelf);

        // A backslash that starts no escape is shown as it is, and the entry is set up.
        Open(Item(10, Comments(10, 1, 0), null, "b\\\\q"));
        Assert.Equal("b\\q", TextOf(Items()[0].Find("Text")));
        Assert.Equal(new[] { "n0" }, Names(0));
    }

    [Fact]
    public void CommentsPageOlderOnesShowNewerOnesOnDemandCollapseAndRestore()
    {
        Open(Item(12, Comments(12, 7, 4, 5, 6)), Item(13, Comments(13, 3, 1, 2)));
        // 7 comments with 3 shown leave 4 older ones. The wording changes when only one remains,
        // as for item 13.
        Assert.Equal("ПРЕДЫДУЩИЕ 4 КОММЕНТАРИЯ", TextOf(Part(0, "Comments/NextComments")));
        Assert.Equal("ПРЕДЫДУЩИЙ КОММЕНТАРИЙ", TextOf(Part(1, "Comments/NextComments")));

        // Queued as a reply, so the click's request for indexes 0 to 4 is answered with comments 0
        // to 3, filling all seven.
        Send(SUPPORT_COMMAND.GET_COMMENTS, Comments(12, 7, 0, 1, 2, 3), "reply");
        Click(0, "Comments/NextComments");
        Assert.Equal("{'newsId':12,'from':0,'to':4}", Sent(SUPPORT_COMMAND.GET_COMMENTS).Single());
        EngineHost.RunUntil(() => Names(0).Length == 7);
        Assert.Equal(Enumerable.Range(0, 7).Select(i => "n" + i), Names(0));

        Send(SUPPORT_COMMAND.GET_COMMENTS, Comments(12, 9, 7, 8));
        Send(SUPPORT_COMMAND.GET_COMMENTS, Comments(12, 12, 10, 11));
        // After both updates the button offers 2 new comments. Clicking it shows nine, indexes 0
        // to 8.
        Assert.Equal("НОВЫЕ КОММЕНТАРИИ (2)", TextOf(Part(0, "Comments/NewComments")));
        Click(0, "Comments/NewComments");
        Assert.Equal(9, Names(0).Length);

        Click(0, "Comments/Collapse");
        // Collapse keeps the last three. The older six return on the next click without a second
        // GET_COMMENTS.
        Assert.Equal(new[] { "n6", "n7", "n8" }, Names(0));
        Assert.Equal("ПРЕДЫДУЩИЕ 6 КОММЕНТАРИЕВ", TextOf(Part(0, "Comments/NextComments")));
        Click(0, "Comments/NextComments");
        Assert.Equal(9, Names(0).Length);
        Assert.Single(Sent(SUPPORT_COMMAND.GET_COMMENTS, 2));

        // A single comment above index 0 pages the older ones before it.
        Open(Item(14, Comments(14, 6, 5)));
        Assert.Equal("ПРЕДЫДУЩИЕ 5 КОММЕНТАРИЕВ", TextOf(Part(0, "Comments/NextComments")));
        Send(SUPPORT_COMMAND.GET_COMMENTS, Comments(14, 6, 0, 1, 2, 3, 4), "reply");
        Click(0, "Comments/NextComments");
        EngineHost.RunUntil(() => Names(0).Length == 6);
        Assert.Equal(Enumerable.Range(0, 6).Select(i => "n" + i), Names(0));
    }

    [Fact]
    public void ACommentIsSentAsOneLineWithSingleSpacesAndABlankOneIsNot()
    {
        Open(Item(12, Comments(12, 3, 0, 1, 2)));
        InputField input = Part(0, "Comments/MyComment/Input").GetComponent<InputField>();

        // A blank comment is not sent. As text is typed, newlines become spaces. The sent text is
        // trimmed and its runs of spaces collapsed, giving a b c, and then the input is cleared.
        input.text = "   ";
        Click(0, "Comments/MyComment/Send");
        input.text = "  a\nb   c";
        Assert.Equal("  a b   c", input.text);
        input.onEndEdit.Invoke(input.text);
        Click(0, "Comments/MyComment/Send");

        Assert.Equal(new[] { "{'newsId':12,'text':'a b c'}" }, Sent(SUPPORT_COMMAND.ADD_COMMENT));
        Assert.Equal("", input.text);
    }

    [Fact]
    public void AVoteIsSentOnceAndTheUpdateShowsTheResults()
    {
        Open(Item(12, null, Poll(12, true, 0, 0, 0)));
        // A vote sends the chosen index once and disables every option.
        Click(0, "Interview/Container/Option(Clone)");
        Assert.Equal("{'newsId':12,'index':0}", Sent(SUPPORT_COMMAND.INTERVIEW_VOTE).Single());
        Assert.All(Part(0, "Interview/Container").Cast<Transform>(), o => Assert.False(o.GetComponent<Button>().interactable));

        Send(SUPPORT_COMMAND.INTERVIEW_UPDATE, Poll(12, false, 3, 67, 33));
        Transform first = Part(0, "Interview/Container").GetChild(0);
        Assert.Equal("67%", TextOf(first.Find("Percent")));
        // The bar's x scale is the percent over 100, so 67 gives 0.67.
        Assert.Equal(0.67f, first.Find("Bar").localScale.x, 3);
        Assert.Equal("Проголосовало <color=#7ba2c7ff><b>3</b></color> человека", TextOf(Part(0, "Interview/Voted")));
    }

    [Fact]
    public void PullingDownAfterTheDelayFetchesNewerNewsOnTopAndClosingIsReported()
    {
        Open(Item(12), Item(11));
        GameObject indicator = EngineHost.Find(Scroll + "/Refresh");
        Send(SUPPORT_COMMAND.UPDATE_NEWS, "{'items':[" + Item(14) + "]}", "reply");
        // Content pulled 300 below its top counts as a pull only after it has been held for two
        // seconds.
        EngineHost.Find(Scroll + "/Content").transform.localPosition = new Vector3(0, -300, 0);
        EngineHost.Frame();
        Assert.False(indicator.activeSelf);

        EngineHost.Advance(2);
        Assert.True(indicator.activeSelf);
        // The request names the top entry's id, 12, and the 2 entries shown. The newer item then
        // lands on top.
        Assert.Equal("{'firstNewsId':12,'count':2}", Sent(SUPPORT_COMMAND.UPDATE_NEWS).Single());
        Assert.True(EngineHost.RunUntil(() => !indicator.activeSelf));
        Assert.Equal(new[] { "News 14", "News 12", "News 11" }, Headers());

        EngineHost.Click(EngineHost.Find("PopupManager/News(Clone)/Window/Close"));
        EngineHost.Frame();
        Assert.Single(Sent(SUPPORT_COMMAND.CLOSE_NEWS));
    }

    [Fact]
    public void EntriesAreMeasuredWhenShownAndAgainWhenTheirCommentsChange()
    {
        Open(Item(12, Comments(12, 7, 4, 5, 6)), Item(11));
        RectTransform first = (RectTransform)Items()[0];
        // Entry 0 measures 440, so entry 1 sits at -440. Measured entries are fully opaque.
        Assert.Equal(new[] { 440f, -440f, 1f }, new[] { first.sizeDelta.y, Items()[1].localPosition.y, first.GetComponent<CanvasGroup>().alpha });

        // Four more comments grow the entry from 440 to 680, 60 each, and push the next entry down
        // to match.
        Send(SUPPORT_COMMAND.GET_COMMENTS, Comments(12, 7, 0, 1, 2, 3));
        EngineHost.Frame();
        Assert.Equal(new[] { 680f, -680f }, new[] { first.sizeDelta.y, Items()[1].localPosition.y });

        // NewsScrollTest measures what AddNews shows the same way.
        GameObject list = Build.Root("List");
        ((RectTransform)list.transform).sizeDelta = new Vector2(100, 1000);
        // The scroll is built by hand with the popup prefab's item, so the same measuring applies.
        GameObject prefab = (GameObject)EngineHost.GetField(Prefabs.NEWS().GetComponent<PopupNewsScript>(), "newsPrefab");
        NewsScrollTest test = Build.Add<NewsScrollTest>(list, "adapterParams", new NewsScrollTest.MyParams
        {
            scrollRect = Build.Add<ScrollRect>(list, "content", Build.Go("Content", list, 0).transform), newsItemPrefab = (RectTransform)prefab.transform
        });
        Build.Done(list);
        EngineHost.Frame();
        test.AddNews(new[] { Item(12, Comments(12, 3, 0, 1, 2)), Item(11) }.Select(JsonHelper.ToObject<NewsItemPreview>).ToList());
        EngineHost.Frame(15);
        Transform[] items = list.transform.Find("Content").Cast<Transform>().ToArray();
        // Three comments with none older measure 400.
        Assert.Equal(new[] { 400f, -400f }, new[] { ((RectTransform)items[0]).sizeDelta.y, items[1].localPosition.y });

        // Entries scrolled out of view while they wait to be measured are left for their next showing.
        int exceptions = 0;
        // Counts exceptions logged while the view shrinks to 200 and jumps to its end, which
        // leaves new entries out of view before they are measured.
        Application.LogCallback count = (text, stack, type) => exceptions += type == LogType.Exception ? 1 : 0;
        Application.logMessageReceived += count;
        ((RectTransform)list.transform).sizeDelta = new Vector2(100, 200);
        test.AddNews(new[] { 10, 9, 8, 7, 6 }.Select(i => JsonHelper.ToObject<NewsItemPreview>(Item(i))).ToList());
        EngineHost.Frame();
        list.GetComponent<ScrollRect>().verticalNormalizedPosition = 0;
        EngineHost.Frame(15);
        Application.logMessageReceived -= count;
        Assert.Equal(0, exceptions);
    }

    // Sends the message while the last entry is out of view; its height once shown.
    static float ShowLastAfter(SUPPORT_COMMAND command, string json)
    {
        ScrollRect scroll = EngineHost.Find(Scroll).GetComponent<ScrollRect>();
        scroll.verticalNormalizedPosition = 1;
        // The Headers checks prove that entry 3 was out of view when the message arrived.
        EngineHost.Frame();
        Assert.Equal(new[] { "News 1", "News 2" }, Headers());
        Send(command, json);
        scroll.verticalNormalizedPosition = 0;
        EngineHost.Frame();
        Assert.Equal(new[] { "News 2", "News 3" }, Headers());
        return ((RectTransform)Items()[1]).sizeDelta.y;
    }

    [Fact]
    public void AnEntryOutOfViewKeepsItsCommentAndPollUpdatesAndIsMeasuredAgainWhenShown()
    {
        Open(Item(1, Comments(1, 3, 0, 1, 2)), Item(2, Comments(2, 3, 0, 1, 2)), Item(3, Comments(3, 7, 4, 5, 6), Poll(3, true, 0, 0, 0)));
        EngineHost.Find(Scroll).GetComponent<ScrollRect>().verticalNormalizedPosition = 0;
        // Comments 5 to 8 of 9 make it 600 tall. The later poll with three options makes it 640.
        Assert.Equal(600, ShowLastAfter(SUPPORT_COMMAND.GET_COMMENTS, Comments(3, 9, 5, 6, 7, 8)));
        Assert.Equal("НОВЫЕ КОММЕНТАРИИ (2)", TextOf(Part(1, "Comments/NewComments")));
        Assert.Equal(640, ShowLastAfter(SUPPORT_COMMAND.INTERVIEW_UPDATE, Poll(3, false, 5, 40, 60, 0)));
        Assert.Equal("60%", TextOf(Part(1, "Interview/Container").GetChild(1).Find("Percent")));
    }
}
