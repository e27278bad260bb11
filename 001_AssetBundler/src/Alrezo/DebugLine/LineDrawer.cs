/*
 * An empty class: it has only a no-argument constructor and no state.
 */
using UnityEngine;

namespace Alrezo.DebugLine {
    public class LineDrawer {
        public LineDrawer() {
        }
    }
}
