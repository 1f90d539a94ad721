/*
 * Represents a three-part application version that must be non-negative, built from components or
 * parsed from the invariant "major.minor.revision" text. Ordering compares components numerically,
 * starting with major. Every comparison and equality operator, and both Equals overloads, are
 * built on CompareTo, so they always agree.
 */
namespace Zennorio.Common {
	using System;
	using System.Globalization;

	using Mechanical.Core;

	using static Mechanical.Conditions.ConditionsExtensions;

	// A Version for applications: major.minor.revision
	internal struct ApplicationVersion : IComparable<ApplicationVersion>, IEquatable<ApplicationVersion> {
		/// <summary>
		/// Every component must be non-negative, so this is the lowest possible version;
		/// default(ApplicationVersion) also equals it.
		/// </summary>
		public static readonly ApplicationVersion Zero = new ApplicationVersion(0, 0, 0);

		private readonly int major;
		private readonly int minor;
		private readonly int revision;

		/// <summary>
		/// Rejects any negative component. On any failure the catch attaches all three arguments to
		/// the exception and rethrows it with its stack intact.
		/// </summary>
		public ApplicationVersion(int major, int minor, int revision) {
			try {
				if (major < 0) {
					throw new ArgumentOutOfRangeException(nameof(major)).StoreFileLine();
				}

				if (minor < 0) {
					throw new ArgumentOutOfRangeException(nameof(minor)).StoreFileLine();
				}

				if (revision < 0) {
					throw new ArgumentOutOfRangeException(nameof(revision)).StoreFileLine();
				}

				this.major = major;
				this.minor = minor;
				this.revision = revision;
			} catch (Exception exc) {
				exc.Store(nameof(major), major);
				exc.Store(nameof(minor), minor);
				exc.Store(nameof(revision), revision);

				throw;
			}
		}

		public int Major => major;
		public int Minor => minor;
		public int Revision => revision;

		/// <summary>
		/// Uses the invariant culture, so the output is the same text that Parse accepts.
		/// </summary>
		public override string ToString() => SafeString.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}", Major, Minor, Revision);

		private static char[] separators = new char[] { '.' };

		public static ApplicationVersion Parse(String fullVersion) {
			try {
				if (fullVersion == null) {
					throw new ArgumentNullException(nameof(fullVersion)).StoreFileLine();
				}

				var components = fullVersion.Split(separators);

				if (components.Length != 3) {
					throw new FormatException("Invalid number of components! (3 expected)")
						.Store("components", components);
				}

				if ((!int.TryParse(components[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out int major))
					|| (!int.TryParse(components[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out int minor))
					|| (!int.TryParse(components[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out int revision))) {
					throw new FormatException("Could not parse a component!")
						.Store("components", components);
				}

				return new ApplicationVersion(major, minor, revision);
			} catch (Exception exc) {
				exc.Store(nameof(fullVersion), fullVersion);
				throw;
			}
		}

		/// <summary>
		/// Compares numerically, major first, then minor, then revision. So 1.10.0 is greater than
		/// 1.9.5, because minor 10 beats 9 and the revisions are never reached.
		/// </summary>
		public int CompareTo(ApplicationVersion other) {
			int result = this.Major.CompareTo(other.Major);
			if (result != 0) {
				return result;
			}

			result = this.Minor.CompareTo(other.Minor);
			if (result != 0) {
				return result;
			}

			result = this.Revision.CompareTo(other.Revision);
			return result;
		}

		public static bool operator <(ApplicationVersion left, ApplicationVersion right) {
			return left.CompareTo(right) < 0;
		}

		public static bool operator >=(ApplicationVersion left, ApplicationVersion right) {
			return !(left < right);
		}

		public static bool operator >(ApplicationVersion left, ApplicationVersion right) {
			return left.CompareTo(right) > 0;
		}

		public static bool operator <=(ApplicationVersion left, ApplicationVersion right) {
			return !(left > right);
		}

		public bool Equals(ApplicationVersion other) {
			return CompareTo(other) == 0;
		}

		public static bool operator ==(ApplicationVersion left, ApplicationVersion right) {
			return left.Equals(right);
		}

		public static bool operator !=(ApplicationVersion left, ApplicationVersion right) {
			return !(left == right);
		}

		public override bool Equals(object other) {
			return (other is ApplicationVersion) && Equals((ApplicationVersion) other);
		}

		/// <summary>
		/// Equal versions have equal components, so XORing the component hashes keeps the hash
		/// consistent with Equals.
		/// </summary>
		public override int GetHashCode() {
			return this.Major.GetHashCode() ^ this.Minor.GetHashCode() ^ this.Revision.GetHashCode();
		}
	}
}
