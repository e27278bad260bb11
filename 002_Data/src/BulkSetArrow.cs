/*
 * Switches four arrow sprite objects as a set: ChangeDirection leaves only the one matching a drag
 * direction visible, SetActiveAllArrow shows or hides all four together, and SetSortingOrder gives
 * all their renderers the same sorting order.
 */
using UnityEngine;

public class BulkSetArrow : MonoBehaviour {

	[SerializeField]
	private GameObject ruArrowSprite;
	[SerializeField]
	private GameObject ldArrowSprite;
	[SerializeField]
	private GameObject rdArrowSprite;
	[SerializeField]
	private GameObject luArrowSprite;

    /// <summary>
    /// Up shows ruArrowSprite, Down ldArrowSprite, Right rdArrowSprite and Left luArrowSprite; any
    /// other value hides all four.
    /// </summary>
    public void ChangeDirection(FacilitiesDragLineGenerator.Direction dir)
    {
        ruArrowSprite.SetActive(dir == FacilitiesDragLineGenerator.Direction.Up);
        ldArrowSprite.SetActive(dir == FacilitiesDragLineGenerator.Direction.Down);
        rdArrowSprite.SetActive(dir == FacilitiesDragLineGenerator.Direction.Right);
        luArrowSprite.SetActive(dir == FacilitiesDragLineGenerator.Direction.Left);
    }

    public void SetActiveAllArrow(bool flg)
    {
        ruArrowSprite.SetActive(flg);
        ldArrowSprite.SetActive(flg);
        rdArrowSprite.SetActive(flg);
        luArrowSprite.SetActive(flg);
    }

    /// <summary>
    /// Each arrow object needs a Renderer, since the GetComponent result is used directly.
    /// </summary>
    public void SetSortingOrder(int order) {
        ruArrowSprite.GetComponent<Renderer>().sortingOrder = order;
        ldArrowSprite.GetComponent<Renderer>().sortingOrder = order;
        rdArrowSprite.GetComponent<Renderer>().sortingOrder = order;
        luArrowSprite.GetComponent<Renderer>().sortingOrder = order;
    }

}
