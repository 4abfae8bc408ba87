/*
 * Background decoration sprite: it copies another sprite's images to a given position and can
 * carry a draw-state tag.
 */
using System.Reflection;

namespace WAMTest1
{
    class BackSprite : Sprite
    {
        public BackSprite(Assembly assembly, string imageFile)
            : base(assembly, imageFile, 0, 0)
        {

        }

        public BackSprite(Sprite s, int x, int y)
            : base(s, x, y)
        {

        }
        public BackSprite(Sprite s)
            : base(s, 0, 0)
        {

        }
        public BackSprite(Sprite s, int x, int y, BackSpriteState drawState)
            : this(s, x, y)
        {
            this.DrawState = drawState;
        }

        public enum BackSpriteState
        {
            appearing, visible, disappearing, invisible
        };



        /// <summary>
        /// Only the four-argument constructor sets this; every other constructor leaves the
        /// default, appearing.
        /// </summary>
        public BackSpriteState DrawState;
    }
}
