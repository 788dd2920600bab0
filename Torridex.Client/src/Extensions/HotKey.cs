using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using Keys = System.Windows.Forms.Keys;
using System.Windows.Threading;

namespace Torridex.Client.Extensions
{
	/// <summary>
	/// Wraps one system-wide hotkey. Presses arrive through ComponentDispatcher, so they are seen
	/// only while this thread pumps WPF messages.
	/// </summary>
	public sealed class HotKey : IDisposable
	{
		private const int WM_HOTKEY = 0x312; // This is the interop-code of the Windows-Message for WM_HOTKEY
		private static int _lastId;          // The last id given to a HotKey
		private readonly int _id;        // The id of the HotKey
		private bool _isKeyRegistered;     // indicates if the Key of this HotKey is currently registered
		private readonly IntPtr _handle;       // The Handle of the Window for which the hotkey was registered
		private bool _disposed;              // Indicates if the WpfHotKey is disposed
		private Keys _key;               // The Key of this HotKey
		private ModifierKeys _keyModifiers; // The ModifierKeys of this HotKey

		public event Action<HotKey> HotKeyPressed;

		/// <summary>
		/// Describes the Exception, which is thrown if an error occurs while registering the HotKey (f.e. this HotKey is already registered)
		/// </summary>
		[Serializable]
		public class HotKeyRegistrationException : Exception
		{
			/// <summary>
			/// Constructor, needed because Exception is serializable
			/// </summary>
			public HotKeyRegistrationException()
			{
			}

			/// <summary>
			/// Constructor, which sets a message to the exception
			/// </summary>
			/// <param name="message"></param>
			public HotKeyRegistrationException(string message)
				: base(message)
			{
			}
		}

		// Imports the RegisterHotKey-method from the user32.dll
		[DllImport("user32.dll", SetLastError = true)]
		private static extern bool RegisterHotKey(IntPtr hWnd, int id, ModifierKeys fsModifiers, Keys vk);

		// Imports the UnregisterHotKey-method from the user32.dll
		[DllImport("user32.dll", SetLastError = true)]
		private static extern bool UnregisterHotKey(IntPtr hWnd, int id);

		/// <summary>
		/// ctor for late hotkey registration
		/// </summary>
		public HotKey(ModifierKeys modifierKeys, Keys key, Window window)
		{
			Key = key;
			KeyModifier = modifierKeys;
			_id = ++_lastId;
			_handle = new WindowInteropHelper(window).Handle;

			// The static ThreadPreprocessMessage event holds a delegate to this instance, keeping
			// it alive until Dispose removes the handler.
			ComponentDispatcher.ThreadPreprocessMessage += ThreadPreprocessMessageMethod;
		}

		/// <summary>
		/// ctor for late hotkey registration
		/// </summary>
		public HotKey(ModifierKeys modifierKeys, Keys key, WindowInteropHelper window)
		{
			Key = key;
			KeyModifier = modifierKeys;
			_id = ++_lastId;
			_handle = window.Handle;

			ComponentDispatcher.ThreadPreprocessMessage += ThreadPreprocessMessageMethod;
		}

		/// <summary>
		/// ctor for late hotkey registration
		/// </summary>
		public HotKey(ModifierKeys modifierKeys, Keys key, IntPtr windowHandle)
		{
			Key = key;
			KeyModifier = modifierKeys;
			_id = ++_lastId;

			_handle = windowHandle;
			ComponentDispatcher.ThreadPreprocessMessage += ThreadPreprocessMessageMethod;
		}

		/// <summary>
		/// Gets the Key of this HotKey
		/// </summary>
		public Keys Key
		{
			get { return _key; }
			private set { _key = value; }
		}

		/// <summary>
		/// Gets the ModifierKeys of this HotKey
		/// </summary>
		public ModifierKeys KeyModifier
		{
			get { return _keyModifiers; }
			private set { _keyModifiers = value; }
		}
		/// <summary>
		/// Registers a HotKey in Windows.
		/// </summary>
		/// <exception cref="HotKeyRegistrationException">thrown if the HotKey could not be registered, f.e. because it is already registered in the system</exception>
		public void RegisterHotKey()
		{
			// Any false return from the Win32 call raises the exception. Because SetLastError is
			// set, Marshal.GetLastWin32Error holds the actual cause.
			_isKeyRegistered = RegisterHotKey(_handle, _id, KeyModifier, Key);
			if (!_isKeyRegistered)
				throw new HotKeyRegistrationException("Hotkey is already registered");
		}

		/// <summary>
		/// Unregisters the hot key to stop listening to key presses
		/// </summary>
		public void UnregisterHotKey()
		{
			// The flag stays true only when the Win32 call fails, so a failed unregister leaves
			// the instance marked as registered.
			_isKeyRegistered = !UnregisterHotKey(_handle, _id);
		}

		/// <summary>
		/// Disposes the Hotkey, unregisters it
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Disposes the HotKey and unregisteres it. Does NOT fire the KeyPressed-event
		/// </summary>
		/// <param name="disposing"></param>
		private void Dispose(bool disposing)
		{
			// Repeated calls do nothing, so Dispose may be called more than once.
			if (_disposed)
				return;

			if (disposing)
			{
				// disposing is true when the method was called by the method Dispose.
				ComponentDispatcher.ThreadPreprocessMessage -= ThreadPreprocessMessageMethod;
				// The handler is removed before unregistering, so no press is reported while or
				// after the key is released.
				UnregisterHotKey();
			}

			_disposed = true;
		}

		/// <summary>
		/// This method recieves the Windows-Messages. It is used to check, if the pressed keys are the defined ones.
		/// When the key is pressed, the event is fired
		/// </summary>
		/// <param name="msg">The MSG object, which describes the sent Windows-Message</param>
		/// <param name="handled">indicates, if the message was handled</param>
		private void ThreadPreprocessMessageMethod(ref MSG msg, ref bool handled)
		{
			// An earlier handler already consumed this message; returning keeps it from being
			// reported a second time.
			if (handled)
			{
				return;
			}

			// If the message was a hot key message and came from this hotkey instance
			//  the event is fired and the message is set to handled
			if (msg.message != WM_HOTKEY || (int)msg.wParam != _id)
				return;

			OnHotKeyPressed();
			// Marking it handled stops later preprocess handlers and normal dispatch from
			// processing this WM_HOTKEY.
			handled = true;
		}

		/// <summary>
		/// Fires the KeyPressedEvent
		/// </summary>
		private void OnHotKeyPressed()
		{
			// The null-conditional call reads the delegate once, so an unsubscribe racing with
			// this line cannot throw NullReferenceException.
			HotKeyPressed?.Invoke(this);

		}
	}
}
