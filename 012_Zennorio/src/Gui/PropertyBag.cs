/*
 * Shows a runtime list of properties in a PropertyGrid. PropertySpec holds each property's
 * metadata. PropertyBag implements ICustomTypeDescriptor and wraps every spec in a
 * PropertySpecDescriptor, which passes each read and write to the bag's GetValue and SetValue
 * events. Values therefore live with whoever handles those events; with no GetValue handler every
 * property reads as null. Reset and serialization choices compare the value from the handler with
 * the spec's DefaultValue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;

namespace Zennorio.Gui
{
	/// <summary>
	/// One property shown by a <see cref="PropertyBag"/>: its name, type, category, description,
	/// and optionally a default value, an editor type and a converter type.
	/// </summary>
	internal class PropertySpec
	{
		/// <summary>
		/// Passes null for the default, editor and converter, so properties built this way can
		/// never be reset.
		/// </summary>
		public PropertySpec(string name, Type type, string category, string description)
			: this(name, type, category, description, null, null, null)
		{
		}

		/// <summary>
		/// editorType is registered against UITypeEditor when descriptors are built, and a null
		/// argument adds no attribute.
		/// </summary>
		public PropertySpec(string name, Type type, string category, string description, object defaultValue, Type editorType, Type typeConverterType)
		{
			Name = name;
			Type = type;
			Category = category;
			Description = description;
			DefaultValue = defaultValue;
			EditorType = editorType;
			TypeConverterType = typeConverterType;
		}

		public string Name { get; }
		public Type Type { get; }
		public string Category { get; }
		public string Description { get; }
		public object DefaultValue { get; }
		public Type EditorType { get; }
		public Type TypeConverterType { get; }
	}

	/// <summary>
	/// An object for a PropertyGrid whose properties are the specs in Properties. It stores no
	/// values: the grid reads each value through GetValue and writes it through SetValue.
	/// </summary>
	internal class PropertyBag : ICustomTypeDescriptor
	{
		/// <summary>
		/// Read on every GetProperties call, so specs added later appear the next time the grid
		/// fetches properties.
		/// </summary>
		public List<PropertySpec> Properties { get; } = new List<PropertySpec>();

		/// <summary>
		/// A GetValue handler must set e.Value; whatever it leaves there is what the grid shows.
		/// </summary>
		public event PropertySpecEventHandler GetValue;
		public event PropertySpecEventHandler SetValue;

		/// <summary>
		/// Virtual so that a derived bag can supply or store values without subscribing to the
		/// events.
		/// </summary>
		protected virtual void OnGetValue(PropertySpecEventArgs e)
		{
			GetValue?.Invoke(this, e);
		}

		protected virtual void OnSetValue(PropertySpecEventArgs e)
		{
			SetValue?.Invoke(this, e);
		}

		private class PropertySpecDescriptor : PropertyDescriptor
		{
			private readonly PropertyBag bag;
			private readonly PropertySpec spec;

			public PropertySpecDescriptor(PropertySpec spec, PropertyBag bag, Attribute[] attributes)
				: base(spec.Name, attributes)
			{
				this.bag = bag;
				this.spec = spec;
			}

			public override Type ComponentType => spec.GetType();
			public override bool IsReadOnly => false;
			public override Type PropertyType => spec.Type;

			/// <summary>
			/// True only when a non-null default exists and differs from the current value. With
			/// default 5, a value of 7 allows reset; a value of 5 does not.
			/// </summary>
			public override bool CanResetValue(object component)
			{
				return spec.DefaultValue != null && !spec.DefaultValue.Equals(GetValue(component));
			}

			public override object GetValue(object component)
			{
				// Every read builds fresh arguments with Value null and returns whatever the
				// handler left in them.
				var e = new PropertySpecEventArgs(spec, null);
				bag.OnGetValue(e);
				return e.Value;
			}

			public override void ResetValue(object component)
			{
				// Resetting is a normal write of the default, so the SetValue handler sees it like
				// any other edit.
				SetValue(component, spec.DefaultValue);
			}

			public override void SetValue(object component, object value)
			{
				bag.OnSetValue(new PropertySpecEventArgs(spec, value));
			}

			public override bool ShouldSerializeValue(object component)
			{
				// Without a default every value counts as changed; with a default, only a
				// differing value does.
				return spec.DefaultValue == null || !spec.DefaultValue.Equals(GetValue(component));
			}
		}

		#region ICustomTypeDescriptor

		AttributeCollection ICustomTypeDescriptor.GetAttributes() => TypeDescriptor.GetAttributes(this, true);
		string ICustomTypeDescriptor.GetClassName() => TypeDescriptor.GetClassName(this, true);
		string ICustomTypeDescriptor.GetComponentName() => TypeDescriptor.GetComponentName(this, true);
		TypeConverter ICustomTypeDescriptor.GetConverter() => TypeDescriptor.GetConverter(this, true);
		EventDescriptor ICustomTypeDescriptor.GetDefaultEvent() => TypeDescriptor.GetDefaultEvent(this, true);
		/// <summary>
		/// The first spec is the default property; an empty list gives none.
		/// </summary>
		PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty() => Properties.Count > 0 ? ((ICustomTypeDescriptor)this).GetProperties()[0] : null;
		object ICustomTypeDescriptor.GetEditor(Type editorBaseType) => TypeDescriptor.GetEditor(this, editorBaseType, true);
		EventDescriptorCollection ICustomTypeDescriptor.GetEvents() => TypeDescriptor.GetEvents(this, true);
		EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes) => TypeDescriptor.GetEvents(this, attributes, true);
		/// <summary>
		/// The parameterless call goes through the filtered overload with an empty attribute array.
		/// </summary>
		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties() => ((ICustomTypeDescriptor)this).GetProperties(new Attribute[0]);
		object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd) => this;

		/// <summary>
		/// Builds new descriptors on every call from the current Properties list. The caller's
		/// attributes are appended after the category, description, editor and converter attributes
		/// taken from each spec.
		/// </summary>
		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
		{
			var props = new List<PropertyDescriptor>();
			foreach (PropertySpec spec in Properties)
			{
				var attrs = new List<Attribute>();
				if (spec.Category != null)
					attrs.Add(new CategoryAttribute(spec.Category));
				if (spec.Description != null)
					attrs.Add(new DescriptionAttribute(spec.Description));
				if (spec.EditorType != null)
					attrs.Add(new EditorAttribute(spec.EditorType, typeof(UITypeEditor)));
				if (spec.TypeConverterType != null)
					attrs.Add(new TypeConverterAttribute(spec.TypeConverterType));
				if (attributes != null)
					attrs.AddRange(attributes);
				props.Add(new PropertySpecDescriptor(spec, this, attrs.ToArray()));
			}
			return new PropertyDescriptorCollection(props.ToArray());
		}

		#endregion
	}
}
