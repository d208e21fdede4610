/*
 * Hosts an Irrlicht Direct3D9 scene inside a Windows Forms control and runs the whole game loop on
 * a BackgroundWorker thread that renders into the control's window handle. The UI thread never
 * calls the engine. Resize, parent-window move and mouse-wheel events are written into one shared
 * Command object, and the render loop reads and clears it after each frame. The loop first builds
 * the level (map, player, five guards, three vases, an escape point and a sky box). Each frame it
 * polls input while the parent WPF window is in front, updates the player and guards, draws, and
 * handles pending commands. Shutdown cancels the worker and pumps messages until the loop has
 * dropped the device and exited the application.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Threading;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using IrrlichtLime;
using IrrlichtLime.Core;
using IrrlichtLime.Video;
using IrrlichtLime.Scene;
using IrrlichtLime.GUI;
using System.Collections.Generic;
using L08.WPFWindow;

namespace CapstoneProjectCSharp
{
    public class WinFormsUserControl : UserControl
    {
        //content path for the assets
        private const string contentPath = "../Content/";

        /// <summary>
        /// Used each frame to compare the foreground window with the parent WPF window's handle, so
        /// keys and mouse only steer the player while that window is active.
        /// </summary>
        [DllImport("user32.dll")]
        static extern IntPtr GetForegroundWindow();

        //command class that is used to pass commands from the main thread
        //to the background thread
        private class Command
        {
            public enum Kind
            {
                None, //no command in queue
                Resized,
                Moved
            };

            public void SetCommand(Kind type, object value)
            {
                Type = type;
                Value = value;
            }

            public void Clear()
            {
                Type = Kind.None;
                Value = null;
            }

            public Kind Type = Kind.None;
            public object Value = null;

            //the mouse wheel delta, passed to the background thread
            public int MouseWheelDelta = 0;
        }

        private MainWindow _ParentWindow;
        public MainWindow ParentWindow
        {
            get
            {
                return _ParentWindow;
            }
            // Records the control's current size and the WPF window's top-left corner, subscribes
            // to its LocationChanged event, and fetches its native HWND through
            // WindowInteropHelper for the foreground check in the render loop. Until this is set,
            // _WindowHandle stays IntPtr.Zero.
            set
            {
                _ParentWindow = value;
                _WindowSize = new Dimension2Di(this.Width, this.Height);
                if (_ParentWindow != null)
                {
                    _WindowPosition = new Vector2Di((int)_ParentWindow.Left, (int)_ParentWindow.Top);
                    _ParentWindow.LocationChanged += new EventHandler(OnMoved);
                    this._WindowHandle = new WindowInteropHelper(System.Windows.Window.GetWindow(_ParentWindow)).Handle;
                }
            }
        }
        private IntPtr _WindowHandle = IntPtr.Zero;

        private Command backgroundCommand;  //our communication channel
        private BackgroundWorker backgroundWorker;  //our background thread

        //variables
        private IrrlichtDevice device = null;


        private VideoDriver driver;
        private SceneManager smgr;
        private GUIEnvironment gui;

        private Player _Player;
        private Dimension2Di _WindowSize = new Dimension2Di(0, 0);
        private Vector2Di _WindowPosition = new Vector2Di(0, 0);
        private LightSceneNode light;

        private IContainer components = null;

        /// <summary>
        /// Reading this.Handle forces creation of the control's native window; that handle travels
        /// to the worker as e.Argument and becomes the Irrlicht WindowID, so the engine draws into
        /// this control.
        /// </summary>
        public WinFormsUserControl()
        {
            InitializeComponent();

            this.MouseWheel += new MouseEventHandler(OnMouseWheel);

            //create the command queue
            this.backgroundCommand = new Command();

            //create the background thread and hook up its "main" method
            this.backgroundWorker = new BackgroundWorker();
            // Needed so Shutdown's CancelAsync is allowed and the loop can see
            // CancellationPending.
            this.backgroundWorker.WorkerSupportsCancellation = true;
            this.backgroundWorker.DoWork += new DoWorkEventHandler(this.backgroundWorker_DoWork);

            //start the background thread
            this.backgroundWorker.RunWorkerAsync(this.Handle);

            // Pass resizes on to the background thread
            IsNotifyResizes = true;

            // Take the focus
            this.Select();
            this.Focus();
        }

        /// <summary>
        /// True from RunWorkerAsync until backgroundWorker_DoWork returns, including the setup
        /// phase before the first frame.
        /// </summary>
        public bool IsRendering
        {
            get { return this.backgroundWorker.IsBusy; }
        }

        bool isNotifyResizes;
        public bool IsNotifyResizes { get => isNotifyResizes; set => isNotifyResizes = value; }

        /// <summary>
        /// Asks the render loop to stop, then blocks while still processing window messages with
        /// Application.DoEvents, so the UI thread stays responsive until the worker finishes. The
        /// loop only notices the request after drawing a frame.
        /// </summary>
        public void Shutdown()
        {
            if (this.backgroundWorker.IsBusy)
            {
                //send a "Close" command
                this.backgroundWorker.CancelAsync();
            }

            //wait until the background thread is done
            while (this.backgroundWorker.IsBusy)
                Application.DoEvents();
        }

        /// <summary>
        /// Runs on the UI thread and only stores the new size; the render thread later calls
        /// ResizeNotify with it. A size with zero area, such as 0x0 when minimised, is not sent.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);            

            //are resizes to be passed on?
            if (!IsNotifyResizes)
                return;
            
            //send a "OnResize" command
            lock (this.backgroundCommand)
            {
                Dimension2Di newWindowSize = new Dimension2Di(this.Width, this.Height);
                if (newWindowSize.Area > 0)
                    this.backgroundCommand.SetCommand(Command.Kind.Resized, newWindowSize);
            }
        }

        /// <summary>
        /// Stores the parent window's new top-left corner, truncated to whole pixels, as a Moved
        /// command for the render thread.
        /// </summary>
        private void OnMoved(object sender, EventArgs e)
        {
            if (_ParentWindow != null)
            {
                Vector2Di newPosition = new Vector2Di((int)_ParentWindow.Left, (int)_ParentWindow.Top);
                backgroundCommand.SetCommand(Command.Kind.Moved, newPosition);
            }
        }
        /// <summary>
        /// Only the latest delta is kept; the render loop applies it when it is non-zero.
        /// </summary>
        private void OnMouseWheel(object sender, MouseEventArgs e)
        {
            backgroundCommand.MouseWheelDelta = e.Delta;
        }

        private delegate Vector2Di MousePointToClient(System.Drawing.Point pnt);
        /// <summary>
        /// Called from the render thread, so it marshals itself onto the UI thread with Invoke
        /// before touching the control. The argument is replaced by the live Cursor.Position, which
        /// is converted to client coordinates and then offset by the control's Location. For
        /// example, a client point (40,30) with Location (10,20) gives (50,50).
        /// </summary>
        private Vector2Di GetPointFromClient(System.Drawing.Point pnt)
        {
            if (this.InvokeRequired)
            {
                MousePointToClient d = new MousePointToClient(this.GetPointFromClient);
                return (Vector2Di)this.Invoke(d, new object[] { pnt });
                
            }
            else
            {
                pnt = this.PointToClient(System.Windows.Forms.Cursor.Position);
                return new Vector2Di(pnt.X + this.Location.X, pnt.Y + this.Location.Y);
            }
        }

        //background thread for rendering
        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            

            IrrlichtCreationParameters parameters = new IrrlichtCreationParameters();
            parameters.DriverType = DriverType.Direct3D9;
            parameters.VSync = true;
            parameters.WindowID = (IntPtr)e.Argument;
            parameters.Fullscreen = true;
            device = IrrlichtDevice.CreateDevice(parameters);
            if (device == null)
                return; // could not create selected driver.
            
            driver = device.VideoDriver;
            smgr = device.SceneManager;
            gui = device.GUIEnvironment;

            // Black linear fog that starts at distance 250 and reaches full density at 1000.
            driver.Fog = new Fog(new Color(0, 0, 0, 0), FogType.Linear, 250.0f, 1000.0f, 0.003f, true, false);

            light = smgr.AddLightSceneNode(null, new Vector3Df(0f, 100f, 0f), new Colorf(1f, 1f, 1f), 600.0f);
            // Right-click selection only acts on nodes whose ID is above 0, so an ID of 0 keeps
            // this light out of it.
            light.ID = 0;

            LightSceneNode light1;
            light1 = smgr.AddLightSceneNode(null, new Vector3Df(-100f, 10f, -550f), new Colorf(1f, 1f, 1f), 600.0f);
            light1.ID = 0;

            Map map = new Map(device, contentPath);

            _Player = new Player(device, contentPath, map);

            List<Guard> guards = new List<Guard>();
            guards.Add(new Guard(device, contentPath));
            guards.Add(new Guard(device, contentPath));
            guards.Add(new Guard(device, contentPath));
            guards.Add(new Guard(device, contentPath));
            guards.Add(new Guard(device, contentPath));

            // Guard i loads the waypath file numbered i+1, so the five guards use
            // GaurdWaypath1.xml to GaurdWaypath5.xml.
            for (int i = 0; i < guards.Count; i++)
            {
                guards[i].LoadWaypathXml(contentPath + "GaurdWaypath" + (i + 1) + ".xml");
                guards[i].SetStartWaypath();
            }
            

            StealableObject s1 = new StealableObject(device, contentPath, map, "Vase");
            StealableObject s2 = new StealableObject(device, contentPath, map, "Vase");
            StealableObject s3 = new StealableObject(device, contentPath, map, "Vase");
            s1.SceneNode.Position = new Vector3Df(-202.90651f, 12.46103f, -410.51205f);
            s2.SceneNode.Position = new Vector3Df(24.41107f, 12.432f, -269.34845f);
            s3.SceneNode.Position = new Vector3Df(-393.18277f, 12.46103f, -565.0548f);

            EscapePoint escape = new EscapePoint(device, contentPath, map, "Escape Point");

            smgr.AddSkyBoxSceneNode(
                contentPath + "irrlicht2_up.jpg",
                contentPath + "irrlicht2_dn.jpg",
                contentPath + "irrlicht2_lf.jpg",
                contentPath + "irrlicht2_rt.jpg",
                contentPath + "irrlicht2_ft.jpg",
                contentPath + "irrlicht2_bk.jpg");

            device.Timer.Start();
            // time is the real time read at the end of the previous pass, and lastInputTime is
            // when input was last sampled.
            uint time = device.Timer.RealTime;
            uint lastInputTime = time;
            uint elapsedTime = 0;
            uint currentFrames = 0;

            Vector2Di lastPoint = new Vector2Di(-1, -1);

            while (device.Run())
            {
                // Input.UpdateState runs only when at least 32 ms have passed since the last
                // sample; in between, only currentFrames counts up. For example, time 1000 with
                // lastInputTime 960 gives 40, so input is sampled and lastInputTime becomes 1000.
                elapsedTime = time - lastInputTime;
                if (elapsedTime >= 32)
                {
                    currentFrames = 0;
                    lastInputTime = time;
                    Input.UpdateState();
                }
                else
                {
                    currentFrames++;
                }

                time = device.Timer.RealTime;

                // Once GameOver is set, input, player and guard updates stop, but the scene keeps
                // being drawn and commands are still handled.
                if (!_Player.GameOver)
                {
                    _Player.ResetPlayerWalkStatus();

                    IntPtr window = GetForegroundWindow();

                    if (window == _WindowHandle)
                    {
                        if (Input.IsKeyDown(System.Windows.Forms.Keys.W))
                        {
                            _Player.MoveFoward();

                        }
                        if (Input.IsKeyDown(System.Windows.Forms.Keys.A))
                        {
                            _Player.TurnLeft();

                        }
                        if (Input.IsKeyDown(System.Windows.Forms.Keys.S))
                        {
                            _Player.MoveBackward();
                        }
                        if (Input.IsKeyDown(System.Windows.Forms.Keys.D))
                        {
                            _Player.TurnRight();
                        }
                        if (Input.IsKeyDown(System.Windows.Forms.Keys.R))
                        {
                            _Player.SceneNode.Position = new Vector3Df(0, 0, 0);
                            // Skips the rest of this pass, so after a reset no frame is drawn and
                            // no command or cancellation is checked until the next pass.
                            continue;
                        }
                        if (Input.IsKeyDown(System.Windows.Forms.Keys.Escape))
                        {
                            System.Windows.Forms.Application.Exit();
                            // Leaves the loop straight away; the code after the loop then stops
                            // the timer and drops the device.
                            break;
                        }

                        // Dragging with the left button orbits the camera. lastPoint is (-1,-1)
                        // whenever there is no previous in-view sample, so the first point of a
                        // drag only records a position. For example, last (100,50) and now
                        // (110,45) give a delta of (-10,5).
                        if (Input.IsKeyDown(System.Windows.Forms.Keys.LButton))
                        {
                            Vector2Di point = GetPointFromClient(System.Windows.Forms.Cursor.Position);
                            // The bounds are inclusive, so a point exactly at the viewport's width
                            // or height still counts as inside.
                            if (point.X >= 0 && point.Y >= 0 && point.X <= device.VideoDriver.ViewPort.Width && point.Y <= device.VideoDriver.ViewPort.Height)
                            {
                                if (lastPoint.X != -1 && lastPoint.Y != -1)
                                {
                                    Vector2Di mouseMovementDelta = new Vector2Di(
                                        lastPoint.X - point.X,
                                        lastPoint.Y - point.Y);

                                    _Player.OrbitCamera(mouseMovementDelta);
                                }
                                lastPoint = point;
                            }
                            else
                                lastPoint = new Vector2Di(-1, -1);
                        }
                        else
                            lastPoint = new Vector2Di(-1, -1);

                        // Uses WasKeyPressed rather than IsKeyDown, unlike the other checks.
                        if (Input.WasKeyPressed(System.Windows.Forms.Keys.RButton))
                        {
                            Console.WriteLine("Right mouse button clicked!");

                            Vector2Di point = GetPointFromClient(System.Windows.Forms.Cursor.Position);
                            if (point.X >= 0 && point.Y >= 0 && point.X <= device.VideoDriver.ViewPort.Width && point.Y <= device.VideoDriver.ViewPort.Height)
                            {
                                SceneNode selectedNode = _Player.GetSelectedNodeAtPoint(point);

                                // Only nodes with an ID above 0 can be stolen; the lights and any
                                // node with an ID of 0 or less are ignored.
                                if (selectedNode != null && selectedNode.ID > 0)
                                {
                                    Console.WriteLine("Selected Object: " + selectedNode.Name);
                                    _Player.StealItem(selectedNode);
                                }
                            }
                        }

                    }

                    _Player.Update();

                    // Touching the escape point's transformed box ends the game and marks the
                    // player as having got out.
                    if (_Player.CheckBoundingBoxCollisionWith(escape.SceneNode.BoundingBoxTransformed))
                    {
                        _Player.GameOver = true;
                        _Player.PlayerExited = true;
                    }

                    foreach (Guard g in guards)
                    {
                        g.Update();

                        // A player inside a guard's line-of-sight box freezes that guard and sets
                        // WasSpotted; this does not by itself set GameOver.
                        if (_Player.CheckBoundingBoxCollisionWith(g.LineOfSite))
                        {
                            g.AllowMovement = false;
                            _Player.WasSpotted = true;
                            Console.WriteLine("Collision!");
                        }


                    }

                    

                }

                

                             

                driver.BeginScene(false);
                smgr.DrawAll();
                gui.DrawAll();

                // Called between the scene and GUI draws and EndScene, so whatever it draws lands
                // in the same frame.
                _Player.UpdateGui();

                driver.EndScene();

                // all method calls to Irrlicht.NET have to be done from one thread
                // to do that, we are always checking for new commands from the main
                // thread

                // check for pending close command
                if (worker.CancellationPending)
                    device.Close();

                // Takes the same lock as OnResize so a size is never read while it is half
                // written. Each handled command is cleared so it is applied once.
                lock (this.backgroundCommand)
                {
                    switch (this.backgroundCommand.Type)
                    {
                        case Command.Kind.Resized:
                            this._WindowSize = this.backgroundCommand.Value as Dimension2Di;
                            this.driver.ResizeNotify(this._WindowSize);
                            backgroundCommand.Clear();
                            break;
                        case Command.Kind.Moved:
                            this._WindowPosition = this.backgroundCommand.Value as Vector2Di;
                            backgroundCommand.Clear();
                            break;
                    }

                    // Passed by ref so ZoomCamera can change the stored delta.
                    if (this.backgroundCommand.MouseWheelDelta != 0)
                        _Player.ZoomCamera(ref backgroundCommand.MouseWheelDelta);
                }
            }

            // The loop can end through Escape, a cancellation or the window closing. In every case
            // the timer is stopped and the device released on this thread before the application
            // is told to exit.
            device.Timer.Stop();
            device.Drop();

            //We need this because, we are closing the app
            System.Windows.Forms.Application.Exit();

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-style setup: font-based autoscaling measured against a 6x13 base font.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "WinFormsUserControl";
            this.ResumeLayout(false);
        }
    }
}
