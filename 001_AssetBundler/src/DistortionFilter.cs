/*
 * Distortion filter that starts its animation on Awake and sends intensity and the animated rate
 * to the copied material on every request.
 */
using UnityEngine;

public class DistortionFilter : AnimeFilterBase {

	[SerializeField]
	float intensity = 1f;

	protected override void Awake () {
		base.Awake ();
		// Starts the animation forward with no completion callback, without waiting for
		// Initialize.
		Anime = true;
	}

	public override Material GetAppliedMaterial(RenderTexture src) {
		var mat = base.GetAppliedMaterial(src);
		mat.SetFloat("_Intensity", intensity);
		mat.SetFloat("_AnimeRate", AnimeRate);
		return mat;
	}
}
