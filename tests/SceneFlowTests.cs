/*
 * Registers two scenes, then drives the scene-changing components with engine time and checks
 * which scene is loaded and when callbacks fire. Make creates a component inside Engine.Build and
 * lets the caller set its fields before the engine steps it. SetPrivate writes private fields by
 * reflection. FadeCycle holds the timing checks shared by both fade kinds.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class SceneFlowTests
    {
        public SceneFlowTests()
        {
            Fresh.Start();
            Engine.RegisterScene(0, "First", () => new GameObject("first"));
            Engine.RegisterScene(1, "Next", () => new GameObject("next"));
        }

        /// <summary>
        /// fill runs in the same build as AddComponent, so fields are set before the component's
        /// first step.
        /// </summary>
        static T Make<T>(string name, System.Action<T> fill = null) where T : Component
        {
            T component = null;
            Engine.Build(() =>
            {
                component = new GameObject(name).AddComponent<T>();
                fill?.Invoke(component);
            });
            return component;
        }

        static void SetPrivate(object target, string field, object value)
            => target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

        [Fact]
        public void IntroLoadsSceneOneAfterItsAnimation()
        {
            Engine.LoadScene(0);
            Make<Intro>("intro");
            // The intro is expected to load scene 1 between 5.8 s and 6 s, and its object is gone
            // with the old scene.
            Engine.Run(5.8f);
            Assert.Equal(0, Engine.loadedScene);
            Engine.Run(0.2f);
            Assert.Equal(1, Engine.loadedScene);
            Assert.Null(GameObject.Find("intro"));
        }

        [Fact]
        public void SceneLoaderBlinksThenLoadsItsScene()
        {
            Engine.LoadScene(0);
            Image image = Make<Image>("loading");
            Make<SceneLoader>("loader", loader => { SetPrivate(loader, "scene", 1); SetPrivate(loader, "loadingText", image); });
            // The loading image is expected to have alpha 0.5 at 0.5 s and 0.8 at 1.2 s, with the
            // load between 1.2 s and 1.55 s.
            Engine.Run(0.5f);
            Assert.Equal(0.5f, image.color.a, 1);
            Engine.Run(0.7f);
            Assert.Equal(0.8f, image.color.a, 1);
            Assert.Equal(0, Engine.loadedScene);
            Engine.Run(0.35f);
            Assert.Equal(1, Engine.loadedScene);
        }

        [Fact]
        public void LoadScreenLoadsThroughItsChangeSceneAndHides()
        {
            Engine.LoadScene(0);
            bool hidden = false;
            Engine.Build(() =>
            {
                var go = new GameObject("logo", typeof(Image), typeof(ChangeScene), typeof(LoadScreen));
                go.GetComponent<ChangeScene>().sceneName = "Next";
                go.GetComponent<LoadScreen>().onHide.AddListener(() => hidden = true);
            });
            // Hiding and loading are both expected between 0.45 s and 0.55 s.
            Engine.Run(0.45f);
            Assert.False(hidden);
            Engine.Run(0.1f);
            Assert.True(hidden);
            Assert.Equal(1, Engine.loadedScene);
        }

        [Fact]
        public void ChangeSceneOnClickWithFadeAndFromCode()
        {
            Engine.LoadScene(0);
            int before = 0;
            FadeTransition fade = null;
            Engine.Build(() =>
            {
                var prefabs = new GameObject("prefabs");
                // The fade sits under an inactive parent like a prefab; after the load the test
                // finds an active object named "fade" that is gone 1.4 s later.
                prefabs.SetActive(false);
                fade = new GameObject("fade").AddComponent<FadeTransition>();
                fade.transform.parent = prefabs.transform;
            });
            ChangeScene change = Make<ChangeScene>("play", c =>
            {
                c.sceneName = "Next";
                c.hasFadeTransition = true;
                c.fade = fade;
                c.sound = AudioClip.Create("click", 8000, 1, 8000, false);
                c.beforeChange.AddListener(() => before++);
            });
            // Two steps before the click let ChangeScene set up its Button and AudioSource.
            Engine.Step();
            Engine.Step();
            change.GetComponent<Button>().onClick.Invoke();
            Assert.True(change.GetComponent<AudioSource>().isPlaying);
            // The click plays the sound, and the load comes between 1 s and 1.3 s later with
            // beforeChange raised once.
            Engine.Run(1f);
            Assert.Equal(0, Engine.loadedScene);
            Engine.Run(0.3f);
            Assert.Equal(1, before);
            Assert.Equal(1, Engine.loadedScene);
            GameObject copy = GameObject.Find("fade");
            Assert.True(copy);
            Engine.Run(1.4f);
            Assert.False(copy);

            ChangeScene fromCode = Make<ChangeScene>("back", c => c.runOnClick = false);
            Engine.Step();
            // With runOnClick off, load by the registered name "First" loads scene 0 at once.
            fromCode.load("First");
            Assert.Equal(0, Engine.loadedScene);

            var log = new System.IO.StringWriter();
            System.IO.TextWriter console = System.Console.Out;
            // Console output is captured only around this build and then restored, so the
            // missing-fade warning can be found in the log.
            System.Console.SetOut(log);
            ChangeScene unfaded = Make<ChangeScene>("menu", c => { c.hasFadeTransition = true; c.sound = AudioClip.Create("click", 8000, 1, 8000, false); });
            Engine.Step();
            System.Console.SetOut(console);
            Assert.Contains("Add FadeTransition obj, or unselect hasFadeTransition", log.ToString());
            // The AudioSource is still added when the fade is missing.
            Assert.True(unfaded.GetComponent<AudioSource>());
        }

        /// <summary>
        /// begin starts a fade once and refuses while it runs. The cover callback fires between 1 s
        /// and 1.3 s and the completion between 1.3 s and 2.7 s. The object is inactive before and
        /// after.
        /// </summary>
        static void FadeCycle(System.Func<bool> begin, System.Action<System.Action> onFadeOut, System.Action<System.Action> onComplete, GameObject go)
        {
            int covered = 0, complete = 0;
            onFadeOut(() => covered++);
            onComplete(() => complete++);
            Engine.Step();
            Assert.False(go.activeSelf);
            Assert.True(begin());
            Assert.False(begin());
            Engine.Run(1.0f);
            Assert.Equal(0, covered);
            Engine.Run(0.3f);
            Assert.Equal(1, covered);
            Assert.Equal(0, complete);
            Engine.Run(1.4f);
            Assert.Equal(1, complete);
            Assert.False(go.activeSelf);
        }

        [Fact]
        public void FadesCoverCallBackAndEnd()
        {
            FadeLocalTransition local = Make<FadeLocalTransition>("local-fade");
            FadeCycle(local.BeginFade, c => local.onFadeOut(() => c()), c => local.onFadeComplete(() => c()), local.gameObject);
            Assert.True(local.isComplete());

            FadeTransition fade = Make<FadeTransition>("fade", f => f.isLocal = true);
            // This fade's cover callback also calls forceFadeIn so the cycle goes on to
            // completion.
            FadeCycle(fade.BeginFade, c => fade.onFadeOut(() => { c(); fade.forceFadeIn(); }), c => fade.onFadeComplete(() => c()), fade.gameObject);
        }
    }
}
