/*
 * Static helpers for 2D range geometry on the game plane, team filtering, dice rolls, Unix-second
 * time, string and path edits, texture size lookups, and showing or hiding UI canvas groups. Most
 * methods stand alone and keep no state. The shared state is the pair of static collections behind
 * CanvasGroupActive, which track running fade tweens per canvas group so that a later call can
 * cancel an earlier fade. The time helpers build on each other: the day start comes from the
 * current seconds, which fall back to 0 when no platform is available. Vector3Extensions adds
 * copy-with-change and formatting helpers for vectors and a null test for engine objects.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.View.Game.FX;
using Elrizo.Legends.Services.Platform;
using System.Linq;

namespace Elrizo.Legends.Utils
{
    public static class Util
    {
        public static readonly float RANGE_MULTIPLIER = 0.5f;
        /// <summary>
        /// Rotates about the negative X axis by acos(0.5) = 60 degrees; RANGE_VECTOR_UP is the unit
        /// Z vector turned by this rotation.
        /// </summary>
        public static readonly Quaternion RANGE_QUATERNION = Quaternion.AngleAxis(Mathf.Acos(RANGE_MULTIPLIER) * Mathf.Rad2Deg, new Vector3(-1, 0, 0));
        public static readonly Vector3 RANGE_VECTOR_UP = RANGE_QUATERNION * new Vector3(0, 0, 1);
        public static readonly float UNIT_RADIUS_RANGE_ATTACK_COMPENSATION = 1.4f;
        public static readonly float SKILL_POINT_MIN_DISTANCE_UNIT = 0.35f;

        /// <summary>
        /// Passes the difference vector through UndoGamePerspective before measuring, so the result
        /// differs from Vector2.Distance whenever that extension changes the vector.
        /// </summary>
        public static float DistanceWithPerspective(Vector2 a, Vector2 b)
        {
            var dist = a - b;
            dist = dist.UndoGamePerspective();
            return dist.magnitude;
        }

        /// <summary>
        /// Makes x of the offset non-negative, so a target on the left gives the same angle as its
        /// mirror on the right; the CCPToAngle result is turned into degrees (57.29578 per radian)
        /// and shifted by 90.
        /// </summary>
        public static float CalcAngle(Vector2 target, Vector2 source)
        {
            var b = target;
            var a = source;

            var tmp = b - a;
            tmp.x = Mathf.Abs(tmp.x);
            return (57.29578f * Vector2Extensions.CCPToAngle(tmp)) + 90;
        }

        /// <summary>
        /// Any value above 0.5 is true and exactly 0.5 is false, so the 1 and 0 from BoolToFloat
        /// round-trip.
        /// </summary>
        public static bool FloatToBool(this float value)
        {
            return value > 0.5f;
        }

        public static float BoolToFloat(this bool value)
        {
            if (value)
            {
                return 1f;
            }
            else
            {
                return 0f;
            }
        }
        /// <summary>
        /// Scales each 0–255 channel by 1/255, so (255, 128, 0) gives about (1, 0.502, 0, 1).
        /// </summary>
        public static Color Color(int r, int g, int b, int a = 255)
        {
            float f = 255.0f;
            return new Color((r / f), (g / f), (b / f), (a / f));
        }
        //origin of the bow (or whatever), target represents the center of the area, maxDistance is the distance foreach direction            
        public static bool IsWithinDistance(Vector2 origin, Vector2 target, float maxDistance, Vector2 point)
        {
            return IsWithinDistance(origin, target, maxDistance, point, 0f, 1f);
        }

        /// <summary>
        /// Tests a strip around the line from origin to target: the point is projected onto the
        /// line, the projection parameter must lie in [minT, maxT], and the point must be closer
        /// than maxDistance to its projection. Example: origin (0,0), target (4,0), maxDistance 1
        /// and point (2,0.5) give t = 8/16 = 0.5 and foot (2,0); the squared distance 0.25 &lt; 1,
        /// so true. Point (5,0) gives t = 1.25 &gt; 1, so false. A point at exactly maxDistance is
        /// outside.
        /// </summary>
        public static bool IsWithinDistance(Vector2 origin, Vector2 target, float maxDistance, Vector2 point, float minT, float maxT)
        {
            // Squared lengths are compared throughout, which avoids square roots.
            float d2 = maxDistance * maxDistance;

            //distance^2 of the two points
            float lengthSquared = (target - origin).sqrMagnitude;

            //if we have no length, the area should be a circle, so we check the euclidean distance of the point to the origin (which is the target too)
            if(lengthSquared == 0.0f)
                return (point - origin).sqrMagnitude < d2;

            //projecting the point in the line determined by the origin and target, and getting the relative distance of the projected point.
            float projection = Vector2.Dot(point - origin, target - origin) / lengthSquared;

            //if the projected point is outside the given bounds, then the point is not within the given area
            if(projection < minT || projection > maxT)
                return false;

            // The foot of the perpendicular from point to the line.
            Vector2 p = origin + projection * (target - origin);

            return (point - p).sqrMagnitude < d2;
        }

        public static bool MatchesTeam(this UnitGroup source, UnitGroup target, TeamFilter filter)
        {
            // Cinematic units never match any filter, not even TEAM_ALL.
            if (source == UnitGroup.CinematicSide || target == UnitGroup.CinematicSide)
            {
                return false;
            }
            switch (filter)
            {
                case TeamFilter.TEAM_ALL:
                    return true;
                case TeamFilter.TEAM_ENEMY:
                    return source != target;
                case TeamFilter.TEAM_FRIENDLY:
                    return source == target;
            }
            // Any filter value not handled above matches nothing.
            return false;
        }

        /// <summary>
        /// A duration of 0 leaves the sphere alive until something else destroys it; any other
        /// value schedules its destruction after that many seconds.
        /// </summary>
        public static GameObject DebugSphere(Vector3 position, float size, Color color, float duration = 0)
        {
            var sphere = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            sphere.name = "DEBUG-SPHERE";
            sphere.transform.position = position;
            sphere.transform.localScale = new Vector3(size, size, size);

            if (duration != 0)
            {
                GameObject.Destroy(sphere, duration);
            }

            return sphere;
        }

        /// <summary>
        /// Maps xvar linearly from [xa, xb] onto [ya, yb] and clamps outside that range: xa 0, xb
        /// 10, ya 100, yb 200 and xvar 2.5 give 100 + 0.25 × 100 = 125, while xvar 12 gives 200.
        /// </summary>
        public static float GeneralLerp(float xa, float xb, float ya, float yb, float xvar)
        {
            if (xvar < xa)
            {
                return ya;
            }
            if (xvar > xb)
            {
                return yb;
            }
            float linearStep = ((xvar - xa) / (xb - xa));
            return ya + (linearStep * (yb - ya));
        }

        /// <summary>
        /// Sums cant rolls of a die with faces 1 to size; the integer Random.Range excludes its
        /// upper bound, hence size + 1. Two six-sided dice give 2 to 12, and a cant of 0 or less
        /// gives 0.
        /// </summary>
        public static int DiceRoll(int cant, int size)
        {
            int total = 0;
            for (int i = 0; i < cant; ++i)
            {
                total += UnityEngine.Random.Range(1, size + 1);
            }
            return total;
        }

        /// <summary>
        /// Clones a template as a sibling under the same parent and by default activates the clone,
        /// so it shows even when the template is kept inactive.
        /// </summary>
        public static T InstantiateInnerPrefab<T>(T target, bool activate = true)
            where T : Component
        {
            T instance = UnityEngine.Object.Instantiate<T>(target, target.transform.parent);

            if (activate)
            {
                instance.gameObject.SetActive(true);
            }

            return instance;
        }

        /// <summary>
        /// Same as the generic overload, for a bare GameObject.
        /// </summary>
        public static GameObject InstantiateInnerPrefab(GameObject target, bool activate = true)
        {
            GameObject instance = UnityEngine.Object.Instantiate(target, target.transform.parent);
            if (activate)
            {
                instance.gameObject.SetActive(true);
            }

            return instance;
        }
        
        /// <summary>
        /// Returns 0 for invalid platform
        /// </summary>
        public static long UnixEpochNowSeconds()
        {
            // Uses the platform clock only when the manager instance is valid and exposes
            // utilities.
            if (PlatformManager.IsInstanceValid)
            {
                IPlatformUtils platformUtils = PlatformManager.Instance.Utils;
                if (platformUtils != null)
                    return platformUtils.UnixEpochNowSeconds();
            }
            return 0; // epoch 1/1/1970 
        }

        /// <returns>Should return a date 1/1/1970 when sent 0 and a standard UTC date when sent the current epoch seconds</returns>
        public static DateTime UnixEpochToDateTime(long seconds)
        {
            DateTime dtDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            dtDateTime = dtDateTime.AddSeconds(seconds);
            return dtDateTime;
        }
        /// <summary>
        /// Rounds the current Unix time down to a multiple of 86400 seconds, the start of the
        /// current UTC day: 90000 gives 86400. With no platform this stays 0.
        /// </summary>
        public static long UnixEpochTodaySeconds()
        {
            var seconds = UnixEpochNowSeconds();
            return seconds - (seconds % 86400);
        }

        /// <summary>
        /// Adds pre and post around what the action appends only when conditional is true; the
        /// action runs in both cases.
        /// </summary>
        public static void WrapIf(this StringBuilder builder, string pre, string post, bool conditional, Action action)
        {
            if (conditional)
            {
                builder.Append(pre);
            }

            action();

            if (conditional)
            {
                builder.Append(post);
            }
        }

        /// <summary>
        /// Takes the first offset the container lists for the named attach point, or zero when none
        /// is listed, and mirrors x only when the reference transform has a scale.x of exactly -1.
        /// </summary>
        public static Vector2 GetRelativeAttachPoint(this AttachPointContainer attachPointContainer, string attachPoint)
        {
            List<Vector2> attachPoints = new List<Vector2>();
            attachPointContainer.GetAttachPoints(attachPoint, attachPoints);

            Vector2 attackOffset = new Vector2(0, 0);
            if (attachPoints.Count > 0)
            {
                attackOffset = attachPoints[0];
            }

            if (attachPointContainer.ReferenceTransform.localScale.x == -1f)
            {
                attackOffset.x = -attackOffset.x;
            }

            return attackOffset;
        }
        
        /// <summary>
        /// 5 gives "+5", 0 gives "+0", and -3 gives "-3" from the number's own minus sign.
        /// </summary>
        public static string IntWithSign(this int value)
        {
            return (value >= 0 ? "+" : "")+value;
        }

        //This Regex should be used when comments for scripts are in place.

        static string pattern = @"(@(?:""[^""]*"")+|""(?:[^""\n\\]+|\\.)*""|'(?:[^'\n\\]+|\\.)*')|//.*|/\*(?s:.*?)\*/";
        /// <summary>
        /// The pattern's first alternative captures verbatim strings, ordinary string literals and
        /// character literals as group 1, while line and block comments match outside that group.
        /// Replacing each match with $1 keeps the literals and drops the comments, so in a = "//x";
        /// // note only the trailing comment is removed.
        /// </summary>
        public static string StripComments(this string code)
        {
            return Regex.Replace(code, pattern, "$1");
        }

        /// <summary>
        /// C# % keeps the sign of the dividend, so adding n and taking % again lands in [0, n) for
        /// positive n: i = -1, n = 5 gives -1 + 5 = 4, then 4 % 5 = 4; i = 7 gives 2.
        /// </summary>
        public static int RelativeModulo(int i, int n)
        {
            return ((i % n) + n) % n;
        }
    
        /// <summary>
        /// Sums straight-line lengths between consecutive points; each Vector3 is converted to
        /// Vector2, so z is ignored. An empty or one-point path gives 0.
        /// </summary>
        public static float CalculatePathDistance(this Vector3[] path)
        {
            float distance = 0;
            for (int i = 0; i < path.Length - 1; i++)
            {
                distance += Vector2.Distance(path[i], path[i + 1]);
            }
            return distance;
        }

        /// <summary>
        /// Reaches every root object of every loaded scene and, through BroadcastMessage, their
        /// children; DontRequireReceiver avoids an error for objects without a matching method.
        /// </summary>
        public static void MegaBroadcastMessage(string message, object obj = null)
        {
            for (int sceneI = 0; sceneI < SceneManager.sceneCount; sceneI++)
            {
                var scene = SceneManager.GetSceneAt(sceneI);
                foreach (GameObject go in scene.GetRootGameObjects())
                {
                    go.BroadcastMessage(message, obj, SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        /// <summary>
        /// Inserts suffix between the file name and its extension and keeps the directory:
        /// "ui/icon.png" with "_hd" gives "ui/icon_hd.png", joined with the platform's separator.
        /// </summary>
        public static string AddPathSuffix(string path, string suffix)
        {
            var directory = System.IO.Path.GetDirectoryName(path);
            var nameNoExtension = System.IO.Path.GetFileNameWithoutExtension(path);
            var extension = System.IO.Path.GetExtension(path);
            return System.IO.Path.Combine(directory, nameNoExtension + suffix + extension);
        }

        /// <summary>
        /// Gives bits per pixel for the listed formats; 0 means the format is not listed.
        /// </summary>
        public static int BitsPerPixel(TextureFormat textureFormat)
        {
            switch (textureFormat)
            {
                case TextureFormat.ARGB32:
                    return 32;
                case TextureFormat.ARGB4444:
                    return 16;
                case TextureFormat.Alpha8:
                    return 8;
                case TextureFormat.RGBA32:
                    return 32;
                case TextureFormat.RGB24:
                    return 24;
                case TextureFormat.ETC2_RGBA8:
                    return 8;
                case TextureFormat.R16:
                    return 16;
                case TextureFormat.RGBAFloat:
                    return 128;
                default:
                    return 0;
            }
        }

        public static int BitsPerPixel(RenderTextureFormat format)
        {
            switch (format)
            {
                case RenderTextureFormat.ARGB32:
                    return 32;
                case RenderTextureFormat.BGRA32:
                    return 32;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Projects the world position to screen space with the world camera, then to a local point
        /// inside parent as seen by canvasCamera, which Unity expects to be null for a screen-space
        /// overlay canvas.
        /// </summary>
        public static Vector2 ConvertPositionFromWorldToCanvas(Camera worldCamera, Vector3 worldPos, RectTransform parent, Camera canvasCamera)
        {
            Vector3 screenPos = worldCamera.WorldToScreenPoint(worldPos);
            Vector2 localPos;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(parent, screenPos, canvasCamera, out localPos);

            return localPos;
        }

        /// <summary>
        /// Fade tweens still running per canvas group, so a new call can cancel an earlier fade; an
        /// entry is removed when its last tween completes.
        /// </summary>
        private static Dictionary<CanvasGroup, List<Tween>> tweensByCanvasGroup = new Dictionary<CanvasGroup, List<Tween>>();
        /// <summary>
        /// Reused scratch list for removing keys, since the dictionary cannot change while it is
        /// being enumerated.
        /// </summary>
        private static List<CanvasGroup> canvasGroupBuffer = new List<CanvasGroup>();
        public static void CanvasGroupActive(this CanvasGroup canvasGroup, bool active, bool withFade = true)
        {
            // Destroyed canvas groups compare equal to null, so their leftover entries are
            // collected and removed first.
            canvasGroupBuffer.Clear();
            foreach (var pair in tweensByCanvasGroup)
            {
                if (pair.Key == null)
                {
                    canvasGroupBuffer.Add(pair.Key);
                }
            }
            for (int i = 0; i < canvasGroupBuffer.Count; i++)
            {
                tweensByCanvasGroup.Remove(canvasGroupBuffer[i]);
            }
            canvasGroupBuffer.Clear();

            var canvas = canvasGroup.GetComponent<Canvas>();
            var graphicRaycaster = canvasGroup.GetComponent<GraphicRaycaster>();

            // Without a fade, alpha, Canvas and GraphicRaycaster all switch at once.
            if (!withFade)
            {
                canvasGroup.alpha = active ? 1 : 0;
                if (canvas)
                {
                    canvas.enabled = active;
                }
                if (graphicRaycaster)
                {
                    graphicRaycaster.enabled = active;
                }
            }
            else
            {
                List<Tween> tweens = null;
                if (tweensByCanvasGroup.ContainsKey(canvasGroup))
                {
                    tweens = tweensByCanvasGroup[canvasGroup];
                }
                else
                {
                    tweens = new List<Tween>();
                    tweensByCanvasGroup[canvasGroup] = tweens;
                }

                // Kill(false) stops earlier fades without completing them, so their OnComplete
                // callbacks never run and cannot undo what this call sets.
                for (int i = 0; i < tweens.Count; i++)
                {
                    tweens[i].Kill(false);
                }
                tweens.Clear();

                var tween = canvasGroup.DOFade(active ? 1 : 0, 0.13f);
                tweens.Add(tween);

                // Showing enables the Canvas before the fade so it is visible, and the raycaster
                // only at the end; hiding disables the raycaster at the start and the Canvas only
                // after alpha reaches 0.
                if (active)
                {
                    if (canvas)
                    {
                        canvas.enabled = true;
                    }
                }
                else
                {
                    if (graphicRaycaster)
                    {
                        graphicRaycaster.enabled = false;
                    }
                }
                // The callback drops its own tween and, once no tween remains for a group that
                // still exists, its dictionary entry.
                tween.OnComplete(() =>
                {
                    tweens.Remove(tween);
                    if (tweens.Count == 0 && canvasGroup)
                    {
                        tweensByCanvasGroup.Remove(canvasGroup);
                    }

                    if (active)
                    {
                        if (graphicRaycaster)
                        {
                            graphicRaycaster.enabled = true;
                        }
                    }
                    else
                    {
                        if (canvas)
                        {
                            canvas.enabled = false;
                        }
                    }
                });
            }

            // Raycast blocking and interactability change at once in both modes, without waiting
            // for the fade.
            canvasGroup.blocksRaycasts = active;
            canvasGroup.interactable = active;
        }

        /// <summary>
        /// A coroutine, so it runs only when started on a MonoBehaviour; the selection happens
        /// after the end of the current frame.
        /// </summary>
        public static System.Collections.IEnumerator DelaySelect(this GameObject select)
        {
            yield return new WaitForEndOfFrame();
            EventSystem.current.SetSelectedGameObject(select);
        }
        
    }

    /// <summary>
    /// Vector helpers plus a null test for engine objects.
    /// </summary>
    public static class Vector3Extensions
    {
        /// <summary>
        /// Limits the length and keeps the direction: (3, 4, 0) truncated to 2 becomes (0.6, 0.8,
        /// 0) × 2 = (1.2, 1.6, 0); a vector no longer than length comes back unchanged.
        /// </summary>
        public static Vector3 Truncate(this Vector3 vector, float length)
        {
            float magnitude = vector.magnitude;

            if (length >= magnitude)
                return vector;

            // Normalize the vector and scale it
            Vector3 normalized = vector.normalized;
            return normalized * length;
        }

        /// <summary>
        /// True for a missing or destroyed engine object, which compares equal to null.
        /// </summary>
        public static bool IsNull(this UnityEngine.Object obj)
        {
            return obj == null;
        }

        /// <summary>
        /// Writes each component with the default float formatting inside braces, e.g. {1.5, 0,
        /// -2}.
        /// </summary>
        public static string ToStringDetailed(this Vector3 v)
        {
            return $"{{{v.x}, {v.y}, {v.z}}}";
        }

        /// <summary>
        /// WithX, WithY and WithZ return a copy with one component replaced; the original struct is
        /// unchanged.
        /// </summary>
        public static Vector3 WithX(this Vector3 v, float x)
        {
            return new Vector3(x, v.y, v.z);
        }

        public static Vector3 WithY(this Vector3 v, float y)
        {
            return new Vector3(v.x, y, v.z);
        }

        public static Vector3 WithZ(this Vector3 v, float z)
        {
            return new Vector3(v.x, v.y, z);
        }
    }
}
