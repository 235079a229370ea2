/*
 * A Planet that either orbits a planet 25 pixels out or flies freely. Each UpdatePosition call
 * first resets the orbit speed to ±0.15 and clamps the flight speed to between 3 and 7. It then
 * moves the ship along the orbit or by velocity plus the given gravity. Launch starts flight in
 * the direction of the last orbit step. Dock returns to orbit, taking the angle from the ship's
 * position and the direction from its relative motion. addPlanet fills three trap slots with the
 * planets it is docked to. The ship's side is copied to each planet it docks with and cleared when
 * it launches.
 */
using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System.Drawing;

namespace BattleGods
{
    //child class of Planet used to represent spaceships
    public class Ship : Planet
    {
        //member variables
        private bool flying;
        /// <summary>
        /// The current or last planet; its Center is read on every orbit update.
        /// </summary>
        private Planet planet;
        /// <summary>
        /// Flight step in pixels per update.
        /// </summary>
        private Vector2 velocity;
        /// <summary>
        /// Three slots; a planet named "None" marks a slot as empty.
        /// </summary>
        private Planet[] trap;
        private bool trapset;
        private float exploding;

        
        /// <summary>
        /// Next(12)/2 is integer division, so the start angle is a whole number of radians from 0
        /// to 5. The base constructor also sets track 1 and gravity 500.
        /// </summary>
        public Ship(string Name, Planet p, double orbitingSpeed, Vector2 velocity, int size, int side) : base(Name, 1, (new Random().Next(12)/2), orbitingSpeed, p.Center, size, 1)
        {
            flying = false;
            // With track 1 this makes the orbit radius 25 pixels.
            distanceBetweenTracks = 25;
            this.planet = p;
            this.velocity = velocity;
            this.Side = side;
            p.Side = side;
            trap = new Planet[3];
            trap[0] = new Planet("None", 0, 0);
            trap[1] = new Planet("None", 0, 0);
            trap[2] = new Planet("None", 0, 0);
            trapset = false;
            exploding = 0;
        }

        //draw method for spaceships
        public void Draw(Sprite sprite, Texture t, Rectangle r)
        {
            sprite.Draw(t, r, center, new Vector3(position.X - 3, position.Y - 3, position.Z), Color.White);
        }

        //method that updates spaceship positions
        public void UpdatePosition(Vector2 gravityResult)
        {
            // checkSpeed runs before either branch, so any speed set by Dock or SwitchRotation is
            // normalised before it is used.
            checkSpeed();
            if (flying)
            {
                ShipUpdateFlying(gravityResult);
            }
            else
            {
                ShipUpdateOrbiting();
            }
        }

        private void checkSpeed()
        {
            int i = 1;

            if (speed < 0)
            {
                i = -1;
            }

            // Any magnitude becomes 0.15 with its sign kept, and zero becomes +0.15. After
            // docking, only the sign of speed therefore matters.
            if ((i * speed) != .15)
            {
                speed = i * .15;
            }

            // Example: (10,0) becomes (7,0), and (1,1), of length about 1.41, becomes about
            // (2.12,2.12).
            if (velocity.Length() > 7)
            {
                velocity.Normalize();
                velocity *= 7;
            }
            else if (velocity.Length() < 3)
            {
                velocity.Normalize();
                velocity *= 3;
            }
        }

        //method to determine direction of orbit
        public void SwitchRotation()
        {
            speed *= -1;
        }

        //method that updates flying ship location
        private void ShipUpdateFlying(Vector2 gravityResult)
        {
            // Gravity is added before the move. Position truncates to whole pixels each step,
            // while velocity keeps its fractions.
            velocity += gravityResult;
            XPosition += (int)velocity.X;
            YPosition += (int)velocity.Y;
            //http://en.wikipedia.org/wiki/Circle
            if (((512 - XPosition) * (512 - XPosition) + (384 - YPosition) * (384 - YPosition)) >= (450 * 450))
            {
                //bounced off the boundary
                velocity = new Vector2(640 - XPosition, 512 - YPosition);
                // Outside the radius-450 circle around (512,384), the ship is sent toward
                // (640,512) at length 7.
                velocity.Normalize();
                velocity *= 7;
            }
        }

        //method that updates orbitting ship location
        private void ShipUpdateOrbiting()
        {
            radianPosition += speed;
            if (radianPosition >= 2 * Math.PI)
            {
                radianPosition -= 2 * Math.PI;
            }
            else if (radianPosition < 0)
            {
                radianPosition += 2 * Math.PI;
            }

            // deltaX and deltaY end as this step's displacement, which Launch uses as the flight
            // direction.
            deltaX = XPosition;
            XPosition = (int)(Math.Cos(radianPosition) * distanceBetweenTracks + planet.Center.X - size);
            deltaX = XPosition - deltaX;

            deltaY = YPosition;
            YPosition = (int)(Math.Sin(radianPosition) * distanceBetweenTracks + planet.Center.Y - size);
            deltaY = YPosition - deltaY;
        }

        public void Dock(Planet p) 
        {
            // Has no effect while the ship is already orbiting.
            if (flying)
            {
                flying = false;
                int orbitDirection=0;
                
                // Re-docking on the same planet keeps the previous orbit direction. For a new
                // planet orbitDirection stays 0 and the direction comes from the test below.
                if (planet.Name == p.Name)
                {
                    if (speed < 0)
                    {
                        orbitDirection = -1;
                    }
                    else
                    {
                        orbitDirection = 1;
                    }
                }

                planet = p;
                planet.Side = Side;

                velocity = p.Velocity - velocity;   //velocity relative to the planet
                // dis puts the Y offset in X and the X offset in Y before normalising. newVelocity
                // is the relative velocity projected onto dis, and only its sign survives
                // checkSpeed.
                Vector2 dis = new Vector2(Center.Y - planet.Center.Y, Center.X - planet.Center.X);
                dis.Normalize();
                Vector2 dis2 = new Vector2(Center.Y - planet.Center.Y, Center.X - planet.Center.X);
                Vector2 newVelocity = (dis.X * velocity.X + dis.Y * velocity.Y) * dis;  //new scalar velocity

                speed = newVelocity.Length();

                // When orbitDirection is 0 and the test fails, speed becomes 0. checkSpeed then
                // turns that into +0.15, so the orbit is counter-signed only in the matching case.
                if (orbitDirection == 0 && Math.Sign(dis.X) == Math.Sign(newVelocity.X) && Math.Sign(dis.Y) == Math.Sign(newVelocity.Y))
                {
                    speed = -1 * speed;
                }
                else
                {
                    speed = orbitDirection * speed;
                }

                //http://www.mathsisfun.com/data/function-angle-calculator.php  cos in radians
                radianPosition = Math.Acos((Center.X - planet.Center.X) / dis2.Length());

                if ((Center.Y - planet.Center.Y) < 0)
                {
                    radianPosition = 2 * Math.PI - radianPosition;
                }
            }
        }

        //method that sets a ship in flight
        public bool Launch()
        {
            if(!flying)
            {
                // The planet it leaves loses its side.
                planet.Side = 0;
                flying = true;
                // Flight starts along the last orbit step, at length 7.
                velocity = new Vector2(deltaX, deltaY);
                velocity.Normalize();
                velocity *= 7;
                return true;
            }
            return false;
        }

        public bool addPlanet()
        {
            if (Docked)
            {
                // Needs the ship docked, a free slot and an untaken planet. The planet goes into
                // the first slot named "None".
                if (trap[0].Name == "None" || trap[1].Name == "None" || trap[2].Name == "None")
                {
                    if (!planet.Taken)
                    {
                        int i = 0;
                        while (trap[i].Name != "None")
                        {
                            i++;
                        }

                        trap[i] = planet;
                        planet.Taken = true;

                        // TrapSet turns true only when the third slot fills; nothing here turns it
                        // back off.
                        if (trap[0].Name != "None" && trap[1].Name != "None" && trap[2].Name != "None")
                        {
                            trapset = true;
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        public bool TrapSet
        {
            get { return trapset; }
            set { trapset = value; }
        }

        public Planet[] Trap
        {
            get { return trap; }
        }

        public int Orbit
        {
            // Returns the ring spacing, 25 pixels for a ship.
            get { return distanceBetweenTracks; }
        }

        public string PlanetName
        {
            get
            {
                if (planet != null)
                    return planet.Name;
                else
                    return "null";
            }
        }

        public bool Docked
        {
            get { return !flying; }
        }

        public float Exploding
        {
            get { return exploding; }
            set { exploding = value; }
        }
    }
}
