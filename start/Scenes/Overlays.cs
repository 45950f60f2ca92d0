using Main;
using Main.DataSource;
using TouchScript.Gestures;
using TouchScript.Gestures.TransformGestures;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    public static partial class Scenes
    {
        /// <summary>
        /// The overlays that the title and the stage open (what their prefabs held): the coupon list with its detail
        /// and QR reader, the preferences with the sound and web boxes, and the agent select with its detail. Buttons
        /// are named for the console ("click NAME [N]", N for the Nth row): coupon list couponTop/howTo/infoClose and
        /// rows couponItem, coupon detail couponList/qrButton/useButton, QR reader qrClose; preferences preferenceBack
        /// and rows preferenceItem (in Data/Preference/Preference.json's order), soundBack with the sliders
        /// bgmSlider/voiceSlider, webBack; agent rows agentItem, detail backButton/okButton/speechButton/toggleButton/
        /// contentImageAsButton. The safe-area hook is set from Screen.safeArea here.
        /// </summary>
        static void RegisterOverlays()
        {
            ScreenSafeArea.Install();
            Engine.RegisterPrefab("UI/CouponView", MakeCouponView);
            Engine.RegisterPrefab("UI/PreferenceView", MakePreferenceView);
            Engine.RegisterPrefab("Title/AgentSelectView", MakeAgentSelectView);
        }

        public static PreferenceView PreferenceViewPrefab() { return Resources.Load<GameObject>("UI/PreferenceView").GetComponent<PreferenceView>(); }

        static GameObject MakeCouponView()
        {
            var list = new GameObject("couponListBox", typeof(UICouponListBox)).GetComponent<UICouponListBox>();
            Set(list, "_headerPrefab", Header("couponTop", "howTo"));
            Set(list, "_itemPrefab", new GameObject("couponItem", typeof(UICouponListItem)));
            var empty = Get<Text>(list, "_alertText");
            empty.text = "ご利用いただけるクーポンはありません";
            empty.gameObject.SetActive(false);
            var info = Get<UICouponInfoBox>(list, "_infoBoxPrefab");
            Set(info, "_headerPrefab", Header());
            Get<Button>(info, "_footerButton").gameObject.name = "infoClose";
            Label(info.transform, "infoText", "お店でQRコードを読み取ると使えるようになります。使うときは店内スタッフに画面を提示してください。");

            var detail = new GameObject("couponDetail", typeof(CouponDetailView)).GetComponent<CouponDetailView>();
            var box = Get<UICouponDetailBox>(detail, "_detailBoxPrefab");
            Set(box, "_headerPrefab", Header("couponList"));
            Get<Text>(box, "_alertText").gameObject.SetActive(false);
            Get<Text>(box, "_termsTitleText").text = "利用条件";
            Set(box, "_couponQRButtonPrefab", LabeledButton("qrButton", "QRコードを読み取る"));
            Set(box, "_couponUsableButtonPrefab", LabeledButton("useButton", "使用する"));
            Set(box, "_couponUsedButtonPrefab", LabeledButton("usedButton", "使用済み"));
            var qr = new GameObject("qrReader", typeof(RectTransform), typeof(UICouponQRBox)).GetComponent<UICouponQRBox>();
            new GameObject("cameraImage", typeof(RawImage)).transform.SetParent(qr.transform, false);
            Set(qr, "_closeButtonPrefab", LabeledButton("qrClose", "閉じる").gameObject);
            Set(detail, "_couponQRBoxPrefab", qr.gameObject);
            Set(detail, "_canvasPrefab", CanvasPrefab());
            Set(detail, "_loadingIndicatorPrefab", LoadingPrefab());

            var view = new GameObject("CouponView", typeof(CouponView)).GetComponent<CouponView>();
            Set(view, "_canvasPrefab", CanvasPrefab());
            Set(view, "_loadingIndicatorPrefab", LoadingPrefab());
            Set(view, "_couponBoxPrefab", list.gameObject);
            Set(view, "_detailViewPrefab", detail);
            return view.gameObject;
        }

        static GameObject MakePreferenceView()
        {
            var box = new GameObject("preferenceBox", typeof(UIPreferenceBox)).GetComponent<UIPreferenceBox>();
            Set(box, "_headerPrefab", Header("preferenceBack"));
            Set(box, "_itemPrefab", new GameObject("preferenceItem", typeof(UIPreferenceListItem)));
            var sound = new GameObject("soundBox", typeof(UIPreferenceSoundBox)).GetComponent<UIPreferenceSoundBox>();
            Set(sound, "_headerPrefab", Header("soundBack"));
            Set(sound, "_bgmHolder", Holder(sound.transform, "bgm"));
            Set(sound, "_voiceHolder", Holder(sound.transform, "voice"));
            Set(box, "_soundBoxPrefab", sound.gameObject);
            Set(box, "_webBoxPrefab", WebBox("webBack").gameObject);

            var view = new GameObject("PreferenceView", typeof(PreferenceView)).GetComponent<PreferenceView>();
            Set(view, "_canvasPrefab", CanvasPrefab());
            Set(view, "_preferenceBoxPrefab", box);
            return view.gameObject;
        }

        static GameObject MakeAgentSelectView()
        {
            var view = new GameObject("AgentSelectView", typeof(AgentSelectView)).GetComponent<AgentSelectView>();
            // The detail frames the agent so that, as on the stage, a tap at (540, 1440) touches the face and a flick at
            // (540, 1630) the top of the head.
            Set(view, "_detailCameraDistance", new Vector3(0f, 0.48f, -2.8f));
            // One slot per agent, named by its id, side by side.
            var slots = Get<Transform>(view, "_actorContainer");
            var masters = AgentMasterRepository.instance.FindAll();
            for (int i = 0; i < masters.Length; i++)
            {
                var slot = new GameObject(masters[i].id).transform;
                slot.SetParent(slots, false);
                slot.localPosition = new Vector3((i - (masters.Length - 1) / 2f) * 2.4f, 0f, 0f);
            }
            var list = new GameObject("agentSelectBox", typeof(UIAgentSelectBox)).GetComponent<UIAgentSelectBox>();
            Set(list, "_itemPrefab", new GameObject("agentItem", typeof(UIAgentSelectListItem)));
            Set(view, "_agentSelectBoxPrefab", list.gameObject);
            Set(view, "_canvasPrefab", CanvasPrefab());

            var detail = new GameObject("AgentDetailView", typeof(TapGesture), typeof(FlickGesture), typeof(TransformGesture),
                typeof(AgentDetailView)).GetComponent<AgentDetailView>();
            // The box keeps to the lower part of the screen, so taps above it reach the character.
            var box = new GameObject("agentDetailBox", typeof(RectTransform), typeof(UIAgentDetailBox)).GetComponent<UIAgentDetailBox>();
            Dock(box.gameObject, 0f, 0f, 1f, 0.3f);
            Label(Get<Button>(box, "_okButton").transform, "okText", "");
            Get<GameObject>(box, "_toggleContent").SetActive(false);
            Set(detail, "_agentDetailBoxPrefab", box);
            Set(detail, "_canvasPrefab", CanvasPrefab());
            Set(detail, "_talkLogBoxPrefab", StageLogBoxPrefab("Stage/TalkLogBox", 0.1f, 0.35f).GetComponent<UITalkLogBox>());
            Set(view, "_agentDetailViewPrefab", detail);
            return view.gameObject;
        }

        /// <summary>A web box (UIWebBox) whose header's back button is named back.</summary>
        static UIWebBox WebBox(string back)
        {
            var box = new GameObject("webBox", typeof(RectTransform), typeof(UIWebBox)).GetComponent<UIWebBox>();
            Set(box, "_headerPrefab", Header(back));
            return box;
        }

        /// <summary>A header 120 units high; its side buttons are named left and right (their labels too).</summary>
        static UIHeader Header(string left = null, string right = null)
        {
            var header = new GameObject("header", typeof(RectTransform), typeof(UIHeader)).GetComponent<UIHeader>();
            ((RectTransform)header.transform).sizeDelta = new Vector2(0f, 120f);
            Get<Text>(header, "_titleText").gameObject.name = "headerTitle";
            if (left != null)
            {
                Set(header, "_leftButtonPrefab", HeaderButton(left));
            }
            if (right != null)
            {
                Set(header, "_rightButtonPrefab", HeaderButton(right));
            }
            return header;
        }

        static UIHeaderButton HeaderButton(string name)
        {
            var button = new GameObject(name, typeof(RectTransform), typeof(Button), typeof(UIHeaderButton)).GetComponent<UIHeaderButton>();
            Get<Text>(button, "_titleText").gameObject.name = name;
            // The button is this object's own: the blank child button made for the field goes.
            Object.DestroyImmediate(Get<Button>(button, "_button").gameObject);
            Set(button, "_button", button.GetComponent<Button>());
            return button;
        }

        /// <summary>A button template with a label child of the same name.</summary>
        static Button LabeledButton(string name, string label)
        {
            var button = new GameObject(name, typeof(RectTransform), typeof(Image), typeof(Button)).GetComponent<Button>();
            Label(button.transform, name, label);
            return button;
        }

        static void Label(Transform parent, string name, string text)
        {
            var label = new GameObject(name, typeof(Text)).GetComponent<Text>();
            label.text = text;
            label.transform.SetParent(parent, false);
        }

        /// <summary>A volume slider (0..100, whole numbers) and its value label.</summary>
        static UIPreferenceSoundBox.SoundHolder Holder(Transform parent, string name)
        {
            var slider = new GameObject(name + "Slider", typeof(Slider)).GetComponent<Slider>();
            slider.transform.SetParent(parent, false);
            slider.maxValue = AudioOptionsModel.MAX_VOLUME;
            slider.wholeNumbers = true;
            var value = new GameObject(name + "Value", typeof(Text)).GetComponent<Text>();
            value.transform.SetParent(parent, false);
            return new UIPreferenceSoundBox.SoundHolder { slider = slider, valueText = value };
        }
    }
}
