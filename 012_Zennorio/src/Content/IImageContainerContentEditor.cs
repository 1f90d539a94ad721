/*
 * Describes an editor for ImageContainerContent that shows images in a WinForms list view, with
 * settings for layout, selection, check boxes and preview size.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Zennorio.ArborSonic3D.Utils;

namespace Zennorio.Content
{
    public enum ChildEventType
    {
        Added,
        Removed
    }

    public interface IImageContainerContentEditor : IDataEditor<ImageContainerContent>, IEditor, IDisposableObject, IDisposable
    {
        bool CompactList { get; set; }
        ListViewAlignment ListAlignment { get; set; }
        bool MultiSelect { get; set; }
        bool TitleWrap { get; set; }
        Font TitleFont { get; set; }
        Size PreviewSize { get; set; }
        ListView.SelectedIndexCollection SelectedIndices { get; }
        event EventHandler SelectedIndicesChanged;
        bool CheckBoxes { get; set; }
        ListView.CheckedIndexCollection CheckedIndices { get; }
        /// <summary>
        /// Passes an int and a bool for each check change, unlike SelectedIndicesChanged, which is
        /// a plain EventHandler carrying no data.
        /// </summary>
        event Action<int, bool> ItemCheckedChanged;
        void ReloadImages();
    }
}
