using Zennorio.ArborSonic3D.Utils.Notification;

namespace Zennorio.ArborSonic3D.Utils.Validation
{
    /// <summary>
    /// A generic validation condition that will be raises when a property is changing. The condition
    /// must determine whether the change issame as an invalid state, in which case an exception needs
    /// to be issued (this happens only if the value is being set, when in write-only debug mode).
    /// </summary>
    /// <typeparam name="T">Value type.</typeparam>
    public interface IValidationCondition<T>
    {
        /// <summary>
        /// Throws if value, identified by id, is in an invalid state.
        /// </summary>
        void Test( T value, string id );
    }

    /// <summary>
    /// A generic validation condition that will be raises when a property is changing. The condition
    /// must determine whether the change issame as an invalid state, in which case an exception needs
    /// to be issued (this happens only if the value is being set, when in write-only debug mode).
    /// </summary>
    /// <typeparam name="T">Value type.</typeparam>
    public interface IValidationCondition<T, P>
    {
        /// <summary>
        /// Checks value against one extra parameter. Each id names its value in the exception that
        /// is thrown.
        /// </summary>
        void Test( T value, string id, P param, string p_id );
    }

    /// <summary>
    /// A generic validation condition that will be raises when a property is changing. The condition
    /// must determine whether the change issame as an invalid state, in which case an exception needs
    /// to be issued (this happens only if the value is being set, when in write-only debug mode).
    /// </summary>
    /// <typeparam name="T">Value type.</typeparam>
    public interface IValidationCondition<T, P1, P2>
    {
        /// <summary>
        /// Checks value against two extra parameters. Each id names its value in the exception.
        /// </summary>
        void Test(
            T value, string id,
            P1 param1, string p1_id,
            P2 param2, string p2_id );
    }

    /// <summary>
    /// A generic validation condition that will be raises when a property is changing. The condition
    /// must determine whether the change issame as an invalid state, in which case an exception needs
    /// to be issued (this happens only if the value is being set, when in write-only debug mode).
    /// </summary>
    /// <typeparam name="T">Value type.</typeparam>
    public interface IValidationCondition<T, P1, P2, P3>
    {
        /// <summary>
        /// Checks value against three extra parameters. Each id names its value in the exception.
        /// </summary>
        void Test(
            T value, string id,
            P1 param1, string p1_id,
            P2 param2, string p2_id,
            P3 param3, string p3_id );
    }
}
