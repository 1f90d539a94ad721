/*
 * Gathers argument checks behind one static entry point. Each typed helper picks a ready-made
 * condition object for its value type and hands it to one of four That overloads, together with
 * the value, its identifier and any parameter/identifier pairs. Each That overload calls the
 * condition's Test inside a try block. Any exception that escapes is passed to
 * CallInfo.DecorateException and then rethrown as the same object, so a failed check surfaces at
 * the caller as the condition's own exception. The helpers keep no state, and which condition runs
 * is settled by C# overload resolution on the value's static type and on how many parameter pairs
 * are supplied.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zennorio.ArborSonic3D.Utils.Info;

namespace Zennorio.ArborSonic3D.Utils.Validation
{
	/// <summary>
	/// Static wrapper class for the tests of parameters carried out by the library's API subroutines.
	/// </summary>
	internal class Ensure
	{
		/// <summary>
		/// Boolean checks carry the identifier with the value into the condition's Test call, so
		/// the same id string reaches whatever the condition does on failure.
		/// </summary>
		public static void IsTrue(bool value, string id) => That(value, id, BooleanConditions.IsTrue);
		public static void IsFalse(bool value, string id) => That(value, id, BooleanConditions.IsFalse);
		/// <summary>
		/// The forms without an identifier report the checked value as "value".
		/// </summary>
		public static void IsTrue(bool value) => IsTrue(value, "value");
		/// <summary>
		/// Routes through the two-argument IsFalse, so the default-identifier form and the explicit
		/// form always reach the same BooleanConditions.IsFalse object.
		/// </summary>
		public static void IsFalse(bool value) => IsFalse(value, "value");
		/// <summary>
		/// Byte checks. A byte argument binds here only when its static type is byte. An int
		/// literal such as 5 binds to the Int32 overloads further down instead, because overload
		/// resolution prefers the argument's exact type.
		/// </summary>
		public static void IsNonZero(byte value, string id) => That(value, id, ByteConditions.IsNonZero);
		public static void IsNegative(byte value, string id) => That(value, id, ByteConditions.IsNegative);
		public static void IsNonNegative(byte value, string id) =>  That(value, id, ByteConditions.IsNonNegative);
		public static void IsPositive(byte value, string id) => That(value, id, ByteConditions.IsPositive);
		/// <summary>
		/// Comparison forms take one bound plus its own identifier, so both sides of the comparison
		/// can be named. They close the one-parameter That as That&lt;byte, byte&gt;.
		/// </summary>
		public static void IsEqualTo(byte value, string id, byte param, string p_id) => That(value, id, ByteConditions.IsEqualTo, param, p_id);
		public static void IsNotEqualTo(byte value, string id, byte param, string p_id) => That(value, id, ByteConditions.IsNotEqualTo, param, p_id);
		public static void IsLessThan(byte value, string id, byte param, string p_id) => That(value, id, ByteConditions.IsLessThan, param, p_id);
		public static void IsLessThanOrEqualTo(byte value, string id, byte param, string p_id) => That(value, id, ByteConditions.IsLessThanOrEqualTo, param, p_id);
		public static void IsGreaterThan(byte value, string id, byte param, string p_id) => That(value, id, ByteConditions.IsGreaterThan, param, p_id);
		public static void IsGreaterThanOrEqualTo(byte value, string id, byte param, string p_id) => That(value, id, ByteConditions.IsGreaterThanOrEqualTo, param, p_id);
		/// <summary>
		/// p1 and p2 reach the condition as its first and second parameter in the order given, each
		/// with its identifier; the two-parameter That carries them unchanged.
		/// </summary>
		public static void IsInRange(byte value, string id, byte p1, string p1_id, byte p2, string p2_id) => That(value, id, ByteConditions.IsInRange, p1, p1_id, p2, p2_id);
		public static void IsNotInRange(byte value, string id, byte p1, string p1_id, byte p2, string p2_id) => That(value, id, ByteConditions.IsNotInRange, p1, p1_id, p2, p2_id);
		/// <summary>
		/// Parity checks take no parameter and go through the single-condition That like the sign
		/// checks above.
		/// </summary>
		public static void IsEven(byte value, string id) => That(value, id, ByteConditions.IsEven);
		public static void IsOdd(byte value, string id) => That(value, id, ByteConditions.IsOdd);

		/// <summary>
		/// Exact decimal checks, with the same call shapes as the integral groups; decimal has no
		/// even/odd forms.
		/// </summary>
		public static void IsNonZero(decimal value, string id) => That(value, id, DecimalConditions.IsNonZero);
		public static void IsNegative(decimal value, string id) => That(value, id, DecimalConditions.IsNegative);
		public static void IsNonNegative(decimal value, string id) => That(value, id, DecimalConditions.IsNonNegative);
		public static void IsPositive(decimal value, string id) => That(value, id, DecimalConditions.IsPositive);
		public static void IsEqualTo(decimal value, string id, decimal param, string p_id) => That(value, id, DecimalConditions.IsEqualTo, param, p_id);
		public static void IsNotEqualTo(decimal value, string id, decimal param, string p_id) => That(value, id, DecimalConditions.IsNotEqualTo, param, p_id);
		public static void IsLessThan(decimal value, string id, decimal param, string p_id) => That(value, id, DecimalConditions.IsLessThan, param, p_id);
		public static void IsLessThanOrEqualTo(decimal value, string id, decimal param, string p_id) => That(value, id, DecimalConditions.IsLessThanOrEqualTo, param, p_id);
		public static void IsGreaterThan(decimal value, string id, decimal param, string p_id) => That(value, id, DecimalConditions.IsGreaterThan, param, p_id);
		public static void IsGreaterThanOrEqualTo(decimal value, string id, decimal param, string p_id) => That(value, id, DecimalConditions.IsGreaterThanOrEqualTo, param, p_id);
		public static void IsInRange(decimal value, string id, decimal p1, string p1_id, decimal p2, string p2_id) => That(value, id, DecimalConditions.IsInRange, p1, p1_id, p2, p2_id);
		public static void IsNotInRange(decimal value, string id, decimal p1, string p1_id, decimal p2, string p2_id) => That(value, id, DecimalConditions.IsNotInRange, p1, p1_id, p2, p2_id);
		/// <summary>
		/// Adding one more value/identifier pair switches these helpers to the Tolerant conditions.
		/// For example, IsNonZero(x, "x") runs DecimalConditions.IsNonZero, while IsNonZero(x, "x",
		/// t, "t") runs DecimalConditions.TolerantIsNonZero with t as its parameter. The extra pair
		/// is the only thing that tells the two apart at the call site.
		/// </summary>
		public static void IsNonZero(decimal value, string id, decimal param, string p_id) => That(value, id, DecimalConditions.TolerantIsNonZero, param, p_id);
		public static void IsNegative(decimal value, string id, decimal param, string p_id) => That(value, id, DecimalConditions.TolerantIsNegative, param, p_id);
		public static void IsNonNegative(decimal value, string id, decimal param, string p_id) => That(value, id, DecimalConditions.TolerantIsNonNegative, param, p_id);
		public static void IsPositive(decimal value, string id, decimal param, string p_id) => That(value, id, DecimalConditions.TolerantIsPositive, param, p_id);
		/// <summary>
		/// This six-argument shape is shared with the exact IsInRange above. IsEqualTo(v, "v", a,
		/// "a", b, "b") is the tolerant equality, while IsInRange(v, "v", a, "a", b, "b") is the
		/// exact range check, so the method name alone decides which condition receives a and b.
		/// </summary>
		public static void IsEqualTo(decimal value, string id, decimal p1, string p1_id, decimal p2, string p2_id) => That(value, id, DecimalConditions.TolerantIsEqualTo, p1, p1_id, p2, p2_id);
		public static void IsNotEqualTo(decimal value, string id, decimal p1, string p1_id, decimal p2, string p2_id) => That(value, id, DecimalConditions.TolerantIsNotEqualTo, p1, p1_id, p2, p2_id);
		public static void IsLessThan(decimal value, string id, decimal p1, string p1_id, decimal p2, string p2_id) => That(value, id, DecimalConditions.TolerantIsLessThan, p1, p1_id, p2, p2_id);
		public static void IsLessThanOrEqualTo(decimal value, string id, decimal p1, string p1_id, decimal p2, string p2_id) => That(value, id, DecimalConditions.TolerantIsLessThanOrEqualTo, p1, p1_id, p2, p2_id);
		public static void IsGreaterThan(decimal value, string id, decimal p1, string p1_id, decimal p2, string p2_id) => That(value, id, DecimalConditions.TolerantIsGreaterThan, p1, p1_id, p2, p2_id);
		public static void IsGreaterThanOrEqualTo(decimal value, string id, decimal p1, string p1_id, decimal p2, string p2_id) => That(value, id, DecimalConditions.TolerantIsGreaterThanOrEqualTo, p1, p1_id, p2, p2_id);
		/// <summary>
		/// Tolerant range forms need three parameter pairs and therefore use the three-parameter
		/// That. p1, p2 and p3 arrive at the condition in the order written, so swapping arguments
		/// changes their meaning.
		/// </summary>
		public static void IsNotInRange(decimal value, string id, decimal p1, string p1_id, decimal p2, string p2_id, decimal p3, string p3_id) => That(value, id, DecimalConditions.TolerantNotInRange, p1, p1_id, p2, p2_id, p3, p3_id);
		public static void IsInRange(decimal value, string id, decimal p1, string p1_id, decimal p2, string p2_id, decimal p3, string p3_id) => That(value, id, DecimalConditions.TolerantIsInRange, p1, p1_id, p2, p2_id, p3, p3_id);

		/// <summary>
		/// The helper is generic so the condition is typed to the caller's concrete T. Because
		/// static members are separate for each closed generic type,
		/// DisposableConditions&lt;T&gt;.IsNotDisposed is a distinct object for every T used. The
		/// constraint limits callers to IDisposableObject implementations.
		/// </summary>
		public static void IsNotDisposed<T>(T value, string id) where T : IDisposableObject => That(value, id, DisposableConditions<T>.IsNotDisposed);

		/// <summary>
		/// Exact double checks mirror the decimal group one for one, including the argument-count
		/// switch to the Tolerant conditions further down.
		/// </summary>
		public static void IsNonZero(double value, string id) => That(value, id, DoubleConditions.IsNonZero);
		public static void IsNegative(double value, string id) => That(value, id, DoubleConditions.IsNegative);
		public static void IsNonNegative(double value, string id) => That(value, id, DoubleConditions.IsNonNegative);
		public static void IsPositive(double value, string id) => That(value, id, DoubleConditions.IsPositive);
		public static void IsEqualTo(double value, string id, double param, string p_id) => That(value, id, DoubleConditions.IsEqualTo, param, p_id);
		public static void IsNotEqualTo(double value, string id, double param, string p_id) => That(value, id, DoubleConditions.IsNotEqualTo, param, p_id);
		public static void IsLessThan(double value, string id, double param, string p_id) => That(value, id, DoubleConditions.IsLessThan, param, p_id);
		public static void IsLessThanOrEqualTo(double value, string id, double param, string p_id) => That(value, id, DoubleConditions.IsLessThanOrEqualTo, param, p_id);
		public static void IsGreaterThan(double value, string id, double param, string p_id) => That(value, id, DoubleConditions.IsGreaterThan, param, p_id);
		public static void IsGreaterThanOrEqualTo(double value, string id, double param, string p_id) => That(value, id, DoubleConditions.IsGreaterThanOrEqualTo, param, p_id);
		public static void IsInRange(double value, string id, double p1, string p1_id, double p2, string p2_id) => That(value, id, DoubleConditions.IsInRange, p1, p1_id, p2, p2_id);
		public static void IsNotInRange(double value, string id, double p1, string p1_id, double p2, string p2_id) => That(value, id, DoubleConditions.IsNotInRange, p1, p1_id, p2, p2_id);
		/// <summary>
		/// Same rule as for decimal: the one extra value/identifier pair selects the
		/// DoubleConditions.Tolerant variant. Dropping it silently falls back to the exact
		/// condition.
		/// </summary>
		public static void IsNonZero(double value, string id, double param, string p_id) => That(value, id, DoubleConditions.TolerantIsNonZero, param, p_id);
		public static void IsNegative(double value, string id, double param, string p_id) => That(value, id, DoubleConditions.TolerantIsNegative, param, p_id);
		public static void IsNonNegative(double value, string id, double param, string p_id) => That(value, id, DoubleConditions.TolerantIsNonNegative, param, p_id);
		public static void IsPositive(double value, string id, double param, string p_id) => That(value, id, DoubleConditions.TolerantIsPositive, param, p_id);
		public static void IsEqualTo(double value, string id, double p1, string p1_id, double p2, string p2_id) => That(value, id, DoubleConditions.TolerantIsEqualTo, p1, p1_id, p2, p2_id);
		public static void IsNotEqualTo(double value, string id, double p1, string p1_id, double p2, string p2_id) => That(value, id, DoubleConditions.TolerantIsNotEqualTo, p1, p1_id, p2, p2_id);
		public static void IsLessThan(double value, string id, double p1, string p1_id, double p2, string p2_id) => That(value, id, DoubleConditions.TolerantIsLessThan, p1, p1_id, p2, p2_id);
		public static void IsLessThanOrEqualTo(double value, string id, double p1, string p1_id, double p2, string p2_id) => That(value, id, DoubleConditions.TolerantIsLessThanOrEqualTo, p1, p1_id, p2, p2_id);
		public static void IsGreaterThan(double value, string id, double p1, string p1_id, double p2, string p2_id) => That(value, id, DoubleConditions.TolerantIsGreaterThan, p1, p1_id, p2, p2_id);
		public static void IsGreaterThanOrEqualTo(double value, string id, double p1, string p1_id, double p2, string p2_id) => That(value, id, DoubleConditions.TolerantIsGreaterThanOrEqualTo, p1, p1_id, p2, p2_id);
		public static void IsNotInRange(double value, string id, double p1, string p1_id, double p2, string p2_id, double p3, string p3_id) => That(value, id, DoubleConditions.TolerantNotInRange, p1, p1_id, p2, p2_id, p3, p3_id);
		public static void IsInRange(double value, string id, double p1, string p1_id, double p2, string p2_id, double p3, string p3_id) => That(value, id, DoubleConditions.TolerantIsInRange, p1, p1_id, p2, p2_id, p3, p3_id);
		/// <summary>
		/// Finite-number checks stand apart from the sign and comparison checks. A caller that
		/// needs a finite value calls both IsNotNaN and IsNotInfinity, and each one throws on its
		/// own.
		/// </summary>
		public static void IsNotNaN(double value, string id) => That(value, id, DoubleConditions.IsNotNaN);
		public static void IsNotInfinity(double value, string id) => That(value, id, DoubleConditions.IsNotInfinity);

		/// <summary>
		/// Core dispatcher for conditions with no parameter. The catch takes every exception,
		/// including a NullReferenceException raised here if condition is null. It decorates that
		/// exception and rethrows it, so callers see the original exception type. When Test returns
		/// normally, this method returns without effect.
		/// </summary>
		public static void That<T>(T value, string id, IValidationCondition<T> condition)
		{
			try
			{
				// Failure is observed only as an exception escaping Test; nothing Test might
				// return is read here.
				condition.Test(value, id);
			}
			catch (Exception exc)
			{
				// Decoration runs before the rethrow, so whatever CallInfo attaches is already on
				// the exception object when any outer handler catches it.
				CallInfo.DecorateException(exc);
				// A bare throw keeps the original stack trace pointing into the condition. Writing
				// throw exc instead would reset the trace to this line.
				throw;
			}
		}

		/// <summary>
		/// One-parameter dispatcher. T and P are inferred from value, param and the condition's
		/// type arguments, which must agree; for example, IsLessThan on an int closes this as
		/// That&lt;int, int&gt;. Exception handling matches the parameterless form.
		/// </summary>
		public static void That<T, P>(T value, string id, IValidationCondition<T, P> condition, P param, string p_id)
		{
			try
			{
				condition.Test(value, id, param, p_id);
			}
			catch (Exception exc)
			{
				CallInfo.DecorateException(exc);
				throw;
			}
		}

		/// <summary>
		/// Two-parameter dispatcher, used by exact ranges, the tolerant two-pair forms and the
		/// comparer-based equality checks. P1 and P2 may differ, as in the comparer case where P2
		/// is IEqualityComparer&lt;T&gt;.
		/// </summary>
		public static void That<T, P1, P2>(T value, string id, IValidationCondition<T, P1, P2> condition, P1 param1, string p1_id, P2 param2, string p2_id)
		{
			try
			{
				condition.Test(value, id, param1, p1_id, param2, p2_id);
			}
			catch (Exception exc)
			{
				CallInfo.DecorateException(exc);
				throw;
			}
		}

		/// <summary>
		/// Three-parameter dispatcher, reached only by the tolerant range checks for decimal,
		/// double and float. Its try, decorate and rethrow sequence is the same as in the other
		/// three overloads.
		/// </summary>
		public static void That<T, P1, P2, P3>(T value, string id, IValidationCondition<T, P1, P2, P3> condition, P1 param1, string p1_id, P2 param2, string p2_id, P3 param3, string p3_id)
		{
			try
			{
				condition.Test(value, id, param1, p1_id, param2, p2_id, param3, p3_id);
			}
			catch (Exception exc)
			{
				CallInfo.DecorateException(exc);
				throw;
			}
		}

		/// <summary>
		/// IEnumerable checks accept any collection, including non-generic ones. These plain forms
		/// pass null straight to the condition, while the combined forms below run a null check
		/// first.
		/// </summary>
		public static void IsNotEmpty(IEnumerable value, string id) => That(value, id, EnumerableConditions.IsNotEmpty);
		public static void IsNotLengthy(IEnumerable value, string id) => That(value, id, EnumerableConditions.IsNotLengthy);
		public static void IsNotHollow(IEnumerable value, string id) => That(value, id, EnumerableConditions.IsNotHollow);
		/// <summary>
		/// The null check runs before the emptiness check, each through its own That call. The
		/// first failing check throws and stops the rest, so EnumerableConditions.IsNotEmpty never
		/// receives null from this path. Each step's exception is decorated separately.
		/// </summary>
		public static void IsNotNullOrEmpty(IEnumerable value, string id) { That(value, id, ObjectConditions<IEnumerable>.IsNotNull); That(value, id, EnumerableConditions.IsNotEmpty); }
		/// <summary>
		/// Three checks in a fixed order: not null, not empty, then IsNotLengthy. Moving the null
		/// check later would let the other conditions receive null.
		/// </summary>
		public static void IsNotNullOrEmptyOrLengthy(IEnumerable value, string id) { That(value, id, ObjectConditions<IEnumerable>.IsNotNull); That(value, id, EnumerableConditions.IsNotEmpty); That(value, id, EnumerableConditions.IsNotLengthy); }
		/// <summary>
		/// Same ordering as above, ending with IsNotHollow; a null or empty value throws before the
		/// hollow check is reached.
		/// </summary>
		public static void IsNotNullOrEmptyOrHollow(IEnumerable value, string id) { That(value, id, ObjectConditions<IEnumerable>.IsNotNull); That(value, id, EnumerableConditions.IsNotEmpty); That(value, id, EnumerableConditions.IsNotHollow); }

		/// <summary>
		/// Int16 checks, with the same full set and call shapes as the byte group; a short variable
		/// binds here rather than to the int overloads.
		/// </summary>
		public static void IsNonZero(short value, string id) => That(value, id, Int16Conditions.IsNonZero);
		public static void IsNegative(short value, string id) => That(value, id, Int16Conditions.IsNegative);
		public static void IsNonNegative(short value, string id) => That(value, id, Int16Conditions.IsNonNegative);
		public static void IsPositive(short value, string id) => That(value, id, Int16Conditions.IsPositive);
		public static void IsEqualTo(short value, string id, short param, string p_id) => That(value, id, Int16Conditions.IsEqualTo, param, p_id);
		public static void IsNotEqualTo(short value, string id, short param, string p_id) => That(value, id, Int16Conditions.IsNotEqualTo, param, p_id);
		public static void IsLessThan(short value, string id, short param, string p_id) => That(value, id, Int16Conditions.IsLessThan, param, p_id);
		public static void IsLessThanOrEqualTo(short value, string id, short param, string p_id) => That(value, id, Int16Conditions.IsLessThanOrEqualTo, param, p_id);
		public static void IsGreaterThan(short value, string id, short param, string p_id) => That(value, id, Int16Conditions.IsGreaterThan, param, p_id);
		public static void IsGreaterThanOrEqualTo(short value, string id, short param, string p_id) => That(value, id, Int16Conditions.IsGreaterThanOrEqualTo, param, p_id);
		public static void IsInRange(short value, string id, short p1, string p1_id, short p2, string p2_id) => That(value, id, Int16Conditions.IsInRange, p1, p1_id, p2, p2_id);
		public static void IsNotInRange(short value, string id, short p1, string p1_id, short p2, string p2_id) => That(value, id, Int16Conditions.IsNotInRange, p1, p1_id, p2, p2_id);
		public static void IsEven(short value, string id) => That(value, id, Int16Conditions.IsEven);
		public static void IsOdd(short value, string id) => That(value, id, Int16Conditions.IsOdd);

		/// <summary>
		/// Int32 checks also take integer literals and int-typed expressions; for example,
		/// Ensure.IsPositive(3, "n") binds here. Variables of type byte, sbyte, short or ushort
		/// still bind to their own overloads because those match exactly.
		/// </summary>
		public static void IsNonZero(int value, string id) => That(value, id, Int32Conditions.IsNonZero);
		public static void IsNegative(int value, string id) => That(value, id, Int32Conditions.IsNegative);
		public static void IsNonNegative(int value, string id) => That(value, id, Int32Conditions.IsNonNegative);
		public static void IsPositive(int value, string id) => That(value, id, Int32Conditions.IsPositive);
		public static void IsEqualTo(int value, string id, int param, string p_id) => That(value, id, Int32Conditions.IsEqualTo, param, p_id);
		public static void IsNotEqualTo(int value, string id, int param, string p_id) => That(value, id, Int32Conditions.IsNotEqualTo, param, p_id);
		public static void IsLessThan(int value, string id, int param, string p_id) => That(value, id, Int32Conditions.IsLessThan, param, p_id);
		public static void IsLessThanOrEqualTo(int value, string id, int param, string p_id) => That(value, id, Int32Conditions.IsLessThanOrEqualTo, param, p_id);
		public static void IsGreaterThan(int value, string id, int param, string p_id) => That(value, id, Int32Conditions.IsGreaterThan, param, p_id);
		public static void IsGreaterThanOrEqualTo(int value, string id, int param, string p_id) => That(value, id, Int32Conditions.IsGreaterThanOrEqualTo, param, p_id);
		public static void IsInRange(int value, string id, int p1, string p1_id, int p2, string p2_id) => That(value, id, Int32Conditions.IsInRange, p1, p1_id, p2, p2_id);
		public static void IsNotInRange(int value, string id, int p1, string p1_id, int p2, string p2_id) => That(value, id, Int32Conditions.IsNotInRange, p1, p1_id, p2, p2_id);
		public static void IsEven(int value, string id) => That(value, id, Int32Conditions.IsEven);
		public static void IsOdd(int value, string id) => That(value, id, Int32Conditions.IsOdd);

		/// <summary>
		/// Int64 checks. A long argument binds here, and an int literal passed with a long bound
		/// does not: both arguments of IsLessThan must convert to one overload's types, so
		/// IsLessThan(longValue, "a", 10, "b") resolves to this long form.
		/// </summary>
		public static void IsNonZero(long value, string id) => That(value, id, Int64Conditions.IsNonZero);
		public static void IsNegative(long value, string id) => That(value, id, Int64Conditions.IsNegative);
		public static void IsNonNegative(long value, string id) => That(value, id, Int64Conditions.IsNonNegative);
		public static void IsPositive(long value, string id) => That(value, id, Int64Conditions.IsPositive);
		public static void IsEqualTo(long value, string id, long param, string p_id) => That(value, id, Int64Conditions.IsEqualTo, param, p_id);
		public static void IsNotEqualTo(long value, string id, long param, string p_id) => That(value, id, Int64Conditions.IsNotEqualTo, param, p_id);
		public static void IsLessThan(long value, string id, long param, string p_id) => That(value, id, Int64Conditions.IsLessThan, param, p_id);
		public static void IsLessThanOrEqualTo(long value, string id, long param, string p_id) => That(value, id, Int64Conditions.IsLessThanOrEqualTo, param, p_id);
		public static void IsGreaterThan(long value, string id, long param, string p_id) => That(value, id, Int64Conditions.IsGreaterThan, param, p_id);
		public static void IsGreaterThanOrEqualTo(long value, string id, long param, string p_id) => That(value, id, Int64Conditions.IsGreaterThanOrEqualTo, param, p_id);
		public static void IsInRange(long value, string id, long p1, string p1_id, long p2, string p2_id) => That(value, id, Int64Conditions.IsInRange, p1, p1_id, p2, p2_id);
		public static void IsNotInRange(long value, string id, long p1, string p1_id, long p2, string p2_id) => That(value, id, Int64Conditions.IsNotInRange, p1, p1_id, p2, p2_id);
		public static void IsEven(long value, string id) => That(value, id, Int64Conditions.IsEven);
		public static void IsOdd(long value, string id) => That(value, id, Int64Conditions.IsOdd);

		/// <summary>
		/// Reference-type checks. The class constraint keeps value types, including
		/// Nullable&lt;T&gt;, out of IsNull and IsNotNull.
		/// </summary>
		public static void IsNull<T>(T value, string id) where T : class => That(value, id, ObjectConditions<T>.IsNull);
		public static void IsNotNull<T>(T value, string id) where T : class => That(value, id, ObjectConditions<T>.IsNotNull);
		/// <summary>
		/// Defaults the identifier to "value", matching the boolean forms, and reuses the
		/// two-argument IsNotNull so both reach the same condition.
		/// </summary>
		public static void IsNotNull<T>(T value) where T : class => IsNotNull(value, "value");
		/// <summary>
		/// AreEqual and AreNotEqual have no class constraint, so they also accept value types. T is
		/// inferred from both values, which must share one type.
		/// </summary>
		public static void AreEqual<T>(T value, string id, T other_value, string other_id) => That(value, id, ObjectConditions<T>.IsEqualTo, other_value, other_id);
		public static void AreNotEqual<T>(T value, string id, T other_value, string other_id) => That(value, id, ObjectConditions<T>.IsNotEqualTo, other_value, other_id);
		/// <summary>
		/// The comparer travels as the second parameter with its own identifier, so this
		/// six-argument shape reuses the two-parameter That with P2 = IEqualityComparer&lt;T&gt;.
		/// </summary>
		public static void AreEqual<T>(T value, string id, T other_value, string other_id, IEqualityComparer<T> comparer, string comparer_id) => That(value, id, ObjectConditions<T>.IsEqualToUsingComparer, other_value, other_id, comparer, comparer_id);
		public static void AreNotEqual<T>(T value, string id, T other_value, string other_id, IEqualityComparer<T> comparer, string comparer_id) => That(value, id, ObjectConditions<T>.IsNotEqualToUsingComparer, other_value, other_id, comparer, comparer_id);
		/// <summary>
		/// Identity checks are limited to classes, since comparing references only makes sense for
		/// reference types; value and other_value are handed to the condition as given.
		/// </summary>
		public static void AreSame<T>(T value, string id, T other_value, string other_id) where T : class => That(value, id, ObjectConditions<T>.IsSameAs, other_value, other_id);
		public static void AreNotSame<T>(T value, string id, T other_value, string other_id) where T : class => That(value, id, ObjectConditions<T>.IsNotSameAs, other_value, other_id);
		/// <summary>
		/// SByte checks mirror the byte group, including parity; an sbyte variable binds here and
		/// not to the int forms.
		/// </summary>
		public static void IsNonZero(sbyte value, string id) => That(value, id, SByteConditions.IsNonZero);
		public static void IsNegative(sbyte value, string id) => That(value, id, SByteConditions.IsNegative);
		public static void IsNonNegative(sbyte value, string id) => That(value, id, SByteConditions.IsNonNegative);
		public static void IsPositive(sbyte value, string id) => That(value, id, SByteConditions.IsPositive);
		public static void IsEqualTo(sbyte value, string id, sbyte param, string p_id) => That(value, id, SByteConditions.IsEqualTo, param, p_id);
		public static void IsNotEqualTo(sbyte value, string id, sbyte param, string p_id) => That(value, id, SByteConditions.IsNotEqualTo, param, p_id);
		public static void IsLessThan(sbyte value, string id, sbyte param, string p_id) => That(value, id, SByteConditions.IsLessThan, param, p_id);
		public static void IsLessThanOrEqualTo(sbyte value, string id, sbyte param, string p_id) => That(value, id, SByteConditions.IsLessThanOrEqualTo, param, p_id);
		public static void IsGreaterThan(sbyte value, string id, sbyte param, string p_id) => That(value, id, SByteConditions.IsGreaterThan, param, p_id);
		public static void IsGreaterThanOrEqualTo(sbyte value, string id, sbyte param, string p_id) => That(value, id, SByteConditions.IsGreaterThanOrEqualTo, param, p_id);
		public static void IsInRange(sbyte value, string id, sbyte p1, string p1_id, sbyte p2, string p2_id) => That(value, id, SByteConditions.IsInRange, p1, p1_id, p2, p2_id);
		public static void IsNotInRange(sbyte value, string id, sbyte p1, string p1_id, sbyte p2, string p2_id) => That(value, id, SByteConditions.IsNotInRange, p1, p1_id, p2, p2_id);
		public static void IsEven(sbyte value, string id) => That(value, id, SByteConditions.IsEven);
		public static void IsOdd(sbyte value, string id) => That(value, id, SByteConditions.IsOdd);

		/// <summary>
		/// Float checks mirror the double group: exact forms first, then the Tolerant forms
		/// selected by one extra value/identifier pair, then the finite-number checks.
		/// </summary>
		public static void IsNonZero(float value, string id) => That(value, id, SingleConditions.IsNonZero);
		public static void IsNegative(float value, string id) => That(value, id, SingleConditions.IsNegative);
		public static void IsNonNegative(float value, string id) => That(value, id, SingleConditions.IsNonNegative);
		public static void IsPositive(float value, string id) => That(value, id, SingleConditions.IsPositive);
		public static void IsEqualTo(float value, string id, float param, string p_id) => That(value, id, SingleConditions.IsEqualTo, param, p_id);
		public static void IsNotEqualTo(float value, string id, float param, string p_id) => That(value, id, SingleConditions.IsNotEqualTo, param, p_id);
		public static void IsLessThan(float value, string id, float param, string p_id) => That(value, id, SingleConditions.IsLessThan, param, p_id);
		public static void IsLessThanOrEqualTo(float value, string id, float param, string p_id) => That(value, id, SingleConditions.IsLessThanOrEqualTo, param, p_id);
		public static void IsGreaterThan(float value, string id, float param, string p_id) => That(value, id, SingleConditions.IsGreaterThan, param, p_id);
		public static void IsGreaterThanOrEqualTo(float value, string id, float param, string p_id) => That(value, id, SingleConditions.IsGreaterThanOrEqualTo, param, p_id);
		public static void IsInRange(float value, string id, float p1, string p1_id, float p2, string p2_id) => That(value, id, SingleConditions.IsInRange, p1, p1_id, p2, p2_id);
		public static void IsNotInRange(float value, string id, float p1, string p1_id, float p2, string p2_id) => That(value, id, SingleConditions.IsNotInRange, p1, p1_id, p2, p2_id);
		/// <summary>
		/// Passing a tolerance pair switches to SingleConditions.Tolerant variants; IsPositive(f,
		/// "f") and IsPositive(f, "f", t, "t") therefore run different conditions.
		/// </summary>
		public static void IsNonZero(float value, string id, float param, string p_id) => That(value, id, SingleConditions.TolerantIsNonZero, param, p_id);
		public static void IsNegative(float value, string id, float param, string p_id) => That(value, id, SingleConditions.TolerantIsNegative, param, p_id);
		public static void IsNonNegative(float value, string id, float param, string p_id) => That(value, id, SingleConditions.TolerantIsNonNegative, param, p_id);
		public static void IsPositive(float value, string id, float param, string p_id) => That(value, id, SingleConditions.TolerantIsPositive, param, p_id);
		public static void IsEqualTo(float value, string id, float p1, string p1_id, float p2, string p2_id) => That(value, id, SingleConditions.TolerantIsEqualTo, p1, p1_id, p2, p2_id);
		public static void IsNotEqualTo(float value, string id, float p1, string p1_id, float p2, string p2_id) => That(value, id, SingleConditions.TolerantIsNotEqualTo, p1, p1_id, p2, p2_id);
		public static void IsLessThan(float value, string id, float p1, string p1_id, float p2, string p2_id) => That(value, id, SingleConditions.TolerantIsLessThan, p1, p1_id, p2, p2_id);
		public static void IsLessThanOrEqualTo(float value, string id, float p1, string p1_id, float p2, string p2_id) => That(value, id, SingleConditions.TolerantIsLessThanOrEqualTo, p1, p1_id, p2, p2_id);
		public static void IsGreaterThan(float value, string id, float p1, string p1_id, float p2, string p2_id) => That(value, id, SingleConditions.TolerantIsGreaterThan, p1, p1_id, p2, p2_id);
		public static void IsGreaterThanOrEqualTo(float value, string id, float p1, string p1_id, float p2, string p2_id) => That(value, id, SingleConditions.TolerantIsGreaterThanOrEqualTo, p1, p1_id, p2, p2_id);
		public static void IsNotInRange(float value, string id, float p1, string p1_id, float p2, string p2_id, float p3, string p3_id) => That(value, id, SingleConditions.TolerantNotInRange, p1, p1_id, p2, p2_id, p3, p3_id);
		public static void IsInRange(float value, string id, float p1, string p1_id, float p2, string p2_id, float p3, string p3_id) => That(value, id, SingleConditions.TolerantIsInRange, p1, p1_id, p2, p2_id, p3, p3_id);
		/// <summary>
		/// Like the double versions, these run separately from any comparison, so a caller needing
		/// a finite float calls both.
		/// </summary>
		public static void IsNotNaN(float value, string id) => That(value, id, SingleConditions.IsNotNaN);
		public static void IsNotInfinity(float value, string id) => That(value, id, SingleConditions.IsNotInfinity);

		/// <summary>
		/// For a string argument, these overloads win over the IEnumerable ones because string is
		/// the more specific type, so StringConditions runs rather than EnumerableConditions.
		/// </summary>
		public static void IsNotEmpty(string value, string id) => That(value, id, StringConditions.IsNotEmpty);
		public static void IsNotLengthy(string value, string id) => That(value, id, StringConditions.IsNotLengthy);
		public static void IsNotHollow(string value, string id) => That(value, id, StringConditions.IsNotHollow);
		/// <summary>
		/// The null check runs first through ObjectConditions&lt;string&gt;, so
		/// StringConditions.IsNotEmpty never receives null on this path; a null value throws from
		/// the first That call.
		/// </summary>
		public static void IsNotNullOrEmpty(string value, string id) { That(value, id, ObjectConditions<string>.IsNotNull); That(value, id, StringConditions.IsNotEmpty); }
		/// <summary>
		/// Order is null, then empty, then IsNotLengthy; each step is decorated on its own, and the
		/// first failure ends the sequence.
		/// </summary>
		public static void IsNotNullOrEmptyOrLengthy(string value, string id) { That(value, id, ObjectConditions<string>.IsNotNull); That(value, id, StringConditions.IsNotEmpty); That(value, id, StringConditions.IsNotLengthy); }
		/// <summary>
		/// Order is null, then empty, then IsNotHollow; a value that fails an earlier check never
		/// reaches the hollow test.
		/// </summary>
		public static void IsNotNullOrEmptyOrHollow(string value, string id) { That(value, id, ObjectConditions<string>.IsNotNull); That(value, id, StringConditions.IsNotEmpty); That(value, id, StringConditions.IsNotHollow); }

		/// <summary>
		/// UInt16 checks keep the same full set of call shapes as the signed groups, so every
		/// integral type offers identical helper names.
		/// </summary>
		public static void IsNonZero(ushort value, string id) => That(value, id, UInt16Conditions.IsNonZero);
		public static void IsNegative(ushort value, string id) => That(value, id, UInt16Conditions.IsNegative);
		public static void IsNonNegative(ushort value, string id) => That(value, id, UInt16Conditions.IsNonNegative);
		public static void IsPositive(ushort value, string id) => That(value, id, UInt16Conditions.IsPositive);
		public static void IsEqualTo(ushort value, string id, ushort param, string p_id) => That(value, id, UInt16Conditions.IsEqualTo, param, p_id);
		public static void IsNotEqualTo(ushort value, string id, ushort param, string p_id) => That(value, id, UInt16Conditions.IsNotEqualTo, param, p_id);
		public static void IsLessThan(ushort value, string id, ushort param, string p_id) => That(value, id, UInt16Conditions.IsLessThan, param, p_id);
		public static void IsLessThanOrEqualTo(ushort value, string id, ushort param, string p_id) => That(value, id, UInt16Conditions.IsLessThanOrEqualTo, param, p_id);
		public static void IsGreaterThan(ushort value, string id, ushort param, string p_id) => That(value, id, UInt16Conditions.IsGreaterThan, param, p_id);
		public static void IsGreaterThanOrEqualTo(ushort value, string id, ushort param, string p_id) => That(value, id, UInt16Conditions.IsGreaterThanOrEqualTo, param, p_id);
		public static void IsInRange(ushort value, string id, ushort p1, string p1_id, ushort p2, string p2_id) => That(value, id, UInt16Conditions.IsInRange, p1, p1_id, p2, p2_id);
		public static void IsNotInRange(ushort value, string id, ushort p1, string p1_id, ushort p2, string p2_id) => That(value, id, UInt16Conditions.IsNotInRange, p1, p1_id, p2, p2_id);
		public static void IsEven(ushort value, string id) => That(value, id, UInt16Conditions.IsEven);
		public static void IsOdd(ushort value, string id) => That(value, id, UInt16Conditions.IsOdd);

		/// <summary>
		/// UInt32 checks. A uint variable binds here, while an int literal alone binds to the Int32
		/// overloads instead.
		/// </summary>
		public static void IsNonZero(uint value, string id) => That(value, id, UInt32Conditions.IsNonZero);
		public static void IsNegative(uint value, string id) => That(value, id, UInt32Conditions.IsNegative);
		public static void IsNonNegative(uint value, string id) => That(value, id, UInt32Conditions.IsNonNegative);
		public static void IsPositive(uint value, string id) => That(value, id, UInt32Conditions.IsPositive);
		public static void IsEqualTo(uint value, string id, uint param, string p_id) => That(value, id, UInt32Conditions.IsEqualTo, param, p_id);
		public static void IsNotEqualTo(uint value, string id, uint param, string p_id) => That(value, id, UInt32Conditions.IsNotEqualTo, param, p_id);
		public static void IsLessThan(uint value, string id, uint param, string p_id) => That(value, id, UInt32Conditions.IsLessThan, param, p_id);
		public static void IsLessThanOrEqualTo(uint value, string id, uint param, string p_id) => That(value, id, UInt32Conditions.IsLessThanOrEqualTo, param, p_id);
		public static void IsGreaterThan(uint value, string id, uint param, string p_id) => That(value, id, UInt32Conditions.IsGreaterThan, param, p_id);
		public static void IsGreaterThanOrEqualTo(uint value, string id, uint param, string p_id) => That(value, id, UInt32Conditions.IsGreaterThanOrEqualTo, param, p_id);
		public static void IsInRange(uint value, string id, uint p1, string p1_id, uint p2, string p2_id) => That(value, id, UInt32Conditions.IsInRange, p1, p1_id, p2, p2_id);
		public static void IsNotInRange(uint value, string id, uint p1, string p1_id, uint p2, string p2_id) => That(value, id, UInt32Conditions.IsNotInRange, p1, p1_id, p2, p2_id);
		public static void IsEven(uint value, string id) => That(value, id, UInt32Conditions.IsEven);
		public static void IsOdd(uint value, string id) => That(value, id, UInt32Conditions.IsOdd);

		/// <summary>
		/// UInt64 checks close the integral groups, with the same sign, comparison, range and
		/// parity helpers as the other integer types.
		/// </summary>
		public static void IsNonZero(ulong value, string id) => That(value, id, UInt64Conditions.IsNonZero);
		public static void IsNegative(ulong value, string id) => That(value, id, UInt64Conditions.IsNegative);
		public static void IsNonNegative(ulong value, string id) => That(value, id, UInt64Conditions.IsNonNegative);
		public static void IsPositive(ulong value, string id) => That(value, id, UInt64Conditions.IsPositive);
		public static void IsEqualTo(ulong value, string id, ulong param, string p_id) => That(value, id, UInt64Conditions.IsEqualTo, param, p_id);
		public static void IsNotEqualTo(ulong value, string id, ulong param, string p_id) => That(value, id, UInt64Conditions.IsNotEqualTo, param, p_id);
		public static void IsLessThan(ulong value, string id, ulong param, string p_id) => That(value, id, UInt64Conditions.IsLessThan, param, p_id);
		public static void IsLessThanOrEqualTo(ulong value, string id, ulong param, string p_id) => That(value, id, UInt64Conditions.IsLessThanOrEqualTo, param, p_id);
		public static void IsGreaterThan(ulong value, string id, ulong param, string p_id) => That(value, id, UInt64Conditions.IsGreaterThan, param, p_id);
		public static void IsGreaterThanOrEqualTo(ulong value, string id, ulong param, string p_id) => That(value, id, UInt64Conditions.IsGreaterThanOrEqualTo, param, p_id);
		public static void IsInRange(ulong value, string id, ulong p1, string p1_id, ulong p2, string p2_id) => That(value, id, UInt64Conditions.IsInRange, p1, p1_id, p2, p2_id);
		public static void IsNotInRange(ulong value, string id, ulong p1, string p1_id, ulong p2, string p2_id) => That(value, id, UInt64Conditions.IsNotInRange, p1, p1_id, p2, p2_id);
		public static void IsEven(ulong value, string id) => That(value, id, UInt64Conditions.IsEven);
		public static void IsOdd(ulong value, string id) => That(value, id, UInt64Conditions.IsOdd);
	}
}
