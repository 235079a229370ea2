/*
 * Holds a screen position and draws a chosen rectangle of a texture there through a Direct3D
 * Sprite batch, with depth fixed at 1.
 */
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System.Drawing;

namespace BattleGods
{
	/// <summary>
	/// Summary description for Sprite.
	/// </summary>
	public class GraphicsSprite
	{
		/// <summary>
		/// Zero rotation center, so position is the top-left corner of the drawn rectangle.
		/// </summary>
		protected static readonly Vector3 center   = new Vector3(0,0,0);

		protected Vector3 position;
		protected int     size;
		protected float   deltaX = 1.0f;
		protected float   deltaY = 1.0f;
		

		public GraphicsSprite()
		{
			this.position = new Vector3(0, 0, 1.0f);
		}

		public GraphicsSprite(int posx, int posy)
		{
			this.position = new Vector3(posx, posy, 1.0f);
		}

		public void UpdatePosition() 
		{
		}
		
		public void Draw(Sprite sprite, Texture t, Rectangle r)
		{
			// Draws untinted; the caller must have begun the sprite batch.
			sprite.Draw(t, r, center, position, Color.White);
		}

		// properties

		public float XPosition 
		{
			get { return this.position.X; }
			set  { this.position.X = value; }
		}

		public float YPosition 
		{
			get { return this.position.Y; }
			set  { this.position.Y = value; }
		}
	}
}
