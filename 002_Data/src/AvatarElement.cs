/*
 * Holds inspector references for one avatar entry's display slot, name and user labels, generation
 * text, and gender icons.
 */
using UnityEngine;

public class AvatarElement : MonoBehaviour
{
    [SerializeField]
    GameObject nguiAvatarPostion;

    [SerializeField]
    UILabel avatarName;
    
    [SerializeField]
    UILabel userName;
    
    [SerializeField]
    UILabel generationText;

    [SerializeField]
    GameObject maleIcon;

    [SerializeField]
    GameObject femaleIcon;
}
