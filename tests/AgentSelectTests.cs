/*
 * Drives the title's agent select screen through a TestWorld, which takes console-style commands
 * (click, tap, pinch, wait, ok, cancel) and keeps everything shown as one growing Screen text.
 * Each test reaches the select screen from the title, acts on it, then checks lines in Screen,
 * objects found by name, the main camera's position and the user saved in UserStore. xUnit builds
 * a new instance for each test, so each test gets its own world, and Dispose tears it down
 * afterwards.
 */
using System;
using Main;
using Main.DataSource;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class AgentSelectTests : IDisposable
    {
        readonly TestWorld _w = new TestWorld();

        public void Dispose() => _w.Dispose();

        /// <summary>
        /// Screen is only appended to, so its length taken earlier marks where new output starts;
        /// this lets an assertion see only what followed an action.
        /// </summary>
        string Since(int mark) => _w.Screen.Substring(mark);

        /// <summary>
        /// Waits for the タクト navigation line, then expects the コトハ line to be there already, and
        /// checks that an actor was built under each agent slot.
        /// </summary>
        void OpenSelect()
        {
            _w.TitleIdle();
            _w.Click("startButton");
            _w.Wait("[text navigationText] タクトを見る");
            Assert.Contains("[text navigationText] コトハを見る", _w.Screen);
            Assert.NotNull(GameObject.Find("a01").GetComponentInChildren<IActor>());
            Assert.NotNull(GameObject.Find("a02").GetComponentInChildren<IActor>());
        }

        [Fact]
        public void PickingAnAgentZoomsToItAndOpensItsDetailWithTalkTouchPinchAndBack()
        {
            OpenSelect();
            // The camera's start position is kept so the back button can be shown to return it
            // exactly.
            var camera = Camera.main.transform;
            var home = camera.position;
            _w.Do("click agentItem 2");
            _w.Wait("[text nameText] タクト");
            _w.Wait("* COMPLETE");
            Assert.Contains("GetVoiceUseCase : はじめまして。タクトです。よろしく。", _w.Screen);
            // The camera centres on a02 to three decimal places of x, and its larger z means it
            // has moved in towards the agent.
            Assert.Equal(GameObject.Find("a02").transform.position.x, camera.position.x, 3);
            Assert.True(camera.position.z > home.z);

            // The toggle opens toggleContent; clicking the content image closes it again, while
            // the toggle button stays.
            _w.Do("click toggleButton");
            _w.Do("wait 0.1");
            Assert.NotNull(GameObject.Find("toggleContent"));
            _w.Do("click contentImageAsButton");
            _w.Do("wait 0.1");
            Assert.Null(GameObject.Find("toggleContent"));
            Assert.NotNull(GameObject.Find("toggleButton"));

            // Marks are taken before each action so that a voice line or reaction from earlier in
            // the test cannot satisfy the wait.
            var mark = _w.Screen.Length;
            _w.Do("click speechButton");
            Assert.True(_w.Until(() => Since(mark).Contains("はじめまして。タクトです。") && Since(mark).Contains("* COMPLETE")));
            mark = _w.Screen.Length;
            // A tap at screen point (540, 1200) is expected to land on the shown agent and log a
            // reaction for a02.
            _w.Do("tap 540 1200");
            Assert.True(_w.Until(() => Since(mark).Contains("Reaction : a02")));
            var z = camera.position.z;
            // Pinching moves the camera further in along z.
            _w.Do("pinch 100");
            Assert.True(camera.position.z > z);

            // Back must put the camera exactly at home and bring back the cloned list items.
            _w.Do("click backButton");
            _w.Do("wait 0.5");
            Assert.Equal(home, camera.position);
            Assert.NotNull(GameObject.Find("agentItem(Clone)"));
        }

        [Fact]
        public void ASlotWithoutAnActorIsPassedOverAndAnAgentWithoutOneIsNotOpened()
        {
            // The first slot is named for no agent, so no actor is built for it and a01 has none.
            var view = Resources.Load<GameObject>("Title/AgentSelectView").GetComponent<AgentSelectView>();
            // The renaming is done on the loaded view prefab before the title opens, so the scene
            // built afterwards carries x99.
            Start.Scenes.Get<Transform>(view, "_actorContainer").Find("a01").name = "x99";
            _w.TitleIdle();
            _w.Click("startButton");
            _w.Wait("* null actor : x99");
            // Picking the agent without an actor opens nothing: after a second no コトハ name has
            // been shown.
            _w.Do("click agentItem 1");
            _w.Do("wait 1");
            Assert.DoesNotContain("[text nameText] コトハ", _w.Screen);
            _w.Do("click agentItem 2");
            _w.Wait("[text nameText] タクト");
            _w.Wait("* COMPLETE");
            // The detail of the other agent still opens and closes normally.
            _w.Do("click backButton");
            _w.Do("wait 1");
            Assert.NotNull(GameObject.Find("agentItem(Clone)"));
        }

        [Fact]
        public void OkAsksToConfirmThenPlaysTheDecidedLinesSavesTheAgentAndGoesOnToTheStage()
        {
            OpenSelect();
            _w.Do("click agentItem 1");
            _w.Wait("[text okText] コトハをポケフレにする");
            _w.Click("okButton");
            _w.Wait("[dialog] コトハでよろしいですか？ / 決定後の変更はできません。");
            // Cancelling the dialog must leave no main agent saved.
            _w.Do("cancel");
            Assert.True(string.IsNullOrEmpty(new UserStore().LoadOrCreate().mainAgentId));
            _w.Do("click okButton");
            // Confirming plays both decided lines in order, then moves to StageScene and saves a01
            // as the main agent.
            _w.Do("ok");
            _w.Wait("[text agentMessage] 選んでくれてありがとう！");
            _w.Wait("[text agentMessage] これからよろしくね！");
            _w.Wait("[scene] StageScene");
            Assert.Equal("a01", new UserStore().LoadOrCreate().mainAgentId);
        }
    }
}
