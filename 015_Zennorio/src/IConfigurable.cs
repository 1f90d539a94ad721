/*
 * Settings-serializable object that says whether it offers a custom editor, supplies that editor
 * and signals config changes.
 */
using System;

using Zennorio.ArborSonic3D.Utils.IO.Settings;

namespace Zennorio
{
	public interface IConfigurable : ISettingSerializable
	{
		ConfigMethod ConfigMethod { get; }

		IEditor GetConfigEditor(OldCommon.Module.IRegistry registry);

		event EventHandler ConfigChanged;
	}

	public enum ConfigMethod
	{
		None,
		CustomEditor
	}
}
