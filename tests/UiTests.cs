/*
 * Tests for Unity UI and scene helpers that build a small scene inside Engine.Build, advance it
 * with Engine.Step or Engine.Run, then assert on positions, scales, camera sizes and object state.
 * The asserted numbers are consistent with a 1280 by 720 screen, a camera half-height of 5 world
 * units and 100 pixels per unit; these are worked through in the comments that follow.
 * Engine.Touch feeds touch phases between runs, and Object.FindObjectsOfType counts spawned
 * renderers.
 */
using System.Linq;
using DG.Tweening;
using Helpers;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class UiTests
    {
        /// <summary>
        /// xUnit makes a new instance for every test, so Fresh.Start runs before each one.
        /// </summary>
        public UiTests() => Fresh.Start();

        /// <summary>
        /// The sprite rect is width times 100 pixels wide at 100 pixels per unit, so it is width
        /// units wide and 1 unit tall. A zero pivot puts its bottom-left corner at the transform
        /// position.
        /// </summary>
        static GameObject Sprite(string name, float x, float y, float width, params System.Type[] components)
        {
            var go = new GameObject(name, components);
            go.transform.position = new Vector3(x, y, 0);
            go.AddComponent<SpriteRenderer>().sprite = UnityEngine.Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, width * 100, 100), Vector2.zero, 100);
            return go;
        }

        [Fact]
        public void OpenPanelOpensOnClickWithSound()
        {
            OpenPanel open = null;
            Engine.Build(() =>
            {
                open = new GameObject("open").AddComponent<OpenPanel>();
                open.panel = new GameObject("panel");
                open.panel.SetActive(false);
                // 8000 samples at 8000 Hz make a one-second clip, so it is still playing when the
                // assertion runs right after the click.
                open.sound = AudioClip.Create("pop", 8000, 1, 8000, false);
            });
            Engine.Step();
            // The test adds neither a Button nor an AudioSource itself; it expects both to be on
            // the object after the first step.
            open.GetComponent<Button>().onClick.Invoke();
            Assert.True(open.panel.activeSelf);
            Assert.True(open.GetComponent<AudioSource>().isPlaying);
        }

        [Fact]
        public void ModalEntersAndLeavesWithItsEases()
        {
            ModalAnimation modal = null;
            int exits = 0;
            Engine.Build(() =>
            {
                modal = new GameObject("modal").AddComponent<ModalAnimation>();
                modal.transform.position = new Vector3(100, 50, 0);
                modal.enterDirection = ModalAnimation.AnimationDirection.Top;
                modal.enterDuration = 0.5f;
                modal.delay = 0.2f;
                modal.exitDirection = ModalAnimation.AnimationDirection.Left;
                modal.exitDuration = 0.5f;
                modal.exitEase = Ease.InSine;
                modal.onCompleteExit.AddListener(() => exits++);
            });
            Engine.Step();
            // Entering from Top starts the modal 720 above its resting y: 50 + 720 = 770.
            Assert.Equal(new Vector3(100, 770, 0), modal.transform.position);
            Engine.Run(0.15f);
            // At 0.15 seconds the 0.2 delay has not run out, so the modal has not moved.
            Assert.Equal(770f, modal.transform.position.y);
            Engine.Run(0.6f);
            // 0.75 seconds is past the 0.2 delay plus the 0.5 entry.
            Assert.Equal(new Vector3(100, 50, 0), modal.transform.position);

            modal.hide();
            Engine.Run(0.25f);
            // InSine at half time covers about 1 - cos(pi/4), or 0.29 of the 1280 offset, so x is
            // near -275, inside the range from -348 to -220.
            Assert.InRange(modal.transform.position.x, 100 - 1280 * 0.35f, 100 - 1280 * 0.25f);
            Engine.Run(0.3f);
            Assert.Equal(1, exits);
            Assert.False(modal.gameObject.activeSelf);
            // After the exit the modal is inactive but back at its rest position.
            Assert.Equal(new Vector3(100, 50, 0), modal.transform.position);

            modal.gameObject.SetActive(true);
            // Reactivation moves the modal back to its entry start.
            Assert.Equal(new Vector3(100, 770, 0), modal.transform.position);
        }

        [Fact]
        public void ScrollZoomCentresAndZoomsTheNearestItem()
        {
            RectTransform content = null;
            Engine.Build(() =>
            {
                Fresh.Camera();
                var scroll = new GameObject("scroll", typeof(RectTransform), typeof(ScrollRect), typeof(TouchHandler));
                scroll.transform.position = new Vector3(250, 100, 0);
                content = (RectTransform)new GameObject("content", typeof(RectTransform)).transform;
                content.parent = scroll.transform;
                for (int i = 0; i < 3; i++)
                {
                    Transform item = new GameObject("item-" + i, typeof(RectTransform)).transform;
                    item.parent = content;
                    item.localPosition = new Vector3(200 * i, 0, 0);
                }
                scroll.GetComponent<ScrollRect>().content = content;
                var zoom = scroll.AddComponent<ScrollZoom>();
                zoom.scrollType = ScrollZoom.ScrollType.X;
                zoom.zoomSize = 1.5f;
                zoom.zoomTime = 0.1f;
            });
            Engine.Run(0.2f);
            // Content at 50 puts item 1 (local x 200) at 250, the scroll's own x.
            Assert.Equal(new Vector3(50, 0, 0), content.position);
            Assert.Equal(1.5f, content.GetChild(1).localScale.x, 3);
            Assert.Equal(1f, content.GetChild(0).localScale.x, 3);

            // Items now sit at -120, 80 and 280 in world space, so item 2 is the nearest to x 250.
            content.position = new Vector3(-120, 0, 0);
            Engine.Touch(0, new Vector2(640, 360), TouchPhase.Began);
            Engine.Step();
            Engine.Touch(0, new Vector2(600, 360), TouchPhase.Moved);
            Engine.Run(0.2f);
            // While the touch is held, the content keeps its position, but the zoom already moves
            // to item 2.
            Assert.Equal(-120f, content.position.x, 3);
            Assert.Equal(1.5f, content.GetChild(2).localScale.x, 3);
            Assert.Equal(1f, content.GetChild(1).localScale.x, 3);
            Engine.Touch(0, new Vector2(600, 360), TouchPhase.Ended);
            Engine.Run(0.2f);
            // On release the content snaps so that item 2 lands on 250: -150 + 400 = 250.
            Assert.Equal(new Vector3(-150, 0, 0), content.position);
        }

        [Fact]
        public void SimpleParallaxMovesWrapsStopsAndPlays()
        {
            Parallax parallax = null;
            Engine.Build(() =>
            {
                Fresh.Camera();
                parallax = Sprite("cloud", 0, 0, 2).AddComponent<Parallax>();
                parallax.velocity = 10;
                parallax.autorestart = true;
            });
            // Half the screen width in world units: 1280 / 720 * 5 ≈ 8.89.
            float right = 1280 / 720f * 5;
            Engine.Run(0.5f);
            // Velocity 10 for 0.5 seconds moves the sprite 5 units left.
            Assert.Equal(-5f, parallax.transform.position.x, 1);
            Engine.Run(0.55f);
            // Without wrapping, another 0.55 seconds would reach -10.5. With autorestart the
            // sprite reappears just past the right edge.
            Assert.InRange(parallax.transform.position.x, right, right + 1);
            parallax.stop();
            float x = parallax.transform.position.x;
            Engine.Run(0.5f);
            Assert.Equal(x, parallax.transform.position.x);
            parallax.setVelocity(2);
            parallax.play();
            Engine.Run(0.5f);
            // Velocity 2 for 0.5 seconds moves it 1 unit from where it stopped.
            Assert.Equal(x - 1, parallax.transform.position.x, 2);

            parallax.autorestart = false;
            parallax.setVelocity(40);
            Engine.Run(1f);
            // With autorestart off, the sprite leaves the screen at speed 40 and ends in STOP
            // instead of wrapping.
            Assert.Equal(Parallax.STOP, parallax.getState());
        }

        [Fact]
        public void CompleteParallaxFillsTheScreenWithoutGaps()
        {
            Parallax parallax = null;
            Engine.Build(() =>
            {
                Fresh.Camera();
                parallax = Sprite("ground", 0, 0, 2).AddComponent<Parallax>();
                parallax.parallaxType = Parallax.ParallaxType.complete;
                parallax.parallaxOrientation = Parallax.ParallaxOrientation.Y;
                parallax.reverse = true;
                parallax.velocity = 3;
            });
            Engine.Run(4f);
            float[] ys = Object.FindObjectsOfType<SpriteRenderer>().Where(r => r.enabled).Select(r => r.transform.position.y).OrderBy(y => y).ToArray();
            // Ten units of screen height divided by 1-unit tiles, plus one spare tile, gives 11
            // enabled renderers. The source renderer is disabled, so it does not count.
            Assert.Equal(Mathf.CeilToInt(10 / 1f) + 1, ys.Length);
            Assert.False(parallax.GetComponent<SpriteRenderer>().enabled);
            // Neighbouring tiles may overlap slightly but never leave a gap wider than one tile.
            for (int i = 1; i < ys.Length; i++) Assert.InRange(ys[i] - ys[i - 1], 0.9f, 1.001f);
            // The lowest tile starts at or below the bottom edge at -5, so it covers the bottom of
            // the screen.
            Assert.InRange(ys[0], -6.5f, -5f);
        }

        [Fact]
        public void CamerasSizeFromTheScreen()
        {
            Camera pixel = null, width = null;
            ScaleWidthCamera scale = null;
            Engine.Build(() =>
            {
                pixel = new GameObject("pixel", typeof(Camera), typeof(PixelDensityCamera)).GetComponent<Camera>();
                width = new GameObject("width", typeof(Camera)).GetComponent<Camera>();
                scale = width.gameObject.AddComponent<ScaleWidthCamera>();
            });
            Engine.Step();
            // 720 pixels / 2 / 100 pixels per unit = 3.6.
            Assert.Equal(3.6f, pixel.orthographicSize, 3);
            // 1.8 matches a 640-pixel target width: 640 * 720 / 1280 = 360 pixels high, and 360 /
            // 2 / 100 = 1.8.
            Assert.Equal(1.8f, width.orthographicSize, 3);
            scale.setTargetWidth(1280, 1f);
            Engine.Run(0.5f);
            // Halfway through the one-second change, a linear move from 640 to 1280 gives 960.
            Assert.InRange(scale.targetWidth, 940, 980);
            Engine.Run(0.55f);
            // A target width of 1280 pixels gives the full 720-pixel height, 3.6 units.
            Assert.Equal(3.6f, width.orthographicSize, 3);
        }

        [Fact]
        public void SortingTakeOutSoundTransitionAndLimits()
        {
            Engine.RegisterScene(0, "Next", () => new GameObject("next"));
            GameObject box = null;
            Engine.Build(() =>
            {
                Fresh.Camera();
                box = Sprite("box", 1, 1, 2, typeof(SetSortingLayer));
                box.GetComponent<SetSortingLayer>().MySortingLayer = "Front";
                box.GetComponent<SetSortingLayer>().MySortingOrderInLayer = 4;
            });
            Engine.Step();
            // The limits are symmetric about the origin and keep the screen's aspect ratio.
            Assert.Equal(-GameData.topLimit.x, GameData.bottomLimit.x, 3);
            Assert.Equal(1280 / 720f, GameData.topLimit.x / GameData.topLimit.y, 3);
            Assert.Equal(("Front", 4), (box.GetComponent<Renderer>().sortingLayerName, box.GetComponent<Renderer>().sortingOrder));

            box.Right();
            // Right moves the sprite 2 units, its width, beyond the right limit and keeps its y.
            Assert.Equal(new Vector3(1280 / 720f * 5 + 2, 1, 0), box.transform.position);

            var sound = new GameObject("sound").AddComponent<SoundTransition>();
            sound.setSound(AudioClip.Create("door", 8000, 1, 8000, false));
            sound.playSound();
            SceneManager.LoadScene(0);
            Engine.Run(0.5f);
            // A destroyed Unity object compares as false. After 0.5 seconds the sound object still
            // exists across the scene load.
            Assert.True(sound);
            Engine.Run(0.6f);
            // Once the one-second clip has ended, the sound object has been destroyed.
            Assert.False(sound);
        }
    }
}
