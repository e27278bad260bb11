/*
 * Base for screen filters: each instance copies its assigned material on Awake, so setting shader
 * values changes only this filter and leaves the shared asset alone.
 */
using UnityEngine;

public abstract class FilterBase : MonoBehaviour {

	[SerializeField]
	Material filterMaterial;

	protected Material copy;

	/// <summary>
	/// False when the material or its shader is missing, or when the shader cannot run on this
	/// device.
	/// </summary>
	public bool IsSupported {
		get {
			if (filterMaterial == null) {
				return false;
			}
			if (filterMaterial.shader == null) {
				return false;
			}
			if (!filterMaterial.shader.isSupported) {
				return false;
			}
			return true;
		}
	}

	protected virtual void Awake() {
		copy = new Material(filterMaterial);
	}

	public virtual Material GetAppliedMaterial(RenderTexture src) {
		return copy;
	}

	/// <summary>
	/// Returns the size of one texel in UV units, such as 1/1920 for a width of 1920. A dimension
	/// of zero or less falls back to 1.
	/// </summary>
	protected Vector4 GetUnitOffsetVector(RenderTexture src) {
		float x = src.width <= 0 ? 1f : 1f / (float)src.width;
		float y = src.height <= 0 ? 1f : 1f / (float)src.height;
		return new Vector4(x, y, 0f);
	}
}
