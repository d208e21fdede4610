// Stand-in for the IrrlichtLime engine: the GUI draws nothing, it records what the frame shows in VideoDriver.Drawn.
using System;
using IrrlichtLime.Core;
using IrrlichtLime.Video;

namespace IrrlichtLime.GUI
{
    public class GUIFont
    {
        private VideoDriver _Driver;

        internal GUIFont(VideoDriver driver)
        {
            _Driver = driver;
        }

        public void Draw(String text, Vector2Di position, Color color)
        {
            _Driver.Drawn.Add(text);
        }
    }

    public class GUIEnvironment
    {
        private VideoDriver _Driver;

        public GUIFont BuiltInFont { get; }

        internal GUIEnvironment(VideoDriver driver)
        {
            _Driver = driver;
            BuiltInFont = new GUIFont(driver);
        }

        public void AddImage(Texture image, Vector2Di position)
        {
            // Irrlicht keeps an added image on screen until it is removed; here it is listed only
            // until the next BeginScene.
            _Driver.Drawn.Add("Image " + image?.Name);
        }

        public void DrawAll()
        {
        }
    }
}
