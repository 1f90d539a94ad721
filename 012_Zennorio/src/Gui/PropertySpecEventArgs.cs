using System;

namespace Zennorio.Gui
{
	/// <summary>
	/// Carries the property a <see cref="PropertyBag"/> reads or writes, and its value: a GetValue
	/// handler sets Value, a SetValue handler reads it.
	/// </summary>
	internal class PropertySpecEventArgs : EventArgs
	{
		public PropertySpecEventArgs(PropertySpec property, object value)
		{
			this.Property = property;
			this.Value = value;
		}

		public PropertySpec Property { get; private set; }

		public object Value { get; set; }
	}
}
