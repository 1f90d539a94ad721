namespace Zennorio.OldCommon.Translation {
	using System;


	/// <summary>
	/// Represents a translatable text that notifies changes by the <see cref="TextChanged"/> event.
	/// </summary>
	class NotifierEntry : IEntry {
		#region Constructor

		/// <summary>
		/// Without a default text, Text stays null until a translation is found.
		/// </summary>
		public NotifierEntry(String key) {
			this.Key = key;
		}

		public NotifierEntry(String key, String default_text) {
			this.Key = key;
			this.Text = default_text;
		}

		#endregion



		#region Properties

		public String? Text { get; private set; }

		#endregion



		#region Events

		/// <summary>
		/// Occurs when the text has been changed.
		/// </summary>
		public event EventHandler TextChanged;

		/// <summary>
		/// Raises the <see cref="TextChanged"/> event.
		/// </summary>
		public void RaiseTextChanged() {
			TextChanged?.Invoke(this, EventArgs.Empty);
		}

		#endregion



		#region IEntry implementation

		public String Key { get; private set; }

		/// <summary>
		/// The event fires only when a translation was found, even if the text is unchanged.
		/// </summary>
		public void Update(Result type, String text) {
			if (type != Result.NotFound) {
				this.Text = text;
				this.RaiseTextChanged();
			}
		}

		#endregion
	}
}
