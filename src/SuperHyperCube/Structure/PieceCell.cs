namespace SuperHyperCube.Structure {
using MTV3D65;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// This class represents a single cell in a voxelized form.
/// </summary>
internal class PieceCell {

  /// <summary>
  /// Cell placed outside the bound which input is translated into, just
  /// used to determine the free states of the cell.
  /// </summary>
  private static readonly PieceCell BoundCell = new PieceCell(-1 * Vector3.One, Vector3.Zero);

  /// <summary>
  /// Dictionary which summarizes the neighbors of the cell.
  /// </summary>
  private readonly Dictionary<CubeFace, PieceCell> neighbors;

  /// <summary>
  /// This property reads and writes the X component of the cell position.
  /// </summary>
  public int X { get; set; }

  /// <summary>
  /// This property reads and writes the Y component of the cell position.
  /// </summary>
  public int Y { get; set; }

  /// <summary>
  /// This property reads and writes the Z component of the cell position.
  /// </summary>
  public int Z { get; set; }

  /// <summary>
  /// Creates a new instance of the cell.
  /// </summary>
  /// <param name="position">
  /// This is the position of the cell.
  /// </param>
  /// <param name="bound">
  /// This is the bound from where the cell is coming from.
  /// </param>
  public PieceCell(TV_3DVECTOR position, TV_3DVECTOR bound) {

    Position = position;

    // All six faces start free (null) until a neighbor is introduced.
    neighbors = new Dictionary<CubeFace, PieceCell> {
      
      { CubeFace.Back, null },
      { CubeFace.Down, null },
      { CubeFace.Front, null },
      { CubeFace.Left, null },
      { CubeFace.Right, null },
      { CubeFace.Top, null }
      
    };

    // The keys are copied first because the loop writes into the dictionary it walks over.
    foreach (var x in neighbors.Keys.ToArray()) {

      // A neighbor slot must lie within 0 to bound minus one on every axis; otherwise it points at
      // the shared bound cell. For example, with bound (3,3,3), a cell at x = 0 gets the bound
      // cell on whichever face steps to x = -1.
      if (Vector3.IsInside(Position + x.GetNormal(), Vector3.Zero, bound - Vector3.One))
        continue;

      neighbors[x] = BoundCell;

    }

  }

  /// <summary>
  /// This property reads and writes the position of the cell.
  /// </summary>
  public TV_3DVECTOR Position {
    
    get { return new TV_3DVECTOR(X, Y, Z); }
    
    set {

      // Math.Round rounds halves to even, so 2.5 becomes 2 and 3.5 becomes 4.
      X = (int)Math.Round(value.x);
      Y = (int)Math.Round(value.y);
      Z = (int)Math.Round(value.z);

    }

  }

  /// <summary>
  /// This property tells whether this cell is surrounded by solid (filled)
  /// cells.
  /// </summary>
  public bool SolidSurrounded {
    
    get {

      // The bound cell counts as not solid here, whereas VirtualSurrounded accepts it.
      return !neighbors.Values.Any(x => x == null || x == BoundCell);

    }

  }

  /// <summary>
  /// This property tells whether this cell is surrounded by virtual (free)
  /// cells (there cannot be cells outside the bound here).
  /// </summary>
  public bool VirtualSurrounded {

    get {

      return !neighbors.Values.Any(x => x == null);

    }

  }

  /// <summary>
  /// This property tells whether this cell has no neighbors.
  /// </summary>
  public bool Orphan {

    get {

      return !neighbors.Values.Any(x => x != null && x != BoundCell);

    }

  }

  /// <summary>
  /// This property returns all faces of the cell which are free.
  /// </summary>
  public IEnumerable<CubeFace> FreeFaces {

    get { return neighbors.Keys.Where(x => neighbors[x] == null); }

  }

  /// <summary>
  /// This property returns all neighbor cells of the cell.
  /// </summary>
  public IEnumerable<PieceCell> Neighbors {

    get { return neighbors.Values.Where(x => x != null && x != BoundCell); }

  }

  /// <summary>
  /// This property returns a dictionary summarizing the current face relief
  /// of the cell.
  /// </summary>
  public IDictionary<CubeFace, string> MaterializedFaces {

    get {

      var dict = new Dictionary<CubeFace, string>();

      // Faces against the bound are drawn as well. The letters always come in N, S, E, W order,
      // one for each open side neighbor.
      foreach (var face in neighbors.Keys.Where(x => neighbors[x] == null || neighbors[x] == BoundCell)) {

        var relief = "";
        var t = face.GetTangentFace();
        var b = face.GetBitangentFace();

        if (neighbors[b] == null || neighbors[b] == BoundCell)
          relief += "N";

        if (neighbors[b.GetInverse()] == null ||
            neighbors[b.GetInverse()] == BoundCell)
          relief += "S";

        if (neighbors[t] == null || neighbors[t] == BoundCell)
          relief += "E";

        if (neighbors[t.GetInverse()] == null ||
            neighbors[t.GetInverse()] == BoundCell)
          relief += "W";

        dict.Add(face, relief == "" ? "None" : relief);

      }

      return dict;

    }

  }

  /// <summary>
  /// This methods tells the cell that a neighbor cell exists.
  /// </summary>
  /// <param name="cell">
  /// Cell which needs to register itself with the cell as a neighbor.
  /// </param>
  public void IntroduceNeighbor(PieceCell cell) {

    var direction = cell.Position - Position;

    // Only a single axis step is accepted: (1,0,0) sums to 1, while (1,1,0) and the cell's own
    // position are ignored.
    if (Vector3.Dot(Vector3.Abs(direction), Vector3.One) != 1) {

      return;

    }

    // This replaces any previous entry, including the bound cell, and does not register this cell
    // with the other one.
    neighbors[direction.GetCubeFace()] = cell;

  }

}

} // namespace SuperHyperCube.Structure
