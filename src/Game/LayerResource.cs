/*
 * Shows a tile's resource icon. UpdateResource picks the water, nutrients, seeds or purify sprite
 * when the tile is either the available or the built form of that resource, and hides the layer
 * for enemy tiles and all other types. UpdateColors tints the same four groups from the colour
 * configs and falls back to white.
 */
using UnityEngine;

namespace Game
{
    public class LayerResource : Base.BaseMonoBehaviour
    {
        public Sprite waterResources;
        public Sprite nutrientsResources;
        public Sprite seedsResources;
        public Sprite purifyResources;
        private Tile parentTile;
        private SpriteRenderer spriteRenderer;

        private void Awake()
        {
            parentTile = GetComponentInParent<Tile>();
            spriteRenderer = GetComponent<SpriteRenderer>();
            // The layer starts hidden and stays hidden until UpdateResource shows it.
            gameObject.SetActive(false);
        }

        public void UpdateResource()
        {
            // Checked first, so a resource tile held by the enemy hides its icon whatever its
            // type.
            if (parentTile.IsEnemyTile())
            {
                gameObject.SetActive(false);
            }
            else if (parentTile.type == TileType.WATER_AVAILABLE || parentTile.type == TileType.WATER_EXTRACTOR)
            {
                spriteRenderer.sprite = waterResources;
                gameObject.SetActive(true);
            }
            else if (parentTile.type == TileType.NUTRIENT_AVAILABLE || parentTile.type == TileType.NUTRIENT_EXTRACTOR)
            {
                spriteRenderer.sprite = nutrientsResources;
                gameObject.SetActive(true);
            }
            else if (parentTile.type == TileType.SEEDER_AVAILABLE || parentTile.type == TileType.SEEDER)
            {
                spriteRenderer.sprite = seedsResources;
                gameObject.SetActive(true);
            }
            else if (parentTile.type == TileType.PURIFY_AVAILABLE || parentTile.type == TileType.PURIFY)
            {
                spriteRenderer.sprite = purifyResources;
                gameObject.SetActive(true);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Unlike UpdateResource, this does not check for enemy tiles; it only sets the tint and
        /// leaves visibility alone.
        /// </summary>
        public void UpdateColors()
        {
            if (parentTile.type == TileType.WATER_AVAILABLE || parentTile.type == TileType.WATER_EXTRACTOR)
            {
                spriteRenderer.color = ColorLogic.instance.configColor.waterExtractorColor;
            }
            else if (parentTile.type == TileType.NUTRIENT_AVAILABLE || parentTile.type == TileType.NUTRIENT_EXTRACTOR)
            {
                spriteRenderer.color = ColorLogic.instance.configColor.nutrientsExtractorColor;
            }
            else if (parentTile.type == TileType.SEEDER_AVAILABLE || parentTile.type == TileType.SEEDER)
            {
                spriteRenderer.color = UILogic.instance.config.seederColor;
            }
            else if (parentTile.type == TileType.PURIFY_AVAILABLE || parentTile.type == TileType.PURIFY)
            {
                spriteRenderer.color = UILogic.instance.config.purifyColor;
            }
            else
            {
                spriteRenderer.color = Color.white;
            }
        }
    }
}
