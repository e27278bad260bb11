// Stands in for UnityEngine.LayerMask: a bit mask of layers, and the table of layer names.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public struct LayerMask
	{
		int m_Mask;

		// Unity's built-in layers and NGUI's (8, the NGUI camera's). The project's own layer settings are
		// not here, so any other name gets the next free user layer the first time it is asked for.
		static readonly Dictionary<string, int> layers = new Dictionary<string, int> {
			{ "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }, { "NGUI", 8 },
		};

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			lock (layers) {
				int layer;
				if (layers.TryGetValue(layerName, out layer)) return layer;
				for (layer = 8; layer < 32; layer++) {
					if (!layers.ContainsValue(layer)) {
						layers[layerName] = layer;
						return layer;
					}
				}
				return -1;
			}
		}
	}
}
