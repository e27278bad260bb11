/*
 * Tooltip that follows a target transform at an offset and shows a name label; when a main panel
 * exists it uses a fixed base render queue.
 */
using UnityEngine;

public class AvatarNamePlate : ToolTipUI
{
    [SerializeField] private UILabel label;

    /// <summary>
    /// Returns null instead of throwing when no target transform has been set.
    /// </summary>
    public GameObject Target
    {
        get
        {
            if (this.target == null)
            {
                return null;
            }
            else
            {
                return this.target.gameObject;
            }
        }
    }

    public override void SetRenderQueue()
    {
        if (mainPanel != null)
        {
            BaseRenderQueue = 2999;
        }
    }

    public void Initialize(GameObject target,
                           Vector3 offset,
                           string name)
    {
        base.Initialize(target.transform, offset);
        this.label.text = name;
    }
}
