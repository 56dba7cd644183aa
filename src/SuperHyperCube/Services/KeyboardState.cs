/*
 * Tracks per-key transitions from the engine's key buffer. Each Update first ages last frame's
 * results, turning Pressed into Down and dropping Released, then applies the newly buffered
 * events. GetKeyState reports Idle for any key that is not being tracked.
 */
using System.Collections.Generic;
using ComponentFramework.Modules;
using MTV3D65;
using SuperHyperCube.Structure;
using System;
using System.Linq;

namespace SuperHyperCube.Services
{
	internal interface IKeyboardState : IService
	{
		ButtonAction GetKeyState(CONST_TV_KEY key);
	}
	
	internal class KeyboardState : Service, IKeyboardState
	{
		/// <summary>
		/// At most 16 buffered key events are read per update.
		/// </summary>
		private const int SimultaneousKeys = 16;
		private readonly TV_KEYDATA[] keyBuffer = new TV_KEYDATA[SimultaneousKeys];
		private readonly Dictionary<CONST_TV_KEY, ButtonAction> keys = new Dictionary<CONST_TV_KEY, ButtonAction>();

		public KeyboardState(ComponentFramework.ICore core) : base (core)
		{
		}

		public override void Update(System.TimeSpan elapsedTime)
		{
			if (keys.Keys.Count > 0)
				foreach (var key in keys.Keys.ToArray())
					switch (keys[key])
					{
						case ButtonAction.Pressed:
							this.keys.Remove(key);
							this.keys.Add(key, ButtonAction.Down);
							break;
						case ButtonAction.Released:
							this.keys.Remove(key);
							break;
					}
			int count = 0;
			this.InputEngine.GetKeyBuffer(this.keyBuffer, ref count);
			foreach (var keyData in this.keyBuffer.Take(count))
			{
				var key = (CONST_TV_KEY) keyData.Key;
				var action = keyData.Pressed == 1 ? ButtonAction.Pressed :
					keyData.Released == 1 ? ButtonAction.Released : ButtonAction.Idle;
				// Later events for the same key overwrite earlier ones, so a press and a release
				// in one buffer end as Released.
				this.keys.Remove(key);
				if (action != ButtonAction.Idle)
					this.keys.Add(key, action);
			}
		}

		public ButtonAction GetKeyState(CONST_TV_KEY key)
		{
			ButtonAction state;
			if (!this.keys.TryGetValue(key, out state))
			{
				state = ButtonAction.Idle;
			}
			return state;
		}
	}
}
