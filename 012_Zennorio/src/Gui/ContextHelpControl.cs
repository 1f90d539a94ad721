using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Zennorio.OldCommon.Translation;
using Zennorio.WinForms.Utils;

namespace Zennorio.Gui
{
    public partial class ContextHelpControl : UserControl
    {
        #region HelpMode enum
        public enum HelpMode
        {
            /// <summary>
            /// Help window shows when the help button is hovered
            /// </summary>
            ShowToolTip = 0,
            /// <summary>
            /// Clicking the help button raises the Click event
            /// </summary>
            ClickEvent = 1
        }
        #endregion

        /// <summary>
        /// One static tooltip shared by every instance, shown without delay or animation.
        /// HideToolTip's RemoveAll clears it for all of them.
        /// </summary>
        private static readonly ToolTip ToolTip =
            new ToolTip {Active = true, AutomaticDelay = 0, ShowAlways = true, UseAnimation = false, UseFading = false};

        private IEntry[] translation_entries;
        private bool should_be_visible;
        /// <summary>
        /// Non-zero while UpdateVisibility assigns Visible, so OnVisibleChanged does not call back
        /// into it.
        /// </summary>
        private int updating_visibility;
        private string help_title;
        private string help_text;
        private bool is_set;

        public ContextHelpControl()
        {
            InitializeComponent();
            TabStop = false;
            should_be_visible = true;
        }

        public HelpMode Mode
        {
            get; set;
        }

        /// <summary>
        /// The picture box has its own Help cursor, so the value is copied to it as well.
        /// </summary>
        public new Cursor Cursor
        {
            get { return base.Cursor; }
            set
            {
                base.Cursor = value;
                PictureBox.Cursor = value;
            }
        }

        /// <summary>
        /// The title of the help tooltip
        /// </summary>
        [Category("Help")]
        public string HelpTitle
        {
            get { return help_title; }
            set { help_title = value; UpdateVisibility(); }
        }

        /// <summary>
        /// Returns true if <see cref="HelpTitle"/> is not null or empty
        /// </summary>
        private bool HasHelpTitle => !string.IsNullOrEmpty(HelpTitle);

        /// <summary>
        /// The text of the help tooltip
        /// </summary>
        [Category("Help")]
        public string HelpText
        {
            get { return help_text; }
            set { help_text = value; UpdateVisibility(); }
        }

        /// <summary>
        /// Returns true if <see cref="HelpText"/> is not null or empty
        /// </summary>
        private bool HasHelpText => !string.IsNullOrEmpty(HelpText);

        /// <summary>
        /// Indicates whether the context help button should be visible at all. This
        /// serves as an additional filter to <see cref="Control.Visible"/>
        /// </summary>
        [Category("Appearance"), DefaultValue(true)]
        public bool ShouldBeVisible
        {
            get { return should_be_visible; }
            set
            {
                if (should_be_visible != value)
                {
                    should_be_visible = value;
                    UpdateVisibility();
                }
            }
        }

        /// <summary>
        /// Private so visibility is driven only by ShouldBeVisible and the help texts. Assigning
        /// only on a change avoids extra VisibleChanged events.
        /// </summary>
        public new bool Visible
        {
            get { return base.Visible; }
            private set
            {
                if (base.Visible != value)
                    base.Visible = value;
            }
        }

        /// <summary>
        /// An outside Visible change re-applies the rule, so the control stays hidden without help
        /// text.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            if (updating_visibility == 0)
                UpdateVisibility();
            base.OnVisibleChanged(e);
        }

        /// <summary>
        /// Entries are built once and cached, and a later baseKey is ignored. For example, Name
        /// "help1" gives keys "help1_Title" and "help1_Text". Each translation update sets the
        /// property, which re-runs UpdateVisibility.
        /// </summary>
        public IEnumerable<IEntry> GetTranslationEntries(string baseKey = null)
        {
            if (translation_entries == null)
            {
                if (string.IsNullOrEmpty(baseKey))
                    baseKey = Name;

                var title_entry = new NotifierEntry(baseKey + "_Title");
                title_entry.TextChanged += delegate { HelpTitle = title_entry.Text; };

                var text_entry = new NotifierEntry(baseKey + "_Text");
                text_entry.TextChanged += delegate { HelpText = text_entry.Text; };

                translation_entries = new IEntry[]
                                          {
                                              title_entry,
                                              text_entry,
                                          };
            }
            return translation_entries;
        }

        /// <summary>
        /// Visible with ShouldBeVisible set and a non-empty title or text, in either mode. In
        /// design mode nothing is changed.
        /// </summary>
        private void UpdateVisibility()
        {
            var enable = HasHelpText || HasHelpTitle;

            updating_visibility++;
            if (!DesignMode)
            {
                Visible = should_be_visible && enable;

                // Hack to bypass WinForms Designer bug, where it draws the control's
                // background because it doesn't know about the BackColor "hack" of
                // transparency.
                BackColor = System.Drawing.Color.Empty;
            }

            updating_visibility--;
        }

        private void ShowToolTip()
        {
            if (Mode != HelpMode.ShowToolTip)
                return;
            // is_set keeps repeated enter or click from re-showing the tooltip until the mouse
            // leaves. It appears 20 px right of the cursor.
            if (!is_set)
            {
                var p = PictureBox.PointToClient(Cursor.Position);
                ToolTip.ToolTipTitle = HelpTitle;
                ToolTip.Show(HelpText, PictureBox, p.X + 20, p.Y);

                is_set = true;
            }
        }

        private void HideToolTip()
        {
            if (is_set)
            {
                ToolTip.Hide(PictureBox);
                ToolTip.RemoveAll();

                is_set = false;
            }
        }

        private void PictureBox_MouseEnter(object sender, EventArgs e)
        {
            ShowToolTip();
        }

        private void PictureBox_MouseLeave(object sender, EventArgs e)
        {
            HideToolTip();
        }

        /// <summary>
        /// In ShowToolTip mode a click shows the tooltip. Otherwise it raises this control's Click.
        /// </summary>
        private void PictureBox_Click(object sender, EventArgs e)
        {
            if (Mode == HelpMode.ShowToolTip)
                ShowToolTip();
            else
                OnClick(EventArgs.Empty);
        }

        protected override void Dispose(bool disposing)
        {
            // Hidden first so the shared static tooltip is not left showing for a disposed picture
            // box.
            if (disposing)
                HideToolTip();
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
