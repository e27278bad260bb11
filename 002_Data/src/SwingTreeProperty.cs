/*
 * Exposes a serialized swing type and the renderers that swing, both read-only to other code. This
 * SwingType enum is separate from DecoFacilityProperty's.
 */
using System.Collections.Generic;
using UnityEngine;

// <summary>
// 木を実装するプロパティ.
// </summary>
public class SwingTreeProperty : MonoBehaviour
{
	[SerializeField] private SwingType swingType;
	[SerializeField] private List<Renderer> swingRenderers;

	public SwingType Type => swingType;

	public List<Renderer> SwingRenderers => swingRenderers;

	public enum SwingType
	{
		None,        // 許可しない.
		Tree,        // 街木か畑木.
		Farm,
		CherryTree,  // 桜.
	}
}
