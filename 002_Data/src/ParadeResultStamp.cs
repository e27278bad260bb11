/*
 * Sets a result stamp's sprite from a parade grade, using sprite names assigned in the inspector.
 * Initialize is the only entry point and can be called again to switch the stamp.
 */
using System;
using UnityEngine;

public class ParadeResultStamp : MonoBehaviour
{
    #region structs and enums
    /// <summary>
    /// Each field must hold the name of a sprite that stampSprite can display.
    /// </summary>
    [Serializable]
    struct StampSpriteName
    {
        public string excellent;

        public string good;

        public string normal;

        public string bad;

        public string poor;

        public string rageQuit;
    }
    #endregion

    #region public idea

    #endregion

    #region private idea
    [SerializeField]
    private StampSpriteName stampSpriteName;

    [SerializeField]
    private UISprite stampSprite;

    #endregion

    #region event

    #endregion 
	
	#region public method
    public void Initialize(ParadeNobleResultModel.Grade grade)
    {
        // RageQuit and Timeup share the rageQuit sprite, and EventEnd reuses the normal sprite. A
        // grade outside these cases leaves the sprite name unchanged.
        switch (grade)
        {
            case ParadeNobleResultModel.Grade.Excellent:
                stampSprite.spriteName = stampSpriteName.excellent;
                break;

            case ParadeNobleResultModel.Grade.Good:
                stampSprite.spriteName = stampSpriteName.good;
                break;

            case ParadeNobleResultModel.Grade.Normal:
                stampSprite.spriteName = stampSpriteName.normal;
                break;

            case ParadeNobleResultModel.Grade.Bad:
                stampSprite.spriteName = stampSpriteName.bad;
                break;

            case ParadeNobleResultModel.Grade.Poor:
                stampSprite.spriteName = stampSpriteName.poor;
                break;

            case ParadeNobleResultModel.Grade.RageQuit:
            case ParadeNobleResultModel.Grade.Timeup:
                stampSprite.spriteName = stampSpriteName.rageQuit;
                break;
            case ParadeNobleResultModel.Grade.EventEnd:
                stampSprite.spriteName = stampSpriteName.normal;
                break;

        }
    }

    #endregion 
}
