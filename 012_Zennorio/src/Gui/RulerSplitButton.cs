using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zennorio.Gui
{
    /// <summary>
    /// A toggle button with a configurable default action and buttons for add/subtract mode.
    /// </summary>
    internal class RulerSplitButton : CheckBox
    {
        #region Images and Cursor

        private static readonly Image AddImage;
        private static readonly Image DeleteImage;
        private static readonly Image DownArrowImage;

        // statically initialize all images and cursors
        static RulerSplitButton()
        {
            Image LoadResourceStream(string streamName)
            {
                // A missing resource yields a null stream, which makes the static constructor
                // fail.
                using (var imgStream = typeof(RulerSplitButton).Assembly.GetManifestResourceStream(streamName))
                {
                    using (var img = Image.FromStream(imgStream))
                    {
                        return new Bitmap(img);
                    }
                }
            }

            AddImage = LoadResourceStream("Zennorio.Images.ruler_blue.png");
            DeleteImage = LoadResourceStream("Zennorio.Images.ruler_delete.png");
            DownArrowImage = LoadResourceStream("Zennorio.Images.split_button_right.png");
        }
        #endregion

        private readonly ContextMenuStrip contextMenu;

        public RulerSplitButton()
        {
            Appearance = Appearance.Button;
            TabStop = false;
            FlatAppearance.BorderSize = 0;
            // Alpha 0 makes the flat border fully transparent.
            FlatAppearance.BorderColor = Color.FromArgb(0, 255, 255, 255);

            // Setup main control.
            Size = new Size(46, 29);
            Padding = new Padding(16, 0, 1, 0);
            base.Text = " "; // Setting to a single space eliminates the focus rectangle about the text area.
            BackgroundImageLayout = ImageLayout.None;
            ImageAlign = ContentAlignment.MiddleRight;
            Image = DownArrowImage;

            // Setup context menu.
            contextMenu = new ContextMenuStrip
            {
                AutoSize = false,
                Size = new Size(28, 48),
            };
            var addItem = new ToolStripMenuItem(AddImage) {AutoSize = false, Size = new Size(27, 22), Margin = new Padding(0, 0, 1, 0)};
            // Choosing a mode also switches the toggle on, which can raise ModeChanged twice, once
            // for the image and once for Checked.
            addItem.Click += (s, e) => { IsAdding = true; IsToggledOn = true; };
            contextMenu.Items.Add(addItem);

            var subtractItem = new ToolStripMenuItem(DeleteImage) {AutoSize = false,Size = new Size(27, 22), Margin = new Padding(0, 0, 1, 0)};
            subtractItem.Click += (s, e) => { IsAdding = false; IsToggledOn = true; };
            contextMenu.Items.Add(subtractItem);

            // The field starts false, so setting true here passes the equality check and assigns
            // the first background image; starting with false would leave the button without one.
            IsAdding = true;
            IsToggledOn = false;
        }

        protected override void Dispose(bool disposing)
        {
            // The menu is not a child control, so the button disposes it itself.
            if (disposing) contextMenu.Dispose();
            base.Dispose(disposing);
        }

        protected override bool ShowFocusCues => false; // Esthetically unpleasing to show this.

        protected override void OnGotFocus(EventArgs e)
        {
            // Focus events can still arrive while the control is being disposed.
            if (IsDisposed) return;

            // Don't allow focus, move it to parent.
            var parent = FindForm();
            // Clearing the form's active control takes focus off this button, so it never keeps
            // focus.
            if (parent != null) parent.ActiveControl = null;
        }

        #region Clicks

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Width of the arrow strip at the right edge: with a 16-pixel arrow image and right
            // padding 1, presses within 20 pixels of the edge open the menu.
            int bottomRightCornerWidth = Image.Width + Padding.Right + 3;

            var p = e.Location;
            // Presses in the arrow strip skip the base handler, so they never toggle Checked.
            if (p.X >= ClientSize.Width - bottomRightCornerWidth)
            {
                // Right area showing arrow.
                ShowRulerSplitButtonMenu();
            }
            else
            {
                // All other areas activates check area.
                base.OnMouseDown(e);
            }
        }

        private void ShowRulerSplitButtonMenu()
        {
            // MousePosition is in screen coordinates and is converted so the menu opens at the
            // cursor.
            contextMenu.Show(this, PointToClient(MousePosition));
        }

        protected override void OnCheckedChanged(EventArgs e)
        {
            base.OnCheckedChanged(e);
            RaiseModeChanged();
        }

        protected override void OnBackgroundImageChanged(EventArgs e)
        {
            base.OnBackgroundImageChanged(e);
            RaiseModeChanged();
        }
        #endregion

        /// <summary>
        /// Raised when the mode of the split button is changed.
        /// </summary>
        public event Action ModeChanged;

        private void RaiseModeChanged() => ModeChanged?.Invoke();

        /// <summary>
        /// Gets or sets the value indicating whether this control is in toggled-on mode.
        /// </summary>
        public bool IsToggledOn
        {
            get => Checked;
            set => Checked = value;
        }

        /// <summary>
        /// Gets or sets whether the mode of this split button is add or delete.
        /// IsAdding is true for "add" mode and false for "delete" mode.
        /// </summary>
        public bool IsAdding
        {
            get => _isAdding;
            set
            {
                if (IsDisposed) return;
                // Setting the current value again leaves the image alone and raises no event.
                if (_isAdding == value) return;
                _isAdding = value;
                // The background image is the only place the mode is shown, and assigning it
                // raises ModeChanged through OnBackgroundImageChanged, so each real mode change
                // notifies listeners once.
                BackgroundImage = value ? AddImage : DeleteImage;
            }
        }

        private bool _isAdding;
    }
}
