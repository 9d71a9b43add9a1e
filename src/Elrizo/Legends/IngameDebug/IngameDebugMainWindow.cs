/*
 * Hosts the in-game IMGUI debug windows. Each window is drawn through GUILayout.Window under a GUI
 * matrix scaled from a 1024x768 layout, and is backed by a uGUI panel cloned from
 * backCanvasPrefab. That panel is resized every GUI pass to sit behind its window. AddDebugWindow
 * gives each window an id, a controller link and a panel. RemoveDebugWindow runs OnClose and
 * destroys the panel. ChangeVisibility toggles the host and drops the windows marked deleteOnHide.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Elrizo.Legends.IngameDebug
{
    public class IngameDebugMainWindow : MonoSingleton<IngameDebugMainWindow>
    {
        public abstract class DebugWindow
        {
            public int windowId;
            public Rect windowRect = new Rect(0, 0, 100, 100);
            public IngameDebugMainWindow controller;
            public string name;
            public bool deleteOnHide = true;
            public RectTransform backPanel;

            public abstract void WindowOnGUI(int windowId);

            public virtual void OnUpdate()
            {
            }

            public virtual void OnShow()
            {
            }

            public virtual void OnHide()
            {
            }

            public virtual void OnClose()
            {
            }
        }

        /// <summary>
        /// T names the subclass itself, so drawCallback receives the window as its own type without
        /// a cast at the call site.
        /// </summary>
        public class DebugWindowWithCallback<T> : DebugWindow where T : DebugWindowWithCallback<T>
        {
            public Action<int, T> drawCallback;

            public override void WindowOnGUI(int windowId)
            {
                drawCallback(windowId, (T) this);
            }
        }

        public class StatelessDebugWindow : DebugWindowWithCallback<StatelessDebugWindow>
        {
        }

        float guiRatioX;
        float guiRatioY;

        float sWidth;
        float sHeight;

        Vector3 GUIsF;

        public RectTransform backCanvasPrefab;

        List<DebugWindow> windows = new List<DebugWindow>();

        int lastWindowId;

        /// <summary>
        /// Window rects are laid out for 1024x768 and scaled to the real screen. For example, at
        /// 2048x1536 both ratios are 2, so a 400-wide window is drawn 800 pixels wide.
        /// </summary>
        private void Awake()
        {
            sWidth = Screen.width;
            sHeight = Screen.height;
            float ratioW = 1f;
            guiRatioX = (sWidth / 1024f) * ratioW;
            guiRatioY = (sHeight / 768f) * ratioW;
            GUIsF = new Vector3(guiRatioX, guiRatioY, 1f);
        }


        private void Start()
        {
            // The controller window sets deleteOnHide to false, so it survives ChangeVisibility.
            // Its button opens a new UnitsDebugWindow each time it is pressed.
            AddDebugWindow(new StatelessDebugWindow()
            {
                name = "ControllerWindow",
                deleteOnHide = false,
                drawCallback = (windowId, debugWindow) =>
                {
                    if (GUILayout.Button("Units"))
                    {
                        debugWindow.controller.AddDebugWindow(new EncounterDebugs.UnitsDebugWindow());
                    }
                    GUI.DragWindow();
                }
            });
        }

        CanvasScaler scaler;

        public void AddDebugWindow(DebugWindow debugWindow)
        {
            // Ids come from a counter that only increases, so every window added gets a distinct
            // id for GUILayout.Window, even after earlier ones are removed.
            debugWindow.windowId = lastWindowId++;
            debugWindow.controller = this;
            // Each window gets its own clone placed under the prefab's parent, which
            // ChangeVisibility shows and hides as a whole.
            var windowBackPanel = Instantiate(backCanvasPrefab, backCanvasPrefab.parent);
            debugWindow.backPanel = windowBackPanel;
            debugWindow.backPanel.gameObject.SetActive(true);
            windows.Add(debugWindow);
        }

        public void RemoveDebugWindow(DebugWindow debugWindow)
        {
            debugWindow.OnClose();
            Destroy(debugWindow.backPanel.gameObject);
            windows.Remove(debugWindow);
        }

        private void OnGUI()
        {
            GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, GUIsF);

            foreach (var window in windows)
            {
                // GUILayout.Window returns the rect after any drag or resize, and storing it keeps
                // the window where the user left it on the next pass.
                window.windowRect = GUILayout.Window(window.windowId, window.windowRect, window.WindowOnGUI, window.name);
                AdjustBackpanel(window);
            }
        }

        /// <summary>
        /// Converts the window's GUI rect to screen points. It then uses the panel's own transform
        /// to map those points into the parent's local space: the panel is placed at each point and
        /// its localPosition is read back. The top of the screen is mapped the same way, so the
        /// GUI's top-down y can be flipped to the canvas's bottom-up y before the final position
        /// and size are set.
        /// </summary>
        private void AdjustBackpanel(DebugWindow window)
        {
            var min = GUIUtility.GUIToScreenPoint(window.windowRect.min);
            var max = GUIUtility.GUIToScreenPoint(window.windowRect.max);
            
            var screenRect = new Rect {min = min, max = max };
            
            window.backPanel.position = min;
            var localBounds = window.backPanel.localPosition;
            
            window.backPanel.position = max;
            var localMaxBounds = window.backPanel.localPosition;

            window.backPanel.position = new Vector3(0, Screen.height, 0);
            var localFull = window.backPanel.localPosition;
            
            Rect rect = new Rect{min = localBounds, max = localMaxBounds };
            rect.position = new Vector2(rect.x, localFull.y - rect.y);
            
            window.backPanel.localPosition = rect.position;
            window.backPanel.sizeDelta = rect.size;
        }

        public void Update()
        {
            windows.ForEach(window => window.OnUpdate());
        }

        public void ChangeVisibility()
        {
            gameObject.SetActive(!gameObject.activeSelf);
            backCanvasPrefab.parent.gameObject.SetActive(gameObject.activeSelf);
            if (!gameObject.activeSelf)
            {
                // ToList copies the matches first, because RemoveDebugWindow removes from windows
                // while the list is being walked.
                windows.Where(window => window.deleteOnHide).ToList().ForEach(RemoveDebugWindow);
            }
        }

        public class ClickCounterDebugWindow : DebugWindow
        {
            int clickCount;

            public ClickCounterDebugWindow()
            {
                name = "ClickCounter";
            }

            public override void WindowOnGUI(int windowId)
            {
                if (GUILayout.Button("ClickMe"))
                {
                    clickCount++;
                }

                GUILayout.Label("Clicked: " + clickCount + " times!!!");
                GUI.DragWindow();
            }
        }
    }
}
