using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.DataFlow;
using Zennorio.OldCommon.Module;
using System;
using System.Windows.Forms;

namespace Zennorio.Content
{
    public abstract class ContentType : ServiceBase
    {
        /// <summary>
        /// Creates an instance of the type
        /// </summary>
        /// <returns></returns>
        public abstract Content Create();

        public ContentType()
        {
            // A short name ending in "Type" loses that suffix, so "CracksType" gives the content
            // name "Cracks". Any other name is used as is.
            ContentName = ShortName.EndsWith("Type") ? ShortName.Substring(0, ShortName.Length - 4) : ShortName;
        }

        /// <summary>
        /// Used to set or get the name of the content that will be created from this type of tree node
        /// </summary>
        public string ContentName { get; protected set; }

        /// <summary>
        /// This keeps track of the total instance count
        /// </summary>
        internal int TotalInstanceCount { get; private set; }

        /// <summary>
        /// This will be called by Content's constructor to increment the counter
        /// </summary>
        internal void IncrementTotalInstanceCount()
        {
            // This is only incremented and is never reset here, so it counts every instance ever
            // created of this type.
            ++TotalInstanceCount;
        }
    }
}
