/*
 * Animates a score marker that, once activated, drifts away from its start point, holds briefly,
 * then hides. The PointValue given to Activate sets both the image index and the direction:
 * PlusOne moves up and MinusThree moves down. UpdatePosition is called once per frame while the
 * marker is visible. After moving more than TOP_Y_OFFSET pixels it stops, counts past
 * TOP_DISAPEAR_DELAY updates, and then calls Reset.
 */
namespace WAMTest1
{
    class PointSprite : ForeSprite
    {
        public enum PointValues
        {
            PlusOne,
            MinusThree
        }

        PointValues m_PointValue;
        
        int m_UpdatesSinceStopAtTop;

        bool m_StoppedAtTop;

        static float Y_SPEED = 2.0f;
        static int TOP_DISAPEAR_DELAY = 10;
        static int TOP_Y_OFFSET = 17;

        public PointSprite(Sprite s, int x, int y) : base (s, x, y)
        {
            Reset();
        }

  
        public PointValues PointValue
        {
            get { return m_PointValue; }
            set { 
                m_PointValue = value;
                // The enum value is used directly as the image index, so PlusOne shows image 0 and
                // MinusThree shows image 1.
                m_ActiveImage = (int) value;
            }
        }

        public void Reset()
        {
            Visible = false;
            m_ySpeed = Y_SPEED;
            m_StoppedAtTop = false;
            m_ActiveImage = 0;
            m_UpdatesSinceStopAtTop = 0;
            Y = StartY;
            // Assigned to the field rather than the property; m_ActiveImage is zeroed just above,
            // which keeps the two in step.
            m_PointValue = PointValues.PlusOne;
        }

        /// <summary>
        /// Position and the stop counter are left as they are; only Reset returns them to the
        /// start.
        /// </summary>
        public void Activate(PointValues pv)
        {
            Visible = true;
            PointValue = pv;
        }

        public void UpdatePosition()
        {
            if (m_StoppedAtTop == false)
            {
                switch (PointValue)
                {
                    case PointValues.PlusOne:
                        // Checked before moving: at 2 pixels per update the distance reaches 18
                        // after nine moves, so the tenth update sets the stop flag.
                        if (StartY - Y > TOP_Y_OFFSET)
                        {
                            m_StoppedAtTop = true;
                        }
                        else
                        {
                            // Speed is scaled by the actual frame time over the desired interval,
                            // so motion keeps the same pace at any frame rate. For example, at 25
                            // fps the frame time is 40 ms, which against the 36 ms
                            // DesiredFrameInterval makes the 2-pixel step about 2.2 pixels.
                            Y -= m_ySpeed * ((1000f / FormMain.CurrentFrameRate) / DesiredFrameInterval);
                        }
                        break;
                    case PointValues.MinusThree:
                        if (Y - StartY > TOP_Y_OFFSET)
                        {
                            m_StoppedAtTop = true;
                        }
                        else
                        {
                            Y += m_ySpeed * ((1000f / FormMain.CurrentFrameRate) / DesiredFrameInterval);
                        }
                        break;
                }
            }            
            else
            {
                // The counter climbs to 11 over eleven updates, and the next update resets and
                // hides the marker, about 22 updates in all for PlusOne at the nominal rate.
                if (m_UpdatesSinceStopAtTop > TOP_DISAPEAR_DELAY)
                {
                    Reset();
                }
                else
                {
                    m_UpdatesSinceStopAtTop++;
                }
            }            
        }

    }
}
