using System;
using System.Globalization;
using System.Text;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.ArborSonic3D.Utils.Info;


namespace Zennorio.ArborSonic3D.Utils.IO.Settings
{
    /// <summary>
    /// This class is responsible for constructing setting paths from scratch, using the various
    /// Append* methods it supplies, avoiding the lengthy, tedious and unsafe process of string concatenation.
    /// </summary>
    public partial class SettingPath
    {
        /// <summary>
        /// Builds the path text directly. Only Append validates its element; the other Append
        /// methods add elements of known form.
        /// </summary>
        public class Builder
        {
            private StringBuilder sb = new StringBuilder();

            /// <summary>
            /// Gets the final version of the path. This is O(n) where n is the
            /// length of the path sequence.
            /// </summary>
            public SettingPath ToPath
            {
                get
                {
                    // An empty builder has no valid path, so it throws here rather than producing
                    // an empty SettingPath.
                    if(this.sb.Length == 0)
                        throw CallInfo.DecorateException(new InvalidOperationException("Can not create empty paths!"));

                    return new SettingPath(this.sb.ToString());
                }
            }

            /// <summary>
            /// Appends a path element to the path without validating it.
            /// </summary>
            /// <param name="sSettingName">The path element to append.</param>
            internal void UnvalidatedAppend(string sSettingName)
            {
                // No separator goes before the first element or right after a lone root. Appending
                // "a" then "b" gives "a/b", and root then "a" gives "/a".
                if(sb.Length != 0)
                {
                    if(!(sb.Length == 1 && sb[0] == '/'))
                        sb.Append('/');
                }

                this.sb.Append(sSettingName);
            }

            /// <summary>
            /// Appends a path element to the path. The element will be validated first.
            /// This is an <see cref="SettingConditions.IsValidPathElement">O(n)</see> operation where n
            /// is the length of the element.
            /// </summary>
            /// <param name="sElement">The path element to append.</param>
            public void Append(string sElement)
            {
                Ensure.That(sElement, "sElement", SettingConditions.IsValidPathElement);
                this.UnvalidatedAppend(sElement);
            }

            /// <summary>
            /// Appends the <code>"."</code> path element signalling the current node.
            /// This is a constant time operation.
            /// </summary>
            public void AppendCurrent()
            {
                this.UnvalidatedAppend(".");
            }

            /// <summary>
            /// Appends the <code>".."</code> path element signalling the parent node.
            /// This is a constant time operation.
            /// </summary>
            public void AppendParent()
            {
                this.UnvalidatedAppend("..");
            }

            /// <summary>
            /// Appends a forward slash, signaling the root name. This operation can only be used if
            /// nothing has been appended yet. This is a constant time operation.
            /// </summary>
            public void AppendRoot()
            {
                // The root may only come first. Later it would produce a second slash inside the
                // path.
                if(this.sb.Length != 0)
                    throw CallInfo.DecorateException(new InvalidOperationException("The root name may only be appended to an empty builder!"));

                this.sb.Append('/');
            }

            /// <summary>
            /// Appends an array index, by converting the specified integer to a string.
            /// </summary>
            /// <param name="index">The index of the array to append.</param>
            public void AppendIndex(int index)
            {
                Ensure.IsNonNegative(index, "index");
                // Invariant culture keeps the digits plain in every locale, so index 12 is always
                // "12".
                this.UnvalidatedAppend(index.ToString(CultureInfo.InvariantCulture));
            }
            
            /// <summary>
            /// Returns a string representation of the current builder.
            /// This is a linear operation and creates a string object,
            /// therefore it should not be used recklessly.
            /// </summary>
            /// <returns>String representation of the current builder.</returns>
            public override string ToString()
            {
                return this.sb.ToString();
            }
        }
    }
}
