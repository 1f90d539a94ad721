/*
 * A flat, borderless button that cannot take focus, shows no focus cues and ignores being made a
 * form's default button.
 */
using System.Windows.Forms;

namespace Zennorio.TimeRowReaders
{
    public class ChannelMixerToggleButton : Button
    {
        public ChannelMixerToggleButton()
        {
            FlatStyle = FlatStyle.Flat;
            FlatAppearance.BorderSize = 0;
            SetStyle(ControlStyles.Selectable, false);
        }

        protected override bool ShowFocusCues => false;

        public override void NotifyDefault(bool value)
        {
        }
    }
}
