/*
 * Sets up the retire cut-in for an avatar. The force flag picks which of two title images shows,
 * and the avatar's voyaging state shows the ship stage instead of the beach.
 */
using UnityEngine;

public class CutinRetireWindow : CutinAvatarWindow
{
    [SerializeField]
    private GameObject titleTextImg;

    [SerializeField]
    private GameObject titleTextImgForce;

    [SerializeField]
    private GameObject stageBeach;

    [SerializeField]
    private GameObject stageShip;

    public void ReceiveSettings(bool force, AvatarModel first)
    {
        Initialize(CutinType.Retire, first);

        titleTextImg.SetActive(!force);
        titleTextImgForce.SetActive(force);

        var isVoyaging = first.IsVoyaging;

        stageBeach.SetActive(!isVoyaging);
        stageShip.SetActive(isVoyaging);
    }
}
