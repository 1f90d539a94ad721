/*
 * Extension methods for LINQ to XML that find children by local name, walk or build element paths,
 * write and read values as invariant-culture text, and load, save and copy project documents. The
 * Find methods accept a null element and yield nothing for it. FindFirst with a path and AddOrFind
 * both go through GetPath, which steps through one name at a time. Each Write method has a
 * matching Read method that uses the same text format. LoadProject checks the root/Project layout
 * and the version attribute that ToProjectRoot writes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Zennorio.F3DModel
{
	public static class XElementHelper
	{
		/// <summary>
		/// Children are matched ordinally on the local name only, so case matters and namespaces
		/// are ignored.
		/// </summary>
		public static readonly StringComparer NameComparer = StringComparer.Ordinal;

		public const int FormatVersion_Original = 0;
		//Latest version
		public const int FormatVersion_Current = 1;

		/// <summary>
		/// Accepts only ASCII letters, digits and underscores, with a letter or underscore first,
		/// and rejects any name starting with "xml" in any case. For example, "_a1" passes, while
		/// "1a", "a-b" and "XmlData" fail.
		/// </summary>
		public static bool IsValidName(string str)
		{
			bool IsEitherLetter(char ch, char c1, char c2)
			{
				return ch == c1 || ch == c2;
			}

			if (string.IsNullOrEmpty(str))
				return false;

			if (!IsLetter(str[0]) && str[0] != '_')
				return false;

			for (int i = 1; i < str.Length; i++)
				if (!IsLetter(str[i]) && !IsDigit(str[i]) && str[i] != '_')
					return false;

			//XML names cannot start with the string "xml" case insensitively
			if (str.Length >= 3 &&
				IsEitherLetter(str[0], 'x', 'X') &&
				IsEitherLetter(str[1], 'm', 'M') &&
				IsEitherLetter(str[2], 'l', 'L'))
				return false;

			return true;
		}

		static bool IsLetter(char ch)
		{
			return ('a' <= ch && ch <= 'z') || ('A' <= ch && ch <= 'Z');
		}

		static bool IsDigit(char ch)
		{
			return ('0' <= ch && ch <= '9');
		}

		/// <summary>
		/// A null element gives an empty sequence instead of throwing.
		/// </summary>
		public static IEnumerable<XElement> FindAll(this XElement element)
		{
			if (element != null)
				foreach (XElement child in element.Elements())
					yield return child;
		}

		public static IEnumerable<XElement> FindAll(this XElement element, string name)
		{
			if (element != null)
				foreach (XElement child in element.Elements())
					if (NameComparer.Equals(child.Name.LocalName, name))
						yield return child;
		}

		/// <summary>
		/// Walks the path recursively: each child matching the first name is searched with the
		/// remaining names. So the path "A", "B" yields every B under every A, in document order.
		/// </summary>
		public static IEnumerable<XElement> FindAll(this XElement element, params string[] path)
		{
			if ((path?.Length ?? 0) == 0)
				throw new ArgumentException("Empty paths are invalid!");

			foreach (XElement child in FindAll(element, path[0]))
			{
				if (path.Length == 1)
					yield return child;
				else
				{
					var nextpath = path.Skip(1).ToArray();

					foreach (XElement grandchild in FindAll(child, nextpath))
						yield return grandchild;
				}
			}
		}

		public static XElement FindFirst(this XElement element, string name)
		{
			var variable = FindAll(element, name);
			if (variable == null) //if FindAll() returns null, we should return a null XElement
				return null;
			else
				return variable.FirstOrDefault();
		}

		/// <summary>
		/// A call with one string argument binds to the name overload above, so this overload is
		/// reached with several names or an explicit array.
		/// </summary>
		public static XElement FindFirst(this XElement element, params string[] path)
		{
			return GetPath(element, path, false);
		}

		public static XElement AddOrFind(this XElement element, params string[] path)
		{
			return GetPath(element, path, true);
		}

		/// <summary>
		/// Follows the first match at each step. With addMissing, a missing step is appended as a
		/// new child of the last element found, and the walk continues inside it; for example, "A",
		/// "B" on an element that has A but no B adds B under the first A. Names are validated only
		/// for elements being created, so existing elements with other names can still be found.
		/// </summary>
		static XElement GetPath(XElement element, string[] path, bool addMissing)
		{
			if (path == null || path.Length == 0)
				throw new ArgumentException("Empty paths are invalid!");

			XElement current = element;

			foreach (string name in path)
			{
				XElement parent = current;
				// Resolves to the single-name FindFirst, so the first child with that local name
				// is followed.
				current = current.FindFirst(name);

				if (current == null)
				{
					if (!addMissing)
						return null;

					if (!IsValidName(name))
						throw new ArgumentException("Invalid name \"" + name + "\" in path \"" + string.Join("/", path) + "\"!");

					XElement newChild = new XElement(name);
					parent.Add(newChild);
					current = newChild;
				}
			}

			return current;
		}

		/******************************************************************************/

		public static XElement Write(this XElement element, string value)
		{
			element.Value = value;
			return element;
		}

		public static XElement Write(this XElement element, int value)
		{
			return Write(element,
				value.ToString(CultureInfo.InvariantCulture));
		}

		public static XElement Write(this XElement element, long value)
		{
			return Write(element,
				value.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// G9 and G17 write enough digits for the float or double to parse back to the same value.
		/// </summary>
		public static XElement Write(this XElement element, float value)
		{
			return Write(element,
				value.ToString("G9", CultureInfo.InvariantCulture));
		}

		public static XElement Write(this XElement element, double value)
		{
			return Write(element,
				value.ToString("G17", CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// The K specifier writes "Z" for UTC values, an offset for local values and nothing for
		/// unspecified ones.
		/// </summary>
		const string DateTimeFormat = "yyyy-MM-ddTHH:mm:ssK";

		public static XElement Write(this XElement element, DateTime value)
		{
			return Write(element,
				value.ToString(DateTimeFormat, CultureInfo.InvariantCulture));
		}

		public static XElement Write(this XElement element, bool value)
		{
			// Lower-cased to "true" or "false"; bool.Parse in ReadBoolean accepts either case.
			return Write(element,
				value.ToString(CultureInfo.InvariantCulture).ToLowerInvariant());
		}

		/******************************************************************************/

		public static int ReadInt32(this XElement element)
		{
			// Throws on empty or badly formatted text. Parsing uses the invariant culture, the
			// same one the Write methods use.
			return int.Parse(element.Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
		}

		public static long ReadInt64(this XElement element)
		{
			return long.Parse(element.Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
		}

		public static float ReadSingle(this XElement element)
		{
			return float.Parse(element.Value, NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		public static double ReadDouble(this XElement element)
		{
			return double.Parse(element.Value, NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		public static bool TryReadDateTime(this XElement element, out DateTime datetime)
		{
			// The parsed value is converted to UTC. Text that does not match DateTimeFormat
			// returns false instead of throwing.
			return DateTime.TryParseExact(element.Value, DateTimeFormat,
				CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal,
				out datetime);
		}

		public static bool ReadBoolean(this XElement element)
		{
			return bool.Parse(element.Value);
		}

		public static string ReadString(this XElement element, string childName)
		{
			// If the child is missing, the child-name readers throw an ArgumentException naming
			// both elements; otherwise they hand the child to the element readers above.
			var child = element.FindFirst(childName);

			if (child == null)
				throw new ArgumentException(string.Format("Element \"{0}\" does not have a child named \"{1}\"!", element.Name, childName));

			return child.Value;
		}

		public static int ReadInt32(this XElement element, string childName)
		{
			var child = element.FindFirst(childName);

			if (child == null)
				throw new ArgumentException(string.Format("Element \"{0}\" does not have a child named \"{1}\"!", element.Name, childName));

			return ReadInt32(child);
		}

		public static long ReadInt64(this XElement element, string childName)
		{
			var child = element.FindFirst(childName);

			if (child == null)
				throw new ArgumentException(string.Format("Element \"{0}\" does not have a child named \"{1}\"!", element.Name, childName));

			return ReadInt64(child);
		}

		public static float ReadSingle(this XElement element, string childName)
		{
			var child = element.FindFirst(childName);

			if (child == null)
				throw new ArgumentException(string.Format("Element \"{0}\" does not have a child named \"{1}\"!", element.Name, childName));

			return ReadSingle(child);
		}

		public static double ReadDouble(this XElement element, string childName)
		{
			var child = element.FindFirst(childName);

			if (child == null)
				throw new ArgumentException(string.Format("Element \"{0}\" does not have a child named \"{1}\"!", element.Name, childName));

			return ReadDouble(child);
		}

		public static bool TryReadDateTime(this XElement element, string childName, out DateTime datetime)
		{
			var child = element.FindFirst(childName);

			// Unlike the other child readers, this one returns false with a default DateTime when
			// the child is missing.
			if (child != null)
				return child.TryReadDateTime(out datetime);

			datetime = default(DateTime);
			return false;
		}

		public static bool ReadBoolean(this XElement element, string childName)
		{
			var child = element.FindFirst(childName);

			if (child == null)
				throw new ArgumentException(string.Format("Element \"{0}\" does not have a child named \"{1}\"!", element.Name, childName));

			return ReadBoolean(child);
		}

		/******************************************************************************/

		public static XElement LoadRoot(Stream stream)
		{
			if (stream == null)
				throw new ArgumentNullException(nameof(stream));

			XDocument document;

			// The stream is disposed here even if loading fails, so callers must not use it
			// afterwards.
			using (stream)
			{
				// SetLineInfo keeps line positions on the loaded nodes.
				document = XDocument.Load(
					stream,
					LoadOptions.SetLineInfo);
			}

			return document.Root;
		}

		public static XElement LoadProject(Stream stream)
		{
			if (stream == null)
				throw new ArgumentNullException(nameof(stream));

			XElement root = LoadRoot(stream);

			if (!NameComparer.Equals(root.Name.LocalName, "root"))
				throw new FormatException("Root element is not named \"root\"!");

			XElement[] projects = root.FindAll("Project").ToArray();

			// Requires exactly one Project child: zero or several both throw.
			if ((projects?.Length ?? 0) != 1)
				throw new FormatException(
					string.Format(
						"There should be exactly one \"root/Project\" element, but there are {0}!",
						(projects?.Length ?? 0)));

			string versionString = projects[0].Attribute("version")?.Value;
			int version;
			// A missing or empty version attribute counts as version 0, and non-numeric text
			// throws from int.Parse. Older versions are accepted; only versions above
			// FormatVersion_Current are rejected.
			if (string.IsNullOrEmpty(versionString))
				version = 0;
			else
				version = int.Parse(versionString, NumberStyles.Integer, CultureInfo.InvariantCulture);
			if (version > FormatVersion_Current)
				throw new FormatException(
					string.Format(
						"Unsupported F3DX file format! (Expected format version {0}, but found {1}.)",
						FormatVersion_Current,
						version));

			return projects[0];
		}

		public static void SaveRoot(Stream stream, XElement root)
		{
			if (root == null)
				throw new ArgumentNullException(nameof(root));

			// The stream is left open here, unlike in LoadRoot.
			root.Save(stream, SaveOptions.None);
		}

		public static XElement ToProjectRoot(params XElement[] elements)
		{
			// Stamps FormatVersion_Current, so a document built here passes the version check in
			// LoadProject.
			return new XElement("root",
				new XElement("Project",
					new XAttribute("version", FormatVersion_Current),
					elements));
		}

		public static XElement Clone(this XElement element)
		{
			if (element == null)
				return null;

			// Copies by writing the element to unformatted text and parsing it back, so the copy
			// shares no nodes with the source. Line information is not carried over, because
			// LoadOptions.None is used.
			return XElement.Parse(
				element.ToString(SaveOptions.DisableFormatting),
				LoadOptions.None);
		}

		public static XElement CloneOrCreate(this XElement element, string name)
		{
			if (element == null)
				return new XElement(name);

			// The clone keeps its attributes and children and takes the new name; a null source
			// gives an empty element with that name instead.
			XElement clone = element.Clone();
			clone.Name = name;
			return clone;
		}

		public static void RemoveAll(this XElement element, string name)
		{
			// The matches are copied into a list first, so no child is removed while the lazy
			// query is still walking the children.
			foreach (var child in element.FindAll(name).ToList())
				child.Remove();
		}
	}
}
