/*
 * Stateless extension and helper methods for a Unity game: curve and color edits, random picks and
 * shuffles, permutations, vector and screen-space arithmetic, string distance, weighted
 * probability picks and coroutine timers. Nothing is stored between calls; results depend only on
 * the arguments and on Unity globals such as Time, Screen and UnityEngine.Random. Several helpers
 * build on each other. IsVisibleToCamera tests corners with IsPointOnScreen, Sum and Product
 * delegate to SumTo and ProductTo, and the weighted item pickers all end in
 * GetWeightedRandomIndex. The IEnumerator methods do nothing until driven by StartCoroutine,
 * advancing one step per resumption.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Linq;

public static class EdUtils
{
    /// <summary>
    /// Writes the message through Debug.Log on every platform and, in iPhone player builds, also to
    /// standard output first.
    /// </summary>
    public static void Log(string message)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer) System.Console.WriteLine(message);
        Debug.Log(message);
    }

    #region ANIMATION CURVES
    /// <summary>
    /// Returns the time of the final key; AnimationCurve keeps keys ordered by time, so this is the
    /// curve's end time. A curve with no keys throws on indexing.
    /// </summary>
    public static float Duration(this AnimationCurve ac)
    {
        return ac.keys[ac.length - 1].time;
    }

    /// <summary>
    /// Moves one key on a new curve built from a copy of the keys, leaving the source curve
    /// untouched; callers must use the returned curve. The replacement Keyframe is built from time
    /// and value only, so that key's tangents become zero.
    /// </summary>
    public static AnimationCurve SetKey(this AnimationCurve ac, int keyIndex, float time, float value)
    {
        AnimationCurve newAc = new AnimationCurve(ac.keys);
        newAc.MoveKey(keyIndex, new Keyframe(time, value));
        return newAc;
    }

    /// <summary>
    /// Same copy-then-move as SetKey, but it keeps the key's value and offsets only its time. For
    /// example, a key at 1.5 with timeDelta -0.5 moves to 1.0.
    /// </summary>
    public static AnimationCurve ShiftKey(this AnimationCurve ac, int keyIndex, float timeDelta)
    {
        AnimationCurve newAc = new AnimationCurve(ac.keys);
        newAc.MoveKey(keyIndex, new Keyframe(newAc.keys[keyIndex].time + timeDelta, newAc.keys[keyIndex].value));
        return newAc;
    }

    #endregion

    #region CAMERA
    /// <summary>
    /// Viewport space maps the visible rect to 0..1 on x and y, and z is the distance in front of
    /// the camera. Requiring z &gt; 0 rejects points behind the camera that would otherwise project
    /// into range.
    /// </summary>
    public static bool IsPointOnScreen(this Camera c, Vector3 point)
    {
        var viewport = c.WorldToViewportPoint(point);
        return viewport.z > 0 && viewport.x >= 0 && viewport.x <= 1 && viewport.y >= 0 && viewport.y <= 1;
    }

    #endregion

    #region COLOR
    /// <summary>
    /// Color is a struct, so c is a copy; the caller's color changes only if the returned value is
    /// assigned back.
    /// </summary>
    public static Color SetAlpha(this Color c, float alpha)
    {
        c.a = alpha;
        return c;
    }

    /// <summary>
    /// Produces six uppercase hex digits in RGB order with alpha dropped, e.g. (255, 128, 0) gives
    /// "FF8000".
    /// </summary>
    public static string ToHexString(this Color32 color)
    {
        string hex = color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
        return hex;
    }

    /// <summary>
    /// Reads the first six characters as RR, GG and BB pairs with no leading '#'. A shorter string
    /// or non-hex characters make Substring or byte.Parse throw. Later characters are ignored, and
    /// alpha is always 255.
    /// </summary>
    public static Color HexToColor(this string hex)
    {
        byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
        return new Color32(r, g, b, 255);
    }
    #endregion

    #region COLLECTION
    /// <summary>
    /// The int overload of Random.Range excludes its upper bound, so the index lies in 0..Length-1.
    /// An empty array has no valid index, and indexing it throws.
    /// </summary>
    public static T GetRandom<T>(this T[] a)
    {
        return a[UnityEngine.Random.Range(0, a.Length)];
    }

    public static T GetRandom<T>(this List<T> a)
    {
        return a[UnityEngine.Random.Range(0, a.Count)];
    }

    public static int GetRandomIndex<T>(this T[] a)
    {
        return UnityEngine.Random.Range(0, a.Length);
    }

    public static int GetRandomIndex<T>(this List<T> a)
    {
        return UnityEngine.Random.Range(0, a.Count);
    }

    /// <summary>
    /// Allocates a new inner array for each row, so rows can later change independently, but
    /// reference-type elements are still shared. Rows may differ in length.
    /// </summary>
    public static T[][] MakeCopy<T>(this T[][] a)
    {
        T[][] copy = new T[a.Length][];
        for (int i = 0; i < copy.Length; i++)
        {
            copy[i] = new T[a[i].Length];
            a[i].CopyTo(copy[i], 0);
        }
        return copy;
    }

    /// <summary>
    /// Copies using b's shape, so a needs at least as many rows as b, and each a[i] needs at least
    /// b[i].Length elements. Extra elements in a are ignored. Returns b.
    /// </summary>
    public static T[][] CopyTo<T>(this T[][] a, T[][] b)
    {
        for (int i = 0; i < b.Length; i++)
        {
            for (int j = 0; j < b[i].Length; j++)
            {
                b[i][j] = a[i][j];
            }
        }
        return b;
    }

    /// <summary>
    /// An empty array or list throws on the Length - 1 or Count - 1 index; RemoveLast does the
    /// same.
    /// </summary>
    public static T Last<T>(this T[] a)
    {
        return a[a.Length - 1];
    }

    public static T Last<T>(this List<T> l)
    {
        return l[l.Count - 1];
    }

    public static void RemoveLast<T>(this List<T> l)
    {
        l.RemoveAt(l.Count - 1);
    }

    /// <summary>
    /// Fisher-Yates shuffle on a copy. Each position i swaps with an element drawn from i..Count-1,
    /// and the input list keeps its order.
    /// </summary>
    public static List<T> Shuffled<T>(this List<T> a)
    {
        List<T> aCopy = new List<T>(a);
        for (int i = 0; i < aCopy.Count; i++)
        {
            int ranIndex = UnityEngine.Random.Range(i, aCopy.Count);
            T t = aCopy[ranIndex];
            aCopy[ranIndex] = aCopy[i];
            aCopy[i] = t;
        }
        return aCopy;
    }

    /// <summary>
    /// Same Fisher-Yates pass as the list overload, run on an Array.Copy so the caller's array is
    /// not reordered.
    /// </summary>
    public static T[] Shuffled<T>(this T[] a)
    {
        T[] aCopy = new T[a.Length];
        System.Array.Copy(a, aCopy, a.Length);

        for (int i = 0; i < aCopy.Length; i++)
        {
            int ranIndex = UnityEngine.Random.Range(i, aCopy.Length);
            T t = aCopy[ranIndex];
            aCopy[ranIndex] = aCopy[i];
            aCopy[i] = t;
        }
        return aCopy;
    }

    /// <summary>
    /// Appends, in order, each element of newRange that range does not yet contain, using
    /// List.Contains with default equality. A value repeated inside newRange is added once, because
    /// later checks find the first copy. Duplicates already in range stay.
    /// </summary>
    public static void UnionWith<T>(this List<T> range, List<T> newRange)
    {
        for (int i = 0; i < newRange.Count; i++)
        {
            if (!range.Contains(newRange[i]))
            {
                range.Add(newRange[i]);
            }
        }
    }
    #endregion

    #region PERMUTATIONS
    /// <summary>
    /// Logs the jagged array as one entry, each row bracketed on its own line with a comma after
    /// every element, e.g. "[1,2,]".
    /// </summary>
    public static void Log<T>(this T[][] a)
    {
        string s = string.Empty;
        for (int i = 0; i < a.Length; i++)
        {
            s += "[";
            for (int j = 0; j < a[i].Length; j++)
            {
                s += a[i][j] + ",";
            }
            s += "]\n";
        }
        Debug.Log(s);
    }

    public static void Swap<T>(this List<T> l, int pos1, int pos2)
    {
        var temp = l[pos2];
        l[pos2] = l[pos1];
        l[pos1] = temp;
    }

    /// <summary>
    /// Iterative form of Heap's algorithm: indexes[k] counts the swaps made at level k, and each
    /// swap produces the next permutation. It swaps l itself, so the caller's list order changes,
    /// and each result is a new List snapshot. Three elements give 6 lists, and an empty l gives
    /// one empty list.
    /// </summary>
    public static List<List<T>> Permutations<T>(this List<T> l)
    {
        int n = l.Count;
        List<List<T>> permutations = new List<List<T>>();
        int[] indexes = new int[n];
        for (int i = 0; i < n; i++)
        {
            indexes[i] = 0;
        }
        permutations.Add(new List<T>(l));
        int index = 0;
        while (index < n)
        {
            // Level index still has swaps left. Even levels swap with position 0, odd levels with
            // the position held in their counter, and then the scan restarts from level 0.
            if (indexes[index] < index)
            {
                if (index % 2 == 0)
                    l.Swap(0, index);
                else
                    l.Swap(indexes[index], index);
                permutations.Add(new List<T>(l));
                indexes[index]++;
                index = 0;
            }
            else
            {
                // Level exhausted: its counter is reset and the next level is tried. The loop ends
                // once index reaches n.
                indexes[index] = 0;
                index++;
            }
        }
        return permutations;
    }
    #endregion

    #region ARRAYS
    #region BOOL

    /// <summary>
    /// An empty array returns true here and in AllFalse, and false in AnyTrue and AnyFalse. Each of
    /// these stops at the first deciding element.
    /// </summary>
    public static bool AllTrue(this bool[] a)
    {
        for (int i = 0; i < a.Length; i++)
        {
            if (!a[i]) return false;
        }
        return true;
    }
    public static bool AnyTrue(this bool[] a)
    {
        for (int i = 0; i < a.Length; i++)
        {
            if (a[i]) return true;
        }
        return false;
    }
    /// <summary>
    /// Counts true entries; SumFalse counts the rest, so the two always add up to Length.
    /// </summary>
    public static int SumTrue(this bool[] a)
    {
        int count = 0;
        for (int i = 0; i < a.Length; i++)
        {
            if (a[i]) count++;
        }
        return count;
    }

    public static bool AllFalse(this bool[] a)
    {
        for (int i = 0; i < a.Length; i++)
        {
            if (a[i]) return false;
        }
        return true;
    }
    public static bool AnyFalse(this bool[] a)
    {
        for (int i = 0; i < a.Length; i++)
        {
            if (!a[i]) return true;
        }
        return false;
    }
    public static int SumFalse(this bool[] a)
    {
        int count = 0;
        for (int i = 0; i < a.Length; i++)
        {
            if (!a[i]) count++;
        }
        return count;
    }
    #endregion
    #endregion ARRAYS

    #region DICTIONARY
    /// <summary>
    /// Overwrites an existing key's value or adds a new entry, so unlike Add it never throws on a
    /// duplicate key.
    /// </summary>
    public static void AddOrUpdate<T1, T2>(this Dictionary<T1, T2> d, T1 key, T2 value)
    {
        if(d.ContainsKey(key))
        {
            d[key] = value;
        }
        else
        {
            d.Add(key, value);
        }
    } 
    #endregion

    #region ENUMS
    /// <summary>
    /// T must be an enum type, and s must name one of its members (case-sensitive); otherwise
    /// Enum.Parse throws.
    /// </summary>
    public static T ToEnum<T>(this string s)
    {
        return (T) System.Enum.Parse(typeof(T), s);
    }
    #endregion ENUMS

    #region ETC
    /// <summary>
    /// Filter for ProductTo: only values for which it returns true are multiplied in.
    /// </summary>
    public delegate bool SeriesCondition(float f);

    /// <summary>
    /// Maps 0..1 to -1..1: 0 gives -1, 0.5 gives 0 and 1 gives 1. OneRangeToNorm is its inverse.
    /// </summary>
    public static float NormToOneRange(this float normalised)
    {
        return normalised * 2 - 1;
    }

    public static float OneRangeToNorm(this float oneRange)
    {
        return (oneRange + 1) / 2;
    }

    public static float Sum(this float[] fs)
    {
        return fs.SumTo(fs.Length);
    }

    /// <summary>
    /// Adds the first min(index, Length) elements, e.g. {1, 2, 3} with index 2 gives 3. An index of
    /// 0 or below gives 0.
    /// </summary>
    public static float SumTo(this float[] fs, int index)
    {
        float f = 0;
        for (int i = 0; i < fs.Length && i < index; i++)
        {
            f += fs[i];
        }
        return f;
    }


    public static float Product(this float[] fs)
    {
        return fs.ProductTo(fs.Length);
    }


    /// <summary>
    /// Starts from 1, so an empty range gives 1. Values rejected by condition are skipped rather
    /// than zeroing the result, e.g. {2, 0, 3} with f =&gt; f != 0 gives 6.
    /// </summary>
    public static float ProductTo(this float[] fs, int index, SeriesCondition condition = null)
    {
        float f = 1;
        for (int i = 0; i < fs.Length && i < index; i++)
        {
            if (condition == null || condition(fs[i])) f *= fs[i];
        }
        return f;
    }

    public static float ToRadians(this float f)
    {
        return f * Mathf.PI / 180;
    }

    /// <summary>
    /// Turns v into a fraction of minV..maxV and lerps from a to b; Mathf.Lerp clamps the fraction,
    /// so v outside the range returns a or b. For example, a 0, b 10, v 15, minV 10 and maxV 20
    /// give fraction 0.5 and result 5.
    /// </summary>
    public static float LerpAs(float a, float b, float v, float minV, float maxV)
    {
        return Mathf.Lerp(a, b, (v - minV) / (maxV - minV));
    }

    /// <summary>
    /// A draw in 0..1 is compared with f, so f of 0 or less is never true and 0.25 succeeds roughly
    /// a quarter of the time.
    /// </summary>
    public static bool Roll(this float f)
    {
        return UnityEngine.Random.Range(0f,1f) < f;
    }
    #endregion

    #region GAME OBJECTS AND COMPONENTS
    /// <summary>
    /// Sets this object's layer, then recurses depth-first through every direct child, covering the
    /// whole hierarchy below go.
    /// </summary>
    public static void SetLayerRecursive(this GameObject go, int layer)
    {
        go.layer = layer;
        foreach(Transform child in go.transform)
        {
            child.gameObject.SetLayerRecursive(layer);
        }
    }

    public static void SetLayerRecursive(this GameObject go, string layerName)
    {
        go.SetLayerRecursive(LayerMask.NameToLayer(layerName));
    }

    /// <summary>
    /// ORs the layer's bit into the mask; if that changes nothing, the bit was already set. With
    /// mask 5 (bits 0 and 2), layer 2 adds 4 and stays 5, giving true, while layer 1 gives 7, so
    /// false.
    /// </summary>
    public static bool IsInLayerMask(this int layer, LayerMask mask)
    {
        return (mask == (mask.value | (1 << layer)));
    }

    /// <summary>
    /// Tests the eight corners of the renderer's world-space bounds and is true once any corner
    /// lies in the viewport in front of the camera. Only corners are checked, and occlusion is not
    /// considered.
    /// </summary>
    public static bool IsVisibleToCamera(this Renderer r, Camera camera)
    {
        return  camera.IsPointOnScreen(r.bounds.min) ||
                camera.IsPointOnScreen(new Vector3(r.bounds.min.x, r.bounds.min.y, r.bounds.max.z)) ||
                camera.IsPointOnScreen(new Vector3(r.bounds.min.x, r.bounds.max.y, r.bounds.min.z)) ||
                camera.IsPointOnScreen(new Vector3(r.bounds.max.x, r.bounds.min.y, r.bounds.min.z)) ||
                camera.IsPointOnScreen(new Vector3(r.bounds.min.x, r.bounds.max.y, r.bounds.max.z)) ||
                camera.IsPointOnScreen(new Vector3(r.bounds.max.x, r.bounds.min.y, r.bounds.max.z)) ||
                camera.IsPointOnScreen(new Vector3(r.bounds.max.x, r.bounds.max.y, r.bounds.min.z)) ||
                camera.IsPointOnScreen(r.bounds.max);
    }
    #endregion

    #region STRINGS
    /// <summary>
    /// Counts single-character inserts, deletes and substitutions, e.g. "kitten" to "sitting" is 3.
    /// Null and empty both count as length 0.
    /// </summary>
    public static int Levenshtein(this string source, string target)
    {
        if (string.IsNullOrEmpty(source))
        {
            if (string.IsNullOrEmpty(target)) return 0;
            return target.Length;
        }
        if (string.IsNullOrEmpty(target)) return source.Length;

        // Swapping so source is the shorter string keeps the outer loop over the shorter string.
        // Memory stays at two rows.
        if (source.Length > target.Length)
        {
            var temp = target;
            target = source;
            source = temp;
        }

        var m = target.Length;
        var n = source.Length;
        var distance = new int[2, m + 1];
        // Initialize the distance 'matrix'
        for (var j = 1; j <= m; j++) distance[0, j] = j;

        // i & 1 alternates the row being filled, and previousRow is the other row, holding the
        // values for i - 1.
        var currentRow = 0;
        for (var i = 1; i <= n; ++i)
        {
            currentRow = i & 1;
            distance[currentRow, 0] = i;
            var previousRow = currentRow ^ 1;
            for (var j = 1; j <= m; j++)
            {
                // Each cell takes the cheapest of three moves: a deletion from above, an insertion
                // from the left, or a diagonal step that costs 0 when the characters match.
                var cost = (target[j - 1] == source[i - 1] ? 0 : 1);
                distance[currentRow, j] = System.Math.Min(System.Math.Min(
                            distance[previousRow, j] + 1,
                            distance[currentRow, j - 1] + 1),
                            distance[previousRow, j - 1] + cost);
            }
        }
        // currentRow was last filled for i = n, so its final cell holds the whole distance.
        return distance[currentRow, m];
    }

    /// <summary>
    /// char.IsDigit also accepts non-ASCII decimal digits. Signs and decimal points are dropped,
    /// e.g. "a1-2.3" gives "123".
    /// </summary>
    public static string StripNonNumeric(this string s)
    {
        List<char> chars = new List<char>();
        for (int i = 0; i < s.Length; i++)
        {
            if (char.IsDigit(s[i])) chars.Add(s[i]);
        }
        return new string(chars.ToArray());
    }

    /// <summary>
    /// Strings are immutable, so a StringBuilder copy is edited and a new string returned. An index
    /// outside the string throws.
    /// </summary>
    public static string SetChar(this string s, int index, char c)
    {
        StringBuilder sb = new StringBuilder(s);
        sb[index] = c;
        return sb.ToString();
    }

    /// <summary>
    /// An empty string makes the index -1 and throws.
    /// </summary>
    public static string SetLastChar(this string s, char c)
    {
        return s.SetChar(s.Length - 1, c);
    }

    #endregion

    #region TRANSFORMS
    /// <summary>
    /// The array needs at least one element, because the sum is divided by Length.
    /// </summary>
    public static Vector3 AveragePositions(this Transform[] l)
    {

        Vector3 sum = Vector3.zero;
        for (int i = 0; i < l.Length; i++)
        {
            sum += l[i].position;
        }

        return sum / l.Length;
    }

    /// <summary>
    /// Builds a world matrix from position, rotation and lossyScale; LocalToMatrix uses the values
    /// relative to the parent.
    /// </summary>
    public static Matrix4x4 WorldToMatrix(this Transform t)
    {
        return Matrix4x4.TRS(t.position, t.rotation, t.lossyScale);
    }

    public static Matrix4x4 LocalToMatrix(this Transform t)
    {
        return Matrix4x4.TRS(t.localPosition, t.localRotation, t.localScale);
    }

    #endregion

    #region VECTORS

    /// <summary>
    /// Each setter returns a new vector with one component replaced. The Vector2 SetZ overload
    /// widens its result to a Vector3.
    /// </summary>
    public static Vector3 SetX(this Vector3 v, float x)
    {
        return new Vector3(x, v.y, v.z);
    }
    public static Vector2 SetX(this Vector2 v, float x)
    {
        return new Vector2(x, v.y);
    }
    public static Vector3 SetY(this Vector3 v, float y)
    {
        return new Vector3(v.x, y, v.z);
    }
    public static Vector2 SetY(this Vector2 v, float y)
    {
        return new Vector2(v.x, y);
    }
    public static Vector3 SetZ(this Vector3 v, float z)
    {
        return new Vector3(v.x, v.y, z);
    }
    public static Vector3 SetZ(this Vector2 v, float z)
    {
        return new Vector3(v.x, v.y, z);
    }

    public static Vector3 AddX(this Vector3 v, float x)
    {
        return new Vector3(v.x+x, v.y, v.z);
    }
    public static Vector2 AddX(this Vector2 v, float x)
    {
        return new Vector2(v.x+x, v.y);
    }
    public static Vector3 AddY(this Vector3 v, float y)
    {
        return new Vector3(v.x, v.y+y, v.z);
    }
    public static Vector3 AddZ(this Vector3 v, float z)
    {
        return new Vector3(v.x, v.y, v.z+z);
    }

    public static Vector3 InvertX(this Vector3 v)
    {
        return new Vector3(-v.x, v.y, v.z);
    }
    public static Vector3 InvertY(this Vector3 v)
    {
        return new Vector3(v.x, -v.y, v.z);
    }
    public static Vector3 InvertZ(this Vector3 v)
    {
        return new Vector3(v.x, v.y, -v.z);
    }

    /// <summary>
    /// Clamps only x (ClampZ only z) to min..max; the other components pass through.
    /// </summary>
    public static Vector3 ClampX(this Vector3 v, float min, float max)
    {
        return new Vector3(Mathf.Clamp(v.x, min, max), v.y, v.z);
    }
    public static Vector3 ClampZ(this Vector3 v, float min, float max)
    {
        return new Vector3(v.x, v.y, Mathf.Clamp(v.z, min, max));
    }

    public static Vector3 Vec3(this float f)
    {
        return new Vector3(f, f, f);
    }

    /// <summary>
    /// Multiplies x and y by the screen size in pixels, turning 0..1 fractions into pixels; z
    /// passes through. ToWorld divides instead, mapping pixels back to fractions.
    /// </summary>
    public static Vector3 ToScreen(this Vector3 v)
    {
        return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
    }
    public static Vector3 ToWorld(this Vector3 v)
    {
        return new Vector3(v.x / Screen.width, v.y / Screen.height, v.z);
    }

    public static Vector3 Scale(this Vector3 v, Vector3 s)
    {
        return new Vector3(v.x*s.x, v.y*s.y, v.z*s.z);
    }

    /// <summary>
    /// Component-wise mean; the list must be non-empty, since the sum is divided by Count. The
    /// array overload has the same rule.
    /// </summary>
    public static Vector3 Average(this List<Vector3> l)
    {
        Vector3 sum = Vector3.zero;
        for (int i = 0; i < l.Count; i++)
        {
            sum += l[i];
        }

        return sum / l.Count;
    }

    public static Vector3 Average(this Vector3[] l)
    {
        Vector3 sum = Vector3.zero;
        for (int i = 0; i < l.Length; i++)
        {
            sum += l[i];
        }

        return sum / l.Length;
    }

    public static Vector2 XY(this Vector3 v)
    {
        return new Vector2(v.x, v.y);
    }

    public static Vector2 PixelToScreenSpace(this Vector2 v)
    {
        return new Vector2(v.x / Screen.width, v.y / Screen.height);
    }

    /// <summary>
    /// Turns pixels into -1..1 with 0 at the screen center. For example, x 200 on an 800-pixel-wide
    /// screen gives 0.25, which NormToOneRange maps to -0.5.
    /// </summary>
    public static Vector2 PixelToScreenZeroCenter(this Vector2 v)
    {
        return new Vector2((v.x / Screen.width).NormToOneRange(), (v.y / Screen.height).NormToOneRange());
    }
    #endregion

    #region MISCELLANEOUS

    /// <summary>
    /// Compares with EqualityComparer&lt;T&gt;.Default, which also handles null; with no candidates
    /// the result is false.
    /// </summary>
    public static bool EqualsAnyOf<T>(this T t, params T[] possibles)
    {
        for (int i = 0; i < possibles.Length; i++)
        {
            if (EqualityComparer<T>.Default.Equals(t, possibles[i])) return true;
        }
        return false;
    }

    /// <summary>
    /// Adds Time.deltaTime each frame and reports elapsed/time, or 1 minus that with countDown. The
    /// frame that reaches time calls onFinish without a final progress call. With time 1 and a
    /// steady deltaTime of 0.25, it reports 0.25, 0.5 and 0.75, then finishes.
    /// </summary>
    public static IEnumerator TimerLoop(float time, System.Action<float> onRepeat, System.Action onFinish, bool countDown = false)
    {
        float timer = 0f;
        while(true)
        {
            timer += Time.deltaTime;
            if(timer >= time)
            {
                if (onFinish != null) onFinish();
                break;
            }
            if(onRepeat != null) onRepeat((countDown)? 1f - (timer/time) : (timer / time));
            yield return null;
        }
    }

    /// <summary>
    /// Polls paused every frame, and no time accrues while it returns true; paused must be non-null
    /// because it is invoked directly. If cancel returns true, the loop exits without calling
    /// onFinish.
    /// </summary>
    public static IEnumerator PausableTimerLoop(float time, System.Action<float> onRepeat, System.Action onFinish, System.Func<bool> paused, System.Func<bool> cancel = null, bool countDown = false)
    {
        float timer = 0f;
        while (cancel == null || !cancel())
        {
            if(!paused())
            {
                timer += Time.deltaTime;
                if (timer >= time)
                {
                    if (onFinish != null) onFinish();
                    break;
                }
                if (onRepeat != null) onRepeat((countDown) ? 1f - (timer / time) : (timer / time));
                yield return null;
            }
            else
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Variant without onFinish: on reaching time it reports the exact end value, 1 (or 0 with
    /// countDown), as its last progress call.
    /// </summary>
    public static IEnumerator PausableTimerLoop(float time, System.Action<float> onRepeat, System.Func<bool> paused, System.Func<bool> cancel = null, bool countDown = false)
    {
        float timer = 0f;
        while (cancel == null || !cancel())
        {
            if (!paused())
            {
                timer += Time.deltaTime;
                if (timer >= time)
                {
                    if (onRepeat != null) onRepeat((countDown) ? 0f : 1f);
                    break;
                }
                if (onRepeat != null) onRepeat((countDown) ? 1f - (timer / time) : (timer / time));
                yield return null;
            }
            else
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Unpausable form that also ends with an exact 1 (or 0 with countDown) report.
    /// </summary>
    public static IEnumerator TimerLoop(float time, System.Action<float> onRepeat, bool countDown = false)
    {
        float timer = 0f;
        while (true)
        {
            timer += Time.deltaTime;
            if (timer >= time)
            {
                if (onRepeat != null) onRepeat((countDown) ? 0f : 1f);
                break;
            }
            if (onRepeat != null) onRepeat((countDown) ? 1f - (timer / time) : (timer / time));
            yield return null;
        }
    }

    /// <summary>
    /// Uses Time.realtimeSinceStartup, so Time.timeScale, even 0, does not slow it. A time of 0 or
    /// less skips the loop and reports only the end value, so the division never sees zero.
    /// </summary>
    public static IEnumerator TimerLoopIgnoreTimescale(float time, System.Action<float> onRepeat, bool countDown = false)
    {
        float startTime = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup < startTime + time)
        {
            float timer = (Time.realtimeSinceStartup - startTime) / time;
            if (onRepeat != null) onRepeat((countDown) ? 1f - timer : timer);
            yield return 0;
        }
        if (onRepeat != null) onRepeat((countDown) ? 0f : 1f);
    }

    /// <summary>
    /// Real-time variant that ends with onFinish instead of a final progress value.
    /// </summary>
    public static IEnumerator TimerLoopIgnoreTimescale(float time, System.Action<float> onRepeat, System.Action onFinish, bool countDown = false)
    {
        float startTime = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup < startTime + time)
        {
            float timer = (Time.realtimeSinceStartup - startTime) / time;
            if (onRepeat != null) onRepeat((countDown) ? 1f - timer : timer);
            yield return 0;
        }
        if (onFinish != null) onFinish();
    }

    /// <summary>
    /// endCondition is checked before each frame. If it turns true first, the end value and
    /// onFinish are delivered only when finalActionOnCondition is set. Reaching time always
    /// delivers both.
    /// </summary>
    public static IEnumerator TimerLoopWithCondition(float time, System.Func<bool> endCondition, System.Action<float> onRepeat, System.Action onFinish = null, bool countDown = false, bool finalActionOnCondition = false)
    {
        float timer = 0f;
        while (!endCondition())
        {
            timer += Time.deltaTime;
            if (timer >= time)
            {
                if (onRepeat != null) onRepeat((countDown) ? 0f : 1f);
                if (onFinish != null) onFinish();
                yield break;
            }
            if (onRepeat != null) onRepeat((countDown) ? 1f - (timer / time) : (timer / time));
            yield return null;
        }
        if(finalActionOnCondition)
        {
            if (onRepeat != null) onRepeat((countDown) ? 0f : 1f);
            if (onFinish != null) onFinish();
        }
    }

    /// <summary>
    /// Adding interval back to timer keeps the schedule from drifting, but at most one call happens
    /// per frame. With interval 0.5 and 0.2-second frames, timer goes 0.3, 0.1 and -0.1, fires,
    /// then becomes 0.4. endCondition wins over a due call, and onRepeat must be non-null when
    /// callOnStart is set.
    /// </summary>
    public static IEnumerator RepeatIntervalTilCondition(float interval, System.Func<bool> endCondition, System.Action onRepeat, System.Action onFinish, bool callOnStart = false)
    {
        if (callOnStart) onRepeat();
        float timer = interval;
        while (true)
        {
            yield return null;
            timer -= Time.deltaTime;
            if(endCondition != null && endCondition())
            {
                if (onFinish != null) onFinish();
                break;
            }
            if(timer <= 0)
            {
                if (onRepeat != null) onRepeat();
                timer += interval;
            }
        }
    }

    /// <summary>
    /// Repeat a function every frames until the given condition is true. Max execution time will force end after (default no max time).
    /// </summary>
    public static IEnumerator RepeatTilCondition(System.Func<bool> endCondition, System.Action onRepeat, System.Action onFinish, bool callOnStart = false, float maxTime = float.PositiveInfinity)
    {
        // Uses scaled Time.time, and endCondition is invoked without a null check. The first check
        // follows a yield, so at least one frame passes before finishing.
        float startTime = Time.time;
        if (callOnStart) onRepeat();
        while (true)
        {
            yield return null;
            if (endCondition() || Time.time - startTime >= maxTime)
            {
                if (onFinish != null) onFinish();
                break;
            }
            if (onRepeat != null) onRepeat();
        }
    }

    /// <summary>
    /// Checks after each frame's yield. The same onFinish runs whether the condition held or
    /// maxTime passed.
    /// </summary>
    public static IEnumerator WaitForCondition(System.Func<bool> endCondition, System.Action onFinish, float maxTime = float.PositiveInfinity)
    {
        float startTime = Time.time;
        while (true)
        {
            yield return null;
            if (endCondition() || Time.time - startTime >= maxTime)
            {
                if (onFinish != null) onFinish();
                break;
            }
        }
    }

    /// <summary>
    /// The condition must hold on every frame for duration seconds; a single false frame drops the
    /// streak, and the outer loop resumes looking. maxTime is checked only in the outer loop, so a
    /// streak in progress can run past it.
    /// </summary>
    public static IEnumerator WaitForConditionForDuration(System.Func<bool> endCondition, float duration, System.Action onFinish = null, float maxTime = float.PositiveInfinity)
    {
        float startTime = Time.time;
        while (true)
        {
            yield return null;
            if (Time.time - startTime >= maxTime)
            {
                if (onFinish != null) onFinish();
                break;
            }
            if (endCondition())
            {
                float conditionStartTime = Time.time;
                bool conditionTrue = true;
                while(Time.time - conditionStartTime < duration)
                {
                    yield return null;
                    if(!endCondition())
                    {
                        conditionTrue = false;
                        break;
                    }
                }
                if(conditionTrue)
                {
                    if (onFinish != null) onFinish();
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Counts frames instead of seconds. After the first true frame, the condition must hold for
    /// the next frames frames, so frames 2 checks two more. frames 0 finishes on the first true
    /// frame.
    /// </summary>
    public static IEnumerator WaitForConditionForFrames(System.Func<bool> endCondition, int frames, System.Action onFinish = null, float maxTime = float.PositiveInfinity)
    {
        float startTime = Time.time;
        while (true)
        {
            yield return null;
            if (Time.time - startTime >= maxTime)
            {
                if (onFinish != null) onFinish();
                break;
            }
            if (endCondition())
            {
                bool conditionTrue = true;
                int framesLeft = frames;
                while (framesLeft-- > 0)
                {
                    yield return null;
                    if (!endCondition())
                    {
                        conditionTrue = false;
                        break;
                    }
                }
                if (conditionTrue)
                {
                    if (onFinish != null) onFinish();
                    break;
                }
            }
        }
    }

    /// <summary>
    /// WaitForSeconds uses scaled time. A call with just a float and an Action binds here, because
    /// C# prefers the overload that needs no default arguments.
    /// </summary>
    public static IEnumerator Delay(float delay, System.Action onFinish)
    {
        yield return new WaitForSeconds(delay);
        if (onFinish != null) onFinish();
    }

    /// <summary>
    /// Counts down by Time.deltaTime after each yield, frozen while paused returns true. Because
    /// the test is timeLeft &gt;= 0, even a delay of 0 waits a frame. skip ends the wait early, and
    /// onFinish still runs.
    /// </summary>
    public static IEnumerator Delay(float delay, System.Action onFinish = null, System.Func<bool> paused = null, System.Func<bool> skip = null)
    {
        float timeLeft = delay;
        while (timeLeft >= 0 && (skip == null || !skip()))
        {
            yield return null;
            if(paused == null || !paused()) timeLeft -= Time.deltaTime;
        }
        if (onFinish != null) onFinish();
    }

    public static IEnumerator NextFrame(System.Action onNextFrame)
    {
        yield return null;
        onNextFrame();
    }

    /// <summary>
    /// WaitForEndOfFrame resumes after the current frame has rendered, later than a null yield.
    /// </summary>
    public static IEnumerator LateUpdate(System.Action onNextFrame)
    {
        yield return new WaitForEndOfFrame();
        onNextFrame();
    }

    /// <summary>
    /// With a state name, it first waits on caller until that layer is in the state. The wait is
    /// then the state's length, minus the played part of the current cycle (normalizedTime % 1),
    /// minus one frame. Length 2, normalizedTime 1.25 and deltaTime 0.02 give 2 - 0.5 - 0.02 =
    /// 1.48. Delay binds to the WaitForSeconds overload.
    /// </summary>
    public static IEnumerator WaitForAnimation(Animator anim, MonoBehaviour caller, System.Action onFinish, string animationName = null, int layer = 0)
    {
        if (animationName != null)
        {
            yield return caller.StartCoroutine(WaitForCondition(() => anim.GetCurrentAnimatorStateInfo(layer).IsName(animationName), null));
        }
        else
        {
            yield return null;
        }

        AnimatorStateInfo asi = anim.GetCurrentAnimatorStateInfo(layer);
        float timeLeft = asi.length - (asi.normalizedTime % 1) * asi.length - Time.deltaTime;
        yield return caller.StartCoroutine(Delay(timeLeft, onFinish));
    }

    /// <summary>
    /// Parabola through (0,1), (0.5,0) and (1,1); ParabConcave is 1 minus it, through (0,0),
    /// (0.5,1) and (1,0).
    /// </summary>
    public static float ParabConvex(float x)
    {
        return Mathf.Pow(2 * x - 1, 2);
    }

    public static float ParabConcave(float x)
    {
        return -Mathf.Pow(2 * x - 1, 2) + 1;
    }

    /// <summary>
    /// Screen diagonal in pixels divided by Screen.dpi gives the diagonal in inches.
    /// </summary>
    public static float PhysicalScreenSize
    {
        get
        {
            return Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height) / Screen.dpi;
        }
    }

    /// <summary>
    /// Finds the pixel size that gives the requested dpi on this screen's diagonal while keeping
    /// its aspect ratio. The diagonal in pixels is dpi times inches, and width is that times ratio
    /// / sqrt(ratio² + 1). Ratio 2, 5 inches and dpi 100 give a 500-pixel diagonal, width about
    /// 447.2 and height about 223.6.
    /// </summary>
    public static Vector2 DpiToResolution(float dpi)
    {
        float ratio = (float)Screen.width/(float)Screen.height;
        float width = dpi * ratio * PhysicalScreenSize / Mathf.Sqrt(ratio * ratio + 1);
        float height = width / ratio;
        return new Vector2(width, height);
    }

    /// <summary>
    /// Diagonal pixels over diagonal size, e.g. 1920 by 1080 on a 5-inch diagonal gives about
    /// 440.6.
    /// </summary>
    public static float DpiFromResolution(Vector2 resolution, float screenSize)
    {
        return Mathf.Sqrt(resolution.x*resolution.x + resolution.y*resolution.y) / screenSize;
    }
    #endregion

    #region PROBABILITY
    /// <summary>
    /// Returns the first index whose running total exceeds t. For {0.2, 0.5, 0.3} and t 0.6, the
    /// sums are 0.2 then 0.7, giving index 1. A t at or beyond the total returns the last index; an
    /// empty array returns -1.
    /// </summary>
    public static int GetPercentageIndex(this float[] weights, float t)
    {
        float sum = 0f;
        for (int i = 0; i < weights.Length; i++)
        {
            sum += weights[i];
            if (t < sum)
            {
                return i;
            }
        }
        return weights.Length - 1;
    }
    public static int GetPercentageIndex(this List<float> weights, float t)
    {
        return GetPercentageIndex(weights.ToArray(), t);
    }

    /// <summary>
    /// Draws a float between 0 and the total weight, then walks the running totals like
    /// GetPercentageIndex, so larger weights win more often. A zero weight never widens the running
    /// total, so the walk passes over it.
    /// </summary>
    public static int GetWeightedRandomIndex(this float[] weights)
    {
        float weightSum = 0f, sum = 0f;
        for (int i = 0; i < weights.Length; i++) weightSum += weights[i];
        var ranPercent = Random.Range(0f, weightSum);
        for (int i = 0; i < weights.Length; i++)
        {
            sum += weights[i];
            if (ranPercent < sum)
            {
                return i;
            }
        }
        return weights.Length - 1;
    }
    public static int GetWeightedRandomIndex(this List<float> weights)
    {
        return GetWeightedRandomIndex(weights.ToArray());
    }

    /// <summary>
    /// Same weighted draw, reading each item's PercentageChance. The values need not sum to 1 or
    /// 100, since the draw spans their total.
    /// </summary>
    public static int GetWeightedRandomIndex<T>(this T[] items) where T : IProbabilityItem
    {
        float weightSum = 0f, sum = 0f;
        for (int i = 0; i < items.Length; i++) weightSum += items[i].PercentageChance;
        var ranPercent = Random.Range(0f, weightSum);
        for (int i = 0; i < items.Length; i++)
        {
            sum += items[i].PercentageChance;
            if (ranPercent < sum)
            {
                return i;
            }
        }
        return items.Length - 1;
    }
    public static int GetWeightedRandomIndex<T>(this List<T> items) where T : IProbabilityItem
    {
        return GetWeightedRandomIndex(items.ToArray());
    }
    public static T GetWeightedRandomItem<T>(this T[] items) where T : IProbabilityItem
    {
        return items[GetWeightedRandomIndex(items)];
    }
    public static T GetWeightedRandomItem<T>(this List<T> items) where T : IProbabilityItem
    {
        return items[GetWeightedRandomIndex(items)];
    }

    /// <summary>
    /// Draws Count indices, setting each drawn index's weight in the copy to 0. Later draws
    /// therefore favour the remaining entries, and heavier weights tend to come first. The input
    /// list is unchanged.
    /// </summary>
    public static List<int> WeightedShuffledIndicies(this List<float> weights)
    {
        List<float> weightsCopy = new List<float>(weights);
        List<int> result = new List<int>();
        for (int i = 0; i < weights.Count; i++)
        {
            var index = weightsCopy.GetWeightedRandomIndex();
            result.Add(index);
            weightsCopy[index] = 0f;
        }
        return result;
    }

    /// <summary>
    /// Scales the existing weights to sum to 1 - newValue, with newSum holding the scale factor,
    /// then inserts newValue so the total is 1. For {0.5, 0.5} and 0.2, the factor is 0.8, giving
    /// 0.4 and 0.4, with 0.2 inserted. Sum here is the LINQ extension on List&lt;float&gt;.
    /// </summary>
    public static void InsertProbabilityAndScaleOthers(this List<float> weights, int insertionIndex, float newValue)
    {
        float sum = weights.Sum();
        float diff = 1f - newValue;
        float newSum = diff / sum;
        for (int i = 0; i < weights.Count; i++)
        {
            weights[i] *= newSum;
        }
        weights.Insert(insertionIndex, newValue);
    }

    #endregion

    #region TIME
    /// <summary>
    /// The cast truncates toward zero, so 59.9 formats as 59 seconds.
    /// </summary>
    public static string FormatSecondsToTime(this float totalSeconds)
    {
        return FormatSecondsToTime((int)totalSeconds);
    }
    /// <summary>
    /// TimeSpan.ToString gives hh:mm:ss, with a day prefix from 86400 seconds up; for example, 3725
    /// gives "01:02:05".
    /// </summary>
    public static string FormatSecondsToTime(this int totalSeconds)
    {
        return new System.TimeSpan(0, 0, totalSeconds).ToString();
    }

    /// <summary>
    /// Converts hours to whole seconds first, so 1.5 hours is 5400 seconds and formats as
    /// "01:30:00".
    /// </summary>
    public static string FormatHoursToTime(this float totalhours)
    {
        return FormatSecondsToTime((int)System.TimeSpan.FromHours(totalhours).TotalSeconds);
    }


    #endregion
    /// <summary>
    /// Visits children from the last index down, so detaching the current child leaves the indices
    /// still to visit unchanged. A matching child receives action, and with onlyFirst true its
    /// subtree is not searched further. Non-matching children, and every child when action is null,
    /// are searched deeper.
    /// </summary>
    public static void RecursiveDo(Transform trans, System.Func<Transform, bool> condition, System.Action<Transform> action, bool onlyFirst = true)
    {
        for (int i = trans.childCount - 1; i >= 0; i--)
        {
            var child = trans.GetChild(i);
            if (condition(child) && action != null)
            {
                action(child);
                if(!onlyFirst)
                {
                    RecursiveDo(child, condition, action, onlyFirst);
                }
            }
            else
            {
                RecursiveDo(child, condition, action, onlyFirst);
            }
        }
    }

    /// <summary>
    /// Forces eight garbage collections in a row, each blocking the caller while it runs.
    /// </summary>
    public static void CollectGarbage()
    {
        for (int i = 0; i < 8; i++)
        {
            global::System.GC.Collect();
        }
    }
}
