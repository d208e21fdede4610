/*
 * Abstract base for characters. It holds the device, driver, scene manager and GUI handles, the
 * tunable animation, move and turn speeds, walking flags, and an animated node that each subclass
 * must assign in its constructor. Update is the per-frame hook that subclasses implement.
 * CheckBoundingBoxCollisionWith tests this node's world box against another box.
 */
using System;
using IrrlichtLime;
using IrrlichtLime.Core;
using IrrlichtLime.Video;
using IrrlichtLime.GUI;
using IrrlichtLime.Scene;
using System.Windows.Forms;

namespace CapstoneProjectCSharp
{
    public abstract class PlayerBase
    {
        public enum MovementDirections
        {
            Foward,
            Bacward
        }

        protected AnimatedMeshSceneNode _Node;
        protected IrrlichtDevice _Device;
        protected VideoDriver _Driver;
        protected SceneManager _SceneMgr;
        protected GUIEnvironment _Gui;
        protected MovementDirections _MovementDirection;

        /// <summary>
        /// Guard uses this value as the number of Update calls per waypoint segment, so 24.0 means
        /// 24 steps from one waypoint to the next.
        /// </summary>
        protected Single _AnimationSpeed = 24.0f;
        protected Single _MoveSpeed = 0.3f;
        protected Single _TurnSpeed = 2.5f;

        protected Boolean _IsWalking = true;
        protected Boolean _WasWalking = false;


        public AnimatedMeshSceneNode SceneNode { get { return _Node; } }
        public Boolean IsWalking { get { return _IsWalking; } set { _IsWalking = value; } }
        public Boolean WasWalking { get { return _WasWalking; } set { _WasWalking = value; } }
        public Single AnimationSpeed { get { return _AnimationSpeed; } set { _AnimationSpeed = value; } }
        public Single MoveSpeed { get { return _MoveSpeed; } set { _MoveSpeed = value; } }
        public Single TurnSpeed { get { return _TurnSpeed; } set { _TurnSpeed = value; } }


        public PlayerBase(IrrlichtDevice device, String contentPath)
        {
            _Device = device;
            _Gui = device.GUIEnvironment;
            _Driver = device.VideoDriver;
            _SceneMgr = device.SceneManager;
        }



        public abstract void Update();

        public Boolean CheckBoundingBoxCollisionWith(AABBox otherAABB)
        {
            // The transformed box is in world space, so it includes the node's position, rotation
            // and scale.
            AABBox selfAABB = _Node.BoundingBoxTransformed;
            // The comparisons are strict, so boxes that only touch do not count. With self X 0..10
            // and other X 10..20, 10 > 10 is false and there is no hit.
            return  selfAABB.MaxEdge.X > otherAABB.MinEdge.X &&
                    selfAABB.MinEdge.X < otherAABB.MaxEdge.X &&
                    selfAABB.MaxEdge.Y > otherAABB.MinEdge.Y &&
                    selfAABB.MinEdge.Y < otherAABB.MaxEdge.Y &&
                    selfAABB.MaxEdge.Z > otherAABB.MinEdge.Z &&
                    selfAABB.MinEdge.Z < otherAABB.MaxEdge.Z;
        }
    }
}
