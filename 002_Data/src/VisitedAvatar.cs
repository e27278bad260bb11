/*
 * Base for avatars shown over a rectangular area of the field. Initialize stores the area's origin
 * and its sizes along the tile axes, then reparents the avatar under this object. CalcStartPos
 * returns the area's centre.
 */
using UnityEngine;


public abstract class VisitedAvatar : FieldObject
{

    protected readonly Vector3 namePlateOffset = new Vector3(0, 80.0f); // 多少見栄えをよくするための調整

    protected Vector2 startPos;
    public Vector2 AreaStartPos
    {
        get { return startPos; }
    }
    protected float sizeU;
    public float AreaSizeU
    {
        get { return sizeU; }
    }
    protected float sizeV;
    public float AreaSizeV
    {
        get { return sizeV; }
    }

    private AvatarControl avatarControl;
    public AvatarControl Control
    {
        get { return avatarControl; }
    }

    public virtual void Initialize(AvatarControl control, Vector2 startPos, float sizeU, float sizeV)
    {
        this.startPos = startPos;
        this.sizeU = sizeU;
        this.sizeV = sizeV;

        avatarControl = control;
        Util.Reparent(avatarControl.gameObject, gameObject);
    }

    protected Vector2 CalcStartPos()
    {
        Vector2 axisU = FarmRoot.Territory.Tiles.AxisU;
        Vector2 axisV = FarmRoot.Territory.Tiles.AxisV;
        // The result is half of each size along its axis: with sizeU 2 and sizeV 4 it is startPos
        // + axisU + 2 × axisV.
        return startPos + (sizeU * 0.5f * axisU) + (sizeV * 0.5f * axisV);
    }

}
