/*
 * Runs a timed whack-a-mole game on a single form. InitializeResources builds the play field and
 * the hole grid, then the timer's first Tick enters a frame loop that updates state, redraws and
 * pumps messages until m_DrawingPaused is set. GameState moves from NewGame through a four-second
 * countdown and a 30-second Running phase to GameComplete and HighScores, all timed by
 * m_StopWatch. Mouse, menu, focus and close handlers run inside that loop's DoEvents and change
 * the score, pause flags and state directly. High scores are kept in m_HighScores, sorted
 * descending on each save, loaded from a text file in the module's directory at start and written
 * back on exit or close.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using OpenNETCF.Diagnostics;

namespace WAMTest1
{
    public class FormMain : Form
    {

        /// <summary>
        /// Ticks taken by the last whole frame, work plus busy-wait, as written by timer1_Tick;
        /// zero until the first frame ends.
        /// </summary>
        public static double m_CurrentFrameTime = 0;

        /// <summary>
        /// Frames per second implied by the last frame: with a Frequency of 1,000,000 and a
        /// 40,000-tick frame, 1,000,000 / 40,000 = 25.
        /// </summary>
        public static int CurrentFrameRate
        {
            get
            {
                return (int)Math.Ceiling(Stopwatch.Frequency / m_CurrentFrameTime);
            }
        }

        /// <summary>
        /// Phase that UpdateGame acts on each frame; StartGame, UpdateGame, QuitGame and
        /// InitializeResources set it.
        /// </summary>
        public static GState GameState = GState.NewGame;
        public enum GState {NewGame, StartCountDown, Running, GameComplete, HighScores};
        public static Size WindowSize;
        private PlayField Field;
        private int m_ScoreValue = 0; 
        private int m_MoleCount = 0;
        private int m_LuigiCount = 0;
        private int m_ActiveMoles = 0;
        private int m_ActiveLuigis = 0;
        /// <summary>
        /// True from StartGame until QuitGame; decides whether the menu handlers pause and resume
        /// or start, and gates mouse hits on characters.
        /// </summary>
        private bool m_GameLive = false;
        /// <summary>
        /// Condition that ends the frame loop in timer1_Tick; PauseGame and the Closing handler set
        /// it, and StartGame, ResumeGame and ResumeDrawing clear it.
        /// </summary>
        private bool m_DrawingPaused = false;
        /// <summary>
        /// Keeps one game's score from being inserted into m_HighScores more than once, since
        /// SaveHighScores runs at game end and again on exit or close.
        /// </summary>
        private bool m_ScoreRecorded = false;
        private bool m_CloseAfterLoop = false;
        private double m_CurrentTime = 0;
        /// <summary>
        /// Time at which GameComplete was first seen, with zero meaning not yet captured; it holds
        /// the final score on screen for one second.
        /// </summary>
        private double m_GameStopTime = 0;
        /// <summary>
        /// Boxed ints, at least five after LoadHighScores; SaveHighScores may insert more, but only
        /// the first five are shown or written.
        /// </summary>
        private ArrayList m_HighScores = new ArrayList();
        /// <summary>
        /// Joined to applicationDirectory, which InitializeResources makes end with a backslash.
        /// </summary>
        private string highScoreFile = "highscore.bin";
        private Random m_Random;
        private Stopwatch m_StopWatch;
        private Stopwatch m_FPS_Sw;
        private Background BackgroundImage;
        private string applicationDirectory;

        private System.ComponentModel.IContainer components = null;
        private MainMenu mainMenu1;
        private Timer timer1;
        private MenuItem menuItem1;
        private MenuItem menuItem2;

        /// <summary>
        /// Resets the per-game counters and labels, then restarts m_StopWatch from zero so the
        /// countdown in UpdateGame measures from this call; the countdown advances only while the
        /// frame loop runs.
        /// </summary>
        void StartGame()
        {
            m_ScoreValue = 0;
            m_MoleCount = 0;
            m_ActiveMoles = 0;
            m_LuigiCount = 0;
            m_ActiveLuigis = 0;
            m_ScoreRecorded = false;
            m_GameStopTime = 0;
            menuItem1.Text = "Pause Game";
            menuItem2.Text = "Quit Game";

            m_GameLive = true;
            m_DrawingPaused = false;


            Field.ChangeMessageVisibility(PlayField.MessageLabel.NewGame, false);
            Field.ChangeMessageVisibility(PlayField.MessageLabel.FinalScore, false);
            Field.ChangeMessageVisibility(PlayField.MessageLabel.HighScoreLabel, false);
            Field.ChangeMessageVisibility(PlayField.MessageLabel.HighScore1, false);
            Field.ChangeMessageVisibility(PlayField.MessageLabel.HighScore2, false);
            Field.ChangeMessageVisibility(PlayField.MessageLabel.HighScore3, false);
            Field.ChangeMessageVisibility(PlayField.MessageLabel.HighScore4, false);
            Field.ChangeMessageVisibility(PlayField.MessageLabel.HighScore5, false);
            Field.ChangeMessageVisibility(PlayField.MessageLabel.HighScore6, false);
            Field.ChangeMessageVisibility(PlayField.MessageLabel.TimeLabel, true);
            Field.ChangeMessageVisibility(PlayField.MessageLabel.ScoreLabel, true);

            Field.ChangeMessageString(PlayField.MessageLabel.Score, "0");
            Field.ChangeMessageString(PlayField.MessageLabel.Time, "30");

            GameState = GState.StartCountDown;
            m_StopWatch.Reset();
            m_StopWatch.Start();
        }

        /// <summary>
        /// Stops the game clock and sets m_DrawingPaused, which makes timer1_Tick leave its loop
        /// after the current frame; focus loss also calls it when no game is live.
        /// </summary>
        void PauseGame()
        {
            m_StopWatch.Stop();
            m_DrawingPaused = true;

            if (m_GameLive)
            {
                Field.ChangeMessageVisibility(PlayField.MessageLabel.Paused, true);
                // The loop is stopping, so the Paused message is drawn here once instead of by a
                // later frame.
                Field.DrawForeground();
                menuItem1.Text = "Resume Game";
            }
            else
            {
                menuItem1.Text = "Start Game";
            }
        }

        /// <summary>
        /// Does nothing when no game is live. Start without a Reset lets m_StopWatch carry on from
        /// the paused elapsed time, and enabling timer1 makes its next Tick re-enter the frame
        /// loop.
        /// </summary>
        void ResumeGame()
        {
            if (m_GameLive)
            {
                m_DrawingPaused = false;
                menuItem1.Text = "Pause Game";
                Field.ChangeMessageVisibility(PlayField.MessageLabel.Paused, false);
                m_StopWatch.Start();
                timer1.Enabled = true;

            }
        }

        /// <summary>
        /// Restarts drawing on focus return only when no game is live, so a paused game stays
        /// paused until the player resumes it; nor when a close waits for the loop to stop.
        /// </summary>
        void ResumeDrawing()
        {
            if (!m_GameLive && !m_CloseAfterLoop)
            {
                m_DrawingPaused = false;
                m_StopWatch.Start();
                timer1.Enabled = true;

            }
        }

        /// <summary>
        /// Ends a game in any phase, whether the 30-second limit in UpdateGame or the menu calls
        /// it. It inserts the score without writing the file; m_StopWatch keeps running so
        /// UpdateGame can time the GameComplete pause.
        /// </summary>
        void QuitGame()
        {
            GameState = GState.GameComplete;
            m_GameLive = false;
            menuItem1.Text = "Start Game";
            menuItem2.Text = "High Scores";

            Field.ChangeMessageString(PlayField.MessageLabel.FinalScore, "Game Over! Score: " + m_ScoreValue.ToString());
            Field.ChangeMessageVisibility(PlayField.MessageLabel.Time, false);
            Field.ChangeMessageVisibility(PlayField.MessageLabel.TimeLabel, false);
            Field.ChangeMessageVisibility(PlayField.MessageLabel.Score, false);
            Field.ChangeMessageVisibility(PlayField.MessageLabel.ScoreLabel, false);
            Field.ChangeMessageVisibility(PlayField.MessageLabel.CountDownStart, false);
            Field.ChangeMessageVisibility(PlayField.MessageLabel.CountDownTime, false);
            SaveHighScores(false);

        }

        /// <summary>
        /// Needs at least five entries in m_HighScores, which LoadHighScores provides. It fills
        /// rows one to five; the sixth row, for a score that did not rank, only becomes visible
        /// through the blink in UpdateGame.
        /// </summary>
        private void ShowHighScores()
        {
            Field.ChangeMessageVisibility(PlayField.MessageLabel.TimeLabel, false);
            Field.ChangeMessageVisibility(PlayField.MessageLabel.ScoreLabel, false);
            Field.ChangeMessageVisibility(PlayField.MessageLabel.Time, false);
            Field.ChangeMessageVisibility(PlayField.MessageLabel.Score, false);
            Field.ChangeMessageVisibility(PlayField.MessageLabel.HighScoreLabel, true);

            Field.ChangeMessageString(PlayField.MessageLabel.HighScore1, m_HighScores[0].ToString());
            Field.ChangeMessageString(PlayField.MessageLabel.HighScore2, m_HighScores[1].ToString());
            Field.ChangeMessageString(PlayField.MessageLabel.HighScore3, m_HighScores[2].ToString());
            Field.ChangeMessageString(PlayField.MessageLabel.HighScore4, m_HighScores[3].ToString());
            Field.ChangeMessageString(PlayField.MessageLabel.HighScore5, m_HighScores[4].ToString());

            // Example: with the list 20,15,10,5,3 and a score of 2, the sixth row gets 2; in
            // NewGame no game has been played, so the row is skipped.
            if (m_ScoreValue < (int)m_HighScores[4])
            {
                if (GameState != GState.NewGame)
                {
                    Field.ChangeMessageString(PlayField.MessageLabel.HighScore6, m_ScoreValue.ToString());
                }
            }
            Field.ChangeMessageString(PlayField.MessageLabel.HighScoreBottom, "High Score: " + m_HighScores[0].ToString());
        }

       /// <summary>
       /// Sorts descending, then inserts the score before the first of the top five entries it
       /// strictly beats, so a tie ranks below the older equal score. Example: 20,15,10,5,3 with a
       /// score of 10 gives 20,15,10,10,5,3. Only the top five are written, one per line; a write
       /// failure is reported and the list is kept.
       /// </summary>
       public  void SaveHighScores(bool saveToFile)
        {
            m_HighScores.Sort();
            m_HighScores.Reverse();

            if (!m_ScoreRecorded)
            {
                for(int i = 0; i < 5; i++)
                {
                    if (m_ScoreValue > (int)m_HighScores[i])
                    {
                        m_HighScores.Insert(i, m_ScoreValue);
                        m_ScoreRecorded = true;
                        break;
                    }
                }
            }
            if (saveToFile)
            {
                TextWriter w = null;
                try
                {
                    w = new StreamWriter(applicationDirectory + highScoreFile);
                    for (int i = 0; i < 5; i++)
                    {
                        w.WriteLine(m_HighScores[i]);
                    }
                }
                catch (Exception)
                {
                    MessageBox.Show("Could not save high scores!");
                }
                finally
                {
                    if (w != null)
                    {
                        w.Close();
                    }
                }
            }
            return;
        }

     /// <summary>
     /// Reads five integers, one per line. A missing file, a short file (ReadLine returns null,
     /// which int.Parse rejects) or a bad number drops into the catch, which appends five zeros;
     /// values read before the failure stay ahead of those zeros.
     /// </summary>
     public   void LoadHighScores()
        {
            TextReader r = null;
            m_HighScores.Clear();
            try
            {
                r = new StreamReader(applicationDirectory + highScoreFile);
                for (int i = 0; i < 5; i++)
                {
                    m_HighScores.Add(int.Parse(r.ReadLine()));
                }

            }
            catch (Exception)
            {
                for (int i = 0; i < 5; i++)
                {
                    m_HighScores.Add(0);
                }
            }
            finally
            {
                if (r != null)
                {
                    r.Close();
                }
            }

            return;
        }

        public FormMain()
        {
            InitializeComponent();

            InitializeResources();
        }

        /// <summary>
        /// Runs after InitializeComponent because it reads ClientSize and uses menuItem2 and
        /// timer1. It loads the high scores before reading m_HighScores[0], and it enables timer1
        /// last, so the first frame runs with every sprite and label in place.
        /// </summary>
        void InitializeResources()
        {


            Assembly assembly = Assembly.GetExecutingAssembly();

            WindowSize.Width = ClientSize.Width;
            WindowSize.Height = ClientSize.Height;

            int borderHeight = 175;
            int borderWidth = 240;
            int xPos = 0;
            int yPos = 0;

            Sprite borderImage = new Sprite(assembly, "Resources.Images.BoardDark3.jpg");
            Sprite maskImage = new Sprite(assembly, "Resources.Images.Mask4.bmp");
            Sprite leftFlowerSprite = new Sprite(assembly, "Resources.Images.LeftFlower.bmp");
            Sprite rightFlowerSprite = new Sprite(assembly, "Resources.Images.RightFlower.bmp");

            BackgroundImage = new Background(assembly, "Resources.Images.GrassBackground.jpg");

            Field = new PlayField(BackgroundImage, ClientSize.Width, ClientSize.Height);


            // The subtraction and division are integer, so with a 240×268 client area xPos is 0
            // and yPos is 93 / 2 = 46.
            xPos = (int)Math.Ceiling((double)((ClientSize.Width - borderWidth) / 2));
            yPos = (int)Math.Ceiling((double)((ClientSize.Height - borderHeight) / 2));

            Field.AddBackgroundSprite(new BackSprite(borderImage, xPos, yPos));
            Field.AddBackgroundSprite(new BackSprite(leftFlowerSprite, xPos, yPos + 10));
            Field.AddBackgroundSprite(new BackSprite(leftFlowerSprite, xPos, yPos + 120));
            Field.AddBackgroundSprite(new BackSprite(rightFlowerSprite, ClientSize.Width - rightFlowerSprite.Width, yPos + 10));
            Field.AddBackgroundSprite(new BackSprite(rightFlowerSprite, ClientSize.Width - rightFlowerSprite.Width, yPos + 80));


            // The base image is index 0 and each AddImage call appends the next, so this order
            // fixes the indices of frames 1 to 3.
            Sprite characterImage = new Sprite(assembly, "Resources.Images.Mole Unhit.jpg");
            // The Sprite constructor adds the assembly-name prefix itself; these direct calls
            // build the same prefix by hand, with the dot before Resources.
            characterImage.AddImage(new Bitmap(assembly.GetManifestResourceStream(assembly.GetName().Name + ".Resources.Images.Mole Hit2.jpg")));
            characterImage.AddImage(new Bitmap(assembly.GetManifestResourceStream(assembly.GetName().Name + ".Resources.Images.Luigi Unhit.jpg")));
            characterImage.AddImage(new Bitmap(assembly.GetManifestResourceStream(assembly.GetName().Name + ".Resources.Images.Luigi Hit.jpg")));

            Sprite plusOneImage = new Sprite(assembly, "Resources.Images.PlusOne.bmp");
            plusOneImage.AddImage(new Bitmap(assembly.GetManifestResourceStream(assembly.GetName().Name + ".Resources.Images.MinusThree.bmp")));

            // Grid of 4 rows by 5 columns, 20 slots, spaced 42 px across and 38 px down; each slot
            // gets a character, a mask and a points sprite at fixed offsets. Example: row 1,
            // column 2 puts the character at xPos + 107, yPos + 84.
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    Field.AddCharacterSprites(new CharacterSprite(characterImage, xPos + 23 + j * 42,  yPos + 46 + i * 38));
                    Field.AddMaskSprites(new ForeSprite(maskImage, xPos + 15 + j * 42, yPos + 35 + i * 38));
                    Field.AddForegroundSprite(new PointSprite(plusOneImage, xPos + 21 + j * 42, yPos + 32 + i * 38));
                }
            }

            //Determine Highscore File

            string apppath = assembly.GetModules()[0].FullyQualifiedName;
            

            // Directory of the first module's file; a trailing backslash is added so plain
            // concatenation with highScoreFile forms the path.
            applicationDirectory = Path.GetDirectoryName(apppath);

            if (!applicationDirectory.EndsWith("\\"))
            {
                applicationDirectory += "\\";
            }
            
            menuItem2.Text = "High Scores";

            m_StopWatch = new Stopwatch();
            m_FPS_Sw = new Stopwatch();

            m_Random = new Random((int)DateTime.Now.Ticks);

            LoadHighScores();

            GameState = GState.NewGame;
            Field.ChangeMessageVisibility(PlayField.MessageLabel.Exit, true);
            Field.ChangeMessageVisibility(PlayField.MessageLabel.Help, true);
            Field.ChangeMessageVisibility(PlayField.MessageLabel.NewGame, true);
            Field.ChangeMessageString(PlayField.MessageLabel.HighScoreBottom, "High Score: " + m_HighScores[0].ToString());


           timer1.Enabled = true;
        }

        private void FormMain_Paint(object sender, PaintEventArgs e)
        {
            Field.doPaint(sender, e);
        }

        // This prevents the "double draw" issue on the Dell Axim (normal VGA resolution). 
        // From reading some info I think there may be issues when using double buffering on the 
        // background.
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {

        }


        /// <summary>
        /// Character hits count only while a game is live, unpaused and Running. A hit returns at
        /// once, and any other click falls through to the menu labels, which work in every phase.
        /// </summary>
        private void FormMain_MouseDown(object sender, MouseEventArgs e)
        {

            if ((m_GameLive) && (!m_DrawingPaused) && (GameState == GState.Running))
            {
                CharacterSprite.CharacterType hitType = Field.CheckForMouseHit(e);
                switch (hitType)
                {
                    case CharacterSprite.CharacterType.Monty:
                        m_ScoreValue += 1;
                        m_ActiveMoles = 0;
                        return;
                    case CharacterSprite.CharacterType.Luigi:
                        // A CharacterType.Luigi hit costs three points, floored at zero: a score
                        // of 2 becomes 0, not -1.
                        m_ScoreValue = m_ScoreValue - 3;
                        if (m_ScoreValue < 0)
                        {
                            m_ScoreValue = 0;
                        }
                        return;
                }
            }

            // Check the menu items & do stuff
            if (Field.CheckForMenuMouseHit(e))
            {
                PlayField.MessageLabel item = Field.GetMenuHitByMouse(e);
                switch (item)
                {
                    case PlayField.MessageLabel.Help:
                        string message = "Hit as many moles as possible before the timer runs out. Moles are +1. Be careful! Luigis are -3. All images & characters are property of Nintendo.\n\nVersion: " + Assembly.GetExecutingAssembly().GetName().Version.ToString() + "\nCreated by: ixvedor\nDate: 9/24/2007\nixvedor@gmail.com";
                        MessageBox.Show(message, "Whack-A-Monty Help");
                        break;
                    case PlayField.MessageLabel.Exit:
                        DialogResult result = MessageBox.Show("Are you sure you want to Exit?", "Exit", MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                        if (result == DialogResult.OK)
                        {
                            // Saves before Close, whose Closing handler saves again;
                            // m_ScoreRecorded keeps the score from being inserted twice.
                            SaveHighScores(true);
                            this.Close();
                        }
                        break;

                }
            }
        }

        /// <summary>
        /// Advances GameState from m_StopWatch's elapsed seconds and does nothing while the clock
        /// is stopped or drawing is paused. The clock is reset at the start of the countdown and
        /// again at the start of Running, so each phase counts from zero.
        /// </summary>
        private void UpdateGame()
        {
            if (m_StopWatch.IsRunning)
            {
                m_CurrentTime = (double)m_StopWatch.ElapsedTicks / Stopwatch.Frequency;

                if (!m_DrawingPaused)
                {
                    switch (GameState)
                    {
                        case GState.StartCountDown:
                            if (m_CurrentTime < 3)
                            {
                                // Shows 3, 2, 1: at 0.5 s it is 3 − 0 = 3, at 1.2 s it is 2, at
                                // 2.9 s it is 1.
                                Field.ChangeMessageString(PlayField.MessageLabel.CountDownTime, (3 - Math.Floor(m_CurrentTime)).ToString());
                            }
                            else if ((m_CurrentTime >= 3) && (m_CurrentTime < 4))
                            {
                                Field.ChangeMessageVisibility(PlayField.MessageLabel.CountDownTime, false);
                                Field.ChangeMessageString(PlayField.MessageLabel.CountDownStart, "Start");
                            }
                            else
                            {
                                Field.ChangeMessageVisibility(PlayField.MessageLabel.CountDownStart, false);
                                GameState = GState.Running;
                                m_StopWatch.Reset();
                                m_StopWatch.Start();
                            }
                            break;
                        case GState.Running:
                            
                            m_ActiveMoles = Field.ActiveCharacterCount(CharacterSprite.CharacterType.Monty);
                            m_ActiveLuigis = Field.ActiveCharacterCount(CharacterSprite.CharacterType.Luigi);

                            // A mole is raised when fewer have appeared than 0.08t² + 1.2t, or
                            // when none are up; at 10 s that target is 8 + 12 = 20, at 30 s it is
                            // 108. A failed activation leaves the count unchanged.
                            if ((m_MoleCount < (0.08 * Math.Pow(m_CurrentTime, 2) + 1.2 * m_CurrentTime)) || (m_ActiveMoles <= 0))
                            {
                                if (Field.ActivateCharacter(CharacterSprite.CharacterType.Monty))
                                {
                                    m_MoleCount++;
                                }
                            }

                            // Each frame has a 2% chance of raising a Luigi while five or fewer
                            // are active, so a sixth can appear.
                            if ((m_Random.NextDouble() < .02) && (m_ActiveLuigis <= 5))
                            {
                                if (Field.ActivateCharacter(CharacterSprite.CharacterType.Luigi))
                                {
                                    m_LuigiCount++;
                                }
                            }

                            if (m_CurrentTime > 30)
                            {
                                QuitGame();
                                break;
                            }

                            // Counts down by rounding: at 0.4 s it shows 30, at 29.6 s it shows 0.
                            Field.ChangeMessageString(PlayField.MessageLabel.Time,(30 - Math.Round(m_CurrentTime, 0)).ToString());
                            Field.ChangeMessageString(PlayField.MessageLabel.Score, m_ScoreValue.ToString());

                            break;

                        case GState.GameComplete:
                            
                            // Zero marks the first GameComplete frame; the stop time is captured
                            // once, and the scores appear once more than one second has passed.
                            if (m_GameStopTime == 0)
                            {
                                m_GameStopTime = m_CurrentTime;
                            }
                            if ((m_CurrentTime - m_GameStopTime) > 1)
                            {
                                ShowHighScores();
                                m_GameStopTime = 0;
                                GameState = GState.HighScores;
                            }
                            break;
                        case GState.HighScores:
                            bool blink = false;
                            // The ceiling of the time picks the blink phase, which toggles each
                            // second: at 31.2 s it is 32, even, so the row is shown; at 32.5 s it
                            // is 33, so the row is hidden.
                            if (((int)Math.Ceiling(m_CurrentTime) % 2) == 0)
                            {
                                blink = true;
                            }
                            else
                            {
                                blink = false;
                            }
                            // A score at or above the fifth entry has an equal value in the list,
                            // and IndexOf finds the first such entry, so that row blinks; a lower
                            // score blinks in the sixth row.
                            if (m_ScoreValue >= (int)m_HighScores[4])
                            {
                                switch (m_HighScores.IndexOf(m_ScoreValue) + 1)
                                {
                                    case 1:
                                        Field.ChangeMessageVisibility(PlayField.MessageLabel.HighScore1, blink);
                                        break;
                                    case 2:
                                        Field.ChangeMessageVisibility(PlayField.MessageLabel.HighScore2, blink);
                                        break;
                                    case 3:
                                        Field.ChangeMessageVisibility(PlayField.MessageLabel.HighScore3, blink);
                                        break;
                                    case 4:
                                        Field.ChangeMessageVisibility(PlayField.MessageLabel.HighScore4, blink);
                                        break;
                                    case 5:
                                        Field.ChangeMessageVisibility(PlayField.MessageLabel.HighScore5, blink);
                                        break;

                                    default:
                                        break;
                                }
 
                            }
                            else
                            {
                                Field.ChangeMessageVisibility(PlayField.MessageLabel.HighScore6, blink);
                            }
                            break;
                    }
                }
            }
        }




        /// <summary>
        /// Disables timer1 so DoEvents cannot deliver a nested Tick, then runs frames until
        /// m_DrawingPaused is set. Each frame updates, redraws, invalidates and pumps messages, and
        /// the menu, mouse, focus and close handlers run during that pumping. It then busy-waits to
        /// fill a budget of Frequency / 25 ticks, which is 40 ms.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            timer1.Enabled = false;
            int frameRate = 25;
            double interval = Stopwatch.Frequency/ frameRate;
            while (!m_DrawingPaused)
            {
                m_FPS_Sw.Reset();
                m_FPS_Sw.Start();

                UpdateGame();
                Field.ClearForeground();
                Field.UpdatePositions();
                Field.DrawForeground();
                this.Invalidate();

                Application.DoEvents();
                m_FPS_Sw.Stop();

                m_CurrentFrameTime = m_FPS_Sw.ElapsedTicks;

                // Example: 15 ms of work leaves 25 ms to spin; work over 40 ms skips the wait, and
                // that frame runs long.
                double sleepTime = interval - m_CurrentFrameTime;

                if (sleepTime > 0)
                {
                    m_FPS_Sw.Reset();
                    m_FPS_Sw.Start();
                    do
                    {
                    } while (m_FPS_Sw.ElapsedTicks < sleepTime);
                    m_FPS_Sw.Stop();
                    m_CurrentFrameTime += m_FPS_Sw.ElapsedTicks;
                }

            }
            m_StopWatch.Stop();

            if (m_CloseAfterLoop)
            {
                Close();
            }
        }

        private void menuItem1_Click_1(object sender, EventArgs e)
        {
            if (m_GameLive)
            {
                if (m_DrawingPaused)
                {
                    ResumeGame();
                }
                else
                {
                    PauseGame();
                }
            }
            else
            {
                StartGame();
            }
            return;
        }

        /// <summary>
        /// Quits when a game is live; a paused game is resumed first so the loop runs again and
        /// UpdateGame can move on to the high-score display. Otherwise it shows the high scores.
        /// </summary>
        private void menuItem2_Click_1(object sender, EventArgs e)
        {
            if (m_GameLive)
            {
                if (m_DrawingPaused)
                {
                    ResumeGame();
                }
                QuitGame();
            }
            else
            {
                ShowHighScores();
            }
        }

        private void FormMain_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            m_DrawingPaused = true;
            // If the close is deferred, this runs a second time when the loop calls Close;
            // m_ScoreRecorded keeps the score from being inserted twice.
            SaveHighScores(true);
            // m_FPS_Sw runs only inside a frame. A close taken there would leave the quit that ends
            // Application.Run to the frame's DoEvents, so the loop closes the form once it stops.
            e.Cancel = m_CloseAfterLoop = m_FPS_Sw.IsRunning;
        }

        private void FormMain_LostFocus(object sender, EventArgs e)
        {
            // Pauses even when no game is live, which stops the frame loop while the form is in
            // the background.
            PauseGame();
        }

        private void FormMain_GotFocus(object sender, EventArgs e)
        {
            ResumeDrawing();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// timer1's 1 ms interval only sets how soon the first Tick follows each enable, because
        /// the handler then disables the timer and loops by itself.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new MainMenu();
            this.menuItem1 = new MenuItem();
            this.menuItem2 = new MenuItem();
            this.timer1 = new Timer();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItem1);
            this.mainMenu1.MenuItems.Add(this.menuItem2);
            // 
            // menuItem1
            // 
            this.menuItem1.Text = "Start Game";
            this.menuItem1.Click += new EventHandler(this.menuItem1_Click_1);
            // 
            // menuItem2
            // 
            this.menuItem2.Text = "Quit Game";
            this.menuItem2.Click += new EventHandler(this.menuItem2_Click_1);
            // 
            // timer1
            // 
            this.timer1.Interval = 1;
            this.timer1.Tick += new EventHandler(this.timer1_Tick);
            // 
            // FormMain
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new Size(240, 268);
            this.KeyPreview = true;
            this.Menu = this.mainMenu1;
            this.Name = "FormMain";
            this.Text = "Whack-A-Monty";
            this.Paint += new PaintEventHandler(this.FormMain_Paint);
            this.MouseDown += new MouseEventHandler(this.FormMain_MouseDown);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.FormMain_Closing);
            this.LostFocus += new EventHandler(this.FormMain_LostFocus);
            this.GotFocus += new EventHandler(this.FormMain_GotFocus);
            this.ResumeLayout(false);
        }

    }

}
