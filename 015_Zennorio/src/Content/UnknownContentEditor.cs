/*
 * Placeholder editor for content that has no dedicated editor: it shows a centered italic label
 * naming the content and its type, or a fallback message when the content is null. It is always
 * read-only, reports no pending changes and never modifies the data, so apply and discard do
 * nothing. Setting Data, through either the typed or the IEditor property, refreshes the label
 * text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.Notification;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.DataFlow;
using Zennorio.Effects;
using Zennorio.OldCommon.Module;
using Zennorio.OldCommon.Module.Base;
using Zennorio.Taxonomy2;

namespace Zennorio.Content
{
    public sealed class UnknownContentEditor : IDataEditor<Content>
    {
        private Content content;
        private Label label;


        public UnknownContentEditor()
        {
            label = new Label();
            label.Dock = DockStyle.Fill;
            label.TextAlign = ContentAlignment.MiddleCenter;
            label.Font = new Font(label.Font, FontStyle.Italic);
        }

        public Content Data
        {
            get { return content; }
            set
            {
                content = value;
                Update();
            }
        }
        public bool ReadOnly
        {
            get { return true; }
            // The read-only state cannot be changed; any attempt to set it throws
            // NotSupportedException.
            set { throw new NotSupportedException(); }
        }
        public bool ModifiesOriginalData
        {
            get { return false; }
        }

        public bool AutoApplyChanges
        {
            get { return true; }
            // Assignments are ignored, so the property always reads true.
            set {  }
        }
        public bool HasPendingChanges { get { return false; } }
        
        public void ApplyChanges() { }
        public void DiscardChanges() { }

        public Control Control { get { return label; } }


        public event EventHandler DataChanged;


        public bool IsDisposed { get; private set; }
        public event DisposingEventHandler Disposing;
        ~UnknownContentEditor()
        {
            Ensure.IsNotDisposed(this, Cex.Op(() => this));
            Dispose(false);
        }
        public void Dispose()
        {
            Ensure.IsNotDisposed(this, Cex.Op(() => this));
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Runs once: raises Disposing with the disposing flag, frees the label only on an explicit
        /// Dispose, then marks the editor disposed so later calls do nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                if (Disposing != null)
                {
                    Disposing(this, new DisposingEventArgs(disposing));
                }
                if (disposing)
                {
                    label.Dispose();
                    label = null;
                }
                IsDisposed = true;
            }
        }

        private void Update()
        {
            // For content named Oak whose type short name is Tree, the label reads No editor for
            // 'Oak' content (Tree).
            label.Text = content != null ? "No editor for '" + content.Name + "' content (" + content.Type.ShortName + ")." : "No content";
        }

        object IEditor.Data
        {
            get { return Data; }
            // A non-null value that is not Content makes the cast throw InvalidCastException.
            set { Data = value == null ? null : (Content)value; }
        }
    }
}
