/*
 * Blends the scene's colour palette between four ConfigColors assets and repaints the camera
 * background, the UI and the tiles with the result. Awake clones the first palette into the
 * working copy configColor, and Init picks a target palette from the level data or the game mode.
 * Update then re-evaluates the target from LevelLogic's win factor whenever changed is set, and
 * lerps configColor from a snapshot toward that target over time. The background follows every
 * frame, but the other colours are pushed out by the UpdateColors coroutine, which walks the tile
 * grid row by row. While a pass runs, updatingColors stops a new one from starting, except on the
 * final step of a blend.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Exposes the working palette and the shade lists as public fields; the blending state below
    /// is private and is driven from Update and Init.
    /// </summary>
    public class ColorLogic : Base.BaseMonoBehaviour
    {
        /// <summary>
        /// Working palette that is blended in place. Every assignment in this class stores a clone
        /// made with Instantiate, so writing to it does not change the palette assets themselves.
        /// </summary>
        [HideInInspector]
        public ConfigColors configColor;

        public bool oneColor;

        /// <summary>
        /// The four selectable palettes, numbered 1 to 4 by Init and GetColorNumber. Palette 1 is
        /// the one Awake starts from, and a win factor of zero or more maps to it.
        /// </summary>
        [SerializeField]
        private ConfigColors configColor1;
        [SerializeField]
        private ConfigColors configColor2;
        [SerializeField]
        private ConfigColors configColor3;
        [SerializeField]
        private ConfigColors configColor4;

        // Colors to lerp
        private ConfigColors departColor;
        /// <summary>
        /// Always one of the four palette assets, never a clone, so GetColorNumber and the change
        /// check in Update can compare it by reference. departColor, by contrast, holds a snapshot
        /// clone of configColor.
        /// </summary>
        private ConfigColors destinationColor;

        /// <summary>
        /// Number of shades generated per range list; 0 leaves the lists empty.
        /// </summary>
        public int colorRange;
        /// <summary>
        /// Shades of the current grass and desert colours, rebuilt on every UpdateColors pass; see
        /// GenerateRangeColors for the offsets.
        /// </summary>
        [HideInInspector]
        public List<Color> grassRange;
        [HideInInspector]
        public List<Color> desertRange;
        /// <summary>
        /// Built once in Awake from UILogic's darkColor and not rebuilt afterwards, since that
        /// colour does not blend with the palette.
        /// </summary>
        [HideInInspector]
        public List<Color> darkRange;

        /// <summary>
        /// Request flag: on the next frame Update sees it true, it re-evaluates the target palette
        /// and then clears it. Init and the R key set it.
        /// </summary>
        [HideInInspector]
        public bool changed;

        /// <summary>
        /// While true, the next evaluation ignores the win factor and runs a 3 second blend toward
        /// the palette Init chose.
        /// </summary>
        private bool first = true;
        /// <summary>
        /// True while an UpdateColors pass is walking the tiles. During a pass, Update only blends
        /// the background until the pass finishes or the blend ends.
        /// </summary>
        private bool updatingColors;
        /// <summary>
        /// Seconds elapsed in the current blend, and the blend's length. With changeTime at 0 no
        /// blend runs, which also keeps the division in Update away from zero.
        /// </summary>
        private float time;
        private int changeTime;

        /// <summary>
        /// Set in Awake; if several instances exist, the last one to wake wins.
        /// </summary>
        public static ColorLogic instance = null;

        /// <summary>
        /// The clone of palette 1 must exist before GenerateRangeColors runs, because that method
        /// reads configColor. Init(null) then relies on LevelLogic.instance already being set.
        /// </summary>
        private void Awake()
        {
            instance = this;
            configColor = Instantiate<ConfigColors>(configColor1);
            departColor = configColor1;
            destinationColor = configColor1;

            // true also builds darkRange; this is the only call that passes true.
            GenerateRangeColors(true);

            Init(null);
        }

        /// <summary>
        /// Resets the blend for a new level. StopAllCoroutines can end a repaint pass midway, which
        /// is why updatingColors is cleared here as well. levelData.color 1 to 3 picks that
        /// palette, and any other value, such as 0 or 7, picks palette 4. Without level data, an
        /// attack game starts on palette 4 and every other game on palette 1. No colours change
        /// here; the next Update sees changed and first set and runs the 3 second blend toward this
        /// choice.
        /// </summary>
        public void Init(LevelData levelData)
        { 
            StopAllCoroutines();

            first = true;
            changed = true;
            time = 0;
            changeTime = 0;
            updatingColors = false;

            if (levelData != null)
            {
                if(levelData.color == 1)
                {
                    destinationColor = configColor1;
                }
                else if (levelData.color == 2)
                {
                    destinationColor = configColor2;
                }
                else if (levelData.color == 3)
                {
                    destinationColor = configColor3;
                }
                else
                {
                    destinationColor = configColor4;
                }
            }
            else
            {
                // Is and attack game
                if (LevelLogic.instance.IsAttackGame())
                {
                    destinationColor = configColor4;
                }
                else
                {
                    destinationColor = configColor1;
                }
            }
        }

        /// <summary>
        /// Reverses the mapping in Init by comparing destinationColor by reference; anything that
        /// is not palette 1 to 3 reports 4. While a blend runs, this is the target, not what is
        /// currently on screen.
        /// </summary>
        public int GetColorNumber()
        {
            if (destinationColor == configColor1)
            {
                return 1;
            }
            else if (destinationColor == configColor2)
            {
                return 2;
            }
            else if (destinationColor == configColor3)
            {
                return 3;
            }
            else
            {
                return 4;
            }
        }

        /// <summary>
        /// Each frame runs the optional developer palette keys first. Unless a palette is pinned,
        /// it then selects a target when changed is set and takes one step of the blend.
        /// </summary>
        private void Update()
        {
            
            // A pinned palette is applied at once as a fresh clone rather than blended. The
            // background is set directly because the blend code below is skipped while oneColor is
            // true.
            if(LevelLogic.instance.developerMode)
            {
                // Deselect developer color
                if (Input.GetKeyDown(KeyCode.R))
                {
                    // Back to automatic: once the first evaluation has run, the next one uses the
                    // win factor and blends over 90 seconds from whatever is on screen, if that
                    // picks a palette other than the pinned one.
                    oneColor = false;
                    changed = true;
                }
                // Select developer color 1
                else if (Input.GetKeyDown(KeyCode.T))
                {
                    oneColor = true;
                    configColor = Instantiate<ConfigColors>(configColor1);
                    destinationColor = configColor1;

                    Camera.main.backgroundColor = configColor.backgroundColor;

                    // The coroutine is started by name, and only coroutines started with a string
                    // can be stopped by name. A pass already in progress is abandoned, and the new
                    // one starts again from the first row.
                    StopCoroutine("UpdateColors");
                    StartCoroutine("UpdateColors");
                }
                // Select developer color 2
                else if (Input.GetKeyDown(KeyCode.Y))
                {
                    oneColor = true;
                    configColor = Instantiate<ConfigColors>(configColor2);
                    destinationColor = configColor2;

                    Camera.main.backgroundColor = configColor.backgroundColor;

                    StopCoroutine("UpdateColors");
                    StartCoroutine("UpdateColors");
                }
                // Select developer color 3
                else if (Input.GetKeyDown(KeyCode.U))
                {
                    oneColor = true;
                    configColor = Instantiate<ConfigColors>(configColor3);
                    destinationColor = configColor3;

                    Camera.main.backgroundColor = configColor.backgroundColor;

                    StopCoroutine("UpdateColors");
                    StartCoroutine("UpdateColors");
                }
                // Select developer color 4
                else if (Input.GetKeyDown(KeyCode.I))
                {
                    oneColor = true;
                    configColor = Instantiate<ConfigColors>(configColor4);
                    destinationColor = configColor4;

                    Camera.main.backgroundColor = configColor.backgroundColor;

                    StopCoroutine("UpdateColors");
                    StartCoroutine("UpdateColors");
                }
                    
            }

            if(!oneColor)
            {
                if (changed)
                {
                    changed = false;

                    if(first)
                    {
                        // The opening blend lasts 3 seconds and runs from a snapshot of what is
                        // currently shown to the palette Init chose.
                        changeTime = 3;
                        departColor = Instantiate<ConfigColors>(configColor);
                        time = 0;
                        first = false;
                    }
                    else
                    {
                        // Determina cual es el nivel de color que debe estar
                        ConfigColors newColor;
                        // Win factor bands: 0 or more gives palette 1, from -1 up to 0 gives
                        // palette 2, from -4 up to -1 gives palette 3, and below -4 gives palette
                        // 4. For example, -2.5 fails the first two tests and passes >= -4, so it
                        // gives palette 3.
                        float winFactor = LevelLogic.instance.GetWinFactor();

                        if (winFactor >= 0)
                        {
                            newColor = configColor1;
                        }
                        else if (winFactor >= -1)
                        {
                            newColor = configColor2;
                        }
                        else if (winFactor >= -4)
                        {
                            newColor = configColor3;
                        }
                        else
                        {
                            newColor = configColor4;
                        }

                        // Si los colores son diferentes, entonces hubo un cambio y se recalculan los valores
                        if (newColor != destinationColor)
                        {
                            // The start point is a clone of the current blended colours, not the
                            // previous target, so a change in the middle of a blend continues from
                            // where it was. A plain reference to configColor would shift as the
                            // blend edits it. Every blend after the first lasts 90 seconds.
                            departColor = Instantiate<ConfigColors>(configColor);
                            destinationColor = newColor;

                            time = 0f;
                            changeTime = 90;
                        }
                    }

                    
                }

                // Runs only while a blend is unfinished; once time reaches changeTime, nothing
                // here runs until a new change resets time.
                if (time < changeTime)
                {
                    time += Time.deltaTime;

                    bool forceRedraw = false;
                    if (time > changeTime)
                    {
                        // Clamping to changeTime makes the last step land exactly on the
                        // destination. forceRedraw forces one final repaint even while a repaint is
                        // running.
                        time = changeTime;
                        forceRedraw = true;
                    }

                    // Example: changeTime 3 and time 1.5 give factor 0.5, the midpoint between the
                    // snapshot and the target.
                    float factor = time / changeTime;
                    configColor.backgroundColor = Color.Lerp(departColor.backgroundColor, destinationColor.backgroundColor, factor);
                    Camera.main.backgroundColor = configColor.backgroundColor;

                    // The other colours are written only when no repaint pass is running, so each
                    // pass paints one consistent step and frames in between are skipped for them.
                    // rootColor and trunkColor are not blended here.
                    if (!updatingColors || forceRedraw)
                    {
                        configColor.desertColor = Color.Lerp(departColor.desertColor, destinationColor.desertColor, factor);
                        configColor.grassColor = Color.Lerp(departColor.grassColor, destinationColor.grassColor, factor);
                        configColor.altarColor = Color.Lerp(departColor.altarColor, destinationColor.altarColor, factor);
                        configColor.nutrientsExtractorColor = Color.Lerp(departColor.nutrientsExtractorColor, destinationColor.nutrientsExtractorColor, factor);
                        configColor.waterExtractorColor = Color.Lerp(departColor.waterExtractorColor, destinationColor.waterExtractorColor, factor);
                        configColor.protectorColor = Color.Lerp(departColor.protectorColor, destinationColor.protectorColor, factor);
                        configColor.barrakcsColor = Color.Lerp(departColor.barrakcsColor, destinationColor.barrakcsColor, factor);

                        StopCoroutine("UpdateColors");
                        StartCoroutine("UpdateColors");
                    }
                }
            }
        }

        /// <summary>
        /// Fills each list with colorRange shades of its base colour, shifting every channel by the
        /// same offset. The offset is 0.05 / colorRange * i - 0.025, which rises in equal steps
        /// from -0.025 to just under +0.025; with colorRange 10 the offsets are -0.025, -0.02 and
        /// so on up to 0.02. Alpha stays at 1, the default of the 3-argument Color constructor, and
        /// channels are not clamped. The lists are replaced with new instances rather than cleared.
        /// </summary>
        private void GenerateRangeColors(bool buildDarkRange)
        {
            // Generate clone of list
            desertRange = new List<Color>(colorRange);
            grassRange = new List<Color>(colorRange);
            // When false, darkRange is left untouched and keeps the shades built in Awake;
            // building it reads UILogic.instance, which must already be set.
            if (buildDarkRange)
            {
                darkRange = new List<Color>(colorRange);
            }

            for(int i = 0; i < colorRange; ++i)
            {
                float change = 0.05f / colorRange * i - 0.025f;
                desertRange.Add(new Color(
                    configColor.desertColor.r + change,
                    configColor.desertColor.g + change,
                    configColor.desertColor.b + change));
                grassRange.Add(new Color(
                    configColor.grassColor.r + change,
                    configColor.grassColor.g + change,
                    configColor.grassColor.b + change));
                if (buildDarkRange)
                {
                    darkRange.Add(new Color(
                    UILogic.instance.config.darkColor.r + change,
                    UILogic.instance.config.darkColor.g + change,
                    UILogic.instance.config.darkColor.b + change));
                }
            }
        }

        /// <summary>
        /// Repaint pass: it rebuilds the shade lists from the current configColor, updates the UI
        /// in one go, then visits the tile grid row by row. Active tiles that are not fading in get
        /// UpdateColors, and the rest are skipped for this pass. The short wait after each row,
        /// null rows included, spreads the pass over at least one frame per row.
        /// </summary>
        IEnumerator UpdateColors()
        {
            updatingColors = true;

            GenerateRangeColors(false);

            UILogic.instance.UpdateColors();

            if (TileLogic.instance.tiles != null)
            {
                for (int i = 0; i < TileLogic.instance.tiles.Length; ++i)
                {
                    if (TileLogic.instance.tiles[i] != null)
                    {
                        for (int j = 0; j < TileLogic.instance.tiles[i].Length; ++j)
                        {
                            if (TileLogic.instance.tiles[i][j].gameObject.activeSelf 
                                && !TileLogic.instance.tiles[i][j].fadingIn)
                            {
                                TileLogic.instance.tiles[i][j].UpdateColors();
                            }
                        }
                    }

                    yield return new WaitForSeconds(0.001f);
                }
            }

            // Reached only when the pass completes. A pass stopped by StopCoroutine leaves the
            // flag true until a later pass ends or Init clears it.
            updatingColors = false;
        }
    }
}
