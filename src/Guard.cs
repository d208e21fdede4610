/*
 * Moves an animated ninja mesh around a looping list of waypoints, with a fixed fraction of each
 * segment covered per Update call, and carries an invisible child cube in front of it as a
 * line-of-sight box. Waypoints come from AddWaypoint, RemoveLastWaypoint or LoadWaypathXml, and
 * SaveWaypathXml writes them in the Position/Rotation layout that the loader reads back.
 * SetStartWaypath snaps the node to the first waypoint and turns following on. AddWaypoint and
 * RemoveLastWaypoint call it, but LoadWaypathXml does not, so callers must call it after loading.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using IrrlichtLime;
using IrrlichtLime.Core;
using IrrlichtLime.Video;
using IrrlichtLime.Scene;
using System.Windows.Forms;

namespace CapstoneProjectCSharp
{
    class Guard : PlayerBase
    {
        /// <summary>
        /// Stays false until SetStartWaypath finds a waypoint, and FollowWaypath does nothing while
        /// it is false.
        /// </summary>
        private Boolean _IsFollowingWaypath = false;
        /// <summary>
        /// Index of the waypoint the guard is leaving, while _WaypathInterval counts the steps
        /// already taken on the current segment, from 0 up to AnimationSpeed - 1.
        /// </summary>
        private Int32 _WaypathNode = 0;
        private Int32 _WaypathInterval = 0;
        private List<Waypoint> _Waypath;
        private SceneNode _LosNode;
        private Boolean _AllowMovement = true;

        public Boolean AllowMovement { get { return _AllowMovement; } set { _AllowMovement = value; } }
        /// <summary>
        /// The cube is a child of the guard node, so its world box moves and turns with the guard.
        /// </summary>
        public AABBox LineOfSite { get { return _LosNode.BoundingBoxTransformed; } }

        public Guard(IrrlichtDevice device, String contentPath) : base(device, contentPath)
        {
            _Waypath = new List<Waypoint>();

            AnimatedMesh guardMesh = _SceneMgr.GetMesh(contentPath + "ninja.b3d");
            _Node = _SceneMgr.AddAnimatedMeshSceneNode(guardMesh);
            _Node.SetMaterialTexture(0, _Driver.GetTexture(contentPath + "nskinrd.jpg"));
            _Node.Position = new Vector3Df(10.0f, 0.3485f, -100);
            _Node.SetFrameLoop(0, 13);
            _Node.ID = 0;


            // Create the line of sight cubes
            _LosNode = _SceneMgr.AddCubeSceneNode(5, _Node, 0);
            // The cube is 5 units wide and scaled 10 times along Z, so it is 50 long. Centred 22
            // units ahead, it spans roughly -3 to 47 on the guard's local Z axis.
            _LosNode.Position = new Vector3Df(0.0f, 5.0f, 22.0f);
            _LosNode.Scale = new Vector3Df(1.0f, 1.0f, 10.0f);
            _LosNode.SetMaterialTexture(0, _Driver.GetTexture(contentPath + "invisible.png"));
            _LosNode.GetMaterial(0).Type = MaterialType.TransparentAlphaChannel;
        }

        public override void Update()
        {
            FollowWaypath();
        }

        public void SetStartWaypath()
        {
            // With an empty list nothing changes, so RemoveLastWaypoint's earlier reset leaves the
            // guard stopped.
            if (_Waypath != null && _Waypath.Count > 0)
            {
                _Node.Rotation = _Waypath[0].Rotation;
                _Node.Position = _Waypath[0].Position;

                _IsFollowingWaypath = true;
                _WaypathNode = 0;
                _WaypathInterval = 0;

                // Refreshes the world transforms now, so LineOfSite reports the new place before
                // the next render.
                _Node.UpdateAbsolutePosition();
                _LosNode.UpdateAbsolutePosition();
            }
        }

        public void FollowWaypath()
        {
            if (_IsFollowingWaypath && _AllowMovement)
            {
                // Wraps after the last waypoint so the path loops. With a single waypoint, the
                // next waypoint is the current one and the step is zero.
                Int32 nextWaypath = (_WaypathNode + 1) % _Waypath.Count;
                Vector3Df posIncrement = _Waypath[_WaypathNode].Position - _Waypath[nextWaypath].Position;
                // Inverting (current - next)/speed gives (next - current)/speed. With z going from
                // 0 to 48 at speed 24, each call adds 2.
                posIncrement = (posIncrement / _AnimationSpeed).Invert();

                Single rotIncrement = _Waypath[_WaypathNode].Rotation.Y - _Waypath[nextWaypath].Rotation.Y;
                // Wrapping into -180..180 makes the guard turn the short way. From Y 350 to 10 the
                // difference is 340, which becomes -20, so each step adds 20/24.
                if (rotIncrement > 180) rotIncrement -= 360;
                if (rotIncrement < -180) rotIncrement += 360;
                rotIncrement = -(rotIncrement / _AnimationSpeed);

                Single newRotY = _Node.Rotation.Y + rotIncrement;
                if (newRotY > 360) newRotY -= 360;

                Int32 oldWaypathInterval = _WaypathInterval;
                // The cast truncates any fractional speed, so with 24.0 the counter runs 0..23.
                _WaypathInterval = (_WaypathInterval + 1) % (Int32)_AnimationSpeed;

                _Node.Rotation = new Vector3Df(_Node.Rotation.X, newRotY, _Node.Rotation.Z);
                _Node.Position = new Vector3Df(_Node.Position.X + posIncrement.X, _Node.Position.Y + posIncrement.Y, _Node.Position.Z + posIncrement.Z);

                // Advances only when the counter has just wrapped to 0, that is, after a full
                // segment of steps.
                if (oldWaypathInterval != 0 && _WaypathInterval == 0) _WaypathNode = nextWaypath;
            }
        }

        /// <summary>
        /// Each added waypoint restarts the guard at the first waypoint.
        /// </summary>
        public void AddWaypoint(Vector3Df pos, Vector3Df rot)
        {
            _Waypath.Add(new Waypoint(pos, rot));
            SetStartWaypath();
        }

        public void RemoveLastWaypoint()
        {
            if (_Waypath.Count > 0)
            {
                _Waypath.RemoveAt(_Waypath.Count - 1);
                _IsFollowingWaypath = false;
                SetStartWaypath();
            }
        }

        /// <summary>
        /// Appends to the current list without clearing it. Attributes are read by position, so
        /// each Position and Rotation element must list X, Y and Z in that order, as SaveWaypathXml
        /// writes them.
        /// </summary>
        public void LoadWaypathXml(String xmlFilePath)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, external resources the file refers to are not fetched while
            // loading.
            doc.XmlResolver = null;
            doc.Load(xmlFilePath);
            XmlNodeList waypathNodes = doc.GetElementsByTagName("Waypoint");

            foreach (XmlNode waypathNode in waypathNodes)
            {
                try
                {
                    // Waypoint elements with fewer than two child nodes are skipped quietly.
                    if (waypathNode.ChildNodes.Count >= 2)
                    {
                        XmlNode waypointPosNode = waypathNode.ChildNodes[0];
                        XmlNode waypointRotNode = waypathNode.ChildNodes[1];

                        Single posX = Single.Parse(waypointPosNode.Attributes[0].Value);
                        Single posY = Single.Parse(waypointPosNode.Attributes[1].Value);
                        Single posZ = Single.Parse(waypointPosNode.Attributes[2].Value);
                        Vector3Df position = new Vector3Df(posX, posY, posZ);

                        Single rotX = Single.Parse(waypointRotNode.Attributes[0].Value);
                        Single rotY = Single.Parse(waypointRotNode.Attributes[1].Value);
                        Single rotZ = Single.Parse(waypointRotNode.Attributes[2].Value);
                        Vector3Df rotation = new Vector3Df(rotX, rotY, rotZ);

                        Waypoint waypoint = new Waypoint(position, rotation);
                        _Waypath.Add(waypoint);
                    }
                }
                catch 
                { 
                    Console.WriteLine("Failed to load waypath xml data!"); 
                    // The first waypoint that fails to parse stops the load, and the waypoints
                    // already added stay in the list.
                    break;
                }
            }
        }

        public void SaveWaypathXml(String xmlFilePath)
        {
            using (XmlWriter writer = XmlWriter.Create(xmlFilePath))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("Waypath");
                foreach( Waypoint waypoint in _Waypath )
                {
                    writer.WriteStartElement("Waypoint");

                    writer.WriteStartElement("Position");
                    writer.WriteAttributeString("X", waypoint.Position.X.ToString());
                    writer.WriteAttributeString("Y", waypoint.Position.Y.ToString());
                    writer.WriteAttributeString("Z", waypoint.Position.Z.ToString());
                    writer.WriteEndElement();

                    writer.WriteStartElement("Rotation");
                    writer.WriteAttributeString("X", waypoint.Rotation.X.ToString());
                    writer.WriteAttributeString("Y", waypoint.Rotation.Y.ToString());
                    writer.WriteAttributeString("Z", waypoint.Rotation.Z.ToString());
                    writer.WriteEndElement();

                    writer.WriteEndElement();
                }
                writer.WriteEndDocument();
                writer.Close();
            }
        }
    }
}
