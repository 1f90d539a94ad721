/*
 * Collects exception texts and messages from a report run and stores them as XML; ToFile and
 * FromFile use the same XmlSerializer layout, so one reads what the other writes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Zennorio.Report.InterProcess
{
    [Serializable]
    public class ReportGenerationResult
    {
        public List<string> Exceptions = new List<string>();
        public List<ReportGenerationMessage> Messages = new List<ReportGenerationMessage>();
        
        public void ToFile(string filePath)
        {
            // FileMode.Create replaces an existing file, and FileShare.Read lets others open it
            // for reading while it is written.
            using (FileStream fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.Read))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(ReportGenerationResult));
                
                serializer.Serialize(fileStream, this);
            }
        }

        public static ReportGenerationResult FromFile(string filePath)
        {
            // DTD processing is prohibited and no resolver is set, so a file containing a DTD is
            // rejected and no external entities are fetched.
            using (FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (XmlReader reader = XmlReader.Create(fileStream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(ReportGenerationResult));
                return (ReportGenerationResult)serializer.Deserialize(reader);
            }
        }
    }


}
