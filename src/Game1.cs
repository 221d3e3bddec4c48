/*
 * Hosts a Fusion.Game engine inside an XNA Game, passing it the graphics device, per-frame timing,
 * Back-button input, and phone activation changes. Setup runs in order: the constructor registers
 * the native DLL and creates the engine, LoadContent initializes it, then Update drives it each
 * frame. Draw does nothing here.
 */
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace AngryBirdsSeasons
{
    public class Game1 : Game
    {
		GraphicsDeviceManager graphics;
		Fusion.Game fusionGame;
		/// <summary>
		/// Pad state from the previous frame, used to detect when Back changes to pressed.
		/// </summary>
		GamePadState oldState;
		/// <summary>
		/// Tracks whether the engine is active, so repeated activate or deactivate calls do
		/// nothing.
		/// </summary>
		bool m_activated = false;

		public Game1()
        {
			graphics = new GraphicsDeviceManager(this);
			graphics.PreferredBackBufferWidth = 800;
			graphics.PreferredBackBufferHeight = 480;
			graphics.IsFullScreen = true;
			graphics.SynchronizeWithVerticalRetrace = false;
			IsFixedTimeStep = false;
			
			Content.RootDirectory = "Content";
			// The native DLL is registered before the Fusion.Game is constructed.
			Fusion.Game.RegisterComDll("AngryBirdsSeasons-native.dll");
			fusionGame = new Fusion.Game();

			Microsoft.Phone.Shell.PhoneApplicationService.Current.Activated +=
				new System.EventHandler<Microsoft.Phone.Shell.ActivatedEventArgs>(gameActivatedHandler);
            Microsoft.Phone.Shell.PhoneApplicationService.Current.Deactivated +=
                new System.EventHandler<Microsoft.Phone.Shell.DeactivatedEventArgs>(OnDeactivated);

        }

		protected override void Initialize()
		{
			base.Initialize();
			oldState = GamePad.GetState(PlayerIndex.One);
        }

		protected override void LoadContent()
		{
			string[] configs = { "", "config-mango.lua" };
			fusionGame.Initialize(configs, new Fusion.GraphicsDeviceProxy(GraphicsDevice));
		}

		protected override void UnloadContent()
		{
		}

		protected override void Update(GameTime gameTime)
		{
            UpdateInput(); // Allows the game to exit

			// Both times are converted from milliseconds to seconds, e.g. a 16.7 ms frame becomes
			// 0.0167.
			fusionGame.Update(gameTime.ElapsedGameTime.TotalMilliseconds * 0.001, gameTime.TotalGameTime.TotalMilliseconds * 0.001);
			base.Update(gameTime);
		}

		private void UpdateInput()
		{
			GamePadState gamePadState = GamePad.GetState(PlayerIndex.One);
			// This fires only on the frame Back changes to pressed. The else branch sends key-up
			// on every frame after a pressed frame, including while Back is still held.
			if (gamePadState.Buttons.Back == ButtonState.Pressed && oldState.Buttons.Back != ButtonState.Pressed)
			{
				if (fusionGame.SafeToQuit())
				{
					fusionGame.Quit();
					Exit();
				}
				else
				{
					fusionGame.SetKeyDown(Keys.Back, true);
				}
			}
			else if (oldState.Buttons.Back == ButtonState.Pressed)
			{
				fusionGame.SetKeyDown(Keys.Back, false);
			}

            oldState = gamePadState;
		}


		protected override void Draw(GameTime gameTime)
		{

		}

		void gameActivatedHandler(object sender, Microsoft.Phone.Shell.ActivatedEventArgs args)
		{
			OnActivated(sender, args);
		}

		/// <summary>
		/// Acts only when the engine is active.
		/// </summary>
		protected override void OnDeactivated(object sender, System.EventArgs args)
		{
			if (m_activated)
			{
    			fusionGame.deactivate();
    			m_activated = false;
    			base.OnDeactivated(sender, args);
			}
		}
		
		protected override void OnActivated(object sender, System.EventArgs args)
		{
			if (!m_activated)
			{
				fusionGame.activate();
				m_activated = true;
				base.OnActivated(sender, args);
			}
		}
	}
}
