using System;
using System.Threading;
using System.Windows.Forms;
using Zennorio.OldCommon.Translation;

namespace Zennorio.Gui
{
	/*
	 * How to use:
	 * 
	 * Create a SplashScreen object and call Show() at the start of the program, e.g. inside the
	 * constructor of the main window.
	 * 
	 * Sometimes initializing the main window takes such a long time that the splash screen takes
	 * multiple seconds to appear.
	 * In that case initialization of the main window should be inverted so that non dependent
	 * objects are constructed first and objects dependent on the splash screen are constructed after
	 * the call to Show().
	 * 
	 * To close the splash screen it will later be necessary to call Close().
	 */
	internal class SplashScreen
	{
		#region Data Members
		/// <summary>
		/// Thread and form object instance of Splash screen
		/// </summary>
		private Thread th;
		private AboutForm form;

		/// <summary>
		/// Used for BeginInvoke() to set the section name.
		/// </summary>
		private Action<string> section_name_setter;

		/// <summary>
		/// Used for BeginInvoke() to pass one argument.
		/// </summary>
		private object[] section_name_setter_args = new object[]{string.Empty};
		#endregion

		#region Constructors
		/// <summary>
		/// The form is created on the calling thread but shown on its own thread in Show, so it
		/// keeps painting while the main thread is busy loading.
		/// </summary>
		public SplashScreen(ITranslator translator)
		{
			form = new AboutForm();
			form.FormBorderStyle = FormBorderStyle.None;
			form.TopMost = false;
			form.SetupTranslation(translator);

			// Create delegates for use with BeginInvoke()
			section_name_setter = DoSetSectionName;
		}
		#endregion

		#region Public interface
		/// <summary>
		/// This method must be called once in main window constructor to load and initialize Splash Screen    
		/// </summary>
		public void Show()
		{
			// Show the "About" window using the dedicated thread.
			th = new Thread(() => { form.ShowDialog(); });
			// The loop waits until the handle exists, because Invoke and BeginInvoke on the form
			// need a created handle.
			th.Start();

			// Make sure the other thread has started
			while (!form.IsHandleCreated)
				Thread.Sleep(100);
		}

		/// <summary>
		/// Closes the Splash Screen.
		/// This should be called at the end of Windows Form load event.
		/// </summary>
		public void Close()
		{
			// Returns early if Show was never called, or if Close has already run.
			if (th == null)
				return;

			try
	        {
				// Setting DialogResult ends ShowDialog on the splash thread; this must be done
				// through Invoke because the form belongs to that thread.
				if (form.IsHandleCreated)
					form.Invoke(new Action(() =>
						{
							form.DialogResult = DialogResult.OK;
						}));
			}
	        catch { }

			// Join with other thread
	        try
	        {
		        // Waits at most 1 s for the splash thread to finish, then aborts it and closes the
		        // form as a fallback.
		        if (!th.Join(1000)) // timeout: 1s
				{
					th.Abort();

					if (form.IsHandleCreated)
						form.Invoke(new Action(()=>
						{
							try { form.Close(); }
							catch { }
						}));
				}
	        }
	        catch { }

	        // Dispose dialog, after dialog will had been closed by the thread
	        try { form.Dispose(); }
	        catch { }

			// Make sure the thread had been discarded
			th = null;
		}

		/// <summary>
		/// Updates the section name in the splash screen to the one passed
		/// </summary>
		/// <param name="section_name">The name to update the form label with.</param>
		public void SetSectionName(string section_name)
		{
			// A single shared argument array is reused for every call, so a value queued by one
			// call can be overwritten by a later call before it runs; only the latest name is
			// guaranteed to be shown.
			section_name_setter_args[0] = section_name;
			form.BeginInvoke(section_name_setter, section_name_setter_args);
		}

		/// <summary>
		/// Sets the label text on the form's thread, called from <see cref="SetSectionName"/> using <see cref="Control.BeginInvoke(Delegate, object[])"/>.
		/// </summary>
		/// <param name="section_name">The name to update the form label with.</param>
		private void DoSetSectionName(string section_name)
		{
			form.Section_Label.Text = section_name;
		}
		#endregion
    }
}
