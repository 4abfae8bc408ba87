/*
 * Holds no state or behaviour; its only member is an empty parameterless constructor.
 */
using System.Windows.Forms;

namespace WAMTest1
{
    class Game
    {
        public Game()
        {

        }

    }
}
