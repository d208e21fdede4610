/*
 * Drives guards directly with counted Update calls, on routes written as XML into a per-test temp
 * folder or built with AddWaypoint. The counts show that each leg takes 24 updates whatever its
 * length, that the guard turns the short way as it goes, and that the route loops back to its
 * first waypoint.
 */
using System;
using System.IO;
using IrrlichtLime;
using IrrlichtLime.Core;
using Xunit;

namespace CapstoneProjectCSharp.Tests
{
    public class GuardTests
    {
        private IrrlichtDevice _Device = Game.CreateDevice();
        /// <summary>
        /// xUnit makes a new instance for each test, so each test writes into its own folder; the
        /// trailing slash lets file names be appended directly.
        /// </summary>
        private String _Dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()) + "/";

        public GuardTests()
        {
            Directory.CreateDirectory(_Dir);
        }

        private static String Waypoint(String x, String rotY)
        {
            return "<Waypoint><Position X=\"" + x + "\" Y=\"0\" Z=\"0\"/><Rotation X=\"0\" Y=\"" + rotY + "\" Z=\"0\"/></Waypoint>";
        }

        private static void Walk(Guard guard, int updates)
        {
            for (int i = 0; i < updates; i++)
                guard.Update();
        }

        private static void AssertAt(Guard guard, Single x, Single z, Single rotY)
        {
            Assert.Equal(x, guard.SceneNode.Position.X, 2);
            Assert.Equal(z, guard.SceneNode.Position.Z, 2);
            Assert.Equal(rotY, guard.SceneNode.Rotation.Y, 2);
        }

        [Fact]
        public void GuardPatrolsItsRouteAndLoops()
        {
            File.WriteAllText(_Dir + "route.xml", "<Waypath>" + Waypoint("0", "90") + Waypoint("24", "270") + Waypoint("12", "270") + "</Waypath>");
            Guard guard = new Guard(_Device, Game.ContentPath);
            guard.LoadWaypathXml(_Dir + "route.xml");
            guard.SetStartWaypath();
            AssertAt(guard, 0, 0, 90);

            Walk(guard, 24);
            AssertAt(guard, 24, 0, 270);
            // This leg, from 24 back to 12, is half as long as the first, yet it also takes 24
            // updates, so a leg has a fixed number of updates rather than a fixed speed.
            Walk(guard, 24);
            AssertAt(guard, 12, 0, 270);
            // After the last waypoint the guard returns to the first and takes its 90° yaw again.
            Walk(guard, 24);
            AssertAt(guard, 0, 0, 90);

            Walk(guard, 5);
            Vector3Df stopped = new Vector3Df(guard.SceneNode.Position);
            guard.AllowMovement = false;
            Walk(guard, 24);
            Assert.Equal(stopped.X, guard.SceneNode.Position.X);

            // Halfway along a leg from yaw 0 to yaw 270 the guard faces -45: it turns toward -90,
            // not up through 135.
            Guard turning = new Guard(_Device, Game.ContentPath);
            turning.AddWaypoint(new Vector3Df(0, 0, 0), new Vector3Df(0, 0, 0));
            turning.AddWaypoint(new Vector3Df(24, 0, 0), new Vector3Df(0, 270, 0));
            Walk(turning, 12);
            AssertAt(turning, 12, 0, -45);
        }

        [Fact]
        public void ContentRoutesMoveTheirGuards()
        {
            // Twelve updates are half a leg, so moving more than one unit means no shipped route
            // starts with a leg shorter than two units.
            for (int i = 1; i <= 5; i++)
            {
                Guard guard = new Guard(_Device, Game.ContentPath);
                guard.LoadWaypathXml(Game.ContentPath + "GaurdWaypath" + i + ".xml");
                guard.SetStartWaypath();
                Vector3Df start = new Vector3Df(guard.SceneNode.Position);
                Walk(guard, 12);
                Assert.True(guard.SceneNode.Position.GetDistanceFrom(start) > 1, "GaurdWaypath" + i);
            }
        }

        [Fact]
        public void PlayerInLineOfSightIsSpottedAndTheScreenFades()
        {
            Map map = new Map(_Device, Game.ContentPath);
            Player player = new Player(_Device, Game.ContentPath, map);
            Guard guard = new Guard(_Device, Game.ContentPath);
            // Both waypoints are at one spot, so this guard only turns, from yaw 0 to 180 in 24
            // updates, which is 7.5° per update; the player stands 20 units from it along Z.
            guard.AddWaypoint(new Vector3Df(0, 0.3485f, -100), new Vector3Df(0, 0, 0));
            guard.AddWaypoint(new Vector3Df(0, 0.3485f, -100), new Vector3Df(0, 180, 0));
            player.SceneNode.Position = new Vector3Df(0, 5, -80);
            Game.Frame(_Device, player);

            Assert.True(player.CheckBoundingBoxCollisionWith(guard.LineOfSite));
            Walk(guard, 24);
            Assert.False(player.CheckBoundingBoxCollisionWith(guard.LineOfSite));

            guard.SetStartWaypath();
            int frames = 0;
            while (!player.GameOver)
            {
                player.ResetPlayerWalkStatus();
                player.Update();
                guard.Update();
                if (player.CheckBoundingBoxCollisionWith(guard.LineOfSite))
                {
                    guard.AllowMovement = false;
                    player.WasSpotted = true;
                }
                _Device.VideoDriver.BeginScene(false);
                player.UpdateGui();
                frames++;
                // The last value of the full-screen rectangle starts at 0 and grows by 5 each
                // frame, so at frame 52 it reaches 5 × 51 = 255 and the loop ends.
                Assert.Contains("Rectangle 0,0,800,600 0,0,0," + 5 * (frames - 1), Game.Drawn(_Device));
            }
            Assert.Equal(52, frames);
            // The guard was spotted after its first update and froze after one 7.5° step.
            Assert.Equal(7.5f, guard.SceneNode.Rotation.Y, 2);
            Assert.Contains("Image " + Game.ContentPath + "GameOverText.png", Game.Drawn(_Device));
        }

        [Fact]
        public void RoutesAreBuiltSavedAndReadAsXml()
        {
            Guard guard = new Guard(_Device, Game.ContentPath);
            guard.AddWaypoint(new Vector3Df(0, 0, 0), new Vector3Df(0, 90, 0));
            guard.AddWaypoint(new Vector3Df(24, 0, 0), new Vector3Df(0, 270, 0));
            guard.AddWaypoint(new Vector3Df(48, 0, 0), new Vector3Df(0, 270, 0));
            Walk(guard, 30);
            // Thirty updates put the guard 6 units into its second leg, yet removing a waypoint
            // sends it back to the first waypoint and its 90° yaw, and adding one leaves it there.
            guard.RemoveLastWaypoint();
            AssertAt(guard, 0, 0, 90);
            guard.AddWaypoint(new Vector3Df(12, 0, 0), new Vector3Df(0, 270, 0));
            AssertAt(guard, 0, 0, 90);
            guard.SaveWaypathXml(_Dir + "saved.xml");

            Guard reader = new Guard(_Device, Game.ContentPath);
            reader.LoadWaypathXml(_Dir + "saved.xml");
            reader.SetStartWaypath();
            AssertAt(reader, 0, 0, 90);
            Walk(reader, 24);
            AssertAt(reader, 24, 0, 270);

            Guard emptied = new Guard(_Device, Game.ContentPath);
            emptied.AddWaypoint(new Vector3Df(0, 0, 0), new Vector3Df(0, 90, 0));
            emptied.RemoveLastWaypoint();
            // An Update on a route that is now empty must not throw.
            emptied.Update();

            File.WriteAllText(_Dir + "bad.xml", "<Waypath>" + Waypoint("0", "90") + Waypoint("24", "270") + Waypoint("x", "0") + Waypoint("48", "0") + "</Waypath>");
            StringWriter output = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(output);
            Guard partial = new Guard(_Device, Game.ContentPath);
            partial.LoadWaypathXml(_Dir + "bad.xml");
            Console.SetOut(console);
            Assert.Contains("Failed to load waypath xml data!", output.ToString());
            partial.SetStartWaypath();
            Walk(partial, 48);
            // Two legs bring the guard from 0 to 24 and back to 0, so only the waypoints before
            // the one with X "x" were kept; had 48 been kept as well, it would stand at 48.
            AssertAt(partial, 0, 0, 90);
        }
    }
}
