/*
 * Twirl filter that rotates a region by up to angle degrees, scaled by the animation rate. With a
 * rate of 0.5 and an angle of 50, the rotation is 25 degrees.
 */
using UnityEngine;

public class TwirlFilter : AnimeFilterBase {

	[SerializeField]
	Vector2 radius = new Vector2 (0.3f, 0.3f);

	[SerializeField]
	float angle = 50;

	[SerializeField]
	Vector2 center = new Vector2 (0.5f, 0.5f);

	public override Material GetAppliedMaterial(RenderTexture src) {
		var a = AnimeRate * angle;
		var c = center;
		// A negative texel height means the texture is flipped vertically, so the center's y and
		// the rotation direction are mirrored to keep the effect looking the same.
		if (src.texelSize.y < 0f) {
			c.y = 1f - c.y;
			a = -a;
		}
		var rotationMatrix = Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(0f, 0f, a), Vector3.one);
		var mat = base.GetAppliedMaterial(src);
		mat.SetMatrix("_RotationMatrix", rotationMatrix);
		// Packs the center into xy and the radius into zw.
		mat.SetVector ("_CenterRadius", new Vector4 (c.x, c.y, radius.x, radius.y));
		return mat;
	}
}
