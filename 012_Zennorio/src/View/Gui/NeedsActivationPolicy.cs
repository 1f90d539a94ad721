/*
 * Lists the responses available when a view needs activation.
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
