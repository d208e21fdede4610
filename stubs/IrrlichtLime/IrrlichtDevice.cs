// Stand-in for the IrrlichtLime engine: a device that opens no window and runs until Close.
using System;
using System.Diagnostics;
using IrrlichtLime.Video;
using IrrlichtLime.Scene;
using IrrlichtLime.GUI;

namespace IrrlichtLime
{
    public class ReferenceCounted
    {
        /// <summary>
        /// Irrlicht frees the object when its count reaches zero; this stub does nothing.
        /// </summary>
        public void Drop()
        {
        }
    }

    public class IrrlichtCreationParameters
    {
        public DriverType DriverType { get; set; }
        public Boolean VSync { get; set; }
        public IntPtr WindowID { get; set; }
        public Boolean Fullscreen { get; set; }
    }

    public class Timer
    {
        private Stopwatch _Watch = new Stopwatch();

        /// <summary>
        /// Irrlicht gives system time in milliseconds; this gives the time since Start, and 0
        /// before it.
        /// </summary>
        public UInt32 RealTime { get { return (UInt32)_Watch.ElapsedMilliseconds; } }

        public void Start()
        {
            _Watch.Start();
        }

        public void Stop()
        {
            _Watch.Stop();
        }
    }

    public class IrrlichtDevice : ReferenceCounted
    {
        private Boolean _Running = true;

        public VideoDriver VideoDriver { get; }
        public SceneManager SceneManager { get; }
        public GUIEnvironment GUIEnvironment { get; }
        public Timer Timer { get; } = new Timer();

        private IrrlichtDevice()
        {
            VideoDriver = new VideoDriver();
            SceneManager = new SceneManager(VideoDriver);
            GUIEnvironment = new GUIEnvironment(VideoDriver);
        }

        public static IrrlichtDevice CreateDevice(IrrlichtCreationParameters parameters)
        {
            return new IrrlichtDevice();
        }

        public Boolean Run()
        {
            return _Running;
        }

        public void Close()
        {
            _Running = false;
        }
    }
}
