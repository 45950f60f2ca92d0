using System;
using HutongGames.PlayMaker;
using Main;
using Main.DataSource;
using Main.PlayMaker;
using TouchScript.Gestures;
using TouchScript.Gestures.TransformGestures;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Start
{
    public static partial class Scenes
    {
        /// <summary>
        /// StageScene: "StageScene" with StageScene and the stage state machine (the graph the actions imply), its views
        /// TalkView (active, with its gestures) and TalkLogView (inactive), the main camera, an EventSystem and the
        /// background container; each agent's day, night and download-holder backgrounds.
        /// </summary>
        static void BuildStage()
        {
            foreach (var agent in AgentMasterRepository.instance.FindAll())
            {
                foreach (var kind in new[] { "DayTime", "NightTime", "imageHolder" })
                {
                    Prefab("Image/Background/" + agent.id + "/" + kind, () =>
                    {
                        var background = new GameObject(kind, typeof(SpriteRenderer));
                        background.GetComponent<SpriteRenderer>().sprite = new Sprite { name = agent.id + "_" + kind };
                        return background;
                    });
                }
            }
            // The camera starts at the far end of the zoom; TalkView frames the character's face from there.
            MainCamera(-4f);
            new GameObject("EventSystem", typeof(EventSystem));
            var root = new GameObject("StageScene", typeof(StageScene), typeof(PlayMakerFSM));
            BuildDevelopMenu(true);

            var talkView = new GameObject("TalkView", typeof(TalkView), typeof(TapGesture), typeof(FlickGesture), typeof(TransformGesture));
            talkView.transform.SetParent(root.transform, false);
            var talk = talkView.GetComponent<TalkView>();
            // The background container is a scene object of its own: it stays when the log view replaces the talk view.
            Get<Transform>(talk, "_backgroundContainer").SetParent(null, false);
            Set(talk, "_inputBoxPrefab", InputBoxPrefab("Stage/TalkInputBox"));
            Set(talk, "_talkLogBoxPrefab", StageLogBoxPrefab("Stage/TalkLogBox", 0.1f, 0.35f));
            Set(talk, "_talkLogHeaderPrefab", Box<UITalkLogHeader>("Stage/Header", 0f, 0.9f, 1f, 1f, HeaderParts).gameObject);
            Set(talk, "_talkLogModeButtonPrefab", ModeButtonPrefab("talkLogButton"));
            Set(talk, "_tuneBoxPrefab", TuneBoxPrefab());
            Set(talk, "_bgCoverPrefab", Box<UITalkBgCover>("Stage/BgCover", 0f, 0f, 1f, 1f).gameObject);
            Set(talk, "_stickerBoxPrefab", StickerBoxPrefab());
            Set(talk, "_levelHeartPrefab", LevelHeartPrefab());
            Set(talk, "_loadingIndicatorPrefab", LoadingPrefab());
            Set(talk, "_quizCoverPrefab", QuizCoverPrefab());

            var talkLogView = new GameObject("TalkLogView", typeof(TalkLogView));
            talkLogView.transform.SetParent(root.transform, false);
            talkLogView.SetActive(false);
            var log = talkLogView.GetComponent<TalkLogView>();
            Set(log, "_inputBoxPrefab", InputBoxPrefab("Stage/TalkLogInputBox"));
            Set(log, "_talkLogBoxPrefab", StageLogBoxPrefab("Stage/HistoryBox", 0.1f, 0.8f));
            Set(log, "_talkLogHeaderPrefab", Box<UITalkLogHeader>("Stage/Header", 0f, 0.9f, 1f, 1f, HeaderParts).gameObject);
            Set(log, "_talkModeButtonPrefab", ModeButtonPrefab("talkButton"));
            Set(log, "_loadingIndicatorPrefab", LoadingPrefab());
            Set(log, "_tuneBoxPrefab", TuneBoxPrefab());
            Set(log, "_stickerBoxPrefab", StickerBoxPrefab());
            Set(log, "_levelHeartSmallPrefab", LevelHeartSmallPrefab());
            Set(log, "_quizCoverPrefab", QuizCoverPrefab());
            Set(log, "_debugHeartPrefab", Box<Develop.DebugHeartValue>("Stage/DebugHeart", 0.8f, 0.8f, 1f, 0.9f).gameObject);

            BuildStageFsm(root.GetComponent<PlayMakerFSM>(), talkView, talkLogView);
        }

        // Init checks the login (logging in when a new process starts here); Talk and TalkLog show one view each and
        // hand it the FSM; the overlays are created on their events and return where they came from on CLOSE.
        static void BuildStageFsm(PlayMakerFSM fsm, GameObject talkView, GameObject talkLogView)
        {
            var v = fsm.Fsm.Variables;
            FsmGameObject talk = v.AddGameObject("talkView"), log = v.AddGameObject("talkLogView"), current = v.AddGameObject("currentView"),
                coupon = v.AddGameObject("coupon"), preference = v.AddGameObject("preference"), tips = v.AddGameObject("tips");
            talk.Value = talkView;
            log.Value = talkLogView;

            fsm.AddState("Init", new CheckLoginStateAction()).On("FINISHED", "Talk").On("LOGIN", "Login");
            fsm.AddState("Login", new LoginStateAction { errorEvent = FsmEvent.GetFsmEvent("RETRY") }).On("FINISHED", "Talk").On("RETRY", "Login");
            ViewState(fsm, "Talk", current, talk)
                .On("TALK_LOG", "TalkLog").On("COUPON", "CouponFromTalk").On("PREFERENCE", "PreferenceFromTalk").On("TUTORIAL", "Tutorial");
            ViewState(fsm, "TalkLog", current, log).On("TALK", "Talk").On("COUPON", "CouponFromTalkLog").On("PREFERENCE", "PreferenceFromTalkLog");
            foreach (var from in new[] { "Talk", "TalkLog" })
            {
                OverlayState(fsm, "CouponFrom" + from, CouponViewPrefab().gameObject, coupon).On("CLOSE", from);
                OverlayState(fsm, "PreferenceFrom" + from, PreferenceViewPrefab().gameObject, preference).On("CLOSE", from);
            }
            OverlayState(fsm, "Tutorial", TalkTutorialTipsPrefab(), tips).On("CLOSE", "Talk");
        }

        static FsmState ViewState(PlayMakerFSM fsm, string name, FsmGameObject current, FsmGameObject view)
        {
            return fsm.AddState(name, new ReplaceViewStateAction { currentViewGameObject = current, replaceViewGameObject = view },
                new SetPlayMakerStateAction(), new CallEnterAndExitStateAction());
        }

        static FsmState OverlayState(PlayMakerFSM fsm, string name, GameObject prefab, FsmGameObject store)
        {
            return fsm.AddState(name, new CreateObjectIfNotExistStateAction { prefab = prefab, storeGameObject = store },
                new CloseEventStateAction { target = store, closeEvent = FsmEvent.GetFsmEvent("CLOSE") });
        }

        //--------------------------------------------------------------
        // templates of the stage (what the prefabs held)
        //--------------------------------------------------------------

        /// <summary>The talk tips over the stage: its component starts disabled, so taps count once the fade-in ends;
        /// the full-screen background button's image is "tipsBackground".</summary>
        public static GameObject TalkTutorialTipsPrefab()
        {
            return Prefab("Stage/TalkTutorialTipsView", () =>
            {
                var view = new GameObject("TalkTutorialTipsView", typeof(TalkTutorialTipsView));
                view.GetComponent<TalkTutorialTipsView>().enabled = false;
                var button = new GameObject("backgroundImageButton", typeof(RectTransform), typeof(Image), typeof(Button));
                Dock(button, 0f, 0f, 1f, 1f);
                Child(button, "tipsBackground", typeof(Image));
                Set(view.GetComponent<TalkTutorialTipsView>(), "_backgroundImageButtonPrefab", button);
                Set(view.GetComponent<TalkTutorialTipsView>(), "_talkTutorialTipsPrefab", new GameObject("talkTips", typeof(RectTransform), typeof(Image)));
                return view;
            });
        }

        // The input box at the bottom.
        static GameObject InputBoxPrefab(string path)
        {
            return Box<UITalkInputBox>(path, 0f, 0f, 1f, 0.1f).gameObject;
        }

        // A mode button whose label child carries the name to click.
        static Button ModeButtonPrefab(string label)
        {
            return Prefab("Stage/" + label, () =>
            {
                var button = new GameObject(label + "Mode", typeof(RectTransform), typeof(Image), typeof(Button));
                Child(button, label, typeof(Text));
                return button;
            }).GetComponent<Button>();
        }

        // A log box whose rows show the agent's lines as "agentMessage" and the user's as "userMessage".
        static GameObject StageLogBoxPrefab(string path, float y0, float y1)
        {
            return Box<UITalkLogBox>(path, 0f, y0, 1f, y1, box =>
            {
                Get<ScrollRect>(box, "_scrollRect").gameObject.AddComponent<Image>();
                Set(box, "_agentItemPrefab", LogItem("agentMessage"));
                Set(box, "_userItemPrefab", LogItem("userMessage"));
                Set(box, "_tuneItemPrefab", new GameObject("tuneItem", typeof(RectTransform), typeof(UITalkLogListItemTune)));
            }).gameObject;
        }

        static GameObject LogItem(string message)
        {
            var item = new GameObject(message + "Item", typeof(RectTransform), typeof(UITalkLogListItem));
            Get<Text>(item.GetComponent<UITalkLogListItem>(), "_messageText").name = message;
            return item;
        }

        static void HeaderParts(UITalkLogHeader header)
        {
            Get<Text>(Get<UIBadge>(header, "_couponBadgePrefab"), "_numberText").name = "couponBadge";
        }

        //--------------------------------------------------------------
        // helpers
        //--------------------------------------------------------------

        /// <summary>The template registered at path: T on a RectTransform docked between anchors (fractions of its
        /// parent), finished by finish.</summary>
        static T Box<T>(string path, float x0, float y0, float x1, float y1, Action<T> finish = null) where T : Component
        {
            return Prefab(path, () =>
            {
                var box = new GameObject(path.Substring(path.LastIndexOf('/') + 1), typeof(RectTransform), typeof(T));
                Dock(box, x0, y0, x1, y1);
                finish?.Invoke(box.GetComponent<T>());
                return box;
            }).GetComponent<T>();
        }

        static void Dock(GameObject go, float x0, float y0, float x1, float y1)
        {
            var rt = (RectTransform)go.transform;
            rt.anchorMin = new Vector2(x0, y0);
            rt.anchorMax = new Vector2(x1, y1);
            rt.sizeDelta = Vector2.zero;
        }

        static GameObject Child(GameObject parent, string name, params Type[] components)
        {
            var child = new GameObject(name, components);
            child.transform.SetParent(parent.transform, false);
            return child;
        }
    }
}
