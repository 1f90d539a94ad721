/*
 * Finds editors for content through providers of IDataEditor<T> held in a registry. The reflective
 * overload builds the provider type from the content's runtime type. When asked, it walks up the
 * base classes until a provider is registered or Content itself has been tried.
 */
using System;
using System.Collections.Generic;
using Zennorio.OldCommon.Module;

namespace Zennorio.Content
{
	public static class Editors
    {
		public static IDataEditor<TContent> GetPrefered<TContent>(IRegistry registry) where TContent : Content
		{
		    return registry.GetOne<IObjectProvider<IDataEditor<TContent>>>().Get();
		}

		public static IEditor GetPrefered(Content content, bool recursive_search)
		{
			Type contentType = content.GetType();
			var editorType = typeof(IDataEditor<>).MakeGenericType(contentType);
			var providerType = typeof(IObjectProvider<>).MakeGenericType(editorType);

			while (providerType != null)
			{
				try
				{
					// A missing registration shows up as the KeyNotFoundException caught below,
					// which drives the base-class walk.
					object provider = content.Type.Registry.GetOne(providerType);
					object editor = providerType.GetMethod("Get").Invoke(provider, null);
					// The editor is handed this content through its Data property before it is
					// returned.
					editorType.GetProperty("Data").SetValue(editor, content, null);
					return (IEditor)editor;
				}
				catch (KeyNotFoundException)
				{
					// For example, a GeneralContent with no own editor next tries
					// IDataEditor<Content>; if that also fails, the loop stops and null is
					// returned.
					if (!recursive_search || contentType == typeof(Content)) break;
					contentType = contentType.BaseType;
					editorType = typeof(IDataEditor<>).MakeGenericType(contentType);
					providerType = typeof(IObjectProvider<>).MakeGenericType(editorType);
				}
			}
			
			return null;
		}

	}
}
