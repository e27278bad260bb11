/*
 * Starts the analytics SDKs when Initialize is called: Facebook first, then the Adjust prefab,
 * then Metaps with its two prefabs.
 */
using UnityEngine;

public class LocalizeSdkInitiator : MonoBehaviour
{
    [SerializeField]
    Prefab metapsDevelopPrefab;

    [SerializeField]
    Prefab metapsProductionPrefab;

    [SerializeField]
    Prefab AdjustPrefab;

    public void Initialize()
    {
        FaceBookHelper.Initialize();
        AdjustPrefab.Instantiate();
        MetapsHelper.Initialize(this.metapsDevelopPrefab, this.metapsProductionPrefab);
    }
}
