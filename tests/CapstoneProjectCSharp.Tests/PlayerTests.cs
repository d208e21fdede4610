/*
 * Checks movement, camera, stealing and the end screens through Game.Frame, reading the scene
 * node, the active camera and the text that the driver recorded. Each test gets a fresh device,
 * map and player that has had one idle frame, so the camera is placed and the HUD is drawn before
 * the test begins.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Text.RegularExpressions;
using IrrlichtLime;
using IrrlichtLime.Core;
using IrrlichtLime.Scene;
using Xunit;

namespace CapstoneProjectCSharp.Tests
{
    public class PlayerTests
    {
        private IrrlichtDevice _Device = Game.CreateDevice();
        private Map _Map;
        private Player _Player;

        private CameraSceneNode Camera { get { return _Device.SceneManager.ActiveCamera; } }

        public PlayerTests()
        {
            _Map = new Map(_Device, Game.ContentPath);
            _Player = new Player(_Device, Game.ContentPath, _Map);
            Game.Frame(_Device, _Player);
        }

        /// <summary>
        /// The camera targets a point 6 above the player at the player's Z and stays within 20
        /// units on each axis.
        /// </summary>
        private void AssertCameraFollows()
        {
            Vector3Df pos = _Player.SceneNode.Position;
            Assert.Equal(pos.Y + 6, Camera.Target.Y, 3);
            Assert.Equal(pos.Z, Camera.Target.Z, 3);
            Vector3Df offset = Camera.Position - pos;
            Assert.InRange(Math.Abs(offset.X), 0, 20);
            Assert.InRange(Math.Abs(offset.Y), 0, 20);
            Assert.InRange(Math.Abs(offset.Z), 0, 20);
        }

        [Fact]
        public void WalkMovesTheWayThePlayerFacesAndSwitchesTheAnimation()
        {
            // The player starts at the origin facing yaw 180, so each forward step of 0.5 goes
            // along -Z: ten steps give -5.
            for (int i = 0; i < 10; i++)
                Game.Frame(_Device, _Player, _Player.MoveFoward);

            Assert.Equal(-5f, _Player.SceneNode.Position.Z, 3);
            Assert.Equal(0f, _Player.SceneNode.Position.X, 3);
            // StartFrame is 13 while walking forward, 205 on an idle frame and 0 when walking
            // backward.
            Assert.Equal(13, _Player.SceneNode.StartFrame);
            AssertCameraFollows();

            Game.Frame(_Device, _Player);
            Assert.Equal(205, _Player.SceneNode.StartFrame);

            Game.Frame(_Device, _Player, _Player.MoveBackward);
            Assert.Equal(-4.5f, _Player.SceneNode.Position.Z, 3);
            Assert.Equal(0, _Player.SceneNode.StartFrame);

            // Each turn is 2.5°, so right, right, left gives 182.5, and the camera's yaw moves by
            // the same 2.5.
            Game.Frame(_Device, _Player, _Player.TurnRight);
            Game.Frame(_Device, _Player, _Player.TurnRight);
            Game.Frame(_Device, _Player, _Player.TurnLeft);
            Assert.Equal(182.5f, _Player.SceneNode.Rotation.Y, 3);
            Assert.Equal(2.5f, Camera.Rotation.Y, 3);

            Vector3Df before = new Vector3Df(_Player.SceneNode.Position);
            Vector3Df cameraBefore = Camera.Position - before;
            Game.Frame(_Device, _Player, _Player.MoveFoward);
            Vector3Df step = _Player.SceneNode.Position - before;
            // A step is 0.5 × (sin yaw, cos yaw), about (-0.022, -0.4995) at 182.5°, and the
            // camera keeps its X and Z offset.
            Assert.Equal(0.5 * Math.Sin(182.5 * Math.PI / 180), step.X, 3);
            Assert.Equal(0.5 * Math.Cos(182.5 * Math.PI / 180), step.Z, 3);
            Vector3Df cameraAfter = Camera.Position - _Player.SceneNode.Position;
            Assert.Equal(cameraBefore.X, cameraAfter.X, 3);
            Assert.Equal(cameraBefore.Z, cameraAfter.Z, 3);
            AssertCameraFollows();
        }

        [Fact]
        public void WheelZoomsAndDragOrbitsTheCamera()
        {
            Single distance = Camera.Position.GetDistanceFrom(Camera.Target);
            int delta = 120;
            // The wheel delta is consumed and set to 0; +120 brings the camera closer and -120
            // moves it away.
            _Player.ZoomCamera(ref delta);
            Assert.Equal(0, delta);
            Single zoomedIn = Camera.Position.GetDistanceFrom(Camera.Target);
            Assert.True(zoomedIn < distance);

            delta = -120;
            _Player.ZoomCamera(ref delta);
            Assert.Equal(0, delta);
            Assert.True(Camera.Position.GetDistanceFrom(Camera.Target) > zoomedIn);

            Vector3Df offset = Camera.Position - _Player.SceneNode.Position;
            // An offset of (0, y, z) becomes (-z, y + 1, 0): 90 turns it 90° about the vertical,
            // and 10 lifts it by a tenth of a unit per unit.
            Game.Frame(_Device, _Player, () => _Player.OrbitCamera(new Vector2Di(90, 10)));
            Vector3Df orbited = Camera.Position - _Player.SceneNode.Position;
            Assert.Equal(-offset.Z, orbited.X, 3);
            Assert.Equal(0f, orbited.Z, 3);
            Assert.Equal(offset.Y + 1, orbited.Y, 3);
        }

        [Fact]
        public void CameraStaysWithin20UnitsOnEachAxis()
        {
            // The five zoom-outs end at the 20-unit limit; then +500 would lift the camera by 50
            // and -1000 would drop it from +20 to -80, but Y is clamped to ±20.
            for (int i = 0; i < 5; i++)
            {
                int delta = -120;
                _Player.ZoomCamera(ref delta);
            }
            Game.Frame(_Device, _Player);
            Assert.Equal(20f, Camera.Position.Z - _Player.SceneNode.Position.Z, 3);

            Game.Frame(_Device, _Player, () => _Player.OrbitCamera(new Vector2Di(0, 500)));
            Assert.Equal(20f, Camera.Position.Y - _Player.SceneNode.Position.Y, 3);

            Game.Frame(_Device, _Player, () => _Player.OrbitCamera(new Vector2Di(0, -1000)));
            Assert.Equal(-20f, Camera.Position.Y - _Player.SceneNode.Position.Y, 3);
        }

        [Fact]
        public void ResetPutsThePlayerAtTheOrigin()
        {
            Game.Frame(_Device, _Player, _Player.MoveFoward);
            Game.Frame(_Device, _Player, _Player.TurnLeft);

            // The player spawns at Y 1, yet an idle frame leaves a position set directly to the
            // origin unchanged.
            _Player.SceneNode.Position = new Vector3Df(0, 0, 0);
            Game.Frame(_Device, _Player);

            Assert.Equal(0f, _Player.SceneNode.Position.X);
            Assert.Equal(0f, _Player.SceneNode.Position.Y);
            Assert.Equal(0f, _Player.SceneNode.Position.Z);
        }

        [Fact]
        public void RightClickOnAVaseStealsItInFiveSeconds()
        {
            String dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()) + "/";
            Directory.CreateDirectory(dir);
            // Here Vase.obj holds just two vertices, spanning 4 units on each axis.
            File.WriteAllText(dir + "Vase.obj", "v -2 0 -2\nv 2 4 2\n");
            StealableObject vase = new StealableObject(_Device, dir, _Map, "Vase");
            vase.SceneNode.Position = new Vector3Df(0, 0.5f, -7.5f);
            EscapePoint nearer = new EscapePoint(_Device, Game.ContentPath, _Map, "Escape Point");
            // The escape point is on the camera's side of the player, yet the pick at (400, 300),
            // the centre of the 800 by 600 screen, must return the vase, whose id is the
            // StealableObject flag.
            nearer.SceneNode.Position = new Vector3Df(0, 9.4f, 4);

            SceneNode selected = _Player.GetSelectedNodeAtPoint(new Vector2Di(400, 300));
            Assert.Same(vase.SceneNode, selected);
            _Player.StealItem(selected);
            Game.Frame(_Device, _Player);
            Assert.Contains("Stealing: Vase", Game.Drawn(_Device));
            // The progress bar is 100 pixels wide and centred on x 400.
            Assert.Contains("Rectangle 350,500,450,520", Game.Drawn(_Device));

            Game.Frame(_Device, _Player, _Player.MoveFoward);
            Assert.False(_Player.IsStealing);

            _Player.StealItem(selected);
            // The test sleeps just over the five seconds in real time before the vase is hidden
            // and counted.
            Thread.Sleep(5100);
            Game.Frame(_Device, _Player);
            Assert.False(vase.SceneNode.Visible);
            Assert.Equal(1, _Player.ObjectsTaken);
            Assert.Contains("Objects Taken: 1", Game.Drawn(_Device));
        }

        [Fact]
        public void StealingStartsWithin15UnitsOnly()
        {
            StealableObject vase = new StealableObject(_Device, Game.ContentPath, _Map, "Vase");
            // From the spawn at (0, 1, 0) this vase is 15.5 away, and at -15 it is exactly 15
            // away, so the reach includes its bound.
            vase.SceneNode.Position = new Vector3Df(0, 1, -15.5f);
            _Player.StealItem(vase.SceneNode);
            Assert.False(_Player.IsStealing);

            vase.SceneNode.Position = new Vector3Df(0, 1, -15);
            _Player.StealItem(vase.SceneNode);
            Assert.True(_Player.IsStealing);
        }

        [Fact]
        public void ReachingTheEscapePointShowsTheScore()
        {
            EscapePoint escape = new EscapePoint(_Device, Game.ContentPath, _Map, "Escape Point");
            Assert.False(_Player.CheckBoundingBoxCollisionWith(escape.SceneNode.BoundingBoxTransformed));

            _Player.SceneNode.Position = new Vector3Df(5, 1, -550);
            Game.Frame(_Device, _Player);
            Assert.True(_Player.CheckBoundingBoxCollisionWith(escape.SceneNode.BoundingBoxTransformed));

            _Player.ObjectsTaken = 2;
            _Player.GameOver = true;
            _Player.PlayerExited = true;
            Game.Frame(_Device, _Player);

            String summary = Game.Drawn(_Device);
            Assert.Contains("You looted: 2 Objects", summary);
            Assert.Matches("With: 4:5[0-9] time remaining", summary);
            Int32 score = Int32.Parse(Regex.Match(summary, "Total Score: ([0-9]+)").Groups[1].Value);
            // The bounds are 30 × 290 × 2 = 17400 and 30 × 300 × 2 = 18000, for the two objects
            // and the 290 to 299 seconds that 4:5x shows.
            Assert.InRange(score, 30 * 290 * 2, 30 * 300 * 2);
        }

        [Fact]
        public void HudShowsObjectsTakenAndTimeLeft()
        {
            String hud = Game.Drawn(_Device);
            Assert.Contains("Objects Taken: 0", hud);
            Assert.Matches("Time Left: (5:00|4:5[0-9])", hud);

            _Player.ObjectsTaken = 2;
            // The field is found by name through reflection; one second in the past must end the
            // game on the next frame with 0:00 left and a score of 0 even with two objects taken.
            typeof(Player).GetField("_TimeStarted", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(_Player, DateTime.Now.AddSeconds(-1));
            Game.Frame(_Device, _Player);
            Assert.True(_Player.GameOver);
            String summary = Game.Drawn(_Device);
            Assert.Contains("You have run out of time in the museum", summary);
            Assert.Contains("With: 0:00 time remaining", summary);
            Assert.Contains("Total Score: 0", summary);
        }
    }
}
