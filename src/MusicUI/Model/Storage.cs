/*
 * Holds the song library's data model and its saving and loading in browser local storage.
 * SongDescriptor carries a song's metadata, with helpers for search, sorting and printable fields.
 * Song_v2 keeps lyrics as a token list that can be built from text, rendered back to text,
 * transposed, and given a key. Storage is a static wrapper that must be given the storage services
 * once before any save, load or delete. Settings and the descriptor lists live under fixed keys,
 * and single songs and playlists live under their own IDs. A missing or unreadable entry loads as
 * a fresh default object.
 */
using System.Text.Json;
using System.Threading.Tasks;


namespace MusicUI.Model {
    /// <summary>
    /// Metadata for one song. The date strings are what gets displayed, and the matching tick
    /// counts are what sorting compares.
    /// </summary>
    public class SongDescriptor {
        public string ID { get; set; } = "";
        public string Title { get; set; } = "";
        public string Authors { get; set; } = "";
        public string Singers { get; set; } = "";
        public string Year { get; set; } = "";
        public List<string> Keywords { get; set; } = new List<string>();
        public string DateAdded { get; set; } = "";
        public long DateAddedTicks { get; set; } = 0;
        public string DateModified { get; set; } = "";
        public long DateModifiedTicks { get; set; } = 0;

        /// <summary>
        /// The keyword list is rebuilt item by item, so editing the copy's list does not change the
        /// original's. The strings themselves can be shared because they are immutable.
        /// </summary>
        public SongDescriptor DeepCopy() {
            SongDescriptor copy = new SongDescriptor();
            copy.ID = this.ID;
            copy.Title = this.Title;
            copy.Authors = this.Authors;
            copy.Singers = this.Singers;
            copy.Year = this.Year;
            foreach (string s in this.Keywords) { copy.Keywords.Add(s); }
            copy.DateAdded = this.DateAdded;
            copy.DateAddedTicks = this.DateAddedTicks;
            copy.DateModified = this.DateModified;
            copy.DateModifiedTicks = this.DateModifiedTicks;
            return copy;
        }

        /// <summary>
        /// Each query is matched case-insensitively against the title and the keywords only;
        /// authors and singers are not searched. With isAnd every query must match, and otherwise
        /// one match is enough. For example, with queries "love" and "night", title "Love Song" and
        /// no keywords, OR mode returns true at "love", while AND mode returns false at "night". An
        /// empty query list matches every song.
        /// </summary>
        public bool ContainsSearchQuery(List<string> queries, bool isAnd) {
            if (queries.Count == 0) { return true; }
            foreach (string query in queries) {
                bool foundintags = false;
                if (this.Title.Contains(query, StringComparison.OrdinalIgnoreCase)) { foundintags = true; }
                foreach (string keyword in Keywords) {
                    if (keyword.Contains(query, StringComparison.OrdinalIgnoreCase)) { foundintags = true; }
                }
                // Returns early: OR mode stops at the first hit, and AND mode stops at the first
                // miss.
                if (!isAnd && foundintags) { return true; }
                if (isAnd && !foundintags) { return false; }
            }
            // Reaching here means AND mode matched every query, so it returns true, or OR mode
            // found no match, so it returns false.
            return isAnd;
        }


        /// <summary>
        /// These names are the keys that GetPrintableEntries produces, in the same order.
        /// </summary>
        public static List<string> GetAvailablePrintableEntries() {
            return new List<string> {
                "Title",
                "Authors",
                "Singers",
                "Year",
                "Keywords",
                "Date Added",
                "Date Modified"
                };
        }
        /// <summary>
        /// Title is the one entry that must always be printed.
        /// </summary>
        public static List<string> GetMinimumPrintableEntries() {
            return new List<string> {
                "Title",
                };
        }
        /// <summary>
        /// Matches the named cases in CompareOnEntry. Keywords is left out because it has no
        /// comparison.
        /// </summary>
        public static List<string> GetAvailableSortableEntries() {
            return new List<string> {
                "Title",
                "Authors",
                "Singers",
                "Year",
                "Date Added",
                "Date Modified"
                };
        }
        /// <summary>
        /// Descending order is done by swapping x and y. An unknown entry name lands on default,
        /// which shares the Title case. Text fields use culture-aware string comparison, so Year
        /// sorts as text: ascending, "999" comes after "1999". The two dates compare by their tick
        /// counts.
        /// </summary>
        public static int CompareOnEntry(string referenceEntry, bool sortingDescending, SongDescriptor x, SongDescriptor y) {
            switch (referenceEntry) {
                default:
                case "Title": if (sortingDescending) { return y.Title.CompareTo(x.Title); } else { return x.Title.CompareTo(y.Title); }
                case "Authors": if (sortingDescending) { return y.Authors.CompareTo(x.Authors); } else { return x.Authors.CompareTo(y.Authors); }
                case "Singers": if (sortingDescending) { return y.Singers.CompareTo(x.Singers); } else { return x.Singers.CompareTo(y.Singers); }
                case "Year": if (sortingDescending) { return y.Year.CompareTo(x.Year); } else { return x.Year.CompareTo(y.Year); }
                case "Date Added": if (sortingDescending) { return y.DateAddedTicks.CompareTo(x.DateAddedTicks); } else { return x.DateAddedTicks.CompareTo(y.DateAddedTicks); }
                case "Date Modified": if (sortingDescending) { return y.DateModifiedTicks.CompareTo(x.DateModifiedTicks); } else { return x.DateModifiedTicks.CompareTo(y.DateModifiedTicks); }
                
            }
        }
        /// <summary>
        /// An empty field prints as "-". Each keyword is followed by one space, so "rock" and "pop"
        /// give "rock pop ", and an empty keyword list gives an empty string rather than "-".
        /// </summary>
        public Dictionary<string, string> GetPrintableEntries() {
            Dictionary<string, string> entries = new Dictionary<string, string>();
            entries.Add("Title", this.Title == "" ? "-" : this.Title);
            entries.Add("Authors", this.Authors == "" ? "-" : this.Authors);
            entries.Add("Singers", this.Singers == "" ? "-" : this.Singers);
            entries.Add("Year", this.Year == "" ? "-" : this.Year);
            entries.Add("Keywords", "");
            foreach (string keyword in this.Keywords) { entries["Keywords"] += keyword + " "; }
            entries.Add("Date Added", this.DateAdded == "" ? "-" : this.DateAdded);
            entries.Add("Date Modified", this.DateModified == "" ? "-" : this.DateModified);
            return entries;
        }
    }


    /// <summary>
    /// Lyrics held as tokens: lines made only of chords become separate chord tokens (plus tokens
    /// for extra spacing), a line with any text becomes one TEXT token, and NEWLINE tokens sit
    /// between lines. TransposeValue is a pending shift that Update applies and then clears.
    /// </summary>
    public class Song_v2 {
        public List<LyricsToken> Tokens { get; set; } = new List<LyricsToken>();
        public LyricsToken MusicKey { get; set; } = new LyricsToken("-");
        public int TransposeValue { get; set; }
        /// <summary>
        /// The tokens and the key are copied through a JSON round trip, so the copy shares no token
        /// objects with this instance. The copy is a new Song.
        /// </summary>
        public Song DeepCopy() {
            Song copy = new();
            copy.Tokens = JsonSerializer.Deserialize<List<LyricsToken>>(JsonSerializer.Serialize(this.Tokens))!;
            copy.TransposeValue = this.TransposeValue;
            copy.MusicKey = JsonSerializer.Deserialize<LyricsToken>(JsonSerializer.Serialize(this.MusicKey))!;
            return copy;
        }
        /// <summary>
        /// Token values are joined with one space between them, but a NEWLINE token first trims
        /// trailing spaces. The last token is added with no space after it. For example, tokens Am,
        /// G, newline and "Lorem" give "Am " then "Am G " then, after trimming, "Am G\n", and
        /// finally "Am G\nLorem".
        /// </summary>
        public string GetLyricsChords() {
            string reply = "";
            foreach (LyricsToken token in Tokens.SkipLast(1)) {
                if (token.Type == LyricsTokenType.NEWLINE) {
                    reply = reply.TrimEnd(' ');//This remove unsightly trailing spaces left from ex: Am\nLorem Ipsum
                    reply += token.Value;
                } else {
                    reply += token.Value;
                    reply += " ";
                }
            }
            if (Tokens.Count > 0) {
                reply += Tokens.Last().Value;
            }
            return reply; 
        }
        /// <summary>
        /// Rebuilds Tokens from text. Each line is split on single spaces, so a run of n spaces
        /// gives n-1 empty words, and each empty word adds one space to a buffer. When the next
        /// word arrives, one space is dropped from the buffer because GetLyricsChords adds a space
        /// on both sides. For example, "Am   G" (three spaces) gives Am, " " and G, which render
        /// back as "Am   G". Spaces at the end of a line are never flushed from the buffer and are
        /// dropped.
        /// </summary>
        public void GenerateTokensList(string LyricsChords) {
            Tokens.Clear();
            foreach(string line in LyricsChords.Split("\n")) {
                string[] words = line.Split(" ");
                List<LyricsToken> tempTokens = new List<LyricsToken>();
                bool allAreChords = true;
                string emptiesBuffer = "";
                foreach (string word in words) {
                    if(word == "") {
                        emptiesBuffer += " ";
                    } else {
                        if(emptiesBuffer.Length > 0) {
                            emptiesBuffer = emptiesBuffer.Remove(emptiesBuffer.Length - 1);
                            tempTokens.Add(new LyricsToken(emptiesBuffer));
                            emptiesBuffer = "";
                        }
                        tempTokens.Add(new LyricsToken(word));
                        // Only the word tokens decide the line's kind; spacing tokens are never
                        // checked.
                        if(tempTokens.Last().Type == LyricsTokenType.TEXT) { allAreChords = false; }
                    }
                }
                // If any word is text, the original line is stored whole as one TEXT token,
                // keeping its spacing. The type is set explicitly so the line stays TEXT however
                // the constructor classifies the full string.
                if (!allAreChords) {
                    Tokens.Add(new LyricsToken(line));
                    Tokens.Last().Type = LyricsTokenType.TEXT;
                } else {
                    Tokens.AddRange(tempTokens);
                }
                Tokens.Add(new LyricsToken("\n"));
            }
            // Split always returns at least one line, so Tokens has items here. This removes the
            // newline added after the last line.
            if(Tokens.Last().Type == LyricsTokenType.NEWLINE) {
                Tokens.Remove(Tokens.Last());
            }
        }



        /// <summary>
        /// Each CHORD token and the key are rewritten with the current shift applied.
        /// TransposeValue is then reset to 0 so a later call does not shift them again.
        /// </summary>
        public void Update() {
            foreach (LyricsToken token in Tokens) {
                //Main job is recalculating all tokens values, considering the transposition
                if (token.Type == LyricsTokenType.CHORD) {
                    token.Value = token.getValue(TransposeValue);
                }
            }
            MusicKey.Value = MusicKey.getValue(TransposeValue);
            TransposeValue = 0;
        }

        /// <summary>
        /// The key comes from the given string. If that is not a chord, the root of the first chord
        /// in the lyrics is used instead. If the lyrics have no chords, the non-chord key is kept.
        /// </summary>
        public void UpdateKey(string key) {
            MusicKey = new LyricsToken(key);
            if (MusicKey.Type != LyricsTokenType.CHORD) {
                foreach (LyricsToken token in Tokens) {//Generating new key
                    if (token.Type == LyricsTokenType.CHORD) {
                        MusicKey = new LyricsToken(LyricsToken.IntToChord(token.root));
                        break;
                    }
                }
            }
        }


    }

    public static class Storage {

        /// <summary>
        /// Shared by every save and load, so everything is stored as compact single-line JSON.
        /// </summary>
        static JsonSerializerOptions options = new JsonSerializerOptions { WriteIndented = false };
        /// <summary>
        /// Null until InitializeStorage runs. Every method below uses it, so any call made before
        /// initialization throws.
        /// </summary>
        static Blazored.LocalStorage.ILocalStorageService localStore = null!;
        static Blazored.SessionStorage.ISessionStorageService sessionStore = null!;
        static bool storageInitialized = false;

        /// <summary>
        /// Only the first call takes effect; later calls keep the services set the first time.
        /// </summary>
        public static void InitializeStorage(Blazored.LocalStorage.ILocalStorageService localStorageService, Blazored.SessionStorage.ISessionStorageService sessionStorageService) {
            if (!storageInitialized) {
                storageInitialized = true;
                localStore = localStorageService;
                sessionStore = sessionStorageService;
            }
        }


        //Settings
        public static async Task SaveSettings(AppSettings settings) {
            // The object is serialized to UTF-8 bytes and decoded into a string, which is then
            // stored under the fixed "settings" key.
            byte[] byteArray = JsonSerializer.SerializeToUtf8Bytes(settings, options);
            string jsonString = System.Text.Encoding.UTF8.GetString(byteArray, 0, byteArray.Length);
            await localStore.SetItemAsync("settings", jsonString);
        }
        /// <summary>
        /// Defaults are returned in three cases: the key is absent, the stored JSON is null, or
        /// deserialization fails. A failure is logged with the raw stored text.
        /// </summary>
        public static async Task<AppSettings> LoadSettings() {
            if (await localStore.ContainKeyAsync("settings")) {
                string rawdata = await localStore.GetItemAsync<string>("settings");
                try {
                    AppSettings? reply = JsonSerializer.Deserialize<AppSettings>(rawdata, options);
                    if (reply != null) {
                        return reply;
                    } else {
                        return new AppSettings();
                    }
                } catch (Exception ex) {
                    Console.WriteLine("LoadSettings failed to deserialize: " + ex.Message + ">>" + rawdata + "<<");
                    return new AppSettings();
                }
            }
            return new AppSettings();
        }

        //Song descriptors & Playlists descriptors
        public static async Task SaveSongDescriptors(List<SongDescriptor> songDescriptors) {
            // The whole list is stored under one key, so each save replaces the entire previous
            // list.
            byte[] byteArray = JsonSerializer.SerializeToUtf8Bytes(songDescriptors, options);
            string jsonString = System.Text.Encoding.UTF8.GetString(byteArray, 0, byteArray.Length);
            await localStore.SetItemAsync("song_descriptors", jsonString);
        }
        public static async Task SavePlaylistDescriptors(List<PlaylistDescriptor> playlistDescriptors) {
            byte[] byteArray = JsonSerializer.SerializeToUtf8Bytes(playlistDescriptors, options);
            string jsonString = System.Text.Encoding.UTF8.GetString(byteArray, 0, byteArray.Length);
            await localStore.SetItemAsync("playlist_descriptors", jsonString);
        }
        /// <summary>
        /// The same fallback pattern as the settings: a missing key, null JSON or unreadable data
        /// all give an empty list.
        /// </summary>
        public static async Task<List<SongDescriptor>> LoadSongDescriptors() {
            if (await localStore.ContainKeyAsync("song_descriptors")) {
                string rawdata = await localStore.GetItemAsync<string>("song_descriptors");
                try {
                    List<SongDescriptor>? reply = JsonSerializer.Deserialize<List<SongDescriptor>>(rawdata, options);
                    if (reply != null) {
                        return reply;
                    } else {
                        return new List<SongDescriptor>();
                    }
                } catch (Exception ex) {
                    Console.WriteLine("LoadSongDescriptors failed to deserialize: " + ex.Message + ">>" + rawdata + "<<");
                    return new List<SongDescriptor>();
                }
            }
            return new List<SongDescriptor>();
        }
        /// <summary>
        /// Same fallback as the song descriptors, under the playlist key.
        /// </summary>
        public static async Task<List<PlaylistDescriptor>> LoadPlaylistDescriptors() {
            if (await localStore.ContainKeyAsync("playlist_descriptors")) {
                string rawdata = await localStore.GetItemAsync<string>("playlist_descriptors");
                try {
                    List<PlaylistDescriptor>? reply = JsonSerializer.Deserialize<List<PlaylistDescriptor>>(rawdata, options);
                    if (reply != null) {
                        return reply;
                    } else {
                        return new List<PlaylistDescriptor>();
                    }
                } catch (Exception ex) {
                    Console.WriteLine("LoadPlaylistDescriptors failed to deserialize: " + ex.Message + ">>" + rawdata + "<<");
                    return new List<PlaylistDescriptor>();
                }
            }
            return new List<PlaylistDescriptor>();
        }

        //Songs & Playlists (single)
        public static async Task SaveSong(string songID, Song song) {
            // Each song is stored under its own ID. IDs must differ from the fixed keys
            // "settings", "song_descriptors" and "playlist_descriptors", or a save would replace
            // that entry.
            byte[] byteArray = JsonSerializer.SerializeToUtf8Bytes(song, options);
            string jsonString = System.Text.Encoding.UTF8.GetString(byteArray, 0, byteArray.Length);
            await localStore.SetItemAsync(songID, jsonString);
        }
        public static async Task SavePlaylist(string playlistID, Playlist playlist) {
            byte[] byteArray = JsonSerializer.SerializeToUtf8Bytes(playlist, options);
            string jsonString = System.Text.Encoding.UTF8.GetString(byteArray, 0, byteArray.Length);
            await localStore.SetItemAsync(playlistID, jsonString);
        }
        /// <summary>
        /// This only checks that the key exists, so it cannot tell a song from a playlist or
        /// settings stored under the same key.
        /// </summary>
        public static async Task<bool> SongIsStored(string songID) {
            return await localStore.ContainKeyAsync(songID);
            
        }
        public static async Task<bool> PlaylistIsStored(string playlistID) {
            return await localStore.ContainKeyAsync(playlistID);
        }
        /// <summary>
        /// A missing, null or unreadable entry gives an empty Song, so callers need SongIsStored to
        /// tell a missing song from an empty one. The numbered console lines trace how far loading
        /// got.
        /// </summary>
        public static async Task<Song> LoadSong(string songID) {
            Console.WriteLine("DS1");
            if (await localStore.ContainKeyAsync(songID)) {
                string rawdata = await localStore.GetItemAsync<string>(songID);
                try {
                    Console.WriteLine("DS2");
                    Song? reply = JsonSerializer.Deserialize<Song>(rawdata, options);
                    Console.WriteLine("DS3");
                    if (reply != null) {
                        return reply;
                    } else {
                        return new Song();
                    }
                } catch (Exception ex) {
                    Console.WriteLine("LoadSong failed to deserialize: " + ex.Message + ">>" + rawdata + "<<");
                    return new Song();
                }
            }
            return new Song();
        }
        /// <summary>
        /// The same fallback pattern as LoadSong, giving an empty Playlist.
        /// </summary>
        public static async Task<Playlist> LoadPlaylist(string playlistID) {
            if (await localStore.ContainKeyAsync(playlistID)) {
                string rawdata = await localStore.GetItemAsync<string>(playlistID);
                try {
                    Playlist? reply = JsonSerializer.Deserialize<Playlist>(rawdata, options);
                    if (reply != null) {
                        return reply;
                    } else {
                        return new Playlist();
                    }
                } catch (Exception ex) {
                    Console.WriteLine("LoadPlaylistDescriptors failed to deserialize: " + ex.Message + ">>" + rawdata + "<<");
                    return new Playlist();
                }
            }
            return new Playlist();
        }

        //Deleters
        public static async Task DeleteSongDescriptors() {
            // Each delete checks the key first, so deleting an absent entry does nothing.
            if (await localStore.ContainKeyAsync("song_descriptors")) {
                await localStore.RemoveItemAsync("song_descriptors");
            }
        }
        public static async Task DeleteSong(string songID) {
            if (await localStore.ContainKeyAsync(songID)) {
                await localStore.RemoveItemAsync(songID);
            }
        }
        public static async Task DeletePlaylistDescriptors() {
            if (await localStore.ContainKeyAsync("playlist_descriptors")) {
                await localStore.RemoveItemAsync("playlist_descriptors");
            }
        }
        public static async Task DeleteSettings() {
            if (await localStore.ContainKeyAsync("settings")) {
                await localStore.RemoveItemAsync("settings");
            }
        }
        public static async Task DeletePlaylist(string playlistID) {
            if (await localStore.ContainKeyAsync(playlistID)) {
                await localStore.RemoveItemAsync(playlistID);
            }
        }
    }

    /// <summary>
    /// Lookup helpers over in-memory descriptor lists.
    /// </summary>
    public static class Utilities {
        //Loops thorugh every Song Descriptor in the collection of song descriptors and return the one with the provided ID; if not found returns a blank Song Descriptor
        public static SongDescriptor GetSongDescriptorByID(string ID, List<SongDescriptor> songDescriptors) {
            // A linear scan in which the first matching ID wins if there are duplicates. The match
            // returned is the list's own object, so changing it changes the list's entry.
            foreach (SongDescriptor sd in songDescriptors) {
                if (sd.ID == ID) { return sd; }
            }
            return new SongDescriptor();
        }
    }
}
