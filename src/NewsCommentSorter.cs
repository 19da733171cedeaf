/*
 * Merges one newly fetched batch of news comments into the comments already loaded. The
 * constructor reads the index range of initialComments, then classifies the batch by commentIndex:
 * wholly older than the oldest loaded comment, wholly newer than the last new comment, or
 * overlapping the newest end. Older batches are put in front of initialComments.comments and newer
 * ones added to initialComments.newComments, in ascending index order whichever direction the
 * batch arrived in. initialComments is changed in place, and isOlderCommentBatch and olderComments
 * record what was merged.
 */
using System.Collections.Generic;
using UnityEngine;

public class NewsCommentSorter
{
    public int totalComments;
    public int newestCommentId;
    public int oldestCommentId;
    /// <summary>
    /// Highest index already held, taken from the end of newComments if it has entries, else
    /// newestCommentId; newer batches are checked against it.
    /// </summary>
    private int newCommentsLastId;
    public NewsCommentsItemResponse initialComments;
    public List<NewsCommentsItemPreview> olderComments;
    /// <summary>
    /// Stays true unless the batch is classified as wholly newer, so it is also true for mixed or
    /// unmatched batches.
    /// </summary>
    public bool isOlderCommentBatch = true;
    
    public NewsCommentSorter(NewsCommentsItemResponse initialComments, NewsCommentsItemResponse newBatch)
    {
        this.initialComments = initialComments;
        Init(newBatch);
    }

    private void Init(NewsCommentsItemResponse newBatch)
    {
        totalComments = newBatch.commentsCount;
        InitCommentIds(initialComments.comments);

        // newBatch.comments must hold at least one entry. Only the two end items are compared, so
        // the batch is expected to be sorted in one direction or the other.
        var firstInNewBatch = newBatch.comments[0].commentIndex;
        var lastInNewBatch = newBatch.comments[newBatch.comments.Count - 1].commentIndex;

        if (firstInNewBatch > lastInNewBatch)
        {
            var tmp = firstInNewBatch;
            firstInNewBatch = lastInNewBatch;
            lastInNewBatch = tmp;
        }

        // Example with loaded indices 10 to 20 and no newComments: batch 5..9 is older, 21..25 is
        // newer, and 18..23 is mixed and keeps 21, 22 and 23. Batch 12..15 matches no branch and
        // is ignored.
        if (lastInNewBatch < oldestCommentId) // new batch has all old comments
        {
            SetOldBatch(newBatch.comments);
        }
        else if (firstInNewBatch > newCommentsLastId) // new batch has all new comments
        {
            isOlderCommentBatch = false;
            SetNewBatch(newBatch.comments);
        }
        else if (firstInNewBatch <= newCommentsLastId && lastInNewBatch > newCommentsLastId) // mixed
        {
            var newCommentsList = new List<NewsCommentsItemPreview>();
            foreach (var c in newBatch.comments)
            {
                if (c.commentIndex > newCommentsLastId)
                {
                    newCommentsList.Add(c);
                }
            }

            if (newCommentsList.Count > 0)
            {
                SetNewBatch(newCommentsList);
            }
        }
    }

    private void SetNewBatch(List<NewsCommentsItemPreview> comments)
    {
        bool isAscending = true;
        int firstInNewBatch = comments[0].commentIndex;
        if (firstInNewBatch > comments[comments.Count - 1].commentIndex)
        {
            firstInNewBatch = comments[comments.Count - 1].commentIndex;
            isAscending = false;
        }

        if (initialComments.newComments != null)
        {
            // Appending requires no gap: with newCommentsLastId 20, a batch starting at 21 is
            // added, while one starting at 23 is only logged and dropped.
            if (firstInNewBatch - 1 == newCommentsLastId)
            {
                if (isAscending)
                {
                    initialComments.newComments.AddRange(comments);
                }
                else
                {
                    AddInvertedList(initialComments.newComments, comments);
                }
            }
            else
            {
                Debug.LogWarning("error new comments " + firstInNewBatch);
            }
        }
        else
        {
            if (isAscending)
            {
                // The batch list object itself becomes newComments, so later appends also change
                // that list.
                initialComments.newComments = comments;
            }
            else
            {
                initialComments.newComments = InvertList(comments);
            }
        }
    }

    private void SetOldBatch(List<NewsCommentsItemPreview> comments)
    {
        bool isAscending = true;
        var lastInOldBatch = comments[comments.Count - 1].commentIndex;
        var firstInOldBatch = comments[0].commentIndex;
        if (firstInOldBatch > lastInOldBatch)
        {
            firstInOldBatch = lastInOldBatch;
            lastInOldBatch = comments[0].commentIndex;
            isAscending = false;
        }

        // Older comments are accepted only when they join without a gap. With oldest 10, batch
        // 5..9 passes and oldestCommentId becomes 5, while batch 3..7 changes nothing and
        // olderComments stays null.
        if (lastInOldBatch + 1 == oldestCommentId)
        {
            oldestCommentId = firstInOldBatch;
            AddOldCommentsList(comments, isAscending);
        }
    }
    
    private void AddOldCommentsList(List<NewsCommentsItemPreview> comments, bool ascendingOrder)
    {
        if (!ascendingOrder)
        {
            olderComments = InvertList(comments);
        }
        else
        {
            olderComments = comments;
        }
        // Inserting at index 0 puts the older comments, now ascending, ahead of the loaded ones.
        initialComments.comments.InsertRange(0, olderComments);
    }
    
    private List<NewsCommentsItemPreview> InvertList(List<NewsCommentsItemPreview> list)
    {
        int count = list.Count;
        var newList = new List<NewsCommentsItemPreview>(count);
        // Reverses into a new list, so [5, 4, 3] becomes [3, 4, 5] and the input list is left as
        // it was.
        for (int i = 1; i <= count; i++)
        {
            newList.Add(list[count - i]);
        }
        return newList;
    }

    private void AddInvertedList(List<NewsCommentsItemPreview> target, List<NewsCommentsItemPreview> data)
    {
        int count = data.Count;
        for (int i = 1; i <= count; i++)
        {
            target.Add(data[count - i]);
        }
    }

    private void InitCommentIds(List<NewsCommentsItemPreview> comments)
    {
        int commentsCount = comments.Count;

        // Either end may hold the newest comment, so the two ends are compared. An empty list
        // gives -1 for both ids.
        if (commentsCount > 1)
        {
            var firstId = comments[0].commentIndex;
            newestCommentId = comments[comments.Count - 1].commentIndex;

            if (firstId > newestCommentId)
            {
                oldestCommentId = newestCommentId;
                newestCommentId = firstId;
            }
            else
            {
                oldestCommentId = firstId;
            }
        }
        else if (commentsCount == 1)
        {
            newestCommentId = comments[0].commentIndex;
            oldestCommentId = comments[0].commentIndex;
        }
        else
        {
            newestCommentId = -1;
            oldestCommentId = -1;
        }

        if (initialComments.newComments != null && initialComments.newComments.Count > 0)
        {
            newCommentsLastId = initialComments.newComments[initialComments.newComments.Count - 1].commentIndex;
        }
        else
        {
            newCommentsLastId = newestCommentId;
        }
    }
}
