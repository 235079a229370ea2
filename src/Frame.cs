/*
 * Draws one player's side panel: a logo, a shaded backdrop outlined with a coloured stripe, and a
 * column of text for the first ship's name, health, trap state, its three trap planets and the
 * score. The constructor reads the logo texture's top surface to size the logo and places the text
 * block 20 pixels below it. The type value mirrors the layout: 0 and 2 put the text in the left
 * half of the panel, and any other value puts it in the right half and flips the backdrop. Draw
 * works through a Sprite, while DrawRest draws straight to the device and the fonts.
 */
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX;
using System.Drawing;

namespace BattleGods
{
    //class that draws a player's side panel
    public class Frame
    {
        /// <summary>
        /// Passed to Sprite.Draw as the rotation and origin centre, so the logo's top-left corner
        /// lands on logoPosition.
        /// </summary>
        private static readonly Vector3 center = new Vector3(0, 0, 0);

        /// <summary>
        /// The panel's rectangle in screen pixels; all layout is derived from its X, Y and Width.
        /// </summary>
        protected Rectangle size;
        protected Vector3 position;
        protected Vector3 logoPosition;
        protected Vector2 playerNamePosition;
        protected Texture logo;
        /// <summary>
        /// Source rectangle covering the whole logo texture at mip level 0.
        /// </summary>
        protected Rectangle logoSize;
        private Microsoft.DirectX.Direct3D.Font font;
        private int type;
        /// <summary>
        /// DrawRest reads only element 0, and needs it and its three Trap entries to be non-null.
        /// </summary>
        private Ship[] ship;

        public Frame(Rectangle r, Texture logo, Microsoft.DirectX.Direct3D.Font f, int type, Ship[] ship)
        {
            size = r;
            logoPosition = new Vector3(size.X + 20, size.Y + 20, 1);
            this.logo = logo;
            // Disposing the surface releases only this surface reference; the texture is kept for
            // drawing.
            using (Surface surface = logo.GetSurfaceLevel(0))
            {
                SurfaceDescription desc = surface.Description;
                logoSize = new Rectangle(0, 0, desc.Width, desc.Height);
            }
            // Example: a panel at (0,0) with a 128-pixel-tall logo puts the logo at (20,20) and
            // the first text line at y = 20 + 128 + 20 = 168.
            playerNamePosition = new Vector2(size.X, logoPosition.Y + logoSize.Height + 20);
            if (type == 0 || type == 2)
            {
                //left aligned frame or top frame
            }
            else
            {
                // Each text box is half the panel wide, so this moves the centred text into the
                // right half.
                playerNamePosition.X += (size.Width/2);
            }
            this.position = new Vector3(size.X, size.Y, 1);
            this.font = f;
            this.type = type;
            this.ship = ship;
        }

        public void Draw(Sprite sprite)
        {
            sprite.Draw(logo, logoSize, center, logoPosition, Color.White);
        }

        public void DrawRest(Microsoft.DirectX.Direct3D.Device device, int score)
        {
            // Six vertices drawn as a fan give four triangles that all share verts[0]; the four
            // rect points give a three-segment stripe.
            CustomVertex.TransformedColored[] verts = new CustomVertex.TransformedColored[6];
            CustomVertex.TransformedColored[] rect = new CustomVertex.TransformedColored[4];
            // Example for a 400x768 panel at (0,0) with a 128-pixel logo: the fan runs (0,0),
            // (0,768), (200,768), (200,300), (400,108), (400,0).
            if (type == 0 || type == 2)
            {
                //verts are all in half.
                verts[0] = new CustomVertex.TransformedColored(new Vector4(position.X, position.Y, .5f, 1f), Color.Black.ToArgb());
                verts[1] = new CustomVertex.TransformedColored(new Vector4(position.X, position.Y + size.Height, .5f, 1f), Color.Blue.ToArgb());
                verts[2] = new CustomVertex.TransformedColored(new Vector4(position.X + size.Width / 2, position.Y + size.Height, .5f, 1f), Color.Black.ToArgb());
                verts[3] = new CustomVertex.TransformedColored(new Vector4(position.X + size.Width / 2, position.Y + 300, .5f, 1f), Color.Blue.ToArgb());  //first stripe
                verts[4] = new CustomVertex.TransformedColored(new Vector4(position.X + size.Width, position.Y + logoSize.Height - 20, .5f, 1f), Color.Black.ToArgb());
                verts[5] = new CustomVertex.TransformedColored(new Vector4(position.X + size.Width, position.Y, .5f, 1f), Color.Blue.ToArgb());   //2nd stripe
                // The stripe follows fan vertices 2 to 5, shifted 10 pixels to the right here and
                // 10 pixels to the left in the mirrored layout.
                rect[0] = new CustomVertex.TransformedColored(verts[2].X + 10, verts[2].Y, verts[2].Z, verts[2].Rhw, Color.Green.ToArgb());
                rect[1] = new CustomVertex.TransformedColored(verts[3].X + 10, verts[3].Y, verts[3].Z, verts[3].Rhw, Color.Green.ToArgb());
                rect[2] = new CustomVertex.TransformedColored(verts[4].X + 10, verts[4].Y, verts[4].Z, verts[4].Rhw, Color.Yellow.ToArgb());
                rect[3] = new CustomVertex.TransformedColored(verts[5].X + 10, verts[5].Y, verts[5].Z, verts[5].Rhw, Color.YellowGreen.ToArgb());
            }
            else
            {
                // The same shape mirrored about the panel's vertical centre line, so the fan
                // pivots on the top-right corner.
                verts[0] = new CustomVertex.TransformedColored(new Vector4(position.X + size.Width, position.Y, .5f, 1f), Color.Black.ToArgb());
                verts[1] = new CustomVertex.TransformedColored(new Vector4(position.X + size.Width, position.Y + size.Height, .5f, 1f), Color.Blue.ToArgb());
                verts[2] = new CustomVertex.TransformedColored(new Vector4(position.X + size.Width / 2, position.Y + size.Height, .5f, 1f), Color.Black.ToArgb());
                verts[3] = new CustomVertex.TransformedColored(new Vector4(position.X + size.Width / 2, position.Y + 300, .5f, 1f), Color.Blue.ToArgb());  //first stripe
                verts[4] = new CustomVertex.TransformedColored(new Vector4(position.X, position.Y + logoSize.Height - 20, .5f, 1f), Color.Black.ToArgb());
                verts[5] = new CustomVertex.TransformedColored(new Vector4(position.X, position.Y, .5f, 1f), Color.Blue.ToArgb());   //2nd stripe
                rect[0] = new CustomVertex.TransformedColored(verts[2].X - 10, verts[2].Y, verts[2].Z, verts[2].Rhw, Color.Green.ToArgb());
                rect[1] = new CustomVertex.TransformedColored(verts[3].X - 10, verts[3].Y, verts[3].Z, verts[3].Rhw, Color.YellowGreen.ToArgb());
                rect[2] = new CustomVertex.TransformedColored(verts[4].X - 10, verts[4].Y, verts[4].Z, verts[4].Rhw, Color.Yellow.ToArgb());
                rect[3] = new CustomVertex.TransformedColored(verts[5].X - 10, verts[5].Y, verts[5].Z, verts[5].Rhw, Color.Yellow.ToArgb());
            }

            // The vertex format must be set before DrawUserPrimitives, so the arrays are read as
            // screen-space coloured vertices with no transform.
            device.VertexFormat = CustomVertex.TransformedColored.Format;

            // The primitive counts must match the arrays: 4 fan triangles use 6 vertices and 3
            // strip lines use 4.
            device.DrawUserPrimitives(PrimitiveType.TriangleFan, 4, verts);

            device.DrawUserPrimitives(PrimitiveType.LineStrip, 3, rect);

            
            // The text lines step down by 30 pixels from playerNamePosition, each laid out by
            // Draw2DText.
            Draw2DText(ship[0].Name, playerNamePosition, Color.Yellow);
            Draw2DText("Health " + ship[0].Health, new Vector2(playerNamePosition.X, playerNamePosition.Y + 30), Color.Yellow);
            Draw2DText("TriTrap Set: " + ship[0].TrapSet,new Vector2(playerNamePosition.X, playerNamePosition.Y + 60), Color.Yellow);
            Draw2DText(ship[0].Trap[0].Name + " " + ship[0].Trap[0].Health, new Vector2(playerNamePosition.X, playerNamePosition.Y + 90), Color.Yellow);
            Draw2DText(ship[0].Trap[1].Name + " " + ship[0].Trap[1].Health, new Vector2(playerNamePosition.X, playerNamePosition.Y + 120), Color.Yellow);
            Draw2DText(ship[0].Trap[2].Name + " " + ship[0].Trap[2].Health, new Vector2(playerNamePosition.X, playerNamePosition.Y + 150), Color.Yellow);
            Draw2DText("Score: " + score, new Vector2(playerNamePosition.X, playerNamePosition.Y + 180), Color.Yellow);
        }

        /// <summary>
        /// Uses only the font passed in, not the frame's own font or layout fields.
        /// </summary>
        public void DrawTitle(string text, Color c, Microsoft.DirectX.Direct3D.Font f)
        {
            // The title is centred across a fixed screen-sized area starting 50 pixels down, with
            // no clipping.
            f.DrawText(null, text, new Rectangle(0, 50, Form1.ScreenWidth, Form1.ScreenHeight), DrawTextFormat.Center | DrawTextFormat.NoClip, c);
        }

        private void Draw2DText(string text, Vector2 pos, Color c)
        {
            // The Center flag centres each line within a box half the panel wide and 100 pixels
            // tall; NoClip lets longer text spill past the box.
            font.DrawText(null, text, new Rectangle((int)pos.X, (int)pos.Y, size.Width/2, 100), DrawTextFormat.Center | DrawTextFormat.NoClip, c);
        }

        /// <summary>
        /// A new Size changes the backdrop and the text box width, but not the logo or text
        /// positions, which the constructor fixed.
        /// </summary>
        public System.Drawing.Rectangle Size
        {
            get { return size; }
            set {size = value;}
        }

        public Vector3 LogoPosition
        {
            get {return logoPosition;}
        }

        public Vector2 PlayerPosition
        {
            get { return playerNamePosition; }
        }
    }
}
