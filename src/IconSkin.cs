/*
 * Holds one Inspector-assigned sprite per IconType, and GetIcon maps a type to its sprite.
 */
using UnityEngine;

/// <summary>
/// This class keeps track of the skin sprite for each icon type.
/// </summary>
public class IconSkin : MonoBehaviour {

    #region Essential Data

    public Sprite None;
    public Sprite MessageBasic;

    public Sprite Heart;
    public Sprite FlipCard;
    public Sprite CheckMark;

    public Sprite Male;
    public Sprite Female;

    #endregion

    #region Methods

    public Sprite GetIcon(IconType iconType)
    {
        switch (iconType)
        {
            // Any IconType not listed below yields null rather than the None sprite.
            default: return null;
            case IconType.None: return None;
            case IconType.MessageBasic: return MessageBasic;
            case IconType.Heart: return Heart;
            case IconType.FlipCard: return FlipCard;
            case IconType.CheckMark: return CheckMark;
            case IconType.Male: return Male;
            case IconType.Female: return Female;
        }
    }

    #endregion
}
