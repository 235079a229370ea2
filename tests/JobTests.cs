/*
 * Plays whole games through the Game helper. Each test starts a form, presses keys and paints
 * frames, then reads the form's private fields, ships and planets by reflection. The stub renderer
 * draws into a real back buffer, so pixels can be checked. Timed steps are forced by moving the
 * stored explosion start back.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Microsoft.DirectX.AudioVideoPlayback;
using Microsoft.DirectX.Direct3D;
using Xunit;

namespace BattleGods.Tests
{
    public class JobTests
    {
        [Fact]
        public void StartShowsTheMenuPagesWithMusicAndEscapeCloses()
        {
            Form1 form = Game.Start();
            // The stub device sizes a full-screen window to its back buffer, so the client size
            // shows the buffer size the form asked for.
            Assert.Equal(new Size(Form1.ScreenWidth, Form1.ScreenHeight), form.ClientSize);
            Assert.Equal(0, Game.Get<int>(form, "state"));
            Assert.False(Game.Get<Audio>(form, "mp3").Stopped);
            Assert.Same(Game.Get<Texture>(form, "menu1"), Game.Get<Texture>(form, "menu"));

            Game.Key(form, Keys.D2);
            Assert.Same(Game.Get<Texture>(form, "menu2"), Game.Get<Texture>(form, "menu"));
            Game.Key(form, Keys.M);
            Assert.Same(Game.Get<Texture>(form, "menu1"), Game.Get<Texture>(form, "menu"));
            Game.Paint(form);

            // Escape on the menu closes the form, which disposes it, so this test needs no using
            // block.
            Game.Key(form, Keys.Escape);
            Assert.True(form.IsDisposed);
        }

        [Fact]
        public void StartStopsOnAMissingMediaFileAndNamesIt()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            try
            {
                // Every file in the output folder except ship.tga is copied, so only that one file
                // is missing.
                foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory))
                {
                    if (Path.GetFileName(file) != "ship.tga")
                    {
                        File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
                    }
                }
                // Start makes the copy the working directory. The stub loader reads the file with
                // File.ReadAllBytes, whose FileNotFoundException message carries the path.
                FileNotFoundException error = Assert.Throws<FileNotFoundException>(() => Game.Start(folder));
                Assert.Contains("ship.tga", error.Message);
            }
            finally
            {
                // Start left the working directory inside the folder, and a directory in use as
                // the current one cannot be deleted, so it is reset first.
                Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void PilotingReversesLaunchesAndDocks()
        {
            using (Form1 form = Game.StartRound())
            {
                Ship[] ship = Game.Ships(form);
                double speed = Game.Get<double>(ship[0], "speed");
                // S flips player one's orbit: the speed keeps its size and its sign is reversed.
                Game.Key(form, Keys.S);
                Assert.Equal(-speed, Game.Get<double>(ship[0], "speed"));

                Game.Key(form, Keys.A);
                Game.Key(form, Keys.NumPad1);
                Assert.False(ship[0].Docked);
                Assert.False(ship[1].Docked);

                Planet target = Array.Find(Game.Planets(form), p => p.Name != ship[0].PlanetName);
                // With its orbit speed at 0 the target keeps still, so the ship stays 10 pixels
                // from its centre when the paint runs.
                Game.Set(target, "speed", 0.0);
                Game.Place(ship[0], target.Center.X + 10, target.Center.Y);
                Game.Paint(form);
                Assert.True(ship[0].Docked);
                Assert.Equal(target.Name, ship[0].PlanetName);
                // Docking claims the planet for side 1, which is player one's.
                Assert.Equal(1, target.Side);

                // Player two's ship is the sheet's second 7-pixel sprite; a red third lies beside it.
                Bitmap sheet = new Bitmap(21, 7);
                using (Graphics art = Graphics.FromImage(sheet))
                {
                    art.Clear(Color.Lime);
                    art.FillRectangle(Brushes.Red, 14, 0, 7, 7);
                }
                // The stub texture's internal bitmap is swapped for this sheet, so the next paint
                // draws from known colours.
                Game.Set(Game.Get<Texture>(form, "shipTexture"), "image", sheet);
                Game.Paint(form);
                Bitmap screen = Game.Get<Bitmap>(Game.Get<object>(form, "device"), "backBuffer");
                int x = (int)ship[1].XPosition, y = (int)ship[1].YPosition;
                // Lime at the ship's position, with no red 7 pixels to its right, shows that the
                // second 7-pixel frame was drawn there and the third was not.
                Assert.Equal(Color.Lime.ToArgb(), screen.GetPixel(x, y).ToArgb());
                Color beside = screen.GetPixel(x + 7, y);
                Assert.False(beside.R > 200 && beside.G < 50, beside.ToString());
            }
        }

        [Fact]
        public void ClaimingFillsTheSlotsAndDrawsEachPlayersTrap()
        {
            using (Form1 form = Game.StartRound())
            {
                Ship[] ship = Game.Ships(form);
                Planet[] planet = Game.Planets(form);
                // D is player one's claim key, and NumPad3 is player two's.
                Claim(form, ship[0], Keys.D, planet[0]);
                Assert.Same(planet[0], ship[0].Trap[0]);
                Assert.True(planet[0].Taken);
                Claim(form, ship[1], Keys.NumPad3, planet[0]);
                Assert.Equal("None", ship[1].Trap[0].Name);

                Claim(form, ship[0], Keys.D, planet[1], planet[2]);
                Claim(form, ship[1], Keys.NumPad3, planet[3], planet[4], planet[5]);
                // Each player now has three successful claims, which fill all three slots and set
                // TrapSet.
                Assert.True(ship[0].TrapSet);
                Assert.True(ship[1].TrapSet);

                // Each trap lies in a black corner of a side panel that no planet or ship reaches.
                Game.Place(planet[0], 1010, 400);
                Game.Place(planet[1], 1010, 760);
                Game.Place(planet[2], 900, 760);
                Game.Place(planet[3], 14, 400);
                Game.Place(planet[4], 14, 760);
                Game.Place(planet[5], 124, 760);
                Game.Paint(form);
                Bitmap screen = Game.Get<Bitmap>(Game.Get<object>(form, "device"), "backBuffer");
                // Player one's triangle is (1010,400), (1010,760), (900,760). At y 640 its slanted
                // edge sits at x ≈ 936.7, so 973 is inside. Player two's mirror has its edge at x
                // ≈ 50.7, so 51 is just inside.
                Color red = screen.GetPixel(973, 640);
                Color blue = screen.GetPixel(51, 640);
                Assert.True(red.R > 100 && red.G < 50 && red.B < 50, red.ToString());
                Assert.True(blue.B > 100 && blue.R < 50 && blue.G < 50, blue.ToString());
            }
        }

        [Fact]
        public void TrapWearsDownTheRivalAndItsPlanets()
        {
            using (Form1 form = Game.StartRound())
            {
                Ship[] ship = Game.Ships(form);
                Planet[] planet = Game.Planets(form);
                Claim(form, ship[0], Keys.D, planet[0], planet[1], planet[2]);
                Claim(form, ship[1], Keys.NumPad3, planet[3]);

                PlaceTrapAroundRival(planet, ship[1]);
                Game.Paint(form);
                // After one frame inside the trap, the rival ship and its planet have each lost 1
                // health, and player one's corner planet 0 has lost 0.3.
                Assert.Equal(99f, ship[1].Health);
                Assert.Equal(99f, planet[3].Health);
                Assert.Equal(100f - 0.3f, planet[0].Health);

                PlaceTrapAroundRival(planet, ship[1]);
                // At 0.5 health, one more loss of 1 destroys planet 3. It is then expected back at
                // full health, unclaimed, and gone from player two's first slot.
                planet[3].Health = 0.5f;
                Game.Paint(form);
                Assert.Equal(100f, planet[3].Health);
                Assert.False(planet[3].Taken);
                Assert.Equal("None", ship[1].Trap[0].Name);

                // A corner of player one's own trap falling below zero empties that slot, so the
                // trap is no longer set.
                planet[0].Health = -1;
                Game.Paint(form);
                Assert.Equal("None", ship[0].Trap[0].Name);
                Assert.False(ship[0].TrapSet);
                Assert.False(planet[0].Taken);
            }
        }

        [Fact]
        public void DestroyedShipEndsTheRoundAndANewOneFollows()
        {
            using (Form1 form = Game.StartRound())
            {
                Ship[] ship = Game.Ships(form);
                ship[1].Health = -1;
                Game.Paint(form);
                Assert.Equal(2, Game.Get<int>(form, "state"));
                // CheckShipsHealth sets Exploding to 1, so a value above 1 shows that the same
                // paint also advanced the explosion.
                Assert.True(ship[1].Exploding > 1f);
                Assert.Equal("Decebal", Game.Get<string>(form, "winner"));
                Assert.Equal(new[] { 1, 0 }, Game.Get<int[]>(form, "score"));

                // Moving the explosion's start 3000 ms back on the TickCount clock lets the next
                // paint treat it as over. A new round then starts with fresh ships and the score
                // kept.
                Game.Set(form, "explosionTime", Environment.TickCount - 3000);
                Game.Paint(form);
                Assert.Equal(1, Game.Get<int>(form, "state"));
                Assert.Equal(100f, Game.Ships(form)[1].Health);
                Assert.Equal(new[] { 1, 0 }, Game.Get<int[]>(form, "score"));
            }
        }

        [Fact]
        public void FifthWinEndsTheMatchAndResetsTheScore()
        {
            using (Form1 form = Game.StartRound())
            {
                // The score array comes back by reference, so this write sets the form's own score
                // to one win short of five.
                Game.Get<int[]>(form, "score")[1] = 4;
                Game.Ships(form)[0].Health = -1;
                Game.Paint(form);
                Assert.Equal(3, Game.Get<int>(form, "state"));
                Assert.Equal("Anubis", Game.Get<string>(form, "winner"));

                // After this longer wait, the end of the match gives way to a new round at 0 to 0.
                Game.Set(form, "explosionTime", Environment.TickCount - 5000);
                Game.Paint(form);
                Assert.Equal(1, Game.Get<int>(form, "state"));
                Assert.Equal(new[] { 0, 0 }, Game.Get<int[]>(form, "score"));
            }
        }

        [Fact]
        public void RestartKeepsTheScoreAndEscapeLeavesForTheMenu()
        {
            using (Form1 form = Game.StartRound())
            {
                Game.Get<int[]>(form, "score")[0] = 2;
                Ship first = Game.Ships(form)[0];
                Game.Key(form, Keys.R);
                Assert.NotSame(first, Game.Ships(form)[0]);
                Assert.Equal(new[] { 2, 0 }, Game.Get<int[]>(form, "score"));

                // Escape during a round returns to the menu: state 0, score cleared, round music
                // stopped, menu music playing and the first page shown.
                Game.Key(form, Keys.Escape);
                Assert.Equal(0, Game.Get<int>(form, "state"));
                Assert.Equal(new[] { 0, 0 }, Game.Get<int[]>(form, "score"));
                Assert.True(Game.Get<Audio>(form, "mp3track").Stopped);
                Assert.False(Game.Get<Audio>(form, "mp3").Stopped);
                Assert.Same(Game.Get<Texture>(form, "menu1"), Game.Get<Texture>(form, "menu"));
            }
        }

        [Fact]
        public void MusicPlaysForEachPhaseAndRestartsWhenStopped()
        {
            using (Form1 form = Game.Start())
            {
                Audio menuMusic = Game.Get<Audio>(form, "mp3");
                Audio track = Game.Get<Audio>(form, "mp3track");
                // Stopping the player and moving its position imitates the music ending. The next
                // paint must restart it from 0.
                menuMusic.Stop();
                menuMusic.CurrentPosition = 5;
                Game.Paint(form);
                Assert.False(menuMusic.Stopped);
                Assert.Equal(0, menuMusic.CurrentPosition);

                // D1 swaps the menu music for the round track at volume -300, which is 3 dB down
                // in the stub's hundredths of a decibel.
                Game.Key(form, Keys.D1);
                Assert.True(menuMusic.Stopped);
                Assert.False(track.Stopped);
                Assert.Equal(-300, track.Volume);
                track.Stop();
                track.CurrentPosition = 5;
                Game.Paint(form);
                Assert.False(track.Stopped);
                Assert.Equal(0, track.CurrentPosition);
            }
        }

        /// <summary>
        /// Docks the ship on each planet in turn, as far as the claim key is concerned, and
        /// presses that key.
        /// </summary>
        private static void Claim(Form1 form, Ship ship, Keys key, params Planet[] planets)
        {
            foreach (Planet planet in planets)
            {
                // Setting the ship's planet field puts the ship at that planet for the claim key,
                // so several claims run in order without flying.
                Game.Set(ship, "planet", planet);
                Game.Key(form, key);
            }
        }

        /// <summary>
        /// Puts the corners of player one's trap around the rival ship and its claimed planet 3.
        /// </summary>
        private static void PlaceTrapAroundRival(Planet[] planet, Ship rival)
        {
            // The triangle (300,150), (700,150), (500,650) holds the rival at (500,350) and planet
            // 3 at (500,300).
            Game.Place(planet[0], 300, 150);
            Game.Place(planet[1], 700, 150);
            Game.Place(planet[2], 500, 650);
            Game.Place(planet[3], 500, 300);
            Game.Place(rival, 500, 350);
        }
    }
}
