/*
 * Tests Game1 by subclassing it, so each test drives the real game loop through Run and sees every
 * frame through the overridden Update. The Fusion engine stub writes a line to the console for
 * each call it gets, and that output is captured from before Game1's constructor on. The tests
 * then check that log, the frame times the stub stored, and how many frames ran.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using AngryBirdsSeasons;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework;
using Xunit;

// Each test runs a new Game1 as the Program does.
public class Game1Tests : Game1
{
	/// <summary>
	/// These SDL2 calls attach a virtual game controller, so the test can press Back without
	/// hardware.
	/// </summary>
	[DllImport("libSDL2-2.0.so.0")]
	static extern int SDL_JoystickAttachVirtual(int type, int axes, int buttons, int hats);
	[DllImport("libSDL2-2.0.so.0")]
	static extern IntPtr SDL_JoystickOpen(int index);
	[DllImport("libSDL2-2.0.so.0")]
	static extern int SDL_JoystickSetVirtualButton(IntPtr pad, int button, byte down);

	// Field initializers run before Game1's constructor.
	readonly StringWriter output = Capture();
	/// <summary>
	/// Each test must set onFrame before Run, because Update calls it on every frame.
	/// </summary>
	Action<int, GameTime> onFrame;
	int frame;

	static StringWriter Capture()
	{
		StringWriter writer = new StringWriter();
		Console.SetOut(writer);
		return writer;
	}

	protected override void Update(GameTime gameTime)
	{
		base.Update(gameTime);
		// The pre-increment numbers frames from 1, so the first Update sees n == 1.
		onFrame(++frame, gameTime);
		// This cap makes Run return even if a test's own exit condition never fires.
		if (frame == 300)
		{
			Exit();
		}
	}

	// Dispose quits SDL, which crashes the next game in this process.
	protected override void Dispose(bool disposing)
	{
	}

	void Raise(string name, EventArgs args)
	{
		// Reads the event's private delegate field, which has the event's name, because the event
		// can't be raised from outside its class.
		Delegate handlers = (Delegate)typeof(PhoneApplicationService).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(PhoneApplicationService.Current);
		// Current is static, so games from earlier tests may still be subscribed; only this game's
		// handler is invoked.
		Array.Find(handlers.GetInvocationList(), handler => handler.Target == this).DynamicInvoke(this, args);
	}

	[Fact]
	public void StartsEngineAndHandsItEachFramesTimes()
	{
		Fusion.Game engine = (Fusion.Game)typeof(Game1).GetField("fusionGame", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this);
		onFrame = (n, time) =>
		{
			if (n == 10)
			{
				// Both sides are seconds as doubles and are compared to nine decimal places.
				Assert.Equal(time.ElapsedGameTime.TotalSeconds, engine.Elapsed, 9);
				Assert.Equal(time.TotalGameTime.TotalSeconds, engine.Total, 9);
				Exit();
			}
		};
		Run();
		// Startup order: the native DLL is registered, the engine is constructed and activated,
		// then it is initialized with two configs and the 800x480 back buffer.
		Assert.StartsWith("RegisterComDll " + typeof(Game1).Namespace + "-native.dll\nGame\nactivate\nInitialize \"\" \"config-mango.lua\" {X:800 Y:480}\n", output.ToString());
	}

	[Fact]
	public void BackClosesTheScreenThenQuits()
	{
		// SDL's virtual controller presses Back at frames 10 and 20, for one frame each.
		IntPtr pad = SDL_JoystickOpen(SDL_JoystickAttachVirtual(1, 6, 15, 0));
		// At frames 10 and 20, 1 - n % 10 gives 1 (press); at frames 11 and 21 it gives 0
		// (release).
		onFrame = (n, time) =>
		{
			if (n % 10 < 2)
			{
				SDL_JoystickSetVirtualButton(pad, 4, (byte)(1 - n % 10));
			}
		};
		Run();
		// The first press finds the screen open, so Back reaches the engine as a key down and a
		// key up and closes it. The second press finds it safe to quit, so the game quits and
		// stops at frame 21.
		Assert.EndsWith("SafeToQuit False\nSetKeyDown Back True\nSetKeyDown Back False\nSafeToQuit True\nQuit\n", output.ToString());
		Assert.Equal(21, frame);
	}

	[Fact]
	public void ActivationStaysPaired()
	{
		onFrame = (n, time) =>
		{
			if (n == 10)
			{
				// The log is cleared so that only the calls below are checked.
				output.GetStringBuilder().Clear();
				OnActivated(this, EventArgs.Empty);
				Raise("Activated", new ActivatedEventArgs());
				OnDeactivated(this, EventArgs.Empty);
				Raise("Deactivated", new DeactivatedEventArgs());
				Raise("Activated", new ActivatedEventArgs());
				Raise("Deactivated", new DeactivatedEventArgs());
				OnDeactivated(this, EventArgs.Empty);
				Exit();
			}
		};
		Run();
		// The game starts active, so only real changes log a line. OnDeactivated logs deactivate,
		// the raised Activated logs activate, and the raised Deactivated logs deactivate. The
		// repeated calls log nothing.
		Assert.Equal("deactivate\nactivate\ndeactivate\n", output.ToString());
	}
}
