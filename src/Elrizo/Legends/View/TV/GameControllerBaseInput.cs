/*
 * Adapts Unity's BaseInput so the UI input module reads all of its mouse, touch, axis and button
 * queries through this component, which Awake registers as the module's inputOverride. With the
 * pointer off, the queries go straight to the Input wrapper. With the pointer on, the component
 * presents a virtual mouse instead: a screen position driven by joystick tilt or touch drags, with
 * Submit standing in for mouse button 0, and with touches and navigation axes hidden. Update runs
 * every frame. It puts back a lost UI selection, switches to focus navigation when a key or
 * controller is used, and moves the on-screen cursor sprite. Pointer speed, power and dead zone
 * are clamped against a min/max/default table, loaded from UserSettings in Awake and written back
 * by SaveSettings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using System.Diagnostics;
using Elrizo.Legends.InputOverride;
using Elrizo.Legends.Services.Persistence;
using Debug = UnityEngine.Debug;
using Input = Elrizo.Legends.InputOverride.Input;

namespace Elrizo.Legends.View.TV{
	public class GameControllerBaseInput : BaseInput {
		// settings
		public static string MOUSE_SPEED = "mouseSpeed";
		public static string MOUSE_POWER = "mousePower";
		public static string VCONT_SPEED = "virtualControllerSpeed";
		public static string VCONT_POWER = "virtualControllerPower";
		public static string JOY_SPEED = "joystickSpeed";
		public static string JOY_POWER = "joystickPower";
		public static string JOY_DEAD = "joystickDeadZone";

		private float virtualControllerSpeed;
		private float virtualControllerPower;

		private float mouseSpeed;
		private float mousePower;

		private float joystickDeadZone;
		private float joystickSpeed;
		private float joystickPower;

		/// <summary>
		/// Each array holds {min, max, default} at indexes 0, 1 and 2. Sanitize, GetMinSetting,
		/// GetMaxSetting, the Reset methods and SaveSettings all index it that way.
		/// </summary>
		private Dictionary<string, float[]> defaultSettings;

		private bool isPointerEnabled = false;
		private bool mouseModeOn = true;
		/// <summary>
		/// This is the number of seconds of unscaled time with nothing selected before a navigation
		/// push may restore lastValidSel.
		/// </summary>
		private float noSelWaitInterval = 1f;
		private string m_HorizontalAxis = "Horizontal";
		private string m_VerticalAxis = "Vertical";

		/// <summary>
		/// The virtual pointer's position in screen pixels. Update keeps it inside 0..Screen.width
		/// and 0..Screen.height while the pointer is on, and it is re-centred whenever
		/// PointerEnabled is set to false.
		/// </summary>
		private Vector2 virtualMousePos;
		private bool absDpad = false;
		private bool virtualControllerActive = false;
		private bool virtualControllerMoved = false;

		private bool zoomPointerEnabled = false;

		private Image pointerUp;
		private Image pointerDown;
		private Image pointerZoom;

		/// <summary>
		/// The cursor's children must be ordered as the up image, then the down image, then the
		/// zoom image, because Awake fetches them by child index 0, 1 and 2.
		/// </summary>
		public GameObject cursor;
		public BaseInputModule moduleToOverride;

        private GameObject lastSel;
        private GameObject lastValidSel;
        public GameObject fallbackSelectedObject;
        private float lastSelTime;

		private bool showMouseCursor;
		public bool isTransitionScene = false;

		// Auto-hide mouse cursor
		private const bool autoHideMouseCusor = false;
		private float mouseCursorTimeRemaining;
		private float mouseCursorTime = 10f;

		public Texture2D cursorHandUp;
		public Texture2D cursorHandDown;


		/// <summary>
		/// InitSettings has to run before LoadSettings. LoadSettings first calls the Reset methods,
		/// which index defaultSettings and would throw on a null table.
		/// </summary>
		protected override void Awake() {

			pointerUp = cursor.transform.GetChild(0).GetComponent<Image> ();
			pointerDown = cursor.transform.GetChild(1).GetComponent<Image> ();
			pointerZoom = cursor.transform.GetChild(2).GetComponent<Image> ();
			cursor.SetActive (false);

			isPointerEnabled = false;
			moduleToOverride.inputOverride = this;

			isTransitionScene = false;

			InitSettings ();
			LoadSettings ();
		}

		protected override void Start () {
			base.Start();
			// Screen.width / 2 is integer division, so a width of 1921 places the pointer at x =
			// 960.
			virtualMousePos = new Vector2(Screen.width / 2, Screen.height / 2);

			showMouseCursor = true;
			AppleTVFocusModeUtils.useFocusModeNavigation = true;

		}

		void Update () {
			if (SystemInfo.deviceType == DeviceType.Console || SystemInfo.deviceType == DeviceType.Handheld) {
				UnityInputOverride.UpdateActiveJoystickMapping ();
			}

			// Reads the navigation axes through this class's own GetAxisRaw. On the frame an axis
			// button goes down, any non-zero component is snapped to ±1. For example, a quick tap
			// that reads 0.3 becomes 1 and so passes the 0.6 check further down.
			Func<Vector2> getSelectAxis = delegate () {
				Vector2 vv = Vector2.zero;
				vv.x = GetAxisRaw (m_HorizontalAxis);
				vv.y = GetAxisRaw (m_VerticalAxis);

				// 素早く左右上下を移動したときはナビ補正
				if (GetButtonDown (m_HorizontalAxis)) {
					if (vv.x < 0) {
						vv.x = -1;
					}
					if (vv.x > 0) {
						vv.x = 1;
					}
				}
				if (GetButtonDown (m_VerticalAxis)) {
					if (vv.y < 0) {
						vv.y = -1;
					}
					if (vv.y > 0) {
						vv.y = 1;
					}
				}
				return vv;
			};

			// A selection target counts as usable only if it exists, is active in the hierarchy
			// and has an interactable Selectable.
			Func<GameObject, bool> isValidGo = delegate (GameObject go) {
				return go != null 
					&& go.activeInHierarchy 
					&& go.GetComponent<Selectable> () != null
					&& go.GetComponent<Selectable> ().interactable;
			};

			// lastValidSel only changes when the new selection is usable. It therefore keeps the
			// last good target after the selection becomes null or lands on a disabled object.
			GameObject curSel = EventSystem.current.currentSelectedGameObject;
			if (curSel != lastSel) {
                lastSel = curSel;
                if (isValidGo(curSel)) {
                    lastValidSel = curSel;
                }
            }

			bool isKeyPressed = Legends.InputOverride.Input.IsAnyKeyboardKeyPressed();
			bool hasControllers = AppleTVFocusModeUtils.HasGameControllers( false );
			// controller がある、キーボードが未入力状態、ジョイスティックが入力中
			bool isJoystickInput = hasControllers && !isKeyPressed 
				&& (Mathf.Abs(Input.GetAxis( m_VerticalAxis)) > joystickDeadZone
				|| Mathf.Abs(Input.GetAxis( m_HorizontalAxis)) > joystickDeadZone
				);
			bool isControllerPadButtonDown = hasControllers && !isKeyPressed 
				&& ( Input.GetButtonDown("Submit")
				|| Input.GetButtonDown("Pause")
				|| Input.GetButtonDown("Cancel")
				);
			bool isControllerInput = isJoystickInput
				|| isControllerPadButtonDown
				;

			// A keyboard key or controller input turns focus navigation back on. Controller input
			// also hides the mouse-following cursor. Only Start sets showMouseCursor to true, so
			// once hidden it stays hidden for the rest of this component's life.
			if (	(Input.anyKeyDown && isKeyPressed) 
					|| isControllerInput) {
				AppleTVFocusModeUtils.useFocusModeNavigation = true;
			}
			if (isControllerInput) {
				showMouseCursor = false;
			}

			bool anyMouseButtonDown = Input.GetMouseButton(0) || Input.GetMouseButton(1) || Input.GetMouseButton(2);

			// While the mouse cursor is shown, the sprite follows the real mouse, and the down
			// image replaces the up image while any of the three buttons is held.
			if (showMouseCursor) {
				pointerUp.enabled = !anyMouseButtonDown;
				pointerDown.enabled = anyMouseButtonDown;
				cursor.transform.position = Input.mousePosition;
			}

			// The sprite is shown outside transition scenes when either the mouse cursor or the
			// virtual pointer is in use. The system cursor is visible only when the sprite is not,
			// and never during a transition scene.
			cursor.SetActive (!isTransitionScene && (showMouseCursor || isPointerEnabled));
			Cursor.visible = !isTransitionScene && !cursor.activeSelf;

			// lastSelTime is refreshed on every frame that has a selection, so the wait counts
			// from the last such frame. For example, if the selection is lost at t = 5.0, a push
			// at t = 5.5 is ignored, while a push of 0.8 at t = 6.2 reselects lastValidSel.
			if (isPointerEnabled == false) {
                var now = Time.unscaledTime;
                if (curSel != null) {
                    lastSelTime = now;
                }
				else if (curSel == null && isValidGo(lastValidSel) && (now - lastSelTime > noSelWaitInterval)) {
					// current select is null
					// last select is valid
					var v = getSelectAxis ();
					if (Mathf.Abs (v.x) > 0.6f || Mathf.Abs (v.y) > 0.6f) {
                        EventSystem.current.SetSelectedGameObject (lastValidSel);
						lastSelTime = now;
					}
				}
			}

			// The rest of Update drives the virtual pointer and runs only in pointer mode.
			if (isPointerEnabled == false) {
				return;
			}

			// ポインター
			if (zoomPointerEnabled) {
				pointerUp.enabled = false;
				pointerDown.enabled = false;
				pointerZoom.enabled = true;
			} else {
				// The pressed image is shown while Submit is held, matching the way GetMouseButton
				// maps Submit to button 0 in pointer mode.
				bool anyActionButtonDown = isPointerEnabled ? Input.GetButton ("Submit") : GetMouseButton (0);
				pointerUp.enabled = !anyActionButtonDown;
				pointerDown.enabled = anyActionButtonDown;
				pointerZoom.enabled = false;
			}

			// These read the wrapper directly because this class's GetAxisRaw returns 0 in pointer
			// mode.
			var scInput = Input.GetAxis (m_HorizontalAxis);
			var sciput = Input.GetAxis (m_VerticalAxis);

			// タッチパネル
			if (Input.touchCount > 0) {
				// Touching screen
				var touch = Input.touches [0];
				// In mouse mode each drag delta is scaled by frame time, speed and |delta|^power,
				// keeping its sign, so faster swipes move further. For example, with delta.x = 10,
				// dt = 0.016, speed 0.7 and power 0.8: 10 × 0.016 × 0.7 × 6.31 ≈ 0.71 px. Began,
				// Canceled and Ended frames add nothing.
				if (mouseModeOn) {
					switch (touch.phase) {
					case TouchPhase.Began:
					case TouchPhase.Canceled:
					case TouchPhase.Ended:
						// nothing
						break;
					default:
						{
							var dt = Time.unscaledDeltaTime;
							var tovec = touch.deltaPosition;
							Vector2 v = new Vector2 (
								tovec.x * dt * mouseSpeed * (float)Math.Pow (Math.Abs (tovec.x), mousePower),
								tovec.y * dt * mouseSpeed * (float)Math.Pow (Math.Abs (tovec.y), mousePower)
							);
							virtualMousePos += v;
						}
						break;
					}
				} else {
					// virtualMode
					Vector2 joy = new Vector2 (scInput, sciput);
					switch (touch.phase) {
					case TouchPhase.Began:
						virtualControllerActive = true;
						virtualControllerMoved = false;
						break;
					case TouchPhase.Ended:
					case TouchPhase.Canceled:
						virtualControllerActive = false;
						virtualControllerMoved = false;
						break;
					case TouchPhase.Moved:
						virtualControllerMoved = true;
						break;
					default:
						break;
					}

					if (virtualControllerActive && virtualControllerMoved) {
						float dt = Time.unscaledDeltaTime;
						var tdel = touch.deltaPosition;
						Vector2 v = new Vector2 (
							joy.x * dt * virtualControllerSpeed * (float)Math.Pow (Math.Abs (joy.x), virtualControllerPower),
							joy.y * dt * virtualControllerSpeed * (float)Math.Pow (Math.Abs (joy.y), virtualControllerPower)
						);
						virtualMousePos += v;
					}
				}
			} else { // ジョイスティックのみ
				// With no touch, joystick tilt beyond the dead zone moves the pointer. With the
				// defaults (speed 1500, power 1.5) and dt = 0.016, full tilt gives 1 × 0.016 ×
				// 1500 × 1 = 24 px per frame. Half tilt gives 0.5 × 0.016 × 1500 × 0.354 ≈ 4.2 px,
				// so fine control stays slow.
				float th = joystickDeadZone;
				if (Math.Abs (scInput) > th || Math.Abs (sciput) > th) {
					Vector2 joy = new Vector2 (scInput, sciput);
					float dt = Time.unscaledDeltaTime;
					Vector2 v = new Vector2 (
						joy.x * dt * joystickSpeed * (float)Math.Pow (Math.Abs (joy.x), joystickPower),
						joy.y * dt * joystickSpeed * (float)Math.Pow (Math.Abs (joy.y), joystickPower)
					);
					virtualMousePos += v;
				}
			}

			// The pointer is clamped per axis to the screen rectangle, inclusive of the width and
			// height values, before it is applied to the sprite.
			if( virtualMousePos.x < 0 ){
				virtualMousePos.x = 0;
			}
			if( virtualMousePos.x > Screen.width ){
				virtualMousePos.x = Screen.width;
			}
			if( virtualMousePos.y < 0 ){
				virtualMousePos.y = 0;
			}
			if( virtualMousePos.y > Screen.height ){
				virtualMousePos.y = Screen.height;
			}
			cursor.transform.position = virtualMousePos;
		}

		/// <summary>
		/// Switching the pointer off re-centres it. Switching it on keeps the current position.
		/// </summary>
		public bool PointerEnabled{
			get{
				return isPointerEnabled;
			}
			set{
				isPointerEnabled = value;
				if( isPointerEnabled == false ){
					virtualMousePos = new Vector2(Screen.width / 2, Screen.height / 2);
				}
			}
		}

		/// <summary>
		/// A value set here is not clamped until the next Update that runs with the pointer
		/// enabled.
		/// </summary>
		public Vector2 VirtualMousePosition{
			get{
				return virtualMousePos;
			}
			set{
				virtualMousePos = value;
			}
		}
		public bool ZoomPointerEnabled{
			get{
				return zoomPointerEnabled;
			}
			set{
				zoomPointerEnabled = value;
			}
		}

		public bool MouseModeEnabled{
			get{
				return mouseModeOn;
			}
			set{
				mouseModeOn = value;
			}
		}

		/// <summary>
		/// The setters clamp through Sanitize and change only the live value. Nothing is stored
		/// until SaveSettings is called.
		/// </summary>
		public float MouseSpeed{
			get{ 
				return mouseSpeed;
			}
			set{ 
				mouseSpeed = Sanitize (MOUSE_SPEED, value);
				Debug.Log( string.Format( "mouseSpeed:{0}", mouseSpeed));
			}
		}

		public float MousePower{
			get{ 
				return mousePower;
			}
			set{ 
				mousePower = Sanitize(MOUSE_POWER, value);
				Debug.Log( string.Format( "mousePower:{0}", mousePower));
			}
		}

		public float ControllerSpeed{
			get{ 
				return virtualControllerSpeed;
			}
			set{ 
				virtualControllerSpeed = Sanitize (VCONT_SPEED, value);
				Debug.Log( string.Format( "virtualControllerSpeed:{0}", virtualControllerSpeed));
			}
		}

		public float ControllerPower{
			get{ 
				return virtualControllerPower;
			}
			set{ 
				virtualControllerPower = Sanitize(VCONT_POWER, value);
				Debug.Log( string.Format( "virtualControllerPower:{0}", virtualControllerPower));
			}
		}

		public float JoystickDeadZone{
			get{ 
				return joystickDeadZone;
			}
			set{ 
				joystickDeadZone = Sanitize (JOY_DEAD, value);
			}
		}

		public float JoystickSpeed{
			get{ 
				return joystickSpeed;
			}
			set{ 
				joystickSpeed = Sanitize (JOY_SPEED, value);
			}
		}

		public float JoystickPower{
			get{ 
				return joystickPower;
			}
			set{ 
				joystickPower = Sanitize (JOY_POWER, value);
			}
		}
			
		/// <summary>
		/// Clamps to the table's [min, max] for the key. An unknown key, or a call before
		/// InitSettings, returns the value unchanged. For example, MOUSE_SPEED 7 becomes 5 and
		/// MOUSE_SPEED 0.05 becomes 0.1.
		/// </summary>
		public float Sanitize( string key, float value ){
			float ret = value;
			if (defaultSettings != null && defaultSettings.ContainsKey (key)) {
				float[] vs = defaultSettings [key];
				ret = Mathf.Clamp (value, vs [0], vs [1]);
			}
			return ret;
		}

		/// <summary>
		/// Unlike Sanitize, these index the table directly, so an unknown key throws
		/// KeyNotFoundException.
		/// </summary>
		public float GetMinSetting( string key ){
			return defaultSettings [key] [0];
		}
		public float GetMaxSetting( string key ){
			return defaultSettings [key] [1];
		}

		/// <summary>
		/// Rebuilding the table does not change the current setting values. Only the Reset methods
		/// and LoadSettings apply the defaults.
		/// </summary>
		public void InitSettings(){
			defaultSettings = new Dictionary<string, float[]> {
				{ VCONT_SPEED, new float[] { 100f, 3000f, 800f } },
				{ VCONT_POWER, new float[] { 0.1f, 4f, 1f } },
				{ MOUSE_SPEED, new float[] { 0.1f, 5f, 0.7f } },
				{ MOUSE_POWER, new float[] { 0.1f, 4f, 0.8f } },
				{ JOY_SPEED, new float[] { 100f, 3000f, 1500f } },
				{ JOY_POWER, new float[] { 0.1f, 4f, 1.5f } },
				{ JOY_DEAD, new float[] { 0f, 0.4f, 0.05f } }
			};
		}

		/// <summary>
		/// The fields are reset to their defaults first, because each field is then passed to
		/// UserSettings.Get as the fallback for its key. Every loaded value is clamped, so an
		/// out-of-range stored value is pulled back into range.
		/// </summary>
		public void LoadSettings(){
			ResetMouseSettings ();
			ResetJoystickSettings ();
			Func<string, float, float> getSanitized = delegate( string key, float defV ){ 
				return Sanitize (key, UserSettings.Get (key, defV));
			};

			// controller
			virtualControllerSpeed = getSanitized (VCONT_SPEED, virtualControllerSpeed);
			virtualControllerPower = getSanitized (VCONT_POWER, virtualControllerPower);
			// mouse
			mouseSpeed = getSanitized (MOUSE_SPEED, mouseSpeed);
			mousePower = getSanitized (MOUSE_POWER, mousePower);
			// joystick
			joystickDeadZone = getSanitized (JOY_DEAD, joystickDeadZone);
			joystickSpeed = getSanitized (JOY_SPEED, joystickSpeed);
			joystickPower = getSanitized (JOY_POWER, joystickPower);
		}

		/// <summary>
		/// Each value is clamped and then compared exactly with the table default. A differing
		/// value is stored, and an equal one has its key deleted. For example, mouseSpeed 0.7
		/// deletes the key, while 1.2 stores it.
		/// </summary>
		public void SaveSettings(){
			Action<string, float> setter = delegate( string key, float v ){
				float vV = Sanitize(key, v);
				float dV = defaultSettings[key] [2];
				if (vV != dV) {
					UserSettings.Set (key, vV);
				} else {
					UserSettings.Del (key);
				}
			};
			setter (VCONT_SPEED, virtualControllerSpeed);
			setter (VCONT_POWER, virtualControllerPower);
			setter (MOUSE_SPEED, mouseSpeed);
			setter (MOUSE_POWER, mousePower);
			setter (JOY_DEAD, joystickDeadZone);
			setter (JOY_SPEED, joystickSpeed);
			setter (JOY_POWER, joystickPower);
		}

		/// <summary>
		/// This also resets the virtual-controller speed and power, since both touch modes belong
		/// to this group.
		/// </summary>
		public void ResetMouseSettings(){
			virtualControllerSpeed = defaultSettings [VCONT_SPEED] [2];
			virtualControllerPower = defaultSettings [VCONT_POWER] [2];
			mouseSpeed = defaultSettings [MOUSE_SPEED] [2];
			mousePower = defaultSettings [MOUSE_POWER] [2];
		}

		public void ResetJoystickSettings(){
			joystickDeadZone = defaultSettings [JOY_DEAD] [2];
			joystickSpeed = defaultSettings [JOY_SPEED] [2];
			joystickPower = defaultSettings [JOY_POWER] [2];
		}

		/// <summary>
		/// In pointer mode, button 0 reports Submit's edge and every other button reports false.
		/// Otherwise the query passes straight to the mouse. GetMouseButtonUp and GetMouseButton
		/// below follow the same mapping.
		/// </summary>
		public override bool GetMouseButtonDown (int button) {
			bool b = false;
			if( isPointerEnabled ){
				if (button == 0) {
					b = Input.GetButtonDown ("Submit");
				} else {
					b = false;
				}
			} else {
				b = Input.GetMouseButtonDown (button);
			}
			return b;
		}

		public override bool GetMouseButtonUp(int button) {
			bool b = false;
			if( isPointerEnabled ){
				if (button == 0) {
					b = Input.GetButtonUp ("Submit");
				} else {
					b = false;
				}
			} else {
				b = Input.GetMouseButtonUp (button);
			}
			return b;
		}

		public override bool GetMouseButton( int button ){
			bool b = false;
			if (isPointerEnabled) {
				if (button == 0) {
					b = Input.GetButton ("Submit");
				} else {
					b = false;
				}
			} else {
				b = Input.GetMouseButton (button);
			}
			return b;
		}

		public override UnityEngine.Touch GetTouch (int index) {
			return Input.GetTouch(index);
		}
			
		/// <summary>
		/// In pointer mode the axes read 0 and GetButtonDown reads false, so navigation built from
		/// these queries sees no movement while the joystick drives the virtual pointer.
		/// </summary>
		public override float GetAxisRaw(string axisName) {
			if (isPointerEnabled) {
				return 0;
			} else {
				return Input.GetAxisRaw (axisName);
			}
		}

		public override bool GetButtonDown(string buttonName) {
			if (isPointerEnabled) {
				return false;
			} else {
				return Input.GetButtonDown (buttonName);
			}
		}

		/// <summary>
		/// In pointer mode the module is told a mouse is present, at virtualMousePos, and that
		/// there are no touches, so the virtual pointer is handled as mouse input. Scroll always
		/// passes through.
		/// </summary>
		public override bool mousePresent {
			get {
				if( isPointerEnabled ){
					return true;
				}else{
					return Input.mousePresent;
				}
			}
		}

		public override Vector2 mousePosition {
			get {
				if( isPointerEnabled ){
					return virtualMousePos;
				}else{
					return Input.mousePosition;
				}
			}
		}

		public override Vector2 mouseScrollDelta {
			get {
				return Input.mouseScrollDelta;
			}
		}
			
		public override bool touchSupported {
			get {
				if( isPointerEnabled ){
					return false;
				}else{
					return Input.touchSupported;
				}
			}
		}

		public override int touchCount {
			get {
				if (isPointerEnabled) {
					return 0;
				} else{
					return Input.touchCount;
				}
			}
		}

		/// <summary>
		/// Because of the Conditional attributes, calls to these three loggers are removed unless
		/// the matching symbol is defined.
		/// </summary>
		[Conditional("_LOG_UPDATE")]
		void _LogUpdate(string value) {
			Debug.Log (value);
		}			
		[Conditional("_LOG_GETS")]
		void _LogGets(string value) {
			Debug.Log(value);
		}

		[Conditional("_LOG_INFOS")]
		void _LogInfos(string value) {
			Debug.Log (value);
		}			

		/// <summary>
		/// While any key is held, logs each button from 0 to 19 pressed this frame on joysticks 1
		/// and 2, with the joystick's name or "?" when fewer joysticks are connected.
		/// </summary>
		void _LogControllerButton () {
			if(Input.anyKey) {
				var jst = Input.GetJoystickNames();
				string joy1 = ((jst.Length >= 1)? jst[0]: "?");
				string joy2 = ((jst.Length >= 2)? jst[1]: "?");
				if (Input.GetKeyDown(KeyCode.Joystick1Button0))
				{
					Debug.Log("JOYSTICK " + joy1 + " BUTTON 0");
				}
				if (Input.GetKeyDown(KeyCode.Joystick1Button1))
				{
					Debug.Log("JOYSTICK " + joy1 + " BUTTON 1");
				}
				if (Input.GetKeyDown(KeyCode.Joystick1Button2))
				{
					Debug.Log("JOYSTICK " + joy1 + " BUTTON 2");
				}
				if (Input.GetKeyDown(KeyCode.Joystick1Button3))
				{
					Debug.Log("JOYSTICK " + joy1 + " BUTTON 3");
				}
				if (Input.GetKeyDown(KeyCode.Joystick1Button4))
				{
					Debug.Log("JOYSTICK " + joy1 + " BUTTON 4");
				}
				if (Input.GetKeyDown(KeyCode.Joystick1Button5))
				{
					Debug.Log("JOYSTICK " + joy1 + " BUTTON 5");
				}
				if (Input.GetKeyDown(KeyCode.Joystick1Button6))
				{
					Debug.Log("JOYSTICK " + joy1 + " BUTTON 6");
				}
				if (Input.GetKeyDown(KeyCode.Joystick1Button7))
				{
					Debug.Log("JOYSTICK " + joy1 + " BUTTON 7");
				}
				if (Input.GetKeyDown(KeyCode.Joystick1Button8))
				{
					Debug.Log("JOYSTICK " + joy1 + " BUTTON 8");
				}
				if (Input.GetKeyDown(KeyCode.Joystick1Button9))
				{
					Debug.Log("JOYSTICK " + joy1 + " BUTTON 9");
				}
				if (Input.GetKeyDown(KeyCode.Joystick1Button10))
				{
					Debug.Log("JOYSTICK " + joy1 + " BUTTON 10");
				}
				if (Input.GetKeyDown(KeyCode.Joystick1Button11))
				{
					Debug.Log("JOYSTICK " + joy1 + " BUTTON 11");
				}
				if (Input.GetKeyDown(KeyCode.Joystick1Button12))
				{
					Debug.Log("JOYSTICK " + joy1 + " BUTTON 12");
				}
				if (Input.GetKeyDown(KeyCode.Joystick1Button13))
				{
					Debug.Log("JOYSTICK " + joy1 + " BUTTON 13");
				}
				if (Input.GetKeyDown(KeyCode.Joystick1Button14))
				{
					Debug.Log("JOYSTICK " + joy1 + " BUTTON 14");
				}
				if (Input.GetKeyDown(KeyCode.Joystick1Button15))
				{
					Debug.Log("JOYSTICK " + joy1 + " BUTTON 15");
				}
				if (Input.GetKeyDown(KeyCode.Joystick1Button16))
				{
					Debug.Log("JOYSTICK " + joy1 + " BUTTON 16");
				}
				if (Input.GetKeyDown(KeyCode.Joystick1Button17))
				{
					Debug.Log("JOYSTICK " + joy1 + " BUTTON 17");
				}
				if (Input.GetKeyDown(KeyCode.Joystick1Button18))
				{
					Debug.Log("JOYSTICK " + joy1 + " BUTTON 18");
				}
				if (Input.GetKeyDown(KeyCode.Joystick1Button19))
				{
					Debug.Log("JOYSTICK " + joy1 + " BUTTON 19");
				}
				if (Input.GetKeyDown(KeyCode.Joystick2Button0))
				{
					Debug.Log("JOYSTICK " + joy2 + " BUTTON 0");
				}
				if (Input.GetKeyDown(KeyCode.Joystick2Button1))
				{
					Debug.Log("JOYSTICK " + joy2 + " BUTTON 1");
				}
				if (Input.GetKeyDown(KeyCode.Joystick2Button2))
				{
					Debug.Log("JOYSTICK " + joy2 + " BUTTON 2");
				}
				if (Input.GetKeyDown(KeyCode.Joystick2Button3))
				{
					Debug.Log("JOYSTICK " + joy2 + " BUTTON 3");
				}
				if (Input.GetKeyDown(KeyCode.Joystick2Button4))
				{
					Debug.Log("JOYSTICK " + joy2 + " BUTTON 4");
				}
				if (Input.GetKeyDown(KeyCode.Joystick2Button5))
				{
					Debug.Log("JOYSTICK " + joy2 + " BUTTON 5");
				}
				if (Input.GetKeyDown(KeyCode.Joystick2Button6))
				{
					Debug.Log("JOYSTICK " + joy2 + " BUTTON 6");
				}
				if (Input.GetKeyDown(KeyCode.Joystick2Button7))
				{
					Debug.Log("JOYSTICK " + joy2 + " BUTTON 7");
				}
				if (Input.GetKeyDown(KeyCode.Joystick2Button8))
				{
					Debug.Log("JOYSTICK " + joy2 + " BUTTON 8");
				}
				if (Input.GetKeyDown(KeyCode.Joystick2Button9))
				{
					Debug.Log("JOYSTICK " + joy2 + " BUTTON 9");
				}
				if (Input.GetKeyDown(KeyCode.Joystick2Button10))
				{
					Debug.Log("JOYSTICK " + joy2 + " BUTTON 10");
				}
				if (Input.GetKeyDown(KeyCode.Joystick2Button11))
				{
					Debug.Log("JOYSTICK " + joy2 + " BUTTON 11");
				}
				if (Input.GetKeyDown(KeyCode.Joystick2Button12))
				{
					Debug.Log("JOYSTICK " + joy2 + " BUTTON 12");
				}
				if (Input.GetKeyDown(KeyCode.Joystick2Button13))
				{
					Debug.Log("JOYSTICK " + joy2 + " BUTTON 13");
				}
				if (Input.GetKeyDown(KeyCode.Joystick2Button14))
				{
					Debug.Log("JOYSTICK " + joy2 + " BUTTON 14");
				}
				if (Input.GetKeyDown(KeyCode.Joystick2Button15))
				{
					Debug.Log("JOYSTICK " + joy2 + " BUTTON 15");
				}
				if (Input.GetKeyDown(KeyCode.Joystick2Button16))
				{
					Debug.Log("JOYSTICK " + joy2 + " BUTTON 16");
				}
				if (Input.GetKeyDown(KeyCode.Joystick2Button17))
				{
					Debug.Log("JOYSTICK " + joy2 + " BUTTON 17");
				}
				if (Input.GetKeyDown(KeyCode.Joystick2Button18))
				{
					Debug.Log("JOYSTICK " + joy2 + " BUTTON 18");
				}
				if (Input.GetKeyDown(KeyCode.Joystick2Button19))
				{
					Debug.Log("JOYSTICK " + joy2 + " BUTTON 19");
				}
			}
		}
	}
}
