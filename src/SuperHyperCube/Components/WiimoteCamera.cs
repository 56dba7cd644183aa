/*
 * Drives the playing-screen camera from head tracking: a Wii remote sees two IR points, and their
 * spacing, midpoint and angle give head depth, position and roll. The WiimoteChanged handler turns
 * each report into ledPosition and destinationRoll, and also sets ViewState.WiimoteDetected.
 * Update reads those fields once per frame. It applies keyboard or gamepad movement, calibration
 * and tuning keys, then eases the camera position and ViewState.Roll toward the targets.
 * Initialize must run before Update, since it fetches the camera that Update moves.
 */
using System;
using System.Drawing;
using System.Linq;
using ComponentFramework.Modules;
using MTV3D65;
using SuperHyperCube.Services;
using SuperHyperCube.Structure;
using WiimoteLib;
using System.Windows.Forms;

namespace SuperHyperCube.Components
{
    /// <summary>
    /// Moves the camera according to the head position tracked by a Wii remote,
    /// with keyboard and gamepad controls as a fallback.
    /// </summary>
    [AutoLoad]
    class WiimoteCamera : Component
    {
        private readonly Wiimote wm = new Wiimote();
        /// <summary>
        /// startDist and factor set the head depth in the handler as startDist − factor /
        /// dotDistance. With the defaults, a dot spacing of 0.1 gives 2.18 − 1.8 = 0.38, and a
        /// spacing of 0.2 gives 1.28. Wider spacing, meaning a closer head, gives a smaller z. O/P
        /// and K/L tune them at run time.
        /// </summary>
        private float startDist = 2.18f;
        private float factor = 0.18f;
        private const float MovementSpeed = 5.0f;
        private const float InterpolationSpeed = 0.2f;
        private const float HeadMovementSize = 20f;
        /// <summary>
        /// This value also serves in Update as the field-of-view change rate, in degrees per
        /// second.
        /// </summary>
        private const double YCompensation = 10f;

        /// <summary>
        /// Gets or sets the view state service.
        /// </summary>
        [ServiceDependency]
        public IViewState ViewState { private get; set; }

        /// <summary>
        /// Gets or sets the piece state service.
        /// </summary>
        [ServiceDependency]
        public IPieceState PieceState { private get; set; }

        /// <summary>
        /// Gets or sets the game state service.
        /// </summary>
        [ServiceDependency]
        public IGameState GameState { private get; set; }

        /// <summary>
        /// Gets or sets the gamepad state service.
        /// </summary>
        [ServiceDependency]
        public IGamePadState GamePadState { private get; set; }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="core">A reference to the game core.</param>
        public WiimoteCamera(ComponentFramework.ICore core)
            : base(core)
        {
        }

        /// <summary>
        /// Initializes the component.
        /// </summary>
        public override void Initialize()
        {
            // Only a WiimoteException from connecting is caught here. It marks the remote as
            // absent, so Update uses the keyboard and gamepad fallback. Other exceptions
            // propagate.
            try
            {
                wm.Connect();
                wm.WiimoteChanged += wm_WiimoteChanged;
                wm.SetReportType(InputReport.IRAccel, true);
                wm.SetLEDs(true, false, false, false);
                ViewState.WiimoteDetected = true;
            }
            catch (WiimoteException)
            {
                ViewState.WiimoteDetected = false;
            }
            // The camera is fetched outside the try, so it is set up whether or not a remote
            // connected. The frustum arguments follow the same order Update uses: field of view,
            // far plane, near plane.
            camera = Core.Engine.GetCamera();
            camera.SetViewFrustum(70f, 1000f, 0.1f);
        }

        /// <summary>
        /// first marks whether accelState has been seeded from a real reading. points holds the IR
        /// dots found in the latest report, sorted left to right.
        /// </summary>
        bool first = false;
        IRSensor[] points;
        Point3F accelState;
        Point3F destinationAccel;

        private void wm_WiimoteChanged(object sender, WiimoteChangedEventArgs e)
        {
            if (GameState.Screen != GameScreen.Playing)
                return;
            var ir = e.WiimoteState.IRState;
            points = ir.IRSensors.Where(x => x.Found).OrderBy(x => x.Position.X).ToArray();
            destinationAccel = e.WiimoteState.AccelState.Values;
            if (!first)
            {
                // Seeding from the first sample keeps the slow easing below from starting at zero.
                accelState = destinationAccel;
                first = true;
            }
            // Each report moves the smoothed accelerometer only 0.2% of the way to the new
            // reading. This filters out quick motion and leaves only a slow tilt estimate.
            accelState.X = MathHelper.Lerp(accelState.X, destinationAccel.X, 0.002f);
            accelState.Y = MathHelper.Lerp(accelState.Y, destinationAccel.Y, 0.002f);
            accelState.Z = MathHelper.Lerp(accelState.Z, destinationAccel.Z, 0.002f);
            // Each report overwrites the detection flag, so losing sight of either dot turns on
            // the keyboard and gamepad fallback in Update.
            ViewState.WiimoteDetected = points.Length >= 2;
            if (ViewState.WiimoteDetected)
            {
                // With more than two dots, the two largest are kept and re-sorted by X, so
                // points[0] stays the left dot.
                if (points.Length > 2)
                    points = points.OrderByDescending(x => x.Size).Take(2).OrderBy(x => x.Position.X).ToArray();
                // X is stretched by 4/3 around the center 0.5. For example, 0.8 becomes 0.9 and
                // 0.2 becomes 0.1.
                points[0].Position.X = (points[0].Position.X - 0.5f) * 4 / 3 + 0.5f;
                points[1].Position.X = (points[1].Position.X - 0.5f) * 4 / 3 + 0.5f;
                double diffY = points[1].Position.Y - points[0].Position.Y;
                double diffX = points[1].Position.X - points[0].Position.X;

                var dist = Math.Sqrt(diffY * diffY + diffX * diffX);
                // The dot midpoint is mapped to −0.5…0.5, and X is mirrored. A midpoint X of 0.3
                // becomes 1 − 0.3 − 0.5 = 0.2.
                ledPosition.x = 1 - (points[0].Position.X + points[1].Position.X) / 2 - 0.5f;
                ledPosition.y = (points[0].Position.Y + points[1].Position.Y) / 2 - 0.5f;
                ledPosition.z = startDist - factor / (float)dist;
                // Y is corrected for the remote's smoothed tilt, scaled by dot spacing and
                // YCompensation.
                ledPosition.y -= (float)(dist * Math.Tan(-accelState.Y / MathHelper.HalfPi) * YCompensation);
                // Roll is the negated angle of the line between the dots, minus the smoothed X
                // tilt times π/2.
                destinationRoll = (float)(-Math.Atan2(diffY, diffX)) - accelState.X * MathHelper.HalfPi;

                // The calibration offsets set by the B button in Update are added last.
                ledPosition += calibrationPosition;
                destinationRoll += calibrationRoll;
            }
        }

        private TV_3DVECTOR ledPosition;
        private TV_3DVECTOR calibrationPosition;
        private float calibrationRoll;
        private float destinationRoll;

        /// <summary>
        /// Updates the component.
        /// </summary>
        /// <param name="elapsedTime">The time since the last update.</param>
        public override void Update(TimeSpan elapsedTime)
        {
            if (GameState.Screen != GameScreen.Playing)
                return;
            
            // The camera is reapplied to the engine every frame.
            Core.Engine.SetCamera(camera);
            bool updateViewFrustum = false;
            var fieldOfView = ViewState.FieldOfView;
            if (InputEngine.IsKeyPressed(CONST_TV_KEY.TV_KEY_RIGHTBRACKET))
            {
                // The brackets change the field of view by 10° per second, clamped to 15–90°.
                fieldOfView = (float)Math.Min(fieldOfView + elapsedTime.TotalSeconds * YCompensation, 90);
                updateViewFrustum = true;
            }
            if (InputEngine.IsKeyPressed(CONST_TV_KEY.TV_KEY_LEFTBRACKET))
            {
                fieldOfView = (float)Math.Max(fieldOfView - elapsedTime.TotalSeconds * YCompensation, 15);
                updateViewFrustum = true;
            }
            if (GamePadState.B.State == ButtonAction.Pressed)
            {
                // The handler adds the calibration to each raw reading. Subtracting the current
                // ledPosition therefore leaves the calibration at −raw, and the current head pose
                // reads as zero from the next report on.
                calibrationPosition = calibrationPosition - ledPosition;
                calibrationRoll = calibrationRoll - destinationRoll;
            }
            // O/P move startDist at 5 units per second within 0–15. K/L move factor at 1 per
            // second within 0–2.
            if (InputEngine.IsKeyPressed(CONST_TV_KEY.TV_KEY_O))
                startDist = (float)Math.Max(startDist - elapsedTime.TotalSeconds * 5, 0);
            if (InputEngine.IsKeyPressed(CONST_TV_KEY.TV_KEY_P))
                startDist = (float)Math.Min(startDist + elapsedTime.TotalSeconds * 5, 15);
            if (InputEngine.IsKeyPressed(CONST_TV_KEY.TV_KEY_K))
                factor = (float)Math.Max(factor - elapsedTime.TotalSeconds * 1, 0);
            if (InputEngine.IsKeyPressed(CONST_TV_KEY.TV_KEY_L))
                factor = (float)Math.Min(factor + elapsedTime.TotalSeconds * 1, 2);
            if (updateViewFrustum)
                camera.SetViewFrustum(fieldOfView, ViewState.FarPlane, ViewState.NearPlane);
            bool boost = InputEngine.IsKeyPressed(CONST_TV_KEY.TV_KEY_LEFTSHIFT);
            float moveZ = 0, moveX = 0, moveY = 0;
            // Each key assigns rather than adds, so S overrides W, D overrides A and E overrides Q
            // when both are held. Shift doubles the step.
            if (InputEngine.IsKeyPressed(CONST_TV_KEY.TV_KEY_W))
                moveZ = boost ? 2 : 1;
            if (InputEngine.IsKeyPressed(CONST_TV_KEY.TV_KEY_S))
                moveZ = boost ? -2 : -1;
            if (InputEngine.IsKeyPressed(CONST_TV_KEY.TV_KEY_A))
                moveX = boost ? -2 : -1;
            if (InputEngine.IsKeyPressed(CONST_TV_KEY.TV_KEY_D))
                moveX = boost ? 2 : 1;
            if (InputEngine.IsKeyPressed(CONST_TV_KEY.TV_KEY_Q))
                moveY = boost ? -2 : -1;
            if (InputEngine.IsKeyPressed(CONST_TV_KEY.TV_KEY_E))
                moveY = boost ? 2 : 1;
            // The gamepad adds its input only while no head is tracked.
            if (!ViewState.WiimoteDetected)
            {
                moveX += GamePadState.RightStick.Position.X * 1.5f;
                moveY += GamePadState.RightStick.Position.Y * 1.5f;
                moveZ += GamePadState.RightTrigger.IsDown() ?
                    1.5f : GamePadState.LeftTrigger.IsDown() ?
                    -1.5f : 0;
            }
            // Input 1 becomes 5 × t / 10, which is 0.5 units per second, or 1 with Shift.
            moveZ = moveZ * MovementSpeed * (float)elapsedTime.TotalSeconds / 10;
            moveX = moveX * MovementSpeed * (float)elapsedTime.TotalSeconds / 10;
            moveY = moveY * MovementSpeed * (float)elapsedTime.TotalSeconds / 10;
            // The movement is added to ledPosition. While the head is tracked, the next report
            // overwrites ledPosition, so keyboard moves last only without tracking.
            ledPosition += moveZ * Vector3.Forward + moveX * Vector3.Right + moveY * Vector3.Up;

            // Each frame closes 20% of the remaining gap. From 0 toward 10, the value goes 2, then
            // 3.6, and so on.
            ViewState.Roll = MathHelper.Lerp(ViewState.Roll, destinationRoll, InterpolationSpeed);
            // HeadMovementSize scales the ±0.5 head range to ±10 world units. Depth is measured
            // from 10 units in front of PieceState.Depth.
            cameraPosition.x = MathHelper.Lerp(cameraPosition.x, ledPosition.x * HeadMovementSize, InterpolationSpeed);
            cameraPosition.y = MathHelper.Lerp(cameraPosition.y, ledPosition.y * HeadMovementSize, InterpolationSpeed);
            cameraPosition.z = MathHelper.Lerp(cameraPosition.z, PieceState.Depth -10 + ledPosition.z * HeadMovementSize, InterpolationSpeed);
            // The camera's height never goes below −4.9.
            cameraPosition.y = Math.Max(-4.9f, cameraPosition.y);
            // When useFovForZ is set, head depth changes the field of view instead of the camera's
            // z. For example, z 0.5 gives 135°.
            if (useFovForZ)
            {
                camera.SetPosition(cameraPosition.x, cameraPosition.y, PieceState.Depth - 10);
                camera.SetViewFrustum(-ledPosition.z * 90 + 180, 1000f, 0.1f);
            }
            else
                camera.SetPosition(cameraPosition.x, cameraPosition.y, cameraPosition.z);
        }

        private readonly bool useFovForZ = false;
        private TVCamera camera;
        private TV_3DVECTOR cameraPosition;

        public override void PostDraw()
        {
            if (GameState.Screen != GameScreen.Playing)
                return;
        }
    }
}
