/*
 * Places a camera at z -10 and turns world points into screen points for Engine.Touch, stepping
 * once per touch so each phase lands in its own frame. The tests cover TouchHandler events,
 * TouchEvent following one finger on its collider, TouchGameObject blocked by UI, and
 * TouchButtonExtend holding.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class TouchTests
    {
        public TouchTests()
        {
            Fresh.Start();
            Engine.Build(() => Fresh.Camera());
        }

        /// <summary>
        /// Camera.main relies on the tagged camera that the constructor builds.
        /// </summary>
        static Vector2 Screen(float x, float y) => Camera.main.WorldToScreenPoint(new Vector3(x, y, 0));

        static void Touch(int finger, float x, float y, TouchPhase phase)
        {
            Engine.Touch(finger, Screen(x, y), phase);
            Engine.Step();
        }

        /// <summary>
        /// Adds a BoxCollider2D for hits and steps once so the components start before the first
        /// touch.
        /// </summary>
        static GameObject Touchable(string name, float x, float y, params System.Type[] components)
        {
            GameObject go = null;
            Engine.Build(() =>
            {
                go = new GameObject(name, components);
                go.transform.position = new Vector3(x, y, 0);
                go.AddComponent<BoxCollider2D>();
            });
            Engine.Step();
            return go;
        }

        [Fact]
        public void TouchHandlerRaisesWorldPointsForFingerZero()
        {
            TouchHandler.Init();
            // Calling Init twice still leaves a single handler.
            TouchHandler.Init();
            Assert.Single(Object.FindObjectsOfType<TouchHandler>());
            var seen = new System.Collections.Generic.List<string>();
            TouchHandler.instance.touchBegan += (f, p) => seen.Add($"began {f} {p}");
            TouchHandler.instance.touchPressed += (f, p) => seen.Add("pressed");
            TouchHandler.instance.touchStationary += (f, p) => seen.Add("stationary");
            TouchHandler.instance.touchMoved += (f, p) => seen.Add($"moved {p}");
            TouchHandler.instance.touchEnded += (f, p) => seen.Add("ended");
            Touch(0, 1, 2, TouchPhase.Began);
            Touch(1, 3, 3, TouchPhase.Began);
            Touch(0, 1, 2, TouchPhase.Stationary);
            Touch(0, 2, 2, TouchPhase.Moved);
            Touch(0, 2, 2, TouchPhase.Ended);
            // Finger 1 is ignored while multitouch is off. Each stationary and moved event follows
            // a pressed event, and points appear as world positions in Vector2 format.
            Assert.Equal(new[] { "began 0 (1.00, 2.00)", "pressed", "stationary", "pressed", "moved (2.00, 2.00)", "ended" }, seen);

            TouchHandler.instance.multitouch = true;
            Touch(1, 3, 3, TouchPhase.Began);
            Assert.Equal("began 1 (3.00, 3.00)", seen.Last());
        }

        [Fact]
        public void TouchEventFollowsOneFingerOnItsCollider()
        {
            var touch = Touchable("key", 2, 0, typeof(TouchEvent)).GetComponent<TouchEvent>();
            var seen = new System.Collections.Generic.List<string>();
            touch.onTouchBegan.AddListener(() => seen.Add("began"));
            touch.onTouchPressed.AddListener(() => seen.Add("pressed"));
            touch.onTouchEnded.AddListener(() => seen.Add("ended"));
            touch.onTouchClick.AddListener(() => seen.Add("click"));
            // A second "key" at (-2, 0) that no touch reaches, so "twin" never appears.
            Touchable("key", -2, 0, typeof(TouchEvent)).GetComponent<TouchEvent>().onTouchBegan.AddListener(() => seen.Add("twin"));
            Touch(0, 5, 0, TouchPhase.Began);
            Touch(0, 2, 0, TouchPhase.Began);
            Touch(0, 2.2f, 0, TouchPhase.Moved);
            Touch(0, 5, 0, TouchPhase.Moved);
            Touch(0, 2, 0, TouchPhase.Began);
            Touch(0, 2, 0, TouchPhase.Ended);
            Touch(0, 2, 0, TouchPhase.Began);
            Touch(0, 5, 0, TouchPhase.Ended);
            Touch(0, 2, 0, TouchPhase.Began);
            // Expected trace: the first Began at 5 misses. Moving off the key ends the touch
            // without a click. Ending on the key gives ended then click, and ending off it gives
            // only ended.
            Assert.Equal(new[] { "began", "pressed", "ended", "began", "ended", "click", "began", "ended", "began" }, seen);
        }

        [Fact]
        public void TouchGameObjectIgnoresPressesOverTheUI()
        {
            var touch = Touchable("toy", 0, 0, typeof(TouchGameObject)).GetComponent<TouchGameObject>();
            int on = 0, off = 0;
            touch.onTouched.AddListener(() => on++);
            touch.offTouched.AddListener(() => off++);
            Touch(0, 0, 0, TouchPhase.Began);
            Touch(0, 0, 0, TouchPhase.Ended);
            Assert.Equal((1, 1), (on, off));

            Engine.Build(() =>
            {
                var image = new GameObject("banner", typeof(RectTransform), typeof(Image));
                // The banner is placed where it covers the touch point, so presses stop reaching
                // the object until throughUI is set.
                image.transform.position = new Vector3(640, 360, 0);
            });
            Touch(0, 0, 0, TouchPhase.Began);
            Touch(0, 0, 0, TouchPhase.Ended);
            Assert.Equal((1, 1), (on, off));
            touch.throughUI = true;
            Touch(0, 0, 0, TouchPhase.Began);
            Touch(0, 0, 0, TouchPhase.Ended);
            Assert.Equal((2, 2), (on, off));
        }

        [Fact]
        public void TouchButtonExtendHoldsUntilReleaseOrExit()
        {
            var button = Touchable("button", 0, 0, typeof(TouchButtonExtend)).GetComponent<TouchButtonExtend>();
            int began = 0, pressed = 0, ended = 0;
            button.onPressBegan.AddListener(() => began++);
            button.onPressed.AddListener(() => pressed++);
            button.onPressEnded.AddListener(() => ended++);
            var data = new PointerEventData(EventSystem.current);
            // Pointer callbacks are called directly. Holding 0.05 s plus a step is expected to
            // give three pressed events, with exit and up ending once. The touch sequence then
            // adds one began, two pressed and one ended.
            button.OnPointerDown(data);
            Engine.Run(0.05f);
            button.OnPointerExit(data);
            button.OnPointerUp(data);
            Engine.Step();
            Assert.Equal((1, 3, 1), (began, pressed, ended));

            Touch(0, 0, 0, TouchPhase.Began);
            Touch(0, 0, 0, TouchPhase.Stationary);
            Touch(0, 0, 0, TouchPhase.Ended);
            Assert.Equal((2, 5, 2), (began, pressed, ended));
        }
    }
}
