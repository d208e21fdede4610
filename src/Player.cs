/*
 * Drives the player's ninja model and its following camera in an Irrlicht scene, and runs the
 * timed stealing game around them. The input methods (moves, turns, orbit, zoom) change only
 * rotations or the pending positions playerPos and cameraPos. Update then copies those onto the
 * scene nodes, clamps the camera, switches animation loops, finishes pending thefts and checks the
 * five-minute deadline. ResetPlayerWalkStatus must run before a frame's move calls, because
 * animation changes are found by comparing the walk state before and after them. UpdateGui draws
 * the steal bar, status strip, spotted fade and final summary from the same shared state, and
 * keeps drawing after Update stops at game over.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media.Imaging;
using IrrlichtLime;
using IrrlichtLime.Core;
using IrrlichtLime.Video;
using IrrlichtLime.Scene;

namespace CapstoneProjectCSharp
{
    class Player: PlayerBase
    {
        private CameraSceneNode _Camera;
        private Vector3Df playerPos;
        /// <summary>
        /// Camera offset from the player; with the player at (0,1,0) the first cameraPos is
        /// (0,16,15).
        /// </summary>
        private Vector3Df cameraFixedPos = new Vector3Df(0,15,15);
        private Vector3Df cameraPos;

        private const float playerAnimationSpeed = 24;
        /// <summary>
        /// World units per move call.
        /// </summary>
        private const float playerMoveSpeed = 0.5f;
        /// <summary>
        /// Degrees of yaw per turn call, applied to both the model and the camera.
        /// </summary>
        private const float playerTurnSpeed = 2.5f;
        /// <summary>
        /// Largest camera offset from the player that UpdatePosition allows on each axis.
        /// </summary>
        private const float maxCamZoomOut = 20;

        /// <summary>
        /// These hold only the last offset passed to OrbitCamera; each call overwrites them rather
        /// than adding to them.
        /// </summary>
        private double camRotateX = 0;
        private float camRotateY = 0;

        /// <summary>
        /// Moment the current theft completes; only read while _IsStealing is true.
        /// </summary>
        DateTime _TimeDoneStealing;
        SceneNode _StealItem;
        bool _IsStealing = false;

        int _ObjectsTaken = 0;

        bool _GameOver = false;
        bool _WasSpotted = false;

        const int MaxTime = 5; // Minutes
        /// <summary>
        /// Holds the deadline (construction time plus MaxTime minutes), so every remaining-time
        /// figure is this minus the current time.
        /// </summary>
        DateTime _TimeStarted;
        /// <summary>
        /// Remaining time frozen on the first game-over frame; stays zero when time ran out.
        /// </summary>
        TimeSpan _TimeCompleted;
        bool _OutOfTime = false;
        bool _PlayerExited = false;

        const float MaxStealRadius = 15;
        const int StealTime = 5; // Seconds

        /// <summary>
        /// Alpha of the black overlay drawn once the player is spotted, from 0 up to 255.
        /// </summary>
        int _FadeOutInterval = 0;

        string _ContentPath = "";

        public bool GameOver { get { return _GameOver; } set { _GameOver = value; } }
        public bool WasSpotted { get { return _WasSpotted; } set { _WasSpotted = value; } }

        public bool OutOfTime { get { return _OutOfTime; } set { _OutOfTime = value; } }

        public bool PlayerExited { get { return _PlayerExited; } set { _PlayerExited = value; } }

        public bool IsStealing { get { return _IsStealing; } set { _IsStealing = value; } }

        public int ObjectsTaken { get { return _ObjectsTaken; } set { _ObjectsTaken = value; } }

        public Player(IrrlichtDevice device, String contentPath, Map map) : base(device, contentPath)
        {
            AnimatedMesh playerMesh = _SceneMgr.GetMesh(contentPath + "ninja.b3d");

            _Node = _SceneMgr.AddAnimatedMeshSceneNode(playerMesh);
            _Node.SetMaterialTexture(0, _Driver.GetTexture(contentPath + "nskinbl.jpg"));
            _Node.Rotation = new Vector3Df(_Node.Rotation.X, _Node.Rotation.Y + 180, _Node.Rotation.Z);
            _Node.Position = new Vector3Df(0f, 1f, 0f);
            _Node.ID = (int)ID.Player;
            

            _Camera = _SceneMgr.AddCameraSceneNode();
            _Camera.Target = new Vector3Df(0f, 0f, 0f);
            _Camera.Position = cameraFixedPos;

            MeshSceneNode ground = map.SceneNode;
            TriangleSelector meta = null;
            SceneNodeAnimator anim;

            if (ground != null)
            {
                // Octree selector over the map mesh, with 128 as the minimum polygons per octree
                // node, stored on the ground node and used for player collision.
                meta = _SceneMgr.CreateOctreeTriangleSelector(ground.Mesh, ground, 128);
                ground.TriangleSelector = meta;

                if (meta != null)
                {
                    // Keeps the player's 1-unit ellipsoid out of the ground mesh and pulls it down
                    // with gravity (0,-10,0); it moves _Node itself, so playerPos is later
                    // resynced from _Node.Position.
                    anim = _SceneMgr.CreateCollisionResponseAnimator(meta, _Node, new Vector3Df(1,1,1), new Vector3Df(0,-10,0), new Vector3Df(0,0,0));
                    // Releases this code's reference once the animator holds the selector; the
                    // animator is released the same way after the node takes it.
                    meta.Drop();
                    _Node.AddAnimator(anim);
                    anim.Drop();

                }



            }

            // A copy, so input can change playerPos without moving the node until UpdatePosition
            // assigns it.
            playerPos = new Vector3Df(_Node.Position);
            cameraPos = playerPos + cameraFixedPos;

            _TimeStarted = DateTime.Now.AddMinutes(MaxTime);

            _ContentPath = contentPath;

        }



        /// <summary>
        /// Saves the previous walk flag for UpdateAnimation and takes the node position, which
        /// collision may have moved, as the base for this frame's moves.
        /// </summary>
        public void ResetPlayerWalkStatus()
        {
            _WasWalking = _IsWalking;
            _IsWalking = false;
            playerPos = new Vector3Df(_Node.Position);
        }

        public void MoveFoward()
        {

            // Charactor Move
            Vector3Df temp = new Vector3Df(playerPos.X, playerPos.Y, playerPos.Z + playerMoveSpeed);
            // The step is made along +Z and then rotated about the old position by the negated
            // yaw, so its direction follows the model's rotation.
            temp.RotateXZby(-_Node.Rotation.Y, playerPos);
            playerPos = temp;

            // Camera Move
            Vector3Df camTemp = new Vector3Df(cameraPos.X, cameraPos.Y, cameraPos.Z - playerMoveSpeed);
            // The camera takes the opposite step, rotated about its own position by its own yaw,
            // which the turn methods change in step with the model's.
            camTemp.RotateXZby(-_Camera.Rotation.Y, cameraPos);
            cameraPos = camTemp;

            // Any movement cancels a theft in progress, so an item is taken only if the player
            // stays put for StealTime seconds.
            _IsStealing = false;
            _IsWalking = true;
            _MovementDirection = MovementDirections.Foward;
        }

        public void MoveBackward()
        {

            // Charactor Move
            Vector3Df temp = new Vector3Df(playerPos.X, playerPos.Y, playerPos.Z - playerMoveSpeed);
            temp.RotateXZby(-_Node.Rotation.Y, playerPos);
            playerPos = temp;

            // Camera Move
            Vector3Df camTemp = new Vector3Df(cameraPos.X, cameraPos.Y, cameraPos.Z + playerMoveSpeed);
            camTemp.RotateXZby(-_Camera.Rotation.Y, cameraPos);
            cameraPos = camTemp;

            _IsStealing = false;
            _IsWalking = true;
            _MovementDirection = MovementDirections.Bacward;

        }

        /// <summary>
        /// Turning changes only rotations, not positions or the walk flag, so it neither starts a
        /// walk animation nor cancels a theft.
        /// </summary>
        public void TurnLeft()
        {
            _Node.Rotation = new Vector3Df(_Node.Rotation.X, _Node.Rotation.Y - playerTurnSpeed, _Node.Rotation.Z);
            _Camera.Rotation = new Vector3Df(_Camera.Rotation.X, _Camera.Rotation.Y - playerTurnSpeed, _Camera.Rotation.Z);
        }

        public void TurnRight()
        {
            _Node.Rotation = new Vector3Df(_Node.Rotation.X, _Node.Rotation.Y + playerTurnSpeed, _Node.Rotation.Z);
            _Camera.Rotation = new Vector3Df(_Camera.Rotation.X, _Camera.Rotation.Y + playerTurnSpeed, _Camera.Rotation.Z);
        }

        /// <summary>
        /// Each call rotates the camera about the player in the XZ plane by mouseOffset.X degrees
        /// and raises it by a tenth of mouseOffset.Y; UpdatePosition later clamps the result.
        /// </summary>
        public void OrbitCamera(Vector2Di mouseOffset)
        {
            Vector3Df temp = new Vector3Df(cameraPos);

            camRotateX = mouseOffset.X;
            camRotateY = mouseOffset.Y;

            temp.RotateXZby(camRotateX, playerPos);

            temp.Y += camRotateY * 0.1f;

            cameraPos = temp;
        }

        public void UpdatePosition()
        {
            // Aims the camera 6 units above the player's position.
            _Camera.Target = new Vector3Df(playerPos.X, playerPos.Y + 6, playerPos.Z);

            _Node.Position = playerPos;

            Vector3Df direction = cameraPos - playerPos;

            float newCamPosX = cameraPos.X;
            float newCamPosY = cameraPos.Y;
            float newCamPosZ = cameraPos.Z;

            // Each axis is clamped on its own: an offset of 25 becomes +20, one of -30 becomes
            // -20, and offsets inside (-20, 20) stay; the clamped value also becomes the new
            // cameraPos.
            if(!(direction.X < maxCamZoomOut && direction.X > -maxCamZoomOut)){

                newCamPosX = playerPos.X + (direction.X < maxCamZoomOut ? -maxCamZoomOut : maxCamZoomOut);
            }

            if (!(direction.Y < maxCamZoomOut && direction.Y > -maxCamZoomOut))
            {

                newCamPosY = playerPos.Y + (direction.Y < maxCamZoomOut ? -maxCamZoomOut : maxCamZoomOut);
            }

            if (!(direction.Z < maxCamZoomOut && direction.Z > -maxCamZoomOut))
            {

                newCamPosZ = playerPos.Z + (direction.Z < maxCamZoomOut ? -maxCamZoomOut : maxCamZoomOut);
            }


            _Camera.Position = cameraPos = new Vector3Df(newCamPosX, newCamPosY, newCamPosZ); 
        }

        public void UpdateAnimation()
        {
            // Loops switch only on the frame walking starts or stops, so a running loop is not
            // restarted every frame; forward and backward use frames 0 to 13 with opposite speed
            // signs.
            if (!_WasWalking && _IsWalking)
            {
                if (_MovementDirection == MovementDirections.Foward)
                {
                    _Node.SetFrameLoop(13, 0);
                    _Node.AnimationSpeed = playerAnimationSpeed;
                }
                else
                {
                    _Node.SetFrameLoop(0, 13);
                    _Node.AnimationSpeed = -playerAnimationSpeed;
                }
            }
            if (_WasWalking && !_IsWalking)
            {
                // Clearing _WasWalking keeps this switch to frames 205 to 249 from repeating
                // before the next walk starts.
                _Node.SetFrameLoop(205, 249);
                _WasWalking = false;
            }
        }

        public void ZoomCameraIn()
        {

            // Moves 10% of the way toward the target: a camera 20 units away ends up 18 away;
            // cameraPos is updated too so UpdatePosition keeps the change.
            Vector3Df direction = (_Camera.Target - _Camera.Position) * 0.1f;

            Console.WriteLine("Zoom In!");

            _Camera.Position = cameraPos = new Vector3Df(_Camera.Position.X + direction.X, _Camera.Position.Y + direction.Y, _Camera.Position.Z + direction.Z);

        }

        public void ZoomCameraOut()
        {

            // Moves 10% away: 20 units becomes 22, after which UpdatePosition clamps each axis to
            // 20.
            Vector3Df direction = (_Camera.Target - _Camera.Position) * 0.1f;

            Console.WriteLine("Zoom Out!");

            _Camera.Position = cameraPos = new Vector3Df(_Camera.Position.X - direction.X, _Camera.Position.Y - direction.Y, _Camera.Position.Z - direction.Z);

        }

        public void ZoomCamera(ref int mouseWheelDelta)
        {

            // Any delta not above zero, zero included, zooms out.
            if (mouseWheelDelta > 0)
            {
                ZoomCameraIn();
            }
            else
            {
                ZoomCameraOut();
            }

            // Cleared through the ref so the caller's stored wheel movement is applied only once.
            mouseWheelDelta = 0;
        }

        public SceneNode GetSelectedNodeAtPoint(Vector2Di mousePoint)
        {
            Console.WriteLine("Get point at - X:" + mousePoint.X.ToString() + " Y:" + mousePoint.Y.ToString());

            // Create line between screen point and camera.
            Line3Df ray = _SceneMgr.SceneCollisionManager.GetRayFromScreenCoordinates(mousePoint, _Camera);

            // Return the closest node along the drawn line.
            SceneNode node = _SceneMgr.SceneCollisionManager.GetSceneNodeFromRayBB(ray, (int)ID.StealableObject);

            return node;
        }

        public void StealItem(SceneNode node)
        {
            // A request while a theft is pending is ignored, so the current item and deadline
            // stay.
            if (!_IsStealing)
            {
                float dist = _Node.AbsolutePosition.GetDistanceFrom(node.AbsolutePosition);

                Console.WriteLine("Distance from Item: " + dist.ToString());

                // Compares absolute positions; an item exactly 15 units away still qualifies.
                if (dist <= MaxStealRadius)
                {

                    Console.WriteLine("Started Stealing Item: " + node.Name);

                    _TimeDoneStealing = DateTime.Now.AddSeconds(StealTime);
                    _StealItem = node;
                    _IsStealing = true;
                }

            }

        }

        public void UpdateStealStatus()
        {
            if (_IsStealing)
            {

                // Once the deadline passes the item is hidden rather than removed, and the count
                // rises by one per finished theft.
                if (DateTime.Now >= _TimeDoneStealing)
                {

                    if (_StealItem != null)
                        _StealItem.Visible = false;

                    _ObjectsTaken++;

                    _StealItem = null;

                    _IsStealing = false;

                    Console.WriteLine("Stole the object!");

                }

            }

        }

        public void UpdateGui()
        {

            int x;
            int y;

            if (!_GameOver)
            {
                // The bar shows only while the theft's deadline is still ahead.
                if (_IsStealing && DateTime.Now < _TimeDoneStealing)
                {

                    TimeSpan dt = _TimeDoneStealing.Subtract(DateTime.Now);
                    // Fill width from the elapsed share: with 2 of 5 seconds left, 100 -
                    // (2000/5000)*100 = 60 pixels.
                    double width = 100 - ((dt.TotalMilliseconds / (StealTime * 1000)) * 100);

                    x = (_Driver.ScreenSize.Width / 2) - 50;
                    y = _Driver.ScreenSize.Height - 100;

                    _Driver.Draw2DRectangle(new Recti(x, y, x + 100, y + 20), new Color(0, 0, 0, 128));
                    _Driver.Draw2DRectangle(new Recti(x, y, x + (int)width, y + 20), new Color(255, 0, 0, 128));
                    _Device.GUIEnvironment.BuiltInFont.Draw("Stealing: " + _StealItem.Name, new Vector2Di(x + 5, y + 5), new Color(255, 255, 255));
                }

                x = 20;
                y = _Driver.ScreenSize.Height - 50;

                // The strip spans the screen with a 20-pixel margin each side, 50 pixels above the
                // bottom.
                _Driver.Draw2DRectangle(new Recti(x, y, x + _Driver.ScreenSize.Width - (2 * x), y + 30), new Color(0, 0, 0, 128));
                _Device.GUIEnvironment.BuiltInFont.Draw("Objects Taken: " + _ObjectsTaken.ToString(), new Vector2Di(x + 5, y + 5), new Color(255, 255, 255));

                TimeSpan span = _TimeStarted.Subtract(DateTime.Now);

                // After the deadline the span is negative and the timer line is left out.
                if (span.TotalSeconds >= 0)
                {

                    // Whole minutes and zero-padded whole seconds: 125.7 seconds gives 2:05.
                    string time = ((int)(span.TotalSeconds / 60)).ToString() + ":" + ((int)(span.TotalSeconds % 60)).ToString().PadLeft(2, '0');

                    // Turns red in the last 60 seconds.
                    Color textColor = span.TotalSeconds <= 60 ? new Color(255, 0, 0) : new Color(255, 255, 255);

                    _Device.GUIEnvironment.BuiltInFont.Draw("Time Left: " + time, new Vector2Di(x + 5, y + 15), textColor);

                }

            }


            // The spotted fade wins over the summary panel; the overlay darkens as
            // _FadeOutInterval rises, and the image is centred assuming a 512 by 256 picture.
            if (_WasSpotted)
            {
                x = 0;
                y = 0;
                _Driver.Draw2DRectangle(new Recti(x, y, _Driver.ViewPort.Width, _Driver.ViewPort.Height), new Color(0, 0, 0, _FadeOutInterval));
                _Gui.AddImage(_Driver.GetTexture(_ContentPath + "GameOverText.png"), new Vector2Di(_Driver.ViewPort.Width / 2 - 512 / 2, _Driver.ViewPort.Height / 2 - 256 / 2));

            }
            else if(_GameOver)
            {

                x = (_Driver.ScreenSize.Width / 2) - 50;
                y = (_Driver.ScreenSize.Height / 2) - 100;

                TimeSpan span = _TimeStarted.Subtract(DateTime.Now);
                // Remaining time is taken once, on the first game-over frame; after running out it
                // stays zero.
                if (_TimeCompleted == TimeSpan.Zero && !_OutOfTime)
                    _TimeCompleted = span;

                string time = ((int)(_TimeCompleted.TotalSeconds / 60)).ToString() + ":" + ((int)(_TimeCompleted.TotalSeconds % 60)).ToString().PadLeft(2, '0');

                // Score grows with seconds left and items taken: 90 seconds left with 3 objects
                // gives 30 * 90 * 3 = 8100; running out of time gives 0.
                double score = 30 * _TimeCompleted.TotalSeconds * _ObjectsTaken;

                string final = (_OutOfTime ? "You have run out of time in the museum\r\n" : "You have successfully escaped from the museum\r\n") +
                    "You looted: " + _ObjectsTaken.ToString() + " Objects\r\n" +
                    "With: " + time + " time remaining\r\n" +
                    "Total Score: " + score.ToString("F0");

                _Driver.Draw2DRectangle(new Recti(0, 0, _Driver.ViewPort.Width, _Driver.ViewPort.Height), new Color(0, 0, 0, 200));
                _Device.GUIEnvironment.BuiltInFont.Draw(final, new Vector2Di(x-50, y + 5), new Color(255, 255, 255));

            }


        }

        public override void Update()
        {
            // After game over this stops updating position, thefts and fade, while UpdateGui keeps
            // drawing.
            if (_GameOver)
                return;

            UpdatePosition();
            UpdateAnimation();

            UpdateStealStatus();

            if (_TimeStarted.Subtract(DateTime.Now).TotalSeconds <= 0)
            {
                _OutOfTime = true;
                _GameOver = true;
            }

            if (_WasSpotted)
            {
                // Alpha rises by 5 per call, capped at 255, so from 0 it takes 51 calls before the
                // game ends.
                _FadeOutInterval = ((_FadeOutInterval + 5) > 255) ? 255 : (_FadeOutInterval + 5);

                if (_FadeOutInterval == 255)
                    _GameOver = true;
            }

        }
    }
}
