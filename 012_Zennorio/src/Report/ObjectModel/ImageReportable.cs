/*
 * Describes an image item in one of two modes: built from an ImageInfo, whose path and title are
 * read live, or rebuilt from stored strings. Serialize writes the resolved FilePath and Title, so
 * a round trip always yields the string mode.
 */
using System;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.Content;
using static Zennorio.Content.ImageContainerContent;

namespace Zennorio.Report.ObjectModel
{
    /// <summary>
    ///     Represents an image report item.
    /// </summary>
    public class ImageReportable : ReportableBase
    {
        /// <summary>
        /// Set only by the public constructor; when non-null it takes precedence over the two
        /// string fields.
        /// </summary>
        private ImageInfo imgInfo;
        private string filePath;
        private string title;


        public ImageReportable(string id, ImageInfo imgInfo)
            : base(id)
        {
            this.imgInfo = imgInfo;
        }


        /// <summary>
        /// Used only by DeserializeFrom; the path is checked more strictly than the title, which
        /// need only be non-null.
        /// </summary>
        private ImageReportable(string id, string filePath, string title)
            : base(id)
        {
            Ensure.IsNotNullOrEmptyOrHollow(filePath, "filePath");
            Ensure.IsNotNull(title, "title");

            this.filePath = filePath;
            this.title = title;
        }

        public sealed override ReportableType Type
        {
            get 
            { 
                return ReportableType.Image;
            }
        }

        public string FilePath
        {
            get
            {
               if (imgInfo != null)
                {
                    return imgInfo.FilePath;
                }
               else 
                {
                    return filePath;
                }
            }

        }

        /// <summary>
        /// A null title in the ImageInfo reads as an empty string, so a value written by Serialize
        /// passes the private constructor's null check on title when reloaded.
        /// </summary>
        public string Title
        {
            get 
            {
                if (imgInfo != null)
                {
                    return imgInfo.Title!=null ? imgInfo.Title : string.Empty;                  
                }
                else
                {
                    return title;
                }
               
            }
        }

        public override SettingObject Serialize()
        {
            SettingObject settingObject = base.Serialize();

            settingObject.AddValue("FilePath").Write(this.FilePath);
            settingObject.AddValue("Title").Write(this.Title);

            return settingObject;
        }

        public static ImageReportable DeserializeFrom(string id, SettingObject setting)
        {
            Ensure.IsNotNullOrEmptyOrLengthy(id, "id");
            Ensure.IsNotNull(setting, "setting");

            // These are the two keys Serialize writes after the base Type and ID.
            string filePath = setting.GetValue("FilePath").ReadString();
            string title = setting.GetValue("Title").ReadString();

            return new ImageReportable(id, filePath, title);
        }
    }
}
