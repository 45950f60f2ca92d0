using Develop;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    public static partial class Scenes
    {
        /// <summary>
        /// The debug menu of a development build: "DevelopMenu" whose "menuButton" opens the debug canvas under it. The
        /// title's canvas (DebugTitleCanvas) has the buttons deleteUserTokenButton, deleteUserDataButton,
        /// deleteMainAgentIdButton, deleteAllDataButton, deleteDoneTutorialButton, deleteAssetBundleButton, couponButton,
        /// preferenceButton, the toggle visibleFeatureToggle, the fields numTalkRequestsField and talkIntervalInputField
        /// with their buttons numTalkRequestsButton and talkIntervalButton, the dropdowns characterDropdown and
        /// apiAccessTypeDropDown (their captions and the fields' texts show as NAMEText) and debugClose. The stage's
        /// (DebugStageCanvas) shows the log of the scene object "DevelopLogMessage" as logText, with titleButton and
        /// debugClose.
        /// </summary>
        static void BuildDevelopMenu(bool stage)
        {
            var menu = new GameObject("DevelopMenu", typeof(DevelopMenu)).GetComponent<DevelopMenu>();
            var button = Get<Button>(menu, "_menuButton");
            button.gameObject.AddComponent<Image>();
            Label(button.transform, "menuText", "DEBUG");
            Set(menu, "_debugCanvasPrefab", stage ? DebugStageCanvasPrefab() : DebugTitleCanvasPrefab());
            if (stage)
            {
                new GameObject("DevelopLogMessage", typeof(DevelopLogMessage));
            }
        }

        static GameObject DebugTitleCanvasPrefab()
        {
            return Prefab("Develop/DebugTitleCanvas", () =>
            {
                var canvas = new GameObject("DebugTitleCanvas", typeof(Canvas), typeof(DebugTitleCanvas)).GetComponent<DebugTitleCanvas>();
                Get<Button>(canvas, "_closeButton").name = "debugClose";
                Get<Dropdown>(canvas, "_characterDropdown").captionText = Shown(canvas, "_characterDropdown");
                Get<Dropdown>(canvas, "_apiAccessTypeDropDown").captionText = Shown(canvas, "_apiAccessTypeDropDown");
                Get<InputField>(canvas, "_numTalkRequestsField").textComponent = Shown(canvas, "_numTalkRequestsField");
                Get<InputField>(canvas, "_talkIntervalInputField").textComponent = Shown(canvas, "_talkIntervalInputField");
                Set(canvas, "_couponViewPrefab", CouponViewPrefab().gameObject);
                Set(canvas, "_preferencePrefab", PreferenceViewPrefab());
                return canvas.gameObject;
            });
        }

        static GameObject DebugStageCanvasPrefab()
        {
            return Prefab("Develop/DebugStageCanvas", () =>
            {
                var canvas = new GameObject("DebugStageCanvas", typeof(Canvas), typeof(DebugStageCanvas)).GetComponent<DebugStageCanvas>();
                Get<Button>(canvas, "_closeButton").name = "debugClose";
                Get<Text>(canvas, "_logText").transform.SetParent(Get<ScrollRect>(canvas, "_scrollView").transform, false);
                return canvas.gameObject;
            });
        }

        // The label that shows a control's value, named after the control.
        static Text Shown(Component owner, string field)
        {
            var control = Get<Component>(owner, field);
            var text = new GameObject(control.name + "Text", typeof(Text)).GetComponent<Text>();
            text.transform.SetParent(control.transform, false);
            return text;
        }
    }
}
