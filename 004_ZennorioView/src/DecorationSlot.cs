using System.Collections.Generic;
using Zennorio.Model.Math;

namespace Zennorio.View
{
    /// <summary>
    /// Groups decorations drawn at one position and orientation; the slot itself holds no rendering
    /// code, only the state a renderer reads.
    /// </summary>
    public class DecorationSlot
    {
        /// <summary>
        /// Gets or sets the visibility of the slot.
        /// </summary>
        /// <remarks>
        /// Note the <see cref="Visible"/> attribute does not take into
        /// account the visibility of the <see cref="Decorations"/> contained.
        /// However, if this attribute is <c>true</c> and none of the <see cref="Decorations"/> is visible
        /// it is has no effect.<br/>
        /// When setting <see cref="Visible"/> to <c>false</c> to hide the slot
        /// all assigned decorations will be hidden.
        /// </remarks>
        public bool Visible { get; set;  }

        /// <summary>
        /// Gets or sets the position of any assigned decoration.
        /// </summary>
        /// <remarks>
        /// The coordinates used here are in the 3D-coordinate system <b>after</b> applying
        /// all transformation.<br/>
        /// If a sensor position is given, do not forget to take the layer thickness into account
        /// (This might have been applied by the layer transformation but it is also possible
        /// this has not been considered).
        /// </remarks>
        public Vector3D Position { get; set; }

        /// <summary>
        /// Gets or sets the normal for the orientation of any decoration assigned.
        /// </summary>
        /// <remarks>
        /// The coordinates to use here are interpretet to be in the 3D-coordinate system <b>after</b> applying
        /// all transformation.<br/>
        /// The default value is (0,0,1), which means the decoration will be oriented towards the observer.<br/>
        /// Be aware that the coordinate system will be rotated considering this value - thus setting it to (1,0,0)
        /// will set the y-axes turned towards the observer.
        /// </remarks>
        public Vector3D Normal { get; set; }

        /// <summary>
        /// Gets a collection of <see cref="Decoration">decorations</see> being posed at this slot.
        /// </summary>
        /// <remarks>
        /// Each <see cref="Decoration"/> is renderered new for each slot, which means that at different sensors a decoration
        /// might look differently. There will be no opengl-name stack conflicts.<br/>
        /// If there are multiple decorations at one slot, they will be placed on top of each other in
        /// appearance of the declaration order.<br/>
        /// To prevent this (i.e. to get a position offset) use an <see cref="Decorations.OffsetDecorationAdapter"/>.
        /// </remarks>
        /// <seealso cref="Decorations.OffsetDecorationAdapter">Offset decoration adapter for offsetting the appearance.</seealso>
        public IList<Decoration> Decorations { get; private set; }


        /// <summary>
        /// Initializes a new instance of the <see cref="DecorationSlot"/> class.
        /// </summary>
        public DecorationSlot()
        {
            // Slots start visible, so adding decorations is enough to show them.
            Visible = true;
            Normal = new Vector3D(0, 0, 1);
            // The list is created once and only exposed through a private setter, so callers add
            // to and remove from this instance rather than replacing it.
            Decorations = new List<Decoration>();
        }
    }
}
