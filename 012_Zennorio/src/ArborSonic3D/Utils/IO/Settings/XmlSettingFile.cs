/*
 * Loads and saves a tree of setting nodes as XML through XmlReader and XmlWriter. The shape of
 * each element fixes its kind. An empty element is a single value carrying a type code in "t" and
 * its text in "v". A non-empty element with no attributes is an object. A non-empty element with
 * one "t" attribute of "a", "o" or "v" is an array of arrays, objects or values. Reading walks the
 * document with one recursive method per node kind, each consuming nodes up to its own closing
 * tag, and writing mirrors this with matching recursive writers. Constructors either read at once
 * or adopt an existing root.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using Zennorio.ArborSonic3D.Utils.Info;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.Log;

namespace Zennorio.ArborSonic3D.Utils.IO.Settings
{
    internal class XmlSettingFile : SettingFileBase
    {
        /// <summary>
        /// Loads during construction, so a read or format failure surfaces from the constructor.
        /// </summary>
        public XmlSettingFile(string sFilePath)
        {
            FilePath = sFilePath;
            ReadFile();
        }

        /// <summary>
        /// The encoding is kept as DefaultEncoding as well as used for this first read.
        /// </summary>
        public XmlSettingFile(string sFilePath, Encoding encoding)
        {
            FilePath = sFilePath;
            DefaultEncoding = encoding;
            ReadFile(encoding);
        }

        /// <summary>
        /// The stream is read to its end and then closed. ReadFile(StreamReader) disposes the
        /// reader, and a StreamReader built this way disposes its stream with it.
        /// </summary>
        public XmlSettingFile(Stream stream, Encoding encoding)
        {
            DefaultEncoding = encoding;
            ReadFile(new StreamReader(stream, encoding));
        }

        public XmlSettingFile(ISettingNode root)
            : base(root)
        {
        }

        /// <summary>
        /// Adopts an existing tree and only records the target path; nothing is read or written
        /// until WriteFile is called.
        /// </summary>
        public XmlSettingFile(ISettingNode root, string sFilePath)
            : base(root)
        {
            FilePath = sFilePath;
        }

        public XmlSettingFile(ISettingNode root, string sFilePath, Encoding defaultEncoding)
            : base(root)
        {
            FilePath = sFilePath;
            DefaultEncoding = defaultEncoding;
        }

        #region Methods

        /// <summary>
        /// Expects the reader on an empty element and requires exactly the two attributes "t" and
        /// "v", in either order. The text and the decoded type are then handed to the setting's
        /// Parse. Example: &lt;Volume t="f" v="0.5"/&gt; gives type Float and text "0.5". An
        /// unknown type code throws from the helper lookup.
        /// </summary>
        private void ReadSettingValue(SettingValue setting, XmlReader reader)
        {
            // Checked first so that, together with the name and duplicate checks below, both the
            // type and the text are always set when Parse runs.
            if (reader.AttributeCount != 2)
            {
                throw CallInfo.DecorateException(new FileFormatException(
                    $"An empty node (a setting value) needs to have exactly two attributes!{Environment.NewLine}Path: {setting.Path}"));
            }

            // Moves onto the attributes. The caller's next Read then continues after this element,
            // and because an empty element has no end tag, the caller's loop never sees one for
            // it.
            reader.MoveToFirstAttribute();
            var type = SettingValueType.None;
            string sValue = null;

            do
            {
                // Names are compared ordinally, so "T" or "V" falls through to the
                // unknown-attribute error.
                if ("t".Equals(reader.Name, StringComparison.Ordinal))
                {
                    if (type == SettingValueType.None)
                    {
                        type = SettingValueTypeHelper.FromShortString(reader.Value);
                    }
                    else
                    {
                        throw CallInfo.DecorateException(new FileFormatException(
                            $"Every attribute found on empty nodes (setting values) may only be present once, instead this one was defined twice \"{reader.Name}\"!{Environment.NewLine}Path: {setting.Path}"));
                    }
                }
                else if ("v".Equals(reader.Name, StringComparison.Ordinal))
                {
                    if (sValue == null)
                    {
                        sValue = reader.Value;
                    }
                    else
                    {
                        throw CallInfo.DecorateException(new FileFormatException(
                            $"Every attribute found on empty nodes (setting values) may only be present once, instead this one was defined twice \"{reader.Name}\"!{Environment.NewLine}Path: {setting.Path}"));
                    }
                }
                else
                {
                    // Any third kind of attribute is a format error, even though the count check
                    // has already passed.
                    throw CallInfo.DecorateException(new FileFormatException(
                        $"An attribute found on empty nodes (setting values) needs to be either \"t\" or \"v\", instead it was \"{reader.Name}\"!{Environment.NewLine}Path: {setting.Path}"));
                }
            } while (reader.MoveToNextAttribute());

            // Parse receives the attribute text unchanged; converting it to the named type is left
            // to the setting.
            setting.Parse(sValue, type);
        }

        /// <summary>
        /// Reads the children of an object element up to the object's own end tag. Empty children
        /// become values, non-empty children without attributes become nested objects, and children
        /// with a single type attribute become arrays. Each nested reader consumes its element's
        /// end tag before returning, so the first EndElement seen here closes this object. Text,
        /// comments and whitespace are skipped.
        /// </summary>
        private void ReadSettingObject(SettingObject setting, XmlReader reader)
        {
            while (reader.Read())
            {
                var type = reader.NodeType;
                if (type == XmlNodeType.Element)
                {
                    // The element name is passed as the child's name, which is how
                    // WriteStartElement names object children on the way out.
                    var name = reader.Name;
                    if (reader.IsEmptyElement)
                    {
                        var value = setting.AddValue(name);
                        ReadSettingValue(value, reader);
                    }
                    else
                    {
                        // For non-empty elements, the attribute count decides the node kind: none
                        // means an object, one means an array, and more is rejected.
                        switch (reader.AttributeCount)
                        {
                            case 0:
                            {
                                var objSetting = setting.AddObject(name);
                                ReadSettingObject(objSetting, reader);
                            }
                                break;

                            case 1:
                            {
                                // Reading continues from the attribute node; the nested array
                                // reader's first Read steps into this element's content.
                                reader.MoveToFirstAttribute();
                                if ("t".Equals(reader.Name, StringComparison.Ordinal))
                                {
                                    if ("a".Equals(reader.Value, StringComparison.Ordinal))
                                    {
                                        var arrSetting = setting.AddArrayOfArrays(name);
                                        ReadSettingArray(arrSetting, reader);
                                    }
                                    else if ("o".Equals(reader.Value, StringComparison.Ordinal))
                                    {
                                        var arrSetting = setting.AddArrayOfObjects(name);
                                        ReadSettingArray(arrSetting, reader);
                                    }
                                    else if ("v".Equals(reader.Value, StringComparison.Ordinal))
                                    {
                                        var arrSetting = setting.AddArrayOfValues(name);
                                        ReadSettingArray(arrSetting, reader);
                                    }
                                    else
                                    {
                                        throw CallInfo.DecorateException(new FileFormatException(
                                            $"The value of \"t\" (type) attributes found on non-empty nodes (setting arrays) needs to be either \"a\", \"o\" or \"v\", instead it was \"{reader.Value}\"!{Environment.NewLine}Path: {setting.Path}"));
                                    }
                                }
                                else
                                {
                                    throw CallInfo.DecorateException(new FileFormatException(
                                        $"The name of the attribute found on non-empty nodes (setting arrays) needs to be \"t\", instead it was \"{reader.Name}\"!{Environment.NewLine}Path: {setting.Path}"));
                                }
                            }
                                break;

                            default:
                            {
                                throw CallInfo.DecorateException(new FileFormatException(
                                    $"A non-empty node (either a setting array or a setting object) may only have at most one attribute!{Environment.NewLine}Path: {setting.Path}"));
                            }
                        }
                    }
                }
                else if (type == XmlNodeType.EndElement)
                {
                    return;
                }
            }

            // Reached only if the input ends before this object's end tag appears.
            throw CallInfo.DecorateException(new FileFormatException(
                $"No closing node found for setting object \"{setting.Name}\"!{Environment.NewLine}Path: {setting.Path}"));
        }

        /// <summary>
        /// Every item of an array of arrays must be a non-empty element with a single "t"
        /// attribute, so value and object items are rejected. Item tag names are not checked, so
        /// order alone fixes each item's position.
        /// </summary>
        private void ReadSettingArray(SettingArrayOfArrays setting, XmlReader reader)
        {
            while (reader.Read())
            {
                var type = reader.NodeType;
                if (type == XmlNodeType.Element)
                {
                    if (reader.IsEmptyElement)
                    {
                        throw CallInfo.DecorateException(new FileFormatException(
                            $"Unexpected  node: setting value found in a setting array of arrays! The value is named: \"{reader.Name}\".{Environment.NewLine}Path: {setting.Path}"));
                    }

                    switch (reader.AttributeCount)
                    {
                        case 0:
                        {
                            throw CallInfo.DecorateException(new FileFormatException(
                                $"Unexpected  node: setting object found in a setting array of arrays! The object is named: \"{reader.Name}\".{Environment.NewLine}Path: {setting.Path}"));
                        }
                        case 1:
                        {
                            reader.MoveToFirstAttribute();
                            if ("t".Equals(reader.Name, StringComparison.Ordinal))
                            {
                                if ("a".Equals(reader.Value, StringComparison.Ordinal))
                                {
                                    // Items are appended in document order, so array positions
                                    // follow the file.
                                    var arrSetting = setting.AddArrayOfArraysToBack();
                                    ReadSettingArray(arrSetting, reader);
                                }
                                else if ("o".Equals(reader.Value, StringComparison.Ordinal))
                                {
                                    var arrSetting = setting.AddArrayOfObjectsToBack();
                                    ReadSettingArray(arrSetting, reader);
                                }
                                else if ("v".Equals(reader.Value, StringComparison.Ordinal))
                                {
                                    var arrSetting = setting.AddArrayOfValuesToBack();
                                    ReadSettingArray(arrSetting, reader);
                                }
                                else
                                {
                                    throw CallInfo.DecorateException(new FileFormatException(
                                        $"The value of \"t\" (type) attributes found on non-empty nodes (setting arrays) needs to be either \"a\", \"o\" or \"v\", instead it was \"{reader.Value}\"!{Environment.NewLine}Path: {setting.Path}"));
                                }
                            }
                            else
                            {
                                throw CallInfo.DecorateException(new FileFormatException(
                                    $"The name of the attribute found on non-empty nodes (setting arrays) needs to be \"t\", instead it was \"{reader.Name}\"!{Environment.NewLine}Path: {setting.Path}"));
                            }
                        }
                            break;

                        default:
                        {
                            throw CallInfo.DecorateException(new FileFormatException(
                                $"A non-empty node (either a setting array or a setting object) may only have at most one attribute!{Environment.NewLine}Path: {setting.Path}"));
                        }
                    }
                }
                else if (type == XmlNodeType.EndElement)
                {
                    return;
                }
            }

            throw CallInfo.DecorateException(new FileFormatException(
                $"No closing node found for setting array of arrays \"{setting.Name}\"!{Environment.NewLine}Path: {setting.Path}"));
        }

        /// <summary>
        /// Every item must be a non-empty element without attributes and is read as an object.
        /// Values, arrays and extra attributes are format errors.
        /// </summary>
        private void ReadSettingArray(SettingArrayOfObjects setting, XmlReader reader)
        {
            while (reader.Read())
            {
                var type = reader.NodeType;
                if (type == XmlNodeType.Element)
                {
                    if (reader.IsEmptyElement)
                    {
                        throw CallInfo.DecorateException(new FileFormatException(
                            $"Unexpected  node: setting value found in a setting array of objects! The value is named: \"{reader.Name}\".{Environment.NewLine}Path: {setting.Path}"));
                    }

                    switch (reader.AttributeCount)
                    {
                        case 0:
                        {
                            // The new object is appended first and then filled by the object
                            // reader, which returns after the item's end tag.
                            var objSetting = setting.AddToBack();
                            ReadSettingObject(objSetting, reader);
                        }
                            break;

                        case 1:
                        {
                            throw CallInfo.DecorateException(new FileFormatException(
                                $"Unexpected  node: setting array found in a setting array of objects! The array is named: \"{reader.Name}\".{Environment.NewLine}Path: {setting.Path}"));
                        }

                        default:
                        {
                            throw CallInfo.DecorateException(new FileFormatException(
                                $"A non-empty node (either a setting array or a setting object) may only have at most one attribute!{Environment.NewLine}Path: {setting.Path}"));
                        }
                    }
                }
                else if (type == XmlNodeType.EndElement)
                {
                    return;
                }
            }

            throw CallInfo.DecorateException(new FileFormatException(
                $"No closing node found for setting array of objects \"{setting.Name}\"!{Environment.NewLine}Path: {setting.Path}"));
        }

        /// <summary>
        /// Accepts only empty elements, each read as a value with its own "t" attribute. An empty
        /// array written as &lt;a t="v"&gt;&lt;/a&gt; returns on its end tag with no items.
        /// </summary>
        private void ReadSettingArray(SettingArrayOfValues setting, XmlReader reader)
        {
            while (reader.Read())
            {
                var type = reader.NodeType;
                if (type == XmlNodeType.Element)
                {
                    if (reader.IsEmptyElement)
                    {
                        // Appended before parsing, so a parse failure leaves a partly built array
                        // behind when the exception propagates.
                        var value = setting.AddToBack();
                        ReadSettingValue(value, reader);
                    }
                    else
                    {
                        switch (reader.AttributeCount)
                        {
                            case 0:
                            {
                                throw CallInfo.DecorateException(new FileFormatException(
                                    $"Unexpected  node: setting object found in a setting array of values! The value is named: \"{reader.Name}\".{Environment.NewLine}Path: {setting.Path}"));
                            }
                            case 1:
                            {
                                throw CallInfo.DecorateException(new FileFormatException(
                                    $"Unexpected  node: setting array found in a setting array of values! The array is named: \"{reader.Name}\".{Environment.NewLine}Path: {setting.Path}"));
                            }

                            default:
                            {
                                throw CallInfo.DecorateException(new FileFormatException(
                                    $"A non-empty node (either a setting array or a setting object) may only have at most one attribute!{Environment.NewLine}Path: {setting.Path}"));
                            }
                        }
                    }
                }
                else if (type == XmlNodeType.EndElement)
                {
                    return;
                }
            }

            throw CallInfo.DecorateException(new FileFormatException(
                $"No closing node found for setting array of values \"{setting.Name}\"!{Environment.NewLine}Path: {setting.Path}"));
        }

        /// <summary>
        /// Chooses the tag name. The root and items inside arrays use the fixed name passed in
        /// ("v", "o" or "a"), while children of an object use their own setting name, which the
        /// reader takes back as the key. Example: a float named Volume inside an object is written
        /// as &lt;Volume t="f" v="..."/&gt;, but as &lt;v .../&gt; inside an array.
        /// </summary>
        private void WriteStartElement(ISettingNode setting, string sArrayName, XmlWriter writer)
        {
            var parent = setting.Parent;
            if (parent == null)
            {
                writer.WriteStartElement(sArrayName);
            }
            else
            {
                if (parent.IsArray)
                {
                    writer.WriteStartElement(sArrayName);
                }
                else
                {
                    writer.WriteStartElement(setting.Name);
                }
            }
        }

        private void WriteSettingValue(SettingValue setting, XmlWriter writer)
        {
            // A value without a type has no code to write, so this fails before any output for the
            // element is produced.
            Ensure.AreNotEqual((int) setting.ValueType, "Setting.ValueType", (int) SettingValueType.None,
                "SettingValueType.None");

            // WriteEndElement on an element that has only attributes produces a self-closing tag,
            // which is what makes the reader treat it as a value.
            WriteStartElement(setting, "v", writer);
            writer.WriteAttributeString("t", SettingValueTypeHelper.ToShortString(setting.ValueType));
            // The text comes from the setting's ToString, and that string is what Parse receives
            // when the file is read back.
            writer.WriteAttributeString("v", setting.ToString());
            writer.WriteEndElement();
        }

        private void WriteSettingObject(SettingObject setting, XmlWriter writer)
        {
            WriteStartElement(setting, "o", writer);
            // Children are written in the order Values enumerates them. Each kind goes to its own
            // writer, recursing for nested objects and arrays.
            foreach (var item in setting.Values)
            {
                switch (item.NodeType)
                {
                    case SettingNodeType.Value:
                    {
                        WriteSettingValue((SettingValue) item, writer);
                    }
                        break;

                    case SettingNodeType.Object:
                    {
                        WriteSettingObject((SettingObject) item, writer);
                    }
                        break;

                    case SettingNodeType.Array:
                    {
                        WriteSettingArray((ISettingArray) item, writer);
                    }
                        break;
                }
            }

            // A full end tag keeps an empty object as <o></o>. A self-closing tag would read back
            // as an empty element, be treated as a value, and fail for lacking its two attributes.
            writer.WriteFullEndElement();
        }

        private void WriteSettingArray(ISettingArray setting, XmlWriter writer)
        {
            // The type attribute has to come before any child element, which is why each case
            // writes it before its loop.
            WriteStartElement(setting, "a", writer);
            // ItemType selects the concrete array class to cast to, and the attribute value
            // written here is what the reader uses to pick the matching ReadSettingArray overload.
            switch (setting.ItemType)
            {
                case SettingNodeType.Value:
                {
                    var arr = (SettingArrayOfValues) setting;
                    writer.WriteAttributeString("t", "v");
                    foreach (var item in arr)
                    {
                        WriteSettingValue(item, writer);
                    }
                }
                    break;

                case SettingNodeType.Object:
                {
                    var arr = (SettingArrayOfObjects) setting;
                    writer.WriteAttributeString("t", "o");
                    foreach (var item in arr)
                    {
                        WriteSettingObject(item, writer);
                    }
                }
                    break;

                case SettingNodeType.Array:
                {
                    var arr = (SettingArrayOfArrays) setting;
                    writer.WriteAttributeString("t", "a");
                    // Nested arrays recurse with the fixed "a" tag, since their parent is an
                    // array.
                    foreach (var item in arr)
                    {
                        WriteSettingArray(item, writer);
                    }
                }
                    break;
            }

            // A full end tag is used for the same reason as for objects: an empty array must read
            // back as a non-empty element carrying its "t" attribute.
            writer.WriteFullEndElement();
        }

        /// <summary>
        /// Checks that the file exists first, so a missing file is reported with its path in a
        /// decorated FileNotFoundException.
        /// </summary>
        public override void ReadFile(Encoding encoding)
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.IsNotNull(encoding, nameof(encoding));

            if (!File.Exists(FilePath))
            {
                throw CallInfo.DecorateException(new FileNotFoundException(
                    $"The file to load the settings from does not exist!{Environment.NewLine}file: \"{FilePath}\""));
            }

            // The StreamReader passes to the other overload, which disposes it once reading ends.
            ReadFile(new StreamReader(FilePath, encoding));
        }

        /// <summary>
        /// Replaces the current tree by parsing the reader's content, and disposes the reader
        /// whether parsing succeeds or fails. Only one top-level element is allowed. Its kind is
        /// chosen by the same shape rules as nested nodes, and root is assigned only after that
        /// element's subtree has been read, so a failure inside it leaves root null.
        /// </summary>
        public void ReadFile(StreamReader sr)
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.IsNotNull(sr, nameof(sr));

            // Cleared first so the single-root check starts from nothing and no tree from an
            // earlier load survives.
            root = null;

            using (sr)
            {
                using (var reader = XmlReader.Create(sr))
                {
                    try
                    {
                        // At this level only Element nodes matter. Each nested reader returns
                        // after its element's end tag, so any further element seen here is a
                        // second root.
                        while (reader.Read())
                        {
                            var type = reader.NodeType;
                            if (type == XmlNodeType.Element)
                            {
                                // A second top-level element would already be rejected by a
                                // conforming XmlReader, but this check names it explicitly.
                                if (root != null)
                                {
                                    throw new FileFormatException(
                                        $"Only one root is allowed for a setting file! The second root is named: \"{reader.Name}\".");
                                }

                                if (reader.IsEmptyElement)
                                {
                                    // A bare value can be a whole document; it is parsed the same
                                    // way as a nested one.
                                    var value = new SettingValue();
                                    ReadSettingValue(value, reader);
                                    root = value;
                                }
                                else
                                {
                                    switch (reader.AttributeCount)
                                    {
                                        case 0:
                                        {
                                            var objSetting = new SettingObject();
                                            ReadSettingObject(objSetting, reader);
                                            root = objSetting;
                                        }
                                            break;

                                        case 1:
                                        {
                                            // Positions on the attribute so its name and value can
                                            // be tested; the array reader then continues into the
                                            // element's content.
                                            reader.MoveToFirstAttribute();
                                            if ("t".Equals(reader.Name, StringComparison.Ordinal))
                                            {
                                                if ("a".Equals(reader.Value, StringComparison.Ordinal))
                                                {
                                                    var arrSetting = new SettingArrayOfArrays();
                                                    ReadSettingArray(arrSetting, reader);
                                                    root = arrSetting;
                                                }
                                                else if ("o".Equals(reader.Value, StringComparison.Ordinal))
                                                {
                                                    var arrSetting = new SettingArrayOfObjects();
                                                    ReadSettingArray(arrSetting, reader);
                                                    root = arrSetting;
                                                }
                                                else if ("v".Equals(reader.Value, StringComparison.Ordinal))
                                                {
                                                    var arrSetting = new SettingArrayOfValues();
                                                    ReadSettingArray(arrSetting, reader);
                                                    root = arrSetting;
                                                }
                                                else
                                                {
                                                    throw CallInfo.DecorateException(new FileFormatException(
                                                        $"The value of \"t\" (type) attributes found on non-empty nodes (setting arrays) needs to be either \"a\", \"o\" or \"v\", instead it was \"{reader.Value}\"!"));
                                                }
                                            }
                                            else
                                            {
                                                throw CallInfo.DecorateException(new FileFormatException(
                                                    $"The name of the attribute found on non-empty nodes (setting arrays) needs to be \"t\", instead it was \"{reader.Name}\"!"));
                                            }
                                        }
                                            break;

                                        default:
                                        {
                                            throw CallInfo.DecorateException(new FileFormatException(
                                                "A non-empty node (either a setting array or a setting object) may only have at most one attribute!"));
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Adds the file path and, where the reader tracks positions, the line and
                        // column of the failure to the exception's Data. The bare throw then
                        // rethrows it with its original type and stack trace.
                        e.Data["FilePath"] = FilePath;

                        if (reader is IXmlLineInfo lineInfo)
                        {
                            e.Data["LineNumber"] = lineInfo.LineNumber;
                            e.Data["LinePosition"] = lineInfo.LinePosition;
                        }

                        throw;
                    }
                }
            }
        }

        public override void WriteFile(Encoding encoding)
        {
            // Defaults to indented output.
            WriteFile(Formatting.Indented, encoding);
        }

        /// <summary>
        /// Writes the whole tree to a temporary file and moves it over FilePath only after the
        /// writer has closed without error, so a failure during serialization leaves an existing
        /// settings file untouched. The temporary file is removed afterwards if it still exists.
        /// </summary>
        public void WriteFile(Formatting formatting, Encoding encoding)
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.IsNotNull(encoding, nameof(encoding));
            Ensure.IsNotNullOrEmpty(FilePath, nameof(FilePath));

            // GetTempFileName creates an empty file in the temp directory, and XmlWriter.Create
            // then overwrites it.
            var sTmpFilePath = Path.GetTempFileName();
            try
            {
                // Only Formatting.Indented turns on indentation; any other value writes compact
                // output in the given encoding.
                var settings = new XmlWriterSettings
                {
                    Indent = formatting == Formatting.Indented,
                    Encoding = encoding
                };

                // Disposing the writer flushes and closes the temporary file, which has to happen
                // before the file can be moved.
                using (var writer = XmlWriter.Create(sTmpFilePath, settings))
                {
                    writer.WriteStartDocument();

                    if (root != null)
                    {
                        // The root is dispatched by node kind exactly as an object's children are,
                        // using the fixed tag names because it has no parent.
                        switch (root.NodeType)
                        {
                            case SettingNodeType.Value:
                            {
                                WriteSettingValue((SettingValue) root, writer);
                            }
                                break;

                            case SettingNodeType.Object:
                            {
                                WriteSettingObject((SettingObject) root, writer);
                            }
                                break;

                            case SettingNodeType.Array:
                            {
                                WriteSettingArray((ISettingArray) root, writer);
                            }
                                break;
                        }
                    }
                }

                // File.Move does not overwrite an existing destination, so the old file is deleted
                // first.
                if (File.Exists(FilePath))
                {
                    File.Delete(FilePath);
                }

                File.Move(sTmpFilePath, FilePath);
            }
            catch (Exception e)
            {
                // Both paths are added to Data and the error is logged before rethrowing, so
                // callers still receive the original exception.
                e.Data["src"] = sTmpFilePath;
                e.Data["dst"] = FilePath;

                FLog.Error("Failed to write file!", e);
                throw;
            }
            finally
            {
                // Cleanup errors are swallowed so they cannot replace an exception that is already
                // propagating. After a successful move the temporary path no longer exists, and
                // nothing is deleted.
                try
                {
                    if (File.Exists(sTmpFilePath))
                    {
                        File.Delete(sTmpFilePath);
                    }
                }
                catch
                {
                }
            }
        }

        #endregion
    }
}
