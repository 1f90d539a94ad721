/*
 * Reflection helpers that test whether a type derives from or implements a generic type
 * definition, and that render type names in a readable C#-like form. The inheritance test turns
 * the definition into a namespace-qualified name without its arity suffix and compares it as a
 * prefix against the full names of the type's base classes or interfaces. Name rendering recurses
 * through generic arguments, appending into one StringBuilder; the string-returning overloads
 * create that builder and delegate to the builder overloads. Keyword substitution uses a table
 * filled once by the static constructor.
 */
using Zennorio.ArborSonic3D.Utils.Validation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Xml.Serialization;

namespace Zennorio.ArborSonic3D.Utils.Reflection
{
    internal static class TypeExtensions
    {
        /// <summary>
        /// Each entry appears both qualified and bare so BuiltInNameToKeyword accepts either form,
        /// while the name builders pass the bare Type.Name.
        /// </summary>
        static Dictionary<string, string> s_TypeNameAsKeyword;

        // Used internally by FriendlyName functions.
        // Generates 'friendly' keywords, e.g. "int" rather than
        // System.Int32.
        static TypeExtensions()
        {
            s_TypeNameAsKeyword = new Dictionary<string, string>();
            s_TypeNameAsKeyword.Add("System.Boolean", "bool");
            s_TypeNameAsKeyword.Add("Boolean", "bool");
            s_TypeNameAsKeyword.Add("System.Byte", "byte");
            s_TypeNameAsKeyword.Add("Byte", "byte");
            s_TypeNameAsKeyword.Add("System.SByte", "sbyte");
            s_TypeNameAsKeyword.Add("SByte", "sbyte");
            s_TypeNameAsKeyword.Add("System.Char", "char");
            s_TypeNameAsKeyword.Add("Char", "char");
            s_TypeNameAsKeyword.Add("System.Int16", "short");
            s_TypeNameAsKeyword.Add("Int16", "short");
            s_TypeNameAsKeyword.Add("System.UInt16", "ushort");
            s_TypeNameAsKeyword.Add("UInt16", "ushort");
            s_TypeNameAsKeyword.Add("System.Int32", "int");
            s_TypeNameAsKeyword.Add("Int32", "int");
            s_TypeNameAsKeyword.Add("System.UInt32", "uint");
            s_TypeNameAsKeyword.Add("UInt32", "uint");
            s_TypeNameAsKeyword.Add("System.Int64", "long");
            s_TypeNameAsKeyword.Add("Int64", "long");
            s_TypeNameAsKeyword.Add("System.UInt64", "ulong");
            s_TypeNameAsKeyword.Add("UInt64", "ulong");
            s_TypeNameAsKeyword.Add("System.Decimal", "decimal");
            s_TypeNameAsKeyword.Add("Decimal", "decimal");
            s_TypeNameAsKeyword.Add("System.Double", "double");
            s_TypeNameAsKeyword.Add("Double", "double");
            s_TypeNameAsKeyword.Add("System.Single", "float");
            s_TypeNameAsKeyword.Add("Single", "float");
            s_TypeNameAsKeyword.Add("System.Object", "object");
            s_TypeNameAsKeyword.Add("Object", "object");
            s_TypeNameAsKeyword.Add("System.Void", "void");
            s_TypeNameAsKeyword.Add("Void", "void");
        }

        /// <summary>
        /// Cuts from the last backtick on: "Dictionary`2" gives "Dictionary"; a name without one is
        /// returned unchanged.
        /// </summary>
        private static string TypeNameWithoutGenericApostrophe(string sGenericTypeName)
        {
            int iApostrophePos = sGenericTypeName.LastIndexOf('`');

            if (iApostrophePos == -1)
            {
                return sGenericTypeName;
            }

            return sGenericTypeName.Substring(0, iApostrophePos);
        }

        /// <summary>
        /// Returns true if this type is inherited from a specified generic type.
        /// </summary>
        /// <param name="genericTypeDef">The generic type definition (e.g. 
        /// typeof(List&lt;&gt;)</param>
        /// <remarks>
        /// When genericTypeDef is an interface (e.g. IList&lt;&gt;), then this is 
        /// identical to testing using the IsInstanceOfType method.
        /// See: http://stackoverflow.com/questions/457676/c-reflection-check-if-a-class-is-derived-from-a-generic-class?cevid=1fcd1750afdeea2ddd09ba97a4a77cf1#457692
        /// </remarks>
        public static bool IsDescendantOfGenericTypeDefinition(Type type, Type genericTypeDef)
        {
            Ensure.IsNotNull(type, "type");
            Ensure.IsNotNull(genericTypeDef, "genericTypeDef");
            Ensure.IsTrue(genericTypeDef.IsGenericTypeDefinition, "genericTypeDef.IsGenericTypeDefinition");

            
            // For typeof(List<>) this gives "System.Collections.Generic.List", a prefix of the
            // full name of any closed List type; a type in the global namespace gets no leading
            // dot.
            string sBaseFullName = (genericTypeDef.Namespace == null ? string.Empty : genericTypeDef.Namespace + ".") + TypeNameWithoutGenericApostrophe(genericTypeDef.Name);
            
            if (genericTypeDef.IsInterface)
                return IsDescendantOfOpenGenericInterfaceDefinition(type, sBaseFullName);
            else
                return IsDescendantOfOpenGenericClassDefinition(type, sBaseFullName);
            
  
        }

        private static bool IsDescendantOfOpenGenericClassDefinition(Type type, string sBaseFullName)
        {
            // The walk ends at the root of the hierarchy: object, or a null base type as an
            // interface has, yields false.
            if (type == null || type == typeof(object))
            {
                return false;
            }

            // The starting type itself is tested first, so asking whether List<int> descends from
            // List<> returns true.
            if (type.IsGenericType && type.FullName.StartsWith(sBaseFullName))
            {
                return true;
            }

            // Work back through the inheritance hierarchy
            return IsDescendantOfOpenGenericClassDefinition(type.BaseType, sBaseFullName);
        } 

        private static bool IsDescendantOfOpenGenericInterfaceDefinition(Type type, string sBaseFullName)
        {
            // GetInterfaces returns interfaces inherited through the whole hierarchy, so no base
            // walk is needed; the type itself is not among them.
            Type[] interfaceTypes = type.GetInterfaces();

            foreach (var it in interfaceTypes)
            {
                if (it.IsGenericType && it.FullName.StartsWith(sBaseFullName))
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Return friendly keyword when possible, otherwise the same name.
        /// </summary>
        public static string BuiltInNameToKeyword(string sTypeName)
        {
            Ensure.IsNotNull(sTypeName, "sTypeName");

            string keyword;
            // Lookup is exact and case-sensitive: "Int32" and "System.Int32" both give "int",
            // while "int32" or "String" come back as given.
            if (s_TypeNameAsKeyword.TryGetValue(sTypeName, out keyword))
                return keyword;
            else
                return sTypeName;
        }

        public static void GetShortFriendlyName(Type type, StringBuilder sb)
        {
            Ensure.IsNotNull(type, "type");
            Ensure.IsNotNull(sb, "sb");

            // For Dictionary<int, List<double>> this writes "Dictionary<int, List<double>>"; an
            // open definition such as List<> writes its parameter names, giving "List<T>".
            if (type.IsGenericType)
            {
                sb.Append(TypeNameWithoutGenericApostrophe(type.Name));
                sb.Append('<');

                Type[] genericArgs = type.GetGenericArguments();
                // A generic type always has at least one argument, so index 0 exists; breaking
                // after the last argument puts the separator only between arguments.
                for(int i = 0 ; ; i++)
                {
                    GetShortFriendlyName(genericArgs[i], sb);
                    
                    // Separate multiple type arguments with a comma
                    if (i == genericArgs.Length - 1)
                        break;
                    sb.Append(", ");
                }

                sb.Append('>');
            }
            else
            {
                // Names absent from the table, such as Int32[] for an int array, are appended
                // unchanged.
                sb.Append(BuiltInNameToKeyword(type.Name));
            }
        }

        public static void GetLongFriendlyName(Type type, StringBuilder sb)
        {
            Ensure.IsNotNull(type, "type");
            Ensure.IsNotNull(sb, "sb");

            // Each level carries its own namespace: List<int> becomes
            // "System.Collections.Generic.List<System.int>", since the keyword replaces only the
            // bare name.
            if (type.IsGenericType)
            {
                sb.Append(type.Namespace);
                sb.Append('.');
                sb.Append(TypeNameWithoutGenericApostrophe(type.Name));
                sb.Append('<');

                Type[] genericArgs = type.GetGenericArguments();
                for (int i = 0; ; i++)
                {
                    GetLongFriendlyName(genericArgs[i], sb);

                    // Separate multiple type arguments with a comma
                    if (i == genericArgs.Length - 1)
                        break;
                    sb.Append(", ");
                }

                sb.Append('>');
            }
            else
            {
                sb.Append(type.Namespace);
                sb.Append('.');
                sb.Append(BuiltInNameToKeyword(type.Name));
            }
        }

        /// <summary>
        /// Creates a fresh builder per call; a null type is rejected by the Ensure check in the
        /// builder overload.
        /// </summary>
        public static string GetShortFriendlyName(this Type type)
        {
            StringBuilder sb = new StringBuilder();
            GetShortFriendlyName(type, sb);
            return sb.ToString();
        }

        public static string GetLongFriendlyName(this Type type)
        {
            StringBuilder sb = new StringBuilder();
            GetLongFriendlyName(type, sb);
            return sb.ToString();
        }
    }
}
