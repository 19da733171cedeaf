using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The images of one avatar: the picture, its frame and the country flag (each may be missing).
/// </summary>
public class AvatarGroupScript : MonoBehaviour
{
    public Image avatarImage;
    public Image frameImage;
    public Image flagImage;
}
