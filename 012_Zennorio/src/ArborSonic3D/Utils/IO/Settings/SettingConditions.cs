/*
 * Supplies shared validation conditions for setting names, path elements and the contents of
 * setting objects. Each condition is a private class with no fields, held in one static instance
 * and returned by a static property, so callers receive the same object every time. The name and
 * path checks run generic null, empty and length checks before a Setting grammar test, and throw
 * FormatException when that test fails. The Contains checks look up a key in a SettingObject and
 * throw FileFormatException when the key is missing or holds the wrong kind of node; the message
 * carries the expression texts, the expected type and the object's path.
 */
using Zennorio.ArborSonic3D.Utils.Collections;
using Zennorio.ArborSonic3D.Utils.Validation;

using System;

namespace Zennorio.ArborSonic3D.Utils.IO.Settings
{
    /// <summary>
    /// Only static members are used here, and the class is internal, so these conditions are
    /// visible only within this assembly.
    /// </summary>
    internal class SettingConditions
    {
        public static IValidationCondition<string> IsValidName
        {
            get
            {
                return validNameCondition;
            }
        }

        public static IValidationCondition<string> IsValidPathElement
        {
            get
            {
                return validPathElementCondition;
            }
        }

        /// <summary>
        /// The id arguments passed to Test carry the text of the checked expressions and appear
        /// only in the error messages.
        /// </summary>
        public static IValidationCondition<SettingObject, string> ContainsKey
        {
            get
            {
                return containsKeyCondition;
            }
        }

        public static IValidationCondition<SettingObject, string, SettingNodeType> ContainsNode
        {
            get
            {
                return containsNodeCondition;
            }
        }

        public static IValidationCondition<SettingObject, string, SettingValueType> ContainsValue
        {
            get
            {
                return containsValueCondition;
            }
        }

        /// <summary>
        /// Unlike ContainsNode, the SettingNodeType here is the expected item type of the array,
        /// not the node type stored under the key.
        /// </summary>
        public static IValidationCondition<SettingObject, string, SettingNodeType> ContainsArray
        {
            get
            {
                return containsArrayCondition;
            }
        }

        #region Private fields

            /// <summary>
            /// Each instance is created once, when the class is first used; the condition classes
            /// hold no state, so one shared instance serves every caller.
            /// </summary>
            private static ValidNameCondition validNameCondition = new ValidNameCondition();
            private static ValidPathElementCondition validPathElementCondition = new ValidPathElementCondition();
            private static ContainsKeyCondition containsKeyCondition = new ContainsKeyCondition();
            private static ContainsNodeCondition containsNodeCondition = new ContainsNodeCondition();
            private static ContainsValueCondition containsValueCondition = new ContainsValueCondition();
            private static ContainsArrayCondition containsArrayCondition = new ContainsArrayCondition();

        #endregion

        #region Private classes

            private class ValidNameCondition : IValidationCondition<string>
            {
                /// <summary>
                /// The generic null, empty and length checks come first; only after them is the
                /// setting-specific name grammar tested by
                /// Setting.IsValidNotNullOrEmptyOrLengthyName.
                /// </summary>
                public void Test(string value, string id)
                {
                    ObjectConditions<string>.IsNotNull.Test(value, id);
                    StringConditions.IsNotEmpty.Test(value, id);
                    StringConditions.IsNotLengthy.Test(value, id);

                    // The message quotes the rejected string, or prints <null> in its place.
                    if(!Setting.IsValidNotNullOrEmptyOrLengthyName(value))
                        throw new FormatException(string.Format("The string {0} is not a valid name for a setting", ((value == null) ? "<null>" : "\"" + value + "\"")));
                }
            }

            private class ValidPathElementCondition : IValidationCondition<string>
            {
                /// <summary>
                /// Uses the same layering as ValidNameCondition, but the final test is the grammar
                /// for path elements rather than names.
                /// </summary>
                public void Test(string value, string id)
                {
                    ObjectConditions<string>.IsNotNull.Test(value, id);
                    StringConditions.IsNotEmpty.Test(value, id);
                    StringConditions.IsNotLengthy.Test(value, id);

                    if(!Setting.IsValidNotNullOrEmptyOrLengthyPathElement(value))
                        throw new FormatException(string.Format("The string {0} is not a valid setting path element", ((value == null) ? "<null>" : "\"" + value + "\"")));
                }
            }

            private class ContainsKeyCondition : IValidationCondition<SettingObject, string>
            {
                /// <summary>
                /// Passes whenever the key exists, whatever kind of node it holds.
                /// </summary>
                public void Test(SettingObject value, string id, string param, string p_id)
                {
                    if(!value.ContainsKey(param))
                        throw new FileFormatException(
                            string.Format(
                                "The setting object provided (\"{0}\") does not contain the key \"{1}\" (from expression: \"{2}\")!{3}"+
                                "The path to the setting object is: {4}",
                                id, param, p_id, Environment.NewLine, value.Path));
                }
            }

            private class ContainsNodeCondition : IValidationCondition<SettingObject, string, SettingNodeType>
            {
                /// <summary>
                /// Fails in two ways: the key holds a node of a different NodeType, or the key is
                /// missing. Both messages name the expected type.
                /// </summary>
                public void Test(SettingObject value, string id, string param1, string p1_id, SettingNodeType param2, string p2_id)
                {
                    ISettingNode node;
                    if(value.TryGetValue(param1, out node))
                    {
                        // Example: expecting Array for a key that holds an object fails here, and
                        // the message reports both enum names together with value.Path.
                        if(node.NodeType != param2)
                            throw new FileFormatException(
                                string.Format(
                                    "The setting object provided (\"{0}\") does contain the key \"{1}\" (from expression: \"{2}\")," +
                                    "{3}but the type of the node found is {4} instead of {5} (from expression: \"{6}\")!{3}"+
                                    "The path to the setting object is: {7}",
                                    id, param1, p1_id, Environment.NewLine, EnumHelper<SettingNodeType>.GetName(node.NodeType), EnumHelper<SettingNodeType>.GetName(param2), p2_id, value.Path));
                    }
                    else
                    {
                        throw new FileFormatException(
                                string.Format(
                                    "The setting object provided (\"{0}\") does not contain the key \"{1}\" (from expression: \"{2}\")!{3}"+
                                    "The path to the setting object is: {4}{3}"+
                                    "The type of the node missing is {5} ({6})",
                                    id, param1, p1_id, Environment.NewLine, value.Path, 
                                    EnumHelper<SettingNodeType>.GetName(param2), p2_id));
                    }
                }
            }

            private class ContainsValueCondition : IValidationCondition<SettingObject, string, SettingValueType>
            {
                /// <summary>
                /// Checks in order that the key exists, that its node is a value, and that the
                /// value's ValueType equals param2.
                /// </summary>
                public void Test(SettingObject value, string id, string param1, string p1_id, SettingValueType param2, string p2_id)
                {
                    ISettingNode node;
                    if(value.TryGetValue(param1, out node))
                    {
                        // The IsValue test guards the cast to SettingValue below.
                        if(!node.IsValue)
                            throw new FileFormatException(
                                string.Format(
                                    "The setting object provided (\"{0}\") does contain the key \"{1}\" (from expression: \"{2}\")," +
                                    "{3}but the type of the node found is {4} instead of a setting value!{3}"+
                                    "The path to the setting object is: {5}{3}"+
                                    "The type of the setting value missing is {6} ({7})",
                                    id, param1, p1_id, Environment.NewLine,
                                    EnumHelper<SettingNodeType>.GetName(node.NodeType), value.Path,
                                    EnumHelper<SettingValueType>.GetName(param2), p2_id));

                        SettingValue sValue = (SettingValue)node;
                        // A value of a different SettingValueType fails even though the key exists
                        // and holds a value node.
                        if(sValue.ValueType != param2)
                            throw new FileFormatException(
                                string.Format(
                                    "The setting object provided (\"{0}\") does contain the value named \"{1}\" (from expression: \"{2}\")," +
                                    "{3}but the type of the value it stores is {4} instead of {5} (from expression: \"{6}\")!{3}"+
                                    "The path to the setting object is: {7}",
                                    id, param1, p1_id, Environment.NewLine,
                                    EnumHelper<SettingValueType>.GetName(sValue.ValueType), EnumHelper<SettingValueType>.GetName(param2), p2_id,
                                    value.Path));
                    }
                    else
                    {
                        throw new FileFormatException(
                                string.Format(
                                    "The setting object provided (\"{0}\") does not contain the key \"{1}\" (from expression: \"{2}\")!{3}"+
                                    "The path to the setting object is: {4}{3}"+
                                    "The type of the setting value missing is {5} ({6})",
                                    id, param1, p1_id, Environment.NewLine, value.Path, 
                                    EnumHelper<SettingValueType>.GetName(param2), p2_id));
                    }
                }
            }

            private class ContainsArrayCondition : IValidationCondition<SettingObject, string, SettingNodeType>
            {
                /// <summary>
                /// Checks that the key exists, that it holds an array, and that the array's
                /// ItemType equals param2. Example: if param2 is Object and the key holds a
                /// SettingArrayOfValues, ItemType is Value and this throws.
                /// </summary>
                public void Test(SettingObject value, string id, string param1, string p1_id, SettingNodeType param2, string p2_id)
                {
                    ISettingNode node;
                    if(value.TryGetValue(param1, out node))
                    {
                        // The IsArray test guards the cast to ISettingArray below.
                        if(!node.IsArray)
                            throw new FileFormatException(
                                string.Format(
                                    "The setting object provided (\"{0}\") does contain the key \"{1}\" (from expression: \"{2}\")," +
                                    "{3}but the type of the node found is {4} instead of a setting array!{3}"+
                                    "The path to the setting object is: {5}{3}"+
                                    "The type of the setting array missing is {6} ({7})",
                                    id, param1, p1_id, Environment.NewLine,
                                    EnumHelper<SettingNodeType>.GetName(node.NodeType), value.Path,
                                    EnumHelper<SettingNodeType>.GetName(param2), p2_id));

                        ISettingArray sArray = (ISettingArray)node;
                        if(sArray.ItemType != param2)
                            throw new FileFormatException(
                                string.Format(
                                    "The setting object provided (\"{0}\") does contain the array named \"{1}\" (from expression: \"{2}\")," +
                                    "{3}but the types of the items it stores are {4} instead of {5} (from expression: \"{6}\")!{3}"+
                                    "The path to the setting object is: {7}",
                                    id, param1, p1_id, Environment.NewLine,
                                    EnumHelper<SettingNodeType>.GetName(sArray.ItemType), EnumHelper<SettingNodeType>.GetName(param2), p2_id,
                                    value.Path));
                    }
                    else
                    {
                        // For a missing key, the message names the expected item type.
                        throw new FileFormatException(
                                string.Format(
                                    "The setting object provided (\"{0}\") does not contain the key \"{1}\" (from expression: \"{2}\")!{3}"+
                                    "The path to the setting object is: {4}{3}"+
                                    "The type of the setting array missing is {5} ({6})",
                                    id, param1, p1_id, Environment.NewLine, value.Path, 
                                    EnumHelper<SettingNodeType>.GetName(param2), p2_id));
                    }
                }
            }

        #endregion
    }
}
