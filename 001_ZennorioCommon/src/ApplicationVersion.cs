/*
 * Represents a three-part version number made of non-negative integers. It is parsed from and
 * printed as dotted text such as "1.4.12", using the invariant culture. All validation happens in
 * the constructor, and Parse ends by calling it, so parsed values get the same range checks.
 * Ordering compares major, then minor, then revision, and equality and every operator are built on
 * that one CompareTo.
 */
using System;
using System.Globalization;
using Mechanical.Conditions;
using Mechanical.Core;

namespace Zennorio.Common
{
	/// <summary>
	/// Immutable type holding application major, minor and revision numbers, typically for version closely related with build.
	/// See http://semver.org for a starting point on revision numbering (this class however does not conform to the specification).
	/// </summary>
	public struct ApplicationVersion : IComparable<ApplicationVersion>, IEquatable<ApplicationVersion>
	{
		#region Constants

		/// <summary>
		/// Split on single dots, so a text with more or fewer than two dots does not give three
		/// components and Parse rejects it.
		/// </summary>
		private static char[] separators = new char[] { '.' };

		#endregion // :: Constants

		#region Fields

		private readonly int major;
		private readonly int minor;
		private readonly int revision;

		#endregion // :: Fields

		#region Static Properties

		/// <summary>
		/// Special case returned for an instance of <see cref="ApplicationVersion"/> with all numbers (major, minor, revision) set to zero.
		/// </summary>
		public static readonly ApplicationVersion Zero = new ApplicationVersion(0, 0, 0);

		#endregion // :: Static Properties

		#region Constructors

		/// <summary>
		/// Rejects any negative part but allows zero, so Zero (0.0.0) is the smallest value that
		/// can exist.
		/// </summary>
		public ApplicationVersion(int major, int minor, int revision)
		{
			try
			{
				if (major < 0)
					throw new ArgumentOutOfRangeException(nameof(major)).StoreFileLine();
				if (minor < 0)
					throw new ArgumentOutOfRangeException(nameof(minor)).StoreFileLine();
				if (revision < 0)
					throw new ArgumentOutOfRangeException(nameof(revision)).StoreFileLine();

				this.major = major;
				this.minor = minor;
				this.revision = revision;
			}
			catch (Exception ex)
			{
				// Attaches all three arguments to whatever was thrown, then rethrows with the
				// original stack trace kept.
				ex.Store(nameof(major), major)
					.Store(nameof(minor), minor)
					.Store(nameof(revision), revision);
				throw;
			}
		}

		#endregion // :: Constructors

		#region Properties

		public int Major
		{
			get { return major; }
		}

		public int Minor
		{
			get { return minor; }
		}

		public int Revision
		{
			get { return revision; }
		}

		#endregion // :: Properties

		#region Methods

		public override string ToString()
		{
			return SafeString.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}", Major, Minor, Revision);
		}

		public static ApplicationVersion Parse(string fullVersion)
		{
			try
			{
				if (fullVersion == null)
					throw new ArgumentNullException(nameof(fullVersion)).StoreFileLine();
				var components = fullVersion.Split(separators);
				if (components.Length != 3)
					throw new FormatException("Invalid number of components! (3 expected)").Store(nameof(components), components);
				int major, minor, revision;
				// NumberStyles.Integer accepts surrounding whitespace and a leading sign. So " 2.
				// 0 .1" parses, while "1.-2.3" passes this check and is then rejected by the
				// constructor with ArgumentOutOfRangeException instead of FormatException.
				if (
					!int.TryParse(components[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out major)
					|| !int.TryParse(components[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out minor)
					|| !int.TryParse(components[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out revision)
					)
					throw new FormatException("Could not parse a component!").Store(nameof(components), components);
				return new ApplicationVersion(major, minor, revision);
			}
			catch (Exception ex)
			{
				// Every failure leaves Parse with the raw input text attached, including the
				// FormatExceptions above.
				ex.Store(nameof(fullVersion), fullVersion);
				throw;
			}
		}

		#endregion // :: Methods

		#region IComparable

		/// <summary>
		/// Compares part by part and returns at the first difference, so 2.0.0 is greater than
		/// 1.9.99 because the major parts already differ.
		/// </summary>
		public int CompareTo(ApplicationVersion other)
		{
			var majorComparison = Major.CompareTo(other.Major);
			if (majorComparison != 0)
				return majorComparison;
			var minorComparison = Minor.CompareTo(other.Minor);
			if (minorComparison != 0)
				return minorComparison;
			var revComparison = Revision.CompareTo(other.Revision);
			return revComparison;
		}

		public static bool operator <(ApplicationVersion left, ApplicationVersion right)
		{
			return left.CompareTo(right) < 0;
		}

		/// <summary>
		/// &gt;= and &lt;= are the negations of &lt; and &gt;, which matches CompareTo because it
		/// gives a total order.
		/// </summary>
		public static bool operator >=(ApplicationVersion left, ApplicationVersion right)
		{
			return !(left < right);
		}

		public static bool operator >(ApplicationVersion left, ApplicationVersion right)
		{
			return left.CompareTo(right) > 0;
		}

		public static bool operator <=(ApplicationVersion left, ApplicationVersion right)
		{
			return !(left > right);
		}

		#endregion // :: IComparable

		#region IEquatable

		/// <summary>
		/// Two versions are equal exactly when all three parts match, which keeps Equals consistent
		/// with CompareTo.
		/// </summary>
		public bool Equals(ApplicationVersion other)
		{
			return CompareTo(other) == 0;
		}

		public static bool operator ==(ApplicationVersion left, ApplicationVersion right)
		{
			return left.Equals(right);
		}

		public static bool operator !=(ApplicationVersion left, ApplicationVersion right)
		{
			return !(left == right);
		}

		public override bool Equals(object other)
		{
			return other is ApplicationVersion && Equals((ApplicationVersion)other);
		}

		public override int GetHashCode()
		{
			// XOR keeps equal versions on equal hashes. Because XOR ignores order, 1.2.3 and 2.1.3
			// also share a hash, though Equals still tells them apart.
			return Major.GetHashCode() ^ Minor.GetHashCode() ^ Revision.GetHashCode();
		}

		#endregion // :: IEquatable
	}
}
