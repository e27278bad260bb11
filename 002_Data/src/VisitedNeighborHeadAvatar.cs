/*
 * A neighbour head avatar placed at the centre of its area, with a name plate showing the family
 * name taken from History. Tapping it at home opens the neighbour window once. Destroying it
 * closes both the plate and the window.
 */
using UnityEngine; 

public class VisitedNeighborHeadAvatar : VisitedAvatar
{
    private AvatarNamePlate plateUI;

    private NeighborHeadAvatarWindow window;

    /// <summary>
    /// Set this before Initialize, because the name plate reads it there.
    /// </summary>
    public VisitingUserModel History { get; set; }

    public override void Initialize(AvatarControl control, Vector2 startPos, float sizeU, float sizeV)
    {
        base.Initialize(control, startPos, sizeU, sizeV);
        Control.SetVisitedNeighbor(CalcStartPos());
        Control.ChangeLayerByAttribute();
        plateUI = SingletonBehaviour<UIManager>.Instance.GenerateUI<AvatarNamePlate>();
        plateUI.Initialize(Control.gameObject, namePlateOffset, UserDecorator.FamilyName(History));
    }

    /// <summary>
    /// This updates only the stored area; CalcStartPos uses the new values the next time it is
    /// called.
    /// </summary>
    public void SetArea(Vector2 startPos, float sizeU, float sizeV)
    {
        this.startPos = startPos;
        this.sizeU = sizeU;
        this.sizeV = sizeV;
    }

    private void OnDestroy()
    {
        if (plateUI != null)
        {
            plateUI.Close();
        }
        if (window != null)
        {
            window.Close();
        }
    }

    override public void OnTap(bool isHome)
    {
        if (!isHome)
        {
            return;
        }
        // Keeping the window prevents a second one while the first still exists.
        if (window == null)
        {
            window = SingletonBehaviour<UIManager>.Instance.PresentUI("NeighborHeadAvatarWindow") as NeighborHeadAvatarWindow;
            window.Initialize(History);
        }
    }
}
