/*
 * Builds the a01 character with ActorFactory and steps frames to check motions, relay motions on
 * state changes, breathing, gaze, blinking, lip sync, touch hits and the feature part against the
 * Live2D model's parameters. The constructor runs one frame so the model is set up before any test
 * reads a parameter. Tests record play order by subscribing to the motion queue's start and end
 * events and the state machine's change event. The last two tests load the Live2D test scenes and
 * read their transcript output instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Develop;
using Main;
using Main.Live2D;
using Main.Live2D.v2;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The character as the program joins it: the Actor/a01 prefab made by ActorFactory, animated by frames.</summary>
    public class Live2DTests : IDisposable
    {
        readonly TestWorld _world = new TestWorld();
        readonly Actor _actor;
        readonly SimpleModel _model;

        public Live2DTests()
        {
            _actor = (Actor)ActorFactory.Create("a01");
            _model = _actor.GetComponent<SimpleModel>();
            Engine.Frame();
        }

        public void Dispose() { _world.Dispose(); }

        /// <summary>
        /// Reads the model's current value for a parameter id.
        /// </summary>
        float Param(string id) => _model.live2DModel.getParamFloat(id);

        static AudioClip Tone(float seconds, float amplitude)
        {
            // One second gives 44100 mono samples at 44.1 kHz.
            var clip = AudioClip.Create("tone", (int)(44100 * seconds), 1, 44100, false);
            // A square wave that switches sign every 50 samples, so its magnitude stays at
            // amplitude for the whole clip.
            clip.SetData(Enumerable.Range(0, clip.samples).Select(i => i % 100 < 50 ? amplitude : -amplitude).ToArray(), 0);
            return clip;
        }

        void Talk(int motion, int expression, AudioClip voice = null)
        {
            // The line carries only motion and expression codes; the optional clip drives lip
            // sync.
            _actor.Talk(new TalkModel(new TalkLogModel { motionCode = motion, expressionCode = expression }) { audioClip = voice });
        }

        [Fact]
        public void TalkPlaysTheRelayMotionOfTheStateChangeThenTheMotionWithItsEndEvents()
        {
            var started = new List<int>();
            var ended = new List<int>();
            var states = new List<string>();
            _model.motionQueue.InvokeMotionStart += started.Add;
            _model.motionQueue.InvokeMotionEnd += ended.Add;
            _model.motionStateMachine.InvokeStateChanged += (pre, next) => states.Add(next.master.name);

            // Expression 0 then 1: the change to expression 1 moves the state machine from normal
            // to special, so relay motion 1 plays before the requested motion 2.
            Talk(0, 0);
            Talk(2, 1);
            float arm = 0;
            // Keeps the peak right-arm value over the whole run, up to 10 seconds, because the
            // raise may be over before the queue finishes.
            Assert.True(_world.Until(() => { arm = Math.Max(arm, Param("ParamArmR")); return _model.motionQueue.IsFinished(); }, 10f));

            Assert.Equal(new[] { 0, 1, 2 }, started);
            Assert.Equal(new[] { 1, 2 }, ended);
            Assert.Equal(new[] { "normal", "special" }, states);
            Assert.True(arm > 9f, "motion 2 raises the arms");
        }

        [Fact]
        public void AMotionAskedForDuringARelayEndsTheRelay()
        {
            var started = new List<int>();
            _model.motionQueue.InvokeMotionStart += started.Add;
            Talk(0, 0);
            Talk(2, 1);   // the relay: motion 1, then 2
            Talk(2, 0);   // a line of the new state (e.g. a face tap) while motion 1 plays
            Assert.True(_world.Until(() => _model.motionQueue.IsFinished(), 10f));
            Engine.RunFor(1f);
            // The third request ends the relay and motion 2 starts only once, so no second 2
            // appears even after another second.
            Assert.Equal(new[] { 0, 1, 2 }, started);
        }

        [Fact]
        public void EyesFollowTheTargetBreathGoesOnAndBlinkKeepsTheOpennessTheExpressionLeft()
        {
            var breath = new List<float>();
            // Collects more than 90 frames of the breath parameter, which must come near both 1
            // and 0 within them.
            _world.Until(() => { breath.Add(Param("ParamBreath")); return breath.Count > 90; }, 5f);
            Assert.True(breath.Max() > 0.95f && breath.Min() < 0.05f, "one breath in and out in 3 s");

            Talk(0, 1);
            Assert.True(_world.Until(() => _model.motionQueue.IsFinished() && _model.faceQueue.IsFinished(), 10f));
            ((ICharacterEyes)_model).UpdateLookAt(new Vector2(UnityEngine.Screen.width, UnityEngine.Screen.height / 2f));
            Engine.RunFor(1f);
            // Looking at the middle of the right screen edge turns head angle X to 30 and eyeball
            // X to 1.
            Assert.Equal(30f, Param("ParamAngleX"), 2);
            Assert.Equal(1f, Param("ParamEyeBallX"), 2);

            // Waits for an open eye, above 0.79, so recording starts between blinks rather than
            // mid-blink.
            Assert.True(_world.Until(() => Param("ParamEyeLOpen") > 0.79f, 10f));   // open, between blinks
            var eyes = new List<float>();
            // Stops once the eye has shut and come back up to its recorded maximum; that maximum,
            // 0.8, is the openness the expression left, and blinking returns to it.
            _world.Until(() => { eyes.Add(Param("ParamEyeLOpen")); return eyes.Min() < 0.01f && eyes.Last() == eyes.Max(); }, 10f);
            Assert.Equal(0.8f, eyes.Max(), 3);
            Assert.True(eyes.Min() < 0.01f, "the eyes shut once");
        }

        [Fact]
        public void LipSyncOpensTheMouthWithTheVoiceAndClosesAfterIt()
        {
            Talk(0, 0, Tone(1f, 0.5f));
            Engine.RunFor(0.5f);
            // Halfway through the 0.5-amplitude voice the mouth parameter is fully open at 1.
            Assert.Equal(1f, Param("ParamMouthOpenY"), 3);
            // The voice ends at 1 s; a small level then falls by a tenth a frame.
            Engine.RunFor(2.5f);
            Assert.True(Param("ParamMouthOpenY") < 0.05f);
        }

        [Fact]
        public void TouchAndFlickHitThePartsOfTheModel()
        {
            // A main camera is needed to turn screen points into model points; the MainCamera tag
            // makes it Camera.main.
            var camera = new GameObject("camera", typeof(Camera));
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0f, 0f, -3f);
            var touched = 0;
            var character = _actor.GetComponent<Live2DCharacter>();
            character.InvokeTouch += _ => touched++;
            // At distance 3 the screen's half height is 3 tan 30° in world units: y 0.42 (the face) is at pixel 1192.
            character.OnTouch(new Vector3(540f, 1192f));
            // The face hit sets layer part 2, the flick higher up sets 9, and a point near the
            // top-left corner misses the model and sets 0.
            Assert.Equal(2, TouchReactionModel.instance.LayerParts);
            character.OnFlick(new Vector3(540f, 1459f));
            Assert.Equal(9, TouchReactionModel.instance.LayerParts);
            character.OnTouch(new Vector3(50f, 1900f));
            Assert.Equal(0, TouchReactionModel.instance.LayerParts);
            // Both OnTouch calls raise InvokeTouch, including the miss, and the flick raises none.
            Assert.Equal(2, touched);
        }

        [Fact]
        public void FeaturePartFollowsTheOptionAndIsDrawnOnlyWhenShown()
        {
            // Each frame draws the model's meshes through DrawParam_Unity: two triangles a part's mesh.
            long Drawn() { var before = UnityEngine.Graphics.drawnTriangles; Engine.Frame(); return UnityEngine.Graphics.drawnTriangles - before; }
            // The part's opacity starts from the saved visibleFeature option: 1 when shown, 0 when
            // hidden.
            Assert.Equal(App.instance.option.agentOptions.visibleFeature ? 1f : 0f, _model.live2DModel.getPartsOpacity("PARTS_01_CAT_001"));
            _model.SetVisibleFeature(false);
            var hidden = Drawn();
            _model.SetVisibleFeature(true);
            Assert.Equal(1f, _model.live2DModel.getPartsOpacity("PARTS_01_CAT_001"));
            Assert.Equal(hidden + 2, Drawn());
            // The hidden model draws 20 triangles, and showing the part adds its two.
            Assert.Equal(20, hidden);
        }

        [Fact]
        public void Live2DTestStepsTheMotionsOfEveryModelOnATap()
        {
            _world.Load("Live2DTest");
            _world.Do("tap 540 960");
            // Counting split parts counts the log line "play motion : 1", which a single tap must
            // write twice.
            Assert.Equal(2, _world.Screen.Split("> play motion : 1").Length - 1);
        }

        [Fact]
        public void Live2DStateMachineTestPlaysOnByItselfAndChangesPlayers()
        {
            _world.Load("Live2DStateMachineTest");
            Assert.True(_world.Until("[text stateText] special"));
            Assert.True(_world.Until("[text motionText] 1/ -> 2/"));
            var test = UnityEngine.Object.FindObjectOfType<Live2DStateMachineTest>();
            foreach (var type in new[] { "RANDOM", "ALL" })
            {
                // Sets the private _playType field through Start.Scenes.Set, then waits for the
                // scene to log the player update and the name of the next player.
                Start.Scenes.Set(test, "_playType", Enum.Parse(typeof(Live2DStateMachineTest.PlayType), type));
                Assert.True(_world.Until("* UPDATE PLAYER : " + type));
                Assert.True(_world.Until("Next @" + (type == "ALL" ? "All" : "Random") + "Player"));
            }
        }
    }
}
