/*
 * Shows a bold, centred label whose background and text colours follow one of five status levels.
 * Setting Status checks that the value is defined, stores it under a lock, and reapplies the
 * colours only when the value actually changes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zennorio.Gui
{
    public class StatusLabel : Label
    {
        /// <summary>
        /// One background and foreground pair for each StatusOption value, applied by UpdateStatus.
        /// </summary>
        public static class Colors
        {
            public static readonly Color Disabled_Background = SystemColors.Control;
            public static readonly Color Disabled_Foreground = Color.DimGray;

            public static readonly Color Error_Background = Color.LightSalmon;
            public static readonly Color Error_Foreground = Color.DarkRed;

            public static readonly Color WarningError_Background = Color.FromArgb(255, 210, 165);
            public static readonly Color WarningError_Foreground = Color.FromArgb(159, 60, 5);

            public static readonly Color Warning_Background = Color.Moccasin;
            public static readonly Color Warning_Foreground = Color.DarkGoldenrod;
            
            public static readonly Color OK_Background = Color.YellowGreen;
            public static readonly Color OK_Foreground = Color.DarkOliveGreen;
        }

        public enum StatusOption
        {
            Disabled,
            Error,
            WarningError,
            Warning,
            OK
        }

        /// <summary>
        /// Guards status so it can be read and written from several threads; the colours are
        /// applied outside the lock.
        /// </summary>
        readonly object syncLock = new object();
        StatusOption status;

        public StatusLabel()
            : base()
        {
            this.Font = new Font("Tahoma", 8.25f, FontStyle.Bold);
            this.TextAlign = ContentAlignment.MiddleCenter;

            // The field is set directly and the colours applied here, because Disabled is the enum
            // default and the setter would see no change and skip UpdateStatus.
            this.status = StatusOption.Disabled;
            UpdateStatus();
        }

        private void UpdateStatus()
        {
            // Reads through the property, so the lock is taken for the read.
            switch (this.Status)
            {
                case StatusOption.Disabled:
                    this.BackColor = Colors.Disabled_Background;
                    this.ForeColor = Colors.Disabled_Foreground;
                    break;
                case StatusOption.Error:
                    this.BackColor = Colors.Error_Background;
                    this.ForeColor = Colors.Error_Foreground;
                    break;
                case StatusOption.WarningError:
                    this.BackColor = Colors.WarningError_Background;
                    this.ForeColor = Colors.WarningError_Foreground;
                    break;
                case StatusOption.Warning:
                    this.BackColor = Colors.Warning_Background;
                    this.ForeColor = Colors.Warning_Foreground;
                    break;
                case StatusOption.OK:
                    this.BackColor = Colors.OK_Background;
                    this.ForeColor = Colors.OK_Foreground;
                    break;
                default:
                    // Not reachable through the setter, which rejects undefined values first.
                    throw new Exception("Unknown status: " + this.Status.ToString());
            }
        }

        public StatusOption Status
        {
            get
            {
                lock (this.syncLock)
                    return status;
            }
            set
            {
                // Rejects integers cast to the enum, such as (StatusOption)7, which have no colour
                // pair.
                if (!Enum.IsDefined(typeof(StatusOption), value))
                    throw new ArgumentException("Unknown status: " + value.ToString());

                bool change;
                lock (this.syncLock)
                {
                    change = status != value;
                    if (change)
                        status = value;
                }
                // Setting the same status again does nothing, so the colours are not reassigned.
                if (change)
                    UpdateStatus();
            }
        }
    }
}
