/*
 * Composes each game frame from two bitmaps the size of the background. BackBuffer holds the
 * background image plus background sprites. ForeBuffer is the finished frame, which doPaint copies
 * to the window. Each frame, ClearForeground erases last frame's moving content from ForeBuffer by
 * copying rectangles back from BackBuffer, and DrawForeground draws characters, masks, point
 * sprites and texts on top. Character, mask and foreground sprites are kept in parallel lists by
 * slot index, so UpdatePositions and CheckForMouseHit look up the same index in each list. Texts
 * move through their DrawState between the two passes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Collections;

namespace WAMTest1
{
    class PlayField
    {
        /// <summary>
        /// Static: building another PlayField replaces this background for every instance.
        /// </summary>
        public static Background Back;
        Bitmap BackBuffer;
        Bitmap ForeBuffer;
        ArrayList BackgroundSprites = new ArrayList();
        ArrayList ForegroundSprites = new ArrayList();
        /// <summary>
        /// Index c in CharacterSprites, MaskSprites and ForegroundSprites belongs to the same slot,
        /// so all three lists must be filled in the same order.
        /// </summary>
        ArrayList CharacterSprites = new ArrayList();
        ArrayList MaskSprites = new ArrayList();
        public int WindowWidth;
        public int WindowHeight;
        Random m_Random;
        ImageAttributes transparentRed;
        int X;
        int Y;

        /// <summary>
        /// ClearForeground and DrawForeground move each Text through its DrawState. Appearing is
        /// erased and drawn, then becomes Visible. Visible is left alone. Disappearing is erased
        /// and becomes Invisible. AlwaysDraw is drawn every frame but never erased.
        /// </summary>
        Dictionary<MessageLabel, Text> MessageTexts = new Dictionary<MessageLabel, Text >();
        StringFormat messageFormat = new StringFormat();

        public enum MessageLabel
        {
            None = -1,
            Help,
            Exit,
            TimeLabel,
            Time,
            ScoreLabel,
            Score,
            NewGame,
            Paused,
            FinalScore,
            CountDownTime,
            CountDownStart,
            FPS,
            HighScoreBottom,
            HighScoreLabel,
            HighScore1,
            HighScore2,
            HighScore3,
            HighScore4,
            HighScore5,
            HighScore6
        }

        public PlayField(Background back, int windowWidth, int windowHeight)
        {
            Back = back;
            WindowWidth = windowWidth;
            WindowHeight = windowHeight;
            
            // Both buffers take the background's size, not the window's.
            BackBuffer = new Bitmap(Back.Width, Back.Height);
            ForeBuffer = new Bitmap(Back.Width, Back.Height);

            ClearBackground();

            transparentRed = new ImageAttributes();
            // Color key that makes pure red (255,0,0) pixels transparent when sprite images are
            // drawn.
            transparentRed.SetColorKey(Color.FromArgb(255, 0, 0), Color.FromArgb(255, 0, 0));

            Font controlFont = new Font("Showcard Gothic", 12, FontStyle.Regular);
            Font scoreFont = new Font("Showcard Gothic", 30, FontStyle.Regular);
            Font countDownFont = new Font("Showcard Gothic", 24, FontStyle.Regular);

            SolidBrush yellow = new SolidBrush(Color.FromArgb(255, 255, 0));
            SolidBrush red = new SolidBrush(Color.FromArgb(255, 0, 0));
            SolidBrush white = new SolidBrush(Color.FromArgb(255, 255, 255));
            SolidBrush blue = new SolidBrush(Color.FromArgb(173, 216, 230));

            messageFormat.Alignment = StringAlignment.Center;

            // Every label except None is registered here, so the ContainsKey guards elsewhere skip
            // only None. Help and Exit sit in the bottom corners and are the only texts tested for
            // clicks.
            MessageTexts.Add(MessageLabel.Help, new Text("?", controlFont, yellow, 0, WindowHeight - 20, 10, 20));
            MessageTexts.Add(MessageLabel.Exit, new Text("X", controlFont, yellow, WindowWidth - 10, WindowHeight - 20, 10, 20));
            MessageTexts.Add(MessageLabel.TimeLabel, new Text("Time:", controlFont, yellow, 0, 0, 50, 20));
            MessageTexts.Add(MessageLabel.ScoreLabel, new Text("Score:", controlFont, yellow, 150, 0, 60, 20));
            MessageTexts.Add(MessageLabel.Time, new Text("", controlFont, yellow, 50, 0, 20, 20));
            MessageTexts.Add(MessageLabel.Score, new Text("", controlFont, yellow, 210, 0, 30, 20));
            MessageTexts.Add(MessageLabel.NewGame, new Text("Click 'Start Game' To Begin!", controlFont, yellow, 0, 0, 240, 20));
            MessageTexts.Add(MessageLabel.FinalScore, new Text("Game Over!", controlFont, yellow, 0, 0, 240, 20));
            MessageTexts.Add(MessageLabel.CountDownStart, new Text("", countDownFont,  red, WindowWidth / 2 - 50, WindowHeight / 2 - 20, 100, 40));
            MessageTexts.Add(MessageLabel.CountDownTime, new Text("", scoreFont,  yellow, WindowWidth / 2 - 10, WindowHeight / 2 - 22, 20, 45));
            MessageTexts.Add(MessageLabel.FPS, new Text("FPS:", controlFont, yellow, WindowWidth / 2 - 40, WindowHeight - 30, 80, 20));
            MessageTexts.Add(MessageLabel.HighScoreLabel, new Text("High Scores", controlFont, white, WindowWidth/2 - 80, WindowHeight/2 - 90, 160, 20, true));
            // The high score rows step 25 pixels down from 65 above the centre; HighScore6 sits 35
            // below HighScore5.
            MessageTexts.Add(MessageLabel.HighScore1, new Text("", controlFont, white, WindowWidth/2 - 20, WindowHeight/2 - 65, 40, 20, true));
            MessageTexts.Add(MessageLabel.HighScore2, new Text("", controlFont, white, WindowWidth/2 - 20, WindowHeight/2 - 40, 40, 20, true));
            MessageTexts.Add(MessageLabel.HighScore3, new Text("", controlFont, white, WindowWidth/2 - 20, WindowHeight/2 - 15, 40, 20, true));
            MessageTexts.Add(MessageLabel.HighScore4, new Text("", controlFont, white, WindowWidth/2 - 20, WindowHeight/2 + 10, 40, 20, true));
            MessageTexts.Add(MessageLabel.HighScore5, new Text("", controlFont, white, WindowWidth/2 - 20, WindowHeight/2 + 35, 40, 20, true));
            MessageTexts.Add(MessageLabel.HighScore6, new Text("", controlFont, white, WindowWidth / 2 - 20, WindowHeight / 2 + 70, 40, 20, true));
            MessageTexts.Add(MessageLabel.HighScoreBottom, new Text("High Score:  ", controlFont, yellow, WindowWidth / 2 - 90, WindowHeight - 20, 180, 20));
            MessageTexts.Add(MessageLabel.Paused, new Text("Paused", countDownFont, blue, WindowWidth / 2 - 70, WindowHeight / 2 - 20, 140, 40));
            
            // Casting Ticks to int keeps only its low 32 bits as the seed.
            m_Random = new Random((int)DateTime.Now.Ticks);
        }

        /// <summary>
        /// Adds the given sprites after the basic setup; character and mask sprites are not taken
        /// here and must be added through AddCharacterSprites and AddMaskSprites.
        /// </summary>
        public PlayField(Background back, int windowWidth, int windowHeight, ForeSprite[] foregroundSprites, BackSprite[] backgroundSprites) : this(back, windowWidth,windowHeight)
        {
                foreach (ForeSprite s in foregroundSprites)
                {
                    AddForegroundSprite(s);
                }
                foreach (BackSprite s in backgroundSprites)
                {
                    AddBackgroundSprite(s);
                }
                m_Random = new Random((int)DateTime.Now.Ticks);
        }

        /// <summary>
        /// Repaints the whole background into both buffers, wiping every sprite and text pixel.
        /// Visible texts and visible background sprites are not redrawn afterwards unless they are
        /// set to appear again.
        /// </summary>
        public void ClearBackground()
        {
            using (Graphics buffer = Graphics.FromImage(BackBuffer))
            {
                buffer.DrawImage(Back.ActiveImage(), 0, 0);
            }

            using (Graphics buffer = Graphics.FromImage(ForeBuffer))
            {
                buffer.DrawImage(Back.ActiveImage(), 0, 0);
            }
        }

        /// <summary>
        /// Setting a string forces Appearing even for an Invisible or AlwaysDraw text, so the text
        /// shows again, and an AlwaysDraw text drops to Visible after its next draw.
        /// </summary>
        public void ChangeMessageString(MessageLabel ml, string message)
        {
            if (MessageTexts.ContainsKey(ml))
            {
                MessageTexts[ml].MessageString = message;
                MessageTexts[ml].DrawState = Text.TextDrawState.Appearing;
            }
        }

        /// <summary>
        /// Showing moves only Invisible to Appearing, and hiding moves only Visible or AlwaysDraw
        /// to Disappearing. A text still in Appearing ignores a hide and is drawn on the next
        /// frame.
        /// </summary>
        public void ChangeMessageVisibility(MessageLabel ml, bool visible)
        {
            if (MessageTexts.ContainsKey(ml))
            {
                if (visible)
                {
                    if (MessageTexts[ml].DrawState == Text.TextDrawState.Invisible)
                    {
                        MessageTexts[ml].DrawState = Text.TextDrawState.Appearing;
                    }
                }
                else if (MessageTexts[ml].DrawState == Text.TextDrawState.Visible || MessageTexts[ml].DrawState == Text.TextDrawState.AlwaysDraw)
                {
                    MessageTexts[ml].DrawState = Text.TextDrawState.Disappearing;
                }
            }
        }

        public void AddBackgroundSprite( BackSprite s)
        {
            BackgroundSprites.Add(s);
        }

        public void AddForegroundSprite(ForeSprite s)
        {
            ForegroundSprites.Add(s);
        }

        public void AddCharacterSprites(CharacterSprite s)
        {
            CharacterSprites.Add(s);
        }

        public void AddMaskSprites(ForeSprite s)
        {
            MaskSprites.Add(s);
        }

        /// <summary>
        /// Erases using each sprite's current rectangle, so it must run before UpdatePositions
        /// changes those rectangles, or pixels drawn outside the new rectangles stay on screen.
        /// </summary>
        public void ClearForeground()
        {
            using (Graphics bufferBack = Graphics.FromImage(BackBuffer))
            {
                using (Graphics buffer = Graphics.FromImage(ForeBuffer))
                {
                    foreach (BackSprite s in BackgroundSprites)
                    {
                        switch (s.DrawState)
                        {
                            // A new background sprite is baked into BackBuffer with the red key,
                            // then that area is copied into ForeBuffer; it is drawn once, not on
                            // every frame.
                            case BackSprite.BackSpriteState.appearing:
                                {
                                    bufferBack.DrawImage(s.ActiveImage(), s.SpriteRect, 0, 0, s.Width, s.Height, GraphicsUnit.Pixel, transparentRed);
                                    buffer.DrawImage(BackBuffer, s.SpriteRect, s.SpriteRect, GraphicsUnit.Pixel);
                                    s.DrawState = BackSprite.BackSpriteState.visible;
                                    break;
                                }
                            // Removal restores the plain background image in both buffers, so
                            // anything else baked into that rectangle of BackBuffer is lost as
                            // well.
                            case BackSprite.BackSpriteState.disappearing:
                                {
                                    bufferBack.DrawImage(Back.ActiveImage(), s.SpriteRect, s.SpriteRect, GraphicsUnit.Pixel);
                                    buffer.DrawImage(Back.ActiveImage(), s.SpriteRect, s.SpriteRect, GraphicsUnit.Pixel);
                                    s.DrawState = BackSprite.BackSpriteState.invisible;
                                    break;
                                }
                            case BackSprite.BackSpriteState.invisible:
                                {
                                    break;
                                }
                        }
                    }
                    foreach (CharacterSprite s in CharacterSprites)
                    {
                        if (s.Visible)
                        {
                            buffer.DrawImage(BackBuffer, s.SpriteRect, s.SpriteRect, GraphicsUnit.Pixel);
                        }
                    }

                    foreach (ForeSprite s in MaskSprites)
                    {
                        if (s.Visible)
                        {
                            buffer.DrawImage(BackBuffer, s.SpriteRect, s.SpriteRect, GraphicsUnit.Pixel);
                        }
                    }

                    foreach (ForeSprite s in ForegroundSprites)
                    {
                        if (s.Visible)
                        {
                            buffer.DrawImage(BackBuffer, s.SpriteRect, s.SpriteRect, GraphicsUnit.Pixel);
                        }
                    }

                    // Only Appearing and Disappearing texts are erased, so a changed string is not
                    // drawn over the old one.
                    foreach (KeyValuePair<MessageLabel, Text> t in MessageTexts)
                    {
                        switch (t.Value.DrawState)
                        {
                            case Text.TextDrawState.Appearing:
                                {
                                    buffer.DrawImage(BackBuffer, t.Value.TextRect, t.Value.TextRect, GraphicsUnit.Pixel);
                                    break;
                                }
                            case Text.TextDrawState.Disappearing:
                                {
                                    buffer.DrawImage(BackBuffer, t.Value.TextRect, t.Value.TextRect, GraphicsUnit.Pixel);
                                    t.Value.DrawState = Text.TextDrawState.Invisible;
                                    break;
                                }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Layer order is characters, masks, point sprites, then texts, so each mask covers its
        /// character wherever the mask's pixels are not red, and texts sit on top.
        /// </summary>
        public void DrawForeground()
        {
            using (Graphics buffer = Graphics.FromImage(ForeBuffer))
            {
                foreach (CharacterSprite s in CharacterSprites)
                {
                    if (s.Visible)
                    {
                        buffer.DrawImage(s.ActiveImage(), s.SpriteRect, 0, 0, s.Width, s.Height, GraphicsUnit.Pixel, transparentRed);
                    }
                }

                foreach (ForeSprite s in MaskSprites)
                {
                    if (s.Visible)
                    {
                        buffer.DrawImage(s.ActiveImage(), s.SpriteRect, 0, 0, s.Width, s.Height, GraphicsUnit.Pixel, transparentRed);
                    }
                }

                foreach (ForeSprite s in ForegroundSprites)
                {
                    if (s.Visible)
                    {
                        buffer.DrawImage(s.ActiveImage(), s.SpriteRect, 0, 0, s.Width, s.Height, GraphicsUnit.Pixel, transparentRed);
                    }
                }

                foreach (KeyValuePair<MessageLabel, Text> t in MessageTexts)
                {
                    // After one draw an Appearing text becomes Visible and stays in ForeBuffer's
                    // pixels without being redrawn; an AlwaysDraw text keeps its state and is
                    // drawn on every call.
                    if (t.Value.DrawState == Text.TextDrawState.Appearing || t.Value.DrawState == Text.TextDrawState.AlwaysDraw)
                    {
                        buffer.DrawString(t.Value.MessageString, t.Value.MessageFont, t.Value.MessageBrush, t.Value.TextRect, messageFormat);
                        if(t.Value.DrawState != Text.TextDrawState.AlwaysDraw)
                            t.Value.DrawState = Text.TextDrawState.Visible;
                    }
                }
            }
        }

        /// <summary>
        /// Tries up to 31 random slots among indices 0 to 19, so at least 20 character sprites must
        /// be added. It returns false if every pick landed on a visible sprite, even when a free
        /// slot exists.
        /// </summary>
        public bool ActivateCharacter(CharacterSprite.CharacterType character)
        {
            bool activated = false;

            for (int c = 0; activated == false && c <= 30; c++)
            {
                int i = m_Random.Next(20);
                if (((CharacterSprite)CharacterSprites[i]).Visible == false)
                {
                    ((CharacterSprite)CharacterSprites[i]).Activate(character);
                    activated = true;
                }
            }

            return activated;
        }

        /// <summary>
        /// Hit sprites that are still sinking are not counted, and neither are sprites of other
        /// types.
        /// </summary>
        public Int32 ActiveCharacterCount(CharacterSprite.CharacterType character)
        {
            Int32 count = 0;

            foreach (CharacterSprite s in CharacterSprites)
            {
                if (s.Character == character && s.Visible == true && s.IsHit() == false)
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// A mask's visibility follows its character's visibility as read before the update, so a
        /// character that resets during this call keeps its mask for one more frame.
        /// </summary>
        public void UpdatePositions()
        {
            int c = 0;
            foreach (CharacterSprite s in CharacterSprites)
            {
                if (s.Visible)
                {
                    s.UpdatePosition();
                    ((ForeSprite)MaskSprites[c]).Visible = true;
                }
                else
                {
                    ((ForeSprite)MaskSprites[c]).Visible = false;
                }
                c++;
            }

            // Every foreground sprite must be a PointSprite, or the cast in this foreach throws.
            foreach (PointSprite s in ForegroundSprites)
            {
                if (s.Visible)
                {
                    s.UpdatePosition();
                }
            }
        }        
        
        /// <summary>
        /// Only the first unhit, visible sprite under the cursor, in list order, is hit. The point
        /// sprite at the same index shows PlusOne for Monty and MinusThree for any other type.
        /// Returns None when nothing was hit.
        /// </summary>
        public CharacterSprite.CharacterType CheckForMouseHit(MouseEventArgs e)
        {
            int c = 0;
            foreach (CharacterSprite s in CharacterSprites)
            {
                if (s.Visible && s.IsHit() == false && s.Contains(e.X, e.Y))
                {                    
                    s.MouseHit();
                    if (s.Character == CharacterSprite.CharacterType.Monty)
                    {
                        ((PointSprite)ForegroundSprites[c]).Activate(PointSprite.PointValues.PlusOne);
                    }
                    else
                    {
                        ((PointSprite)ForegroundSprites[c]).Activate(PointSprite.PointValues.MinusThree);
                    }
                    
                    return s.Character ;
                }
                c++;
            }
            return CharacterSprite.CharacterType.None;
        }

        /// <summary>
        /// True when the click lies on the Help or Exit text; GetMenuHitByMouse runs the same tests
        /// but reports which text was hit, checking Help first.
        /// </summary>
        public bool CheckForMenuMouseHit(MouseEventArgs e)
        {
            if (MessageTexts[MessageLabel.Help].Contains(e.X, e.Y))
            {
                return true;
            }
            if (MessageTexts[MessageLabel.Exit].Contains(e.X, e.Y))
            {
                return true;
            }

            return false;
        }

        public MessageLabel GetMenuHitByMouse(MouseEventArgs e)
        {
            if (MessageTexts[MessageLabel.Help].Contains(e.X, e.Y))
            {
                return MessageLabel.Help;
            }
            if (MessageTexts[MessageLabel.Exit].Contains(e.X, e.Y))
            {
                return MessageLabel.Exit;
            }

            return MessageLabel.None;
        }

        /// <summary>
        /// Copies the finished ForeBuffer onto the control at offset X, Y.
        /// </summary>
        public void doPaint(object sender, PaintEventArgs e)
        {
            e.Graphics.DrawImage(ForeBuffer, X, Y);
        }
    }
}
