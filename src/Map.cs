/*
 * Loads the museum OBJ mesh, builds a copy of its first frame with tangents, and adds that copy to
 * the scene as an octree node with ID 0. The resulting node can be read or replaced through
 * SceneNode.
 */
using System;
using IrrlichtLime;
using IrrlichtLime.Core;
using IrrlichtLime.Video;
using IrrlichtLime.Scene;

namespace CapstoneProjectCSharp
{
    class Map
    {
        protected MeshSceneNode _Node;
        protected IrrlichtDevice _Device;
        protected VideoDriver _Driver;
        protected SceneManager _SceneMgr;

        public MeshSceneNode SceneNode { get { return _Node; } set { _Node = value; } }


        public Map(IrrlichtDevice device, String contentPath)
        {

            _Device = device;
            _Driver = device.VideoDriver;
            _SceneMgr = device.SceneManager;

            AnimatedMesh museumMesh = _SceneMgr.GetMesh(contentPath + "Museum.obj");
            Mesh octreeTangentMesh = _SceneMgr.MeshManipulator.CreateMeshWithTangents(museumMesh.GetMesh(0));

            _Node = _SceneMgr.AddOctreeSceneNode(octreeTangentMesh, null, 0);
            _Node.ID = 0;

            // Drop releases the reference that CreateMeshWithTangents returned. The scene node
            // holds its own reference, so the mesh stays alive.
            octreeTangentMesh.Drop();
        }
    }
}
