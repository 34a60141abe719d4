// Stand-in for the pendant SDK's non-modal message box (DRAVEVIO.Robotics.Tps.Windows.Forms): a small panel laid over the owner's window.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
    /// <summary>Called when a GTPUMessageBox closes.</summary>
    public delegate void MessageBoxEventHandler(object sender, MessageBoxEventArgs e);

    /// <summary>Carries the button that closed a GTPUMessageBox.</summary>
    public class MessageBoxEventArgs : EventArgs
    {
        private readonly DialogResult _dialogResult;

        public MessageBoxEventArgs(DialogResult dialogResult)
        {
            _dialogResult = dialogResult;
        }

        public DialogResult DialogResult
        {
            get { return _dialogResult; }
        }
    }

    /// <summary>
    /// Shows a message without blocking: Show returns at once and the callback runs when a button
    /// closes the box.
    /// </summary>
    public static class GTPUMessageBox
    {
        private static readonly List<Box> _openBoxes = new List<Box>();

        /// <summary>The boxes shown and not yet answered, oldest first (test support).</summary>
        public static ReadOnlyCollection<Box> OpenBoxes
        {
            get { return new ReadOnlyCollection<Box>(_openBoxes.ToArray()); }
        }

        /// <summary>
        /// Lays the message over the owner's top-level control. Without an owner it goes over the
        /// newest shown dialog, else over the newest open form; with neither it stays pending in
        /// OpenBoxes. One button per MessageBoxButtons value; the callback (may be null) gets the
        /// pressed button's DialogResult.
        /// </summary>
        public static void Show(Control owner, MessageBoxEventHandler callback, string text, string caption, MessageBoxIcon icon, MessageBoxButtons buttons)
        {
            Box box = new Box(callback, text, caption, icon, buttons);
            _openBoxes.Add(box);
            Control host = FindHost(owner);
            if (host != null)
            {
                box.Location = new Point(Math.Max(0, (host.ClientSize.Width - box.Width) / 2), Math.Max(0, (host.ClientSize.Height - box.Height) / 2));
                host.Controls.Add(box);
                box.BringToFront();
            }
        }

        private static Control FindHost(Control owner)
        {
            Control host = owner;
            if (host == null)
            {
                host = GTPUMasterDialog.LastShown;
            }
            if (host == null && Application.OpenForms.Count > 0)
            {
                host = Application.OpenForms[Application.OpenForms.Count - 1];
            }
            if (host == null || host.IsDisposed)
            {
                return null;
            }
            while (host.Parent != null)
            {
                host = host.Parent;
            }
            return host;
        }

        /// <summary>
        /// One open message: Text is the message, Caption the title; Answer presses a button.
        /// </summary>
        public class Box : Panel
        {
            private readonly MessageBoxEventHandler _callback;
            private readonly string _caption;
            private readonly MessageBoxButtons _buttons;
            private readonly List<DialogResult> _results = new List<DialogResult>();
            private bool _answered;

            internal Box(MessageBoxEventHandler callback, string text, string caption, MessageBoxIcon icon, MessageBoxButtons buttons)
            {
                _callback = callback;
                _caption = caption ?? string.Empty;
                _buttons = buttons;
                Text = text ?? string.Empty;
                Size = new Size(420, 200);
                BorderStyle = BorderStyle.FixedSingle;
                BackColor = Color.White;

                Label captionLabel = new Label();
                captionLabel.Bounds = new Rectangle(0, 0, 420, 30);
                captionLabel.BackColor = Color.SteelBlue;
                captionLabel.ForeColor = Color.White;
                captionLabel.Font = TpsFont.Font12b;
                captionLabel.TextAlign = ContentAlignment.MiddleLeft;
                captionLabel.Text = _caption;
                Controls.Add(captionLabel);

                int textLeft = 10;
                Icon image = IconFor(icon);
                if (image != null)
                {
                    PictureBox picture = new PictureBox();
                    picture.Bounds = new Rectangle(10, 40, 32, 32);
                    picture.Image = image.ToBitmap();
                    Controls.Add(picture);
                    textLeft = 50;
                }

                Label textLabel = new Label();
                textLabel.Bounds = new Rectangle(textLeft, 36, 410 - textLeft, 116);
                textLabel.Font = TpsFont.Font12;
                textLabel.Text = Text;
                Controls.Add(textLabel);

                _results.AddRange(ResultsFor(buttons));
                int x = 420 - 8;
                for (int i = _results.Count - 1; i >= 0; i--)
                {
                    DialogResult result = _results[i];
                    System.Windows.Forms.Button button = new System.Windows.Forms.Button();
                    button.Text = result.ToString();
                    button.Font = TpsFont.Font12b;
                    x -= 96;
                    button.Bounds = new Rectangle(x, 156, 90, 36);
                    button.Click += delegate(object sender, EventArgs e) { Answer(result); };
                    Controls.Add(button);
                }
            }

            public string Caption
            {
                get { return _caption; }
            }

            public MessageBoxButtons Buttons
            {
                get { return _buttons; }
            }

            /// <summary>
            /// Does what the button with this result does: closes the box and calls the callback.
            /// </summary>
            public void Answer(DialogResult result)
            {
                if (!_results.Contains(result))
                {
                    throw new ArgumentException("The box has no " + result + " button.", "result");
                }
                if (_answered)
                {
                    return;
                }
                _answered = true;
                _openBoxes.Remove(this);
                if (Parent != null)
                {
                    Parent.Controls.Remove(this);
                }
                if (IsHandleCreated)
                {
                    BeginInvoke(new MethodInvoker(Dispose));
                }
                else
                {
                    Dispose();
                }
                if (_callback != null)
                {
                    _callback(this, new MessageBoxEventArgs(result));
                }
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    _openBoxes.Remove(this);
                }
                base.Dispose(disposing);
            }

            private static DialogResult[] ResultsFor(MessageBoxButtons buttons)
            {
                switch (buttons)
                {
                    case MessageBoxButtons.OKCancel:
                        return new DialogResult[] { DialogResult.OK, DialogResult.Cancel };
                    case MessageBoxButtons.YesNo:
                        return new DialogResult[] { DialogResult.Yes, DialogResult.No };
                    case MessageBoxButtons.YesNoCancel:
                        return new DialogResult[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel };
                    case MessageBoxButtons.RetryCancel:
                        return new DialogResult[] { DialogResult.Retry, DialogResult.Cancel };
                    case MessageBoxButtons.AbortRetryIgnore:
                        return new DialogResult[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore };
                    default:
                        return new DialogResult[] { DialogResult.OK };
                }
            }

            private static Icon IconFor(MessageBoxIcon icon)
            {
                switch (icon)
                {
                    case MessageBoxIcon.Error:
                        return SystemIcons.Error;
                    case MessageBoxIcon.Warning:
                        return SystemIcons.Warning;
                    case MessageBoxIcon.Information:
                        return SystemIcons.Information;
                    case MessageBoxIcon.Question:
                        return SystemIcons.Question;
                    default:
                        return null;
                }
            }
        }
    }
}
