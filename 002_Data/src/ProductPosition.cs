/*
 * Holds a fixed list of anchor objects where product icons appear, shows or hides them all at
 * once, mirrors them for the facing direction, and picks an anchor for a new icon.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProductPosition : MonoBehaviour
{
    [SerializeField]
    private List<GameObject> productPosList = new List<GameObject>();

    public void ShowProduction(bool isFront)
    {
        foreach (var product in productPosList)
        {
            product.SetActive(true);

            var scale = product.transform.localScale;
            // Sets the sign of the x scale: positive when facing front, negative otherwise,
            // whatever it was before.
            scale.x = isFront ? Mathf.Abs(scale.x) : -Mathf.Abs(scale.x);
            product.transform.localScale = scale;
        }
    }

    public void HideProduction()
    {
        foreach (var product in productPosList)
        {
            product.SetActive(false);
        }
    }

    public GameObject GetEmptyProductionPoint()
    {
        // The first anchor with no children is treated as empty.
        foreach (var point in productPosList)
        {
            if (point.transform.childCount == 0)
            {
                return point;
            }
        }

        // When every anchor is occupied, a random one is returned; an empty list gives null.
        return productPosList.Count > 0 ? productPosList[UnityEngine.Random.Range(0, productPosList.Count)] : null;
    }

    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }
}
