namespace SuperHyperCube.Components {
using SuperHyperCube.Services;
using SuperHyperCube.Structure;
using ComponentFramework;
using ComponentFramework.Modules;
using MTV3D65;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// This component is responsible for drawing the intro scene in the game.
/// </summary>
[AutoLoad]
internal class IntroLogo : Component {

  /// <summary>
  /// This service provides methods and properties for the current game state.
  /// </summary>
  [ServiceDependency]
  public IGameState GameState { private get; set; }

  /// <summary>
  /// This service provides methods and properties for the stereoscopic view.
  /// </summary>
  [ServiceDependency]
  public IViewState ViewState { private get; set; }

  /// <summary>
  /// This service provides methods and properties for the input state.
  /// </summary>
  [ServiceDependency]
  public IInputState InputState { private get; set; }

  /// <summary>
  /// List of the four letters that compose the actual Cube.
  /// </summary>
  private readonly List<Letter> cube = new List<Letter>();

  /// <summary>
  /// Time from start of the animation.
  /// </summary>
  private TimeSpan sinceStart = TimeSpan.Zero;

  /// <summary>
  /// Time from the end of the animation. If null, the animation is in progress.
  /// </summary>
  private TimeSpan? sinceEnded = null;

  /// <summary>
  /// Mesh of the actual Hyper letter.
  /// </summary>
  private TVMesh hyper;

  /// <summary>
  /// Mesh of the "Super ..." and "... Agameby" texts.
  /// </summary>
  private TVMesh text;

  /// <summary>
  /// Camera which will display the intro logo.
  /// </summary>
  private TVCamera introCam;

  /// <summary>
  /// Initializes a new instance of the IntroLogo class.
  /// </summary>
  /// <param name="core">
  /// Core of the game.
  /// </param>
  public IntroLogo(ICore core) : base(core) {}

  /// <summary>
  /// Initializes the components resources.
  /// </summary>
  public override void Initialize() {
    BuildText();
    BuildHyper();
    BuildCube();
    BuildCamera();
  }

  /// <summary>
  /// Builds the camera.
  /// </summary>
  private void BuildCamera() {
    
    introCam = CameraFactory.CreateCamera();
    introCam.SetViewIsometric(12, 100, 1);
    
    introCam.SetCustomAspectRatio(2.25f);
    
  }

  /// <summary>
  /// Builds the text.
  /// </summary>
  private void BuildText() {
    
    text = Scene.CreateMeshBuilder();

    // "Super" is only added when a Wiimote is detected; "Agameby" is always added.
    if (ViewState.WiimoteDetected)
      text.AddWall(TextureFactory.LoadTexture("Super.dds"), -3, 9, 3.75f, 9, 0.9f, -3.45f);
    
    text.AddWall(TextureFactory.LoadTexture("Agameby.dds"), -3, 9, 0, 9, 1.1f, -7.45f);
    
    text.SetLightingMode(CONST_TV_LIGHTINGMODE.TV_LIGHTING_MANAGED);
    text.SetBlendingMode(CONST_TV_BLENDINGMODE.TV_BLEND_ALPHA);
    text.SetAlphaTest(false);
    text.SetOverlay(true);

  }

  /// <summary>
  /// Builds the actual Hyper letter.
  /// </summary>
  private void BuildHyper() {

    // Each mask cell becomes a box 1.05 × 0.75 × 5 in size. Boxes start at z = −1 and are placed
    // at cell × size + offset.
    var offset = new TV_3DVECTOR(0,         0,          -1);
    var size   = new TV_3DVECTOR(1.05f,     0.75f,      5);

    // Mesh cleanup
    var voidCells = new List<TV_3DVECTOR>();

    // H
    var mask = new List<TV_3DVECTOR> { new TV_3DVECTOR(1, 2,    0), 
                                       new TV_3DVECTOR(1, 0,    0), 
                                       new TV_3DVECTOR(0, -1,   0), 
                                       new TV_3DVECTOR(2, -1,   0) };
    
    // The same cell positions are kept so the boxes can be added again below with the opposite
    // final flag.
    voidCells.AddRange(mask.Select(x => x.ComponentWiseProduct(size) + offset));

    hyper = Scene.CreateMeshBuilder();
    
    foreach (var cell in mask) {
      hyper.AddBox(cell.ComponentWiseProduct(size) + offset,
                   cell.ComponentWiseProduct(size) + size + offset, false);
    }

    // Y
    offset += size.ComponentWiseProduct(Vector3.UnitX) * (10 / 3f);

    mask = new List<TV_3DVECTOR> { new TV_3DVECTOR(1, 2,    0), 
                                   new TV_3DVECTOR(0, 0,    0), 
                                   new TV_3DVECTOR(1, 0,    0), 
                                   new TV_3DVECTOR(2, -1,   0) };

    voidCells.AddRange(mask.Select(x => x.ComponentWiseProduct(size) + offset));

    foreach (var cell in mask) {
      hyper.AddBox(cell.ComponentWiseProduct(size) + offset,
                   cell.ComponentWiseProduct(size) + size + offset, false);
    }

        
    // P
    offset += size.ComponentWiseProduct(Vector3.UnitX) * (10 / 3f);

    mask = new List<TV_3DVECTOR> { new TV_3DVECTOR(1, 0,    0), 
                                   new TV_3DVECTOR(2, 0,    0), 
                                   new TV_3DVECTOR(0, -1,   0) };

    voidCells.AddRange(mask.Select(x => x.ComponentWiseProduct(size) + offset));

    foreach (var cell in mask) {
      hyper.AddBox(cell.ComponentWiseProduct(size) + offset,
                   cell.ComponentWiseProduct(size) + size + offset, false);
    }


    // E
    offset += size.ComponentWiseProduct(Vector3.UnitX) * (10 / 3f);

    mask = new List<TV_3DVECTOR> { new TV_3DVECTOR(1, 2,    0), 
                                   new TV_3DVECTOR(2, 2,    0), 
                                   new TV_3DVECTOR(2, 1,    0), 
                                   new TV_3DVECTOR(0, -1,   0), 
                                   new TV_3DVECTOR(1, -1,   0), 
                                   new TV_3DVECTOR(2, -1,   0) };

    voidCells.AddRange(mask.Select(x => x.ComponentWiseProduct(size) + offset));

    foreach (var cell in mask) {
      hyper.AddBox(cell.ComponentWiseProduct(size) + offset,
                   cell.ComponentWiseProduct(size) + size + offset, false);
    }
        
    // R
    offset += size.ComponentWiseProduct(Vector3.UnitX) * (10 / 3f);

    mask = new List<TV_3DVECTOR> { new TV_3DVECTOR(2, 2,    0), 
                                   new TV_3DVECTOR(1, 1,    0), 
                                   new TV_3DVECTOR(2, 1,    0),
                                   new TV_3DVECTOR(1, 0,    0), 
                                   new TV_3DVECTOR(2, 0,    0), 
                                   new TV_3DVECTOR(0, -1,   0) };

    voidCells.AddRange(mask.Select(x => x.ComponentWiseProduct(size) + offset));

    foreach (var cell in mask) {
      hyper.AddBox(cell.ComponentWiseProduct(size) + offset,
                   cell.ComponentWiseProduct(size) + size + offset, false);
    }

    // After R, only three cells (3.15) are added, not 3.5. This leaves offset.x at 4 · 3.5 + 3.15
    // = 17.15, the right end used by the border wall.
    offset += size.ComponentWiseProduct(Vector3.UnitX) * (9 / 3f);

    // HyperVoid
    for (var i = 1; i < 5; ++i) {
      // Gap walls for i = 1..4 start at x = 3.15, 6.65, 10.15 and 13.65, the left edge of each
      // 0.35 gap. They are 3 · 0.75 = 2.25 high.
      hyper.AddWall(0, (i - 1) * (size.x * (10 / 3f)) + size.x * 3,
                      -1,
                      (i - 1) * (size.x * (10 / 3f)) + size.x * 3, -1 + size.z,
                      3 * size.y, 0, 0, 0, false);
    }

    // HyperMat
    var hyperMat = MaterialFactory.CreateMaterial();
    MaterialFactory.SetAmbient(hyperMat, 0, 0, 0, 1);
    MaterialFactory.SetDiffuse(hyperMat, 0.65f, 0.65f, 0.65f, 1);
    MaterialFactory.SetSpecular(hyperMat, 0, 0, 0, 1);
    MaterialFactory.SetEmissive(hyperMat, 0, 0, 0, 1);
    
    // This material goes to group 0. The ground's group, returned by AddWall below, gets the
    // emissive material later.
    hyper.SetMaterial(hyperMat, 0);

    // HyperGround
    var hyperGround = hyper.AddWall(0, -100,    -1,      0,       -1,      200, 
                                       -100,    0,       0,       true);
    
    // Border
    hyper.AddWall(0, -100,        - 1, 100, -1, 100, 3 * size.y,   0, 0, false);
    hyper.AddWall(0, -100,        - 1, 100, -1, 100,  -100,        0, 0, false);
    hyper.AddWall(0, offset.x,    - 1, 100, -1, 3 * size.y,    0,  0, 0, false);

    // HyperVoidDown
    for (var i = 1; i < 5; ++i) {
      // For i = 1 this spans x 3.15 to 3.5, covering exactly one gap between letters.
      hyper.AddWall(0, (i - 1) * (size.x * (10 / 3f)) + size.x * 3,
                      -1,
                      i * size.x * (10 / 3f), -1,
                      3 * size.y, 0, 0, 0, false);
    }

    // HyperVoidUp
    foreach (var v in voidCells) 
        hyper.AddBox(v, v + size, true);

    // HyperMat
    hyperMat = MaterialFactory.CreateMaterial();
    MaterialFactory.SetAmbient(hyperMat, 0, 0, 0, 1);
    MaterialFactory.SetDiffuse(hyperMat, 0, 0, 0, 1);
    MaterialFactory.SetSpecular(hyperMat, 0, 0, 0, 1);
    MaterialFactory.SetEmissive(hyperMat, .4f, .4f, .4f, 1);
    
    hyper.SetMaterial(hyperMat, hyperGround);

    // Normals must be computed after all boxes and walls are added.
    hyper.ComputeNormals();
    hyper.SetCullMode(CONST_TV_CULLING.TV_BACK_CULL);
    hyper.SetLightingMode(CONST_TV_LIGHTINGMODE.TV_LIGHTING_MANAGED);
    hyper.SetPosition(-8, -1, 5);

  }

  /// <summary>
  /// Builds the actual Cube letter.
  /// </summary>
  private void BuildCube() {
    
    var mat = MaterialFactory.CreateMaterial();
    MaterialFactory.SetAmbient(mat, 0, 0, 0, 1);
    MaterialFactory.SetDiffuse(mat, 0.65f, 0.65f, 0.65f, 1);
    MaterialFactory.SetSpecular(mat, 0, 0, 0, 1);
    MaterialFactory.SetEmissive(mat, 0, 0, 0, 1);

    // C
    cube.Add(new Letter(Scene.CreateMeshBuilder(), mat, new List<TV_3DVECTOR> {
        new TV_3DVECTOR(0, 2, 0), new TV_3DVECTOR(1, 2, 0), new TV_3DVECTOR(2, 2, 0),
        new TV_3DVECTOR(0, 1, 0),
        new TV_3DVECTOR(0, 0, 0), new TV_3DVECTOR(1, 0, 0), new TV_3DVECTOR(2, 0, 0)
    }) { Order = 0, Pitch = MathHelper.HalfPi });

    // U
    cube.Add(new Letter(Scene.CreateMeshBuilder(), mat, new List<TV_3DVECTOR> {
        new TV_3DVECTOR(0, 2, 0),                 new TV_3DVECTOR(2, 2, 0),
        new TV_3DVECTOR(2, 1, 0), new TV_3DVECTOR(0, 1, 0),
        new TV_3DVECTOR(0, 0, 0), new TV_3DVECTOR(1, 0, 0), new TV_3DVECTOR(2, 0, 0)
    }) { Order = 1, Pitch = MathHelper.HalfPi });
    
    // B
    cube.Add(new Letter(Scene.CreateMeshBuilder(), mat, new List<TV_3DVECTOR> {
        new TV_3DVECTOR(0, 2, 0),
        new TV_3DVECTOR(0, 1, 0), new TV_3DVECTOR(1, 1, 0), new TV_3DVECTOR(2, 1, 0),
        new TV_3DVECTOR(0, 0, 0), new TV_3DVECTOR(1, 0, 0), new TV_3DVECTOR(2, 0, 0)
    }) { Order = 2, Pitch = MathHelper.Pi });

    // E
    cube.Add(new Letter(Scene.CreateMeshBuilder(), mat, new List<TV_3DVECTOR> {
        new TV_3DVECTOR(0, 2, 0),
        new TV_3DVECTOR(0, 1, 0), new TV_3DVECTOR(1, 1, 0),
        new TV_3DVECTOR(0, 0, 0), new TV_3DVECTOR(1, 0, 0), new TV_3DVECTOR(2, 0, 0)
    }) { Order = 3 });

  }

  /// <summary>
  /// Updates the internal state of the component.
  /// </summary>
  /// <param name="elapsedTime">
  /// Amount of time since last update.
  /// </param>
  public override void Update(TimeSpan elapsedTime) {
    
    // Off the intro screen, the timer and the three changing pitches are reset so the intro
    // replays from the start. E's pitch is never changed, so it needs no reset.
    if (GameState.Screen != GameScreen.PressStart) {
      
      sinceStart = TimeSpan.Zero;
      cube[0].Pitch = MathHelper.HalfPi;
      cube[1].Pitch = MathHelper.HalfPi;
      cube[2].Pitch = MathHelper.Pi;

      return;
    
    }

    
    introCam.SetPosition(-13.5f, 12.5f, -10);
    introCam.SetLookAt(-3.5f, 2.5f, 0);
    

    sinceStart = sinceStart + elapsedTime;

    // Start or Drop is ignored for the first half second. A later press during the fade sets
    // sinceEnded back to zero, so the fade starts over.
    if (sinceStart.TotalSeconds > 0.5) {

      if (InputState.Start == ButtonAction.Pressed || InputState.Drop == ButtonAction.Pressed) {
        
        sinceEnded = TimeSpan.Zero;
        
        }
    }

    if (sinceEnded.HasValue) {
      
      sinceEnded = sinceEnded + elapsedTime;
      
      // After one second of fade, the game state is reinitialized and play starts. Clearing
      // sinceEnded makes this happen only once.
      if (sinceEnded.Value.TotalSeconds >= 1) {
        
        sinceEnded = null;

        ((Service)GameState).Initialize();
        GameState.Screen = GameScreen.Playing;

      }

    }


    for(int i = 0; i < 4; ++i) {
      
      // The fly-in starts at 0.5 s and lasts 3 s. At 2 s the linear progress is 0.5, before the
      // half-sine easing.
      var ratio = MathHelper.HalfSineStep(
          MathHelper.Clamp((sinceStart.TotalSeconds - 0.5) / 3.0, 0.0, 1.0));

      // Each letter travels six units: letter 0 from 5 to −1, letter 3 from 8 to 2.
      cube[i].Distance = MathHelper.Lerp(i + 5, i - 1, ratio);

      switch (i) {

        // C, U and B straighten at ratios 0.4, 0.55 and 0.7 in turn. Each update closes a fixed
        // share of the remaining pitch, not scaled by elapsedTime.
        case 0:
          if (ratio > 0.4f)
            cube[i].Pitch = MathHelper.Lerp(cube[i].Pitch, 0, 0.15f);
          break;

        case 1:
          if (ratio > 0.55f)
            cube[i].Pitch = MathHelper.Lerp(cube[i].Pitch, 0, 0.15f);
          break;

        case 2:
          if (ratio > 0.7f)
            cube[i].Pitch = MathHelper.Lerp(cube[i].Pitch, 0, 0.075f);
          break;

      }

    }

    Core.Engine.SetCamera(introCam);

  }

  /// <summary>
  /// Draws all resources maintain inside the component.
  /// </summary>
  public override void Draw() {
    
    if (!ViewState.EyeRender)
      return;

    if (GameState.Screen != GameScreen.PressStart)
      return;
    


    
    // The camera is offset to one side for the right eye and the other for the left, then moved
    // back by the same amount after rendering.
    introCam.MoveRelative(0, 0, 
        (ViewState.Eye == Eye.Right ? -1 : 1) * ViewState.EyeSeparation);

    
      hyper.Render();
      text.Render();
    
    introCam.MoveRelative(0, 0, 
        (ViewState.Eye == Eye.Right ? 1 : -1) * ViewState.EyeSeparation);
    
    
    for (int i = 0; i < 4; ++i) {

      // Each letter's eye offset grows 0.0325 per unit of distance beyond 4.5. At Distance 2,
      // delta is EyeSeparation − 0.08125.
      var delta = ViewState.EyeSeparation + (cube[i].Distance - 4.5f) * 0.0325f;
      
      introCam.MoveRelative(0, 0, 
        (ViewState.Eye == Eye.Right ? -1 : 1) * delta);
      
      cube[i].Mesh.Render();
      
      introCam.MoveRelative(0, 0, 
        (ViewState.Eye == Eye.Right ? 1 : -1) * delta);

    }
    

  }

  /// <summary>
  /// Draw elements needed to be drawn after all components have drawn
  /// themselves.
  /// </summary>
  public override void PostDraw() {

    if (GameState.Screen != GameScreen.PressStart)
      return;

    float alpha;

    // Fade-in: the overlay clears from black to transparent over the first second. Fade-out: it
    // reaches full black at 0.4 s, before the switch to play at 1 s.
    if (!sinceEnded.HasValue) {
      
      alpha = 1f 
              - (float)Math.Min(sinceStart.TotalSeconds, 1);
    
    }
    else {

      alpha = (float)Math.Min(sinceEnded.Value.TotalSeconds * 2.5, 1);
    
    }
    
    var viewport = Core.Engine.GetViewport();

    Screen2DImmediate.Draw_FilledBox(0, 0,
        viewport.GetWidth() - 1, viewport.GetHeight() - 1,
        Globals.RGBA(0, 0, 0, alpha));

  }

}

/// <summary>
/// This class represents a letter in the Intro logo.
/// </summary>
internal class Letter {

  /// <summary>
  /// Size of a single cube inside the letter.
  /// </summary>
  private static readonly TV_3DVECTOR CellSize = new TV_3DVECTOR(1.05f, 0.75f, 1);

  /// <summary>
  /// Center of the letter.
  /// </summary>
  private static readonly TV_3DVECTOR LetterCenter =
      CellSize.ComponentWiseProduct(new TV_3DVECTOR(3, 3, 1)) / 2;

  /// <summary>
  /// Mesh link to the letter.
  /// </summary>
  public readonly TVMesh Mesh;

  /// <summary>
  /// Position of the letter in the uncomposed text.
  /// </summary>
  public int Order { get; set; }

  /// <summary>
  /// Z-coordinate of the letter.
  /// </summary>
  private float distance = 0;

  /// <summary>
  /// Vertical pitch of the letter on the X axis.
  /// </summary>
  private float pitch = 0;

  /// <summary>
  /// Creates a new letter using a mesh and a list of cells indices.
  /// </summary>
  /// <param name="mesh">
  /// Mesh corresponding to the letter.
  /// </param>
  /// <param name="mat">
  /// Material assigned to the letter.
  /// </param>
  /// <param name="cells">
  /// Indices of the letter inside a 3x3 matrix.
  /// </param>
  public Letter(TVMesh mesh, int mat, IEnumerable<TV_3DVECTOR> cells) {

    Mesh = mesh;

    foreach(var cell in cells) {

        Mesh.AddBox(
          cell.ComponentWiseProduct(CellSize) - LetterCenter,
          cell.ComponentWiseProduct(CellSize) + CellSize - LetterCenter);
    
    }

    Mesh.ComputeNormals();
    Mesh.SetLightingMode(CONST_TV_LIGHTINGMODE.TV_LIGHTING_MANAGED);
    Mesh.SetMaterial(mat);

  }

  /// <summary>
  /// Z-coordinate of the letter.
  /// </summary>
  public float Distance {

    get { return distance; }
    
    set { 
      
      distance = value;
      // Slots are 3.5 apart, matching the Hyper letters. Order 0 lands at x ≈ −6.44 and y is
      // 0.125. Order must be set before Distance, because it is read here.
      Mesh.SetPosition(Order * 3.3333333f * CellSize.x - LetterCenter.x - (4 * CellSize.x + 0.6666667f), 
          LetterCenter.y - 1, distance);
    
    }

  }

  /// <summary>
  /// Vertical pitch of the letter on the X axis.
  /// </summary>
  public float Pitch {

    get { return pitch; }
    
    set {

      pitch = value;
      // The rotation is applied as soon as Pitch is set; only the X axis is rotated.
      Mesh.SetRotation(Pitch, 0, 0);

    }

  }

}

} // namespace SuperHyperCube.Components
