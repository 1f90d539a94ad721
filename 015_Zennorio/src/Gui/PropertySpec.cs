/*
 * Handler signature for events that carry PropertySpecEventArgs.
 */
namespace Zennorio.Gui
{
	public delegate void PropertySpecEventHandler(object sender, PropertySpecEventArgs e);
}
