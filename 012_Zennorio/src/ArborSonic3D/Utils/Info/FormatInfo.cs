/*
 * Turns possibly missing values into display strings and numbers: nulls become marker strings, WMI
 * properties are read by name without throwing, numeric properties fall back to -1, and byte
 * counts are scaled to a unit label.
 */
using System.Management;
using System.Globalization;


namespace Zennorio.ArborSonic3D.Utils.Info
{
    /// <summary>
    /// FormatInfo
    /// </summary>
    static class FormatInfo
    {
        //---------------
        #region Members
        //---------------
        
        public static string ToString( string str )
        {
            return str == null ? "<null>" : str;
        }

        public static string ToString( object obj )
        {
            // The cast selects the string overload, so a null object yields the same "<null>"
            // marker.
            return obj == null ? ToString( null as string ) : obj.ToString();
        }

        public static string ToString( PropertyDataCollection coll, string sPropertyName )
        {
            if ( coll == null )
            {
                return "<null collection>";
            }

            PropertyData data = null;

            // The indexer throws for a name the collection lacks. Every exception is swallowed, so
            // an unknown property reports "<null propertydata>" instead.
            try
            {
                data = coll[ sPropertyName ];
            }
            catch
            { }
            
            if ( data == null )
            {
                return "<null propertydata>";
            }

            return ToString( data.Value );
        }

        public static int ToInt32( PropertyDataCollection coll, string sPropertyName )
        {
            int iVal;

            // Any marker string fails to parse, so a missing collection, property or value returns
            // -1, as does a number that does not fit in an int.
            if ( int.TryParse( ToString( coll, sPropertyName ), out iVal ) )
            {
                return iVal;
            }
            else
            {
                return -1;
            }
        }

        public static long ToInt64( PropertyDataCollection coll, string sPropertyName )
        {
            long iVal;

            if ( long.TryParse( ToString( coll, sPropertyName ), out iVal ) )
            {
                return iVal;
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Divides by 1024 until the value drops below 1024 or terabytes are reached, then prints
        /// one decimal in the invariant culture. For example, 1536 gives "1.5 KB", 1023 gives
        /// "1023.0 B", and the -1 fallback gives "-1.0 B".
        /// </summary>
        public static string ToSizeString( long sizeInBytes )
        {
            decimal size = sizeInBytes;

            if ( size < 1024M )
            {
                return size.ToString( "F1", CultureInfo.InvariantCulture ) + " B";
            }

            size /= 1024M;

            if ( size < 1024M )
            {
                return size.ToString( "F1", CultureInfo.InvariantCulture ) + " KB";
            }

            size /= 1024M;

            if ( size < 1024M )
            {
                return size.ToString( "F1", CultureInfo.InvariantCulture ) + " MB";
            }

            size /= 1024M;

            if ( size < 1024M )
            {
                return size.ToString( "F1", CultureInfo.InvariantCulture ) + " GB";
            }

            size /= 1024M;

            return size.ToString( "F1", CultureInfo.InvariantCulture ) + " TB";
        }

        #endregion
    }
}
