/*
 * Gathers argument checks behind one static class. The generic That overloads are the working
 * path. Each one hands the value, its id and up to three extra parameters with their ids to an
 * IValidationCondition, such as one of the ByteConditions properties. If Test throws, That passes
 * the exception to CallInfo.DecorateException and rethrows the same exception object. The named
 * checks for each numeric type, string, IEnumerable and reference comparisons have empty bodies,
 * so calling them tests nothing. Methods marked Conditional("DEBUG") vanish from callers compiled
 * without DEBUG, arguments included, while the unmarked numeric checks are still called in every
 * build but do nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Zennorio.ArborSonic3D.Utils.Info;

namespace Zennorio.ArborSonic3D.Utils.Validation
{
    [SuppressMessage("ReSharper", "CompareOfFloatsByEqualityOperator")]
    [SuppressMessage("ReSharper", "CheckNamespace")]
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    [SuppressMessage("ReSharper", "BuiltInTypeReferenceStyle")]
    [SuppressMessage("ReSharper", "LoopCanBeConvertedToQuery")] [SuppressMessage("ReSharper", "ParameterHidesMember")]
    internal class Verify
    {
        /// <summary>
        /// Conditional("DEBUG") makes the compiler drop each call, including evaluation of its
        /// arguments, when the calling code is compiled without DEBUG. An argument expression with
        /// side effects then runs only in debug builds. Even there the empty body leaves the flag
        /// unchecked.
        /// </summary>
        [Conditional("DEBUG")]
        public static void IsTrue(bool value, string id)
        {
            /* EMPTY */
        }
        /// <summary>
        /// This has the same shape as IsTrue. The call survives only in DEBUG builds, and either
        /// flag value passes because nothing reads it.
        /// </summary>
        [Conditional("DEBUG")]
        public static void IsFalse(bool value, string id)
        {
            /* EMPTY */
        }

        /// <summary>
        /// The byte checks carry no Conditional attribute, so calls to them and their argument
        /// evaluation stay in release builds, yet the empty bodies test nothing. A byte argument
        /// binds here by exact match. To make a byte rule actually throw, pass a ByteConditions
        /// property to That.
        /// </summary>
        public static void IsNonZero(byte value, string id)
        {
            /* EMPTY */
        }
        public static void IsNegative(byte value, string id)
        {
            /* EMPTY */
        }
        public static void IsNonNegative(byte value, string id)
        {
            /* EMPTY */
        }
        public static void IsPositive(byte value, string id)
        {
            /* EMPTY */
        }

        /// <summary>
        /// The two-value byte checks take the tested value and a second byte, each with an id
        /// string, and ignore both. ByteConditions.IsEqualTo through IsGreaterThanOrEqualTo perform
        /// the matching tests when routed through That.
        /// </summary>
        public static void IsEqualTo(byte value, string id, byte param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsNotEqualTo(byte value, string id, byte param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsLessThan(byte value, string id, byte param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsLessThanOrEqualTo(byte value, string id, byte param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsGreaterThan(byte value, string id, byte param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsGreaterThanOrEqualTo(byte value, string id, byte param, string p_id)
        {
            /* EMPTY */
        }
        /// <summary>
        /// ByteConditions.IsInRange treats its two limits as an inclusive [p1, p2] span. This
        /// method accepts any combination, even p1 greater than p2, because it reads none of them.
        /// </summary>
        public static void IsInRange(byte value, string id, byte p1, string p1_id, byte p2, string p2_id)
        {
            /* EMPTY */
        }
        public static void IsNotInRange(byte value, string id, byte p1, string p1_id, byte p2, string p2_id)
        {
            /* EMPTY */
        }

        /// <summary>
        /// IsEven and IsOdd exist only for the integer types, not for decimal, double or float.
        /// These byte versions return at once.
        /// </summary>
        public static void IsEven(byte value, string id)
        {
            /* EMPTY */
        }
        public static void IsOdd(byte value, string id)
        {
            /* EMPTY */
        }

        /// <summary>
        /// A decimal variable or a literal with the m suffix binds to these overloads. An int or
        /// other integer argument instead binds to the integer overload of the same name through an
        /// exact or better conversion. No decimal check does any work.
        /// </summary>
        public static void IsNonZero(decimal value, string id)
        {
            /* EMPTY */
        }
        public static void IsNegative(decimal value, string id)
        {
            /* EMPTY */
        }
        public static void IsNonNegative(decimal value, string id)
        {
            /* EMPTY */
        }
        public static void IsPositive(decimal value, string id)
        {
            /* EMPTY */
        }

        /// <summary>
        /// These two-value decimal comparisons return immediately, whatever value and param hold.
        /// </summary>
        public static void IsEqualTo(decimal value, string id, decimal param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsNotEqualTo(decimal value, string id, decimal param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsLessThan(decimal value, string id, decimal param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsLessThanOrEqualTo(decimal value, string id, decimal param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsGreaterThan(decimal value, string id, decimal param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsGreaterThanOrEqualTo(decimal value, string id, decimal param, string p_id)
        {
            /* EMPTY */
        }
        /// <summary>
        /// Like every other overload in the decimal group, the range pair has an empty body, so it
        /// requires no relation between p1 and p2.
        /// </summary>
        public static void IsInRange(decimal value, string id, decimal p1, string p1_id, decimal p2, string p2_id)
        {
            /* EMPTY */
        }
        public static void IsNotInRange(decimal value, string id, decimal p1, string p1_id, decimal p2, string p2_id)
        {
            /* EMPTY */
        }

        /// <summary>
        /// This group reuses the one-value names but adds a second decimal with its id. Overload
        /// resolution separates it from the two-argument forms by the argument count of four, and
        /// like the rest it checks nothing.
        /// </summary>
        public static void IsNonZero(decimal value, string id, decimal param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsNegative(decimal value, string id, decimal param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsNonNegative(decimal value, string id, decimal param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsPositive(decimal value, string id, decimal param, string p_id)
        {
            /* EMPTY */
        }

        /// <summary>
        /// These six-argument forms of the comparison names take two extra decimals, p1 and p2, and
        /// leave both unused.
        /// </summary>
        public static void IsEqualTo(decimal value, string id, decimal p1, string p1_id, decimal p2, string p2_id)
        {
            /* EMPTY */
        }
        public static void IsNotEqualTo(decimal value, string id, decimal p1, string p1_id, decimal p2, string p2_id)
        {
            /* EMPTY */
        }
        public static void IsLessThan(decimal value, string id, decimal p1, string p1_id, decimal p2, string p2_id)
        {
            /* EMPTY */
        }
        public static void IsLessThanOrEqualTo(decimal value, string id, decimal p1, string p1_id, decimal p2, string p2_id)
        {
            /* EMPTY */
        }
        public static void IsGreaterThan(decimal value, string id, decimal p1, string p1_id, decimal p2, string p2_id)
        {
            /* EMPTY */
        }
        public static void IsGreaterThanOrEqualTo(decimal value, string id, decimal p1, string p1_id, decimal p2, string p2_id)
        {
            /* EMPTY */
        }

        /// <summary>
        /// These eight-argument forms add a third decimal, p3, so a decimal call that passes three
        /// extra values resolves here. Nothing is tested.
        /// </summary>
        public static void IsNotInRange(decimal value, string id, decimal p1, string p1_id, decimal p2, string p2_id, decimal p3, string p3_id)
        {
            /* EMPTY */
        }
        public static void IsInRange(decimal value, string id, decimal p1, string p1_id, decimal p2, string p2_id, decimal p3, string p3_id)
        {
            /* EMPTY */
        }


        /// <summary>
        /// The constraint limits T to types implementing IDisposableObject. Because the parameter
        /// is generic, a struct argument is passed without boxing. The call is dropped outside
        /// DEBUG and checks nothing inside it.
        /// </summary>
        [Conditional("DEBUG")]
        public static void IsNotDisposed<T>(T value, string id) where T : IDisposableObject
        {
            /* EMPTY */
        }


        /// <summary>
        /// A double variable or an unsuffixed literal such as 1.5 binds here. A float argument goes
        /// to the float overloads, where it matches exactly. None of the double checks reads its
        /// value.
        /// </summary>
        public static void IsNonZero(double value, string id)
        {
            /* EMPTY */
        }
        public static void IsNegative(double value, string id)
        {
            /* EMPTY */
        }
        public static void IsNonNegative(double value, string id)
        {
            /* EMPTY */
        }
        public static void IsPositive(double value, string id)
        {
            /* EMPTY */
        }

        /// <summary>
        /// The two-value double comparisons ignore both numbers, so NaN, infinities and ordinary
        /// values all return without effect.
        /// </summary>
        public static void IsEqualTo(double value, string id, double param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsNotEqualTo(double value, string id, double param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsLessThan(double value, string id, double param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsLessThanOrEqualTo(double value, string id, double param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsGreaterThan(double value, string id, double param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsGreaterThanOrEqualTo(double value, string id, double param, string p_id)
        {
            /* EMPTY */
        }
        /// <summary>
        /// The double range pair reads neither limit, so the order of p1 and p2 does not matter to
        /// a caller.
        /// </summary>
        public static void IsInRange(double value, string id, double p1, string p1_id, double p2, string p2_id)
        {
            /* EMPTY */
        }
        public static void IsNotInRange(double value, string id, double p1, string p1_id, double p2, string p2_id)
        {
            /* EMPTY */
        }

        /// <summary>
        /// The four-argument forms carry an extra double with its id and are chosen over the
        /// two-argument names by count alone.
        /// </summary>
        public static void IsNonZero(double value, string id, double param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsNegative(double value, string id, double param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsNonNegative(double value, string id, double param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsPositive(double value, string id, double param, string p_id)
        {
            /* EMPTY */
        }

        /// <summary>
        /// The six-argument double forms take p1 and p2 alongside the tested value and compare none
        /// of them.
        /// </summary>
        public static void IsEqualTo(double value, string id, double p1, string p1_id, double p2, string p2_id)
        {
            /* EMPTY */
        }
        public static void IsNotEqualTo(double value, string id, double p1, string p1_id, double p2, string p2_id)
        {
            /* EMPTY */
        }
        public static void IsLessThan(double value, string id, double p1, string p1_id, double p2, string p2_id)
        {
            /* EMPTY */
        }
        public static void IsLessThanOrEqualTo(double value, string id, double p1, string p1_id, double p2, string p2_id)
        {
            /* EMPTY */
        }
        public static void IsGreaterThan(double value, string id, double p1, string p1_id, double p2, string p2_id)
        {
            /* EMPTY */
        }
        public static void IsGreaterThanOrEqualTo(double value, string id, double p1, string p1_id, double p2, string p2_id)
        {
            /* EMPTY */
        }

        /// <summary>
        /// The eight-argument double forms are the only overloads that accept three extra doubles,
        /// and they return at once.
        /// </summary>
        public static void IsNotInRange(double value, string id, double p1, string p1_id, double p2, string p2_id, double p3, string p3_id)
        {
            /* EMPTY */
        }
        public static void IsInRange(double value, string id, double p1, string p1_id, double p2, string p2_id, double p3, string p3_id)
        {
            /* EMPTY */
        }


        /// <summary>
        /// A NaN or infinite double passes through IsNotNaN and IsNotInfinity unchanged because
        /// neither inspects the value. For float arguments the float versions further down are
        /// chosen.
        /// </summary>
        public static void IsNotNaN(double value, string id)
        {
            /* EMPTY */
        }
        public static void IsNotInfinity(double value, string id)
        {
            /* EMPTY */
        }


        /// <summary>
        /// These six checks accept any IEnumerable, such as arrays and lists, and are dropped
        /// outside DEBUG. A string argument binds to the string overloads further down instead,
        /// because string is a more specific match than IEnumerable.
        /// </summary>
        [Conditional("DEBUG")]
        public static void IsNotEmpty(IEnumerable value, string id)
        {
            /* EMPTY */
        }
        [Conditional("DEBUG")]
        public static void IsNotLengthy(IEnumerable value, string id)
        {
            /* EMPTY */
        }
        [Conditional("DEBUG")]
        public static void IsNotHollow(IEnumerable value, string id)
        {
            /* EMPTY */
        }
        /// <summary>
        /// Null is accepted here too. The argument is never enumerated, so a lazily produced
        /// sequence is not started by this call.
        /// </summary>
        [Conditional("DEBUG")]
        public static void IsNotNullOrEmpty(IEnumerable value, string id)
        {
            /* EMPTY */
        }
        [Conditional("DEBUG")]
        public static void IsNotNullOrEmptyOrLengthy(IEnumerable value, string id)
        {
            /* EMPTY */
        }
        /// <summary>
        /// Like its neighbours, this check reads nothing, so null, empty and populated collections
        /// all return normally in debug builds.
        /// </summary>
        [Conditional("DEBUG")]
        public static void IsNotNullOrEmptyOrHollow(IEnumerable value, string id)
        {
            /* EMPTY */
        }


        /// <summary>
        /// A short variable binds here exactly. An integer literal such as 5 has type int and binds
        /// to the int overloads, so these short checks are reached only through short-typed values
        /// or casts.
        /// </summary>
        public static void IsNonZero(short value, string id)
        {
            /* EMPTY */
        }
        public static void IsNegative(short value, string id)
        {
            /* EMPTY */
        }
        public static void IsNonNegative(short value, string id)
        {
            /* EMPTY */
        }
        public static void IsPositive(short value, string id)
        {
            /* EMPTY */
        }

        public static void IsEqualTo(short value, string id, short param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsNotEqualTo(short value, string id, short param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsLessThan(short value, string id, short param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsLessThanOrEqualTo(short value, string id, short param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsGreaterThan(short value, string id, short param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsGreaterThanOrEqualTo(short value, string id, short param, string p_id)
        {
            /* EMPTY */
        }
        /// <summary>
        /// The short range check reads neither limit, and the short comparison checks above ignore
        /// their params the same way.
        /// </summary>
        public static void IsInRange(short value, string id, short p1, string p1_id, short p2, string p2_id)
        {
            /* EMPTY */
        }
        public static void IsNotInRange(short value, string id, short p1, string p1_id, short p2, string p2_id)
        {
            /* EMPTY */
        }

        /// <summary>
        /// The short parity checks return without computing value % 2.
        /// </summary>
        public static void IsEven(short value, string id)
        {
            /* EMPTY */
        }
        public static void IsOdd(short value, string id)
        {
            /* EMPTY */
        }


        /// <summary>
        /// Plain integer literals and int variables bind to this group. None of these int checks
        /// tests its value.
        /// </summary>
        public static void IsNonZero(int value, string id)
        {
            /* EMPTY */
        }
        public static void IsNegative(int value, string id)
        {
            /* EMPTY */
        }
        public static void IsNonNegative(int value, string id)
        {
            /* EMPTY */
        }
        public static void IsPositive(int value, string id)
        {
            /* EMPTY */
        }

        public static void IsEqualTo(int value, string id, int param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsNotEqualTo(int value, string id, int param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsLessThan(int value, string id, int param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsLessThanOrEqualTo(int value, string id, int param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsGreaterThan(int value, string id, int param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsGreaterThanOrEqualTo(int value, string id, int param, string p_id)
        {
            /* EMPTY */
        }
        /// <summary>
        /// With an int value and int limits, this range check is chosen, but the body never
        /// compares value against p1 or p2.
        /// </summary>
        public static void IsInRange(int value, string id, int p1, string p1_id, int p2, string p2_id)
        {
            /* EMPTY */
        }
        public static void IsNotInRange(int value, string id, int p1, string p1_id, int p2, string p2_id)
        {
            /* EMPTY */
        }

        public static void IsEven(int value, string id)
        {
            /* EMPTY */
        }
        public static void IsOdd(int value, string id)
        {
            /* EMPTY */
        }


        /// <summary>
        /// Long variables and literals with the L suffix bind here. An int argument binds to the
        /// int overloads by exact match rather than widening into these.
        /// </summary>
        public static void IsNonZero(long value, string id)
        {
            /* EMPTY */
        }
        public static void IsNegative(long value, string id)
        {
            /* EMPTY */
        }
        public static void IsNonNegative(long value, string id)
        {
            /* EMPTY */
        }
        public static void IsPositive(long value, string id)
        {
            /* EMPTY */
        }

        public static void IsEqualTo(long value, string id, long param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsNotEqualTo(long value, string id, long param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsLessThan(long value, string id, long param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsLessThanOrEqualTo(long value, string id, long param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsGreaterThan(long value, string id, long param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsGreaterThanOrEqualTo(long value, string id, long param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsInRange(long value, string id, long p1, string p1_id, long p2, string p2_id)
        {
            /* EMPTY */
        }
        public static void IsNotInRange(long value, string id, long p1, string p1_id, long p2, string p2_id)
        {
            /* EMPTY */
        }

        public static void IsEven(long value, string id)
        {
            /* EMPTY */
        }
        public static void IsOdd(long value, string id)
        {
            /* EMPTY */
        }


        /// <summary>
        /// The class constraint admits only reference types, so a Nullable&lt;T&gt; value, which is
        /// a struct, cannot be passed. The call is removed outside DEBUG, and the empty body checks
        /// nothing when it is present.
        /// </summary>
        [Conditional("DEBUG")]
        public static void IsNull<T>(T value, string id) where T : class
        {
            /* EMPTY */
        }
        /// <summary>
        /// IsNotNull has the same reference-type limit and the same DEBUG-only, no-op behaviour, so
        /// a null argument passes.
        /// </summary>
        [Conditional("DEBUG")]
        public static void IsNotNull<T>(T value, string id) where T : class
        {
            /* EMPTY */
        }

        /// <summary>
        /// T is inferred from value and other_value together. A call with six arguments picks the
        /// comparer overload below. Nothing is compared, and the call disappears outside DEBUG.
        /// </summary>
        [Conditional("DEBUG")]
        public static void AreEqual<T>(T value, string id, T other_value, string other_id)
        {
            /* EMPTY */
        }
        [Conditional("DEBUG")]
        public static void AreNotEqual<T>(T value, string id, T other_value, string other_id)
        {
            /* EMPTY */
        }


        /// <summary>
        /// The comparer and its id are accepted but never consulted, so passing a null comparer
        /// makes no difference.
        /// </summary>
        [Conditional("DEBUG")]
        public static void AreEqual<T>(T value, string id, T other_value, string other_id, IEqualityComparer<T> comparer, string comparer_id)
        {
            /* EMPTY */
        }
        [Conditional("DEBUG")]
        public static void AreNotEqual<T>(T value, string id, T other_value, string other_id, IEqualityComparer<T> comparer, string comparer_id)
        {
            /* EMPTY */
        }


        /// <summary>
        /// AreSame and AreNotSame are restricted to reference types. They are removed outside DEBUG
        /// and compare nothing when kept.
        /// </summary>
        [Conditional("DEBUG")]
        public static void AreSame<T>(T value, string id, T other_value, string other_id) where T : class
        {
            /* EMPTY */
        }
        [Conditional("DEBUG")]
        public static void AreNotSame<T>(T value, string id, T other_value, string other_id) where T : class
        {
            /* EMPTY */
        }


        /// <summary>
        /// sbyte is the only 8-bit type here that can hold negative values. These overloads are
        /// reached by sbyte-typed arguments and test nothing.
        /// </summary>
        public static void IsNonZero(sbyte value, string id)
        {
            /* EMPTY */
        }
        public static void IsNegative(sbyte value, string id)
        {
            /* EMPTY */
        }
        public static void IsNonNegative(sbyte value, string id)
        {
            /* EMPTY */
        }
        public static void IsPositive(sbyte value, string id)
        {
            /* EMPTY */
        }

        public static void IsEqualTo(sbyte value, string id, sbyte param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsNotEqualTo(sbyte value, string id, sbyte param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsLessThan(sbyte value, string id, sbyte param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsLessThanOrEqualTo(sbyte value, string id, sbyte param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsGreaterThan(sbyte value, string id, sbyte param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsGreaterThanOrEqualTo(sbyte value, string id, sbyte param, string p_id)
        {
            /* EMPTY */
        }
        /// <summary>
        /// The sbyte range checks leave p1 and p2 unread, just as the sbyte comparisons above
        /// ignore their param.
        /// </summary>
        public static void IsInRange(sbyte value, string id, sbyte p1, string p1_id, sbyte p2, string p2_id)
        {
            /* EMPTY */
        }
        public static void IsNotInRange(sbyte value, string id, sbyte p1, string p1_id, sbyte p2, string p2_id)
        {
            /* EMPTY */
        }

        public static void IsEven(sbyte value, string id)
        {
            /* EMPTY */
        }
        public static void IsOdd(sbyte value, string id)
        {
            /* EMPTY */
        }


        /// <summary>
        /// Float variables and literals with the f suffix bind here. No float check evaluates its
        /// value.
        /// </summary>
        public static void IsNonZero(float value, string id)
        {
            /* EMPTY */
        }
        public static void IsNegative(float value, string id)
        {
            /* EMPTY */
        }
        public static void IsNonNegative(float value, string id)
        {
            /* EMPTY */
        }
        public static void IsPositive(float value, string id)
        {
            /* EMPTY */
        }

        public static void IsEqualTo(float value, string id, float param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsNotEqualTo(float value, string id, float param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsLessThan(float value, string id, float param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsLessThanOrEqualTo(float value, string id, float param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsGreaterThan(float value, string id, float param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsGreaterThanOrEqualTo(float value, string id, float param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsInRange(float value, string id, float p1, string p1_id, float p2, string p2_id)
        {
            /* EMPTY */
        }
        public static void IsNotInRange(float value, string id, float p1, string p1_id, float p2, string p2_id)
        {
            /* EMPTY */
        }

        /// <summary>
        /// This group adds a second float with its id and is picked over the two-argument names by
        /// count. Nothing is read.
        /// </summary>
        public static void IsNonZero(float value, string id, float param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsNegative(float value, string id, float param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsNonNegative(float value, string id, float param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsPositive(float value, string id, float param, string p_id)
        {
            /* EMPTY */
        }

        public static void IsEqualTo(float value, string id, float p1, string p1_id, float p2, string p2_id)
        {
            /* EMPTY */
        }
        public static void IsNotEqualTo(float value, string id, float p1, string p1_id, float p2, string p2_id)
        {
            /* EMPTY */
        }
        public static void IsLessThan(float value, string id, float p1, string p1_id, float p2, string p2_id)
        {
            /* EMPTY */
        }
        public static void IsLessThanOrEqualTo(float value, string id, float p1, string p1_id, float p2, string p2_id)
        {
            /* EMPTY */
        }
        public static void IsGreaterThan(float value, string id, float p1, string p1_id, float p2, string p2_id)
        {
            /* EMPTY */
        }
        public static void IsGreaterThanOrEqualTo(float value, string id, float p1, string p1_id, float p2, string p2_id)
        {
            /* EMPTY */
        }

        /// <summary>
        /// The eight-argument float forms accept three extra floats and return at once.
        /// </summary>
        public static void IsNotInRange(float value, string id, float p1, string p1_id, float p2, string p2_id, float p3, string p3_id)
        {
            /* EMPTY */
        }
        public static void IsInRange(float value, string id, float p1, string p1_id, float p2, string p2_id, float p3, string p3_id)
        {
            /* EMPTY */
        }


        /// <summary>
        /// A NaN or infinite float passes both of these checks unchanged because neither inspects
        /// the value.
        /// </summary>
        public static void IsNotNaN(float value, string id)
        {
            /* EMPTY */
        }
        public static void IsNotInfinity(float value, string id)
        {
            /* EMPTY */
        }


        /// <summary>
        /// These are the string versions of the IEnumerable checks. A null literal also resolves
        /// here rather than to the IEnumerable form, because string converts to IEnumerable and is
        /// therefore the better target. All of them are dropped outside DEBUG and test nothing.
        /// </summary>
        [Conditional("DEBUG")]
        public static void IsNotEmpty(string value, string id)
        {
            /* EMPTY */
        }
        [Conditional("DEBUG")]
        public static void IsNotLengthy(string value, string id)
        {
            /* EMPTY */
        }
        [Conditional("DEBUG")]
        public static void IsNotHollow(string value, string id)
        {
            /* EMPTY */
        }
        /// <summary>
        /// Unlike string.IsNullOrEmpty, this method inspects nothing, so null and "" both return
        /// normally.
        /// </summary>
        [Conditional("DEBUG")]
        public static void IsNotNullOrEmpty(string value, string id)
        {
            /* EMPTY */
        }
        [Conditional("DEBUG")]
        public static void IsNotNullOrEmptyOrLengthy(string value, string id)
        {
            /* EMPTY */
        }
        [Conditional("DEBUG")]
        public static void IsNotNullOrEmptyOrHollow(string value, string id)
        {
            /* EMPTY */
        }


        /// <summary>
        /// A char argument binds to these ushort overloads. char converts implicitly to ushort, and
        /// ushort is a better target than the wider integer types. The checks still do nothing.
        /// </summary>
        public static void IsNonZero(ushort value, string id)
        {
            /* EMPTY */
        }
        public static void IsNegative(ushort value, string id)
        {
            /* EMPTY */
        }
        public static void IsNonNegative(ushort value, string id)
        {
            /* EMPTY */
        }
        public static void IsPositive(ushort value, string id)
        {
            /* EMPTY */
        }

        public static void IsEqualTo(ushort value, string id, ushort param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsNotEqualTo(ushort value, string id, ushort param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsLessThan(ushort value, string id, ushort param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsLessThanOrEqualTo(ushort value, string id, ushort param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsGreaterThan(ushort value, string id, ushort param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsGreaterThanOrEqualTo(ushort value, string id, ushort param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsInRange(ushort value, string id, ushort p1, string p1_id, ushort p2, string p2_id)
        {
            /* EMPTY */
        }
        public static void IsNotInRange(ushort value, string id, ushort p1, string p1_id, ushort p2, string p2_id)
        {
            /* EMPTY */
        }

        public static void IsEven(ushort value, string id)
        {
            /* EMPTY */
        }
        public static void IsOdd(ushort value, string id)
        {
            /* EMPTY */
        }


        /// <summary>
        /// uint variables and literals with the U suffix bind here, and none of these checks reads
        /// its value.
        /// </summary>
        public static void IsNonZero(uint value, string id)
        {
            /* EMPTY */
        }
        public static void IsNegative(uint value, string id)
        {
            /* EMPTY */
        }
        public static void IsNonNegative(uint value, string id)
        {
            /* EMPTY */
        }
        public static void IsPositive(uint value, string id)
        {
            /* EMPTY */
        }

        public static void IsEqualTo(uint value, string id, uint param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsNotEqualTo(uint value, string id, uint param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsLessThan(uint value, string id, uint param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsLessThanOrEqualTo(uint value, string id, uint param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsGreaterThan(uint value, string id, uint param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsGreaterThanOrEqualTo(uint value, string id, uint param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsInRange(uint value, string id, uint p1, string p1_id, uint p2, string p2_id)
        {
            /* EMPTY */
        }
        public static void IsNotInRange(uint value, string id, uint p1, string p1_id, uint p2, string p2_id)
        {
            /* EMPTY */
        }

        public static void IsEven(uint value, string id)
        {
            /* EMPTY */
        }
        public static void IsOdd(uint value, string id)
        {
            /* EMPTY */
        }


        /// <summary>
        /// ulong arguments match this last numeric group exactly. The bodies are empty like those
        /// of the other unsigned groups.
        /// </summary>
        public static void IsNonZero(ulong value, string id)
        {
            /* EMPTY */
        }
        public static void IsNegative(ulong value, string id)
        {
            /* EMPTY */
        }
        public static void IsNonNegative(ulong value, string id)
        {
            /* EMPTY */
        }
        public static void IsPositive(ulong value, string id)
        {
            /* EMPTY */
        }

        public static void IsEqualTo(ulong value, string id, ulong param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsNotEqualTo(ulong value, string id, ulong param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsLessThan(ulong value, string id, ulong param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsLessThanOrEqualTo(ulong value, string id, ulong param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsGreaterThan(ulong value, string id, ulong param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsGreaterThanOrEqualTo(ulong value, string id, ulong param, string p_id)
        {
            /* EMPTY */
        }
        public static void IsInRange(ulong value, string id, ulong p1, string p1_id, ulong p2, string p2_id)
        {
            /* EMPTY */
        }
        public static void IsNotInRange(ulong value, string id, ulong p1, string p1_id, ulong p2, string p2_id)
        {
            /* EMPTY */
        }

        public static void IsEven(ulong value, string id)
        {
            /* EMPTY */
        }
        public static void IsOdd(ulong value, string id)
        {
            /* EMPTY */
        }


        /// <summary>
        /// In DEBUG builds, this is a check that actually runs. For example, That(b, "b",
        /// ByteConditions.IsNonZero) with b = 0 makes Test raise ArgumentOutOfRangeException.
        /// Outside DEBUG, the whole call and its argument evaluation are removed.
        /// </summary>
        [Conditional("DEBUG")]
        public static void That<T>(T value, string id, IValidationCondition<T> condition)
        {
            try
            {
                // A null condition makes this line throw NullReferenceException, which the catch
                // below handles like any failed rule.
                condition.Test(value, id);
            }
            catch (Exception ex)
            {
                // If DecorateException itself throws, that new exception propagates instead of the
                // original one.
                CallInfo.DecorateException(ex);

                // A bare throw rethrows the same exception object with its original stack trace,
                // so the caller still sees where Test failed. Writing throw ex would reset the
                // trace to this line.
                throw;
            }
        }

        /// <summary>
        /// T and P are inferred from value, condition and param. For example, That(count, "count",
        /// ByteConditions.IsLessThan, limit, "limit") with byte values count = 7 and limit = 5
        /// fails because 7 &gt;= 5. The resulting ArgumentOutOfRangeException is decorated and
        /// rethrown. With count = 4, the call returns normally.
        /// </summary>
        [Conditional("DEBUG")]
        public static void That<T, P>(T value, string id, IValidationCondition<T, P> condition, P param, string p_id)
        {
            try
            {
                condition.Test(value, id, param, p_id);
            }
            catch (Exception ex)
            {

                // Because the catch takes Exception, any exception raised inside Test passes
                // through DecorateException, not only rule failures.
                CallInfo.DecorateException(ex);

                throw;
            }
        }

        /// <summary>
        /// This form pairs with three-type-argument conditions such as ByteConditions.IsInRange.
        /// With value 25 and limits 10 and 20, the inclusive test fails and the exception is
        /// decorated and rethrown, while 10 or 20 would pass.
        /// </summary>
        [Conditional("DEBUG")]
        public static void That<T, P1, P2>(T value, string id, IValidationCondition<T, P1, P2> condition, P1 param1, string p1_id, P2 param2, string p2_id)
        {
            try
            {
                // Arguments go to Test in the order the interface declares: value and id first,
                // then each parameter followed by its id.
                condition.Test(value, id, param1, p1_id, param2, p2_id);
            }
            catch (Exception ex)
            {
                CallInfo.DecorateException(ex);

                throw;
            }
        }

        /// <summary>
        /// This form takes conditions with three extra parameters, a shape none of the
        /// ByteConditions properties has. The catch and rethrow work as in the other That
        /// overloads.
        /// </summary>
        [Conditional("DEBUG")]
        public static void That<T, P1, P2, P3>(T value, string id, IValidationCondition<T, P1, P2, P3> condition, P1 param1, string p1_id, P2 param2, string p2_id, P3 param3, string p3_id)
        {
            try
            {
                condition.Test(value, id, param1, p1_id, param2, p2_id, param3, p3_id);
            }
            catch (Exception ex)
            {
                CallInfo.DecorateException(ex);

                // Rethrowing without an operand keeps the exception's type and trace exactly as
                // Test produced them.
                throw;
            }
        }
    }
}
