/*
 * A set of characters backed by a dictionary whose keys are the members. Its chainable Add, Remove
 * and Clear accept single characters, inclusive ranges or arrays, and adding a character already
 * present is silently ignored. Once Freez is called, every mutator throws
 * InvalidOperationException, and nothing unfreezes the set; Clone gives an unfrozen copy. The
 * ICollection<char> members wrap the chainable ones, so the set also works with standard
 * collection code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Zennorio
{
    namespace View
    {
        public class CharacterSet : ICollection<char>, System.ICloneable
        {
            public bool IsReadOnly
            {
                get;
                private set;
            }

            public void Freez()
            {
                IsReadOnly = true;
            }

            private void CheckReadOnly()
            {
                if (IsReadOnly)
                    throw new System.InvalidOperationException("CharacterSet is frozen (ReadOnly).");
            }

            /// <summary>
            /// Only the keys matter; every stored value is true.
            /// </summary>
            private IDictionary<char, bool> set;

            public CharacterSet()
            {
                set = new Dictionary<char, bool>();
                IsReadOnly = false;
            }

            public CharacterSet Add(char ch)
            {
                CheckReadOnly();

                try
                {
                    // Dictionary.Add throws ArgumentException for a key already present; catching
                    // it makes adding an existing character a no-op.
                    set.Add(ch, true);
                }
                catch (System.ArgumentException)
                { } // can contain more of these

                return this;
            }

            public CharacterSet Add(char low, char high)
            {
                // The loop counter is an int, so a range ending at char.MaxValue stops when the
                // counter reaches 65536 instead of wrapping around as a char counter would. A low
                // above high adds nothing.
                CheckReadOnly();

                // If low is greater than high, nothing is added.
                for (int ch = low; ch <= high; ++ch)
                    try
                    {
                        set.Add((char)ch, true);
                    }
                    catch (System.ArgumentException)
                    { } // can contain more of these

                return this;
            }

            public CharacterSet Add(char[] chars)
            {
                CheckReadOnly();

                foreach (char ch in chars)
                    try
                    {
                        set.Add(ch, true);
                    }
                    catch (System.ArgumentException)
                    { } // can contain more of these

                return this;
            }

            public CharacterSet Remove(char ch)
            {
                CheckReadOnly();

                set.Remove(ch);
                return this;
            }

            public CharacterSet Remove(char low, char high)
            {
                CheckReadOnly();

                // Uses the same int counter as the range Add. Characters in the range that are not
                // in the set are skipped, because Dictionary.Remove just returns false for them.
                for (int ch = low; ch <= high; ++ch)
                    set.Remove((char)ch);

                return this;
            }

            public CharacterSet Clear()
            {
                CheckReadOnly();

                set.Clear();
            
                return this;
            }

            public bool Contains(char ch)
            {
                return set.Keys.Contains(ch);
            }

            public int Count
            {
                get
                {
                    return set.Count;
                }
            }

            /// <summary>
            /// Order follows the dictionary's key enumeration, which is not specified.
            /// </summary>
            public IEnumerator<char> GetEnumerator()
            {
                foreach (char ch in set.Keys)
                    yield return ch;
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return this.GetEnumerator();
            }

            void ICollection<char>.Add(char item)
            {
                Add(item);
            }

            void ICollection<char>.Clear()
            {
                Clear();
            }

            public void CopyTo(char[] array, int arrayIndex)
            {
                set.Keys.CopyTo(array, arrayIndex);
            }

            bool ICollection<char>.Remove(char item)
            {
                // Reports whether the character was present before removal, as
                // ICollection<char>.Remove expects. On a frozen set the inner Remove throws.
                bool contained = Contains(item);
                Remove(item);
                return contained;
            }

            public CharacterSet Clone()
            {
                // The copy starts unfrozen even when this set is frozen.
                CharacterSet cs = new CharacterSet();

                foreach (char ch in this)
                    cs.Add(ch);

                return cs;
            }

            object System.ICloneable.Clone()
            {
                return Clone();
            }
        }
    }
}
