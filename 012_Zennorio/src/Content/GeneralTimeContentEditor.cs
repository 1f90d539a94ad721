/*
 * Read-only editor that shows a TimeContent in a Windows Forms view, which is built and translated
 * in the constructor. Assigning Data first releases any previous content from the view. A live,
 * non-disposed content is then handed to the view together with the application settings.
 * Disposing clears the content and disposes the view.
 */
using System;
using System.Windows.Forms;
using Zennorio.OldCommon.Module;
using System.ComponentModel;
using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.Gui;
using Zennorio.OldCommon.Translation;
using Zennorio.ArborSonic3D.Utils.Validation;

namespace Zennorio.Content
{
    internal class GeneralTimeContentEditor : IDataEditor<TimeContent>
    {
        TimeContent content;
        IApplicationSettings appSettings;
        Gui.GeneralTimeContentEditor gui;

        public GeneralTimeContentEditor(ITranslator translator, IApplicationSettings appSettings)
        {
            Ensure.IsNotNull(translator, "translator");
            Ensure.IsNotNull(appSettings, "appSettings");

            gui = new Gui.GeneralTimeContentEditor();
            gui.SetupTranslation(translator);
            this.appSettings = appSettings;
        }
        #region IDisposableObject Implementation

        /// <summary>
        /// The finalizer passes false, so only the Disposing event fires and the view and content
        /// are left alone.
        /// </summary>
        ~GeneralTimeContentEditor() { Dispose(false); }

        bool m_bIsDisposed;
        public bool IsDisposed { get { return m_bIsDisposed; } }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool bIsDisposing)
        {
            if (!m_bIsDisposed)
            {
                // Subscribers are told before anything is released, so Data and Control still
                // return their current values.
                if (Disposing != null)
                    Disposing(this, new DisposingEventArgs(bIsDisposing));
                if (bIsDisposing)
                {
                    ReleaseContent();
                    if (gui != null)
                    {
                        gui.Dispose();
                        gui = null;
                    }
                }
                m_bIsDisposed = true;
            }
        }

        public event DisposingEventHandler Disposing;

        #endregion

        #region IEditor Implementation

        public TimeContent Data
        {
            get { return content; }
            set
            {
                Ensure.IsNotDisposed(this, "this");

                ReleaseContent();
                // A null or already disposed content leaves the editor empty instead of throwing.
                if (value == null || value.IsDisposed)
                {
                    content = null;
                    return;
                }
                content = value;
                GrabContent();
            }
        }

        private void ReleaseContent()
        {
            // The view is cleared only when content was set, so repeated releases do nothing.
            if (content != null)
            {
                content = null;
                gui.SetContent(null, null);
            }
        }

        private void GrabContent()
        {
            gui.SetContent(content, appSettings);
        }

        /// <summary>
        /// Always read-only; setting the flag does nothing beyond the disposed check.
        /// </summary>
        public bool ReadOnly { get { return true; } set { Ensure.IsNotDisposed(this, "this"); } }
        public bool ModifiesOriginalData { get { return false; } }
        public bool AutoApplyChanges { get; set; }
        public bool HasPendingChanges { get { return false; } }
        public void ApplyChanges() { }
        public void DiscardChanges() { }
        public Control Control { get { return gui; } }
        public event EventHandler DataChanged;
        /// <summary>
        /// Assigning anything other than a TimeContent or null through the untyped interface throws
        /// InvalidCastException.
        /// </summary>
        object IEditor.Data { get { return Data; } set { Data = (TimeContent)value; } }
        #endregion

    }
}
