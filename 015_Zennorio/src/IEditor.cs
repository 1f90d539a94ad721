/*
 * Disposable editor exposing a WinForms Control and editable Data with change notification. It has
 * read-only and auto-apply switches and an explicit ApplyChanges.
 */
using System;
using System.Windows.Forms;

using Zennorio.ArborSonic3D.Utils;

namespace Zennorio
{
	public interface IEditor : IDisposableObject
	{
		bool ReadOnly { get; set; }

		bool AutoApplyChanges { get; set; }

		void ApplyChanges();

		object Data { get; set; }

		Control Control { get; }

		event EventHandler DataChanged;
	}
}
