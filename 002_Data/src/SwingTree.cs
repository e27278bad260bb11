/*
 * Sways a group of renderers with a shader that reads a per-instance material copy, a random phase
 * offset and the tile position under the object. The material comes either from the first renderer
 * or from a type-specific facility material set through SetProperty, and Initialize pushes it to
 * every renderer. Suspend and Resume swap in a plain sprite shader and restore the original.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SwingTree : MonoBehaviour
{
    /// <summary>
    /// 指定された木を揺らします。
    /// </summary>
    [SerializeField] protected List<Renderer> swingRenderers;

    private Material material = null;
    public Material Material
    {
        get
        {
            // With no renderers this stays null; otherwise every renderer later shares this one
            // copy.
            if(material == null && swingRenderers.Count > 0)
            {
                material = new Material(swingRenderers[0].GetComponent<Renderer>().sharedMaterial);
            }
            return material;
        }
    }

    private float? offset = null;
    protected float Offset
    {
        get
        {
            if (!offset.HasValue)
            {
                // Random.value lies in 0 to 1, so the phase is between 0 and 30, fixed once per
                // instance.
                offset = UnityEngine.Random.value * 30f;
            }
            return offset.Value;
        }
    }

    public void SetProperty(SwingTreeProperty property)
    {
        swingRenderers = property.SwingRenderers;
        Material material;
        switch(property.Type)
        {
            case SwingTreeProperty.SwingType.Tree:
                material = SingletonBehaviour<FacilityManager>.Instance.SwingTreeMaterial;
                break;
            case SwingTreeProperty.SwingType.Farm:
                material = SingletonBehaviour<FacilityManager>.Instance.SwingFarmMaterial;
                break;
            case SwingTreeProperty.SwingType.CherryTree:
                material = SingletonBehaviour<FacilityManager>.Instance.SwingCherryTreeMaterial;
                break;
            // An unknown type leaves the renderers replaced but the material unchanged.
            default:
                return;
        }
        // Initialize must run after this for the new copy to reach the renderers.
        this.material = new Material(material);
    }

    private void Start()
    {
        Initialize();
    }

    public void Initialize()
    {
        if (swingRenderers.Count <= 0)
        {
            return;
        }
        // 全レンダラに対してshaderを設定し直す
        foreach (Renderer renderer in swingRenderers)
        {
            if (renderer == null)
                continue;
            renderer.sharedMaterial = Material;
        }

        InitShader(Material);
    }

    protected virtual void InitShader(Material material)
    {
        // The position is snapped to its tile, and the tile center becomes the sway base.
        GridUV grid = FarmRoot.Territory.Tiles.WorldToUV(transform.position);
        var pos = FarmRoot.Territory.Tiles.TileCenter(grid);
        material.SetFloat("_Offset", Offset);
        material.SetVector("_BasePos", pos);
    }

    private Shader suspendingShader;

    public void Suspend()
    {
        suspendingShader = Material.shader;
        Material.shader = Shader.Find("Sprites/Default");
    }

    public void Resume()
    {
        if (suspendingShader != null)
        {
            Material.shader = suspendingShader;
            suspendingShader = null;
        }
        // Properties are sent again, which also picks up any move since Initialize.
        InitShader(Material);
    }
}
