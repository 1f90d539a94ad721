// Stand-in for Tao.OpenGl.Glu (the GLU binding of the Tao Framework, not served on NuGet).
// Like the Gl stand-in it draws nothing, so setting a projection has no effect.
namespace Tao.OpenGl
{
    public static class Glu
    {
        public static void gluPerspective(double fovy, double aspect, double zNear, double zFar) { }
    }
}
