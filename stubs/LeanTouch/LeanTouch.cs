// Stand-in for Lean Touch: fingers built each frame from the engine's mouse and touches, their events, gesture maths and the camera move/zoom components.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Lean.Touch
{
    public class LeanFinger
    {
        public int Index;
        public Vector2 StartScreenPosition;
        public Vector2 LastScreenPosition;
        public Vector2 ScreenPosition;
        public bool StartedOverGui;
        public float Age;
        public bool Set;

        public bool IsOverGui => LeanTouch.PointOverGui(Index);

        public Vector2 ScreenDelta => ScreenPosition - LastScreenPosition;

        public Vector2 SwipeScaledDelta => ScreenPosition - StartScreenPosition;

        public Ray GetRay(Camera camera = null)
        {
            camera = camera != null ? camera : Camera.main;
            return camera.ScreenPointToRay(ScreenPosition);
        }

        public Vector3 GetWorldPosition(float distance, Camera camera = null)
        {
            return ToWorld(ScreenPosition, distance, camera);
        }

        internal static Vector3 ToWorld(Vector2 screen, float distance, Camera camera)
        {
            camera = camera != null ? camera : Camera.main;
            return camera.ScreenToWorldPoint(new Vector3(screen.x, screen.y, distance));
        }
    }

    public class LeanTouch : MonoBehaviour
    {
        // A press shorter than this, in seconds, is a tap.
        public static float TapThreshold = 0.2f;
        // A press that moved further than this, in pixels, is not a tap.
        public static float SwipeThreshold = 50f;

        public static List<LeanFinger> Fingers = new List<LeanFinger>();
        public static event Action<LeanFinger> OnFingerDown;
        public static event Action<LeanFinger> OnFingerUp;
        public static event Action<LeanFinger> OnFingerTap;

        static readonly List<RaycastResult> tempRaycastResults = new List<RaycastResult>();

        public static bool GuiInUse
        {
            get
            {
                foreach (var finger in Fingers)
                    if (finger.StartedOverGui) return true;
                return false;
            }
        }

        internal static bool PointOverGui(int index)
        {
            var events = EventSystem.current;
            return events != null && events.IsPointerOverGameObject(index < 0 ? -1 : index);
        }

        public static void ClearTempRaycastResults()
        {
            tempRaycastResults.Clear();
        }

        public static List<LeanFinger> GetFingers(bool ignoreIfStartedOverGui, bool ignoreIfOverGui, int requiredFingerCount = 0)
        {
            var fingers = new List<LeanFinger>();
            foreach (var finger in Fingers)
            {
                if (ignoreIfStartedOverGui && finger.StartedOverGui) continue;
                if (ignoreIfOverGui && finger.IsOverGui) continue;
                fingers.Add(finger);
            }
            if (requiredFingerCount > 0 && fingers.Count != requiredFingerCount) fingers.Clear();
            return fingers;
        }

        // Share of the remaining distance to cover this frame for an exponential ease with the given speed.
        public static float GetDampenFactor(float dampening, float deltaTime)
        {
            if (dampening < 0f) return 1f;
            return 1f - (float)Math.Exp(-dampening * deltaTime);
        }

        void Update()
        {
            var down = new Dictionary<int, Vector2>();
            for (var i = 0; i < Input.touchCount; i++)
            {
                var touch = Input.GetTouch(i);
                down[touch.fingerId] = touch.position;
            }
            if (down.Count == 0 && Input.GetMouseButton(0)) down[-1] = Input.mousePosition;

            foreach (var finger in Fingers.ToArray())
            {
                if (down.TryGetValue(finger.Index, out var position))
                {
                    finger.LastScreenPosition = finger.ScreenPosition;
                    finger.ScreenPosition = position;
                    finger.Age += Time.unscaledDeltaTime;
                    down.Remove(finger.Index);
                    continue;
                }
                Fingers.Remove(finger);
                finger.Set = false;
                OnFingerUp?.Invoke(finger);
                if (finger.Age <= TapThreshold && finger.SwipeScaledDelta.magnitude <= SwipeThreshold) OnFingerTap?.Invoke(finger);
            }

            foreach (var pair in down)
            {
                var finger = new LeanFinger { Index = pair.Key, StartScreenPosition = pair.Value, LastScreenPosition = pair.Value, ScreenPosition = pair.Value, Set = true };
                finger.StartedOverGui = finger.IsOverGui;
                Fingers.Add(finger);
                OnFingerDown?.Invoke(finger);
            }
        }
    }

    public static class LeanGesture
    {
        public static Vector2 GetScreenCenter(List<LeanFinger> fingers)
        {
            var sum = Vector2.zero;
            foreach (var finger in fingers) sum += finger.ScreenPosition;
            return fingers.Count > 0 ? sum / fingers.Count : sum;
        }

        public static Vector2 GetScreenDelta()
        {
            return GetScreenDelta(LeanTouch.Fingers);
        }

        public static Vector2 GetScreenDelta(List<LeanFinger> fingers)
        {
            var sum = Vector2.zero;
            foreach (var finger in fingers) sum += finger.ScreenDelta;
            return fingers.Count > 0 ? sum / fingers.Count : sum;
        }

        public static Vector3 GetWorldDelta(List<LeanFinger> fingers, float distance, Camera camera = null)
        {
            var sum = Vector3.zero;
            foreach (var finger in fingers)
                sum += LeanFinger.ToWorld(finger.ScreenPosition, distance, camera) - LeanFinger.ToWorld(finger.LastScreenPosition, distance, camera);
            return fingers.Count > 0 ? sum / fingers.Count : sum;
        }

        // How much the fingers' spread shrank this frame (last / current); with fewer than two fingers, the mouse wheel: each notch 10 % times the sensitivity.
        public static float GetPinchRatio(List<LeanFinger> fingers, float wheelSensitivity = 0f)
        {
            if (fingers.Count < 2)
                return Mathf.Max(0.01f, 1f - Input.mouseScrollDelta.y * 0.1f * wheelSensitivity);
            var center = GetScreenCenter(fingers);
            var lastCenter = Vector2.zero;
            foreach (var finger in fingers) lastCenter += finger.LastScreenPosition;
            lastCenter /= fingers.Count;
            float last = 0f, current = 0f;
            foreach (var finger in fingers)
            {
                last += Vector2.Distance(finger.LastScreenPosition, lastCenter);
                current += Vector2.Distance(finger.ScreenPosition, center);
            }
            return current > 0f ? last / current : 1f;
        }
    }

    // Moves its camera's transform against the fingers' world movement.
    public class LeanCameraMove : MonoBehaviour
    {
        public Camera Camera;
        public bool IgnoreStartedOverGui = true;
        public int RequiredFingerCount;
        public float Distance = 10f;
        public float Sensitivity = 1f;

        // The stand-in has no selection to snap to, so the camera stays where it is.
        public virtual void SnapToSelection() { }

        protected virtual void LateUpdate()
        {
            var camera = Camera != null ? Camera : GetComponent<Camera>();
            var fingers = LeanTouch.GetFingers(IgnoreStartedOverGui, false, RequiredFingerCount);
            if (fingers.Count == 0 || camera == null) return;
            transform.position -= LeanGesture.GetWorldDelta(fingers, Distance, camera) * Sensitivity;
        }
    }

    // Zooms its camera (orthographic size or field of view) by the fingers' pinch and the mouse wheel.
    public class LeanCameraZoom : MonoBehaviour
    {
        public Camera Camera;
        public bool IgnoreStartedOverGui = true;
        public int RequiredFingerCount;
        public float WheelSensitivity = 1f;
        public float Zoom = 5f;
        public float ZoomMin = 1f;
        public float ZoomMax = 20f;

        void Awake()
        {
            var camera = GetCamera();
            if (camera != null) Zoom = camera.orthographic ? camera.orthographicSize : camera.fieldOfView;
        }

        Camera GetCamera() => Camera != null ? Camera : GetComponent<Camera>();

        protected virtual void LateUpdate()
        {
            var fingers = LeanTouch.GetFingers(IgnoreStartedOverGui, false, RequiredFingerCount);
            Zoom = Mathf.Clamp(Zoom * LeanGesture.GetPinchRatio(fingers, WheelSensitivity), ZoomMin, ZoomMax);
            SetZoom(Zoom);
        }

        protected void SetZoom(float current)
        {
            var camera = GetCamera();
            if (camera == null) return;
            if (camera.orthographic) camera.orthographicSize = current;
            else camera.fieldOfView = current;
        }
    }
}
