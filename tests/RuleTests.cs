/*
 * Checks Planet, Ship and Form1 rules one call at a time with hand-picked numbers. Planets and
 * ships are built directly, and private fields such as speed, velocity and radianPosition are set
 * and read through Game. Form1's gravity and scoring are driven on a started round.
 */
using System;
using System.Linq;
using Microsoft.DirectX;
using Xunit;

namespace BattleGods.Tests
{
    public class PlanetRuleTests
    {
        [Fact]
        public void OrbitStepFollowsTheTrackAndGivesTheVelocity()
        {
            Planet planet = new Planet("Earth", 2, 0, 0.1, new Vector2(500, 400), 32, 5);
            planet.UpdatePosition();
            // The velocity is the last step's displacement: going from (599,409) to (598,419)
            // gives (-1,10).
            Assert.Equal(599f, planet.XPosition);
            Assert.Equal(409f, planet.YPosition);
            planet.UpdatePosition();
            Assert.Equal(598f, planet.XPosition);
            Assert.Equal(419f, planet.YPosition);
            Assert.Equal(-1f, planet.Velocity.X);
            Assert.Equal(10f, planet.Velocity.Y);
        }

        [Fact]
        public void OrbitAngleWrapsAroundInBothDirections()
        {
            Planet forward = new Planet("Venus", 1, 2 * Math.PI - 0.05, 0.1, new Vector2(500, 400), 32, 1);
            Planet backward = new Planet("Mars", 1, 0.05, -0.1, new Vector2(500, 400), 32, 7);
            forward.UpdatePosition();
            backward.UpdatePosition();
            // Going forward, 2π − 0.05 + 0.1 = 2π + 0.05, which wraps to 0.05. Going backward,
            // 0.05 − 0.1 = −0.05, which wraps to 2π − 0.05. Six digits allow for rounding.
            Assert.Equal(0.05, Game.Get<double>(forward, "radianPosition"), 6);
            Assert.Equal(2 * Math.PI - 0.05, Game.Get<double>(backward, "radianPosition"), 6);
        }

        [Fact]
        public void InTriangleTellsInsideFromOutside()
        {
            Planet planet = new Planet("Jupiter", 84, 84);
            Vector2 a = new Vector2(0, 0), b = new Vector2(300, 0), c = new Vector2(100, 300);
            Assert.True(planet.inTriangle(a, b, c));
            // Edge b–c crosses y 250 at x = 300 − 200·250/300 ≈ 133.3, so a centre at x 250 lies
            // past it, outside the triangle.
            Game.Place(planet, 250, 250);
            Assert.False(planet.inTriangle(a, b, c));
        }
    }

    public class ShipRuleTests
    {
        private static readonly Vector2 noPull = new Vector2(0, 0);

        private static Planet Home(string name = "Earth")
        {
            Planet planet = new Planet(name, 0, 0, 0, new Vector2(100, 100), 32, 5);
            planet.UpdatePosition();
            planet.UpdatePosition();
            return planet;
        }

        private static Ship Flying(Planet home, float x, float y, Vector2 velocity)
        {
            Ship ship = new Ship("Decebal", home, 0.05, new Vector2(3, 4), 2, 1);
            ship.Launch();
            Game.Place(ship, x, y);
            Game.Set(ship, "velocity", velocity);
            return ship;
        }

        [Fact]
        public void UpdatePositionHoldsOrbitAndFlightSpeedsInTheirLimits()
        {
            Ship ship = new Ship("Decebal", Home(), 0.05, new Vector2(0.3f, 0.4f), 2, 1);
            Game.Set(ship, "speed", -0.5);
            ship.UpdatePosition(noPull);
            // Orbit speed −0.5 is cut to −0.15 with its sign kept, and velocity (0.3,0.4), of
            // length 0.5, is raised to length 3.
            Assert.Equal(-0.15, Game.Get<double>(ship, "speed"));
            Assert.Equal(3f, Game.Get<Vector2>(ship, "velocity").Length(), 4);

            Game.Set(ship, "speed", 0.01);
            Game.Set(ship, "velocity", new Vector2(30, 40));
            ship.UpdatePosition(noPull);
            // Speed 0.01 is raised to 0.15, and velocity (30,40), of length 50, is cut to length
            // 7.
            Assert.Equal(0.15, Game.Get<double>(ship, "speed"));
            Assert.Equal(7f, Game.Get<Vector2>(ship, "velocity").Length(), 4);
        }

        [Fact]
        public void LaunchFliesAtSevenAlongTheLastOrbitStep()
        {
            Planet home = Home();
            Ship ship = new Ship("Decebal", home, 0.05, new Vector2(3, 4), 2, 1);
            ship.UpdatePosition(noPull);
            ship.UpdatePosition(noPull);
            Vector2 step = ship.Velocity;

            Assert.True(ship.Launch());
            Vector2 velocity = Game.Get<Vector2>(ship, "velocity");
            // The launch velocity is the last orbit step's direction scaled to length 7.
            Assert.Equal(step.X / step.Length() * 7, velocity.X, 4);
            Assert.Equal(step.Y / step.Length() * 7, velocity.Y, 4);
            Assert.Equal(0, home.Side);
            // Launching frees the home planet to side 0, and a second launch while flying is
            // refused.
            Assert.False(ship.Launch());
        }

        [Fact]
        public void DockSetsTheOrbitAngleAndDirection()
        {
            Planet target = Home("Mars");

            // Below the planet, moving left: the orbit runs backwards.
            Ship below = Flying(Home(), 116, 136, new Vector2(-5, 0));
            below.Dock(target);
            Assert.True(below.Docked);
            Assert.Equal("Mars", below.PlanetName);
            Assert.Equal(1, target.Side);
            // Both ships sit at x 116, 40 pixels apart. The lower one gets angle π/2 and a
            // negative speed.
            Assert.Equal(Math.PI / 2, Game.Get<double>(below, "radianPosition"), 6);
            Assert.True(Game.Get<double>(below, "speed") < 0);

            // Above it, moving left: the orbit runs forwards once its speed is checked.
            Ship above = Flying(Home(), 116, 96, new Vector2(-5, 0));
            above.Dock(target);
            above.UpdatePosition(noPull);
            // The speed of 0.05 is raised to 0.15, so one update moves the angle from 3π/2 to 3π/2
            // + 0.15.
            Assert.Equal(3 * Math.PI / 2 + 0.15, Game.Get<double>(above, "radianPosition"), 6);
            Assert.Equal(0.15, Game.Get<double>(above, "speed"));

            // Back on its own planet, a ship keeps the direction it had.
            Ship back = new Ship("Decebal", target, 0.05, new Vector2(3, 4), 2, 1);
            // SwitchRotation makes the orbit run backwards. Docking at the same planet must keep
            // that, though the same spot and heading gave a forward orbit above.
            back.SwitchRotation();
            back.Launch();
            Game.Place(back, 116, 96);
            Game.Set(back, "velocity", new Vector2(-5, 0));
            back.Dock(target);
            Assert.True(Game.Get<double>(back, "speed") < 0);
        }

        [Fact]
        public void FlyingShipTurnsBackAtTheArenaEdge()
        {
            Ship ship = Flying(Home(), 901, 385, new Vector2(7, 0));
            ship.UpdatePosition(noPull);
            // The ship moves 7 pixels to XPosition 907 and, still within the arena, keeps its
            // velocity.
            Assert.Equal(907f, ship.XPosition);
            Assert.Equal(new Vector2(7, 0), Game.Get<Vector2>(ship, "velocity"));

            ship.XPosition = 960;
            ship.UpdatePosition(noPull);
            // From 960, the step to 967 crosses the edge. The velocity therefore turns toward
            // (640,512) from the new position (967,384), still 7 long.
            Vector2 aim = new Vector2(640 - 967, 512 - 384);
            aim.Normalize();
            Vector2 velocity = Game.Get<Vector2>(ship, "velocity");
            Assert.Equal(aim.X * 7, velocity.X, 4);
            Assert.Equal(aim.Y * 7, velocity.Y, 4);
        }

        [Fact]
        public void AddPlanetFillsFreeSlotsWithUntakenPlanets()
        {
            Planet[] planet = { Home("Mercury"), Home("Venus"), Home("Earth"), Home("Mars") };
            Ship ship = new Ship("Decebal", planet[0], 0.05, new Vector2(3, 4), 2, 1);
            Ship rival = new Ship("Amenhotep", planet[0], 0.05, new Vector2(3, 4), 2, 2);
            Assert.True(ship.addPlanet());
            // A ship docked on planet 0 claims it into its first slot. The rival on the same
            // planet is refused because the planet is taken.
            Assert.Same(planet[0], ship.Trap[0]);
            Assert.True(planet[0].Taken);
            Assert.False(rival.addPlanet());

            Game.Set(ship, "planet", planet[1]);
            Assert.True(ship.addPlanet());
            Assert.False(ship.TrapSet);
            Game.Set(ship, "planet", planet[2]);
            Assert.True(ship.addPlanet());
            // The third claim fills the last slot and sets the trap. A fourth finds no free slot
            // and leaves planet 3 untaken.
            Assert.True(ship.TrapSet);
            Game.Set(ship, "planet", planet[3]);
            Assert.False(ship.addPlanet());
            Assert.False(planet[3].Taken);

            rival.Launch();
            Game.Set(rival, "planet", planet[3]);
            Assert.False(rival.addPlanet());
        }
    }

    public class Form1RuleTests
    {
        [Fact]
        public void GravityPullsFromNearPlanetsOfTheShipsSideOrNone()
        {
            using (Form1 form = Game.StartRound())
            {
                Ship ship = Game.Ships(form)[0];
                Planet[] planet = Game.Planets(form);
                ship.Launch();
                foreach (Planet far in planet)
                {
                    Game.Place(far, -1000, -1000);
                }
                Game.Place(ship, 500, 500);
                Planet near = planet.First(p => p.Name != ship.PlanetName);
                Planet home = planet.First(p => p.Name == ship.PlanetName);
                near.Side = 0;

                Game.Set(form, "time", 0);
                // The ship's home planet, 20 pixels off and freed to side 0 by the launch, exerts
                // no pull.
                Game.Place(home, 520, 500);
                Assert.Equal(noPull, Pull(form, ship));
                Game.Place(home, -1000, -1000);

                Game.Place(near, 560, 580);
                // The offset (60,80) is 100 long, and the pull is expected to be that offset
                // divided by 500: (0.12, 0.16).
                Vector2 pull = Pull(form, ship);
                Assert.Equal(60f / 500, pull.X, 5);
                Assert.Equal(80f / 500, pull.Y, 5);
                // A side-2 planet at the same spot gives no pull. Neither does a side-1 planet at
                // offset (90,120), which is 150 long, so reach ends between 100 and 150.
                near.Side = 2;
                Assert.Equal(noPull, Pull(form, ship));
                near.Side = 1;
                Game.Place(near, 590, 620);
                Assert.Equal(noPull, Pull(form, ship));

                // At 10 pixels, the same call docks the ship on that planet.
                Game.Place(near, 510, 500);
                Pull(form, ship);
                Assert.True(ship.Docked);
                Assert.Equal(near.Name, ship.PlanetName);
            }
        }

        [Fact]
        public void CheckShipsHealthScoresADestroyedShipOnce()
        {
            using (Form1 form = Game.StartRound())
            {
                Ship ship = Game.Ships(form)[0];
                ship.Health = -1;
                Game.Call(form, "CheckShipsHealth");
                // A second call with health still below zero must not score again: player two gets
                // one point and Exploding stays at 1.
                ship.Health = -1;
                Game.Call(form, "CheckShipsHealth");
                Assert.Equal(new[] { 0, 1 }, Game.Get<int[]>(form, "score"));
                Assert.Equal(1f, ship.Exploding);
                Assert.Equal("Amenhotep", Game.Get<string>(form, "winner"));
            }
        }

        [Fact]
        public void CheckScoreEndsTheMatchAtFiveWins()
        {
            using (Form1 form = Game.StartRound())
            {
                int[] score = Game.Get<int[]>(form, "score");
                score[0] = 4;
                // Four wins leave the round going in state 1. Five wins end the match, with state
                // 3 and the winner named.
                Assert.False((bool)Game.Call(form, "CheckScore"));
                Assert.Equal(1, Game.Get<int>(form, "state"));

                score[0] = 5;
                Assert.True((bool)Game.Call(form, "CheckScore"));
                Assert.Equal(3, Game.Get<int>(form, "state"));
                Assert.Equal("Decebal", Game.Get<string>(form, "winner"));
            }
        }

        private static readonly Vector2 noPull = new Vector2(0, 0);

        /// <summary>
        /// GravityResult is private, so it is invoked by name. Besides returning the pull, it can
        /// dock the ship.
        /// </summary>
        private static Vector2 Pull(Form1 form, Ship ship)
        {
            return (Vector2)Game.Call(form, "GravityResult", ship);
        }
    }
}
