/*
 * Moves a body around a circular orbit and tests whether its centre lies inside a triangle. Each
 * UpdatePosition call adds speed to the angle, wraps it into 0 to 2π, places the top-left corner
 * on a circle of radius track × distanceBetweenTracks around rotationCenter, and records the step
 * in deltaX and deltaY, which Velocity returns. inTriangle checks each edge in turn, comparing the
 * side the centre lies on with the side the opposite vertex lies on. Side, Health, Taken and
 * Gravity hold game state that Ship reads and sets.
 */
using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace BattleGods
{
    //child class of GraphicsSprite used to represent planets
    public class Planet : GraphicsSprite
    {
        //member varaibles
        protected string name;
        /// <summary>
        /// Orbit ring index; Example: track 2 with the default spacing of 50 gives a radius of 100
        /// pixels.
        /// </summary>
        protected int track;
        /// <summary>
        /// The angle is in radians; speed is added on each update, and its sign sets the direction
        /// of travel.
        /// </summary>
        protected double radianPosition, speed;
        protected Vector2 rotationCenter;
        protected double gravity, spriteNum;

        /// <summary>
        /// Pixels between orbit rings; Ship lowers this to 25.
        /// </summary>
        protected int distanceBetweenTracks = 50;

        protected int side;
        protected float health;
        private bool taken;

        //constructor with a name and a position
        public Planet(string name, int posx, int posy) : base(posx, posy)
        {
            this.name = name;
            // With track and speed left at zero this form has no orbit; Ship uses it with the name
            // "None" to mark empty trap slots.
            size = 32;
            spriteNum = 1;
        }

        //constructor with specified attibutes
        public Planet(string name, int track, double radianPosition, double speed, Vector2 rotationCenter, int size, double spriteNum)
        {
            this.name = name;
            this.track = track;
            this.radianPosition = radianPosition;
            this.speed = speed;
            this.rotationCenter = rotationCenter;
            this.gravity = 500;
            this.size = size;
            this.spriteNum = spriteNum;
            this.side = 0;
            this.taken = false;
            health = 100;
        }

        public string Name
        {
            get { return name; }
        }

        //method that updates the planet position along its orbit
        public void UpdatePosition()
        {
            radianPosition += speed;
            // A single wrap is enough while the magnitude of speed stays below 2π.
            if (radianPosition >= 2 * Math.PI)
            {
                radianPosition -= 2 * Math.PI;
            }
            else if (radianPosition < 0)
            {
                radianPosition += 2 * Math.PI;
            }

            // deltaX first holds the old centre, so the result is the new X minus the old X.
            // Example: radius 100, angle 0 and a centre at (512,384) give X = 612.
            deltaX = XPosition + size/2;
            XPosition = (int)(Math.Cos(radianPosition) * (track * distanceBetweenTracks)) + rotationCenter.X;
            deltaX = XPosition - deltaX + size/2;

            deltaY = YPosition + size/2;
            YPosition = (int)(Math.Sin(radianPosition) * (track * distanceBetweenTracks)) + rotationCenter.Y;
            deltaY = YPosition - deltaY + size/2;

        }
        //http://www.realtimerendering.com/intersections.html
        //method that determines if planet center is in a triangle
        public bool inTriangle(Vector2 p1, Vector2 p2, Vector2 p3)
        {
            // q is the centre's projection onto the edge's line and temp is the opposite vertex's
            // projection onto it.
            Vector2 q;
            Vector2 temp;

            //triangle with p1 and p2
            q = PointToLineProj(p1, p2, Center);
            temp = PointToLineProj(p1, p2, p3);
            // The centre counts as inside only if, for this edge, both the horizontal and the
            // vertical offset signs match those of the opposite vertex.
            if (!((Math.Sign(p3.Y - temp.Y) == Math.Sign(Center.Y - q.Y)) && (Math.Sign(p3.X - temp.X) == Math.Sign(Center.X - q.X))))
            {
                return false;
            }

            //triangle with p2 and p3
            q = PointToLineProj(p2, p3, Center);
            temp = PointToLineProj(p2, p3, p1);
            if (!((Math.Sign(p1.Y - temp.Y) == Math.Sign(Center.Y - q.Y)) && (Math.Sign(p1.X - temp.X) == Math.Sign(Center.X - q.X))))
            {
                return false;
            }

            //triangle with p3 and p1
            q = PointToLineProj(p3, p1, Center);
            temp = PointToLineProj(p3, p1, p2);
            if (!((Math.Sign(p2.Y - temp.Y) == Math.Sign(Center.Y - q.Y)) && (Math.Sign(p2.X - temp.X) == Math.Sign(Center.X - q.X))))
            {
                return false;
            }

            return true;
        }

        //http://stackoverflow.com/questions/3120357/get-closest-point-to-a-line
        private Vector2 PointToLineProj(Vector2 p1, Vector2 p2, Vector2 point)
        {
            // pa is the line's y at point.X and pb is its x at point.Y. Example: the line (0,0) to
            // (10,10) with point (2,6) gives (6,2), so point minus the result is (-4,4).
            float pa = getSlope(p1, p2) * (point.X - p1.X) + p1.Y;
            float pb = (point.Y - p1.Y) / getSlope(p1, p2) + p1.X;

            return new Vector2(pb, pa);
        }

        //method to get the slope of a line
        private float getSlope(Vector2 p1, Vector2 p2)
        {
            float dx = p1.X - p2.X;
            float dy = p1.Y - p2.Y;
            // A zero difference is replaced by a tiny value, so vertical lines get a huge slope
            // and horizontal lines a tiny one, and no division is by zero.
            if (dx == 0)
                dx = .000001f;
            if (dy == 0)
                dy = .000001f;
            return dy / dx;
        }

        public Vector2 OrbitingCenter
        {
            get { return rotationCenter; }
            set { rotationCenter = value; }
        }

        public double SpriteNumber
        {
            get { return spriteNum; }
            set { spriteNum = value; }
        }

        public Vector2 Center
        {
            // The top-left corner plus half the size, with integer halving of size.
            get { return new Vector2(XPosition + size / 2, YPosition + size / 2); }
        }

        public double Gravity
        {
            get { return gravity; }
        }

        public Vector2 Velocity
        {
            // The displacement from the last update, not a stored velocity.
            get { return new Vector2(deltaX, deltaY); }
        }

        public int Side
        {
            get { return side; }
            set { side = value; }
        }

        public float Health
        {
            get { return health; }
            set { health = value; }
        }

        public bool Taken
        {
            // Ship.addPlanet sets this when the planet fills a trap slot, and then skips the
            // planet.
            get { return taken; }
            set { taken = value; }
        }
    }
}
