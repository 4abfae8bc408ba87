/*
 * A positioned text message with its font, brush and rectangle; X and Y round into TextRect, which
 * Contains uses for hit tests. DrawState holds a visibility phase, and a text built with forceDraw
 * turns any request to start appearing into AlwaysDraw.
 */
using System;
using System.Drawing;

namespace WAMTest1
{
    class Text
    {
        /// <summary>
        /// Appearing and Visible are pinned to 0 and 1; the others follow as 2, 3 and 4.
        /// </summary>
        public enum TextDrawState { Appearing = 0, Visible = 1, Disappearing, Invisible, AlwaysDraw};
        private float m_X;
        private float m_Y;
        private TextDrawState m_DrawState;
        public Rectangle TextRect;
        private bool m_ForceDraw;

        public int Width;
        public int Height;
        public Font MessageFont;
        public SolidBrush MessageBrush;
 

        public string MessageString;
 
 
 

        public bool Contains(int x, int y)
        {
            return TextRect.Contains(x, y);
        }

        public float X
        {
            get
            {
                return m_X;
            }
            set
            {
                m_X = value;
                TextRect.X = (int)Math.Round(m_X);
            }
        }

        public float Y
        {
            get
            {
                return m_Y;
            }
            set
            {
                m_Y = value;
                TextRect.Y = (int)Math.Round(m_Y);
            }
        }

        public TextDrawState DrawState
        {
            get
            {
                return m_DrawState;
            } 
            set
            {
                // Example: with m_ForceDraw set, assigning Appearing stores AlwaysDraw, while
                // Invisible or Disappearing are stored as given.
                if (m_ForceDraw)
                {
                    if (value == TextDrawState.Appearing)
                    {
                        m_DrawState = TextDrawState.AlwaysDraw;
                    }
                    else
                    {
                        m_DrawState = value;
                    }
                }
                else
                {
                        m_DrawState = value;
                }
            }
        }

        public Color MessageColor
        {
            get
            {
                return MessageBrush.Color;
            }
            set
            {
                // Changes the brush object itself, so every Text given the same brush changes
                // colour too.
                MessageBrush.Color = value;
            }
        }




        public Text(string message, Font font, SolidBrush brush, int x, int y,int width, int height)
        {

            MessageString = message;
            MessageBrush = brush;
            MessageFont = font;
            X = x;
            Y = y;
            Width = width;
            Height = height;
            // Repeats the X and Y setters' rounding, with the same integer values.
            TextRect.X = x;
            TextRect.Y = y;
            TextRect.Width = width;
            TextRect.Height = height;
            // Runs before the forceDraw constructor sets m_ForceDraw, which makes no difference
            // because Invisible is stored unchanged either way.
            DrawState = TextDrawState.Invisible;
        }

        public Text(string message, Font font, SolidBrush brush, int x, int y, int width, int height, bool forceDraw)
          : this(message, font, brush, x, y, width, height)
        {
            m_ForceDraw = forceDraw;
        }

    }
}
