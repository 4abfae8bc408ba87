/*
 * Holds a list of images and a position for drawing and hit tests. X and Y keep float positions,
 * while SpriteRect keeps the rounded integer rectangle that IntersectsWith, Contains and the edge
 * properties use. Both constructors set the rectangle's size from image 0, so a sprite needs at
 * least one image when it is built. The copying constructor lets many sprites share one set of
 * loaded images at different spots.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Collections;

namespace WAMTest1
{
    class Sprite
    {
        public static int DesiredFrameInterval = 36;


        private ArrayList m_Images = new ArrayList();
        private int m_StartX;
        private int m_StartY;
        private float m_X;
        private float m_Y;

        public Rectangle SpriteRect;
        /// <summary>
        /// Index into m_Images used by ActiveImage; every constructor sets it to 0, and only this
        /// class and its subclasses can change it.
        /// </summary>
        protected int m_ActiveImage;
        public int Width;
        public int Height;


        /// <summary>
        /// Setting X also rounds into SpriteRect.X with Math.Round's default to-even rule: 10.6
        /// gives 11, and 2.5 gives 2.
        /// </summary>
        public float X
        {
            get
            {
                return m_X;
            }
            set
            {
                m_X = value;
                SpriteRect.X = (int)Math.Round(m_X);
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
                SpriteRect.Y = (int)Math.Round(m_Y);
            }
        }

        /// <summary>
        /// Position given at construction; moving X and Y does not change it.
        /// </summary>
        public int StartX
        {
            get
            {
                return m_StartX;
            }
            set
            {
                m_StartX = value;
            }
        }
        public int StartY
        {
            get
            {
                return m_StartY;
            }
            set
            {
                m_StartY = value;
            }
        }
        public ArrayList Images
        {
            get
            {
                return m_Images;
            }
            set
            {
                m_Images = value;
            }
        }

        public bool IntersectsWith(Sprite target)
        {
            return SpriteRect.IntersectsWith(target.SpriteRect);
        }

        public bool Contains(int x, int y)
        {
            return SpriteRect.Contains(x, y);
        }

        public int Right
        {
            get
            {
                return SpriteRect.Right;
            }
        }

        public int Left
        {
            get
            {
                return SpriteRect.Left;
            }
        }
        
        public int Bottom
        {
            get
            {
                return SpriteRect.Bottom;
            }
        }

        public void AddImage(Image image)
        {
            m_Images.Add(image);
        }

        public Sprite(Assembly assembly, string filename, int x, int y)
        {
            m_ActiveImage = 0;

            SpriteRect.X = x;
            SpriteRect.Y = y;

            AssemblyName assemName = assembly.GetName();
            // Resource names are prefixed with the assembly name and a dot, so filename is the
            // rest of the manifest name.
            AddImage(new Bitmap(assembly.GetManifestResourceStream(assemName.Name + "." + filename)));

            SpriteRect.Width = ActiveImage().Width;
            SpriteRect.Height = ActiveImage().Height;

            Width = ActiveImage().Width;
            Height = ActiveImage().Height;

            StartX = x;
            StartY = y;

            X = x;
            Y = y;
        }

        public Sprite(Assembly assembly, string filename)
            : this(assembly, filename, 0, 0)
        {
        }

        public Sprite(Sprite s, int x, int y)
        {
            m_ActiveImage = 0;

            SpriteRect.X = x;
            SpriteRect.Y = y;

            // The new sprite references the same Image objects as s, not copies, but keeps its own
            // list.
            foreach (Image img in s.Images)
            {
                AddImage(img);
            }
             
            // If s holds no images, ActiveImage's index 0 throws here.
            SpriteRect.Width = ActiveImage().Width;
            SpriteRect.Height = ActiveImage().Height;

            Width = ActiveImage().Width;
            Height = ActiveImage().Height;

            StartX = x;
            StartY = y;

            X = x;
            Y = y;
        }

        /// <summary>
        /// The as cast returns null for an entry that is not an Image.
        /// </summary>
        public Image ActiveImage()
        {
             return m_Images[m_ActiveImage] as Image;
        }

    }
}
