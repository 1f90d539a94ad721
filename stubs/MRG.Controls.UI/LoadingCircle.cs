// Stand-in for MRG.Controls.UI.LoadingCircle, the animated "busy" spinner widget, which is not
// served as a package. A plain Control that keeps the settings the callers make and draws nothing.
using System.Drawing;
using System.Windows.Forms;

namespace MRG.Controls.UI
{
    public class LoadingCircle : Control
    {
        public enum StylePresets
        {
            MacOSX,
        }

        public bool Active { get; set; }
        public Color Color { get; set; }
        public int InnerCircleRadius { get; set; }
        public int OuterCircleRadius { get; set; }
        public int NumberSpoke { get; set; }
        public int SpokeThickness { get; set; }
        public int RotationSpeed { get; set; }
        public StylePresets StylePreset { get; set; }
    }
}
