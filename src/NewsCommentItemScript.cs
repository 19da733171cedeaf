/*
 * Shows one news comment with avatar, nickname, time text and body, and keeps the preview in the
 * public response property.
 */
using Boomlagoon.JSON;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class NewsCommentItemScript : MonoBehaviour
{
    [SerializeField] private AvatarGroupScript avatar;
    [SerializeField] private Text name;
    [SerializeField] private Text time;
    [SerializeField] private Text comment;

    public NewsCommentsItemPreview response { get; private set; }

    public void InitItem(NewsCommentsItemPreview preview)
    {
        response = preview;
        AvatarManager.Instance.GetAvatarGroup(preview.avatar, avatar, false);
        name.text = preview.nickName;
        var timeString = preview.date;
        // A trailing ".0" is cut off, so "12:30:00.0" is shown as "12:30:00"; other strings are
        // shown unchanged.
        if (timeString.EndsWith(".0"))
        {
            timeString = timeString.Remove(timeString.Length - 2);
        }
		time.text = timeString;
        comment.text = preview.text;
    }
}
