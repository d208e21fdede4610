/*
 * Builds the whole scene from the shipped content as the game does, with a map, a player, five
 * guards on their routes, three vases and the escape point. It then checks where the guards start,
 * the ids and names of the nodes, and that the listed asset files exist.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using IrrlichtLime;
using IrrlichtLime.Core;
using Xunit;

namespace CapstoneProjectCSharp.Tests
{
    public class WorldTests
    {
        [Fact]
        public void WorldComesUpFromContent()
        {
            String content = Game.ContentPath;
            IrrlichtDevice device = Game.CreateDevice();

            Map map = new Map(device, content);
            Player player = new Player(device, content, map);
            List<Guard> guards = new List<Guard>();
            for (int i = 0; i < 5; i++)
            {
                guards.Add(new Guard(device, content));
                guards[i].LoadWaypathXml(content + "GaurdWaypath" + (i + 1) + ".xml");
                guards[i].SetStartWaypath();
            }
            StealableObject[] vases =
            {
                new StealableObject(device, content, map, "Vase"),
                new StealableObject(device, content, map, "Vase"),
                new StealableObject(device, content, map, "Vase")
            };
            EscapePoint escape = new EscapePoint(device, content, map, "Escape Point");

            Assert.NotNull(map.SceneNode);
            Assert.Equal(1f, player.SceneNode.Position.Y);
            for (int i = 0; i < 5; i++)
            {
                XmlDocument route = new XmlDocument();
                route.Load(content + "GaurdWaypath" + (i + 1) + ".xml");
                XmlNodeList waypoints = route.GetElementsByTagName("Waypoint");
                Assert.True(waypoints.Count >= 2);
                // ChildNodes[0] is the Position element, so each guard must start at the X and Z
                // of its route's first waypoint.
                XmlAttributeCollection first = waypoints[0].ChildNodes[0].Attributes;
                Assert.Equal(Single.Parse(first["X"].Value), guards[i].SceneNode.Position.X);
                Assert.Equal(Single.Parse(first["Z"].Value), guards[i].SceneNode.Position.Z);
            }
            foreach (StealableObject vase in vases)
            {
                Assert.Equal("Vase", vase.SceneNode.Name);
                Assert.Equal((int)ID.StealableObject, vase.SceneNode.ID);
            }
            // The escape point's id 2 is not a member of the ID enum, so the test checks it as a
            // literal.
            Assert.Equal(2, escape.SceneNode.ID);
            foreach (String file in new[] { "ninja.b3d", "nskinbl.jpg", "nskinrd.jpg", "invisible.png", "GameOverText.png",
                "irrlicht2_up.jpg", "irrlicht2_dn.jpg", "irrlicht2_lf.jpg", "irrlicht2_rt.jpg", "irrlicht2_ft.jpg", "irrlicht2_bk.jpg" })
            {
                Assert.True(File.Exists(content + file), file);
            }
        }
    }
}
