/*
 * Four ways a render panel can react when its render window is inactive.
 */
namespace Zennorio.View.Gui
{
    public enum NeedsActivationPolicy
    {
        Activate,
        Ignore,
        Halt,
        ThrowException
    }
}
