/*
 * Shows a given sprite on its child renderer, spawns the particle prefab under its parent on
 * OnParticleStart, and destroys itself on OnFinish.
 */
using UnityEngine;

public class ReapWheatEffect : MonoBehaviour
{
    [SerializeField]
    private GameObject particlePrefab;

    public void Initialize(Sprite sprite)
    {
        SpriteRenderer sr = gameObject.GetComponentInChildren<SpriteRenderer>();
        sr.sprite = sprite;
    }

    void OnParticleStart()
    {
        Util.InstantiateTo(transform.parent.gameObject, particlePrefab);
    }

    void OnFinish()
    {
        Destroy(gameObject);
    }
}
