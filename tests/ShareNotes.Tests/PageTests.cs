using System;
using System.IO;
using System.Linq;
using CalraNex;
using PhoneHost;
using Xamarin.Forms;
using Xunit;

namespace ShareNotes.Tests
{
	// Forms and DependencyService are static, so every test stays in this one class; each has its own preferences file.
	public class PageTests
	{
		readonly string arquivo = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");

		// Starts the app on this test's preferences as the stand-in does, types the commands, and returns the screen.
		string Run(params string[] commands)
		{
			var screen = new StringWriter();
			Console.SetOut(screen);
			Phone.Run(arquivo, new StringReader(string.Join("\n", commands)));
			return screen.ToString();
		}

		static string[] Lines(string screen, string start) => screen.Split('\n').Where(line => line.StartsWith(start)).ToArray();

		static string Saved(string key) => DependencyService.Get<IPlatformPreferences>().GetSettings(key);

		[Fact]
		public void StartOpensTheEmptyNoteOrAddsOne()
		{
			Assert.Equal(new[] { "notes: [#1]" }, Lines(Run(), "notes: "));
			Assert.Equal("#1", Saved("playlists"));

			File.WriteAllText(arquivo, "{\"playlists\":\"#2;#1\",\"#2\":\"a\",\"#1\":\"\"}");
			Assert.Equal(new[] { "notes: #2 [#1]" }, Lines(Run(), "notes: "));
			Assert.Equal("#2;#1", Saved("playlists"));

			File.WriteAllText(arquivo, "{\"playlists\":\"#2;#1\",\"#2\":\"a\",\"#1\":\"b\"}");
			Assert.Equal(new[] { "notes: [#3] #2 #1" }, Lines(Run(), "notes: "));
			Assert.Equal("#3;#2;#1", Saved("playlists"));
		}
	}
}
