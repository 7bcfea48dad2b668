/*
 * Names one of four map quadrants, with NONE as the default zero value.
 */
using UnityEngine;

namespace Game {
    public enum MapQuadrantType { NONE, QUADRANT_1, QUADRANT_2, QUADRANT_3, QUADRANT_4 };
} // Game
