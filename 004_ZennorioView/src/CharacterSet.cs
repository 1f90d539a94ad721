using System.Collections.Generic;
using System.Collections;

using Dictionary = System.Collections.Generic.Dictionary<char, bool>;
using KeyCollection = System.Collections.Generic.ICollection<char>;
using Set = System.Collections.Generic.IDictionary<char, bool>;
using System;

namespace Zennorio.View
{
	/// <summary>
	/// Characters primitive.
	/// </summary>
	public class CharacterSet : KeyCollection, ICloneable
	{
		#region Construction

		/// <summary>
		/// Initializes a CharacterSet without flags.
		/// </summary>
		public CharacterSet()
		{
			set = new Dictionary();
			IsReadOnly = false;
		}

		#endregion

		#region Freez

		/// <summary>
		/// Gets wether the CharacterSet is ReadOnly.
		/// </summary>
		public bool IsReadOnly { get; private set; }

		/// <summary>
		/// Makes this CharacterSet ReadOnly.
		/// </summary>
		public void Freez()
		{
			IsReadOnly = true;
		}

		private void CheckReadOnly()
		{
			if (IsReadOnly)
			{
				throw new System.InvalidOperationException("CharacterSet is frozen (ReadOnly).");
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Adds one char to the set.
		/// </summary>
		public CharacterSet Add(char ch)
		{
			CheckReadOnly();
			try
			{
				// Duplicate adds are ignored: Dictionary.Add throws ArgumentException for an
				// existing key, and that is swallowed.
				set.Add(ch, true);
			}
			catch (System.ArgumentException)
			{ /* ignore */ }
			return this;
		}

		/// <summary>
		/// Adds chars in range of [low; high] to the set.
		/// </summary>
		public CharacterSet Add(char low, char high)
		{
			CheckReadOnly();
			// An int counter is used so that the loop also ends when high is char.MaxValue.
			for (int i = low; i <= high; ++i)
			{
				try
				{
					set.Add((char)i, true);
				}
				catch (System.ArgumentException)
				{ /* ignore */ }
			}
			return this;
		}

		/// <summary>
		/// Adds chars specified in array to the set.
		/// </summary>
		public CharacterSet Add(char[] chars)
		{
			CheckReadOnly();
			foreach (char c in chars)
			{
				try
				{
					set.Add(c, true);
				}
				catch (System.ArgumentException)
				{ /* ignore */ }
			}
			return this;
		}

		/// <summary>
		/// Removes one char from the set.
		/// </summary>
		public CharacterSet Remove(char ch)
		{
			CheckReadOnly();
			set.Remove(ch);
			return this;
		}

		/// <summary>
		/// Removes chars in range of [low; high] from the set.
		/// </summary>
		public CharacterSet Remove(char low, char high)
		{
			CheckReadOnly();
			// An int counter likewise lets the loop end when high is char.MaxValue.
			for (int i = low; i <= high; ++i)
			{
				set.Remove((char)i);
			}
			return this;
		}

		/// <summary>
		/// Clears the set.
		/// </summary>
		/// <returns></returns>
		public CharacterSet Clear()
		{
			CheckReadOnly();
			set.Clear();
			return this;
		}

		/// <summary>
		/// Gets wether the set contains the indicated char.
		/// </summary>
		public bool Contains(char ch)
		{
			return set.Keys.Contains(ch);
		}

		/// <summary>
		/// Gets the length of the set.
		/// </summary>
		public int Count
		{
			get
			{
				return set.Count;
			}
		}

		#endregion

		#region Enumerator

		/// <summary>
		/// Gets the enumerator of the set.
		/// </summary>
		public IEnumerator<char> GetEnumerator()
		{
			foreach (char c in set.Keys)
			{
				yield return c;
			}
		}

		#endregion

		#region Explicit Member Implementation
		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion

		#region ICollection<char> Members

		void KeyCollection.Add(char item)
		{
			Add(item);
		}

		void KeyCollection.Clear()
		{
			Clear();
		}

		public void CopyTo(char[] array, int arrayIndex)
		{
			set.Keys.CopyTo(array, arrayIndex);
		}

		bool KeyCollection.Remove(char item)
		{
			// ICollection.Remove must report whether the item was present, so this is checked
			// before removing.
			bool ret = this.Contains(item);
			Remove(item);
			return ret;
		}

		#endregion

		#region ICloneable Members

		public CharacterSet Clone()
		{
			// A clone is always writable, even when the source is frozen.
			CharacterSet ret = new CharacterSet();
			foreach (char c in this)
			{
				ret.Add(c);
			}
			return ret;
		}

		object ICloneable.Clone()
		{
			return Clone();
		}

		#endregion
		#endregion

		#region Variables

		private Set set;

		#endregion
	}
}
