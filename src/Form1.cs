/*
 * Runs a two-player DirectX game in which the form owns the Direct3D and DirectSound devices,
 * builds a sun, eight orbiting planets and two ships, and drives everything from OnPaint. An
 * integer state selects the mode: 0 shows a menu, 1 is a round in play, 2 counts down after a ship
 * is destroyed, and 3 counts down after a player reaches five points. While a game runs, each
 * paint pass animates, applies gravity and traps, checks health and score, then calls Invalidate
 * so that painting repeats about every 15 ms. Key presses switch states and send ship commands,
 * and LoadGameDefaults rebuilds the field for each round.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX.AudioVideoPlayback;
using Microsoft.DirectX.DirectSound;

namespace BattleGods
{
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		/// <summary>
		/// Cell sizes of sprites inside their textures; frames are picked by multiplying a cell
		/// width by a frame index.
		/// </summary>
		private static readonly Rectangle planetSpriteSize     = new Rectangle( 0, 0, 32, 32 );
		private static readonly Rectangle shipSpriteSize       = new Rectangle( 0, 0, 7, 7 );
		private static readonly Rectangle shipExplodingSpriteSize = new Rectangle( 0, 0, 41, 41 );
		private static readonly Rectangle skySpriteSize        = new Rectangle( 0, 0, 1024, 768 );
		private static readonly Rectangle circleSpriteSize     = new Rectangle( 0, 0, 49, 49 );

		// Default Application Window size
		public const int ScreenWidth  = 1024;
		public const int ScreenHeight = 768;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		private Microsoft.DirectX.Direct3D.Device device     = null;
		/// <summary>
		/// Pixel radius within which a planet pulls on a ship in GravityResult.
		/// </summary>
		private int    maxGravityDistance = 150;
		private int numberOfPlayers;
		// number of rounds won by each player/planet
		private int[] score;

		// sound device
		private Microsoft.DirectX.DirectSound.Device soundDevice;
		private SecondaryBuffer explosionSound;
		
		// mp3 player
		Microsoft.DirectX.AudioVideoPlayback.Audio mp3 = null;
		Microsoft.DirectX.AudioVideoPlayback.Audio mp3track = null;
       
		// texture with all the sprites definitions
		private Texture spriteTexture = null;
		private Texture skySpriteTexture = null;
		private Texture menu = null;
		private Texture menu1 = null, menu2 = null, menu3 = null, menu4 = null;
		private Sprite sprite = null;
		private Texture logo1 = null, logo2 = null;
		// ship sprite
		private Texture shipTexture = null;

		// space entities
		private GraphicsSprite sky     = null;
		private Planet         sun     = null;
		private Planet[]       planet  = null;
		private Ship[]         ship    = null;

		// game entities
		private Frame leftFrame = null;
		private Frame rightFrame = null;

		// font
		private Microsoft.DirectX.Direct3D.Font font = null;
		private Microsoft.DirectX.Direct3D.Font font2 = null;

		/// <summary>
		/// Game mode: 0 menu, 1 round in play, 2 round won and counting down, 3 match won and
		/// counting down.
		/// </summary>
		private int state;

		/// <summary>
		/// Tick count taken at the start of each OnPaint, used to pad every frame out to at least
		/// 15 ms.
		/// </summary>
		private int elapsedTime;
		// the object wait before start to calculate gravity
		private int time;
		// center of the screen
		private Vector2 center; 
		// sun animation step
		private float step;
		// name of the winner of the round
		private string winner;
		// the last explosion time measured in milliseconds
		private int explosionTime;
		
		/// <summary>
		/// Constructor
		/// </summary>
		public Form1()
		{
			// Required designer variable
			InitializeComponent();
	
			// Opaque together with AllPaintingInWmPaint stops the form from erasing its
			// background, so Direct3D alone paints the client area.
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.Opaque, true);

			Cursor.Hide();

			// Screen center (512, 384), passed to every planet in LoadGameDefaults.
			center = new Vector2(ScreenWidth/2, ScreenHeight/2);

			numberOfPlayers = 2;
			state = 0;
			// Scores start at zero and are zeroed again on Escape and after a match ends.
			score = new int[2];
			score[0] = 0;
			score[1] = 0;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}

			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();

			this.Size = new System.Drawing.Size(300,300);
			this.Text = "Form1";
		}
		#endregion


		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			// The form is shown before sound and graphics start because both the DirectSound
			// cooperative level and the Direct3D device are bound to this window.
			using (Form1 frm = new Form1()) 
			{
				
				// Make the window visible
				frm.Show();
                
				// Initialize the sound
				frm.InitializeSound();
                
				// Initialize the graphics
				frm.InitializeGraphics();
                            
				Application.Run(frm);
			}
		}
		
        /// <summary>
        /// DirectX Initialisation 
        /// </summary>
        public void InitializeGraphics() 
        {
            // Set the presentation attributes
            PresentParameters presentParams = new PresentParameters();
            // Discard lets the driver drop back buffer contents after each Present, which suits a
            // scene that is cleared and redrawn every frame.
            presentParams.SwapEffect = SwapEffect.Discard;

            // Set the full-screen settings 
            Format currentFormat = Manager.Adapters[0].CurrentDisplayMode.Format;
            // Full screen is used only when the first adapter supports hardware rendering in its
            // current display format; otherwise the device is created windowed.
            if (Manager.CheckDeviceType(0,DeviceType.Hardware, currentFormat,currentFormat, false)) 
            {
                // Full-screen at 1024x768
                presentParams.Windowed = false;
                presentParams.BackBufferFormat = currentFormat;
                presentParams.BackBufferCount = 1;
                presentParams.BackBufferWidth = Form1.ScreenWidth;
                presentParams.BackBufferHeight = Form1.ScreenHeight;
            }
            else 
            {
                // OK, Full-screen didn't work, so we'll try windowed.
                presentParams.Windowed = true;
            }
           
            device = new Microsoft.DirectX.Direct3D.Device(0, DeviceType.Hardware, this, CreateFlags.HardwareVertexProcessing,presentParams);

            // Textures load from files relative to the working directory, and TextureLoader throws
            // if one is missing, before the message loop starts.
            logo1 = TextureLoader.FromFile(device, "logo4.tga");
			logo2 = TextureLoader.FromFile(device, "logo5.tga");

			// menu
			menu1 = TextureLoader.FromFile(device, "menu1.tga");
			menu2 = TextureLoader.FromFile(device, "menu2.tga");
			menu3 = TextureLoader.FromFile(device, "menu3.tga");
			menu4 = TextureLoader.FromFile(device, "menu4.tga");
			// The menu starts on its first page; keys M and 2 to 4 swap this reference in
			// OnKeyDown.
			menu = menu1;

            // load planets sprite
            spriteTexture = TextureLoader.FromFile(device, "planets8.tga");

            // load sky sprire
            skySpriteTexture = TextureLoader.FromFile(device, "stars1.bmp");

            // load ship sprite
            shipTexture = TextureLoader.FromFile(device, "ship.tga");

            // create sprite
            sprite = new Sprite(device);

			// Two sizes of the same font: the smaller is handed to the side frames, the larger is
			// used for titles drawn by DrawTitle.
			font = new Microsoft.DirectX.Direct3D.Font(device, new System.Drawing.Font("Zamolxis II", 14, FontStyle.Regular));
			font2 = new Microsoft.DirectX.Direct3D.Font(device, new System.Drawing.Font("Zamolxis II", 20, FontStyle.Regular));

            // Turn culling off so we see front and back of triangle
            device.RenderState.CullMode = Cull.None;

            // Source-alpha blending lets sprites with alpha and the half-transparent trap
            // triangles mix with what is already drawn.
            device.RenderState.AlphaBlendEnable = true;
			device.RenderState.SourceBlend = Blend.SourceAlpha;
            device.RenderState.DestinationBlend = Blend.InvSourceAlpha;
        }

		/// <summary>
		///  The key has been released
		/// </summary>
		protected override void OnKeyUp(KeyEventArgs e) 
		{
		}
	
		/// <summary>
		///  The key has been pressed 
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e) 
		{
			// In the menu, 1 starts a two-player game, M and 2 to 4 pick the menu page shown, and
			// Escape closes the form.
			if (this.state == 0) 
			{
				switch (e.KeyCode) {
					case Keys.D1:
						{
							this.numberOfPlayers = 2;
							// Switching to state 1 before Invalidate makes OnPaint take the game
							// branch, which then keeps repainting itself.
							this.state = 1;
							// stop play music
							mp3.Stop();
							// start game
							LoadGameDefaults();
							// play tracks
							mp3track.Play();
							// Volume is in hundredths of a decibel, so -300 plays the game track 3
							// dB below full.
							mp3track.Volume = -300;
							//starts rendering
							Invalidate();
							break;
						}
					case Keys.M:{
									menu = menu1;
									Invalidate();
									break;
								}
					case Keys.D2:{
									menu = menu2;
									Invalidate();
									break;
								}
					case Keys.D3:{
									menu = menu3;
									Invalidate();
									break;
								}
					case Keys.D4:{
									menu = menu4;
									Invalidate();
									break;
								}
					case Keys.Escape:
						{
							this.Close();
							break;
						}
				}
				
				base.OnKeyDown(e);
			} 
			else if ((this.state == 1) || (this.state == 2) || (this.state == 3)) 
			{
				// handling ship[0] A S D
				if (e.KeyCode == Keys.A) 
				{ 
					// The launch sound plays only when Launch reports true; Pan 10000 places it
					// fully on the right channel.
					if (ship[0].Launch() == true) 
					{
						// A new buffer is loaded from the file on each successful launch.
						SecondaryBuffer sound = new SecondaryBuffer("launch.wav", soundDevice);
						sound.Pan = 10000;
						sound.Play(0, 0);
					}
				}
				if (e.KeyCode == Keys.S) 
				{ 
					// Rotation and addPlanet are only attempted while the ship is docked.
					if (ship[0].Docked == true) 
					{
						ship[0].SwitchRotation();
					}
				}
				if (e.KeyCode == Keys.D) 
				{ 
					if (ship[0].Docked == true) 
					{
						// The sound plays only when addPlanet returns true.
						if (ship[0].addPlanet() == true) 
						{
							// play sound for trap planet
							SecondaryBuffer sound = new SecondaryBuffer("addPlanet.wav", soundDevice);
							sound.Pan = 10000;
							sound.Play(0, 0);
						}
					}
				}
				
				// handling ship[1] NumPad1 NumPad2 NumPad3
				if (e.KeyCode == Keys.NumPad1) 
				{
					if (ship[1].Launch() == true) 
					{
						SecondaryBuffer sound = new SecondaryBuffer("launch.wav", soundDevice);
						// Ship 1's sounds pan fully left, mirroring ship 0.
						sound.Pan = -10000;
						sound.Play(0, 0);
					}
				}
				
				if (e.KeyCode == Keys.NumPad2) 
				{
					if (ship[1].Docked == true) 
					{
						ship[1].SwitchRotation();
					}
				}
				if (e.KeyCode == Keys.NumPad3) 
				{
					if (ship[1].Docked == true) 
					{
						if (ship[1].addPlanet() == true) 
						{
							SecondaryBuffer sound = new SecondaryBuffer("addPlanet.wav", soundDevice);
							sound.Pan = -10000;
							sound.Play(0, 0);
						}
					}
				}
				// R rebuilds the field without clearing scores, so the round restarts while the
				// match tally stays.
				if (e.KeyCode == Keys.R) 
				{ 
					LoadGameDefaults();
				}
				if (e.KeyCode == Keys.Escape)
				{
					// Escape returns to the menu: scores reset, game music stops, menu music
					// restarts and the first menu page is shown.
					this.state = 0;
					this.score[0] = 0;
					this.score[1] = 0;
					mp3track.Stop();
					mp3.Play();
					menu = menu1;
				}
				
				base.OnKeyDown(e);
			}
		}

		/// <summary>
		/// Called when the client area to be painted.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e) 
		{
			// Frame start time; the busy wait below holds the frame until 15 ms have passed since
			// this tick.
			this.elapsedTime = Environment.TickCount;

			if ((this.state == 1) || (this.state == 2) || (this.state == 3)) 
			{
				int count;
				int dist;
				// Stays 5 in state 1; the title code below overwrites it with the countdown in
				// states 2 and 3.
				int secondsLeft = 5;
							
				// computing animation for funcy sun
				this.sun.SpriteNumber += step;
				// The sun's frame index bounces between 0 and 4: on overshoot the step is negated
				// and applied twice to undo it. Example: 4.0 plus 0.1 gives 4.1, step flips to
				// -0.1, and the value ends at 3.9.
				if (this.sun.SpriteNumber > 4 || this.sun.SpriteNumber < 0)
				{
					this.step = -1 * this.step;
					this.sun.SpriteNumber += this.step + this.step;
				}
				
				// The sky sprite batch ends before DrawRest and the trap triangles, which draw
				// straight on the device, so the second sprite batch below lands on top of them.
				this.device.Clear(ClearFlags.Target, Color.Black, 1.0f, 0);
				this.device.BeginScene();
				
				this.sprite.Begin( SpriteFlags.AlphaBlend );
				this.sky.Draw(sprite, skySpriteTexture, skySpriteSize);
				this.sprite.End();
				//frame left
				leftFrame.DrawRest(device, score[0]);
				rightFrame.DrawRest(device, score[1]);

				// Trap damage runs before the health check, so a ship pushed below zero by a trap
				// starts exploding in the same frame.
				DoTrapStuff();
				CheckShipsHealth();


				this.sprite.Begin( SpriteFlags.AlphaBlend );
				leftFrame.Draw(sprite);
				rightFrame.Draw(sprite);
				
				// Sun frames sit on the sheet row starting at y 33, one 32-pixel cell per index;
				// an index of 2.7 truncates to cell 2 at x 64.
				this.sun.Draw(sprite, spriteTexture,	new Rectangle(Form1.planetSpriteSize.Width * (int)this.sun.SpriteNumber, Form1.planetSpriteSize.Y + 33, Form1.planetSpriteSize.Width, Form1.planetSpriteSize.Height));
				
				// All eight planets advance and draw their cell from the top row, chosen by each
				// planet's SpriteNumber.
				for (dist=0;dist<8;dist++)
				{
					planet[dist].UpdatePosition();
					planet[dist].Draw(sprite, spriteTexture, new Rectangle(Form1.planetSpriteSize.Width * (int)this.planet[dist].SpriteNumber, Form1.planetSpriteSize.Y, Form1.planetSpriteSize.Width, Form1.planetSpriteSize.Height));
				}
				
				// Each ship has three trap slots; a slot named "None" is empty and draws nothing.
				// Markers are drawn 10 pixels up and left of the trap position.
				for (count=0; count<3; count++) 
				{
				
					if (this.ship[0].Trap[count].Name != "None") 
					{
						this.sprite.Draw(this.spriteTexture, new Rectangle(0,170,50,50), new Vector3(0,0,0), new Vector3(this.ship[0].Trap[count].XPosition - 10, this.ship[0].Trap[count].YPosition- 10,1), Color.White);
					}
					if (this.ship[1].Trap[count].Name != "None") 
					{
						this.sprite.Draw(this.spriteTexture, new Rectangle(50,170,50,50), new Vector3(0,0,0), new Vector3(this.ship[1].Trap[count].XPosition - 10, this.ship[1].Trap[count].YPosition- 10,1), Color.White);
					}

				}

				for (count = 0; count < numberOfPlayers; count++) 
				{
				
					// A nonzero Exploding value is the explosion frame counter: it starts at 1 and
					// rises 0.2 per frame, so each sheet cell shows for five frames, and the ship
					// is no longer moved by gravity.
					if (this.ship[count].Exploding != 0.0f)
					{
						int row;
						int column;
						Rectangle explosionSource;

						
						// Cells for values 1 to 6 run along the row at y 64; later ones use the
						// next row 41 pixels down with the column shifted back by 5. Example: 3.4
						// gives column 2, source x 86, y 64; 7.2 gives column 1 on row 1, x 45, y
						// 105.
						row = 0;
						column = (int)ship[count].Exploding-1;
						if (ship[count].Exploding > 6.0f) 
						{
							row = 1;
							column = column-5;
						}

						explosionSource = new Rectangle((Form1.shipExplodingSpriteSize.Width * column) + 4, 64 + Form1.shipExplodingSpriteSize.Height * row, Form1.shipExplodingSpriteSize.Width, Form1.shipExplodingSpriteSize.Height);
						this.ship[count].Exploding += 0.2f;
						
						this.ship[count].Draw(sprite, spriteTexture, explosionSource);
					}
					else 
					{
						// Live ships move by the summed pull from GravityResult, and each draws
						// its own 7-pixel cell from the ship texture by player index.
						this.ship[count].UpdatePosition(GravityResult(ship[count]));
						
						this.ship[count].Draw(sprite, shipTexture, new Rectangle(shipSpriteSize.Width*count, shipSpriteSize.Y, shipSpriteSize.Width, shipSpriteSize.Height));
					}	
				}
				// Called every frame, so in state 3 winner is reset to the ship name before the
				// title code below maps it.
				CheckScore();

				if (this.state == 1) 
				{
					this.leftFrame.DrawTitle("VERSUS", Color.Orange, this.font2);
				}
				else if (this.state == 2) 
				{
					// Whole seconds since the explosion, subtracted from 3: 1500 ms elapsed shows
					// 2, and at 3000 ms the value reaches 0 and a new round is loaded after this
					// frame.
					secondsLeft = Environment.TickCount - explosionTime;
					
					secondsLeft = secondsLeft / 1000;
					secondsLeft = 3 - secondsLeft;
					this.leftFrame.DrawTitle(this.winner + " WON!\nNew round in " + secondsLeft + " seconds.", Color.Gold, this.font2);
				}
				else if (this.state == 3) 
				{
					// Same countdown as state 2, but from 5 seconds.
					secondsLeft = Environment.TickCount - explosionTime;
					
					secondsLeft = secondsLeft / 1000;
					secondsLeft = 5 - secondsLeft;
					// Maps the ship name set by CheckScore this frame to the title shown:
					// Amenhotep becomes Anubis, any other name Zamolxe.
					if (this.winner == "Amenhotep")
					{
						this.winner = "Anubis";
					}
					else
					{
						this.winner = "Zamolxe";
					}

					this.leftFrame.DrawTitle("The Ultimate WarGod is " + this.winner + "!\nNew season in " + secondsLeft + " ages.", Color.Green, font2);
				}

				sprite.End();
				
				device.EndScene();
				// The sprite batch and scene are ended before Present shows the back buffer.
				device.Present();
				// if the track has finished reset to start
				if (mp3track.Stopped) 
				{
					// Rewinding and replaying loops the game track once it ends.
					mp3track.CurrentPosition = 0;
					mp3track.Play();
				}

				// Busy-waits until at least 15 ms have passed since the frame began, which caps
				// the loop near 66 frames per second.
				do {
					// just idle
				} while ((Environment.TickCount - this.elapsedTime) < 15);
				// After the countdown a round restarts only if the match is not won; CheckScore
				// may instead switch to state 3. A finished match reloads the field and zeroes
				// both scores.
				if ((secondsLeft <= 0) && (state == 2) && (!CheckScore()))
				{
					LoadGameDefaults();
				}
				else if ((secondsLeft <= 0) && (state == 3)) 
				{
					LoadGameDefaults();
					score[0] = 0;
					score[1] = 0;
				}
				// Invalidating from inside OnPaint queues the next paint, which is what keeps the
				// game loop running.
				Invalidate();
			}
			else if (this.state == 0) 
			{	//render menu
             
				// The menu branch does not invalidate again, so it redraws only after a key press
				// or a system paint request.
				this.device.Clear(ClearFlags.Target, Color.Black, 1.0f, 0);
				this.device.BeginScene();
					
				this.sprite.Begin( SpriteFlags.AlphaBlend );
				// The chosen menu texture is drawn as one full-screen source rectangle at (20,
				// 20).
				new GraphicsSprite(20, 20).Draw(this.sprite, menu, new Rectangle(0, 0, Form1.ScreenWidth, Form1.ScreenHeight));
				
				sprite.End();

				device.EndScene();
				device.Present();
				
				// if the track has finished reset to start
				if (mp3.Stopped) 
				{
					// Menu music loops the same way, but the check runs only when the menu
					// repaints.
					mp3.CurrentPosition = 0;
					mp3.Play();
				}
			
			}
		}

		/// <summary>
		/// Rebuilds the whole field for a round: sets state 1, creates sun, planets, ships and side
		/// frames fresh, and resets the gravity counter and sun step. Scores are left alone.
		/// </summary>
		private void LoadGameDefaults() 
		{
			state = 1;

			this.sky = new GraphicsSprite();
			this.sun = new Planet("Sun", 512, 384);

			this.planet = new Planet[8];

			time = 0;

			// Each planet gets a second argument from 1 to 8, a random value from 0 to 5, and a
			// fourth argument whose size falls from 0.05 for the first to 1/140 for the last and
			// whose sign is random, since (-1) to the power 0 or 1 is plus or minus one.
			System.Random random = new System.Random();
			planet[0] = new Planet("Mercury",		1,		random.Next(6), 0.05 * Math.Pow(-1,random.Next(2)),			center,	Form1.planetSpriteSize.Width,	0);
			planet[1] = new Planet("Venus",		2,		random.Next(6), (1.0/40.0) * Math.Pow(-1,random.Next(2)),		center,	Form1.planetSpriteSize.Width,	1);
			planet[2] = new Planet("Earth",		3,		random.Next(6), (1.0/60.0) * Math.Pow(-1,random.Next(2)),		center,	Form1.planetSpriteSize.Width,	5);
			planet[3] = new Planet("Mars",		4,		random.Next(6), (1.0/80.0) * Math.Pow(-1,random.Next(2)),		center,	Form1.planetSpriteSize.Width,	7);
			planet[4] = new Planet("Jupiter",		5,		random.Next(6), (1.0/100.0)* Math.Pow(-1,random.Next(2)),		center,	Form1.planetSpriteSize.Width,	4);
			planet[5] = new Planet("Saturn",		6,		random.Next(6), (1.0/120.0)* Math.Pow(-1,random.Next(2)),		center,	Form1.planetSpriteSize.Width,	9);
			planet[6] = new Planet("Uranus",		7,		random.Next(6), (1.0/130.0)* Math.Pow(-1,random.Next(2)),		center,	Form1.planetSpriteSize.Width,	3);
			planet[7] = new Planet("Neptune",	8,		random.Next(6), (1.0/140.0)* Math.Pow(-1,random.Next(2)),		center,	Form1.planetSpriteSize.Width,	2);

			// ship stuff
			this.ship = new Ship[numberOfPlayers];
			// Each ship starts on a different random planet among the first seven; the loop
			// redraws until ship 1's index differs from ship 0's.
			int planetDec = random.Next(7);
			this.ship[0] = new Ship("Decebal", planet[planetDec], 0.05 * Math.Pow(-1,random.Next(2)), new Vector2(3,4), 2, 1);
			int planetAm = random.Next(7);
			while (planetAm == planetDec) 
			{
				planetAm = random.Next(7);
			}
			this.ship[1] = new Ship("Amenhotep", planet[planetAm], 0.05 * Math.Pow(-1,random.Next(2)), new Vector2(3,4), 2, 2);

			// left and rigth frames for game table
			leftFrame = new Frame(	 new Rectangle(0, 0, 300, ScreenHeight), logo1, font, 0, new Ship[] { this.ship[0], null });
			rightFrame = new Frame(new Rectangle(ScreenWidth-300, 0, 300, ScreenHeight), logo2, font, 1, new Ship[] { this.ship[1], null });
			
			this.step = 0.1f;
		}
		
		/// <summary>
		/// Sums the pull of the planets on a ship. A planet counts when it is not the one named by
		/// PlanetName (unless time exceeds 100), when its Side is 0 or equals the ship's, and when
		/// it lies within maxGravityDistance; its pull is the offset toward it divided by its
		/// Gravity. Example: offset (30, 40), length 50, Gravity 10 adds (3, 4).
		/// </summary>
		private Vector2 GravityResult(Ship ship) 
		{
			Vector2 result = new Vector2(0.0f, 0.0f);
			Vector2 offset;
			int count;
			for (count=0;count<8;count++) 
			{
				offset = new Vector2(planet[count].Center.X - ship.Center.X, planet[count].Center.Y - ship.Center.Y);
				// The time counter rises once per skipped planet and is one field shared by both
				// ships' calls, so the planet named by PlanetName stays ignored only until skips
				// in total pass 100.
				if ((this.planet[count].Name != ship.PlanetName) || (this.time > 100)) 
				{
					if ((this.planet[count].Side == 0) || (this.planet[count].Side == ship.Side)) 
					{
						if (offset.Length() < maxGravityDistance) 
						{
							// Coming within the ship's Orbit docks it on that planet and restarts
							// the counter; the pull is still added for this frame.
							if (offset.Length() < ship.Orbit) 
							{
								this.time = 0;
								ship.Dock(this.planet[count]);
							}
							result = result + new Vector2(offset.X/(float)this.planet[count].Gravity, offset.Y/(float)this.planet[count].Gravity);
						}
					}
					else 
					{
						time++;
					}
				}
				else 
				{
					time++;
				}
			
			}
			// A ship out of range of every planet gets (0, 0).
			return result;
		}

		/// <summary>
		/// Initialize the direct sound device and load the sound buffer located in directory bin/debug
		/// </summary>
		private void InitializeSound() 
		{			
			// Create the device 
			soundDevice = new Microsoft.DirectX.DirectSound.Device();
			// Set the Cooperativelevel as normal
			soundDevice.SetCooperativeLevel(this, CooperativeLevel.Normal);
			
			// Create the sound.  Note the path is relative to the bin\debug folder.
			explosionSound = new SecondaryBuffer("explosion.wav", soundDevice);
			
			// Menu music starts immediately; the game track waits until a game begins.
			mp3 = new Microsoft.DirectX.AudioVideoPlayback.Audio("menu.mp3");
			mp3track = new Microsoft.DirectX.AudioVideoPlayback.Audio("track.mp3");
			mp3.Play();
		}
		
		/// <summary>
		/// First empties any trap slot whose health fell below zero. Then, for each ship with a set
		/// trap, draws a half-transparent triangle through its three trap centers, red for ship 0
		/// and blue for ship 1. The opposing ship loses 1 health per frame inside it, and each
		/// Taken planet among the first seven inside it, other than the vertices, loses 1 while
		/// every vertex loses 0.3.
		/// </summary>
		private void DoTrapStuff () 
		{
			int x, y;
			for (x=0;x<2; x++) 
			{
				for (y=0; y<3; y++) 
				{
					// An emptied slot gets a fresh "None" placeholder and the ship's trap is
					// marked unset.
					if(this.ship[x].Trap[y].Health < 0.0f) 
					{
						this.ship[x].Trap[y].Health = 100.0f;
						this.ship[x].TrapSet = false;
						this.ship[x].Trap[y].Taken = false;
						this.ship[x].Trap[y] = new Planet ("None", 0,0);
					}
				}
			}

			if (ship[0].TrapSet) 
			{
				CustomVertex.TransformedColored[] trap;
				trap = new CustomVertex.TransformedColored[3];
				trap[0] = new CustomVertex.TransformedColored(new Vector4(ship[0].Trap[0].Center.X, ship[0].Trap[0].Center.Y, 0.5f, 1.0f), Color.FromArgb(127,255,0,0).ToArgb() );
				trap[1] = new CustomVertex.TransformedColored(new Vector4(ship[0].Trap[1].Center.X, ship[0].Trap[1].Center.Y, 0.5f, 1.0f), Color.FromArgb(127,255,0,0).ToArgb() );
				trap[2] = new CustomVertex.TransformedColored(new Vector4(ship[0].Trap[2].Center.X, ship[0].Trap[2].Center.Y, 0.5f, 1.0f), Color.FromArgb(127,255,0,0).ToArgb() );
				// Vertices are pre-transformed screen coordinates, so the triangle draws without
				// any matrices.
				device.VertexFormat = CustomVertex.TransformedColored.Format;
				device.DrawUserPrimitives(PrimitiveType.TriangleList, 1, trap);
				if (ship[1].inTriangle(ship[0].Trap[0].Center, ship[0].Trap[1].Center, ship[0].Trap[2].Center)) 
				{
					ship[1].Health = ship[1].Health - 1.0f;
				} 
				
				for (y = 0; y<7; y++) 
				{
					// At 1 health per frame, a planet reset to 100 falls below zero after 101
					// frames inside the triangle.
					if (planet[y].inTriangle(ship[0].Trap[0].Center, ship[0].Trap[1].Center, ship[0].Trap[2].Center) && (planet[y].Taken == true) && ( (planet[y].Name != ship[0].Trap[0].Name) && (planet[y].Name != ship[0].Trap[1].Name) && (planet[y].Name != ship[0].Trap[2].Name) ) )
					{
						planet[y].Health = planet[y].Health - 1.0f;
						ship[0].Trap[0].Health = ship[0].Trap[0].Health - 0.3f;
						ship[0].Trap[1].Health = ship[0].Trap[1].Health - 0.3f;
						ship[0].Trap[2].Health = ship[0].Trap[2].Health - 0.3f;
						// When the planet breaks it is restored to 100 and freed, and the other
						// ship loses the trap slot holding it, which also unsets that ship's trap.
						if (planet[y].Health < 0.0f) 
						{
							planet[y].Health = 100.0f;
							ship[1].TrapSet = false;
							int x1 = 0;
							// Finds which of ship 1's trap slots holds this planet, matching by
							// name.
							while ((x1 < 3) && (planet[y].Name != ship[1].Trap[x1].Name)) 
							{
								x1++;
							}
							this.ship[1].Trap[x1] = new Planet ("None", 0,0);
						
							planet[y].Taken = false;
						}
					}
				}
			}

			if (ship[1].TrapSet) 
			{
				CustomVertex.TransformedColored[] trap1 = new CustomVertex.TransformedColored[3];
				trap1[0] = new CustomVertex.TransformedColored(new Vector4(ship[1].Trap[0].Center.X, ship[1].Trap[0].Center.Y, 0.5f, 1.0f), Color.FromArgb(127,0,0,255).ToArgb() );
				trap1[1] = new CustomVertex.TransformedColored(new Vector4(ship[1].Trap[1].Center.X, ship[1].Trap[1].Center.Y, 0.5f, 1.0f), Color.FromArgb(127,0,0,255).ToArgb() );
				trap1[2] = new CustomVertex.TransformedColored(new Vector4(ship[1].Trap[2].Center.X, ship[1].Trap[2].Center.Y, 0.5f, 1.0f), Color.FromArgb(127,0,0,255).ToArgb() );
				device.VertexFormat = CustomVertex.TransformedColored.Format;
				device.DrawUserPrimitives(PrimitiveType.TriangleList, 1, trap1);
				if (ship[0].inTriangle(ship[1].Trap[0].Center, ship[1].Trap[1].Center, ship[1].Trap[2].Center)) 
				{
					ship[0].Health = ship[0].Health - 1.0f;
				} 
				// Mirror of the block above with the ships' roles swapped.
				for (y=0; y<7; y++) 
				{
					if (planet[y].inTriangle(ship[1].Trap[0].Center, ship[1].Trap[1].Center, ship[1].Trap[2].Center) && (planet[y].Taken == true) && ( (planet[y].Name != ship[1].Trap[0].Name) && (planet[y].Name != ship[1].Trap[1].Name) && (planet[y].Name != ship[1].Trap[2].Name) ) )
					{
						planet[y].Health = planet[y].Health - 1.0f;
						ship[1].Trap[0].Health = ship[1].Trap[0].Health - 0.3f;
						ship[1].Trap[1].Health = ship[1].Trap[1].Health - 0.3f;
						ship[1].Trap[2].Health = ship[1].Trap[2].Health - 0.3f;
						if (planet[y].Health < 0.0f) 
						{
							planet[y].Health = 100.0f;
							ship[0].TrapSet = false;
							int x1 = 0;
							while ((x1 < 3) && (planet[y].Name != ship[0].Trap[x1].Name)) 
							{
								x1++;
							}
							this.ship[0].Trap[x1] = new Planet ("None", 0,0);
						
							planet[y].Taken = false;
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Detects a destroyed ship. The first frame its health is below zero starts the explosion,
		/// stamps explosionTime for the countdown, plays the sound and awards the point to the
		/// opponent; the Exploding check keeps that point from being given twice. Health is clamped
		/// to 0, the state becomes 2, and CheckScore promotes it to 3 when the point brings a score
		/// to 5.
		/// </summary>
		private void CheckShipsHealth () 
		{
			int i;
			for (i = 0; i<2; i++) 
			{
				if (this.ship[i].Health < 0.0f) 
				{
					if (this.ship[i].Exploding == 0.0f) 
					{
						this.explosionTime = 	Environment.TickCount;
						this.ship[i].Exploding+=1.0f;
						this.explosionSound.Play(0, BufferPlayFlags.Default); 
						if (i == 0) 
						{
							score[1]++;
						}
						else 
						{
							score[0]++;
						}
					}
					ship[i].Health =0.0f;
					if (i == 0)
					{
						this.winner = this.ship[1].Name;
					}
					else 
					{
						this.winner = this.ship[0].Name;
					}
					this.state = 2;
					CheckScore();
				}
			}
		}
		


		// returnt true when the game is ended
		private bool CheckScore() 
		{
			// Five points wins the match: the winner's ship name is stored, state is set to 3 and
			// true is returned. Player 0 is checked first. Because it runs every frame, state
			// stays 3 while a score is 5.
			if (score[0] == 5) 
			{
				winner = this.ship[0].Name;
				this.state = 3;
				return true;
			}
			else if (score[1] == 5) 
			{
				winner = this.ship[1].Name;
				this.state = 3;
				return true;
			}
			return false;
		}
	}
}
