// Stand-in for the native engine: each call but Update writes one line.
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Fusion
{
	public class GraphicsDeviceProxy
	{
		public GraphicsDevice Device;

		public GraphicsDeviceProxy(GraphicsDevice device)
		{
			Device = device;
		}
	}

	public class Game
	{
		// A screen is open over the menu until a Back key-down closes it.
		bool screenOpen = true;
		public double Elapsed, Total;

		public static void RegisterComDll(string name)
		{
			Console.WriteLine("RegisterComDll " + name);
		}

		public Game()
		{
			Console.WriteLine("Game");
		}

		public void Initialize(string[] configs, GraphicsDeviceProxy proxy)
		{
			Console.WriteLine("Initialize \"" + string.Join("\" \"", configs) + "\" " + proxy.Device.PresentationParameters.Bounds.Size);
		}

		public void Update(double elapsed, double total)
		{
			Elapsed = elapsed;
			Total = total;
		}

		public bool SafeToQuit()
		{
			Console.WriteLine("SafeToQuit " + !screenOpen);
			return !screenOpen;
		}

		public void Quit()
		{
			Console.WriteLine("Quit");
		}

		public void SetKeyDown(Keys key, bool down)
		{
			Console.WriteLine("SetKeyDown " + key + " " + down);
			screenOpen &= !(key == Keys.Back && down);
		}

		public void activate()
		{
			Console.WriteLine("activate");
		}

		public void deactivate()
		{
			Console.WriteLine("deactivate");
		}
	}
}
