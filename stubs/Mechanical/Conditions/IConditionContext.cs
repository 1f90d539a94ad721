// Stands in for Mechanical.Conditions.IConditionContext of the outside library Mechanical.
using Mechanical.Core;

namespace Mechanical.Conditions
{
    /// <summary>
    /// The value under test, its name and where it was tested (see Ensure.That).
    /// </summary>
    public interface IConditionContext<out T>
    {
        T Object { get; }

        string ObjectName { get; }

        FileLine SourcePos { get; }
    }
}
