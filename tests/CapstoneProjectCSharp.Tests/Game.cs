/*
 * Creates a device with default parameters, locates the content folder and runs the player's part
 * of one frame, after which Drawn joins what the driver recorded into lines.
 */
using System;
using System.IO;
using IrrlichtLime;

namespace CapstoneProjectCSharp.Tests
{
    // The device that backgroundWorker_DoWork creates, and the player's part of one pass of its loop.
    static class Game
    {
        public static readonly String ContentPath = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../src/Content/"));

        public static IrrlichtDevice CreateDevice()
        {
            return IrrlichtDevice.CreateDevice(new IrrlichtCreationParameters());
        }

        /// <summary>
        /// The walk status is reset before keys runs, so a frame with null keys counts as idle.
        /// </summary>
        public static void Frame(IrrlichtDevice device, Player player, Action keys = null)
        {
            player.ResetPlayerWalkStatus();
            keys?.Invoke();
            player.Update();
            device.VideoDriver.BeginScene(false);
            player.UpdateGui();
        }

        public static String Drawn(IrrlichtDevice device)
        {
            return String.Join("\n", device.VideoDriver.Drawn);
        }
    }
}
