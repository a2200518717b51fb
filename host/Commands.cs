// The player's typed commands: tap, drag, wait, show, tree, pause, resume, quit (design.md, "The host").
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public class Commands
    {
        /// <summary>
        /// Every usage hint, error and printout of these commands goes to this writer.
        /// </summary>
        private readonly TextWriter output;

        public Commands(TextWriter output)
        {
            this.output = output;
        }

        /// <summary>Runs one typed line; false when the player quits.</summary>
        public bool Run(string line)
        {
            // Splits into at most two words: the command and the rest of the line as it stands, so
            // paths with spaces reach Tap, Hold and Show whole. A null separator array splits on
            // any whitespace; e.g. "tap  Canvas/Shop Button " gives "tap" and "Canvas/Shop
            // Button".
            string[] words = line.Trim().Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with # are skipped but keep the loop going, so input
            // can carry comment lines.
            if (words.Length == 0 || words[0].StartsWith("#"))
                return true;
            string rest = words.Length > 1 ? words[1].Trim() : "";
            switch (words[0])
            {
                case "tap":
                    Tap(rest);
                    break;
                case "drag":
                    // Each number is parsed with the invariant culture, so "1.5" reads the same in
                    // any locale; a word that fails becomes NaN rather than being dropped, so
                    // "drag 1 x 3 4" still has four entries and is rejected below.
                    float[] p = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(s => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : float.NaN).ToArray();
                    if (p.Length != 4 || p.Any(float.IsNaN))
                        output.WriteLine("usage: drag X1 Y1 X2 Y2");
                    else
                        Drag(new Vector2(p[0], p[1]), new Vector2(p[2], p[3]));
                    break;
                case "hold":
                    // The seconds follow the last space, so the path before them may contain
                    // spaces; e.g. "Canvas/My Car 2.5" holds "Canvas/My Car" for 2.5 seconds.
                    int space = rest.LastIndexOf(' ');
                    if (space < 0 || !float.TryParse(rest.Substring(space + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
                        output.WriteLine("usage: hold PATH SECONDS");
                    else
                        Hold(rest.Substring(0, space), seconds);
                    break;
                case "wait":
                    if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out float time))
                        output.WriteLine("usage: wait SECONDS");
                    else
                        Engine.Run(time);
                    break;
                case "show":
                    Show(rest);
                    break;
                case "tree":
                    Tree(rest);
                    break;
                case "pause":
                    Engine.ApplicationPause(true);
                    Engine.Frame(Engine.FrameTime);
                    break;
                case "resume":
                    Engine.ApplicationPause(false);
                    Engine.Frame(Engine.FrameTime);
                    break;
                case "quit":
                    Engine.ApplicationQuit();
                    // Returning false is the only way Run tells its caller to stop; every other
                    // command, even a failed one, returns true.
                    return false;
                default:
                    output.WriteLine("unknown command: " + words[0] + " (tap, hold, drag, wait, show, tree, pause, resume, quit)");
                    break;
            }
            return true;
        }

        /// <summary>
        /// The active object at a path of names from its root, joined with '/'; a name followed by [N] is the N-th
        /// (from 0) of the active objects there with that name (e.g. the clones of one prefab).
        /// </summary>
        public static GameObject Find(string path)
        {
            // Leading and trailing slashes are dropped, so "/Canvas/Shop/" and "Canvas/Shop" match
            // the same object. The first name is searched among the engine's roots, each later one
            // among the direct children of the object found so far. The loop stops with null as
            // soon as a name matches nothing.
            string[] parts = path.Trim('/').Split('/');
            GameObject found = Nth(Engine.Roots, parts[0]);
            for (int i = 1; i < parts.Length && found != null; i++)
                found = Nth(found.transform.Cast<Transform>().Select(c => c.gameObject), parts[i]);
            return found;
        }

        private static GameObject Nth(IEnumerable<GameObject> objects, string part)
        {
            int n = 0;
            int open = part.LastIndexOf('[');
            // The index is taken only when the part ends in ']', has a name before '[' (open > 0)
            // and digits between; e.g. "Cell[2]" looks for the third active "Cell", while "[2]" or
            // "Cell[x]" stays a literal name with n = 0.
            if (part.EndsWith("]") && open > 0 && int.TryParse(part.Substring(open + 1, part.Length - open - 2), out n))
                part = part.Substring(0, open);
            // Only objects active in the hierarchy count, for the match and for the index, so
            // inactive clones do not shift the numbering; an index past the last match gives null.
            return objects.Where(o => o.activeInHierarchy && o.name == part).Skip(n).FirstOrDefault();
        }

        /// <summary>
        /// Builds the name path up to the root, inactive parents included, without [N] indices, so
        /// Find may return a different object when siblings share a name.
        /// </summary>
        public static string PathOf(GameObject go)
        {
            string path = go.name;
            for (Transform t = go.transform.parent; t != null; t = t.parent)
                path = t.name + "/" + path;
            return path;
        }

        public void Tap(string path)
        {
            GameObject go = Find(path);
            if (go == null)
            {
                output.WriteLine("no active object at " + path);
                return;
            }
            // The object stays selected in the event system through the frame run at the end and
            // is cleared afterwards.
            EventSystem.current.SetSelectedGameObject(go);
            // A tap goes one of three ways: through the first Button's onClick, a refusal when
            // every 2D collider is off, or OnMouseDown then OnMouseUpAsButton sent to each
            // component.
            Button button = go.GetComponents<Button>().FirstOrDefault();
            if (button != null && !Raycast(go))
                output.WriteLine("the object at " + path + " takes no taps: its canvas's raycaster is off");
            else if (button != null)
            {
                if (button.interactable && button.enabled)
                {
                    // An exception from a click listener is logged instead of thrown, so it does
                    // not end the command loop.
                    try
                    {
                        button.onClick.Invoke();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
                else
                    output.WriteLine("the button at " + path + " is not interactable");
            }
            else if (go.GetComponents<Collider2D>().Length > 0 && go.GetComponents<Collider2D>().All(c => !c.enabled))
            {
                output.WriteLine("the object at " + path + " takes no taps: its collider is off");
            }
            else
            {
                // ToList copies the component list, so handlers that add or remove components do
                // not disturb the loop.
                foreach (Component c in go.GetComponents<Component>().ToList())
                {
                    Engine.Send(c, "OnMouseDown");
                    Engine.Send(c, "OnMouseUpAsButton");
                }
            }
            // The frame runs on every path that found the object, refused taps included.
            Engine.Frame(Engine.FrameTime);
            EventSystem.current.SetSelectedGameObject(null);
        }

        // Unity's event system finds a Button through the GraphicRaycaster of the Canvas it is drawn on (the nearest one
        // above it): none takes the tap while that raycaster is off.
        private static bool Raycast(GameObject go)
        {
            // Walks up from the object itself; the first GraphicRaycaster found decides, and an
            // object with none above it counts as tappable.
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                GraphicRaycaster raycaster = t.GetComponents<GraphicRaycaster>().FirstOrDefault();
                if (raycaster != null)
                    return raycaster.enabled;
            }
            return true;
        }

        /// <summary>
        /// A finger pressed on an object in the world (where the camera shows it) and held there for the seconds given:
        /// the object gets OnMouseDown when pressed and OnMouseUpAsButton when let go.
        /// </summary>
        public void Hold(string path, float seconds)
        {
            GameObject go = Find(path);
            if (go == null)
            {
                output.WriteLine("no active object at " + path);
                return;
            }
            // The finger is placed at the object's screen position through the main camera and
            // stays down for the whole wait.
            Vector3 screen = Camera.main.WorldToScreenPoint(go.transform.position);
            Input.SetFinger(new Vector2(screen.x, screen.y), true);
            foreach (Component c in go.GetComponents<Component>().ToList())
                Engine.Send(c, "OnMouseDown");
            Engine.Run(seconds);
            Input.SetFinger(new Vector2(screen.x, screen.y), false);
            // Components are fetched again after the wait, so ones added or removed meanwhile are
            // reached as they now stand.
            foreach (Component c in go.GetComponents<Component>().ToList())
                Engine.Send(c, "OnMouseUpAsButton");
            Engine.Frame(Engine.FrameTime);
        }

        public void Drag(Vector2 from, Vector2 to)
        {
            // The finger is down at eleven evenly spaced points, both ends included, one frame
            // each; e.g. from (0,0) to (100,0) it visits x = 0, 10, ..., 100, then lifts at the
            // end point for one more frame.
            const int steps = 10;
            for (int i = 0; i <= steps; i++)
            {
                Input.SetFinger(Vector2.Lerp(from, to, i / (float)steps), true);
                Engine.Frame(Engine.FrameTime);
            }
            Input.SetFinger(to, false);
            Engine.Frame(Engine.FrameTime);
        }

        private IEnumerable<GameObject> Under(string path)
        {
            // An empty path means every active root; a path that finds nothing prints a message
            // and yields no objects, so Show and Tree print only that line.
            if (string.IsNullOrEmpty(path))
                return Engine.Roots.Where(r => r.activeInHierarchy);
            GameObject go = Find(path);
            if (go == null)
                output.WriteLine("no active object at " + path);
            return go == null ? new GameObject[0] : new[] { go };
        }

        public void Show(string path)
        {
            // The last immediate-mode GUI label is printed only when the whole scene is shown,
            // ahead of the UI texts.
            if (string.IsNullOrEmpty(path) && GUI.lastLabel != null)
                output.WriteLine("GUI: " + GUI.lastLabel);
            foreach (GameObject root in Under(path))
                foreach (Text t in root.GetComponentsInChildren<Text>())
                    if (t.enabled && !string.IsNullOrEmpty(t.text))
                        output.WriteLine(PathOf(t.gameObject) + ": " + t.text.Replace("\n", " "));
        }

        public void Tree(string path)
        {
            foreach (GameObject root in Under(path))
                Print(root, 0);
        }

        private void Print(GameObject go, int depth)
        {
            // Each level indents two more spaces; objects with a Button are marked, and children
            // inactive themselves are left out with their subtrees.
            string mark = go.GetComponents<Button>().Any() ? " [button]" : "";
            output.WriteLine(new string(' ', depth * 2) + go.name + mark);
            foreach (Transform c in go.transform.Cast<Transform>())
                if (c.gameObject.activeSelf)
                    Print(c.gameObject, depth + 1);
        }
    }
}
