/*
 * Each test builds FormMain through Drive.Open, often seeding highscore.bin, and then plays a job
 * as a user would: menu clicks, taps, focus events and bursts of the frame loop through RunFrames.
 * Assertions read label strings, menu texts, sprite lists, the static FormMain.GameState and the
 * score file back through reflection. Game state and frame time are static and the loop runs on
 * real wall-clock time, so tests run one at a time and timed checks use ranges rather than exact
 * values. A round always begins with a click on menuItem1, and a label's text is only checked once
 * a frame or click has had a chance to set it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Windows.Forms;
using WAMTest1;
using Xunit;
using Label = WAMTest1.PlayField.MessageLabel;

namespace WhackAMonty.Tests
{
    /// <summary>
    /// One test a job of ../shared/JOBS.md, through the form as the program builds it.
    /// </summary>
    public class JobTests
    {
        [Fact]
        public void StartShowsTheBoardTheFlowersAndTheTexts()
        {
            // The first of the five stored scores, 7, is the one the bottom line is expected to
            // show.
            FormMain form = Drive.Open("7\n5\n3\n2\n1\n");
            // A tenth of a second of frames is enough for the loop to draw at least one full
            // screen into ForeBuffer.
            Drive.RunFrames(form, 100);

            Bitmap screen = (Bitmap)Drive.Get(Drive.Get(form, "Field"), "ForeBuffer");
            // The back image is drawn with no offset, so its pixel matches the screen at the same
            // coordinates.
            Assert.Equal(((Bitmap)PlayField.Back.ActiveImage()).GetPixel(120, 30), screen.GetPixel(120, 30));
            // The board and the four flowers, each where InitializeResources put it.
            foreach (BackSprite s in Drive.Sprites(form, "BackgroundSprites"))
            {
                // Integer halves of the sprite's width and height give its centre, both on screen
                // and inside its own image.
                Point middle = new Point(s.SpriteRect.X + s.Width / 2, s.SpriteRect.Y + s.Height / 2);
                Assert.Equal(((Bitmap)s.ActiveImage()).GetPixel(s.Width / 2, s.Height / 2), screen.GetPixel(middle.X, middle.Y));
            }
            Assert.Equal(5, Drive.Sprites(form, "BackgroundSprites").Count);
            Assert.Equal("Click 'Start Game' To Begin!", Drive.Label(form, Label.NewGame).MessageString);
            Assert.Equal("High Score: 7", Drive.Label(form, Label.HighScoreBottom).MessageString);
            Assert.All(new[] { Label.NewGame, Label.HighScoreBottom, Label.Help, Label.Exit }, l => Assert.True(Drive.Shown(form, l)));
            Assert.Equal("Start Game", Drive.Menu(form, "menuItem1"));
            Assert.Equal("High Scores", Drive.Menu(form, "menuItem2"));
        }

        [Fact]
        public void StartGameCountsDownThenPlaysThirtySecondsUntilTimeRunsOut()
        {
            // With no score file, every stored score starts at zero.
            FormMain form = Drive.Open(null);
            // The same ArrayList stays in the field, so this reference still sees the characters
            // once play begins.
            ArrayList characters = Drive.Sprites(form, "CharacterSprites");
            Drive.Click(form, "menuItem1");
            Assert.Equal("Pause Game", Drive.Menu(form, "menuItem1"));

            // The frame loop waits out each 40 ms frame and times it as long as it lasted.
            long frameSoFar = 0;
            var restOfFrame = new Stopwatch();
            // The callback runs at the stop time: it records how long the current frame has run so
            // far and starts timing what remains until RunFrames returns.
            Drive.RunFrames(form, 300, () => { frameSoFar = ((Stopwatch)Drive.Get(form, "m_FPS_Sw")).ElapsedTicks; restOfFrame.Start(); });
            restOfFrame.Stop();
            // The lower bound is one 40 ms frame in Stopwatch ticks, for example 400,000 at
            // 10,000,000 ticks a second. The upper bound is the frame's whole measured length, so
            // the recorded frame time can be no longer than the frame really took.
            Assert.InRange(FormMain.m_CurrentFrameTime, Stopwatch.Frequency / 25, frameSoFar + restOfFrame.ElapsedTicks);
            Assert.Equal("3", Drive.Label(form, Label.CountDownTime).MessageString);
            // At 3.3 s the countdown has reached its "Start" text, but the state has not yet moved
            // on to Running.
            Drive.RunFrames(form, 3000);
            Assert.Equal("Start", Drive.Label(form, Label.CountDownStart).MessageString);
            Assert.Equal(FormMain.GState.StartCountDown, FormMain.GameState);

            Drive.RunFrames(form, 2700);
            Assert.Equal(FormMain.GState.Running, FormMain.GameState);
            // The Time label counts down from thirty. Accepting 27 to 29 allows for the exact
            // moment play began, roughly 2.7 s earlier.
            Assert.InRange(int.Parse(Drive.Label(form, Label.Time).MessageString), 27, 29);
            Assert.Contains(characters.Cast<CharacterSprite>(), c => c.Visible);

            // By now more than thirty seconds of play have passed, so the round is over, and with
            // no taps the score stays at 0.
            Drive.RunFrames(form, 28500);
            Assert.Equal(FormMain.GState.GameComplete, FormMain.GameState);
            Assert.Equal("Game Over! Score: 0", Drive.Label(form, Label.FinalScore).MessageString);
            Assert.False(Drive.Shown(form, Label.Time));
            // These counters must have reached these lower bounds during a full round. The upper
            // bound of 1000 only keeps the range finite.
            Assert.InRange((int)Drive.Get(form, "m_MoleCount"), 21, 1000);
            Assert.InRange((int)Drive.Get(form, "m_LuigiCount"), 1, 1000);

            // About a second after game over, the form moves on to the high score table by itself.
            Drive.RunFrames(form, 1200);
            Assert.Equal(FormMain.GState.HighScores, FormMain.GameState);
        }

        static CharacterSprite Risen(FormMain form, CharacterSprite.CharacterType type)
        {
            // Requiring a height above 5 pixels means a tap at the centre lands on visible sprite.
            // First throws if no character of that type is up.
            return Drive.Sprites(form, "CharacterSprites").Cast<CharacterSprite>().First(c => c.Visible && !c.IsHit() && c.Character == type && c.SpriteRect.Height > 5);
        }

        static void TapMiddle(FormMain form, CharacterSprite c)
        {
            Drive.Tap(form, c.SpriteRect.X + c.SpriteRect.Width / 2, c.SpriteRect.Y + c.SpriteRect.Height / 2);
        }

        static PointSprite MarkerOf(FormMain form, CharacterSprite c)
        {
            // Score markers are paired with characters by position, so a character's marker sits
            // at the same index in ForegroundSprites.
            return (PointSprite)Drive.Sprites(form, "ForegroundSprites")[Drive.Sprites(form, "CharacterSprites").IndexOf(c)];
        }

        [Fact]
        public void TappingARisenCharacterHitsItAndScores()
        {
            FormMain form = Drive.Open(null);
            PlayField field = (PlayField)Drive.Get(form, "Field");
            Drive.Click(form, "menuItem1");
            // Setting the state directly skips the countdown, so characters can be raised right
            // away.
            FormMain.GameState = FormMain.GState.Running;
            // Two Luigis are raised by hand because the test taps a Luigi twice, and each hit one
            // no longer counts as risen.
            field.ActivateCharacter(CharacterSprite.CharacterType.Luigi);
            field.ActivateCharacter(CharacterSprite.CharacterType.Luigi);
            Drive.RunFrames(form, 1000);

            // This point is clear of every hole, so the tap hits nothing and the score stays
            // unchanged.
            Drive.Tap(form, 120, 5);
            Assert.Equal(0, Drive.Get(form, "m_ScoreValue"));
            Assert.DoesNotContain(Drive.Sprites(form, "CharacterSprites").Cast<CharacterSprite>(), c => c.IsHit());

            CharacterSprite mole = Risen(form, CharacterSprite.CharacterType.Monty);
            TapMiddle(form, mole);
            Assert.Equal(1, Drive.Get(form, "m_ScoreValue"));
            // Image 1 is the Monty hit image, and image 3 is the Luigi one, as checked below.
            Assert.Same(mole.Images[1], mole.ActiveImage());
            Assert.True(MarkerOf(form, mole).Visible);
            Assert.Equal(PointSprite.PointValues.PlusOne, MarkerOf(form, mole).PointValue);

            CharacterSprite luigi = Risen(form, CharacterSprite.CharacterType.Luigi);
            TapMiddle(form, luigi);
            // 1 minus 3 gives 0, not -2, so the score stops at zero. The next Luigi tap takes 4
            // down to 1.
            Assert.Equal(0, Drive.Get(form, "m_ScoreValue"));
            Assert.Same(luigi.Images[3], luigi.ActiveImage());
            Assert.Equal(PointSprite.PointValues.MinusThree, MarkerOf(form, luigi).PointValue);

            Drive.Set(form, "m_ScoreValue", 4);
            TapMiddle(form, Risen(form, CharacterSprite.CharacterType.Luigi));
            Assert.Equal(1, Drive.Get(form, "m_ScoreValue"));
            // The Score label only picks up the new value when a frame runs.
            Drive.RunFrames(form, 100);
            Assert.Equal("1", Drive.Label(form, Label.Score).MessageString);
        }

        [Fact]
        public void PauseStopsTheClockAndResumeGoesOnFromTheSameTime()
        {
            FormMain form = Drive.Open(null);
            var clock = (System.Diagnostics.Stopwatch)Drive.Get(form, "m_StopWatch");
            Drive.Click(form, "menuItem1");
            // The pause click arrives inside the frame loop. menuItem1 then reads "Resume Game"
            // and the loop stops.
            Drive.RunFrames(form, 500, () => Drive.Click(form, "menuItem1"));
            Assert.Equal("Resume Game", Drive.Menu(form, "menuItem1"));
            Assert.True(Drive.Shown(form, Label.Paused));
            long paused = clock.ElapsedMilliseconds;
            Thread.Sleep(300);
            // The game clock must stand still while paused, so 300 ms of sleep adds nothing to it.
            Assert.Equal(paused, clock.ElapsedMilliseconds);

            Drive.Click(form, "menuItem1");
            Assert.Equal("Pause Game", Drive.Menu(form, "menuItem1"));
            Assert.False(Drive.Shown(form, Label.Paused));
            Assert.True(((System.Windows.Forms.Timer)Drive.Get(form, "timer1")).Enabled);
            // Resuming restarts timer1 but runs no frames here, so the clock is still within 100
            // ms of where it stopped.
            Assert.InRange(clock.ElapsedMilliseconds, paused, paused + 100);
        }

        /// <summary>
        /// Against stored scores 10, 8, 5, 3 and 1, a 6 ranks third, behind 10 and 8. A 0 ranks
        /// below all five and goes in the sixth row.
        /// </summary>
        [Theory]
        [InlineData(6, (int)Label.HighScore3)]
        [InlineData(0, (int)Label.HighScore6)]
        public void QuitGameEndsTheRoundAndTheScoreBlinksInItsPlace(int score, int entry)
        {
            Label place = (Label)entry;
            FormMain form = Drive.Open("10\n8\n5\n3\n1\n");
            Drive.Click(form, "menuItem1");
            // During a round menuItem2 ends it, and both menu texts go back to their title-screen
            // wording.
            Drive.RunFrames(form, 200, () => { Drive.Set(form, "m_ScoreValue", score); Drive.Click(form, "menuItem2"); });
            Assert.Equal("Game Over! Score: " + score, Drive.Label(form, Label.FinalScore).MessageString);
            Assert.Equal("Start Game", Drive.Menu(form, "menuItem1"));
            Assert.Equal("High Scores", Drive.Menu(form, "menuItem2"));

            Drive.RunFrames(form, 1300);
            Assert.Equal(FormMain.GState.HighScores, FormMain.GameState);
            Assert.Equal(score.ToString(), Drive.Label(form, place).MessageString);
            // Over 2.5 s, sampled every 100 ms, the new score's row must be seen both shown and
            // hidden, which shows it blinks. The top row must stay shown throughout.
            var seen = new HashSet<bool>();
            for (int i = 0; i < 25; i++)
            {
                Drive.RunFrames(form, 100);
                seen.Add(Drive.Shown(form, place));
                Assert.True(Drive.Shown(form, Label.HighScore1));
            }
            Assert.Equal(2, seen.Count);
        }

        [Fact]
        public void HighScoresMenuShowsTheTopFive()
        {
            FormMain form = Drive.Open("9\n7\n5\n3\n1\n");
            Drive.Click(form, "menuItem2");
            Drive.RunFrames(form, 100);
            Assert.True(Drive.Shown(form, Label.HighScoreLabel));
            Label[] table = { Label.HighScore1, Label.HighScore2, Label.HighScore3, Label.HighScore4, Label.HighScore5 };
            Assert.Equal(new[] { "9", "7", "5", "3", "1" }, table.Select(l => Drive.Label(form, l).MessageString));
            Assert.All(table, l => Assert.True(Drive.Shown(form, l)));
            // With no round just played, the sixth row stays hidden.
            Assert.False(Drive.Shown(form, Label.HighScore6));
        }

        [Fact]
        public void ClosingSavesTheTopFiveOnceAndTheNextStartReadsThem()
        {
            FormMain form = Drive.Open("9\n7\n5\n3\n1\n");
            Drive.Click(form, "menuItem1");
            // Quitting with 12 puts it first and pushes the lowest score, 1, out of the five.
            Drive.Set(form, "m_ScoreValue", 12);
            Drive.Click(form, "menuItem2");
            form.Close();
            Assert.Equal(new[] { "12", "9", "7", "5", "3" }, File.ReadAllLines(Drive.ScoreFile));

            // Opening again rewrites the file with the same text and reads it, so the bottom line
            // shows the new best.
            FormMain next = Drive.Open(File.ReadAllText(Drive.ScoreFile));
            Assert.Equal("High Score: 12", Drive.Label(next, Label.HighScoreBottom).MessageString);
        }

        [Theory]
        [InlineData(null, "0")]
        [InlineData("4\n", "4")]
        [InlineData("four\n", "0")]
        public void AMissingShortOrBadFileGivesZeros(string file, string first)
        {
            FormMain form = Drive.Open(file);
            // The click alone fills the table's labels, so no frames need to run.
            Drive.Click(form, "menuItem2");
            Assert.Equal(first, Drive.Label(form, Label.HighScore1).MessageString);
            Assert.All(new[] { Label.HighScore2, Label.HighScore3, Label.HighScore4, Label.HighScore5 }, l => Assert.Equal("0", Drive.Label(form, l).MessageString));
        }

        [Fact]
        public void QuestionMarkShowsTheHelp()
        {
            FormMain form = Drive.Open(null);
            // The question mark sits at the bottom left. The tap opens a modal box that
            // TapAndAnswer finds and closes with OK.
            string[] box = Drive.TapAndAnswer(form, 5, 258, DialogResult.OK);
            Assert.Equal("Whack-A-Monty Help", box[0]);
            Assert.Contains("Moles are +1", box[1]);
            Assert.Contains("Luigis are -3", box[1]);
            Assert.Contains("Version: " + typeof(FormMain).Assembly.GetName().Version, box[1]);
        }

        [Theory]
        [InlineData(DialogResult.OK)]
        [InlineData(DialogResult.Cancel)]
        public void XAsksAndOnOkSavesAndCloses(DialogResult answer)
        {
            FormMain form = Drive.Open(null);
            Drive.Click(form, "menuItem1");
            string[] box = null;
            bool loopStopping = false;
            Drive.RunFrames(form, 200, () =>
            {
                Drive.Set(form, "m_ScoreValue", 4);
                // The exit tap at the bottom right is made inside a frame, as a user would make it
                // during play.
                box = Drive.TapAndAnswer(form, 235, 258, answer);
                // Read right after the answer, while the frame loop is still inside its call.
                loopStopping = (bool)Drive.Get(form, "m_DrawingPaused");
            });
            Assert.Equal("Are you sure you want to Exit?", box[1]);
            Assert.Equal(answer == DialogResult.OK, loopStopping);
            Assert.Equal(answer == DialogResult.OK, form.IsDisposed);
            // Open(null) deleted the file, so it only exists if the OK path saved the scores.
            Assert.Equal(answer == DialogResult.OK, File.Exists(Drive.ScoreFile));
            if (answer == DialogResult.OK)
            {
                Assert.Equal("4", File.ReadAllLines(Drive.ScoreFile)[0]);
            }
            else
            {
                // After Cancel the round is still live and unpaused.
                Assert.Equal("Pause Game", Drive.Menu(form, "menuItem1"));
            }
        }

        [Fact]
        public void ClosingInsideAFrameWaitsForTheLoopThenSavesAndCloses()
        {
            FormMain form = Drive.Open(null);
            bool closedInFrame = true;
            bool loopStopping = false;
            Drive.RunFrames(form, 200, () =>
            {
                form.Close();
                // Close made inside a frame does not dispose the form at once. The form is only
                // disposed after the loop has returned.
                closedInFrame = form.IsDisposed;
                // A focus return during the close must not start drawing again.
                Drive.Call(form, "FormMain_GotFocus", form, EventArgs.Empty);
                loopStopping = (bool)Drive.Get(form, "m_DrawingPaused");
            });
            Assert.False(closedInFrame);
            Assert.True(loopStopping);
            Assert.True(form.IsDisposed);
            Assert.True(File.Exists(Drive.ScoreFile));
        }

        [Fact]
        public void LosingFocusPausesALiveGameAndOtherwiseDrawingGoesOnWhenItReturns()
        {
            FormMain form = Drive.Open(null);
            var timer1 = (System.Windows.Forms.Timer)Drive.Get(form, "timer1");
            // With no round live, losing focus only pauses drawing, and getting it back resumes
            // drawing and re-enables timer1.
            Drive.Call(form, "FormMain_LostFocus", form, EventArgs.Empty);
            Assert.True((bool)Drive.Get(form, "m_DrawingPaused"));
            Drive.Call(form, "FormMain_GotFocus", form, EventArgs.Empty);
            Assert.False((bool)Drive.Get(form, "m_DrawingPaused"));
            Assert.True(timer1.Enabled);

            // timer1 is disabled first, so finding it still disabled below shows that the focus
            // return did not restart it.
            timer1.Enabled = false;
            Drive.Click(form, "menuItem1");
            // In a live round, losing focus pauses the game itself, and getting focus back leaves
            // it paused.
            Drive.Call(form, "FormMain_LostFocus", form, EventArgs.Empty);
            Drive.Call(form, "FormMain_GotFocus", form, EventArgs.Empty);
            Assert.Equal("Resume Game", Drive.Menu(form, "menuItem1"));
            Assert.True(Drive.Shown(form, Label.Paused));
            Assert.False(timer1.Enabled);
        }

        [Fact]
        public void PlayHandsTheClipToPlaySoundUnlessSoundIsOff()
        {
            string output = Path.Combine(Path.GetTempPath(), "wam-sound-out.wav");
            File.Delete(output);
            // With this variable set, Play writes the clip's bytes to the named file, which lets
            // the test compare them.
            Environment.SetEnvironmentVariable("WAM_SOUND_OUT", output);
            var clip = new MemoryStream();
            var w = new BinaryWriter(clip);
            // The clip is a minimal 8-bit mono PCM WAV at 8000 Hz with four data bytes. RIFF's
            // size of 40 counts "WAVE" (4), the fmt chunk (8+16) and the data chunk (8+4).
            w.Write("RIFF".ToCharArray()); w.Write(40); w.Write("WAVEfmt ".ToCharArray()); w.Write(16);
            w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(8000); w.Write((short)1); w.Write((short)8);
            w.Write("data".ToCharArray()); w.Write(4); w.Write(new byte[] { 1, 2, 3, 4 });

            // Sound.Enabled is static. While it is false, Play writes nothing.
            Sound.Enabled = false;
            new Sound(new MemoryStream(clip.ToArray())).Play();
            Assert.False(File.Exists(output));
            Sound.Enabled = true;
            new Sound(new MemoryStream(clip.ToArray())).Play();
            Assert.Equal(clip.ToArray(), File.ReadAllBytes(output));
        }
    }
}
