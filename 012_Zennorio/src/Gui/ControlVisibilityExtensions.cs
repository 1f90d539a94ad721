using System.Windows.Forms;

namespace Zennorio.Gui
{
    /// <summary>
    /// Shows, hides, enables or disables a control or a unit numeric in one call, as the panels
    /// do when a model choice changes which inputs apply.
    /// </summary>
    internal static class ControlVisibilityExtensions
    {
        public static void SetVisible(this Control control, bool isVisible)
        {
            control.Visible = isVisible;
        }

        public static void SetEnabled(this Control control, bool isEnabled)
        {
            control.Enabled = isEnabled;
        }

        public static void SetVisible(this MeasurementUnitNumeric.NoPanel unitNumeric, bool isVisible)
        {
            unitNumeric.Visible = isVisible;
        }

        public static void SetEnabled(this MeasurementUnitNumeric.NoPanel unitNumeric, bool isEnabled)
        {
            unitNumeric.Enabled = isEnabled;
        }
    }
}
