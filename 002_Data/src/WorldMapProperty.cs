/*
 * Holds a world map's main and mask textures and its serialized city and curve property lists,
 * whose getters return the same lists. Dispose unloads both textures through AssetResources and
 * leaves the lists untouched.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class WorldMapProperty : MonoBehaviour, IDisposable
{
    [SerializeField]
    Texture2D mainTexture = null;
    [SerializeField]
    Texture2D maskTexture = null;

    [SerializeField]
    List<WorldMapCityProperty> cities = new List<WorldMapCityProperty>();
    [SerializeField]
    List<WorldMapCurveProperty> curves = new List<WorldMapCurveProperty>();

    public List<WorldMapCityProperty> Cities { get { return cities; } }
    public List<WorldMapCurveProperty> Curves { get { return curves; } }

    public void Dispose()
    {
        AssetResources.Unload(mainTexture);
        AssetResources.Unload(maskTexture);
    }
}
