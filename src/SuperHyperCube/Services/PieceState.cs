using System.Collections.Generic;
using ComponentFramework;
using ComponentFramework.Modules;
using MTV3D65;
using SuperHyperCube.Structure;

namespace SuperHyperCube.Services
{
    /// <summary>
    /// Centrally stores the state of the playfield.
    /// </summary>
    class PieceState : Service, IPieceState
    {
        /// <summary>
        /// Initializes the piece state.
        /// </summary>
        /// <param name="core">A reference to the game core.</param>
        public PieceState(ICore core)
            : base(core)
        {
            // Starts empty, so no orientation counts as accepted until entries are added.
            AcceptedOrientations = new Dictionary<OrientedFace, bool>();
            // Walls start 20 units from the center. The sizes, corners, Center and Depth are not
            // set here and stay zero until assigned.
            WallDistance = 20;
        }

        /// <summary>
        /// Gets or sets the smallest playfield size (width and height).
        /// </summary>
        public int MinimumSize { get; set; }

        /// <summary>
        /// Gets or sets the largest playfield size (width and height).
        /// </summary>
        public int MaximumSize { get; set; }

        /// <summary>
        /// Gets or sets the size of the playfield.
        /// </summary>
        public TV_3DVECTOR Size { get; set; }

        /// <summary>
        /// Gets or sets the center of the playfield.
        /// </summary>
        public TV_3DVECTOR Center { get; set; }

        /// <summary>
        /// Gets or sets the negative corner of the playfield.
        /// </summary>
        public TV_3DVECTOR Minimum { get; set; }

        /// <summary>
        /// Gets or sets the positive corner of the playfield.
        /// </summary>
        public TV_3DVECTOR Maximum { get; set; }

        /// <summary>
        /// Gets or sets the current back wall depth.
        /// </summary>
        public float Depth { get; set; }

        /// <summary>
        /// Gets or sets the current distance of the walls from the center.
        /// </summary>
        public float WallDistance { get; set; }

        /// <summary>
        /// Gets or sets a dictionary of all orientations that are currently accepted by the wall.
        /// </summary>
        public IDictionary<OrientedFace,bool> AcceptedOrientations { get; set; }
    }
}
