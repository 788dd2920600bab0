namespace Torridex.Client {

	using System;
	using System.Windows.Threading;
	using System.Threading;

	/// <summary>
	/// Runs one dispatcher on its own background thread and starts worker threads. Every method
	/// that uses the dispatcher does nothing until Run has been called.
	/// </summary>
	public static class AppThread {

		internal static Thread UIThread;
		internal static Dispatcher UIDispatcher;
		internal static Thread IOThread;
		internal static Thread PollThread;
		internal static Thread SendThread;
		internal static Boolean Running = false;

		public static void Run() {
			if (!Running) {
				Running = true;

				// UIDispatcher is assigned on the new thread; Run waits for it, so a
				// BeginUIHandle called straight after Run finds it set.
				UIThread = new Thread(delegate() {
					UIDispatcher = Dispatcher.CurrentDispatcher;
					Dispatcher.Run();
				});
				UIThread.IsBackground = true;
				UIThread.Priority = ThreadPriority.Lowest;

				UIThread.Start();
				SpinWait.SpinUntil(() => UIDispatcher != null);
			}
		}

		public static void Exit() {
			if (Running) {
				// Send priority puts the shutdown ahead of queued work. Join waits until
				// Dispatcher.Run returns.
				UIDispatcher.BeginInvokeShutdown(DispatcherPriority.Send);
				UIThread.Join();

				// Only the most recent poll or send thread is stored, so earlier ones started by
				// BeginPoll or BeginSend are not interrupted here.
				if (IOThread != null) {
					IOThread.Interrupt();
				}

				if (PollThread != null) {
					PollThread.Interrupt();
				}

				if (SendThread != null) {
					SendThread.Interrupt();
				}
			}
		}

		public static void BeginUIHandle(Action action) {
			if (Running) {
				UIDispatcher.BeginInvoke(DispatcherPriority.Normal,
					new Action(delegate() {
						action();
					})
				);
			}
		}

		public static void BeginUIHandle(Action action, DispatcherPriority priority) {
			if (Running) {
				UIDispatcher.BeginInvoke(priority,
					new Action(delegate() {
						action();
					})
				);
			}
		}

		/// <summary>
		/// Blocks until the action has run. Called from the dispatcher thread itself, it runs the
		/// action inline.
		/// </summary>
		public static void UIHandle(Action action) {
			if (Running) {
				UIDispatcher.Invoke(DispatcherPriority.Normal,
					new Action(delegate() {
						action();
					})
				);
			}
		}

		/// <summary>
		/// The priority is ignored. Each call starts a new foreground thread, which is not tracked
		/// and keeps the process alive until it ends.
		/// </summary>
		public static void BeginIOHandle(Action action, DispatcherPriority priority) {
			new Thread(delegate() {
				action();
			}).Start();
		}

		public static void BeginIOHandle(Action action) {
			new Thread(delegate() {
				action();
			}).Start();
		}

		public static void BeginPoll(Action action) {
			if (Running) {
				// Each call replaces PollThread, and Exit only interrupts the latest one.
				PollThread = new Thread(delegate() {
					action();
				});
				PollThread.IsBackground = true;
				PollThread.Start();
			}
		}

		public static void BeginSend(Action action) {
			if (Running) {
				SendThread = new Thread(delegate() {
					action();
				});
				SendThread.IsBackground = true;
				SendThread.Start();
			}
		}
	}
}
