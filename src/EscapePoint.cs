/*
 * Builds a named cube scene node that marks an escape location. The constructor takes the scene
 * manager and video driver from the device, places the cube at a fixed spot scaled five times, and
 * gives it an alpha-transparent texture while drawing its bounding box.
 */
using System;
using IrrlichtLime;
using IrrlichtLime.Core;
using IrrlichtLime.Video;
using IrrlichtLime.Scene;

namespace CapstoneProjectCSharp
{
	class EscapePoint
	{
        protected MeshSceneNode _Node;
        protected IrrlichtDevice _Device;
        protected VideoDriver _Driver;
        protected SceneManager _SceneMgr;

        protected Map _Map;
        protected String _Name;

        public MeshSceneNode SceneNode { get { return _Node; } }


        public EscapePoint(IrrlichtDevice device, String contentPath, Map map, String objectName)
        {
            _Map = map;
            _Name = objectName;
            _Device = device;
            _Driver = device.VideoDriver;
            _SceneMgr = device.SceneManager;

            _Node = _SceneMgr.AddCubeSceneNode(5, _Node, 0);
            // ID 2 sets this node apart from the map and guard nodes, which both use ID 0.
            _Node.ID = 2;
            _Node.Name = _Name;

            _Node.Position = new Vector3Df(5.0f, 10.0f, -550.0f);
            _Node.Scale = new Vector3Df(5.0f, 5.0f, 5.0f);
            _Node.SetMaterialTexture(0, _Driver.GetTexture(contentPath + "invisible.png"));
            _Node.GetMaterial(0).Type = MaterialType.TransparentAlphaChannel;
            _Node.UpdateAbsolutePosition();
            _Node.DebugDataVisible = DebugSceneType.BBox | DebugSceneType.BBoxBuffers;
        }
	}
}
