/*
 * Validates setting field names and path elements, produces an endless series of candidate field
 * names, resolves relative paths through a setting tree, and deep-copies setting nodes.
 * IsValidName and IsValidPathElement first reject null, empty and edge-whitespace input. They then
 * call internal checks that assume a non-empty string. UniqueNames drives GetVariationsFrom with a
 * growing list of character enumerators, one per character position. GetNodeAt walks a SettingPath
 * element by element from a start node, and Clone recurses over objects and typed arrays, choosing
 * each copy's concrete class from the node's type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Zennorio.ArborSonic3D.Utils.Collections;
using Zennorio.ArborSonic3D.Utils.Validation;

namespace Zennorio.ArborSonic3D.Utils.IO.Settings {
    /// <summary>
    /// Static container of helper methods regarding <see cref="ISettingNode"/>s.
    /// </summary>
    public static class Setting {
        /// <summary>
        /// Determines whether <paramref name="name"/> is a valid object field name.
        /// </summary>
        /// <param name="name">Object field name, requiring checking.</param>
        /// <returns>
        /// <c>true</c>, <b>iff</b> <paramref name="name"/> is a valid object field name.
        /// </returns>
        public static bool IsValidName(string name) {
            // Null and empty must be rejected here because the internal check reads index 0
            // without testing the length.
            if (string.IsNullOrEmpty(name)) {
                return false;
            }

            // A leading or trailing whitespace character rejects the name, e.g. " a" or "a ".
            if (char.IsWhiteSpace(name, 0) ||
                char.IsWhiteSpace(name, name.Length - 1))
            {
                return false;
            }

            return Setting.IsValidNotNullOrEmptyOrLengthyName(name);
        }
        /// <summary>
        /// Requires a non-empty string. The first character must be an ASCII letter or an
        /// underscore, and each later one may also be an ASCII digit, so "_x1" passes while "1x"
        /// and "é" fail.
        /// </summary>
        internal static bool IsValidNotNullOrEmptyOrLengthyName(string sName) {
            char c = sName[0];
            if (!Setting.IsEnglishLetter(c) && !Setting.IsValidSpecialCharacter(c)) {
                return false;
            }

            for (int i = 1; i < sName.Length; ++i) {
                c = sName[i];
                if (!Setting.IsEnglishLetter(c) &&
                    !Setting.IsNumber(c) &&
                    !Setting.IsValidSpecialCharacter(c))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Only the two ASCII ranges count, so letters from other alphabets are rejected.
        /// </summary>
        static bool IsEnglishLetter(char ch) {
            return 'a' <= ch && ch <= 'z' || 'A' <= ch && ch <= 'Z';
        }

        static bool IsNumber(char ch) {
            return '0' <= ch && ch <= '9';
        }

        static bool IsValidSpecialCharacter(char ch) {
            return ch == '_';
        }

        /// <summary>
        /// Determines whether <paramref name="sElement"/> is an individual element of a child path.
        /// </summary>
        /// <param name="sElement">Object field name, requiring checking.</param>
        /// <returns>
        /// <c>true</c>, <b>iff</b> <paramref name="sElement"/> is a valid individual path element.
        /// </returns>
        public static bool IsValidPathElement(string sElement) {
            if (string.IsNullOrEmpty(sElement)) {
                return false;
            }

            if (char.IsWhiteSpace(sElement, 0) ||
                char.IsWhiteSpace(sElement, sElement.Length - 1))
            {
                return false;
            }

            return Setting.IsValidNotNullOrEmptyOrLengthyPathElement(sElement);
        }
        /// <summary>
        /// Requires a non-empty string. An element is "." or "..", an unsigned decimal index, or a
        /// field name as IsValidNotNullOrEmptyOrLengthyName defines it.
        /// </summary>
        internal static bool IsValidNotNullOrEmptyOrLengthyPathElement(string sElement) {
            char c = sElement[0];
            // Among elements that start with a dot, only "." and ".." pass, so "..." and ".a"
            // fail.
            if (c == '.') {
                switch (sElement.Length) {
                    case 1: return true;
                    case 2: return sElement[1] == '.';
                    default: return false;
                }
            }

            // An element starting with a digit must parse whole as an int with no sign, whitespace
            // or separators. So "007" passes, "12a" fails, and "99999999999" fails because it
            // overflows Int32.
            if (Setting.IsNumber(c)) {
                int i;
                return int.TryParse(
                    sElement,
                    NumberStyles.None,
                    CultureInfo.InvariantCulture,
                    out i);
            }
            return Setting.IsValidNotNullOrEmptyOrLengthyName(sElement);
        }

        /// <summary>
        /// The 53 characters a generated name may start with, in yield order: a–z, A–Z, then
        /// underscore.
        /// </summary>
        static IEnumerable<char> ValidFirstLetters {
            get {
                for (char c = 'a'; c <= 'z'; ++c) {
                    yield return c;
                }
                
                for (char c = 'A'; c <= 'Z'; ++c) {
                    yield return c;
                }
                
                yield return '_';
            }
        }

        /// <summary>
        /// The 63 characters allowed after the first, in yield order: a–z, A–Z, 0–9, then
        /// underscore.
        /// </summary>
        static IEnumerable<char> ValidOtherLetters {
            get {
                for (char c = 'a'; c <= 'z'; ++c) {
                    yield return c;
                }
                
                for (char c = 'A'; c <= 'Z'; ++c) {
                    yield return c;
                }
                
                for (char c = '0'; c <= '9'; ++c) {
                    yield return c;
                }
                
                yield return '_';
            }
        }

        /// <summary>
        /// Yields every string of the array's length, like an odometer. Position iEnumerateFrom
        /// takes each value of its enumerator in turn, and for each value the later positions are
        /// filled by recursion. After that recursion, the next position's enumerator is replaced
        /// with a fresh ValidOtherLetters enumerator so it restarts for the following value.
        /// Without the replacement it would stay exhausted and yield nothing more.
        /// </summary>
        static IEnumerable<string> GetVariationsFrom(List<IEnumerator<char>> list, char[] array, int iEnumerateFrom) {
            IEnumerator<char> enumerator = list[iEnumerateFrom];
            bool isLast = iEnumerateFrom == list.Count - 1;
            while (enumerator.MoveNext()) {
                array[iEnumerateFrom] = enumerator.Current;
                // At the last position each value completes one string, which is built as a new
                // string from the shared array.
                if (isLast) {
                    yield return new string(array);
                    continue;
                }

                foreach (var element in GetVariationsFrom(list, array, iEnumerateFrom + 1)) {
                    yield return element;
                }
                list[iEnumerateFrom + 1] = ValidOtherLetters.GetEnumerator();
            }
        }

        /// <summary>
        /// Generates the next valid (but not used) new name from the infinite series of the possible combinations.
        /// </summary>
        public static IEnumerable<string> UniqueNames {
            // Yields names by increasing length: "a" through "_" (53 names), then "aa", "ab" …
            // "__" (53 × 63 = 3339 names), and so on without end. The caller must stop
            // enumerating. Nothing here checks whether a name is already taken.
            get {
                {
                    List<IEnumerator<char>> list = new List<IEnumerator<char>>();
                    list.Add(ValidFirstLetters.GetEnumerator());
                    
                    char[] array = new char[1];
                    for (;;) {
                        foreach (string potentialName in Setting.GetVariationsFrom(list, array, 0)) {
                            yield return potentialName;
                        }
                        // The first enumerator is renewed before the next name length starts.
                        list[0] = ValidFirstLetters.GetEnumerator();
                        list.Add(ValidOtherLetters.GetEnumerator());
                        // The array length must equal the enumerator count, because
                        // GetVariationsFrom writes one character per enumerator.
                        array = new char[list.Count];
                    }
                }
            }
        }

        /// <summary>
        /// Follows <paramref name="path"/> starting from <paramref name="start"/>.
        /// </summary>
        /// <param name="start">The node where following <paramref name="path"/> starts.</param>
        /// <param name="path">The relative path of the eventually returned node from <paramref name="start"/>.</param>
        /// <returns><c>null</c>, <b>iff</b> <paramref name="path"/> does not exist in <paramref name="start"/>.</returns>
        public static ISettingNode GetNodeAt(ISettingNode start, SettingPath path) {
            Ensure.IsNotNull(start, nameof(start));
            Ensure.IsNotNull(path, nameof(path));

            // Path elements are read in order. An empty path skips the walk and returns null.
            IEnumerator<SettingPath> enumerator = path.GetEnumerator();
            if (enumerator.MoveNext()) {
                // A leading root element resolves only when start has no parent. A path of just
                // the root returns start; otherwise the walk continues from the element after the
                // root.
                if (enumerator.Current.IsRootNode) {
                    if (start.Parent == null) {
                        // Root
                        if (!enumerator.MoveNext()) {
                            return start;
                        }
                    } else {
                        return null;
                    }
                }

                ISettingNode node = start;
                // Each pass consumes one element. "." keeps the node, ".." moves to the parent,
                // and any other element is a field name on an object or an index on an array. For
                // example, "../items/2" from a field of the root goes to the root, then its
                // "items" field, then that array's item 2.
                do {
                    SettingPath element = enumerator.Current;

                    if (!element.IsCurrentNode) {
                        if (element.IsParentNode) {
                            node = node.Parent;
                            if (node == null) {
                                return null;
                            }
                        } else if (node.IsObject) {
                            var objectNode = (SettingObject)node;
                            if (!objectNode.TryGetValue((string)element, out node)) {
                                return null;
                            }
                        } else if (node.IsArray) {
                            var arrayNode = (ISettingArray)node;
                            int iIndex;
                            // The element text must parse as an integer below the array's Count to
                            // select an item.
                            if (!int.TryParse((string)element, NumberStyles.Integer, CultureInfo.InvariantCulture, out iIndex)) {
                                return null;
                            }
                            if (iIndex >= arrayNode.Count) {
                                return null;
                            }
                            node = arrayNode[iIndex];
                        }
                        else {
                            // Primitive value in the path which was not reached the end yet
                            return null;
                        }
                    }
                } while (enumerator.MoveNext());

                return node;
            }
            return null;
        }

        /// <summary>
        /// Clones <paramref name="node"/> recursively.
        /// </summary>
        /// <param name="node">The node requiring cloning.</param>
        /// <returns>A new instance of <paramref name="node"/>, its copy.</returns>
        /// <exception cref="NotImplementedException">When <paramref name="node"/>'s settings node type is unknown in this context.</exception>
        public static ISettingNode Clone(ISettingNode node) {
            // A null node gives a null clone.
            if (node == null) {
                return null;
            }

            switch (node.NodeType) {
                case SettingNodeType.Value: {
                    var originalValue = (SettingValue)node;
                    var valueClone = new SettingValue();
                    // A cleared value copies nothing. A string passes on its bytes, start index,
                    // byte count and encoding. Any other type passes its bytes, start index and
                    // value type.
                    switch (originalValue.ValueType) {
                        case SettingValueType.None: {
                            valueClone.Clear();
                            break;
                        }
                        case SettingValueType.String: {
                            valueClone.SetString(originalValue.Bytes, originalValue.StartIndex, originalValue.StringByteCount, originalValue.StringEncoding);
                            break;
                        }
                        default: {
                            valueClone.SetNonString(originalValue.Bytes, originalValue.StartIndex, originalValue.ValueType);
                            break;
                        }
                    }
                    return valueClone;
                }

                case SettingNodeType.Object: {
                    var originalObject = (SettingObject)node;
                    var objectClone = new SettingObject();

                    // Each field is cloned recursively and added under the same key, so the copy
                    // holds new child nodes rather than the originals.
                    foreach (var field in originalObject) {
                        objectClone.Add(field.Key, Setting.Clone(field.Value));
                    }

                    return objectClone;
                }

                case SettingNodeType.Array: {
                    var originalArray = (ISettingArray)node;
                    // The concrete array class is chosen from ItemType, and each item is cloned
                    // recursively and cast to that class's element type before adding.
                    switch (originalArray.ItemType) {
                        case SettingNodeType.Value: {
                            var arrayClone = new SettingArrayOfValues();

                            for (int i = 0; i < originalArray.Count; ++i) {
                                arrayClone.Add((SettingValue)Setting.Clone(originalArray[i]));
                            }

                            return arrayClone;
                        }
                        case SettingNodeType.Object: {
                            var arrayClone = new SettingArrayOfObjects();

                            for (int i = 0; i < originalArray.Count; ++i) {
                                arrayClone.Add((SettingObject)Setting.Clone(originalArray[i]));
                            }

                            return arrayClone;
                        }
                        case SettingNodeType.Array: {
                            var arrayClone = new SettingArrayOfArrays();

                            for (int i = 0; i < originalArray.Count; ++i) {
                                arrayClone.Add((ISettingArray)Setting.Clone(originalArray[i]));
                            }

                            return arrayClone;
                        }
                        default: throw new NotImplementedException();
                    }
                }

                default: throw new NotImplementedException();
            }
        }
    }
}
