/*
 * Keeps numbered text notes named "#1", "#2" and so on, stored through a platform preferences
 * service. One key, "playlists", holds all names joined by semicolons, and each name is the key
 * for that note's text. Page1 loads the names when it is built and then shows an empty note or
 * creates a new one. Notes are always inserted at index 0, so the list runs newest first and new
 * numbers come from the first item. The field playListPraExcluirOuAddMusic ties the list selection
 * to the editor, and sharing goes through the IShare service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalraNex
{
    public class App : Application
    {
        public App()
        {
            // The root page of your application
            MainPage = new Page1();
        }

        protected override void OnStart()
        {
            // Handle when your app starts

        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps

        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }
    }
	
	public class Musica
	{
		public String Nome { get; set; }
		public String NumPlaylist { get; set; }
	}
		
	public class Playlist
	{
		public String Nome { get; set; }
	}
	
	
		  /// <summary>
		  /// An empty view that the Page1 constructor inserts at the top of painelCabecalho.
		  /// </summary>
		  public class MyBanner : View 
    	{
    		public MyBanner()
    		{
    			//Advertisement
    		}
    	}
    public partial class Page1 : ContentPage
    {
    	List<Playlist> listaPlaylists;
    	List<Musica> listaMusicas;
    	/// <summary>
    	/// The selected note, whose name is the settings key for every load and save of the editor
    	/// text.
    	/// </summary>
    	Playlist playListPraExcluirOuAddMusic;
    	IPlatformPreferences localSettings;
    		
        public Page1()
        {
        	
            InitializeComponent();
			
			// Button Search
            var tapGestureRecognizerSearch = new TapGestureRecognizer();
            tapGestureRecognizerSearch.Tapped += buttonSearch_Tapped;
            buttonSearch.GestureRecognizers.Add(tapGestureRecognizerSearch);
            
            // Button Add Playlist
            var tapGestureRecognizerAdd = new TapGestureRecognizer();
            tapGestureRecognizerAdd.Tapped += buttonAddPlaylist_Tapped;
            buttonAddPlaylist.GestureRecognizers.Add(tapGestureRecognizerAdd);
            
            // Button Help
            var tapGestureRecognizerHelp = new TapGestureRecognizer();
            tapGestureRecognizerHelp.Tapped += buttonHelp_Tapped;
            buttonHelp.GestureRecognizers.Add(tapGestureRecognizerHelp);
            
            // Button Send
            var tapGestureRecognizerSend = new TapGestureRecognizer();
            tapGestureRecognizerSend.Tapped += buttonSend_Tapped;
            buttonSend.GestureRecognizers.Add(tapGestureRecognizerSend);

            // This must be resolved before the settings reads below, which all go through it.
            localSettings = DependencyService.Get<IPlatformPreferences>();

            
			//Advertisiment
    		MyBanner banner = new MyBanner();
       		painelCabecalho.Children.Insert(0, banner);
            
			listaPlaylists = new List<Playlist>();
        	listaMusicas = new List<Musica>();
        	
			// If no names are stored, nothing is loaded, the field stays null, and the final else
			// branch runs.
			if (localSettings.GetSettings("playlists") != "")
			{
				string[] playlists = localSettings.GetSettings("playlists").Split(';');
				foreach(string playlistName in playlists)
				{
					Playlist pl = new Playlist();
					pl.Nome = playlistName;
					listaPlaylists.Add(pl);
					// Later empty notes overwrite earlier ones, so the last empty note in list
					// order is the one kept.
					if (localSettings.GetSettings(pl.Nome) == "")
					{
						playListPraExcluirOuAddMusic = pl;
					}
				}

            	if (playListPraExcluirOuAddMusic == null)
            	{
            		playListPraExcluirOuAddMusic = listaPlaylists[0];
        		}
			}

            listboxPlayList.ItemsSource = listaPlaylists;
            
			if (playListPraExcluirOuAddMusic != null)
			{
	            // An empty note is shown as it is; otherwise buttonAddPlaylist_Tapped decides
	            // whether to make a new one.
	            if (localSettings.GetSettings(playListPraExcluirOuAddMusic.Nome) == "")
	            {
	            	listboxPlayList.SelectedItem = playListPraExcluirOuAddMusic;
            		listboxPlayList.ScrollTo(playListPraExcluirOuAddMusic, ScrollToPosition.Start, true);
            		listboxPlayList_ItemTapped(null, null);
	            }
	            else
	            {
	            	buttonAddPlaylist_Tapped(null, null);
	            }
			}
			else
			{
            	// With no notes, listaPlaylists[0] throws inside that method's try, the catch
            	// swallows it, and creation goes on with tam = 1, giving "#1".
            	buttonAddPlaylist_Tapped(null, null);
			}
        }
        
        void ExibeVideo()
        {
        }
    	
		void buttonAddPlaylist_Tapped(object sender, EventArgs e)
		{
			// Both checks sit inside the try, so an empty list falls through to creating a note.
			try 
			{
				//Ignora se ultima playlist estiver vazia
				if (localSettings.GetSettings(listaPlaylists[0].Nome).Trim() == "")
				{
					playListPraExcluirOuAddMusic = listaPlaylists[0];
					listboxPlayList.SelectedItem = playListPraExcluirOuAddMusic;
					listboxPlayList_ItemTapped(null, null);
					editorNotas.Focus();
					return;
				}
				// A new note is made only when the current text is not blank; otherwise focus goes
				// back to the editor.
				if (editorNotas.Text.Trim() == "")
				{
					editorNotas.Focus();
					return;
				} 	
			}
			catch (Exception e1) {}
			
			//Force refresh
			listboxPlayList.ItemsSource = null;
			
			int tam = 1;
			if (listaPlaylists.Count > 0)
			{
				// Substring(1) drops the "#". If the first note is "#7", tam becomes 8 and the new
				// name is "#8". A name that is not in this form throws here, outside the try.
				tam = int.Parse(listaPlaylists[0].Nome.Substring(1)) + 1;
			}
			
			Playlist pl = new Playlist();
			pl.Nome = string.Format("#{0}",tam);
			// Inserting at 0 keeps the newest note first, and both the numbering and the empty
			// check rely on that.
			listaPlaylists.Insert(0,pl);
			SalvaPlaylists();
			listboxPlayList.ItemsSource = listaPlaylists;
			listboxPlayList.SelectedItem = pl;
			listboxPlayList_ItemTapped(null, null);
		}
		
		void SalvaPlaylists()
		{
			// Names "#2" and "#1" become "#2;#1;", and the trailing semicolon is then cut off. An
			// empty list stores "".
			string playlists = "";
			
			foreach(Playlist pl in listaPlaylists)
			{
				playlists = playlists + pl.Nome + ";";
			}
			
			string noLastSemiColumn = "";
			if (playlists != "")
			{
				noLastSemiColumn = playlists.Substring(0, playlists.Length - 1);
			}
			
			localSettings.SaveSettings("playlists",noLastSemiColumn);
		}
		
		
		void listboxPlayList_ItemTapped(object sender, ItemTappedEventArgs e)
		{	
        	// This reads SelectedItem rather than the event args, which is why other methods set
        	// SelectedItem and then call it with nulls.
        	playListPraExcluirOuAddMusic = (Playlist)listboxPlayList.SelectedItem;
			listboxPlayList.ScrollTo(playListPraExcluirOuAddMusic, ScrollToPosition.Start, true);

			if (playListPraExcluirOuAddMusic != null)
			{
	        	editorNotas.Text = localSettings.GetSettings(playListPraExcluirOuAddMusic.Nome);
			}
		}
		
		void SalvarMusicas()
		{
			// Saves under the selected note's name, so a note must be selected first.
			localSettings.SaveSettings(playListPraExcluirOuAddMusic.Nome, editorNotas.Text);
		}
		
		void buttonHelp_Tapped(object sender, EventArgs e)
		{
			Device.OpenUri(new Uri("http://help.example/sharenotes"));
		} 

		void buttonSend_Tapped(object sender, EventArgs e)
		{
			// Blank text is not shared.
			if (editorNotas.Text.Trim() != "")
			{
				DependencyService.Get<IShare>().Share(editorNotas.Text);
				ExibeVideo();
			}
		}
		
		void editorNotas_TextChanged(object sender, TextChangedEventArgs e)
		{
			SalvarMusicas();
		}
		
		void OcultaEditor(object sender, EventArgs e)
		{
			gridEditor.IsVisible = false;
			entrySearch.TextColor = Xamarin.Forms.Color.Black;
			// Resets the flag so the next search can turn the entry red again.
			flagAchou = false;
		}
		
		void ExibeEditor(object sender, EventArgs e)
		{
			gridEditor.IsVisible = true;
		}
		
		/// <summary>
		/// Once any match sets this, it stays true until OcultaEditor resets it.
		/// </summary>
		bool flagAchou;
		void buttonSearch_Tapped(object sender, EventArgs e) 
		{
			try 
			{
			Playlist playlistOld = (Playlist)listboxPlayList.SelectedItem;
			
			foreach(Playlist playlist in listaPlaylists)
			{
				// Case-insensitive substring match against each note's saved text, in list order.
				if (localSettings.GetSettings(playlist.Nome).ToLowerInvariant().Contains(entrySearch.Text.ToLowerInvariant()))
				{
					flagAchou = true;
					
					// Only a match after the current selection causes a jump, so repeated taps
					// step down through the matches. With nothing selected, IndexOf gives -1 and
					// the first match wins.
					if (listaPlaylists.IndexOf(playlist) > listaPlaylists.IndexOf(playlistOld))
					{
						listboxPlayList.SelectedItem = playlist;
						listboxPlayList.ScrollTo(playlist, ScrollToPosition.Start, true);
						listboxPlayList_ItemTapped(null,null);
						return;
					}
				}
			}
			
			if (flagAchou == false)
			{
				entrySearch.TextColor = Xamarin.Forms.Color.Red;
			}

			// When no match comes after the selection, the search wraps to the first note.
			listboxPlayList.SelectedItem = listaPlaylists[0];
			listboxPlayList.ScrollTo(listaPlaylists[0], ScrollToPosition.Start, true);
			listboxPlayList_ItemTapped(null,null);
			
			}
			catch (Exception e1)
			{
				
			}
			
		}
    }
    
    public interface IAudio
    {
		void PlayAudioFile(string fileName);
    }
	
    /// <summary>
    /// Callers treat "" from GetSettings as a missing or blank entry.
    /// </summary>
    public interface IPlatformPreferences
    {
        string GetSettings(string setting);
    	void SaveSettings(string setting, string valor);
		void Clear();
    }

    public interface IAdmobInterstitial
    {
		void Show(string adUnit);
    }

    public interface IShare
    {
		void Share(string texto);
    }
    
    /// <summary>
    /// InitTimer supplies the interval, the handler and whether the timer repeats, and StartTimer
    /// and StopTimer then control it.
    /// </summary>
    public interface IAdvancedTimer
    {        
        void InitTimer(int interval, EventHandler e, bool autoReset);
        
        void StartTimer();
        
        void StopTimer();
        
        bool IsTimerEnabled { get; }
        
        int Interval { get; set; }
    }
    
}
