using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using MelmeZo;
using MelmeZo.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Boots the program's main form once for all tests, on a UI thread of its own, with the add-ins
/// built under out/ and the user's folder in a temporary directory.
/// </summary>
internal static class TestRuntime
{
	public static readonly string Out = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../out"));
	public static readonly string Home = Path.Combine(Path.GetTempPath(), "melmezo-tests-" + Process.GetCurrentProcess().Id);
	static frmMain mForm;

	static TestRuntime()
	{
		// The tests reference the add-ins without a copy, so their types are the ones the program
		// loads from out/. A test class that uses them calls Boot in its constructor, before its
		// methods are compiled.
		AppDomain.CurrentDomain.AssemblyResolve += (s, a) =>
		{
			string[] files = Directory.GetFiles(Out, new AssemblyName(a.Name).Name + ".dll", SearchOption.AllDirectories);
			return files.Length > 0 ? Assembly.LoadFile(files[0]) : null;
		};
	}

	public static frmMain Form
	{
		get { Boot(); return mForm; }
	}

	/// <summary>
	/// The user's melmezo folder, as Runtime uses it.
	/// </summary>
	public static string PersonalPath
	{
		get { return Path.Combine(Home, "melmezo"); }
	}

	public static void Boot()
	{
		lock (typeof(TestRuntime))
		{
			if (mForm != null) return;
			System.Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Home);
			ManualResetEvent ready = new ManualResetEvent(false);
			Exception error = null;
			Thread ui = new Thread(() =>
			{
				try
				{
					frmMain form = new frmMain();
					typeof(Runtime).GetField("mMainForm", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, form);
					ExceptionHandler.IsMelmeZoBooting = true;
					Language.Reload();
					foreach (DirectoryInfo d in new DirectoryInfo(Out).GetDirectories())
						Assemblies.LoadDirectory(d, false);
					form.Boot();
					mForm = form;
				}
				catch (Exception e) { error = e; }
				ready.Set();
				if (error == null) Application.Run();
			});
			ui.SetApartmentState(ApartmentState.STA);
			ui.IsBackground = true;
			ui.Start();
			ready.WaitOne();
			if (error != null) throw new Exception("boot failed", error);
		}
	}

	/// <summary>
	/// Runs the function on the UI thread, after every message posted before it.
	/// </summary>
	public static T Run<T>(Func<T> func)
	{
		T result = default(T);
		Exception error = null;
		Form.Invoke(new Action(() => { try { result = func(); } catch (Exception e) { error = e; } }));
		if (error != null) throw new Exception("on the UI thread", error);
		return result;
	}

	public static void Run(Action action)
	{
		Run(() => { action(); return 0; });
	}

	/// <summary>
	/// Waits until the messages posted so far, and those their handlers post, are delivered.
	/// </summary>
	public static void Flush()
	{
		for (int i = 0; i < 3; i++) Run(() => { });
	}

	/// <summary>
	/// Starts a call that opens a modal dialog on the UI thread, and returns once the dialog is
	/// up; the task ends with the call's result when the dialog closes.
	/// </summary>
	public static Task<T> Open<T>(Func<T> show)
	{
		TaskCompletionSource<T> done = new TaskCompletionSource<T>();
		Form.BeginInvoke(new Action(() => { try { done.SetResult(show()); } catch (Exception e) { done.SetException(e); } }));
		Stopwatch sw = Stopwatch.StartNew();
		while (!done.Task.IsCompleted && Run(() => Dialog.CurrentDialog == null || !Dialog.CurrentDialog.Visible))
		{
			if (sw.Elapsed.TotalSeconds > 20) throw new TimeoutException("no dialog opened");
			Thread.Sleep(50);
		}
		return done.Task;
	}

	/// <summary>
	/// Posts the messages as the car's keys or the mouse would, and waits until they are delivered.
	/// </summary>
	public static void Post(params MelmeZo.Message.MESSAGES[] msgs)
	{
		foreach (MelmeZo.Message.MESSAGES m in msgs)
			MelmeZo.Message.PostMessage(null, m);
		Flush();
	}

	/// <summary>
	/// Waits for a task that a dialog's close ends.
	/// </summary>
	public static T Result<T>(Task<T> task)
	{
		if (!task.Wait(20000)) throw new TimeoutException("the dialog did not close");
		return task.Result;
	}
}
