// Stand-in for Tao.OpenGl.Gl (the OpenGL renderer binding of the Tao Framework, not served on NuGet).
// Nothing is drawn: a render gives a blank picture and glReadPixels leaves the buffer as it is.
// Kept is only the state the view code reads back: enabled capabilities, the viewport, and the
// ids handed out for display lists, textures, framebuffers and renderbuffers.
using System;
using System.Collections.Generic;

namespace Tao.OpenGl
{
    public static class Gl
    {
        public const int GL_POINTS = 0x0000;
        public const int GL_LINES = 0x0001;
        public const int GL_LINE_LOOP = 0x0002;
        public const int GL_LINE_STRIP = 0x0003;
        public const int GL_TRIANGLES = 0x0004;
        public const int GL_TRIANGLE_STRIP = 0x0005;
        public const int GL_QUADS = 0x0007;
        public const int GL_QUAD_STRIP = 0x0008;
        public const int GL_POLYGON = 0x0009;
        public const int GL_DEPTH_BUFFER_BIT = 0x0100;
        public const int GL_COLOR_BUFFER_BIT = 0x4000;
        public const int GL_LEQUAL = 0x0203;
        public const int GL_SRC_ALPHA = 0x0302;
        public const int GL_ONE_MINUS_SRC_ALPHA = 0x0303;
        public const int GL_FRONT = 0x0404;
        public const int GL_FRONT_AND_BACK = 0x0408;
        public const int GL_POINT_SMOOTH = 0x0B10;
        public const int GL_LINE_SMOOTH = 0x0B20;
        public const int GL_POLYGON_SMOOTH = 0x0B41;
        public const int GL_DEPTH_TEST = 0x0B71;
        public const int GL_VIEWPORT = 0x0BA2;
        public const int GL_BLEND = 0x0BE2;
        public const int GL_POINT_SMOOTH_HINT = 0x0C51;
        public const int GL_LINE_SMOOTH_HINT = 0x0C52;
        public const int GL_POLYGON_SMOOTH_HINT = 0x0C53;
        public const int GL_UNPACK_ALIGNMENT = 0x0CF5;
        public const int GL_TEXTURE_2D = 0x0DE1;
        public const int GL_NICEST = 0x1102;
        public const int GL_COMPILE = 0x1300;
        public const int GL_COMPILE_AND_EXECUTE = 0x1301;
        public const int GL_UNSIGNED_BYTE = 0x1401;
        public const int GL_MODELVIEW = 0x1700;
        public const int GL_PROJECTION = 0x1701;
        public const int GL_DEPTH_COMPONENT = 0x1902;
        public const int GL_RGBA = 0x1908;
        public const int GL_POINT = 0x1B00;
        public const int GL_LINE = 0x1B01;
        public const int GL_FILL = 0x1B02;
        public const int GL_BGRA = 0x80E1;
        public const int GL_COLOR_ATTACHMENT0_EXT = 0x8CE0;
        public const int GL_DEPTH_ATTACHMENT_EXT = 0x8D00;
        public const int GL_FRAMEBUFFER_EXT = 0x8D40;
        public const int GL_RENDERBUFFER_EXT = 0x8D41;

        public const int GL_FRAMEBUFFER_COMPLETE_EXT = 0x8CD5;

        /// <summary>
        /// All state is held in statics shared by every caller, whereas OpenGL keeps it per
        /// rendering context.
        /// </summary>
        private static readonly object sync = new object();
        private static readonly HashSet<int> enabled = new HashSet<int>();
        private static readonly int[] viewport = new int[4];
        private static int lastId;

        /// <summary>
        /// Display lists, textures, framebuffers and renderbuffers share one counter, so an id is
        /// never reused, even after a delete; OpenGL keeps a separate name space for each kind.
        /// </summary>
        private static int NextIds(int count)
        {
            lock (sync)
            {
                int first = lastId + 1;
                lastId += count;
                return first;
            }
        }

        /// <summary>
        /// Does nothing here; in Tao this loads the extension entry points for the current context.
        /// </summary>
        public static void ReloadFunctions() { }

        /// <summary>
        /// True only for the framebuffer-object extension, whatever the driver offers; OpenGL would
        /// report the current context's extensions.
        /// </summary>
        public static bool IsExtensionSupported(string extension)
        {
            return extension == "GL_EXT_framebuffer_object";
        }

        public static void glEnable(int cap) { lock (sync) enabled.Add(cap); }
        public static void glDisable(int cap) { lock (sync) enabled.Remove(cap); }

        /// <summary>
        /// Any pname not passed to glEnable reads 0, including capabilities that OpenGL turns on by
        /// default and pnames that are not capabilities at all.
        /// </summary>
        public static void glGetBooleanv(int pname, out int value)
        {
            lock (sync) value = enabled.Contains(pname) ? 1 : 0;
        }

        public static void glGetIntegerv(int pname, int[] values)
        {
            // Other pnames leave the array unchanged. The viewport starts as zeros and changes
            // only through glViewport, whereas OpenGL first sets it to the window size.
            if (pname == GL_VIEWPORT)
            {
                lock (sync) Array.Copy(viewport, values, 4);
            }
        }

        public static void glViewport(int x, int y, int width, int height)
        {
            lock (sync)
            {
                viewport[0] = x;
                viewport[1] = y;
                viewport[2] = width;
                viewport[3] = height;
            }
        }

        public static int glGenLists(int range) { return NextIds(range); }
        public static void glNewList(int list, int mode) { }
        public static void glEndList() { }
        public static void glCallList(int list) { }
        public static void glDeleteLists(int list, int range) { }

        public static void glGenTextures(int n, out int texture) { texture = NextIds(n); }
        public static void glBindTexture(int target, int texture) { }
        /// <summary>
        /// Sets the caller's id to 0, whereas OpenGL leaves the names it is given unchanged.
        /// </summary>
        public static void glDeleteTextures(int n, ref int texture) { texture = 0; }
        public static void glTexImage2D(int target, int level, int internalformat, int width, int height, int border, int format, int type, object pixels) { }

        public static void glGenFramebuffersEXT(int n, out int framebuffer) { framebuffer = NextIds(n); }
        public static void glBindFramebufferEXT(int target, int framebuffer) { }
        public static void glDeleteFramebuffersEXT(int n, ref int framebuffer) { framebuffer = 0; }
        /// <summary>
        /// Always reports complete, whatever is attached.
        /// </summary>
        public static int glCheckFramebufferStatusEXT(int target) { return GL_FRAMEBUFFER_COMPLETE_EXT; }
        public static void glFramebufferTexture2DEXT(int target, int attachment, int textarget, int texture, int level) { }
        public static void glFramebufferRenderbufferEXT(int target, int attachment, int renderbuffertarget, int renderbuffer) { }
        public static void glGenRenderbuffersEXT(int n, out int renderbuffer) { renderbuffer = NextIds(n); }
        public static void glBindRenderbufferEXT(int target, int renderbuffer) { }
        public static void glDeleteRenderbuffersEXT(int n, ref int renderbuffer) { renderbuffer = 0; }
        public static void glRenderbufferStorageEXT(int target, int internalformat, int width, int height) { }

        public static void glReadPixels(int x, int y, int width, int height, int format, int type, IntPtr pixels) { }
        public static void glDrawPixels(int width, int height, int format, int type, byte[] pixels) { }
        public static void glBitmap(int width, int height, float xorig, float yorig, float xmove, float ymove, byte[] bitmap) { }
        public static void glPixelStorei(int pname, int param) { }
        public static void glRasterPos2d(double x, double y) { }
        public static void glRasterPos3d(double x, double y, double z) { }

        public static void glClear(int mask) { }
        public static void glClearColor(float red, float green, float blue, float alpha) { }
        public static void glClearDepth(double depth) { }
        public static void glBlendFunc(int sfactor, int dfactor) { }
        public static void glDepthFunc(int func) { }
        public static void glHint(int target, int mode) { }
        public static void glPolygonMode(int face, int mode) { }
        public static void glLineWidth(float width) { }
        public static void glPointSize(float size) { }

        public static void glMatrixMode(int mode) { }
        public static void glLoadIdentity() { }
        public static void glPushMatrix() { }
        public static void glPopMatrix() { }
        public static void glOrtho(double left, double right, double bottom, double top, double zNear, double zFar) { }
        public static void glTranslated(double x, double y, double z) { }
        public static void glRotated(double angle, double x, double y, double z) { }
        public static void glScaled(double x, double y, double z) { }

        public static void glPushName(int name) { }
        public static void glLoadName(int name) { }
        public static void glPopName() { }

        public static void glBegin(int mode) { }
        public static void glEnd() { }
        public static void glVertex2d(double x, double y) { }
        public static void glVertex3d(double x, double y, double z) { }
        public static void glColor3d(double red, double green, double blue) { }
        public static void glColor4f(float red, float green, float blue, float alpha) { }
    }
}
