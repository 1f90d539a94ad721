/*
 * Loads manifest resources from an assembly as streams or images. The overloads that take only a
 * name pass along the assembly that called them. A missing resource gives null at each level
 * rather than an exception.
 */
using System;
using System.IO;
using System.Drawing;
using System.Reflection;

namespace Zennorio.Gui {
    static class EmbeddedResource {

        public static Stream AsStream(Assembly from_assembly, string resource_name) {
            if (from_assembly == null) {
                throw new ArgumentNullException("from_assembly");
            }

            // GetManifestResourceStream returns null when no resource has this name.
            return from_assembly.GetManifestResourceStream(resource_name);
        }
        
        public static Stream AsStream(string resource_name) {
            return AsStream(Assembly.GetCallingAssembly(), resource_name);
        }
        
        public static Image AsImage(Assembly from_assembly, string resource_name) {
            var stream = AsStream(from_assembly, resource_name);
            if (stream != null) {
                // The stream is not disposed here, because Image.FromStream needs the stream to
                // stay open for the image's lifetime.
                return Image.FromStream(stream);
            }

            return null;
        }
        
        public static Image AsImage(string resource_name) {
            return AsImage(Assembly.GetCallingAssembly(),  resource_name);
        }
    }
}
