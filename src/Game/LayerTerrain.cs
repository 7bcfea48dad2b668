/*
 * Tints a tile's ground with one of three palettes. UpdateTerrain chooses grass when
 * IsConnected(true) holds and the tile is neither tagged Enemy nor an enemy tile; it chooses dark
 * when IsConnected(false) holds or the tile is an enemy tile, and desert otherwise. Each change
 * starts a one-second fade that Update runs. UpdateColors reloads the palettes from ColorLogic
 * while keeping the same palette active.
 */
using UnityEngine;

namespace Game
{
    public class LayerTerrain : Base.BaseMonoBehaviour
    {
        private Color grassColor;
        private Color darkColor;
        private Color desertColor;
        private Tile parentTile;
        private SpriteRenderer spriteRenderer;
        private Color activeColor;

        /// <summary>
        /// Seconds left in the current fade; 0 means none is running.
        /// </summary>
        private float change;
        private float timeChange = 1f;

        private int rangeIndex;

        private void Awake()
        {
            parentTile = GetComponentInParent<Tile>();
            spriteRenderer = GetComponent<SpriteRenderer>();

            // One random index below colorRange is used for all three ranges, so a tile keeps the
            // same shade slot whichever palette is active.
            rangeIndex = Random.Range(0, ColorLogic.instance.colorRange);

            activeColor = desertColor;
            spriteRenderer.color = desertColor;
        }

        public void UpdateColors()
        {
            // The current state is read before the palettes are refreshed, because afterwards the
            // comparison would fail against the new colours. Desert wins a tie, as on the first
            // call all three still hold the same default colour.
            bool setDark = activeColor == darkColor;
            bool setDesert = activeColor == desertColor;
            bool setGrass = !setDesert && activeColor == grassColor;

            darkColor = ColorLogic.instance.darkRange[rangeIndex];
            desertColor = ColorLogic.instance.desertRange[rangeIndex];
            grassColor = ColorLogic.instance.grassRange[rangeIndex];

            if (setDark)
            {
                activeColor = darkColor;
            }
            if (setDesert)
            {
                activeColor = desertColor;
            }
            if (setGrass)
            {
                activeColor = grassColor;
            }
            // During a fade on a visible tile, the colour is left to Update, which blends towards
            // the new activeColor.
            if (!parentTile.gameObject.activeSelf || change == 0)
            {
                spriteRenderer.color = activeColor;
            }
        }

        public void UpdateTerrain()
        {
            if (parentTile.IsConnected(true) && parentTile.tag != "Enemy" && !parentTile.IsEnemyTile())
            {
                if (activeColor != grassColor)
                {
                    activeColor = grassColor;
                    change = timeChange;
                }
            }
            else if (parentTile.IsConnected(false) || parentTile.IsEnemyTile())
            {
                if (activeColor != darkColor)
                {
                    activeColor = darkColor;
                    change = timeChange;
                }
            }
            else
            {
                if (activeColor != desertColor)
                {
                    activeColor = desertColor;
                    change = timeChange;
                }
            }
            // A hidden tile takes the new colour at once, with no fade.
            if (change > 0 && !parentTile.gameObject.activeSelf)
            {
                spriteRenderer.color = activeColor;
                change = 0;
            }
        }

        private void Update()
        {
            if (change > 0)
            {
                change -= (LevelLogic.instance.gameStarted) ? Time.deltaTime : 0f;
                // Also ends the fade as soon as the colour matches exactly.
                if (change <= 0 || spriteRenderer.color == activeColor)
                {
                    spriteRenderer.color = activeColor;
                    change = 0;
                }
                else
                {
                    // Blends from the current colour, not the starting one. With change at 0.75 of
                    // timeChange, the colour moves 25% of the way to activeColor this frame, so
                    // the approach speeds up as change falls.
                    spriteRenderer.color = Color.Lerp(activeColor, spriteRenderer.color, change / timeChange);
                }
            }
        }
    }
}
