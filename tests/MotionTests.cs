/*
 * Each test takes the first character or score marker from a freshly opened form and fixes the
 * frame time at one 25 fps frame, so every UpdatePosition call moves the sprite by one 40 ms step.
 * After activating the sprite, the test calls UpdatePosition until the sprite hides, records Y
 * after each call, and checks the path's shape: how far it goes, how long it holds and which way
 * it moves.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using WAMTest1;
using Xunit;

namespace WhackAMonty.Tests
{
    /// <summary>
    /// How the characters and the score markers of the form's first hole move, an update at a
    /// time at 25 frames a second.
    /// </summary>
    public class MotionTests
    {
        static List<float> UpdateUntilHidden(ForeSprite sprite)
        {
            var ys = new List<float>();
            // The 1000-update cap ends the loop even if the sprite never hides. The assertions
            // below then fail.
            while (sprite.Visible && ys.Count < 1000)
            {
                // The cast picks the UpdatePosition of the sprite's own type.
                if (sprite is CharacterSprite)
                {
                    ((CharacterSprite)sprite).UpdatePosition();
                }
                else
                {
                    ((PointSprite)sprite).UpdatePosition();
                }
                ys.Add(sprite.Y);
            }
            Assert.False(sprite.Visible);
            Assert.Equal(sprite.StartY, sprite.Y);
            return ys;
        }

        static T FirstOf<T>(string list)
        {
            // Set before Open, so every update that follows advances by exactly one 40 ms frame.
            FormMain.m_CurrentFrameTime = Stopwatch.Frequency / 25;
            return (T)Drive.Sprites(Drive.Open(null), list)[0];
        }

        [Fact]
        public void ACharacterRisesOutOfItsHoleWaitsAndSinks()
        {
            CharacterSprite mole = FirstOf<CharacterSprite>("CharacterSprites");
            mole.Activate(CharacterSprite.CharacterType.Monty);
            // A freshly activated character starts with zero height, entirely inside its hole.
            Assert.Equal(0, mole.SpriteRect.Height);

            List<float> ys = UpdateUntilHidden(mole);
            float top = ys.Min();
            // The top is more than a full image height above the start, so the character comes
            // fully out of the hole.
            Assert.True(top < mole.StartY - ((System.Drawing.Image)mole.Images[0]).Height);
            Assert.Equal(24, ys.Count(y => y == top));
            // Before the top, Y never increases, so the character only rises. After the top, Y
            // never decreases, so it only sinks.
            Assert.True(ys.Take(ys.IndexOf(top)).SequenceEqual(ys.Take(ys.IndexOf(top)).OrderByDescending(y => y)));
            Assert.True(ys.Skip(ys.LastIndexOf(top)).SequenceEqual(ys.Skip(ys.LastIndexOf(top)).OrderBy(y => y)));
        }

        [Fact]
        public void AHitCharacterShowsItsHitImageStopsThenSinksFourTimesAsFast()
        {
            CharacterSprite luigi = FirstOf<CharacterSprite>("CharacterSprites");
            luigi.Activate(CharacterSprite.CharacterType.Luigi);
            for (int i = 0; i < 10; i++)
            {
                luigi.UpdatePosition();
            }
            float hitAt = luigi.Y;
            luigi.MouseHit();
            Assert.Same(luigi.Images[3], luigi.ActiveImage());

            List<float> ys = UpdateUntilHidden(luigi);
            // Hit after ten updates, the Luigi stays at that height for 11 updates.
            Assert.Equal(11, ys.Count(y => y == hitAt));
            // The first sinking step must be 4 × 40/36 ≈ 4.44 pixels, within 0.01.
            Assert.InRange(ys[11] - ys[10], 4 * 1000f / 25 / 36 - 0.01f, 4 * 1000f / 25 / 36 + 0.01f);
        }

        [Theory]
        [InlineData((int)PointSprite.PointValues.PlusOne, -1)]
        [InlineData((int)PointSprite.PointValues.MinusThree, 1)]
        public void AMarkerMovesSeventeenPixelsHoldsAndHides(int pointValue, int direction)
        {
            var value = (PointSprite.PointValues)pointValue;
            PointSprite marker = FirstOf<PointSprite>("ForegroundSprites");
            marker.Activate(value);
            // The marker's image index equals its point value.
            Assert.Same(marker.Images[(int)value], marker.ActiveImage());

            List<float> ys = UpdateUntilHidden(marker);
            float far = direction < 0 ? ys.Min() : ys.Max();
            // direction is -1 for PlusOne, so that marker goes up, and +1 for MinusThree, so that
            // one goes down. Either way it must move 17.01 to 20 pixels.
            Assert.InRange(direction * (far - marker.StartY), 17.01f, 20f);
            Assert.Equal(13, ys.Count(y => y == far));
        }
    }
}
