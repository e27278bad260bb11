/*
 * Renders a ship through paired sprites, either as UI sprites or as world SpriteRenderers, as
 * chosen by Initialize. In UI mode, each LateUpdate copies the sprite and color from every
 * SpriteRenderer onto its UI2DSprite. It also sets that sprite's depth to UIDepth plus a depth
 * recorded at Initialize.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UniRx;

public class MapShipDrawer : MonoBehaviour, IDisposable {
	[Serializable]
	private class SpriteTuple {
		public UI2DSprite uiSprite;
		public SpriteRenderer spriteRenderer;

		public void EnableUI() {
			uiSprite.enabled = true;
			spriteRenderer.enabled = false;
		}

		public void EnableField() {
			uiSprite.enabled = false;
			spriteRenderer.enabled = true;
		}
	}

	[SerializeField]
	Texture2D mainTexture;

	[SerializeField]
	float statusViewUIScale = 1f;
	[SerializeField]
	float worldMapUIScale = 1f;

	[SerializeField]
	List<SpriteTuple> spriteTuples = new List<SpriteTuple>();

	public int UIDepth { get; set; }
	/// <summary>
	/// Holds the depth each UI sprite had at Initialize; with UIDepth 10 and an offset of 3, the
	/// sprite's depth becomes 13.
	/// </summary>
	private Dictionary<UI2DSprite, int> uiDepthOffest = new Dictionary<UI2DSprite, int>();

	public void Initialize(bool useUISprite, bool isWorldMap = false) {
		uiDepthOffest.Clear();

		if (useUISprite) {
			float scale = isWorldMap ? worldMapUIScale : statusViewUIScale;

			//幅のScaleがマイナスになっているので補正
			float sign = Mathf.Sign(transform.localScale.x);
			// For example, an x of -2 with scale 0.5 becomes (-0.5, 0.5, 1).
			transform.localScale = new Vector3(sign * scale, scale, 1f);

			spriteTuples.ForEach(t => { t.EnableUI(); });
			// Dictionary.Add throws on a repeated key, so each uiSprite may appear in only one
			// tuple.
			spriteTuples.ForEach(t => { uiDepthOffest.Add(t.uiSprite, t.uiSprite.depth);});

			Observable.EveryLateUpdate()
				.Subscribe(_ => {
					UISpriteUpdate();
				})
				.AddTo(this);
		} else {
			spriteTuples.ForEach(t => { t.EnableField(); });

			var layer = LayerMask.NameToLayer("Default");
			gameObject.layer = layer;

			transform.GetComponentsInChildren<Transform>(true).ToList().ForEach(m => m.gameObject.layer = layer);
		}
	}

	void UISpriteUpdate() {
		foreach (var pair in spriteTuples) {
			if (pair == null) {
			} else {
				if (pair.uiSprite == null) {
					continue;
				} else if (pair.spriteRenderer == null) {
					continue;
				}

				if (pair.uiSprite.sprite2D != pair.spriteRenderer.sprite) {
					pair.uiSprite.nextSprite = pair.spriteRenderer.sprite;
				}

				if (pair.uiSprite.color != pair.spriteRenderer.color) {
					pair.uiSprite.color = pair.spriteRenderer.color;
				}

				// This lookup throws if the sprite was never recorded, so Initialize must have run
				// in UI mode.
				var depth = UIDepth + uiDepthOffest[pair.uiSprite];
				if (pair.uiSprite.depth != depth) {
					pair.uiSprite.depth = depth;
				}
			}
		}
	}

	public void Dispose() {
		// When the object is outside any loaded scene, the texture is unloaded instead of the
		// object being destroyed.
		if (gameObject.scene.name == null) {
			AssetUtil.Unload(mainTexture);
		} else {
			Destroy(gameObject);
		}
	}
}
