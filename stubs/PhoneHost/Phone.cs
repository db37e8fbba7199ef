// Stands in for the phone: the platform services, preferences, share sheet, browser, screen and
// touch that the Android platform project and the phone hand the app. Not part of the app.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using CalraNex;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PhoneHost
{
	public static class Phone
	{
		static void Main(string[] args) => Run(args.Length > 0 ? args[0] : "sharenotes.json", Console.In);

		/// <summary>What the platform does: its services, the app's platform parts, then new App() and its start.</summary>
		public static Page Start(string preferencesFile)
		{
			Device.PlatformServices = new PlatformServices();
			DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResources());
			DependencyService.RegisterSingleton<IPlatformPreferences>(new FilePreferences(preferencesFile));
			DependencyService.RegisterSingleton<IShare>(new ShareSheet());
			var app = new App();
			app.SendStart();
			return app.MainPage;
		}

		/// <summary>Shows the page, then takes one command a line until the input ends.</summary>
		public static void Run(string preferencesFile, TextReader input)
		{
			var page = Start(preferencesFile);
			Show(page);
			for (string line; (line = input.ReadLine()) != null;)
			{
				if (Do(page, line))
					Show(page);
				else
					Console.WriteLine("not understood: " + line);
			}
		}

		static bool Do(Page page, string line)
		{
			var words = line.Split(' ', 3);
			var view = words.Length > 1 ? page.FindByName<View>(words[1]) : null;
			var list = page.FindByName<ListView>("listboxPlayList");
			switch (words[0])
			{
				case "tap" when view != null:
					foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>())
						tap.SendTapped(view);
					return true;
				case "row" when words.Length > 1 && int.TryParse(words[1], out int row) && row >= 1 && row <= list.TemplatedItems.Count:
					list.NotifyRowTapped(row - 1, null);
					return true;
				case "type" when view is InputView input:
					input.Text = words.Length > 2 ? words[2] : "";
					return true;
				case "focus" when view != null:
				case "unfocus" when view != null:
					view.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, words[0] == "focus");
					return true;
			}
			return false;
		}

		static void Show(Page page)
		{
			var search = page.FindByName<Entry>("entrySearch");
			var list = page.FindByName<ListView>("listboxPlayList");
			var rows = list.TemplatedItems.Select(cell => cell.BindingContext == list.SelectedItem ? $"[{((TextCell)cell).Text}]" : ((TextCell)cell).Text);
			Console.WriteLine("search: " + search.Text + (search.TextColor == Color.Red ? " (red)" : ""));
			Console.WriteLine("notes: " + string.Join(" ", rows));
			Console.WriteLine("editor: " + (page.FindByName<Grid>("gridEditor").IsVisible ? page.FindByName<Editor>("editorNotas").Text : "(hidden)"));
		}
	}

	/// <summary>The phone's preferences, kept in a JSON file.</summary>
	class FilePreferences : IPlatformPreferences
	{
		readonly string arquivo;
		readonly Dictionary<string, string> valores;

		public FilePreferences(string arquivo)
		{
			this.arquivo = arquivo;
			valores = File.Exists(arquivo) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(arquivo)) : new Dictionary<string, string>();
		}

		public string GetSettings(string setting) => valores.TryGetValue(setting, out var valor) ? valor : "";

		public void SaveSettings(string setting, string valor)
		{
			valores[setting] = valor;
			File.WriteAllText(arquivo, JsonSerializer.Serialize(valores));
		}

		public void Clear() => valores.Clear();
	}

	/// <summary>The phone's share sheet.</summary>
	class ShareSheet : IShare
	{
		public void Share(string texto) => Console.WriteLine("shared: " + texto);
	}

	class SystemResources : ISystemResourcesProvider
	{
		public IResourceDictionary GetSystemResources() => new ResourceDictionary();
	}

	/// <summary>Main-thread calls run at once and the browser is a printed line; the rest is never asked for here.</summary>
	class PlatformServices : IPlatformServices
	{
		public bool IsInvokeRequired => false;
		public string RuntimePlatform => Device.Android;
		public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;
		/// <summary>
		/// Runs the action at once on the calling thread, whereas Xamarin.Forms on Android posts it
		/// to the UI thread's queue to run later.
		/// </summary>
		public void BeginInvokeOnMainThread(Action action) => action();
		/// <summary>
		/// Only prints the address, where Android's platform services start an activity that opens
		/// it in a browser.
		/// </summary>
		public void OpenUriAction(Uri uri) => Console.WriteLine("opened: " + uri);
		public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
		/// <summary>
		/// From here down each call throws NotSupportedException, while Android's services give a
		/// working ticker and run timers, so any animation or Device.StartTimer call fails here.
		/// </summary>
		public Ticker CreateTicker() => throw new NotSupportedException();
		public string GetHash(string input) => throw new NotSupportedException();
		public string GetMD5Hash(string input) => throw new NotSupportedException();
		public Color GetNamedColor(string name) => throw new NotSupportedException();
		public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => throw new NotSupportedException();
		public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => throw new NotSupportedException();
		public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
		public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
		public void QuitApplication() => throw new NotSupportedException();
		public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();
	}
}
