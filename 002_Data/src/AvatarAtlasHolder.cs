/*
 * Serialized asset holding a prebuilt texture and named sprites. The atlas property builds an
 * eternal AvatarAtlas from the sprites on first access, so releases never destroy the holder's
 * texture.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class AvatarAtlasHolder : ScriptableObject
{
    public Texture2D texture;
    public List<PartsSprite> sprites;

    private AvatarAtlas _atlas = null;

    public AvatarAtlas atlas
    {
        get
        {
            if ( _atlas == null) { BuildAtlas();}
            return _atlas;
        }
        set
        {
            _atlas = value;
        }
    }

    public enum Direction
    {
        Front,
        Back,
    }

    public enum Region
    {
        Body,
        Head,
        Hair,
        Beard,
        Eye,
        EyeBrow,
        Mouth,
        Leg,
        Arm,
        Hat,
        Glass,
        Tops,
        Bottoms,
        Skirt,
        Item,
    }

    public enum Position
    {
        None,
        Left,
        Right,
        Center,
        Front,
        Back,
    }

    [Serializable]
    public struct PartsSprite
    {
        public string name;
        public Sprite sprite;
        public Direction direction;
        public Region region;
        public Position position;
    }

    /// <summary>
    /// Each call replaces the current atlas, and a non-empty hash sets its key. A null sprite is
    /// warned about here and then rejected by Add, so its name is absent from the atlas.
    /// </summary>
    public void BuildAtlas( string hash = null )
    {
        _atlas = new AvatarAtlas(true);
        if (!string.IsNullOrEmpty(hash))
        {
            _atlas.hashKey = hash;
        }

        foreach ( var parts in sprites )
        {
            if ( parts.sprite == null )
            {
                Debug.LogWarning("Avatar Atlas Holder : Sprite is Null !!!!");
            }
            _atlas.Add(parts.name, parts.sprite );
        }
        
        _atlas.Build();
    }
}
