/*
 * Adds a compass overlay to a Stage in the lower-right corner of its render window, optionally
 * turned by dragging a grabber on its rim. Positions are kept in pixels measured from the window
 * center with y pointing up. When the owner's window changes, its rectangle events are rewired so
 * the aspect ratio and compass position follow resizes. Mouse handlers on the owner switch the
 * grabber between normal, hot and held; while it is held they report the cursor angle through
 * CompassAngleChanged without turning the compass, and callers apply that angle with
 * SetGrabberAngle.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Zennorio.Model.Math;

using Math = System.Math;
using Point = System.Windows.Forms.Control;
using Zennorio.ArborSonic3D.Utils.Validation;

namespace Zennorio.View
{
    class CompassStageSet : Stage.Set, IRenderer
    {
        RenderWindow rnd_window;

        Camera camera;
        CompassRenderer rnd;

        Color grabber_normal_clr, grabber_hot_clr;

        int size;
        int padding_right, padding_bottom;

        /// <summary>
        /// compass_pos is the compass center and grabber_pos the grabber point, both in
        /// center-origin, y-up pixels.
        /// </summary>
        Vector2D compass_pos, grabber_pos;

        bool is_grabber_enabled;
        /// <summary>
        /// Hot means the cursor is within 5 pixels of the grabber on both axes; held means the
        /// button went down while hot and has not yet been released.
        /// </summary>
        bool is_grabber_hot, is_grabber_hold;

        public class CompassAngleChangedEventArgs : EventArgs
        {
            public CompassAngleChangedEventArgs(double new_angle)
            {
                this.NewAngle = new_angle;
            }
            public double NewAngle { get; private set; }
        }

        public CompassStageSet(Stage owner) : base(owner)
        {
            this.camera = new Camera();
            this.camera.Projection = CameraProjection.Orthogonal;
            this.camera.Position = new Vector3D(0, 0, 10);
            this.camera.ViewDistance = 20;

            this.size = 70;
            this.padding_right = 20;
            this.padding_bottom = 20;

            this.grabber_normal_clr = Color.Red;
            this.grabber_hot_clr = Color.Green;

            this.rnd = new CompassRenderer();

            this.rnd.BaseCircleStyle = new LineStyle()
            {
                Color = Color.FromRGBA(0.500f, 0.500f, 0.500f, 0.25f),
                Width = 1.0f,
            };
            this.rnd.GrabberLineStyle = new LineStyle()
            {
                Color = Color.FromRGBA(0.0f, 0.0f, 0.0f, 0.35f),
                Width = 1.0f,
            };
            this.rnd.GrabberColor = this.grabber_normal_clr;
            this.rnd.IsNorthLabelVisible = true;
            this.rnd.NorthLabel.Offset = new Model.Math.Vector3D(0, 0.15, 0);
            this.rnd.IsAngleLabelVisible = true;
            this.rnd.AngleLabel.Offset = new Model.Math.Vector3D(0, -0.18, 0);
            // No window is known yet, so compass_pos is still zero and grabber_pos becomes (0,
            // 35); UpdateCompassPosition corrects both once a window arrives.
            this.SetGrabberAngle(0);

            this.owner.RenderWindowChanged += (object s, EventArgs e) =>
            {
                // The old window is detached before the new one is read, so a replaced window no
                // longer moves the compass.
                if (this.rnd_window != null)
                {
                    this.rnd_window.RectangleChanged -= this.OnCompassPositionChanged;
                    this.rnd_window.RectangleChanged -= this.OnAspectRatioChanged;
                }

                this.rnd_window = this.owner.RenderWindow;

                this.UpdateAspectRatio();
                this.UpdateCompassPosition();

                if (this.rnd_window != null)
                {
                    this.rnd_window.RectangleChanged += this.OnCompassPositionChanged;
                    this.rnd_window.RectangleChanged += this.OnAspectRatioChanged;
                }
            };

            this.owner.MouseMove += this.Grabber_MouseMove;
            this.owner.MouseDown += this.Grabber_MouseDown;
            this.owner.MouseUp += this.Grabber_MouseUp;
        }

        private void UpdateCompassPosition()
        {
            if (this.rnd_window != null)
            {
                // Example: an 800x600 window with size 70 and both paddings 20 gives x =
                // (800-70)/2 - 20 = 345 and y = (70-600)/2 + 20 = -245.
                this.compass_pos = new Vector2D(
                    (this.rnd_window.Rectangle.Width - this.size) / 2 - this.padding_right,
                    (this.size - this.rnd_window.Rectangle.Height) / 2 + this.padding_bottom
                );

                // The grabber sits size/2 pixels (integer division, 35 for size 70) from the
                // center, rotated by the renderer's current angle.
                this.grabber_pos = this.compass_pos + new Vector2D(0, this.size / 2).Rotate(this.rnd.Angle);
            }
        }
        private void OnCompassPositionChanged(object sender, EventArgs e)
        {
            this.UpdateCompassPosition();
        }
        private void UpdateAspectRatio()
        {
            if (this.rnd_window == null)
                return;

            this.camera.AspectRatio = ((double)this.rnd_window.Rectangle.Width) / ((double)this.rnd_window.Rectangle.Height);
        }
        private void OnAspectRatioChanged(object sender, EventArgs e)
        {
            this.UpdateAspectRatio();
        }

        public int PixelSize
        {
            get
            {
                return this.size;
            }
            set
            {
                if (this.size == value)
                    return;

                // Equal values return before validation, so only a changed value has to be
                // positive.
                Ensure.IsPositive(value, nameof(this.PixelSize));

                this.size = value;
                this.UpdateCompassPosition();
            }
        }

        public bool IsGrabberVisible
        {
            // The angle label is shown and hidden together with the grabber.
            set { this.rnd.IsGrabberVisible = value; this.rnd.IsAngleLabelVisible = value; }
            get { return this.rnd.IsGrabberVisible; }
        }

        public Color GrabberNormalColor
        {
            get { return this.grabber_normal_clr; }
            // A color is pushed to the renderer only if it matches the current hot state;
            // otherwise it is used at the next state switch.
            set { this.grabber_normal_clr = value; if (!this.is_grabber_hot) this.rnd.GrabberColor = this.grabber_normal_clr; }
        }
        public Color GrabberHotColor
        {
            get { return this.grabber_hot_clr; }
            set { this.grabber_hot_clr = value; if (this.is_grabber_hot) this.rnd.GrabberColor = this.grabber_hot_clr; }
        }

        public Label NorthLabel
        {
            get { return this.rnd.NorthLabel; }
        }
        public IRasterFont AngleLabelFont
        {
            get { return this.rnd.AngleLabel.Font; }
            set { this.rnd.AngleLabel.Font = value; }
        }

        public bool IsGrabberEnabled { set { this.is_grabber_enabled = value; } get { return this.is_grabber_enabled; } }

        public void SetGrabberAngle(double angle)
        {
            this.rnd.Angle = angle;

            // Example: -π/2 becomes -90°, and the loop lifts it to 270°. Exactly 360 stays 360,
            // and "{0:0}" rounds, so 359.6 prints as "360°".
            double ang_deg = angle * 180 / Math.PI;
            while (ang_deg < 0) ang_deg += 360;
            while (ang_deg > 360) ang_deg -= 360;
            this.rnd.AngleLabel.Text = string.Format("{0:0}°", ang_deg);

            // grabber_pos is refreshed with the angle, so hit-testing in Grabber_MouseMove matches
            // what is drawn.
            this.grabber_pos = this.compass_pos + new Vector2D(0, this.size / 2).Rotate(angle);
        }

        public bool IsGrabberHot { get { return this.is_grabber_hot; } }
        public bool IsGrabberHoldByMouse { get { return this.is_grabber_hold; } }

        public event EventHandler GrabberStateChanged;
        private void OnGrabberStateChanged()
        {
            if (this.GrabberStateChanged != null)
                this.GrabberStateChanged(this, EventArgs.Empty);
        }
        public event EventHandler<CompassAngleChangedEventArgs> CompassAngleChanged;
        private void OnCompassAngleChanged(double new_angle)
        {
            if (this.CompassAngleChanged != null)
                this.CompassAngleChanged(this, new CompassAngleChangedEventArgs(new_angle));
        }
        void Grabber_MouseMove(object sender, MouseEventArgs e)
        {
            if (!this.is_grabber_enabled)
                return;

            // Client coordinates (top-left origin, y down) are mapped to the center-origin, y-up
            // system of compass_pos; in an 800x600 window the point (745, 545) maps to (345,
            // -245), the example compass center.
            double m_x = e.X - this.rnd_window.Rectangle.Width / 2.0;
            double m_y = this.rnd_window.Rectangle.Height / 2.0 - e.Y;
            if (this.is_grabber_hold)
            {
                // Atan2 measures from the +x axis; subtracting π/2 puts zero straight up, where
                // the unrotated grabber (0, size/2) lies. The result is not normalized and is only
                // reported, not applied.
                double angle_new = Math.Atan2(m_y - this.compass_pos.Y, m_x - this.compass_pos.X) - Math.PI / 2;
                this.OnCompassAngleChanged(angle_new);
                return;
            }
            // The hit test is a square of side 10 around grabber_pos. GrabberStateChanged fires
            // only on a transition, not on every move.
            if ((Math.Abs(m_x - this.grabber_pos.X) < 5) && (Math.Abs(m_y - this.grabber_pos.Y) < 5))
            {
                if (!this.is_grabber_hot)
                {
                    this.rnd.GrabberColor = this.grabber_hot_clr;
                    this.is_grabber_hot = true;
                    this.OnGrabberStateChanged();
                }
            }
            else
            {
                if (this.is_grabber_hot)
                {
                    this.rnd.GrabberColor = this.grabber_normal_clr;
                    this.is_grabber_hot = false;
                    this.OnGrabberStateChanged();
                }
            }
        }
        void Grabber_MouseDown(object sender, MouseEventArgs e)
        {
            if (!this.is_grabber_enabled)
                return;

            // A hold starts only from a press while hot; presses elsewhere leave the state
            // unchanged.
            if (this.is_grabber_hot)
            {
                this.is_grabber_hold = true;
                this.OnGrabberStateChanged();
            }
        }
        void Grabber_MouseUp(object sender, MouseEventArgs e)
        {
            if (!this.is_grabber_enabled)
                return;

            if (this.is_grabber_hold)
            {
                this.is_grabber_hold = false;
                this.OnGrabberStateChanged();
            }
        }

        public void Render()
        {
            // The shared projection and transformation are saved so the owner's camera setup is
            // back in place after the compass is drawn.
            Camera.StoreProjection();
            Transformation.Store();

            this.camera.SetupProjection();
            this.camera.SetupPosition();

            // The first scale by 1/height turns the pixel translation and size that follow into
            // the camera's height-normalized units, so the compass stays at a fixed pixel size and
            // corner.
            Transformation.Scale(1.0 / this.owner.RenderWindow.Rectangle.Height, 1.0 / this.owner.RenderWindow.Rectangle.Height, 1.0);
            Transformation.Translate(this.compass_pos.X, this.compass_pos.Y, 0.0);
            Transformation.Scale(this.size, this.size, 1.0);
            // Rotating by the owner's horizontal rotation makes the compass turn with the scene
            // view.
            Transformation.Rotate(0, 0, 1, this.owner.HorizontalRotation);

            this.rnd.Render();

            Transformation.Restore();
            Camera.RestoreProjection();
        }
    }
}
