/*
 * Lets a caller select either the multilayer item or one layer by index, and be notified when the
 * selection changes.
 */
using System;

namespace Zennorio.Controller
{
    internal interface IItemSelector
    {
        event EventHandler ItemSelectionChanged;
        SelectedItemType SelectedItemType { get; }
        void SelectMultilayer();
        void SelectLayer(int index);
        int SelectedLayerIndex { get; }
    }

    public enum SelectedItemType
    {
        None,
        Multilayer,
        Layer
    }
}
