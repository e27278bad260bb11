/*
 * On Awake, registers a flip controller for each configured renderer with its sprite pair; an
 * entry missing either sprite only logs a warning.
 */
using UnityEngine;
using System;

public class AvatarFlipSpriteInitializer : MonoBehaviour 
{
    [SerializeField]
    public FlipSprite[] flipSprites;

    [Serializable]
    public struct FlipSprite
    {
        public SpriteRenderer renderer;
        public Sprite normal;
        public Sprite flipped;
    }

    void Awake()
    {
        foreach (var target in flipSprites)
        {
            AvatarFlipSpriteController.AddOrUpdate(target.renderer, target.normal, target.flipped);
        }
    }
}
