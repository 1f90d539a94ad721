using System;
using Zennorio.ArborSonic3D.Utils;
using System.Reflection;

namespace Zennorio.Content
{
    internal static class Editors
    {
        /// <summary>
        /// Helper method to obtain an editor that is registered at the registry
        /// </summary>
        /// <typeparam name="TContent"></typeparam>
        /// <param name="registry"></param>
        /// <returns></returns>
        public static IDataEditor<TContent> GetPrefered<TContent>(Zennorio.OldCommon.Module.IRegistry registry) where TContent : Content
        {
            // Throws rather than returning null when no provider is registered for the exact
            // content type.
            return registry.GetOne<IObjectProvider<IDataEditor<TContent>>>().Get();
        }

        /// <summary>
        /// Tries to obtain an editor for the given content
        /// </summary>
        /// <param name="content"></param>
        /// <param name="recursive_search">When true and there is no content derived editor, than search for an editor for the base contents types</param>
        /// <returns></returns>
        public static IEditor GetPrefered(Content content, bool recursive_search)
        {

            Type contentType = content.GetType();

            // Builds IObjectProvider<IDataEditor<T>> for the runtime type, e.g. a TimeContent
            // looks up the provider of IDataEditor<TimeContent>.
            Type editorInterface = typeof(IDataEditor<>).MakeGenericType(contentType);
            Type providerInterface = typeof(IObjectProvider<>).MakeGenericType(editorInterface);

            while (providerInterface != null)
            {
                try
                {
                    // A missing registration surfaces as KeyNotFoundException, which drives the
                    // fallback below.
                    object providerObject = content.Type.Registry.GetOne(providerInterface);
                    object editor = providerInterface.GetMethod("Get").Invoke(providerObject, null);
                    // The editor is handed the content before being returned, so callers receive
                    // it already bound.
                    editorInterface.GetProperty("Data").SetValue(editor, content, null);
                    return (IEditor)editor;
                }
                catch (System.Collections.Generic.KeyNotFoundException)
                {
                    // Stops at Content itself so the walk never climbs to object; without
                    // recursion only the exact type is tried.
                    if (!recursive_search || contentType == typeof(Content))
                        break;
                    contentType = contentType.BaseType;
                    editorInterface = typeof(IDataEditor<>).MakeGenericType(contentType);
                    providerInterface = typeof(IObjectProvider<>).MakeGenericType(editorInterface);
                }
            }

            // Null means no editor was found anywhere on the searched chain.
            return null;
        }

    }
}
