/*
 * Builds the news popup prefab: a window with a scroll view whose NewsScroll adapter and
 * PopupNewsScript both receive one news-item prefab. NewsItem assembles each entry from a header,
 * a time, rich text, a hidden comments block and a hidden poll block. Helpers build the prefabs
 * for comments, poll options and poll results. Line sets text heights, and Fitter makes a block
 * take its preferred height from its content.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The news popup's prefab and the prefabs of its entries, comments and poll rows. Blocks that lay
/// out their children carry a ContentSizeFitter, as in the prefabs.
/// </summary>
public static partial class Prefabs
{
    public static GameObject NEWS()
    {
        GameObject popup = Build.Root("News");
        Button background = Build.Button(popup, "Background");
        GameObject window = Build.Go("Window", popup, 900);
        Button close = Build.Button(window, "Close", "X");
        GameObject scroll = Build.Go("Scroll", window, 800);
        GameObject content = Build.Go("Content", scroll, 0);
        ScrollRect scrollRect = Build.Add<ScrollRect>(scroll, "content", content.transform);
        // The refresh image's GameObject is passed to NewsScroll as krytilkoGO.
        Image krytilko = Build.Image(scroll, "Refresh");
        krytilko.sprite = Build.Sprite("krytilko");
        GameObject item = NewsItem();
        // MyParams is set as one object holding the scroll rect, the refresh image and the item
        // prefab's RectTransform.
        NewsScroll newsScroll = Build.Add<NewsScroll>(scroll, "adapterParams", new NewsScroll.MyParams
        {
            scrollRect = scrollRect, krytilkoGO = krytilko.gameObject, prefab = (RectTransform)item.transform
        });
        // PopupNewsScript gets the popup itself as parentGO and the Background button as
        // parentBtn, together with the same item prefab that NewsScroll holds.
        Build.Add<PopupNewsScript>(popup, "parentGO", popup, "parentBtn", background, "closeBtn", close,
            "content", content.transform, "newsPrefab", item, "newsScroll", newsScroll);
        return Build.Prefab(popup);
    }

    static GameObject NewsItem()
    {
        GameObject item = Build.Root("NewsItem");
        Fitter(item);
        Build.Add<CanvasGroup>(item);
        Text header = Line(item, "Header", 40);
        Text time = Line(item, "Time", 30);
        // One TextMeshProUGUI fills both the text and the tmpText fields below.
        TextMeshProUGUI text = Build.Add<TextMeshProUGUI>(Build.Go("Text", item, 90));

        GameObject comments = Fitter(Build.Go("Comments", item));
        Button next = Build.Button(comments, "NextComments", "");
        GameObject container = Fitter(Build.Go("Container", comments, 0));
        Button newer = Build.Button(comments, "NewComments", "");
        Button collapse = Build.Button(comments, "Collapse", "СВЕРНУТЬ");
        // The three comment buttons are cut from Build.Button's height of 100 down to 40.
        foreach (Button button in new[] { next, newer, collapse })
        {
            ((RectTransform)button.transform).sizeDelta = new Vector2(100, 40);
        }
        // The new-comments and collapse buttons start hidden, so only NextComments shows when the
        // block opens.
        newer.gameObject.SetActive(false);
        collapse.gameObject.SetActive(false);
        GameObject mine = Build.Go("MyComment", comments, 60);
        AvatarGroupScript avatar = Avatar(mine);
        InputField input = Build.Add<InputField>(Build.Go("Input", mine));
        Button placeholder = Build.Button(mine, "Placeholder", "Написать комментарий...");
        Button send = Build.Button(mine, "Send", "ОТПРАВИТЬ");
        NewsCommentsScript commentsScript = Build.Add<NewsCommentsScript>(comments, "myCommentAvatar", avatar,
            "myCommentText", input, "nextCommentsButtonGO", next.gameObject, "collapseButtonGO", collapse.gameObject,
            "newCommentsButtonGO", newer.gameObject, "container", container.transform, "newsCommentPrefab", Comment(),
            "sendMyCommentButton", send, "placeholder", placeholder, "countryFlagGO", avatar.flagImage.gameObject);
        // Edits and the end of editing call NewsCommentsScript by method name, so these strings
        // must match its method names.
        input.onValueChanged.AddPersistentListener(commentsScript, "OnEditCommentText");
        input.onEndEdit.AddPersistentListener(commentsScript, "OnEndEditCommentText");
        // The comments block is hidden only after its script is fully wired.
        comments.SetActive(false);

        // The poll block follows the same pattern: a fitted container for the options, plus option
        // and result prefabs built by Option and Result.
        GameObject interview = Fitter(Build.Go("Interview", item));
        GameObject options = Fitter(Build.Go("Container", interview, 0));
        Build.Add<NewsInterviewScript>(interview, "votedCount", Line(interview, "Voted", 40), "container", options.transform,
            "questionPrefab", Option(), "progressPrefab", Result());
        interview.SetActive(false);

        // Added last, so it can hold both the scripts and the GameObjects of the comments and poll
        // blocks built above.
        Build.Add<NewsPreviewScript>(item, "header", header, "time", time, "text", text, "tmpText", text,
            "comments", commentsScript, "commentsGO", comments, "interview", interview.GetComponent<NewsInterviewScript>(),
            "interviewGO", interview);
        return Build.Prefab(item);
    }

    static GameObject Comment()
    {
        GameObject comment = Build.Root("Comment");
        ((RectTransform)comment.transform).sizeDelta = new Vector2(100, 60);
        // Each comment row has its own avatar group and three text lines, each 20 high.
        Build.Add<NewsCommentItemScript>(comment, "avatar", Avatar(comment), "name", Line(comment, "Name", 20),
            "time", Line(comment, "Time", 20), "comment", Line(comment, "Text", 20));
        return Build.Prefab(comment);
    }

    static GameObject Option()
    {
        GameObject option = Build.Root("Option");
        ((RectTransform)option.transform).sizeDelta = new Vector2(100, 40);
        Build.Add<Image>(option);
        Build.Add<Button>(option);
        // A poll option is a clickable image with one text line.
        Build.Add<NewsInterviewQuestionScript>(option, "text", Line(option, "Text", 40));
        return Build.Prefab(option);
    }

    static GameObject Result()
    {
        GameObject result = Build.Root("Result");
        ((RectTransform)result.transform).sizeDelta = new Vector2(100, 40);
        Image bar = Build.Image(result, "Bar");
        bar.sprite = Build.Sprite("news_poll_bar");
        // progressScale gets the Bar's transform, alongside the question, percent and vote-count
        // texts.
        Build.Add<NewsInterviewProgressScript>(result, "questionText", Line(result, "Text", 20), "percentText", Line(result, "Percent", 20),
            "countVotedText", Line(result, "Votes", 20), "progressScale", bar.transform);
        return Build.Prefab(result);
    }

    static AvatarGroupScript Avatar(GameObject parent)
    {
        // Makes a 60-high avatar group with picture, frame and flag images. It is used both by the
        // user's own comment row and by each comment.
        GameObject avatar = Build.Go("Avatar", parent, 60);
        return Build.Add<AvatarGroupScript>(avatar, "avatarImage", Build.Image(avatar, "Picture"),
            "frameImage", Build.Image(avatar, "Frame"), "flagImage", Build.Image(avatar, "Flag"));
    }

    static Text Line(GameObject parent, string name, float height)
    {
        // The height is set after Build.Text, replacing Go's default of 100.
        Text text = Build.Text(parent, name);
        ((RectTransform)text.transform).sizeDelta = new Vector2(100, height);
        return text;
    }

    static GameObject Fitter(GameObject go)
    {
        // PreferredSize on the vertical axis makes the object's height follow its content's
        // preferred height; the width is left alone.
        Build.Add<ContentSizeFitter>(go, "verticalFit", ContentSizeFitter.FitMode.PreferredSize);
        return go;
    }
}
