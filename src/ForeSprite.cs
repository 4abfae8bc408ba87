/*
 * Sprite for foreground layers that adds a visibility flag plus protected direction and per-axis
 * speed fields, with both speeds starting at one.
 */
using System.Reflection;

namespace WAMTest1
{
    class ForeSprite : Sprite
    {

        public bool Visible;
        protected bool m_GoingDown;
        protected float m_xSpeed = 1;
        protected float m_ySpeed = 1;

        public ForeSprite(Assembly assembly, string filename)
            : base(assembly, filename, 0, 0) { }

        public ForeSprite(Sprite s, int x, int y)
            : base(s, x, y) { }

    }
}
