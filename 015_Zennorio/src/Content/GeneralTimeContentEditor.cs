/*
 * A read-only editor that shows a TimeContent through a Windows Forms control, using the given
 * translator and application settings. Setting Data first releases any held content, then passes
 * the new content and the settings to the control. Null or disposed content leaves the editor
 * empty. It never holds pending changes, so ApplyChanges and DiscardChanges do nothing. Disposal
 * raises Disposing, releases the content and disposes the control, and only the first call does
 * any work.
 */
using System;
using System.Windows.Forms;
using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.Gui;
using Zennorio.OldCommon.Translation;

namespace Zennorio.Content
{
    internal class GeneralTimeContentEditor : IDataEditor<TimeContent>
    {
        public GeneralTimeContentEditor(ITranslator translator, IApplicationSettings appSettings)
        {
            Ensure.IsNotNull(translator, "translator");
            Ensure.IsNotNull(appSettings, "appSettings");
            // The control is created and translated once here; later Data assignments reuse it.
            this.gui    = new Zennorio.Gui.GeneralTimeContentEditor();
            this.gui.SetupTranslation(translator);
            this.appSettings = appSettings;
        }

        #region IDisposableObject Members

        public bool IsDisposed
        {
            get { return _IsDisposed; }
        }

        ~GeneralTimeContentEditor()
        {
            // The finalizer passes false, so it raises Disposing but skips managed cleanup such as
            // disposing the control.
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool bIsDisposing)
        {
            if (!_IsDisposed)
            {
                // Disposing is raised before any cleanup, so handlers still see the content and
                // the control.
                if (this.Disposing != null)
                    this.Disposing(this, new DisposingEventArgs(bIsDisposing));

                if (bIsDisposing)
                {
                    ReleaseContent();
                    if (gui != null)
                    {
                        gui.Dispose();
                        gui = null;
                    }
                }

                // Set last, so any repeated call finds the flag set and does nothing.
                _IsDisposed = true;
            }
        }

        public event DisposingEventHandler Disposing;

        #endregion

        #region IDataEditor<TimeContent> Members

        public TimeContent Data
        {
            get
            {
                return content;
            }
            set
            {
                Ensure.IsNotDisposed(this, "this");

                // The old content is always released first, so assigning the same or a new value
                // clears the control before it is filled again.
                ReleaseContent();

                if (value == null || value.IsDisposed)
                    content = null;
                else
                {
                    content = value;
                    GrabContent();
                }
            }
        }

        private void ReleaseContent()
        {
            // The control is told to clear only when content was held, which avoids a redundant
            // call after disposal or on an empty editor.
            if (content != null)
            {
                content = null;
                this.gui.SetContent(null, null);
            }
        }

        private void GrabContent()
        {
            this.gui.SetContent(content, appSettings);
        }

        public bool ReadOnly
        {
            // Always read-only; the setter ignores its value and only checks that the editor is
            // not disposed.
            get { return true; }
            set { Ensure.IsNotDisposed(this, "this"); }
        }

        public bool ModifiesOriginalData
        {
            get { return false; }
        }

        public bool AutoApplyChanges
        {
            get;
            set;
        }

        public bool HasPendingChanges
        {
            get { return false; }
        }

        public void ApplyChanges()
        {
        }

        public void DiscardChanges()
        {
        }

        public Control Control
        {
            get { return gui; }
        }

        public event EventHandler DataChanged;

        #endregion

        #region IEditor Members

        object IEditor.Data
        {
            get
            {
                return this.Data;
            }
            set
            {
                // A value that is not a TimeContent makes the cast throw InvalidCastException.
                this.Data = (value == null) ? null : (TimeContent)value;
            }
        }

        #endregion

        TimeContent content;
        IApplicationSettings appSettings;
        private Zennorio.Gui.GeneralTimeContentEditor gui;

        private bool _IsDisposed;
    }

}
