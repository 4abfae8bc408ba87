/*
 * A sprite built from an embedded image resource and placed at the origin.
 */
using System.Reflection;

namespace WAMTest1
{
    class Background : Sprite
    {
        public Background(Assembly assembly, string filename)
            :base(assembly, filename)
        {
        }

    }
}
