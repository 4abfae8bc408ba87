/*
 * Animates one target that rises from StartY, pauses at the top, sinks back and hides, with a
 * separate path for when it is clicked. Activate resets the sprite and sets its type, and the
 * type's value also selects the image. UpdatePosition then runs once per frame: it moves Y and
 * sets the visible height to how far Y sits above StartY, so the image grows from nothing.
 * MouseHit swaps to the next image, stops movement and starts a delay, after which UpdatePosition
 * sends the sprite down four times faster until Reset hides it.
 */
using System;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace WAMTest1
{
    class CharacterSprite : ForeSprite
    {
        /// <summary>
        /// Each value is the index of that type's image, and MouseHit shows the image at the next
        /// index, so each type's value must leave the following index free for its hit image.
        /// </summary>
        public enum CharacterType
        {
            None = -1,
            Monty = 0,
            Luigi = 2
        }

        bool m_IsHit;
        bool m_StoppedAtTop;
        CharacterType m_CharacterType;

        int m_UpdatesSinceHit;
        int m_UpdatesSinceStopAtTop;

        static float Y_SPEED = 1.0f;
        static int HIT_DISAPEAR_DELAY = 10;
        static int TOP_REVERSE_DELAY = 22;

        public CharacterSprite(Sprite s, int x, int y) : base (s, x, y)
        {
            Reset();
        }

  
        public CharacterType Character
        {
            get { return m_CharacterType; }
        }

        public void Reset()
        {
            Visible = false;
            m_IsHit = false;
            m_ySpeed = Y_SPEED;
            m_GoingDown = false;
            m_StoppedAtTop = false;
            m_ActiveImage = 0;
            m_UpdatesSinceHit = 0;
            m_UpdatesSinceStopAtTop = 0;
            Y = StartY;
            m_CharacterType = CharacterType.Monty;
        }

        public void Activate(CharacterType character)
        {
            Reset();
            SetCharacterType(character);
            Visible = true;
        }

        public void SetCharacterType(CharacterType character)
        {
            m_ActiveImage = (int) character;
            m_CharacterType = character;
            SpriteRect.Width = ActiveImage().Width;
            // Height starts at zero, so nothing shows until UpdatePosition raises the sprite.
            SpriteRect.Height = 0;
            Width = ActiveImage().Width;
            Height = ActiveImage().Height; 
        }

        public void MouseHit()
        {
            if (Visible == true && m_IsHit == false)
            {
                m_IsHit = true;
                m_ActiveImage++;
                SpriteRect.Width = ActiveImage().Width;
                SpriteRect.Height = ActiveImage().Height;
                Width = ActiveImage().Width;
                Height = ActiveImage().Height;                
                m_ySpeed = 0.0f;
                m_UpdatesSinceHit = 0;
            }
        }

        public bool IsHit()
        {
            return m_IsHit;
        }

        public void UpdatePosition()
        {
            if (Visible == false)
            {
                return;
            }

            if (m_IsHit == true)
            {
                // The counter reaches 11 after eleven updates, so the descent starts on the
                // twelfth; until then the speed is zero and Y does not change.
                if (m_UpdatesSinceHit > HIT_DISAPEAR_DELAY)
                {
                    m_ySpeed = Y_SPEED * 4;
                    m_GoingDown = true;
                }
                else
                {
                    m_UpdatesSinceHit++;
                }
            }           

            // A hit sprite skips this hold, so a click while it waits at the top goes straight to
            // the hit delay.
            if (m_StoppedAtTop == true && m_IsHit == false)
            {
                if (m_UpdatesSinceStopAtTop > TOP_REVERSE_DELAY)
                {
                    m_ySpeed = Y_SPEED;
                    m_StoppedAtTop = false;
                    m_GoingDown = true;
                }
                else
                {
                    m_UpdatesSinceStopAtTop++;
                    // Returning here freezes Y and height: 23 held updates pass, and the 24th
                    // reverses the sprite and moves it down at normal speed.
                    return;
                }
            }

            int displayHeight = 0;
            if (m_GoingDown == true)
            {
                Y += m_ySpeed * ((1000f / FormMain.CurrentFrameRate) / DesiredFrameInterval);
                // The visible height is the rounded distance risen, so it runs from 0 up to just
                // past the image height.
                displayHeight = StartY - (int)Math.Round(Y);
                SpriteRect.Height = displayHeight;
                Height = displayHeight;
            }
            else
            {
                Y -= m_ySpeed * ((1000f / FormMain.CurrentFrameRate) / DesiredFrameInterval);
                displayHeight = StartY - (int)Math.Round(Y);
                SpriteRect.Height = displayHeight;
                Height = displayHeight;
            }

            // Once Y is back at or below StartY the sprite has fully sunk, and Reset hides it so
            // ActivateCharacter can pick it again.
            if (m_GoingDown == true  && Y >= StartY)
            {
                Reset();
            }
            else if (m_GoingDown == false && Y <  StartY - ActiveImage().Height)
            {
                // Rising stops once the distance passes the image height; at 1 pixel per update
                // with a 40-pixel image, that happens after 41 updates.
                m_ySpeed = 0.0f;
                m_StoppedAtTop = true;
            }
        }
    }
}
