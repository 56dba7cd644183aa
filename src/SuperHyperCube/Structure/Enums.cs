namespace SuperHyperCube.Structure
{
    public enum ButtonAction
    {
		/// <summary>
		/// Idle is the default value 0, and GetKeyState reports it for any untracked key.
		/// </summary>
		Idle,
        Pressed,
        Released,
        Down
    }

	internal enum ConvolutionPass
	{
		Horizontal,
		Vertical
	}

	internal enum CubeFace
	{
		/// <summary>
		/// None is 0, and every CubeFaceExtensions method throws on it.
		/// </summary>
		None,
		Left,
		Down,
		Back,
		Right,
		Top,
		Front
	}

    /// <summary>
    /// Defines the number of clockwise quarter-turns at which a piece is rolled
    /// on a particular face in the Cube coordinate system.
    /// </summary>
    internal enum FaceRoll
    {
        None = 0,
        QuarterTurn = 1,
        HalfTurn = 2,
        ThreeQuartersTurn = 3
    }
}
