/*
 * Holds the settings of a calibration box drawn around a scene. It has three axes (X, Y, Z), each
 * with a list of grid line styles and a unit mapping, and six planes, each with visibility, fill
 * colour and a padding sizer. The box size is set from outside through BoxSize, and the paddings
 * are computed from that size on demand, so GetBoundingBox and GetCurrentPadding follow the
 * current BoxSize. Plane visibility is changed through BoxPlanes flags, which BoxPlaneIndex maps
 * to array slots. A text-scale change is pushed down to every line width and every plane padding
 * through OnCustomTextScaleFactorChanged, and the renderer reads all of this state when it draws.
 */
using System.Collections.Generic;
using Zennorio.Model.Math;

namespace Zennorio
{
    namespace View
    {
        /// <summary>
        /// The axes and planes are created once in the constructor and the arrays are never
        /// reassigned, so the objects returned by GetAxis, GetPlane, X, Y and Z stay the same for
        /// the box's lifetime.
        /// </summary>
        internal class CalibrationBox
        {
            /// <summary>
            /// Indexed 0, 1, 2 for X, Y, Z; GetAxis relies on the numeric value of Dim following
            /// this order.
            /// </summary>
            private Axis[] axes;
            /// <summary>
            /// Six slots. The padding code pairs slots 0 and 1 with Z, 2 and 3 with Y, and 4 and 5
            /// with X. The renderer treats them as bottom, top, front, back, left and right, in
            /// that order.
            /// </summary>
            private Plane[] planes;

            public CalibrationBox()
            {
                axes = new Axis[3];
                for (int i = 0; i != 3; ++i)
                    axes[i] = new Axis();

                X.Name = @"X";
                Y.Name = @"Y";
                Z.Name = @"Z";

                planes = new Plane[6];
                for (int i = 0; i != 6; ++i)
                    planes[i] = new Plane();

                // Planes start visible because the parameterless Plane constructor sets Visible,
                // and labels are on as well.
                LabelsVisible = true;
            }

            /// <summary>
            /// Returns BoxSize grown on each axis by the paddings of the two planes across that
            /// axis. Each pair is applied in sequence, so the second padding is computed from the
            /// length already increased by the first. For example, with Z = 10, if plane 1 yields
            /// 2, plane 0 is asked for the padding of 12.
            /// </summary>
            public Zennorio.Model.Math.Vector3D GetBoundingBox()
            {
                double x = this.BoxSize.X;
                double y = this.BoxSize.Y;
                double z = this.BoxSize.Z;

                z += planes[1].Padding.Calculate(z);
                z += planes[0].Padding.Calculate(z);

                x += planes[4].Padding.Calculate(x);
                x += planes[5].Padding.Calculate(x);

                y += planes[2].Padding.Calculate(y);
                y += planes[3].Padding.Calculate(y);

                return new Zennorio.Model.Math.Vector3D(x, y, z);
            }

            /// <summary>
            /// Returns the six paddings in plane-slot order, each computed from the raw BoxSize
            /// length across its plane. Unlike GetBoundingBox, neither padding of a pair sees the
            /// other. The renderer calls this once per Render and uses the values as outward
            /// offsets.
            /// </summary>
            public double[] GetCurrentPadding()
            {
                double[] paddings = new double[6];

                paddings[1] = planes[1].Padding.Calculate(this.BoxSize.Z);
                paddings[0] = planes[0].Padding.Calculate(this.BoxSize.Z);

                paddings[4] = planes[4].Padding.Calculate(this.BoxSize.X);
                paddings[5] = planes[5].Padding.Calculate(this.BoxSize.X);

                paddings[2] = planes[2].Padding.Calculate(this.BoxSize.Y);
                paddings[3] = planes[3].Padding.Calculate(this.BoxSize.Y);

                return paddings;
            }

            public Zennorio.Model.Math.Vector3D BoxSize
            {
                get;
                set;
            }

            public bool LabelsVisible
            {
                get;
                set;
            }

            /// <summary>
            /// Casts dim straight to an array index, so a Dim value outside 0..2 throws
            /// IndexOutOfRangeException.
            /// </summary>
            public Axis GetAxis(Zennorio.Model.Math.Dim dim)
            {
                return axes[(int)dim];
            }

            public Axis X
            {
                get { return axes[0]; }
            }

            public Axis Y
            {
                get { return axes[1]; }
            }

            public Axis Z
            {
                get { return axes[2]; }
            }

            /// <summary>
            /// plane_index must be 0..5; other values throw IndexOutOfRangeException.
            /// </summary>
            public Plane GetPlane(int plane_index)
            {
                return planes[plane_index];
            }

            public Plane GetPlane(BoxPlanes plane)
            {
                return GetPlane(BoxPlaneIndex.ToIndex(plane));
            }

            public bool IsPlaneVisible(BoxPlanes plane)
            {
                return planes[BoxPlaneIndex.ToIndex(plane)].Visible;
            }

            /// <summary>
            /// Tests each of the six slots against the flag set, so several planes can change in
            /// one call. Bits that match no slot are ignored, and planes not named keep their
            /// current visibility.
            /// </summary>
            public void SetPlanesVisiblity(BoxPlanes planes, bool visible)
            {
                for (int index = 0; index != 6; ++index)
                {
                    if ((planes & BoxPlaneIndex.ToPlane(index)) != 0)
                        this.planes[index].Visible = visible;
                }
            }

            public void ShowPlanes(BoxPlanes planes)
            {
                SetPlanesVisiblity(planes, true);
            }

            public void HidePlanes(BoxPlanes planes)
            {
                SetPlanesVisiblity(planes, false);
            }

            /// <summary>
            /// Shows two side planes chosen by a rotation in degrees. Every plane in AllParallelToZ
            /// is hidden first, then one pair is shown. The range (-180, -90] gives Left and Front,
            /// (-90, 0] gives Left and Back, and (0, 90] gives Right and Back. Anything else,
            /// including values above 90 or at or below -180, gives Right and Front. For rot = 45
            /// the result is Right and Back. Planes outside AllParallelToZ keep their state.
            /// </summary>
            public void ShowPlanesByRotation(double rot)
            {
                HidePlanes(BoxPlanes.AllParallelToZ);

                if (-180.0 < rot && rot <= -90.0)
                {
                    ShowPlanes(BoxPlanes.Left | BoxPlanes.Front);
                }
                else if (-90.0 < rot && rot <= 0.0)
                {
                    ShowPlanes(BoxPlanes.Left | BoxPlanes.Back);
                }
                else if (0.0 < rot && rot <= 90.0)
                {
                    ShowPlanes(BoxPlanes.Right | BoxPlanes.Back);
                }
                else
                {
                    ShowPlanes(BoxPlanes.Right | BoxPlanes.Front);
                }
            }

            /// <summary>
            /// Forwards the new text scale factor to every line of every axis and to each plane's
            /// padding sizer, so later widths and paddings use it.
            /// </summary>
            public void OnCustomTextScaleFactorChanged(Stage currentStage)
            {
                foreach (Axis axis in axes)
                    axis.OnCustomTextScaleFactorChanged(currentStage);

                foreach (Plane plane in planes)
                    plane.Padding.OnCustomTextScaleFactorChanged(currentStage);
            }

            /// <summary>
            /// Style of one family of grid lines on an axis: spacing in axis units, stroke width,
            /// colours, and whether and how its positions are labelled.
            /// </summary>
            public class Line : System.ICloneable
            {
                public bool Visible
                {
                    get;
                    set;
                }

                /// <summary>
                /// Spacing between lines in axis units; the renderer multiplies it by the axis
                /// UnitScale to get the drawing distance.
                /// </summary>
                public double Step
                {
                    get;
                    set;
                }

                /// <summary>
                /// Width as configured, before the text scale factor is applied.
                /// </summary>
                private float _unscaledWidth;

                public float UnscaledWidth
                {
                    get
                    {
                        return _unscaledWidth;
                    }
                    // Setting the raw width also resets the scaled width to it, so the scale
                    // factor is lost until the next OnCustomTextScaleFactorChanged call.
                    set
                    {
                        _unscaledWidth = value;
                        ScaledWidth = value;
                    }
                }

                /// <summary>
                /// Width actually passed to glLineWidth by the renderer; only this class can set
                /// it.
                /// </summary>
                public float ScaledWidth
                {
                    get;
                    private set;
                }

                public Zennorio.View.Color Color
                {
                    get;
                    set;
                }

                public bool Labeled
                {
                    get;
                    set;
                }

                public bool ShowUnit
                {
                    get;
                    set;
                }

                public IRasterFont Font
                {
                    get;
                    set;
                }

                public Zennorio.View.Color LabelColor
                {
                    get;
                    set;
                }

                /// <summary>
                /// Number of fractional digits in the label, used to build an F format specifier
                /// such as F2.
                /// </summary>
                public int Decimals
                {
                    get;
                    set;
                }

                /// <summary>
                /// Default style: invisible, unlabelled, step 1, width 1, default colours and no
                /// font.
                /// </summary>
                public Line()
                {
                    Visible = false;
                    Step = 1.0;
                    UnscaledWidth = 1.0f;
                    Color = new Zennorio.View.Color();
                    Labeled = false;
                    ShowUnit = false;
                    LabelColor = new Zennorio.View.Color();
                    Decimals = 0;
                }

                /// <summary>
                /// Labelled style: visible, labelled and showing the unit. It takes a font because
                /// labelled lines draw their text through it.
                /// </summary>
                public Line(double step, float width, Zennorio.View.Color color, IRasterFont font, Zennorio.View.Color label_color)
                {
                    Visible = true;
                    Step = step;
                    UnscaledWidth = width;
                    Color = color;
                    Labeled = true;
                    ShowUnit = true;
                    Font = font;
                    LabelColor = label_color;
                    Decimals = 0;
                }

                /// <summary>
                /// Unlabelled style built on the labelled constructor with no font. ShowUnit stays
                /// true but has no effect while Labeled is false, because the renderer skips
                /// unlabelled lines when drawing labels.
                /// </summary>
                public Line(double step, float width, Zennorio.View.Color color)
                    : this(step, width, color, null, new Zennorio.View.Color())
                {
                    Labeled = false;
                }

                /// <summary>
                /// ScaledWidth is reset to the raw width.
                /// </summary>
                public object Clone()
                {
                    // Color and LabelColor are structs and are copied, while Font is shared by
                    // reference with the original.
                    Line line = new Line(Step, UnscaledWidth, Color);
                    line.Labeled = this.Labeled;
                    line.ShowUnit = this.ShowUnit;
                    line.Decimals = this.Decimals;
                    line.LabelColor = this.LabelColor;
                    line.Font = this.Font;
                    line.Visible = this.Visible;
                    return line;
                }

                public void OnCustomTextScaleFactorChanged(Stage currentStage)
                {
                    // Example: a raw width of 2 with a factor of 1.5 gives a scaled width of 3.
                    ScaledWidth = UnscaledWidth * currentStage.CurrentCustomTextScaleFactor;
                }
            }

            /// <summary>
            /// One coordinate axis: its grid line styles and the mapping between axis units and
            /// drawing units. The renderer uses the last entry of Lines as the style for the two
            /// boundary lines at 0 and at the far edge.
            /// </summary>
            public class Axis
            {
                public List<Line> Lines
                {
                    get;
                    private set;
                }

                public string Name
                {
                    get;
                    set;
                }

                public string Unit
                {
                    get;
                    set;
                }

                /// <summary>
                /// Drawing units per axis unit. An axis value v lies at drawing position (v -
                /// UnitOffset) * UnitScale, and a drawing position p is labelled UnitOffset + p /
                /// UnitScale.
                /// </summary>
                public double UnitScale
                {
                    get;
                    set;
                }

                /// <summary>
                /// Axis value that sits at drawing position 0.
                /// </summary>
                public double UnitOffset
                {
                    get;
                    set;
                }

                public Axis()
                {
                    Lines = new List<Line>();
                    UnitScale = 1.0;
                    UnitOffset = 0.0;
                }

                public void OnCustomTextScaleFactorChanged(Stage currentStage)
                {
                    foreach (Line line in Lines)
                        line.OnCustomTextScaleFactorChanged(currentStage);
                }
            }

            /// <summary>
            /// One face of the box: whether it is drawn, whether its rectangle is filled with
            /// Color, and the Sizer that pushes it outward from the box.
            /// </summary>
            public class Plane
            {
                public bool Visible
                {
                    get;
                    set;
                }

                public bool FillPlane
                {
                    get;
                    set;
                }

                public Zennorio.View.Color Color
                {
                    get;
                    set;
                }

                public Sizer Padding
                {
                    get;
                    set;
                }

                /// <summary>
                /// Visible, unfilled, white with zero alpha, and a new Sizer.
                /// </summary>
                public Plane()
                    : this(true, false, Zennorio.View.Color.FromRGBA(1f, 1f, 1f, 0f), new Sizer())
                {
                }

                public Plane(bool visible, bool fill_plane, Zennorio.View.Color color, Sizer padding)
                {
                    Visible = visible;
                    FillPlane = fill_plane;
                    Color = color;
                    Padding = padding;
                }

                /// <summary>
                /// Passing a colour turns filling on.
                /// </summary>
                public Plane(Zennorio.View.Color color)
                    : this(true, true, color, new Sizer())
                {
                }

                /// <summary>
                /// No fill and a default Color; only the padding is chosen by the caller.
                /// </summary>
                public Plane(Sizer padding)
                    : this(true, false, new Zennorio.View.Color(), padding)
                {
                }

                public Plane(Zennorio.View.Color color, Sizer padding)
                    : this(true, true, color, padding)
                {
                }
            }
        }
    }
}
