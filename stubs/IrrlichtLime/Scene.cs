// Stand-in for the IrrlichtLime engine: scene nodes keep their transform and boxes, and picking by ray is computed for real; there is no physics and nothing is drawn.
using System;
using System.IO;
using System.Globalization;
using System.Collections.Generic;
using IrrlichtLime.Core;
using IrrlichtLime.Video;

namespace IrrlichtLime.Scene
{
    [Flags]
    public enum DebugSceneType
    {
        Off = 0,
        BBox = 1,
        BBoxBuffers = 32
    }

    public class TriangleSelector : ReferenceCounted
    {
    }

    public class SceneNodeAnimator : ReferenceCounted
    {
    }

    public class Mesh : ReferenceCounted
    {
        public AABBox BoundingBox { get; }

        public Mesh(AABBox boundingBox)
        {
            BoundingBox = boundingBox;
        }
    }

    public class AnimatedMesh : ReferenceCounted
    {
        private Mesh _Mesh;

        public AnimatedMesh(Mesh mesh)
        {
            _Mesh = mesh;
        }

        /// <summary>
        /// Irrlicht returns the mesh for that frame; this returns the same mesh for every frame.
        /// </summary>
        public Mesh GetMesh(Int32 frame)
        {
            return _Mesh;
        }
    }

    public class MeshManipulator
    {
        /// <summary>
        /// Irrlicht copies the vertices into tangent format; this new mesh keeps only the box.
        /// </summary>
        public Mesh CreateMeshWithTangents(Mesh mesh)
        {
            return new Mesh(mesh.BoundingBox);
        }
    }

    public class SceneNode
    {
        private AABBox _Box;
        private Material _Material = new Material();
        private List<SceneNodeAnimator> _Animators = new List<SceneNodeAnimator>();

        public SceneNode Parent { get; }
        public Vector3Df Position { get; set; } = new Vector3Df(0, 0, 0);
        public Vector3Df Rotation { get; set; } = new Vector3Df(0, 0, 0);
        public Vector3Df Scale { get; set; } = new Vector3Df(1, 1, 1);
        public Int32 ID { get; set; }
        public String Name { get; set; } = "";
        public Boolean Visible { get; set; } = true;
        public DebugSceneType DebugDataVisible { get; set; }
        public TriangleSelector TriangleSelector { get; set; }

        public Vector3Df AbsolutePosition { get { return Transform(new Vector3Df(0, 0, 0)); } }

        public AABBox BoundingBoxTransformed
        {
            get
            {
                List<Vector3Df> corners = new List<Vector3Df>();
                for (Int32 corner = 0; corner < 8; corner++)
                {
                    corners.Add(Transform(new Vector3Df(
                        (corner & 1) == 0 ? _Box.MinEdge.X : _Box.MaxEdge.X,
                        (corner & 2) == 0 ? _Box.MinEdge.Y : _Box.MaxEdge.Y,
                        (corner & 4) == 0 ? _Box.MinEdge.Z : _Box.MaxEdge.Z)));
                }
                return AABBox.Around(corners);
            }
        }

        public SceneNode(SceneNode parent, Int32 id, Mesh mesh)
        {
            Parent = parent;
            ID = id;
            _Box = mesh != null ? mesh.BoundingBox : AABBox.Around(new List<Vector3Df>());
        }

        // Scale, then rotate about X, Y (local +Z turned by t faces (sin t, 0, cos t)) and Z, then move; then the parent's.
        private Vector3Df Transform(Vector3Df point)
        {
            Vector3Df p = new Vector3Df(point.X * Scale.X, point.Y * Scale.Y, point.Z * Scale.Z);
            Vector3Df yz = new Vector3Df(p.Y, 0, p.Z);
            yz.RotateXZby(Rotation.X, new Vector3Df(0, 0, 0));
            p = new Vector3Df(p.X, yz.X, yz.Z);
            p.RotateXZby(-Rotation.Y, new Vector3Df(0, 0, 0));
            Vector3Df xy = new Vector3Df(p.X, 0, p.Y);
            xy.RotateXZby(Rotation.Z, new Vector3Df(0, 0, 0));
            p = new Vector3Df(xy.X, xy.Z, p.Z) + Position;
            return Parent == null ? p : Parent.Transform(p);
        }

        /// <summary>
        /// Irrlicht caches the absolute transform here; this stub computes it on each read, so it
        /// is always current and nothing is needed.
        /// </summary>
        public void UpdateAbsolutePosition()
        {
        }

        public void SetMaterialTexture(Int32 textureLayer, Texture texture)
        {
            _Material.Textures[textureLayer] = texture;
        }

        /// <summary>
        /// Irrlicht gives the material with that index; every index gives this node's one material
        /// here.
        /// </summary>
        public Material GetMaterial(Int32 index)
        {
            return _Material;
        }

        /// <summary>
        /// Animators are only stored and never run, unlike Irrlicht, which applies them each frame.
        /// </summary>
        public void AddAnimator(SceneNodeAnimator animator)
        {
            _Animators.Add(animator);
        }
    }

    public class MeshSceneNode : SceneNode
    {
        public Mesh Mesh { get; }

        public MeshSceneNode(Mesh mesh, SceneNode parent, Int32 id) : base(parent, id, mesh)
        {
            Mesh = mesh;
        }
    }

    public class AnimatedMeshSceneNode : SceneNode
    {
        public Int32 StartFrame { get; private set; }
        public Int32 EndFrame { get; private set; }
        public Single AnimationSpeed { get; set; }

        public AnimatedMeshSceneNode(AnimatedMesh mesh) : base(null, -1, mesh?.GetMesh(0))
        {
        }

        public void SetFrameLoop(Int32 begin, Int32 end)
        {
            StartFrame = begin;
            EndFrame = end;
        }
    }

    public class CameraSceneNode : SceneNode
    {
        public const Single FieldOfView = (Single)(Math.PI / 2.5);
        public const Single FarValue = 3000;

        public Vector3Df Target { get; set; } = new Vector3Df(0, 0, 100);

        public CameraSceneNode() : base(null, -1, null)
        {
        }
    }

    public class LightSceneNode : SceneNode
    {
        public Colorf Color { get; }
        public Single Radius { get; }

        public LightSceneNode(SceneNode parent, Colorf color, Single radius) : base(parent, -1, null)
        {
            Color = color;
            Radius = radius;
        }
    }

    public class SceneCollisionManager
    {
        private VideoDriver _Driver;
        private List<SceneNode> _Nodes;

        internal SceneCollisionManager(VideoDriver driver, List<SceneNode> nodes)
        {
            _Driver = driver;
            _Nodes = nodes;
        }

        // The ray from the camera through a screen point, as far as the camera sees.
        public Line3Df GetRayFromScreenCoordinates(Vector2Di position, CameraSceneNode camera)
        {
            Vector3Df start = camera.AbsolutePosition;
            Vector3Df forward = Normalize(camera.Target - start);
            Vector3Df right = Normalize(Cross(new Vector3Df(0, 1, 0), forward));
            Vector3Df up = Cross(forward, right);
            Dimension2Di screen = _Driver.ScreenSize;
            Single tan = (Single)Math.Tan(CameraSceneNode.FieldOfView / 2);
            Single x = (2f * position.X / screen.Width - 1) * tan * screen.Width / screen.Height;
            Single y = (1 - 2f * position.Y / screen.Height) * tan;
            return new Line3Df(start, start + (forward + right * x + up * y) * CameraSceneNode.FarValue);
        }

        // The nearest visible node whose ID shares a bit with the mask and whose transformed box the ray crosses.
        public SceneNode GetSceneNodeFromRayBB(Line3Df ray, Int32 idBitMask)
        {
            SceneNode nearest = null;
            Single nearestEnter = Single.MaxValue;
            Vector3Df dir = ray.End - ray.Start;
            foreach (SceneNode node in _Nodes)
            {
                // A mask of 0 matches nothing here, whereas Irrlicht then tests every node; a node
                // under an invisible parent is still tested, which Irrlicht, walking the tree,
                // skips.
                if (!node.Visible || (node.ID & idBitMask) == 0)
                    continue;

                AABBox box = node.BoundingBoxTransformed;
                Single enter = 0;
                Single leave = 1;
                if (Clip(ray.Start.X, dir.X, box.MinEdge.X, box.MaxEdge.X, ref enter, ref leave) &&
                    Clip(ray.Start.Y, dir.Y, box.MinEdge.Y, box.MaxEdge.Y, ref enter, ref leave) &&
                    Clip(ray.Start.Z, dir.Z, box.MinEdge.Z, box.MaxEdge.Z, ref enter, ref leave) &&
                    enter < nearestEnter)
                {
                    nearest = node;
                    nearestEnter = enter;
                }
            }
            return nearest;
        }

        private static Boolean Clip(Single start, Single dir, Single min, Single max, ref Single enter, ref Single leave)
        {
            if (dir == 0)
                return start >= min && start <= max;

            Single t1 = (min - start) / dir;
            Single t2 = (max - start) / dir;
            enter = Math.Max(enter, Math.Min(t1, t2));
            leave = Math.Min(leave, Math.Max(t1, t2));
            return enter <= leave;
        }

        private static Vector3Df Cross(Vector3Df a, Vector3Df b)
        {
            return new Vector3Df(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        }

        private static Vector3Df Normalize(Vector3Df v)
        {
            return v / v.GetDistanceFrom(new Vector3Df(0, 0, 0));
        }
    }

    public class SceneManager
    {
        // The nodes with geometry, the ones a ray can pick.
        private List<SceneNode> _Nodes = new List<SceneNode>();

        public MeshManipulator MeshManipulator { get; } = new MeshManipulator();
        public SceneCollisionManager SceneCollisionManager { get; }
        public CameraSceneNode ActiveCamera { get; private set; }

        internal SceneManager(VideoDriver driver)
        {
            SceneCollisionManager = new SceneCollisionManager(driver, _Nodes);
        }

        // Null for a missing file; an .obj mesh is bounded by its "v x y z" lines, any other file gives an empty box.
        public AnimatedMesh GetMesh(String path)
        {
            if (!File.Exists(path))
                return null;

            List<Vector3Df> vertices = new List<Vector3Df>();
            if (path.EndsWith(".obj", StringComparison.OrdinalIgnoreCase))
            {
                foreach (String line in File.ReadAllLines(path))
                {
                    String[] parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length < 4 || parts[0] != "v")
                        continue;

                    vertices.Add(new Vector3Df(Single.Parse(parts[1], CultureInfo.InvariantCulture),
                        Single.Parse(parts[2], CultureInfo.InvariantCulture), Single.Parse(parts[3], CultureInfo.InvariantCulture)));
                }
            }
            return new AnimatedMesh(new Mesh(AABBox.Around(vertices)));
        }

        private T Add<T>(T node) where T : SceneNode
        {
            _Nodes.Add(node);
            return node;
        }

        public AnimatedMeshSceneNode AddAnimatedMeshSceneNode(AnimatedMesh mesh)
        {
            return Add(new AnimatedMeshSceneNode(mesh));
        }

        public MeshSceneNode AddCubeSceneNode(Single size, SceneNode parent, Int32 id)
        {
            Single half = size / 2;
            return Add(new MeshSceneNode(new Mesh(new AABBox(new Vector3Df(-half, -half, -half), new Vector3Df(half, half, half))), parent, id));
        }

        public MeshSceneNode AddMeshSceneNode(Mesh mesh)
        {
            return Add(new MeshSceneNode(mesh, null, -1));
        }

        public MeshSceneNode AddOctreeSceneNode(Mesh mesh, SceneNode parent, Int32 id)
        {
            return Add(new MeshSceneNode(mesh, parent, id));
        }

        public CameraSceneNode AddCameraSceneNode()
        {
            ActiveCamera = new CameraSceneNode();
            return ActiveCamera;
        }

        public LightSceneNode AddLightSceneNode(SceneNode parent, Vector3Df position, Colorf color, Single radius)
        {
            LightSceneNode light = new LightSceneNode(parent, color, radius);
            light.Position = position;
            return light;
        }

        public SceneNode AddSkyBoxSceneNode(String top, String bottom, String left, String right, String front, String back)
        {
            // Irrlicht adds a textured sky box to the scene; this node has no textures and is not
            // in the pick list.
            return new SceneNode(null, -1, null);
        }

        public TriangleSelector CreateOctreeTriangleSelector(Mesh mesh, SceneNode node, Int32 minimalPolysPerNode)
        {
            // Irrlicht builds an octree of the mesh's triangles; this selector holds none.
            return new TriangleSelector();
        }

        public SceneNodeAnimator CreateCollisionResponseAnimator(TriangleSelector world, SceneNode node, Vector3Df ellipsoidRadius, Vector3Df gravity, Vector3Df ellipsoidTranslation)
        {
            // Irrlicht's animator moves the node with collision and gravity; this one does
            // nothing, so nodes pass through walls and never fall.
            return new SceneNodeAnimator();
        }

        public void DrawAll()
        {
        }
    }
}
