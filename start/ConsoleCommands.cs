using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    /// <summary>
    /// The console's input: one command a line, run between frames.
    /// </summary>
    public static class ConsoleCommands
    {
        /// <summary>Runs one command line; false on quit.</summary>
        public static bool Execute(string line)
        {
            var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                return true;
            }
            string Arg(int i) => parts.Length > i ? parts[i] : "";
            float Num(int i) => float.Parse(Arg(i), CultureInfo.InvariantCulture);
            bool done = true;
            switch (parts[0])
            {
                case "quit":
                    Application.Quit();
                    return false;
                case "click":
                    done = ConsoleInput.Click(Arg(1), parts.Length > 2 ? (int)Num(2) : 1);
                    break;
                case "type":
                    done = ConsoleInput.Type(Arg(1), Arg(2));
                    break;
                case "slide":
                    done = ConsoleInput.Slide(Arg(1), Num(2));
                    break;
                case "toggle":
                    done = ConsoleInput.Toggle(Arg(1), Arg(2) == "on");
                    break;
                case "choose":
                    done = ConsoleInput.Choose(Arg(1), (int)Num(2));
                    break;
                case "tap":
                    // A finger's tap: the press that Input reports, and the tap gesture.
                    Input.Press(new Vector2(Num(1), Num(2)));
                    TouchScript.ConsoleGestures.Tap(Num(1), Num(2));
                    break;
                case "flick":
                    done = TouchScript.ConsoleGestures.Flick(Num(1), Num(2));
                    break;
                case "pinch":
                    // Two fingers on the screen's middle line whose distance grows by D pixels (D < 0 pinches in).
                    var grow = Num(1);
                    var apart = new Vector2((200f + Math.Abs(grow) + grow) / 2f, 0f);
                    var centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
                    Input.SetTouches(
                        new Touch { fingerId = 0, position = centre - apart, deltaPosition = new Vector2(-grow / 2f, 0f), phase = TouchPhase.Moved },
                        new Touch { fingerId = 1, position = centre + apart, deltaPosition = new Vector2(grow / 2f, 0f), phase = TouchPhase.Moved });
                    break;
                case "drag":
                    // One finger dragged by DX DY (world units) over the stage.
                    done = TouchScript.ConsoleGestures.Drag(Num(1), Num(2));
                    break;
                case "ok":
                case "cancel":
                    // The dialog on top answers; with none, the open keyboard's done or cancel key.
                    done = PlatformDialog.Showing != null ? PlatformDialog.Press(parts[0] == "ok") : TouchScreenKeyboard.Finish(parts[0] == "ok");
                    break;
                case "wait":
                    Engine.RunFor(Num(1));
                    break;
                case "pause":
                    // The app going to the background (on) or coming back (off): OnApplicationPause.
                    Engine.ApplicationPause(Arg(1) != "off");
                    break;
                case "send":
                    var target = GameObject.Find(Arg(1));
                    var rest = Arg(2).Split(' ', 2);
                    done = target != null;
                    if (done)
                    {
                        target.SendMessage(rest[0], rest.Length > 1 ? rest[1] : "");
                    }
                    break;
                case "screen":
                    ShowScreen();
                    break;
                default:
                    Engine.Show("console", "unknown command: " + parts[0]);
                    return true;
            }
            if (!done)
            {
                Engine.Show("console", "nothing to " + parts[0] + ": " + Arg(1));
            }
            return true;
        }

        static readonly string[] _modelParams = { "ParamAngleX", "ParamAngleY", "ParamEyeLOpen", "ParamEyeROpen", "ParamEyeBallX",
            "ParamEyeBallY", "ParamMouthOpenY", "ParamBreath" };

        /// <summary>A picture shown: its object and its asset (a sprite made from a texture goes by the texture's name).</summary>
        static void ShowPicture(Component shown, UnityEngine.Object asset, bool active)
        {
            if (asset == null || !active)
            {
                return;
            }
            if (asset is Sprite sprite && string.IsNullOrEmpty(sprite.name) && sprite.texture != null)
            {
                asset = sprite.texture;
            }
            Engine.Show("screen image", shown.gameObject.name + " " + (string.IsNullOrEmpty(asset.name) ? asset.GetType().Name : asset.name));
        }

        /// <summary>Prints what is shown now: the texts, buttons and other tap targets on active objects, the pictures, the Live2D
        /// models, the camera and the dialog on top.</summary>
        static void ShowScreen()
        {
            foreach (var text in UnityEngine.Object.FindObjectsOfType<Text>())
            {
                Engine.Show("screen " + text.gameObject.name, text.text);
            }
            foreach (var text in UnityEngine.Object.FindObjectsOfType<TMPro.TMP_Text>())
            {
                Engine.Show("screen " + text.gameObject.name, text.text);
            }
            foreach (var button in UnityEngine.Object.FindObjectsOfType<Button>())
            {
                if (button.IsActive() && button.IsInteractable())
                {
                    Engine.Show("screen button", button.gameObject.name);
                }
            }
            // List rows and other tap targets that are not buttons (click NAME N picks the Nth).
            foreach (var item in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
            {
                if (item is UnityEngine.EventSystems.IPointerClickHandler && !(item is Selectable) && item.isActiveAndEnabled)
                {
                    Engine.Show("screen item", item.gameObject.name);
                }
            }
            // Pictures: each active Image, RawImage or SpriteRenderer that shows a sprite or texture, and its asset.
            foreach (var image in UnityEngine.Object.FindObjectsOfType<Image>())
            {
                ShowPicture(image, image.sprite, image.isActiveAndEnabled);
            }
            foreach (var raw in UnityEngine.Object.FindObjectsOfType<RawImage>())
            {
                ShowPicture(raw, raw.texture, raw.isActiveAndEnabled);
            }
            foreach (var sprite in UnityEngine.Object.FindObjectsOfType<SpriteRenderer>())
            {
                ShowPicture(sprite, sprite.sprite, true);
            }
            // Each drawn Live2D model: the motion and expression playing, the values that the eyes, blink, lip sync and
            // breath move, and the parts shown.
            foreach (var model in UnityEngine.Object.FindObjectsOfType<Main.Live2D.v2.SimpleModel>())
            {
                var live2D = model.live2DModel;
                if (live2D == null || !model.isActiveAndEnabled)
                {
                    continue;
                }
                string Playing(Main.Live2D.v2.Live2DMotionQueue queue) => queue.IsFinished() ? "-" : queue.index.ToString();
                var values = _modelParams.Select(id => id + "=" + live2D.getParamFloat(id).ToString("0.00", CultureInfo.InvariantCulture));
                var parts = live2D.getModelImpl().getPartsDataList().Select(p => p.getPartsDataID().ToString()).Where(id => live2D.getPartsOpacity(id) > 0f);
                Engine.Show("screen model", model.gameObject.name + " motion " + Playing(model.motionQueue) + " expression " + Playing(model.faceQueue)
                    + " " + string.Join(" ", values) + " parts " + string.Join(",", parts));
            }
            // Where the main camera is (pinch zooms it, drag tilts it).
            if (Camera.main != null)
            {
                Engine.Show("screen camera", Camera.main.transform.position + " " + Camera.main.transform.eulerAngles);
            }
            if (PlatformDialog.Showing != null)
            {
                Engine.Show("screen dialog", PlatformDialog.Showing);
            }
        }
    }
}
