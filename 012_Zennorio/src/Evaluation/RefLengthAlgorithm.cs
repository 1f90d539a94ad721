/*
 * A reference-length line whose real-world length the user types in, giving a scale of length per
 * pixel. The entered length is kept in SI and drawn as a label three quarters of the way along the
 * line. Clicking that label opens ValueRequestForm, and pressing OK without a length prompts once
 * before Stop is allowed to succeed. The label's bounding box, filled during PaintText, drives the
 * extra mouse hit tests, and the length is stored alongside the points in the serialized state.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.Model.Math;
using Zennorio.Model.Units.Length;
using Zennorio.WinForms.Utils;
using static System.Math;

namespace Zennorio.Evaluation
{
    public class RefLengthAlgorithm : LineLengthAlgorithm
    {
        /// <summary>
        /// Lower and upper limits passed to the value form.
        /// </summary>
        private const double c_dLowerLimitOfRefLength_InMillies = 0.1;
        private const double c_dUpperLimitOfRefLength_InMillies = 999;
        private const string c_sLineLengthInSI = "LineLengthInSI";

        public event EventHandler<bool> LengthEntered;

        private StringRenderer stringRenderer;
        private System.Drawing.RectangleF rcTextBoundingBox = System.Drawing.RectangleF.Empty;
        /// <summary>
        /// NaN means no length entered yet.
        /// </summary>
        private double dLineLengthEnteredInSI = double.NaN;
        private Model.Units.IUnitsService unitsService;
        private readonly Model.Units.IUnitMagnitudeGroup unitGroup
            = MetreFootGroup.Default;
        /// <summary>
        /// Set when the form is confirmed, and cleared by Start; it stops Stop from prompting a
        /// second time in the same session.
        /// </summary>
        private bool formAlreadyShownSinceStart;

        public RefLengthAlgorithm(Model.Units.IUnitsService unitsService)
            : base(Color.DeepSkyBlue)
        {
            this.stringRenderer = new StringRenderer();
            this.unitsService = unitsService;
        }

        protected override void Dispose(bool bIsDisposing)
        {
            if (!this.IsDisposed)
            {
                RaiseDisposing(bIsDisposing);

                if (bIsDisposing)
                {
                    unitsService = null;
                    if (this.stringRenderer != null)
                    {
                        this.stringRenderer.Dispose();
                        this.stringRenderer = null;
                    }
                }
            }

            base.Dispose(bIsDisposing);
        }

        private double LabelOffsetFromLine
            => LinePenWidth * 5.0d;

        /// <summary>
        /// e.g. a pen width of 2 keeps points at least 6 pixels apart.
        /// </summary>
        protected override double MinPointDistance
            => LinePenWidth * 3.0d;

        public override void PaintText(Graphics g)
        {
            if (IsVisible || bIsEdited)
            {
                if (IsMeasureable)
                {
                    Point up;
                    Point down = LineBottom;

                    // up becomes the point with the smaller Y; on equal Y, LineBottom is taken as
                    // up.
                    if (LineTop.Y >= down.Y)
                    {
                        up = down; down = LineTop;
                    }
                    else
                    {
                        up = LineTop;
                    }

                    // cen with 0.75 puts the label three quarters of the way from up to down, e.g.
                    // Y 0 and 100 give 75.
                    Point center = new Point(
                        (int)Math.Round(cen(up.X, down.X, 0.75f)),
                        (int)Math.Round(cen(up.Y, down.Y, 0.75f)));

                    string strValue = "???";
                    if (!double.IsNaN(dLineLengthEnteredInSI))
                    {
                        // Converts from SI to the unit of the current measurement system and
                        // formats it with at most two decimals.
                        double value = unitGroup.ConvertToUnit(
                            unitsService.MeasurementSystem,
                            dLineLengthEnteredInSI);
                        strValue = $"{value.ToString("0.##", WinFormsUtils.NumberCulture)} {unitsService.GetSymbol(unitGroup)}";
                    }

                    // DrawText sets rcTextBoundingBox, which the mouse handlers test, so the label
                    // can only be clicked after it has been painted.
                    stringRenderer.DrawText(g, strValue, bIsEdited, center,
                        out rcTextBoundingBox,
                        Multiply(LinePenColor, 0.4f));
                }
            }
        }

        public override Cursor HandleMouseDown(Point absolutePt, out bool bNeedsToPaint)
        {
            // Base handling comes first; only a press the base ignored can open the form, and only
            // when it hits the label.
            if (TryHandleMouseDown(absolutePt, out bNeedsToPaint, out Cursor baseCursor))
            {
                return baseCursor;
            }

            bNeedsToPaint = false;

            if (IsMeasureable && rcTextBoundingBox.Contains(absolutePt.X, absolutePt.Y))
            {
                ShowNumberRequestForm(out bool hasValue);
                bNeedsToPaint = true;
                return null;
            }

            return baseCursor;
        }

        /// <summary>
        /// A NaN length is passed as null. hasValue reports whether the form left a value, even on
        /// cancel. A cancelled form changes nothing, so LengthEntered is raised only after a
        /// confirmation and always carries true.
        /// </summary>
        private void ShowNumberRequestForm(out bool hasValue)
        {
            double? valueNullable = !double.IsNaN(dLineLengthEnteredInSI) ? (double?)dLineLengthEnteredInSI : null;

            bool result = ValueRequestForm.Show(unitsService, unitGroup, 2,
                c_dLowerLimitOfRefLength_InMillies,
                c_dUpperLimitOfRefLength_InMillies,
                ref valueNullable);

            hasValue = valueNullable.HasValue;

            if (!result)
            {
                return;
            }

            this.dLineLengthEnteredInSI = valueNullable ?? double.NaN;
            this.formAlreadyShownSinceStart = true;

            LengthEntered?.Invoke(this, result);
        }

        public override void Start()
        {
            formAlreadyShownSinceStart = false;
            base.Start();
        }

        public override void Stop(bool stoppedByOkButton, out bool success)
        {
            // The prompt happens only on OK, with no length and no confirmed form since Start. If
            // it still leaves no value, success is false and the base Stop, including the point
            // reordering, is skipped.
            if (stoppedByOkButton
                && double.IsNaN(dLineLengthEnteredInSI)
                && !formAlreadyShownSinceStart)
            {
                ShowNumberRequestForm(out bool hasValue);
                if (!hasValue)
                {
                    success = false;
                    return;
                }
            }

            base.Stop(stoppedByOkButton, out success);
        }

        /// <summary>
        /// Linear interpolation: amount 0 gives a, 1 gives b.
        /// </summary>
        internal static double cen(double a, double b, double amount)
            => a * (1 - amount) + b * amount;

        public override Cursor HandleMouseMove(Point absolutePt, out bool bNeedsToPaint)
        {
            if (TryHandleMouseMove(absolutePt, out bNeedsToPaint, out Cursor baseCursor))
            {
                return baseCursor;
            }

            bNeedsToPaint = false;
            // With a complete line the base returns false off the handles; the label then gets the
            // hand cursor, and elsewhere the arrow set by the base is kept.
            if (IsMeasureable && rcTextBoundingBox.Contains(absolutePt.X, absolutePt.Y))
            {
                return this.hoveringCursor;
            }

            return baseCursor;
        }

        public override PictureBoxAlgorithmType Type
            => PictureBoxAlgorithmType.RefLength;

        public override SettingObject SerializedState
        {
            get
            {
                var obj = base.SerializedState;

                if (!double.IsNaN(dLineLengthEnteredInSI))
                {
                    obj.AddValue(c_sLineLengthInSI)
                        .Write(dLineLengthEnteredInSI);
                }
                return obj;
            }
            // The base setter runs first, then the text box and the length are cleared so a state
            // without "LineLengthInSI" leaves no stale value.
            protected set
            {
                base.SerializedState = value;
                this.rcTextBoundingBox = System.Drawing.RectangleF.Empty;
                this.dLineLengthEnteredInSI = double.NaN;

                if (value != null && value.ContainsKey(c_sLineLengthInSI))
                {
                    this.dLineLengthEnteredInSI = value
                        .GetValue(c_sLineLengthInSI).ReadDouble();
                }
            }
        }

        public float TextOutlinePenWidth
        {
            get => this.stringRenderer.TextOutlinePenWidth;
            set => this.stringRenderer.TextOutlinePenWidth = value;
        }

        public float FontSize
        {
            get => this.stringRenderer.FontSize;
            set => this.stringRenderer.FontSize = value;
        }

        /// <summary>
        /// Entered length divided by the pixel length, e.g. 0.05 over a 200-pixel line gives
        /// 0.00025 per pixel; it is 0 while no length has been entered.
        /// </summary>
        public double LengthOfOnePixelInSI
        {
            get
            {
                if (double.IsNaN(this.dLineLengthEnteredInSI))
                {
                    return 0;
                }

                return this.dLineLengthEnteredInSI / MeasureLength();
            }
        }
    }
}
