/*
 * Validates setting names and path elements, produces an endless sequence of distinct valid names,
 * resolves a path against a setting tree and deep-copies nodes. A name is an ASCII letter or
 * underscore followed by letters, digits or underscores. A path element may also be ".", ".." or a
 * plain non-negative integer. UniqueNames walks names in order of length, with GetVariationsFrom
 * acting as an odometer over one character enumerator per position. GetNodeAt steps from a start
 * node to a parent, an object member or an array item for each path element, returning null as
 * soon as a step cannot be taken.
 */
#region USINGS

using Zennorio.ArborSonic3D.Utils.Info;
using System;
using System.Collections.Generic;
using static Zennorio.ArborSonic3D.Utils.Validation.Ensure;

#endregion

namespace Zennorio.ArborSonic3D.Utils.IO.Settings
{
  internal static class Setting
  {
    #region PATH/NAME LEGALITY

    /// <summary>
    /// Rejects null, empty and whitespace-edged input before the character check, which reads index
    /// 0 and so needs a non-empty string.
    /// </summary>
    public static bool IsValidName(string name)
    {
      if (String.IsNullOrEmpty(name)) return false;
      if (Char.IsWhiteSpace(name, 0)
        || Char.IsWhiteSpace(name, name.Length - 1)) return false;
      return IsValidNotNullOrEmptyOrLengthyName(name);
    }

    /// <summary>
    /// The first character must be an ASCII letter or underscore, and later ones may also be ASCII
    /// digits: "_a1" passes, while "1a" and "a-b" fail; there is no length limit.
    /// </summary>
    internal static bool IsValidNotNullOrEmptyOrLengthyName(string sName)
    {
      Char ch = sName[0];
      if (!IsEnglishLetter(ch) && !IsValidSpecialCharacter(ch)) return false;
      for (Int32 i = 1; i < sName.Length; i++)
      {
        ch = sName[i];

        if (!IsEnglishLetter(ch)
          && !IsNumber(ch)
          && !IsValidSpecialCharacter(ch)) return false;
      }

      return true;
    }

    private static bool IsEnglishLetter(Char ch)
        => ('a' <= ch && ch <= 'z') || ('A' <= ch && ch <= 'Z');

    private static bool IsNumber(Char ch) => '0' <= ch && ch <= '9';


    private static bool IsValidSpecialCharacter(Char ch) => ch == '_';


    public static bool IsValidPathElement(string sElement)
    {
      if (String.IsNullOrEmpty(sElement)) return false;
      if (Char.IsWhiteSpace(sElement, 0)
        || Char.IsWhiteSpace(sElement, sElement.Length - 1)) return false;
      return IsValidNotNullOrEmptyOrLengthyPathElement(sElement);
    }

    /// <summary>
    /// Only "." and ".." may start with a dot, so ".a" or "..." fail.
    /// </summary>
    internal static bool IsValidNotNullOrEmptyOrLengthyPathElement(string sElement)
    {
      Char ch = sElement[0];

      if (ch == '.')
      {
        switch (sElement.Length)
        {
          case 1:
            return true;

          case 2:
            return sElement[1] == '.';

          default:
            return false;
        }
      }

      // A leading digit means the whole element must be an Int32: NumberStyles.None refuses signs
      // and spaces, so "12" passes, "1a" fails and "99999999999" fails on overflow.
      if (IsNumber(ch))
      {
        return Int32.TryParse(
          sElement,
          System.Globalization.NumberStyles.None,
          System.Globalization.CultureInfo.InvariantCulture,
          out Int32 _);
      }

      return IsValidNotNullOrEmptyOrLengthyName(sElement);
    }

    #endregion
    #region UNIQUE NAME ENUMERATION


    private static IEnumerable<char> ValidFirstLetters
    {
      get
      {
        for (Char ch = 'a'; ch <= 'z'; ch++) yield return ch;
        for (Char ch = 'A'; ch <= 'Z'; ch++) yield return ch;

        yield return '_';
      }
    }

    /// <summary>
    /// Letters, then digits, then underscore (63 characters). This order, together with that of
    /// ValidFirstLetters (53 characters), fixes the order of UniqueNames.
    /// </summary>
    private static IEnumerable<char> ValidOtherLetters
    {
      get
      {
        for (Char ch = 'a'; ch <= 'z'; ch++) yield return ch;
        for (Char ch = 'A'; ch <= 'Z'; ch++) yield return ch;
        for (Char ch = '0'; ch <= '9'; ch++) yield return ch;

        yield return '_';
      }
    }

    /// <summary>
    /// Fills array from position iEnumerateFrom onward using one enumerator per position, yielding
    /// a string for each full combination. Before recursing, it gives the next position a fresh
    /// enumerator so the inner positions restart like an odometer. The array is shared and
    /// overwritten in place; each yield copies it into a new String.
    /// </summary>
    private static IEnumerable<string> GetVariationsFrom(
      List<IEnumerator<char>> list,
      char[] array,
      int iEnumerateFrom)
    {
      IEnumerator<char> enumerator = list[iEnumerateFrom];
      if (iEnumerateFrom == list.Count - 1)
      {
        while (enumerator.MoveNext())
        {
          array[iEnumerateFrom] = enumerator.Current;
          yield return new String(array);
        }

        yield break;
      }

      while (enumerator.MoveNext())
      {
        array[iEnumerateFrom] = enumerator.Current;
        list[iEnumerateFrom + 1] = ValidOtherLetters.GetEnumerator();
        foreach (String sName in GetVariationsFrom(
          list,
          array,
          iEnumerateFrom + 1))
        { yield return sName; }
      }
    }

    /// <summary>
    /// Never ends: when one length is exhausted, the first enumerator is reset, a position is added
    /// and a longer array is allocated. The order is "a" … "Z", "_" (53 names), then "aa", "ab", …
    /// (53 × 63 = 3339 names), and so on; callers must stop enumerating themselves.
    /// </summary>
    public static IEnumerable<string> UniqueNames
    {
      get
      {
        List<IEnumerator<Char>> list = new List<IEnumerator<Char>>();
        list.Add(ValidFirstLetters.GetEnumerator());
        Char[] array = new Char[1];

        while (true)
        {
          using (IEnumerator<string> iterator = GetVariationsFrom(list, array, 0)
            .GetEnumerator())
          { while (iterator.MoveNext()) { yield return iterator.Current; } }

          list[0] = ValidFirstLetters.GetEnumerator();
          list.Add(ValidOtherLetters.GetEnumerator());
          array = new Char[list.Count];
        }
      }
    }

    #endregion
    #region TYPED INTERACTION

    /// <summary>
    /// A leading root element is accepted only when start has no parent, and a path of just the
    /// root returns start. An empty path returns null.
    /// </summary>
    public static ISettingNode GetNodeAt(ISettingNode start, SettingPath path)
    {
      IsNotNull(start, nameof(start));
      IsNotNull(path, nameof(path));
      IEnumerator<SettingPath> enumerator = path.GetEnumerator();

      if (enumerator.MoveNext())
      {
        if (enumerator.Current.IsRootNode)
        {
          if (start.Parent == null)
          {
            if (!enumerator.MoveNext()) return start;
          }
          else return null;
        }

        ISettingNode current = start;

        do
        {
          SettingPath pathElement = enumerator.Current;
          // Current-node elements leave current as it is; a parent step above the top yields null.
          if (!pathElement.IsCurrentNode)
          {
            if (pathElement.IsParentNode)
            {
              current = current.Parent;
              if (current == null) return null;
            }
            else if (current.IsObject)
            {
              SettingObject obj = (SettingObject)current;
              // Objects are looked up with the path element as key; a missing key gives null.
              if (!obj.TryGetValue(pathElement, out current)) return null;
            }
            else if (current.IsArray)
            {
              ISettingArray array = (ISettingArray)current;
              // Array steps parse the element as an integer; a non-number, or an index at or past
              // Count, gives null.
              if (!Int32.TryParse(
                pathElement,
                System.Globalization.NumberStyles.Integer,
                System.Globalization.CultureInfo.InvariantCulture,
                out Int32 iIndex)) return null;

              if (iIndex >= array.Count) return null;

              current = array[iIndex];
            }
            else return null;
          }
        }
        while (enumerator.MoveNext());
        return current;
      }

      return null;
    }


    /// <summary>
    /// Deep copy into new nodes: each value, object member and array item is cloned recursively,
    /// and arrays keep their concrete kind chosen by ItemType. A null node returns null, and other
    /// node or item types throw NotSupportedException.
    /// </summary>
    public static ISettingNode Clone(ISettingNode node)
    {
      if (node == null) return null;

      switch (node.NodeType)
      {

        case SettingNodeType.Value:
          {
            SettingValue val = (SettingValue)node;

            SettingValue clone = new SettingValue();

            switch (val.ValueType)
            {
              case SettingValueType.None:
                clone.Clear();
                break;

              case SettingValueType.String:
                clone.SetString(val.Bytes, val.StartIndex, val.StringByteCount,
                  val.StringEncoding);
                break;

              default:
                clone.SetNonString(val.Bytes, val.StartIndex, val.ValueType);
                break;
            }

            return clone;
          }

        case SettingNodeType.Object:
          {
            SettingObject obj = (SettingObject)node;
            SettingObject clone = new SettingObject();

            foreach (KeyValuePair<string, ISettingNode> pair in obj)
            {
              clone.Add(pair.Key, Clone(pair.Value));
            }

            return clone;
          }

        case SettingNodeType.Array:
          {
            ISettingArray array = (ISettingArray)node;

            switch (array.ItemType)
            {
              case SettingNodeType.Value:
                {
                  SettingArrayOfValues clone = new SettingArrayOfValues();

                  for (Int32 i = 0; i < array.Count; i++)
                  {
                    clone.Add((SettingValue)Clone(array[i]));
                  }

                  return clone;
                }

              case SettingNodeType.Object:
                {
                  SettingArrayOfObjects clone = new SettingArrayOfObjects();

                  for (Int32 i = 0; i < array.Count; i++)
                  {
                    clone.Add((SettingObject)Clone(array[i]));
                  }

                  return clone;
                }

              case SettingNodeType.Array:
                {
                  SettingArrayOfArrays clone = new SettingArrayOfArrays();

                  for (Int32 i = 0; i < array.Count; i++)
                  {
                    clone.Add((ISettingArray)Clone(array[i]));
                  }

                  return clone;
                }

              default: throw new NotSupportedException();
            }
          }

        default: throw new NotSupportedException();
      }
    }
    #endregion
  }
}
