/*
 * Defines validation checks on one value plus up to three parameters, where the value and each
 * parameter travel with their own string identifier.
 */
namespace Zennorio.ArborSonic3D.Utils.Validation
{
    internal interface IValidationCondition<T>
    {
        void Test(T value, string id);
    }

    internal interface IValidationCondition<T, P>
    {
        void Test(T value, string id, P param, string p_id);
    }

    internal interface IValidationCondition<T, P1, P2>
    {
        void Test(T value, string id, P1 param1, string p1_id, P2 param2, string p2_id);
    }

    internal interface IValidationCondition<T, P1, P2, P3>
    {
        void Test(T value, string id, P1 param1, string p1_id, P2 param2, string p2_id, P3 param3, string p3_id);
    }
}
