// Stand-in for PlatformDialog (the native alert dialog plugin): Show prints the dialog on the console screen
// as "[dialog] title / message [OK] [Cancel]" and keeps it open until Press (stand-in only; the console's
// "ok" and "cancel" commands) answers it, calling the callback of the button pressed.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class PlatformDialog
{
    public enum Type { OK, OK_Cancel }

    class Dialog
    {
        public string text;
        public Type type;
        public Action onOK, onCancel;
    }

    static string _positive = "OK", _negative = "Cancel";
    // Native dialogs stack: the newest one is on top and is answered first.
    static readonly List<Dialog> _open = new List<Dialog>();

    static PlatformDialog() { Engine.Resetting += () => _open.Clear(); }

    public static void SetButtonLabel(string positive, string negative)
    {
        _positive = string.IsNullOrEmpty(positive) ? "OK" : positive;
        _negative = string.IsNullOrEmpty(negative) ? "Cancel" : negative;
    }

    public static void Show(string title, string message, Type type, Action onOK, Action onCancel)
    {
        var buttons = "[" + _positive + "]" + (type == Type.OK_Cancel ? " [" + _negative + "]" : "");
        var dialog = new Dialog { text = title + " / " + message, type = type, onOK = onOK, onCancel = onCancel };
        _open.Add(dialog);
        Engine.Show("dialog", dialog.text + " " + buttons);
    }

    // Stand-in only: the text ("title / message") of the dialog on top, or null when none is open.
    public static string Showing { get { return _open.Count == 0 ? null : _open[_open.Count - 1].text; } }

    // Stand-in only: presses OK (ok = true) or Cancel on the dialog on top. Returns false when no dialog is
    // open, or when Cancel is pressed on a dialog that has only OK.
    public static bool Press(bool ok)
    {
        if (_open.Count == 0) return false;
        var dialog = _open[_open.Count - 1];
        if (!ok && dialog.type == Type.OK) return false;
        _open.RemoveAt(_open.Count - 1);
        var callback = ok ? dialog.onOK : dialog.onCancel;
        if (callback != null) callback();
        return true;
    }
}
