/*
 * Loads a named model from the content folder as a static scene node that the player can pick and
 * steal. The node carries the stealable-object ID that Player's ray pick filters on, and the
 * object name shown on the steal progress bar.
 */
using System;
using IrrlichtLime;
using IrrlichtLime.Core;
using IrrlichtLime.Video;
using IrrlichtLime.Scene;

namespace CapstoneProjectCSharp
{
    class StealableObject
    {

        protected MeshSceneNode _Node;

        protected IrrlichtDevice _Device;
        protected VideoDriver _Driver;
        protected SceneManager _SceneMgr;

        protected Map _Map;

        protected string _Name;

        public MeshSceneNode SceneNode
        {
            get { return _Node; }
        }

        public StealableObject(IrrlichtDevice device, String contentPath, Map map, String objectName)
        {

            _Map = map;
            _Name = objectName;
            _Device = device;
            _Driver = device.VideoDriver;
            _SceneMgr = device.SceneManager;

            AnimatedMesh nodeMesh = _SceneMgr.GetMesh(contentPath + objectName + ".obj");

            // Only frame 0 of the loaded mesh is used, so the node is static.
            _Node = _SceneMgr.AddMeshSceneNode(nodeMesh.GetMesh(0));
            _Node.ID = (int)ID.StealableObject;
            _Node.Name = _Name;
        }
    }


}
