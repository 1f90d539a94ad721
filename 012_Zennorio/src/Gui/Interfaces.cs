/*
 * Declares the kinds of layer view and a handler delegate for property-spec events.
 */
namespace Zennorio.Gui
{
    public enum LayerView
    {
        Matrix,

        Graph,

        Map2D,

        Map3D,

        Cracks,
    }

    internal delegate void PropertySpecEventHandler(object sender, PropertySpecEventArgs e);
}
