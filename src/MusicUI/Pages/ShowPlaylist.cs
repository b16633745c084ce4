/*
 * Renders a Blazor page for one stored playlist, picked by the "playlist" query value, and lets
 * the user edit it in place, one table per set. OnInitializedAsync loads settings, song
 * descriptors, the playlist descriptor and the playlist through the static Storage helper. Each
 * edit handler changes the in-memory playlist, calls RefreshOrderNumbers when sets or songs were
 * added, removed or moved, and writes the whole playlist back with Storage.SavePlaylist under the
 * descriptor's ID. orderNumbers is a string copy of the set/song layout that BuildRenderTree
 * indexes by set and song, so it has to be rebuilt after any structural change before the next
 * render. Confirmations, song picking, playlist import and PDF export run in Radzen dialogs whose
 * buttons call back into this page.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Blazored.LocalStorage;
using Blazored.SessionStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MusicUI.JSPDFWrapper;
using MusicUI.DalbedexComponents;
using MusicUI.Model;
using MusicUI.Shared;
using Radzen;

namespace MusicUI.Pages
{
    /// <summary>
    /// Reached as /showplaylist?playlist=&lt;id&gt;; the query value is bound to URLPlaylistID
    /// before OnInitializedAsync runs.
    /// </summary>
    [Route("/showplaylist")]
    public class ShowPlaylist : ComponentBase
    {
        /// <summary>
        /// Opens every confirmation, picker and export dialog on this page; each one is built
        /// inline as a render fragment.
        /// </summary>
        [Inject]
        private DialogService DialogService { get; set; } = default!;

        /// <summary>
        /// The session and local stores are not read here directly; they are only handed to
        /// Storage.InitializeStorage at startup.
        /// </summary>
        [Inject]
        private ISessionStorageService sessionStore { get; set; } = default!;

        [Inject]
        private ILocalStorageService localStore { get; set; } = default!;

        /// <summary>
        /// Builds the per-song links in view mode and leaves the page after the playlist is
        /// deleted.
        /// </summary>
        [Inject]
        private NavigationManager navigationManager { get; set; } = default!;

        /// <summary>
        /// Calls the browser-side SaveSingleSongAsPDF function for both PDF exports.
        /// </summary>
        [Inject]
        private IJSRuntime JSRuntime { get; set; } = default!;

        /// <summary>
        /// Null when the URL has no playlist value; initialization then loads no playlist and the
        /// headings read "Playlist not found".
        /// </summary>
        [Parameter]
        [SupplyParameterFromQuery(Name = "playlist")]
        public string? URLPlaylistID { get; set; }

        /// <summary>
        /// Loaded only so EnableEditing can be reset and saved again at startup.
        /// </summary>
        private AppSettings settings = new AppSettings();
        /// <summary>
        /// True only when the descriptor list has the ID and a playlist is stored under it; it
        /// changes the page title and heading only.
        /// </summary>
        private bool validPlaylist = false;
        /// <summary>
        /// Set only by the edit-mode switch; it swaps plain text cells for inputs and adds the
        /// delete buttons.
        /// </summary>
        private bool isEditMode = false;
        /// <summary>
        /// Gives Name to the headings, the dialogs and the PDF titles, and ID is the storage key
        /// used by every save on this page.
        /// </summary>
        private PlaylistDescriptor playlistDescriptor = new PlaylistDescriptor();
        private Playlist playlist = new Playlist();
        /// <summary>
        /// Looked up by song ID to get each row's Title and passed to the PDF converter.
        /// </summary>
        private List<SongDescriptor> songDescriptors = new List<SongDescriptor>();
        /// <summary>
        /// IDs ticked in the song picker dialog, replaced on each change reported by SongTable and
        /// emptied after they are added.
        /// </summary>
        private List<string> checkedSongs = new List<string>();
        /// <summary>
        /// One inner list per set with one string per song, numbered across the whole playlist:
        /// sets of 3 and 2 songs give [["1","2","3"],["4","5"]]; edit-mode inputs overwrite entries
        /// with raw typed text until the order is committed or reverted.
        /// </summary>
        private List<List<string>> orderNumbers = new List<List<string>>();

        /// <summary>
        /// Sequence numbers are fixed literals per source position, so the same numbers recur in
        /// every loop pass; Blazor's diff relies on them naming code locations, not elements.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            // The tab title uses the playlist name only when both descriptor and playlist were
            // found.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(titleBuilder =>
                titleBuilder.AddContent(2, validPlaylist ? "MusicUI - " + playlistDescriptor.Name : "Playlist not found")));
            builder.CloseComponent();

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "container-fluid pt-3");
            builder.OpenElement(5, "h1");
            builder.AddContent(6, validPlaylist ? "Playlist: " + playlistDescriptor.Name : "Playlist not found");
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(7, "<hr class=\"mb-1\">");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "container-fluid");
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "row");
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "col-6");
            builder.OpenComponent<DalbedexButton>(14);
            // Each top-bar button only opens a dialog; no playlist change happens until a button
            // inside that dialog is pressed.
            builder.AddAttribute(15, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, ExportPdfDialog));
            builder.AddAttribute(16, "Content", "Export PDF");
            builder.AddAttribute(17, "Class", "btn btn-primary");
            builder.CloseComponent();
            builder.AddMarkupContent(18, " ");
            builder.OpenComponent<DalbedexButton>(19);
            builder.AddAttribute(20, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, importPlaylistDialog));
            builder.AddAttribute(21, "Content", "Import playlist");
            builder.AddAttribute(22, "Class", "btn btn-primary");
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "col-6");
            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "d-flex justify-content-end align-items-center");
            builder.AddAttribute(27, "style");
            builder.OpenComponent<DalbedexSwitch>(28);
            // The switch state goes straight into isEditMode; nothing is saved, and the re-render
            // after the callback swaps the table layout.
            builder.AddAttribute(29, "Change", EventCallback.Factory.Create<bool>(this, IsEditModeToggle));
            builder.AddAttribute(30, "LabelBefore", true);
            builder.AddAttribute(31, "Content", "Edit mode");
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Edit mode adds a strip holding only the delete-playlist button; both branches end
            // with the same kind of rule.
            if (isEditMode)
            {
                builder.AddMarkupContent(32, "<hr class=\"mt-1 mb-1\">");
                builder.OpenElement(33, "div");
                builder.AddAttribute(34, "class", "container-fluid");
                builder.OpenElement(35, "div");
                builder.AddAttribute(36, "class", "row");
                builder.OpenElement(37, "div");
                builder.AddAttribute(38, "class", "col-12");
                builder.OpenComponent<DalbedexButton>(39);
                builder.AddAttribute(40, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, DeletePlaylistDialog));
                builder.AddAttribute(41, "Content", "Delete playlist");
                builder.AddAttribute(42, "Class", "btn btn-danger");
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(43, "<hr class=\"mt-1\">");
            }
            else
            {
                builder.AddMarkupContent(44, "<hr class=\"mt-1\">");
            }

            // Counts sets by hand because foreach over PlaylistSets gives no index.
            int setCounter = 0;
            foreach (var playlistSet in playlist.PlaylistSets)
            {
                // A per-pass copy, so each click lambda keeps the index of its own set; capturing
                // setCounter would give every button the value it has after the loop.
                int setIndex = setCounter;

                builder.OpenElement(45, "div");
                builder.AddAttribute(46, "class", "container-fluid");
                builder.OpenElement(47, "div");
                builder.AddAttribute(48, "class", "row");

                builder.OpenElement(49, "div");
                builder.AddAttribute(50, "class", "col-4");
                builder.OpenElement(51, "div");
                builder.AddAttribute(52, "class", "d-flex align-items-center");
                builder.OpenElement(53, "h2");
                builder.AddContent(54, "Set " + (setIndex + 1));
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(55, "div");
                builder.AddAttribute(56, "class", "col-8");
                builder.OpenElement(57, "div");
                builder.AddAttribute(58, "class", "d-flex justify-content-end align-items-center");

                builder.OpenElement(59, "div");
                builder.AddAttribute(60, "class", "ms-1");
                builder.OpenComponent<DalbedexButton>(61);
                // Swaps this set with the one above; the button is disabled on the first set, and
                // MoveSet also skips an index outside the list.
                builder.AddAttribute(62, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => MoveSet(setIndex, setIndex - 1)));
                builder.AddAttribute(63, "Disabled", setIndex == 0);
                builder.AddAttribute(64, "Content", "<i class=\"oi oi-arrow-circle-top\"></i>");
                builder.AddAttribute(65, "Class", "btn btn-primary");
                builder.CloseComponent();
                builder.AddMarkupContent(66, " ");
                builder.OpenComponent<DalbedexButton>(67);
                builder.AddAttribute(68, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => MoveSet(setIndex, setIndex + 1)));
                // Disabled on the last set, so with a single set both arrow buttons are disabled.
                builder.AddAttribute(69, "Disabled", setIndex == playlist.PlaylistSets.Count - 1);
                builder.AddAttribute(70, "Content", "<i class=\"oi oi-arrow-circle-bottom\"></i>");
                builder.AddAttribute(71, "Class", "btn btn-primary");
                builder.CloseComponent();
                builder.AddMarkupContent(72, " ");
                builder.OpenComponent<DalbedexButton>(73);
                // Opens the song picker for this set; the songs are added only when "Add selected
                // songs" is pressed in that dialog.
                builder.AddAttribute(74, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => AddSongToSetDialog(setIndex)));
                builder.AddAttribute(75, "Content", "Add song to set " + (setIndex + 1));
                builder.AddAttribute(76, "Class", "btn btn-primary");
                builder.CloseComponent();
                builder.CloseElement();

                if (isEditMode)
                {
                    builder.OpenElement(77, "div");
                    builder.AddAttribute(78, "class", "ms-1");
                    builder.OpenComponent<DalbedexButton>(79);
                    // Passes the set list itself rather than its index, and DeleteSet removes that
                    // exact list.
                    builder.AddAttribute(80, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteSetDialog(playlistSet)));
                    builder.AddAttribute(81, "Content", "<i class=\"oi oi-trash\"></i>");
                    builder.AddAttribute(82, "Class", "btn btn-danger");
                    builder.CloseComponent();
                    builder.CloseElement();
                }

                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(83, "div");
                builder.AddAttribute(84, "class", "container-fluid");
                // white-space:pre keeps spaces and line breaks in cell text, and the inner div
                // scrolls sideways when the table is wider than the page.
                builder.AddAttribute(85, "style", "white-space:pre");
                builder.OpenElement(86, "div");
                builder.AddAttribute(87, "class", "container-fluid m-0 p-0");
                builder.AddAttribute(88, "style", "overflow-x: auto;");
                builder.OpenElement(89, "table");
                builder.AddAttribute(90, "class", "table table-hover");

                builder.OpenElement(91, "thead");
                builder.OpenElement(92, "tr");
                // The trash header exists only in edit mode, matching the delete cell each row
                // adds, so headers and cells stay aligned.
                if (isEditMode)
                {
                    builder.AddMarkupContent(93, "<th class=\"text-center\" scope=\"col\" style=\"width:1%\"><a class=\"link-dark\"><i class=\"oi oi-trash\"></i></a></th>");
                }
                if (isEditMode)
                {
                    builder.AddMarkupContent(94, "<th scope=\"col\" style=\"width:1%\"><a class=\"link-dark\">Order</a></th>");
                }
                else
                {
                    builder.AddMarkupContent(95, "<th class=\"text-center\" scope=\"col\" style=\"width:1%\"><a class=\"link-dark\">Order</a></th>");
                }
                builder.AddMarkupContent(96, "<th scope=\"col\"><a class=\"link-dark\">Title</a></th>");
                // The same list of printable entry names builds these headers and each row's
                // trailing cells, so the columns line up.
                foreach (string entry in PlaylistEntry.GetAvailablePrintableEntries())
                {
                    builder.OpenElement(97, "th");
                    builder.AddAttribute(98, "scope", "col");
                    builder.OpenElement(99, "a");
                    builder.AddAttribute(100, "class", "link-dark");
                    builder.AddContent(101, entry);
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(102, "tbody");
                int songCounter = 0;
                // Rows follow the set's list order, which is the order UpdateOrder and the PDF
                // export use.
                foreach (var playlistEntry in playlistSet)
                {
                    // Only the view-mode cells read this dictionary; edit mode reads Key, Capo and
                    // Comment from the entry itself.
                    Dictionary<string, string> entryDict = playlistEntry.GetPrintableEntries();
                    // Per-row copy of the position for the click and input lambdas, for the same
                    // reason as setIndex.
                    int songIndex = songCounter;

                    builder.OpenElement(103, "tr");

                    if (isEditMode)
                    {
                        builder.OpenElement(104, "td");
                        builder.AddAttribute(105, "class", "text-center");
                        builder.OpenComponent<DalbedexButton>(106);
                        // Opens a confirmation; the song is removed at this set and row index only
                        // if Delete is pressed.
                        builder.AddAttribute(107, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteSongFromSetDialog(songIndex, setIndex)));
                        builder.AddAttribute(108, "Content", "<i class=\"oi oi-trash\"></i>");
                        builder.AddAttribute(109, "Class", "btn btn-danger");
                        builder.CloseComponent();
                        builder.CloseElement();
                    }

                    if (isEditMode)
                    {
                        builder.OpenElement(110, "td");
                        builder.OpenElement(111, "input");
                        builder.AddAttribute(112, "type", "text");
                        builder.AddAttribute(113, "class", "form-control");
                        builder.AddAttribute(114, "style", "width:7ch");
                        builder.AddAttribute(115, "aria-label", "OrderIndex");
                        builder.AddAttribute(116, "aria-describedby", "button-addon2");
                        // The value comes from orderNumbers, not from the entry, so text typed
                        // into the box survives re-renders until it is committed or reverted.
                        builder.AddAttribute(117, "value", orderNumbers[setIndex][songIndex]);
                        // oninput only buffers text; Enter or Escape on key up, or leaving the
                        // box, decides whether the song moves.
                        builder.AddAttribute(118, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, (ChangeEventArgs e) => OrderOnInput(e, setIndex, songIndex)));
                        builder.AddAttribute(119, "onkeyup", EventCallback.Factory.Create<KeyboardEventArgs>(this, (KeyboardEventArgs e) => OrderOnKeyUp(e, setIndex, songIndex)));
                        builder.AddAttribute(120, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, (FocusEventArgs e) => OrderOnBlur(setIndex, songIndex)));
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    else
                    {
                        builder.OpenElement(121, "td");
                        builder.AddAttribute(122, "class", "text-center");
                        // View mode shows the running number across all sets, so the first song of
                        // set 2 follows the last of set 1.
                        builder.AddContent(123, orderNumbers[setIndex][songIndex]);
                        builder.CloseElement();
                    }

                    if (isEditMode)
                    {
                        builder.OpenElement(124, "td");
                        // In edit mode the title is plain text with no link.
                        builder.AddContent(125, Utilities.GetSongDescriptorByID(playlistEntry.SongID, songDescriptors).GetPrintableEntries()["Title"]);
                        builder.CloseElement();
                    }
                    else
                    {
                        builder.OpenElement(126, "td");
                        builder.OpenElement(127, "a");
                        // The song page gets the playlist ID and zero-based set and row indexes,
                        // which only match while the playlist is unchanged.
                        builder.AddAttribute(128, "href", navigationManager.GetUriWithQueryParameters("/showsong", new Dictionary<string, object?>
                        {
                            ["playlist"] = playlistDescriptor.ID,
                            ["setindex"] = setIndex,
                            ["songindex"] = songIndex
                        }));
                        builder.AddAttribute(129, "class", "link-dark");
                        builder.AddContent(130, Utilities.GetSongDescriptorByID(playlistEntry.SongID, songDescriptors).GetPrintableEntries()["Title"]);
                        builder.CloseElement();
                        builder.CloseElement();
                    }

                    // Adds one cell for every printable entry name, after Title.
                    foreach (string entry in PlaylistEntry.GetAvailablePrintableEntries())
                    {
                        if (isEditMode)
                        {
                            // A cell is opened for every column, but only Key, Capo and Comment
                            // get an input; any other column stays empty in edit mode.
                            builder.OpenElement(131, "td");
                            if (entry == "Key")
                            {
                                builder.OpenElement(132, "input");
                                builder.AddAttribute(133, "type", "text");
                                builder.AddAttribute(134, "class", "form-control");
                                builder.AddAttribute(135, "style", "width:10ch");
                                builder.AddAttribute(136, "value", playlistEntry.Key);
                                // onchange fires when the text box commits, not on each key, and
                                // KeyOnChange saves the playlist at once.
                                builder.AddAttribute(137, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, (ChangeEventArgs e) => KeyOnChange(e, setIndex, songIndex)));
                                builder.CloseElement();
                            }
                            if (entry == "Capo")
                            {
                                builder.OpenElement(138, "input");
                                builder.AddAttribute(139, "type", "text");
                                builder.AddAttribute(140, "class", "form-control");
                                builder.AddAttribute(141, "style", "width:10ch");
                                builder.AddAttribute(142, "value", playlistEntry.Capo);
                                // Same pattern as Key: the trimmed text is written to the entry
                                // and the playlist saved.
                                builder.AddAttribute(143, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, (ChangeEventArgs e) => CapoOnChange(e, setIndex, songIndex)));
                                builder.CloseElement();
                            }
                            if (entry == "Comment")
                            {
                                builder.OpenElement(144, "input");
                                builder.AddAttribute(145, "type", "text");
                                builder.AddAttribute(146, "class", "form-control");
                                builder.AddAttribute(147, "value", playlistEntry.Comment);
                                // The comment input has no fixed width, unlike Key and Capo.
                                builder.AddAttribute(148, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, (ChangeEventArgs e) => CommentOnChange(e, setIndex, songIndex)));
                                builder.CloseElement();
                            }
                            builder.CloseElement();
                        }
                        else
                        {
                            builder.OpenElement(149, "td");
                            // Looks up by the same names that built the header, so each row has
                            // one cell per header column.
                            builder.AddContent(150, entryDict[entry]);
                            builder.CloseElement();
                        }
                    }

                    builder.CloseElement();
                    songCounter++;
                }
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                // Incremented after the set's markup so the next set is numbered one higher.
                setCounter++;
                builder.AddMarkupContent(151, "<hr>");
            }

            builder.OpenElement(152, "div");
            builder.AddAttribute(153, "class", "container-fluid");
            builder.OpenElement(154, "div");
            builder.AddAttribute(155, "class", "d-flex justify-content-center");
            builder.AddAttribute(156, "style");
            builder.OpenComponent<DalbedexButton>(157);
            // Appends an empty set; this button is rendered whether or not validPlaylist is true.
            builder.AddAttribute(158, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, AddSet));
            builder.AddAttribute(159, "Content", "Add new set");
            builder.AddAttribute(160, "Class", "btn btn-primary");
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Loads everything the page shows; Blazor may render once before these awaits finish,
        /// using the empty defaults above.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // Runs first so the static Storage helper has the injected stores before the loads
            // below.
            Storage.InitializeStorage(localStore, sessionStore);

            settings = await Storage.LoadSettings();
            // EnableEditing is forced to false and written back every time this page initializes,
            // whatever was stored.
            settings.EnableEditing = false;
            await Storage.SaveSettings(settings);

            // Descriptors are loaded before the playlist so row titles can be looked up when the
            // rows first render.
            songDescriptors = await Storage.LoadSongDescriptors();

            bool playlistDescriptorExists = false;
            bool playlistExists = false;

            if (URLPlaylistID != null)
            {
                // Linear search; the first descriptor whose ID matches wins and later duplicates
                // are ignored.
                foreach (PlaylistDescriptor playlistDescriptor in await Storage.LoadPlaylistDescriptors())
                {
                    if (playlistDescriptor.ID == URLPlaylistID)
                    {
                        // this. is needed because the loop variable has the same name as the field
                        // it is copied into.
                        this.playlistDescriptor = playlistDescriptor;
                        playlistDescriptorExists = true;
                        break;
                    }
                }

                // The stored playlist is loaded only when the descriptor exists too, so a stored
                // playlist without a descriptor is treated as not found.
                if (playlistDescriptorExists && await Storage.PlaylistIsStored(URLPlaylistID))
                {
                    playlist = await Storage.LoadPlaylist(URLPlaylistID);
                    playlistExists = true;
                }

                // Non-short-circuit &, but both are plain bools here, so the result is an ordinary
                // logical AND.
                validPlaylist = playlistDescriptorExists & playlistExists;

                // Builds orderNumbers to match whatever was loaded; with no URL value this is
                // skipped and orderNumbers stays empty.
                RefreshOrderNumbers();
            }
        }

        /// <summary>
        /// The new set starts empty and is rendered with its header row and no song rows.
        /// </summary>
        private async Task AddSet()
        {
            playlist.PlaylistSets.Add(new List<PlaylistEntry>());
            RefreshOrderNumbers();
            await Storage.SavePlaylist(playlistDescriptor.ID, playlist);
        }

        /// <summary>
        /// The set is removed only if Delete is pressed; Cancel or a click on the overlay closes
        /// the dialog with no change.
        /// </summary>
        private async Task DeleteSetDialog(List<PlaylistEntry> toRemove)
        {
            await DialogService.OpenAsync("Confirm delete", ds => dialogBuilder =>
            {
                dialogBuilder.OpenElement(0, "div");
                dialogBuilder.AddMarkupContent(1, "<div class=\"container-fluid mb-4\">Are you sure you want to delete this set?</div>");
                dialogBuilder.OpenElement(2, "div");
                dialogBuilder.AddAttribute(3, "class", "container-fluid");
                dialogBuilder.OpenElement(4, "div");
                dialogBuilder.AddAttribute(5, "class", "d-flex justify-content-end");
                dialogBuilder.OpenComponent<DalbedexButton>(6);
                dialogBuilder.AddAttribute(7, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, async () =>
                {
                    // The deletion and save finish before the dialog closes.
                    await DeleteSet(toRemove);
                    ds.Close();
                }));
                dialogBuilder.AddAttribute(8, "Content", "Delete");
                dialogBuilder.AddAttribute(9, "Class", "btn btn-danger me-2");
                dialogBuilder.CloseComponent();
                dialogBuilder.AddMarkupContent(10, " ");
                dialogBuilder.OpenComponent<DalbedexButton>(11);
                dialogBuilder.AddAttribute(12, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => ds.Close()));
                dialogBuilder.AddAttribute(13, "Content", "Cancel");
                dialogBuilder.AddAttribute(14, "Class", "btn btn-secondary");
                dialogBuilder.CloseComponent();
                dialogBuilder.CloseElement();
                dialogBuilder.CloseElement();
                dialogBuilder.CloseElement();
            }, new DialogOptions()
            {
                ShowTitle = false,
                Style = "min-height:auto;min-width:auto;width:auto",
                CloseDialogOnOverlayClick = true
            });
        }

        /// <summary>
        /// List.Remove uses reference equality for a List, so only this exact set goes; if it is no
        /// longer present nothing is removed, but the order numbers are still rebuilt and the
        /// playlist saved.
        /// </summary>
        private async Task DeleteSet(List<PlaylistEntry> toRemove)
        {
            playlist.PlaylistSets.Remove(toRemove);
            RefreshOrderNumbers();
            await Storage.SavePlaylist(playlistDescriptor.ID, playlist);
        }

        /// <summary>
        /// Each ticked song is appended to the end of the set in the order of checkedSongs; a song
        /// already in the set is added again, since nothing checks for duplicates.
        /// </summary>
        private async Task AddSongToSet(int setIndex)
        {
            foreach (var songID in checkedSongs)
            {
                // Loads each song one at a time to read its musical key.
                Song song = await Storage.LoadSong(songID);
                PlaylistEntry entry = new PlaylistEntry();
                // The entry's key starts as the song's own key; Capo and Comment keep whatever a
                // new PlaylistEntry holds.
                entry.Key = song.MusicKey.Value;
                entry.SongID = songID;
                playlist.PlaylistSets[setIndex].Add(entry);
            }
            // Emptied so a later add does not repeat these songs.
            checkedSongs.Clear();
            RefreshOrderNumbers();
            await Storage.SavePlaylist(playlistDescriptor.ID, playlist);
        }

        /// <summary>
        /// The indexes were captured when the row rendered and are used unchanged when Delete is
        /// pressed.
        /// </summary>
        private async Task DeleteSongFromSetDialog(int songIndex, int setIndex)
        {
            await DialogService.OpenAsync("Confirm delete", ds => dialogBuilder =>
            {
                dialogBuilder.OpenElement(0, "div");
                dialogBuilder.AddMarkupContent(1, "<div class=\"container-fluid mb-4\">Are you sure you want to delete this song?</div>");
                dialogBuilder.OpenElement(2, "div");
                dialogBuilder.AddAttribute(3, "class", "container-fluid");
                dialogBuilder.OpenElement(4, "div");
                dialogBuilder.AddAttribute(5, "class", "d-flex justify-content-end");
                dialogBuilder.OpenComponent<DalbedexButton>(6);
                dialogBuilder.AddAttribute(7, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, async () =>
                {
                    await DeleteSongFromSet(songIndex, setIndex);
                    ds.Close();
                }));
                dialogBuilder.AddAttribute(8, "Content", "Delete");
                dialogBuilder.AddAttribute(9, "Class", "btn btn-danger me-2");
                dialogBuilder.CloseComponent();
                dialogBuilder.AddMarkupContent(10, " ");
                dialogBuilder.OpenComponent<DalbedexButton>(11);
                dialogBuilder.AddAttribute(12, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => ds.Close()));
                dialogBuilder.AddAttribute(13, "Content", "Cancel");
                dialogBuilder.AddAttribute(14, "Class", "btn btn-secondary");
                dialogBuilder.CloseComponent();
                dialogBuilder.CloseElement();
                dialogBuilder.CloseElement();
                dialogBuilder.CloseElement();
            }, new DialogOptions()
            {
                ShowTitle = false,
                Style = "min-height:auto;min-width:auto;width:auto",
                CloseDialogOnOverlayClick = true
            });
        }

        private async Task DeleteSongFromSet(int songIndex, int setIndex)
        {
            // Removes by position, shifting later rows in the set up by one; RefreshOrderNumbers
            // then renumbers the rest of the playlist.
            playlist.PlaylistSets[setIndex].RemoveAt(songIndex);
            RefreshOrderNumbers();
            await Storage.SavePlaylist(playlistDescriptor.ID, playlist);
        }

        /// <summary>
        /// Confirmation dialog for removing the whole playlist; only Delete calls DeletePlaylist.
        /// </summary>
        private async Task DeletePlaylistDialog()
        {
            await DialogService.OpenAsync("Confirm delete", ds => dialogBuilder =>
            {
                dialogBuilder.OpenElement(0, "div");
                dialogBuilder.AddMarkupContent(1, "<div class=\"container-fluid mb-4\">Are you sure you want to delete this playlist?</div>");
                dialogBuilder.OpenElement(2, "div");
                dialogBuilder.AddAttribute(3, "class", "container-fluid");
                dialogBuilder.OpenElement(4, "div");
                dialogBuilder.AddAttribute(5, "class", "d-flex justify-content-end");
                dialogBuilder.OpenComponent<DalbedexButton>(6);
                dialogBuilder.AddAttribute(7, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, async () =>
                {
                    await DeletePlaylist();
                    ds.Close();
                }));
                dialogBuilder.AddAttribute(8, "Content", "Delete");
                dialogBuilder.AddAttribute(9, "Class", "btn btn-danger me-2");
                dialogBuilder.CloseComponent();
                dialogBuilder.AddMarkupContent(10, " ");
                dialogBuilder.OpenComponent<DalbedexButton>(11);
                dialogBuilder.AddAttribute(12, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => ds.Close()));
                dialogBuilder.AddAttribute(13, "Content", "Cancel");
                dialogBuilder.AddAttribute(14, "Class", "btn btn-secondary");
                dialogBuilder.CloseComponent();
                dialogBuilder.CloseElement();
                dialogBuilder.CloseElement();
                dialogBuilder.CloseElement();
            }, new DialogOptions()
            {
                ShowTitle = false,
                Style = "min-height:auto;min-width:auto;width:auto",
                CloseDialogOnOverlayClick = true
            });
        }

        /// <summary>
        /// Removes the stored playlist and its descriptor, then leaves for the playlist index.
        /// </summary>
        private async Task DeletePlaylist()
        {
            // The descriptor list is loaded before the playlist data is deleted and saved back
            // after this playlist's entry is taken out.
            List<PlaylistDescriptor> playlistDescriptors = await Storage.LoadPlaylistDescriptors();
            await Storage.DeletePlaylist(playlistDescriptor.ID);

            PlaylistDescriptor? descriptorToRemove = null;
            // Matches by ID rather than by the field's object, so removal works whatever instances
            // the loaded list holds.
            foreach (var pDesc in playlistDescriptors)
            {
                if (pDesc.ID == playlistDescriptor.ID)
                {
                    descriptorToRemove = pDesc;
                    break;
                }
            }
            playlistDescriptors.Remove(descriptorToRemove!);
            await Storage.SavePlaylistDescriptors(playlistDescriptors);
            // forceLoad and replace are both false, so this is an in-app navigation that adds a
            // normal history entry.
            navigationManager.NavigateTo("/playlistindex", false, false);
        }

        /// <summary>
        /// Only stores the switch state; the event callback's re-render applies it.
        /// </summary>
        private void IsEditModeToggle(bool arg)
        {
            isEditMode = arg;
        }

        /// <summary>
        /// Rebuilds orderNumbers from scratch; songIndex is not reset between sets, so numbering
        /// runs across all sets, and any text buffered in an input is discarded.
        /// </summary>
        private void RefreshOrderNumbers()
        {
            orderNumbers.Clear();
            int setIndex = 0;
            int songIndex = 0;

            foreach (var playlistSet in playlist.PlaylistSets)
            {
                orderNumbers.Add(new List<string>());
                foreach (var song in playlistSet)
                {
                    orderNumbers[setIndex].Add((songIndex + 1).ToString());
                    songIndex++;
                }
                setIndex++;
            }
        }

        /// <summary>
        /// Enter on either keyboard commits the typed number; Escape rebuilds orderNumbers, which
        /// restores the box's original number; other keys do nothing here.
        /// </summary>
        public async Task OrderOnKeyUp(KeyboardEventArgs e, int setIndex, int songIndex)
        {
            if (e.Code == "Enter" || e.Code == "NumpadEnter")
            {
                Console.WriteLine("ENTER " + setIndex + " " + songIndex);
                await UpdateOrder(setIndex, songIndex);
            }
            else if (e.Code == "Escape")
            {
                Console.WriteLine($"ESCAPE pressed at {setIndex} {songIndex}");
                RefreshOrderNumbers();
            }
        }

        /// <summary>
        /// Leaving the box also commits; after Enter or Escape the box already holds its own
        /// refreshed number, which maps back to the same position and takes the no-move branch.
        /// </summary>
        public async Task OrderOnBlur(int setIndex, int songIndex)
        {
            Console.WriteLine("ORDER ON BLUR " + setIndex + " " + songIndex);
            await UpdateOrder(setIndex, songIndex);
        }

        /// <summary>
        /// Moves the song at the given position to the overall 1-based place typed in its order
        /// box, then renumbers and saves.
        /// </summary>
        private async Task UpdateOrder(int oldSetIndex, int oldSongIndex)
        {
            // The buffered text for this box, as last written by OrderOnInput or
            // RefreshOrderNumbers.
            string newIdx = orderNumbers[oldSetIndex][oldSongIndex];
            int parsedIdx = 0;
            // Surrounding spaces are allowed; text that is not an integer rebuilds orderNumbers,
            // which puts the old number back, and nothing moves.
            if (!Int32.TryParse(newIdx.Trim(), out parsedIdx))
            {
                Console.WriteLine("Not a valid number!");
                RefreshOrderNumbers();
                return;
            }
            Console.WriteLine("Valid position " + parsedIdx);
            // Total songs over all sets; the upper limit for the typed place.
            int songCount = 0;

            foreach (var playlistSet in playlist.PlaylistSets)
            {
                songCount += playlistSet.Count;
            }

            // Out-of-range places are clamped, not rejected: with 5 songs, "0" or "-2" becomes 1
            // and "99" becomes 5.
            if (parsedIdx < 1)
            {
                parsedIdx = 1;
            }

            if (parsedIdx > songCount)
            {
                parsedIdx = songCount;
            }

            Console.WriteLine("Song count " + songCount);
            // From here parsedIdx is zero-based.
            parsedIdx--;
            int destinationSetIdx = 0;
            int destinationSongIdx = 0;
            int currIndex = 0;
            int setIndex = 0;

            // Walks the sets with a running offset: sets of 3 and 2 songs with parsedIdx 4 skip
            // set 0 (places 0 to 2), reach set 1 at offset 3, and give set 1, row 1.
            foreach (var playlistSet in playlist.PlaylistSets)
            {
                // An empty set covers no places and never matches, so the target is always an
                // existing song position.
                if ((parsedIdx) >= currIndex && (parsedIdx) < currIndex + playlistSet.Count)
                {
                    destinationSetIdx = setIndex;
                    destinationSongIdx = (parsedIdx) - currIndex;
                    break;
                }
                setIndex++;
                currIndex += playlistSet.Count;
            }
            Console.WriteLine("oSet:" + oldSetIndex + " oSong:" + oldSongIndex + " nSet:" + destinationSetIdx + " nSong:" + destinationSongIdx);

            // Typing the song's own number changes nothing except rebuilding the buffered text.
            if (destinationSetIdx == oldSetIndex && destinationSongIdx == oldSongIndex)
            {
                Console.WriteLine("No move needed");
                RefreshOrderNumbers();
                return;
            }

            // Taken before any insert, while the old indexes are still valid.
            var toMove = playlist.PlaylistSets[oldSetIndex][oldSongIndex];

            // Within one set the insert and removal shift each other, so the index adjustment
            // depends on the direction of the move.
            if (destinationSetIdx == oldSetIndex)
            {
                // Moving up: the insert pushes the original one row down, hence RemoveAt(old + 1);
                // [A,B,C] with C moved to row 0 gives [C,A,B,C] and then [C,A,B].
                if (destinationSongIdx < oldSongIndex)
                {
                    playlist.PlaylistSets[destinationSetIdx].Insert(destinationSongIdx, toMove);
                    playlist.PlaylistSets[oldSetIndex].RemoveAt(oldSongIndex + 1);
                    Console.WriteLine("Move c1");
                }
                else
                {
                    // Moving down: inserting after the target keeps the original's index
                    // unchanged; [A,B,C] with A moved to row 2 gives [A,B,C,A], then removing row
                    // 0 leaves [B,C,A].
                    playlist.PlaylistSets[destinationSetIdx].Insert(destinationSongIdx + 1, toMove);
                    playlist.PlaylistSets[oldSetIndex].RemoveAt(oldSongIndex);
                    Console.WriteLine("Move c2");

                }
            }
            else
            {
                //Moving forward, the song leaves an earlier set after the insert
                playlist.PlaylistSets[destinationSetIdx].Insert(destinationSetIdx > oldSetIndex ? destinationSongIdx + 1 : destinationSongIdx, toMove);
                // Different lists, so the old index is unaffected; for example, with sets
                // [A,B,C],[D,E], typing 4 on A inserts after D to give [D,A,E], and removing A
                // leaves [B,C],[D,A,E], where A is number 4.
                playlist.PlaylistSets[oldSetIndex].RemoveAt(oldSongIndex);
                Console.WriteLine("Move c3");
            }
            // Renumbers first so the re-render indexes orderNumbers with the new layout, then
            // saves.
            RefreshOrderNumbers();
            await Storage.SavePlaylist(playlistDescriptor.ID, playlist);
        }

        /// <summary>
        /// Only buffers the raw text for this box; nothing is parsed or saved until UpdateOrder
        /// runs.
        /// </summary>
        private void OrderOnInput(ChangeEventArgs changeEventArgs, int setIndex, int songIndex)
        {
            Console.WriteLine(changeEventArgs.Value.ToString() + " Set:" + setIndex + " Song:" + songIndex);
            orderNumbers[setIndex][songIndex] = changeEventArgs.Value.ToString();
        }

        /// <summary>
        /// Writes the trimmed text as the entry's key and saves straight away; the layout is
        /// unchanged, so no renumbering is needed.
        /// </summary>
        private async Task KeyOnChange(ChangeEventArgs changeEventArgs, int setIndex, int songIndex)
        {
            Console.WriteLine("KeyTextChanged Set:" + setIndex + " Song:" + songIndex);
            string newKey = changeEventArgs.Value.ToString();
            playlist.PlaylistSets[setIndex][songIndex].Key = newKey.Trim();
            await Storage.SavePlaylist(playlistDescriptor.ID, playlist);
        }

        /// <summary>
        /// Same as KeyOnChange for the capo text; any text is accepted as is after trimming.
        /// </summary>
        private async Task CapoOnChange(ChangeEventArgs changeEventArgs, int setIndex, int songIndex)
        {
            Console.WriteLine("CapoTextChanged Set:" + setIndex + " Song:" + songIndex);
            string newCapo = changeEventArgs.Value.ToString();
            playlist.PlaylistSets[setIndex][songIndex].Capo = newCapo.Trim();
            await Storage.SavePlaylist(playlistDescriptor.ID, playlist);
        }

        /// <summary>
        /// Same as KeyOnChange for the comment text.
        /// </summary>
        private async Task CommentOnChange(ChangeEventArgs changeEventArgs, int setIndex, int songIndex)
        {
            Console.WriteLine("CommentChanged Set:" + setIndex + " Song:" + songIndex);
            string comment = changeEventArgs.Value.ToString();
            playlist.PlaylistSets[setIndex][songIndex].Comment = comment.Trim();
            await Storage.SavePlaylist(playlistDescriptor.ID, playlist);
        }

        /// <summary>
        /// Builds one lyrics PDF from all songs in set and row order by concatenating each song's
        /// pages.
        /// </summary>
        private async Task SavePlaylistSongsAsPDF()
        {
            PDF combinedPdf = new();
            foreach (var playlistSet in playlist.PlaylistSets)
            {
                foreach (var playlistEntry in playlistSet)
                {
                    // Each song is loaded and converted with this playlist entry's key, capo and
                    // comment, one at a time.
                    var song = await Storage.LoadSong(playlistEntry.SongID);
                    PDFConverter pdfConv = new PDFConverter();
                    var pdf = pdfConv.GetFromSingleSong(Utilities.GetSongDescriptorByID(playlistEntry.SongID,songDescriptors),song, playlistEntry.Key,
                                                                playlistEntry.Capo, playlistEntry.Comment);
                    //A song too long even for two columns gives no pdf
                    if (pdf == null) return;
                    // An early return skips the save call, so no file is produced, not even from
                    // the pages gathered so far.
                    combinedPdf.Pages.AddRange(pdf.Pages);
                }
            }
            // Sends the combined pages as JSON to the browser function, with a title built from
            // the playlist name.
            await JSRuntime.InvokeVoidAsync("SaveSingleSongAsPDF", "Playlist Lyrics - " + playlistDescriptor.Name, combinedPdf.GetPDFAsJSON());
        }

        /// <summary>
        /// The overview PDF comes from one converter call over the whole playlist and the song
        /// descriptors.
        /// </summary>
        private async Task SavePlaylistAsPDF()
        {
            PDFConverter pdfConv = new PDFConverter();
            PDF pdf = pdfConv.GetFromPlaylist(playlist, playlistDescriptor, songDescriptors);
            await JSRuntime.InvokeVoidAsync("SaveSingleSongAsPDF", "Playlist - " + playlistDescriptor.Name, pdf.GetPDFAsJSON());
        }

        /// <summary>
        /// Stores the list reported by SongTable, replacing the previous selection.
        /// </summary>
        private void OnCheckedSongsChanged(List<string> s)
        {
            checkedSongs = s;
        }

        /// <summary>
        /// Appends every set of another stored playlist, chosen in the import dialog, after this
        /// playlist's sets, keeping their order and entries.
        /// </summary>
        private async Task importPlaylist(string playlistID)
        {
            Console.WriteLine("Import Playlist!!!!!!");

            Playlist playlistToImport = await Storage.LoadPlaylist(playlistID);
            foreach (var set in playlistToImport.PlaylistSets)
            {
                Console.WriteLine("Capo " + (set.Count > 0 ? set[0].Capo : ""));
                // Each imported set becomes a new set here; nothing is merged into existing sets.
                playlist.PlaylistSets.Add(set);
            }

            RefreshOrderNumbers();
            await Storage.SavePlaylist(playlistDescriptor.ID, playlist);
        }

        /// <summary>
        /// Swaps two sets in place; a destination outside the list skips the swap, but order
        /// numbers are still rebuilt and the playlist saved.
        /// </summary>
        private async Task MoveSet(int setSrc, int setDst)
        {
            if (setDst >= 0 && setDst < playlist.PlaylistSets.Count)
            {
                List<PlaylistEntry> temp = playlist.PlaylistSets[setSrc];
                playlist.PlaylistSets[setSrc] = playlist.PlaylistSets[setDst];
                playlist.PlaylistSets[setDst] = temp;
            }

            RefreshOrderNumbers();
            await Storage.SavePlaylist(playlistDescriptor.ID, playlist);
        }

        /// <summary>
        /// Shows PlaylistIndex in dialog mode and passes importPlaylist as its callback, plus a way
        /// for it to close this dialog.
        /// </summary>
        private async Task importPlaylistDialog()
        {
            await DialogService.OpenAsync("Import playlist", ds => dialogBuilder =>
            {
                dialogBuilder.OpenElement(0, "div");
                dialogBuilder.OpenElement(1, "div");
                dialogBuilder.AddAttribute(2, "class", "row");
                dialogBuilder.OpenElement(3, "div");
                dialogBuilder.AddAttribute(4, "class", "col");
                dialogBuilder.OpenComponent<DalbedexButton>(5);
                dialogBuilder.AddAttribute(6, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => ds.Close()));
                dialogBuilder.AddAttribute(7, "Content", "Cancel");
                dialogBuilder.AddAttribute(8, "Class", "btn btn-secondary");
                dialogBuilder.CloseComponent();
                dialogBuilder.CloseElement();
                dialogBuilder.CloseElement();
                dialogBuilder.AddMarkupContent(9, "<hr>");
                dialogBuilder.OpenComponent<PlaylistIndex>(10);
                dialogBuilder.AddAttribute(11, "isDialog", true);
                dialogBuilder.AddAttribute(12, "importPlaylist", EventCallback.Factory.Create<string>(this, importPlaylist));
                dialogBuilder.AddAttribute(13, "CloseDS", EventCallback.Factory.Create(this, () => ds.Close()));
                dialogBuilder.CloseComponent();
                dialogBuilder.CloseElement();
            },
                new DialogOptions()
                {
                    Width = "80%",
                    Height = "80%",
                    CloseDialogOnOverlayClick = true
                });
        }

        /// <summary>
        /// Shows SongTable with checkboxes; its changes update checkedSongs, and "Add selected
        /// songs" appends them to this set before closing.
        /// </summary>
        private async Task AddSongToSetDialog(int setIndex)
        {
            await DialogService.OpenAsync("Add songs to set " + (setIndex + 1), ds => dialogBuilder =>
            {
                dialogBuilder.OpenElement(0, "div");
                dialogBuilder.OpenElement(1, "div");
                dialogBuilder.AddAttribute(2, "class", "row");
                dialogBuilder.OpenElement(3, "div");
                dialogBuilder.AddAttribute(4, "class", "col");
                dialogBuilder.OpenComponent<DalbedexButton>(5);
                dialogBuilder.AddAttribute(6, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, async () =>
                {
                    await AddSongToSet(setIndex);
                    ds.Close();
                }));
                dialogBuilder.AddAttribute(7, "Content", "Add selected songs");
                dialogBuilder.AddAttribute(8, "Class", "btn btn-primary mr-1");
                dialogBuilder.CloseComponent();
                dialogBuilder.AddMarkupContent(9, " ");
                dialogBuilder.OpenComponent<DalbedexButton>(10);
                dialogBuilder.AddAttribute(11, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => ds.Close()));
                dialogBuilder.AddAttribute(12, "Content", "Cancel");
                dialogBuilder.AddAttribute(13, "Class", "btn btn-secondary");
                dialogBuilder.CloseComponent();
                dialogBuilder.CloseElement();
                dialogBuilder.CloseElement();
                dialogBuilder.AddMarkupContent(14, "<hr>");
                dialogBuilder.OpenComponent<SongTable>(15);
                dialogBuilder.AddAttribute(16, "isIndex", false);
                dialogBuilder.AddAttribute(17, "enableCheckboxes", true);
                // Each change from the table replaces checkedSongs, so AddSongToSet sees the
                // latest selection.
                dialogBuilder.AddAttribute(18, "OnCheckedSongsChanged", EventCallback.Factory.Create<List<string>>(this, OnCheckedSongsChanged));
                dialogBuilder.CloseComponent();
                dialogBuilder.CloseElement();
            }, new DialogOptions()
            {
                Width = "80%",
                Height = "80%",
                CloseDialogOnOverlayClick = true
            });
        }

        /// <summary>
        /// Offers the lyrics export or the overview export; each button awaits its export before
        /// closing the dialog.
        /// </summary>
        private async Task ExportPdfDialog()
        {
            await DialogService.OpenAsync("Export to PDF", ds => dialogBuilder =>
            {
                dialogBuilder.OpenElement(0, "div");
                dialogBuilder.OpenElement(1, "div");
                dialogBuilder.AddAttribute(2, "class", "container-fluid");
                dialogBuilder.OpenElement(3, "div");
                dialogBuilder.AddAttribute(4, "class", "d-flex flex-column");
                dialogBuilder.OpenComponent<DalbedexButton>(5);
                dialogBuilder.AddAttribute(6, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, async () =>
                {
                    await SavePlaylistSongsAsPDF();
                    ds.Close();
                }));
                dialogBuilder.AddAttribute(7, "Content", "Save lyrics as PDF");
                dialogBuilder.AddAttribute(8, "Class", "btn btn-primary mb-3");
                dialogBuilder.CloseComponent();
                dialogBuilder.AddMarkupContent(9, " ");
                dialogBuilder.OpenComponent<DalbedexButton>(10);
                dialogBuilder.AddAttribute(11, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, async () =>
                {
                    await SavePlaylistAsPDF();
                    ds.Close();
                }));
                dialogBuilder.AddAttribute(12, "Content", "Save playlist as PDF");
                dialogBuilder.AddAttribute(13, "Class", "btn btn-primary mb-3");
                dialogBuilder.CloseComponent();
                dialogBuilder.AddMarkupContent(14, " ");
                dialogBuilder.OpenComponent<DalbedexButton>(15);
                dialogBuilder.AddAttribute(16, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => ds.Close()));
                dialogBuilder.AddAttribute(17, "Content", "Cancel");
                dialogBuilder.AddAttribute(18, "Class", "btn btn-secondary");
                dialogBuilder.CloseComponent();
                dialogBuilder.CloseElement();
                dialogBuilder.CloseElement();
                dialogBuilder.CloseElement();
            }, new DialogOptions()
            {
                Width = "300px",
                CloseDialogOnOverlayClick = true
            });
        }
    }
}
