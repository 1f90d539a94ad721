/*
 * Holds the value under test together with its display name and the caller's source position, as
 * handed over by Ensure. All three are fixed at construction.
 */
using Mechanical.Core;
namespace Mechanical.Conditions
{
    internal class ConditionContext<T> : IConditionContext<T>
    {
        private readonly T obj;
        private readonly string objName;
        private readonly FileLine srcPos;

        internal ConditionContext(T obj, string objName, FileLine srcPos)
        {
            this.obj = obj;
            this.objName = objName;
            this.srcPos = srcPos;
        }

        public T Object { get { return obj; } }

        public string ObjectName { get { return objName; } }

        public FileLine SourcePos { get { return srcPos; } }
    }
}
