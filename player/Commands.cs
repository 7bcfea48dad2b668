/*
 * Turns text lines into input for the running game. Each command feeds the shared Input, calls a
 * button's onClick directly, or sends pointer events, then advances the engine with Engine.Step or
 * Engine.Run. Execute splits a line into words, and Run picks the command by its first word.
 * FindActive finds the target objects that press and hover name, and the hovered field carries the
 * hover target from one command to the next. look prints the same button names that press accepts,
 * followed by a tile grid in the coordinates that tap takes.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Game;

namespace Player
{
    /// <summary>
    /// The typed input: one command a line stands in for the keyboard, the mouse, touches and the
    /// UI clicks, and runs the frames it needs.
    /// </summary>
    public static class Commands
    {
        /// <summary>The UI object last pointed at by "hover" (cleared by Scenes.Register).</summary>
        internal static GameObject hovered;

        /// <summary>Runs one command; false once the game has quit.</summary>
        public static bool Execute(string line, TextWriter output)
        {
            // A null separator array splits on any whitespace. For example, "  tap 3  4 " becomes
            // ["tap", "3", "4"].
            string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with # do nothing but still report whether the game
            // has quit.
            if (words.Length == 0 || words[0].StartsWith("#"))
                return !Engine.quitRequested;
            try
            {
                // Missing words throw IndexOutOfRangeException, bad numbers throw FormatException,
                // and unknown key names throw ArgumentException. When throwOnScriptError is set,
                // these propagate instead of being printed.
                Run(words, output);
            }
            catch (Exception e) when ((e is FormatException || e is ArgumentException || e is IndexOutOfRangeException) && !Engine.throwOnScriptError)
            {
                output.WriteLine("error: bad command: " + line.Trim());
            }
            return !Engine.quitRequested;
        }

        static void Run(string[] w, TextWriter output)
        {
            switch (w[0])
            {
                case "key":
                    // key presses once and takes a single step. down and up change the held state,
                    // which lasts across later commands.
                    Input.PressKey(Key(w[1]));
                    Engine.Step();
                    break;
                case "down":
                case "up":
                    Input.SetKey(Key(w[1]), w[0] == "down");
                    Engine.Step();
                    break;
                case "press":
                    Press(w[1], output);
                    break;
                case "hover":
                    Hover(w[1], output);
                    break;
                case "tap":
                    Tap(int.Parse(w[1]), int.Parse(w[2]), output);
                    break;
                case "click":
                    // The optional fourth word selects the mouse button, and it defaults to 0. For
                    // example, "click 10 20 1" presses button 1 at (10, 20).
                    Click(new Vector3(Number(w[1]), Number(w[2]), 0), w.Length > 3 ? int.Parse(w[3]) : 0);
                    break;
                case "mouse":
                    Input.SetMousePosition(new Vector3(Number(w[1]), Number(w[2]), 0));
                    Engine.Step();
                    break;
                case "drag":
                    Drag(new Vector3(Number(w[1]), Number(w[2]), 0), new Vector3(Number(w[3]), Number(w[4]), 0));
                    break;
                case "scroll":
                    Input.SetScroll(Number(w[1]));
                    Engine.Step();
                    break;
                case "pinch":
                    Pinch(Number(w[1]));
                    break;
                case "wait":
                    // wait hands its number to Engine.Run and does not step on its own.
                    Engine.Run(Number(w[1]));
                    break;
                case "look":
                    Look(output);
                    break;
                default:
                    output.WriteLine("error: unknown command: " + string.Join(" ", w));
                    break;
            }
        }

        static KeyCode Key(string name)
        {
            // The match ignores case, so "space" and "Space" give the same KeyCode.
            return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
        }

        static float Number(string text)
        {
            // The invariant culture makes "0.5" parse the same whatever the system locale is.
            return float.Parse(text, CultureInfo.InvariantCulture);
        }

        /// <summary>The first active scene object with that name that has a T, or null.</summary>
        static T FindActive<T>(string name) where T : Component
        {
            // The search scans scene objects in order, and same-named objects that lack a T are
            // skipped.
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (go.name == name && go.activeInHierarchy)
                {
                    T component = go.GetComponent<T>();
                    if (component != null)
                        return component;
                }
            }
            return null;
        }

        static void Press(string name, TextWriter output)
        {
            Button button = FindActive<Button>(name);
            if (button == null)
            {
                output.WriteLine("error: no active button " + name);
                return;
            }
            // Invoking onClick directly skips raycasts, so a button covered by another panel can
            // still be pressed.
            Call(button.onClick.Invoke);
            Engine.Step();
        }

        static void Hover(string name, TextWriter output)
        {
            RectTransform target = FindActive<RectTransform>(name);
            if (target == null)
            {
                output.WriteLine("error: no active UI object " + name);
                return;
            }
            // The previous target gets its exit before the new one gets its enter. Hovering the
            // same object again sends an exit and then an enter to it.
            if (hovered != null)
            {
                foreach (IPointerExitHandler handler in hovered.GetComponents<IPointerExitHandler>())
                    Call(() => handler.OnPointerExit(null));
            }
            hovered = target.gameObject;
            foreach (IPointerEnterHandler handler in hovered.GetComponents<IPointerEnterHandler>())
                Call(() => handler.OnPointerEnter(null));
            Engine.Step();
        }

        /// <summary>Runs a UI callback; like the engine's messages, an exception is printed and the game goes on.</summary>
        static void Call(Action callback)
        {
            try
            {
                callback();
            }
            catch (Exception e) when (!Engine.throwOnScriptError)
            {
                Console.Error.WriteLine(e);
            }
        }

        /// <summary>Clicks a map tile where the camera shows it; the scripts' own input path does the rest.</summary>
        static void Tap(int x, int y, TextWriter output)
        {
            Tile tile = TileLogic.instance == null ? null : TileLogic.instance.GetTile(x, y);
            if (tile == null)
            {
                output.WriteLine("error: no tile " + x + " " + y);
                return;
            }
            // The tile's world position is turned into screen pixels through Camera.main, and
            // depth is dropped.
            Vector3 point = Camera.main.WorldToScreenPoint(tile.transform.position);
            Click(new Vector3(point.x, point.y, 0), 0);
        }

        static void Click(Vector3 point, int button)
        {
            // A press and a release take a step each, so the scripts see the button down in one
            // frame and up in the next.
            Input.SetMousePosition(point);
            Input.SetMouseButton(button, true);
            Engine.Step();
            Input.SetMouseButton(button, false);
            Engine.Step();
        }

        static void Drag(Vector3 from, Vector3 to)
        {
            // Including the first press, the ten moves and the final release, a drag takes 12
            // steps. For example, "drag 0 0 100 0" moves 10 pixels per step and ends exactly at
            // the target.
            const int steps = 10;
            Input.SetMousePosition(from);
            Input.SetMouseButton(0, true);
            Engine.Step();
            for (int i = 1; i <= steps; i++)
            {
                Input.SetMousePosition(Vector3.Lerp(from, to, (float)i / steps));
                Engine.Step();
            }
            Input.SetMouseButton(0, false);
            Engine.Step();
        }

        /// <summary>Two touches around the screen centre moving apart (factor > 1) or together.</summary>
        static void Pinch(float factor)
        {
            const int steps = 10;
            const float start = 100;
            Vector2 centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
            float distance = start;
            Input.SetTouches(Finger(0, centre, distance, 0, TouchPhase.Began), Finger(1, centre, -distance, 0, TouchPhase.Began));
            Engine.Step();
            for (int i = 1; i <= steps; i++)
            {
                // The spacing grows geometrically. With factor 2, each finger is 100 pixels from
                // the centre at the start, about 141 at step 5 and 200 at the end. A factor of 0
                // brings both fingers to the centre.
                float next = start * Mathf.Pow(factor, (float)i / steps);
                TouchPhase phase = i == steps ? TouchPhase.Ended : TouchPhase.Moved;
                // The fingers move in opposite directions, so each delta is the change in this
                // finger's offset since the last step.
                Input.SetTouches(Finger(0, centre, next, next - distance, phase), Finger(1, centre, -next, distance - next, phase));
                distance = next;
                Engine.Step();
            }
            // Calling with no touches clears them, so the following step sees no fingers.
            Input.SetTouches();
            Engine.Step();
        }

        static Touch Finger(int id, Vector2 centre, float offset, float moved, TouchPhase phase)
        {
            return new Touch { fingerId = id, position = new Vector2(centre.x + offset, centre.y), deltaPosition = new Vector2(moved, 0), phase = phase };
        }

        /// <summary>Prints the texts under an active canvas, then "[Name]" for each active button, in scene order.</summary>
        static void Look(TextWriter output)
        {
            foreach (GameObject go in Engine.SceneObjects())
            {
                // GetComponentInParent also checks the object itself, so only objects on or under
                // a Canvas are printed.
                if (!go.activeInHierarchy || go.GetComponentInParent<Canvas>() == null)
                    continue;
                Text text = go.GetComponent<Text>();
                if (text != null && text.enabled && !string.IsNullOrEmpty(text.text))
                    output.WriteLine(text.text.Replace("\n", " "));
                if (go.GetComponent<Button>() != null)
                    output.WriteLine("[" + go.name + "]");
            }
            LookTiles(output);
        }

        /// <summary>The tile types as "look" prints them, by TileType value (the README gives the legend).</summary>
        const string TileCharacters = ".SsWwNnPB@RAaUuDd&~----";

        /// <summary>
        /// Prints the shown tiles in "tap"'s coordinates, a line per y: a character per type, "x" for
        /// empty dark ground, "*" for the tile the build menu has open or the tutorial's arrow points at.
        /// </summary>
        static void LookTiles(TextWriter output)
        {
            Tile[][] tiles = TileLogic.instance == null ? null : TileLogic.instance.tiles;
            // Nothing is printed when there is no tile grid or its last column is not set yet, or
            // when there is no UILogic.
            if (tiles == null || tiles[tiles.Length - 1] == null || UILogic.instance == null)
                return;
            GameObject arrow = UILogic.instance.canvas.tutorialPanel.tileArrow;
            Tile pointed = null;
            float nearest = float.MaxValue;
            foreach (Tile[] column in tiles)
                foreach (Tile tile in column)
                {
                    // The tile is compared in screen space against the arrow's position. A tile
                    // counts as pointed at only while the arrow is active in the hierarchy.
                    float distance = Vector3.Distance(Camera.main.WorldToScreenPoint(tile.transform.position), arrow.transform.position);
                    if (arrow.activeInHierarchy && tile.gameObject.activeSelf && distance < nearest)
                    {
                        nearest = distance;
                        pointed = tile;
                    }
                }
            output.WriteLine("tiles x 0-" + (tiles.Length - 1) + " across, y down:");
            // The grid is indexed [x][y]. Rows follow y, and every column is taken to be as long
            // as the first.
            for (int y = 0; y < tiles[0].Length; y++)
            {
                char[] row = new char[tiles.Length];
                for (int x = 0; x < tiles.Length; x++)
                {
                    Tile tile = tiles[x][y];
                    // A hidden tile prints as a space. A pointed-at tile, or one whose highlighted
                    // value is 3, prints as "*" before the dark-ground and type checks. Any other
                    // tile prints its type's character from TileCharacters.
                    row[x] = !tile.gameObject.activeSelf ? ' ' : tile == pointed || tile.highlighted == 3 ? '*'
                        : tile.darkTile && tile.type == TileType.EMPTY ? 'x' : TileCharacters[(int)tile.type];
                }
                // Row numbers are padded to two characters, so "3" prints as " 3" and rows up to
                // 99 stay aligned.
                output.WriteLine(y.ToString().PadLeft(2) + " " + new string(row));
            }
        }
    }
}
