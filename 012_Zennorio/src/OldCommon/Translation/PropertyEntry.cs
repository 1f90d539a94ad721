/*
 * Writes looked-up text into a named string property of any object through reflection. The
 * constructor resolves the property once, requires it to have a setter, and keeps the target
 * object only through a weak reference. Update sets the value when the lookup found text and the
 * object is still alive.
 */
#pragma warning disable CS1591
namespace Zennorio.OldCommon.Translation {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Reflection;
	using Zennorio.ArborSonic3D.Utils.Validation;


	/// <summary>
	/// Represents an entry for a property of an object.
	/// </summary>
	class PropertyEntry : IEntry {
		private WeakReference obj_ref = null;
		private PropertyInfo prop_info = null;


		#region Constructor

		public PropertyEntry(Object obj, String key, String property) {
			Ensure.IsNotNull(obj, nameof(obj));
			Ensure.IsNotNullOrEmptyOrLengthy(key, nameof(key));
			Ensure.IsNotNullOrEmptyOrLengthy(property, nameof(property));

			// Passing typeof(String) as the return type finds only a property declared as String,
			// so a property of any other type comes back null and fails the following check.
			var prop = obj.GetType().GetProperty(property, typeof(String));
			Ensure.IsNotNull(prop, nameof(prop));
			Ensure.IsTrue(prop.CanWrite, nameof(prop) + '.' + nameof(prop.CanWrite));

			this.obj_ref = new WeakReference(obj);
			this.prop_info = prop;
			this.Key = key;
		}

		#endregion



		#region Properties

		public Object? Object {
			get { return this.obj_ref.Target; }
		}

		#endregion



		#region IEntry implementation

		public String Key { [return: NotNull] get; private set; }

		public void Update(Result type, String? text) {
			if (this.obj_ref.IsAlive && (type != Result.NotFound)) {
				// The null third argument means the property is not indexed.
				this.prop_info.SetValue(this.Object, text, null);
			}
		}

		#endregion
	}
}
#pragma warning restore CS1591
