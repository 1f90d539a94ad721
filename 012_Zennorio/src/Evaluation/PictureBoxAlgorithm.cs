/*
 * Defines interactive measuring tools drawn over a picture box. The host calls Start, then
 * forwards each mouse event, which returns the cursor to show and whether a repaint is needed. It
 * paints shapes and text in separate passes and ends with Stop, which reports success through an
 * out flag.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.IO.Settings;

namespace Zennorio.Evaluation
{
    /// <summary>
    /// Maps one point to another; ApplyTransform takes such a mapping.
    /// </summary>
    public delegate Point CoordinateTransformDelegate(Point pt);

    public enum CursorState
    {
        Normal,
        Hovering,
        Dragging
    }

    public interface IPictureBoxAlgorithm : IDisposableObject, IDisposable, ISettingSerializable
    {
        void Start();
        void Stop(bool stoppedByOkButton, out bool success);
        void PaintShapes(System.Drawing.Graphics g);
        void PaintText(System.Drawing.Graphics g);
        Cursor HandleMouseDown(Point absolutePt, out bool bNeedsToPaint);
        Cursor HandleMouseMove(Point absolutePt, out bool bNeedsToPaint);
        Cursor HandleMouseUp(Point absolutePt, out bool bNeedsToPaint);
        void ApplyTransform(CoordinateTransformDelegate transform);
        Size ImageSize { get; set; }
        float LinePenWidth { get; set; }
        Color LinePenColor { get; set; }
        float PointPenWidth { get; set; }
        bool IsVisible { get; set; }
        PictureBoxAlgorithmType Type { get; }
    }

    public enum PictureBoxAlgorithmType
    {
        /// <summary>
        /// Names the three tool kinds that Type reports.
        /// </summary>
        RefLength,
        TreeCrown,
        TreeTilt
    }
}
