/*
 * A fluent builder that collects a dialog's title, message, button labels and callbacks, then
 * hands them to PlatformDialog in Build. Setting a negative button switches the dialog type from
 * OK to OK_Cancel.
 */
using System;

namespace fentedor.Dialog
{
    public class AlertDialog
    {
        public class Param
        {
            public string title = string.Empty;
            public string message = string.Empty;

            /// <summary>
            /// The default positive label; negative has no default, which Build reads as a
            /// single-button dialog.
            /// </summary>
            public string positive = "決定";
            public Action onPositive;

            public string negative;
            public Action onNegative;
        }

        public class AlertDialogBuilder
        {
            protected Param param = new Param ();

            public AlertDialogBuilder ()
            {
            }

            public AlertDialogBuilder Title (string title)
            {
                param.title = title;
                return this;
            }

            public AlertDialogBuilder Message (string message)
            {
                param.message = message;
                return this;
            }

            /// <summary>
            /// Keeps the current label, so a label set earlier survives this call.
            /// </summary>
            public AlertDialogBuilder Positive (Action onPositive)
            {
                return Positive (onPositive, param.positive);
            }

            public AlertDialogBuilder Positive (Action onPositive, string label)
            {
                param.positive = label;
                param.onPositive = onPositive;
                return this;
            }

            /// <summary>
            /// Keeps any earlier negative label, or falls back to the default cancel label when
            /// none was set.
            /// </summary>
            public AlertDialogBuilder Negative (Action onNegative)
            {
                return Negative (onNegative, param.negative ?? "キャンセル");
            }

            public AlertDialogBuilder Negative (Action onNegative, string label)
            {
                param.negative = label;
                param.onNegative = onNegative;
                return this;
            }

            /// <summary>
            /// Labels are passed before Show is called. A null or empty negative label selects OK
            /// and anything else selects OK_Cancel; for example, calling Negative(cb) alone gives
            /// OK_Cancel with the default cancel label.
            /// </summary>
            public void Build ()
            {
                PlatformDialog.SetButtonLabel (param.positive, param.negative);
                var type = string.IsNullOrEmpty (param.negative) ? PlatformDialog.Type.OK : PlatformDialog.Type.OK_Cancel;
                PlatformDialog.Show (param.title, param.message, type, param.onPositive, param.onNegative);
            }
        }

        public static AlertDialogBuilder Builder ()
        {
            return new AlertDialogBuilder ();
        }
    }
}
