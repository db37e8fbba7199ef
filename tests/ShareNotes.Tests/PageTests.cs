/*
 * Drives the whole app through the PhoneHost console phone: each test seeds a preferences JSON
 * file, feeds command lines to Phone.Run, captures what it prints, and checks the printed lines
 * and the saved preferences. Saved reads the preferences of the latest Run, so it only means
 * something after a Run.
 */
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
		/// <summary>
		/// xUnit makes a new instance for each test, so every test gets a fresh file name.
		/// </summary>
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

		/// <summary>
		/// Uses whichever preferences Phone.Start registered last, which is the file of this test's
		/// latest Run.
		/// </summary>
		static string Saved(string key) => DependencyService.Get<IPlatformPreferences>().GetSettings(key);

		[Fact]
		public void StartOpensTheEmptyNoteOrAddsOne()
		{
			Assert.Equal(new[] { "notes: [#1]" }, Lines(Run(), "notes: "));
			Assert.Equal("#1", Saved("playlists"));

			File.WriteAllText(arquivo, "{\"playlists\":\"#2;#1\",\"#2\":\"a\",\"#1\":\"\"}");
			// With #1 empty, the app opens it and adds nothing; below, both notes hold text, so #3
			// is added on top and opened.
			Assert.Equal(new[] { "notes: #2 [#1]" }, Lines(Run(), "notes: "));
			Assert.Equal("#2;#1", Saved("playlists"));

			File.WriteAllText(arquivo, "{\"playlists\":\"#2;#1\",\"#2\":\"a\",\"#1\":\"b\"}");
			Assert.Equal(new[] { "notes: [#3] #2 #1" }, Lines(Run(), "notes: "));
			Assert.Equal("#3;#2;#1", Saved("playlists"));
		}

		[Fact]
		public void WritingSavesTheWholeTextUnderTheSelectedNote()
		{
			File.WriteAllText(arquivo, "{\"playlists\":\"#2;#1\",\"#2\":\"a\",\"#1\":\"\"}");
			Run("type editorNotas hello", "type editorNotas hello world");
			Assert.Equal("hello world", Saved("#1"));
			Assert.Equal("a", Saved("#2"));
		}

		[Fact]
		public void AddPutsTheNextNumberOnTopOnlyWhenTheNotesHaveText()
		{
			File.WriteAllText(arquivo, "{\"playlists\":\"#7;#6\",\"#7\":\"\",\"#6\":\"\"}");
			// Trace: #7 and #6 are empty, so the first tap opens #7; after x it adds #8 with an
			// empty editor; row 3 opens #6, and as #6 is empty the last tap adds nothing.
			var screen = Run("tap buttonAddPlaylist", "type editorNotas x", "tap buttonAddPlaylist", "type editorNotas y", "row 3", "tap buttonAddPlaylist");
			Assert.Equal(new[] { "notes: #7 [#6]", "notes: [#7] #6", "notes: [#7] #6", "notes: [#8] #7 #6", "notes: [#8] #7 #6", "notes: #8 #7 [#6]", "notes: #8 #7 [#6]" }, Lines(screen, "notes: "));
			Assert.Equal("editor: ", Lines(screen, "editor: ")[3]);
			Assert.Equal("#8;#7;#6", Saved("playlists"));
		}

		[Fact]
		public void TappingARowOpensItsNote()
		{
			File.WriteAllText(arquivo, "{\"playlists\":\"#2;#1\",\"#2\":\"a\",\"#1\":\"b\"}");
			// Both notes hold text, so start adds #3 and the rows are #3 #2 #1, making row 3 the
			// note #1 with b.
			Assert.Equal("editor: b", Lines(Run("row 3"), "editor: ").Last());
		}

		[Fact]
		public void SearchStepsThroughTheMatchesAndMarksAMiss()
		{
			File.WriteAllText(arquivo, "{\"playlists\":\"#4;#3;#2;#1\",\"#4\":\"\",\"#3\":\"milk\",\"#2\":\"Milk tea\",\"#1\":\"more milk\"}");
			// The match ignores case: the taps move through #3, #2 and #1, then the fourth returns
			// to the top note #4 without turning the box red.
			var screen = Run("type entrySearch MILK", "tap buttonSearch", "tap buttonSearch", "tap buttonSearch", "tap buttonSearch");
			Assert.Equal(new[] { "notes: #4 [#3] #2 #1", "notes: #4 #3 [#2] #1", "notes: #4 #3 #2 [#1]", "notes: [#4] #3 #2 #1" }, Lines(screen, "notes: ").Skip(2));
			Assert.DoesNotContain("(red)", screen);

			// No note holds tea!, so the tap turns the box red, selects #4 and hides the editor;
			// focusing the box clears the red and shows the editor again.
			screen = Run("row 2", "type entrySearch tea!", "tap buttonSearch", "focus entrySearch", "unfocus entrySearch");
			Assert.Equal(new[] { "search: tea! (red)", "search: tea!", "search: tea!" }, Lines(screen, "search: ").Skip(3));
			Assert.Equal("notes: [#4] #3 #2 #1", Lines(screen, "notes: ")[3]);
			Assert.Equal(new[] { "editor: (hidden)", "editor: " }, Lines(screen, "editor: ").Skip(4));
		}

		[Fact]
		public void ShareHandsOnANoteThatIsNotBlank()
		{
			Run();
			// Splitting into three parts keeps the spaces and tab as the editor text, so neither
			// the empty nor the blank note is shared, only hi.
			var screen = Run("tap buttonSend", "type editorNotas  \t ", "tap buttonSend", "type editorNotas hi", "tap buttonSend");
			Assert.Equal(new[] { "shared: hi" }, Lines(screen, "shared: "));
		}

		[Fact]
		public void HelpOpensTheHelpPage()
		{
			Assert.Contains("opened: http://help.example/sharenotes\n", Run("tap buttonHelp"));
		}
	}
}
