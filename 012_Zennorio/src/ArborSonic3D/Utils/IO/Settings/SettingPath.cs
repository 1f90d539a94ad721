using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.ArborSonic3D.Utils.Info;


namespace Zennorio.ArborSonic3D.Utils.IO.Settings
{
    /// <summary>
    /// Represents an immutable path inside a setting tree.
    /// 
    /// Instances of this class cannot be created directly; they are created e.g. from strings
    /// (implicit conversion calls SettingPath.Parse(string), so it can throw an exception),
    /// from names, from indices or with a <see cref="Builder"/>.
    /// </summary>
    public partial class SettingPath : IEquatable<SettingPath>, IEnumerable<SettingPath>
    {
        /// <summary>
        /// Only one part of a path is stored. first is set in the constructor, and firstRemoved is
        /// filled lazily by RemoveFirst.
        /// </summary>
        private string       sPath;
        private SettingPath  first;
        private SettingPath  firstRemoved;


        /// <summary>
        /// Creates a new setting path object from the specified string, without checking it
        /// for syntax errors.
        /// </summary>
        /// <param name="sPath">The path string.</param>
        private SettingPath(string sPath)
        {
            this.sPath = sPath;

            // Examples: "a/b/c" has first "a", "/a/b" has first Root, and "a" has itself as first.
            int firstSepIndex = sPath.IndexOf('/');

            if(firstSepIndex == -1)
            {
                this.first = this;
            }
            else if(firstSepIndex == 0)
            {
                // While the static constructor builds Root, this property is still null; the
                // static constructor fixes Root's first afterwards.
                this.first = SettingPath.Root;
            }
            else
            {
                this.first = new SettingPath( sPath.Substring(0, firstSepIndex) );
            }
        }

        /// <summary>
        /// Appends the specified string to a new path object.
        /// </summary>
        /// <param name="str">The element to append.</param>
        /// <returns>A setting path with the element appended safely.</returns>
        private SettingPath Append(string str)
        {
            // Rules for joining: an empty path takes the element as the whole path, and root gives
            // "/" + "x" = "/x". Anything else joins with a slash, so "a" + "b" = "a/b".
            if(String.IsNullOrEmpty(this.sPath))
                return new SettingPath(str);

            if(this.sPath.Length == 1 && this.sPath[0] == '/')
                return new SettingPath(this.sPath + str);

            return new SettingPath( String.Format("{0}/{1}", this.sPath, str) );
        }


        /// <summary>
        /// Determines if the specified path object is absolute, i.e. it starts with a '/'.
        /// </summary>
        public bool IsAbsolute
        {
            get
            {
                return this.sPath[0] == '/';
            }
        }


        /// <summary>
        /// Determines if the specified path object is relative. The result will not be false for constants
        /// 'SettingPath.Current' and 'SettingPath.Parent'.
        /// </summary>
        public bool IsRelative
        {
            get
            {
                return !this.IsAbsolute;
            }
        }


        /// <summary>
        /// Gets the first recursion step. For single nodes this object is itself, for root nodes
        /// the const. root object is returned.
        /// </summary>
        public SettingPath FirstNode
        {
            get
            {
                return this.first;
            }
        }


        public bool IsSingleNode
        {
            get
            {
                // Root also counts as a single node, because its first is set to itself.
                return ReferenceEquals(this.first, this);
            }
        }


        public bool IsCurrentNode
        {
            get
            {
                return this.IsSingleNode && this.sPath.Equals(".", StringComparison.Ordinal);
            }
        }


        public bool IsParentNode
        {
            get
            {
                return this.IsSingleNode && this.sPath.Equals("..", StringComparison.Ordinal);
            }
        }


        public bool IsRootNode
        {
            get
            {
                return this.sPath.Length == 1 && this.sPath[0] == '/';
            }
        }

        /// <summary>
        /// Constructs a new setting path, circumventing the need for a builder by appending the current node element.
        /// </summary>
        /// <returns>The new setting path object.</returns>
        public SettingPath AddCurrent()
        {
            return this.Append(".");
        }


        /// <summary>
        /// Constructs a new setting path, circumventing the need for a builder by appending the parent node element.
        /// </summary>
        /// <returns>The new setting path object.</returns>
        public SettingPath AddParent()
        {
            return this.Append("..");
        }


        /// <summary>
        /// Constructs a new setting path, circumventing the need for a builder by appending the specified index.
        /// </summary>
        /// <param name="index">The non-negative index to append.</param>
        /// <returns>The new setting path object.</returns>
        public SettingPath AddIndex(int index)
        {
            Ensure.IsNonNegative(index, "index");

            return this.Append( index.ToString(CultureInfo.InvariantCulture) );
        }


        /// <summary>
        /// Constructs a new setting path, circumventing the need for a builder by appending the specified element.
        /// </summary>
        /// <param name="sElement">The element to append, not containing a '/' character.</param>
        /// <returns>The new setting path object.</returns>
        public SettingPath Add(string sElement)
        {
            Ensure.That(sElement, "sElement", SettingConditions.IsValidPathElement);
            
            return this.Append(sElement);
        }

        public SettingPath RemoveFirst()
        {
            if(IsSingleNode)
                return null;

            // The tail is built once and cached. Since the path cannot change, repeated
            // enumeration reuses the same objects.
            if(ReferenceEquals(this.firstRemoved, null))
            {
                if(this.IsAbsolute)
                {
                    // An absolute path drops only its leading slash, so "/a/b" becomes "a/b". A
                    // relative path drops its first element, so "a/b/c" becomes "b/c".
                    this.firstRemoved = new SettingPath( sPath.Substring(1) );
                }
                else
                {
                    this.firstRemoved = new SettingPath( sPath.Substring( sPath.IndexOf('/') + 1 ) );
                }
            }

            return this.firstRemoved;
        }
        

        /// <summary>
        /// Returns the setting path as a string.
        /// </summary>
        /// <returns>Setting path as a string.</returns>
        public override string ToString()
        {
            return this.sPath;
        }


        /// <summary>
        /// Appends the specified name to setting path, after checking it for being a valid path element.
        /// </summary>
        /// <param name="sName">The name to append to setting path.</param>
        /// <returns>A new setting path instance from the concatenation of itself and the name.</returns>
        internal SettingPath UnvalidatedAdd(string sName)
        {
            Ensure.That(sName, "sName", SettingConditions.IsValidPathElement);
            return this.Append(sName);
        }


        public virtual bool Equals(SettingPath other)
        {
            if(ReferenceEquals(other, null))
                return false;

            // Equality is ordinal on the text, so "a/./b" and "a/b" are different paths.
            return this.sPath.Equals(other.sPath, StringComparison.Ordinal);
        }


        public override bool Equals(object other)
        {
            SettingPath asPath = other as SettingPath;

            if(ReferenceEquals(asPath, null))
                return false;

            return this.Equals(asPath);
        }


        public override int GetHashCode()
        {
            return this.sPath.GetHashCode();
        }


        public static bool operator ==(SettingPath left, SettingPath right)
        {
            if(ReferenceEquals(left, right))
                return true;

            // Only a null left can reach this point with a null side; a null right is handled by
            // Equals.
            if(ReferenceEquals(left, null))
                return false;

            return left.Equals(right);
        }


        public static bool operator !=(SettingPath left, SettingPath right)
        {
            return !(left == right);
        }


        public IEnumerator<SettingPath> GetEnumerator()
        {
            SettingPath currPath = this;

            // Yields one element per step, and Root counts as an element. "/a/b" yields "/", "a",
            // "b"; RemoveFirst returns null after the last element, which ends the loop.
            while(!ReferenceEquals(currPath, null))
            {
                yield return currPath.FirstNode;
                currPath = currPath.RemoveFirst();
            }
        }


        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }


        public static implicit operator string(SettingPath path)
        {
            Ensure.IsNotNull(path, "path");
            return path.ToString();
        }


        public static SettingPath operator +(SettingPath left, string right)
        {
            Ensure.IsNotNull(left, "left");
            return left.Add(right);
        }


        public static SettingPath operator +(SettingPath left, SettingPath right)
        {
            Ensure.IsNotNull(left, "left");
            Ensure.IsNotNull(right, "right");
            // An absolute right side would add a second slash inside the path, so only relative
            // paths may be joined.
            Ensure.IsTrue(right.IsRelative, "right.IsRelative");

            return left.Append( right.sPath );
        }

        /*******************************************************************************************************/
        /* Static constructors.                                                                                */
        /*******************************************************************************************************/

        private static readonly SettingPath s_Current;
        private static readonly SettingPath s_Parent;
        private static readonly SettingPath s_Root;

        static SettingPath()
        {
            s_Current = new SettingPath(".");
            s_Parent = new SettingPath("..");
            s_Root = new SettingPath("/");
            // When s_Root was built, Root was still null, so its first was null. Pointing it at
            // itself makes IsSingleNode true for the root.
            s_Root.first = s_Root;
        }
        
        
        public static SettingPath Current
        {
            get
            {
                return s_Current;
            }
        }


        public static SettingPath Parent
        {
            get
            {
                return s_Parent;
            }
        }


        public static SettingPath Root
        {
            get
            {
                return s_Root;
            }
        }


        public static SettingPath FromName(string sName)
        {
            Ensure.That(sName, "sName", SettingConditions.IsValidName);
            return new SettingPath(sName);
        }

        
        public static SettingPath FromIndex(int index)
        {
            Ensure.IsNonNegative(index, "index");
            return new SettingPath( index.ToString(CultureInfo.InvariantCulture) );
        }


        public static SettingPath Parse(string sPath)
        {
            Ensure.IsNotNull(sPath, "sPath");
            int firstSepIndex = sPath.IndexOf('/');

            if(firstSepIndex == -1)
            {
                Ensure.That(sPath, "sPath", SettingConditions.IsValidPathElement);
                return new SettingPath(sPath);
            }

            string firstElement = sPath.Substring(0, firstSepIndex);
            // The rest after the first slash is parsed recursively and joined on. "/a/b" becomes
            // Root + Parse("a/b").
            string ramElement = sPath.Substring(firstSepIndex + 1);
            SettingPath firstSetPath;

            if(firstElement.Equals(String.Empty, StringComparison.Ordinal))
            {
                // Setting paths starting with a lone slash represent absolute names.
                if(ramElement.Length == 0)
                    return SettingPath.Root;

                firstSetPath = SettingPath.Root;
            }
            else
            {
                Ensure.That(firstElement, "sElement", SettingConditions.IsValidPathElement);
                firstSetPath = new SettingPath(firstElement);
            }

            return firstSetPath + Parse(ramElement);
        }


        public static bool TryParse(string sPath, out SettingPath path)
        {
            if(sPath != null)
            {
                int firstSepIndex = sPath.IndexOf('/');

                if(firstSepIndex == -1)
                {
                    if(Setting.IsValidPathElement(sPath))
                    {
                        path = new SettingPath(sPath);
                        return true;
                    }
                }
                else
                {
                    string firstElement = sPath.Substring(0, firstSepIndex);
                    string ramElement = sPath.Substring(firstSepIndex + 1);
                    SettingPath remPath;
                    
                    if(firstElement.Equals(String.Empty, StringComparison.Ordinal))
                    {
                        // Setting paths starting with a lone slash represent absolute names.
                        if(ramElement.Length == 0)
                        {
                            path = SettingPath.Root;
                            return true;
                        }

                        if(SettingPath.TryParse(ramElement, out remPath))
                        {
                            path = SettingPath.Root + remPath;
                            return true;
                        }
                    }
                    else if(Setting.IsValidPathElement(firstElement) && SettingPath.TryParse(ramElement, out remPath))
                    {
                        path = new SettingPath(firstElement) + remPath;
                        return true;
                    }
                }
            }

            path = null;
            return false;
        }

        /*******************************************************************************************************/
        /* Conversion operators.                                                                               */
        /*******************************************************************************************************/

        public static implicit operator SettingPath(string sPath)
        {
            // Goes through Parse, so an invalid string throws during assignment rather than giving
            // null.
            return SettingPath.Parse(sPath);
        }


        internal static SettingPath UnvalidatedFromName(string sName)
        {
            // Skips the name check; the caller must pass an element that is already valid.
            return new SettingPath(sName);
        }
    }
}
