/*
 * Renders a Blazor page that shows the stored playlist descriptors as a table, filtered by words
 * typed into a search box. An "Edit mode" switch turns the Name, Date and Comment cells into text
 * inputs and adds a Duplicate button to each row. Dialog mode drops the page header and links and
 * gives each row an Add button that reports the playlist ID to the parent. OnInitializedAsync
 * hands the injected stores to Storage and loads the descriptor list. BuildRenderTree then draws
 * from the fields playlistDescriptors, searchQueries, searchIsAnd and isEditMode, and every edit
 * saves the whole list back through Storage.
 */
using Blazored.LocalStorage;
using Blazored.SessionStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MusicUI.DalbedexComponents;
using MusicUI.Model;
using MusicUI.Shared;
using Radzen.Blazor;
using System.Linq.Expressions;

namespace MusicUI.Pages
{
    /// <summary>
    /// The page is reachable at /PlaylistIndex and can also be hosted as a child component with
    /// isDialog set.
    /// </summary>
    [Route("/PlaylistIndex")]
    public class PlaylistIndex : ComponentBase
    {
        /// <summary>
        /// When true, the header, New playlist button and Edit mode switch are not rendered, so
        /// isEditMode stays false, Name cells show plain text instead of a link, and each row gets
        /// an Add button.
        /// </summary>
        [Parameter]
        public bool isDialog { get; set; } = false;

        /// <summary>
        /// Receives the ID of the descriptor whose Add button was clicked; it is invoked before
        /// CloseDS.
        /// </summary>
        [Parameter]
        public EventCallback<string> importPlaylist{ get; set; }

        [Parameter]
        public EventCallback CloseDS { get; set; }

        /// <summary>
        /// Row handlers capture positions in this list rather than positions among visible rows, so
        /// its order matters; DuplicatePlaylist appends to the end so existing positions stay
        /// valid.
        /// </summary>
        List<PlaylistDescriptor> playlistDescriptors = new();

        /// <summary>
        /// Words from the search box, passed with searchIsAnd to ContainsSearchQuery to decide
        /// which rows are drawn.
        /// </summary>
        List<string> searchQueries = new();

        /// <summary>
        /// Chooses whether a row must match every word (true) or is tested in any-word mode
        /// (false), as labelled by the "Must contain all words" switch.
        /// </summary>
        bool searchIsAnd = false;

        bool isEditMode = false;

        AppSettings settings = new();

        /// <summary>
        /// Both injected stores are handed to Storage.InitializeStorage before anything is loaded.
        /// </summary>
        [Inject]
        private ISessionStorageService? sessionStore { get; set; }

        [Inject]
        private ILocalStorageService? localStore { get; set; }

        [Inject]
        private NavigationManager? navigationManager { get; set; }

        /// <summary>
        /// The render tree is built by hand. Each sequence number is tied to one source position
        /// and is reused on every loop iteration, which Blazor's diffing expects. Every OpenElement
        /// or OpenComponent must be matched by a Close call in the same branch.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "MusicUI - My playlists")));
            builder.CloseComponent();

            // The page header, New playlist button and Edit mode switch only appear when not shown
            // as a dialog.
            if (!isDialog)
            {
                builder.AddMarkupContent(3, "<div class=\"container-fluid pt-3\"><h1>My playlists</h1></div>");
                builder.AddMarkupContent(4, "<hr class=\"mb-1\">\r\n");

                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "container-fluid");
                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "row");

                builder.OpenElement(9, "div");
                builder.AddAttribute(10, "class", "col-6");
                builder.OpenComponent<DalbedexButton>(11);
                builder.AddAttribute(12, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => navigationManager!.NavigateTo("/newplaylist")));
                builder.AddAttribute(13, "Content", "New playlist");
                builder.AddAttribute(14, "Class", "btn btn-primary");
                builder.CloseComponent();
                builder.CloseElement();

                builder.AddMarkupContent(15, "\r\n        ");

                builder.OpenElement(16, "div");
                builder.AddAttribute(17, "class", "col-6");
                builder.OpenElement(18, "div");
                builder.AddAttribute(19, "class", "d-flex justify-content-end align-items-center");
                builder.AddAttribute(20, "style");
                builder.OpenComponent<DalbedexSwitch>(21);
                // Toggling the switch calls IsEditModeToggle, which also clears the current search
                // words.
                builder.AddAttribute(22, "Change", EventCallback.Factory.Create<bool>(this, IsEditModeToggle));
                builder.AddAttribute(23, "LabelBefore", true);
                builder.AddAttribute(24, "Content", "Edit mode");
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();

                builder.AddMarkupContent(25, "\r\n<hr class=\"mt-1\">");
            }

            // Search controls are hidden in edit mode, so every row is listed while editing.
            if (!isEditMode)
            {
                builder.OpenElement(26, "div");
                builder.AddAttribute(27, "class", "container-fluid");
                builder.OpenElement(28, "div");
                builder.AddAttribute(29, "class", "row");

                builder.OpenElement(30, "div");
                builder.AddAttribute(31, "class", "col-sm-6 col-md-5 col-xl-4");

                builder.OpenElement(32, "div");
                builder.AddAttribute(33, "class", "d-flex align-items-center");
                builder.AddAttribute(34, "style", "width:100%");
                builder.AddMarkupContent(35, "<label class=\"me-2\" for=\"search\">Search</label>\r\n                    ");
                builder.OpenComponent<RadzenTextBox>(36);
                builder.AddAttribute(37, "Placeholder", "Search...");
                // Fires on each keystroke, so the filter updates as the user types.
                builder.AddAttribute(38, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, (ChangeEventArgs args) => OnSearch(args.Value!.ToString()!)));
                builder.AddAttribute(39, "Style", "width:100%");
                builder.AddAttribute(40, "id", "search");
                builder.CloseComponent();
                builder.CloseElement();

                builder.AddMarkupContent(41, "\r\n                ");

                builder.OpenElement(42, "div");
                builder.AddAttribute(43, "class", "d-flex align-items-center pt-2");
                builder.AddAttribute(44, "style");
                builder.AddMarkupContent(45, "<label class=\"me-2 text-nowrap\" for=\"switch\">\r\n                        Must contain all words\r\n                    </label>\r\n                    ");
                builder.OpenComponent<RadzenSwitch>(46);
                // Change and ValueChanged both assign searchIsAnd; ValueExpression supplies the
                // bound field to the switch.
                builder.AddAttribute(47, "Change", EventCallback.Factory.Create<bool>(this, (bool args) => SearchIsAndToggle(args)));
                builder.AddAttribute(48, "id", "switch");
                builder.AddAttribute(49, "Value", searchIsAnd);
                builder.AddAttribute(50, "ValueChanged", EventCallback.Factory.Create<bool>(this, (bool value) => { searchIsAnd = value; }));
                builder.AddAttribute(51, "ValueExpression", (Expression<Func<bool>>)(() => searchIsAnd));
                builder.CloseComponent();
                builder.CloseElement();

                builder.CloseElement();

                builder.AddMarkupContent(52, "\r\n            <div class=\"col-sm-1 col-md-2 col-lg-3 col-xl-5 pt-2\"></div>\r\n            <div class=\"col-sm-5 col-md-5 col-lg-4 col-xl-3 float-end\"></div>");

                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenElement(53, "div");
            builder.AddAttribute(54, "class", "container-fluid mt-2 border rounded");
            builder.AddAttribute(55, "style", "white-space:pre");
            builder.OpenElement(56, "div");
            builder.AddAttribute(57, "class", "container-fluid m-0 p-0");
            builder.AddAttribute(58, "style", "overflow-x: auto;");
            builder.OpenElement(59, "table");
            builder.AddAttribute(60, "class", "table table-hover");

            builder.OpenElement(61, "thead");
            builder.OpenElement(62, "tr");
            // The column order comes from GetAvailablePrintableEntries, and the body loop walks
            // the same sequence, so cells line up with their headings.
            foreach (string heading in PlaylistDescriptor.GetAvailablePrintableEntries())
            {
                builder.OpenElement(63, "th");
                builder.AddAttribute(64, "scope", "col");
                builder.OpenElement(65, "a");
                builder.AddAttribute(66, "class", "link-dark");
                builder.AddContent(67, heading);
                builder.CloseElement();
                builder.CloseElement();
            }
            // The extra Duplicate column heading matches the button cell added to each row in edit
            // mode.
            if (isEditMode)
            {
                builder.AddMarkupContent(68, "<th scope=\"col\"><a class=\"link-dark\">Duplicate</a></th>");
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(69, "\r\n\r\n            ");

            builder.OpenElement(70, "tbody");
            // rowIndex counts every descriptor, including rows the filter skips. For example, with
            // three descriptors and the first filtered out, the first visible row still gets index
            // 1.
            int rowIndex = 0;
            foreach (PlaylistDescriptor descriptor in playlistDescriptors)
            {
                // A per-iteration copy is made because the lambdas below capture it; capturing
                // rowIndex itself would give every handler the final count.
                int playlistDescriptorIndex = rowIndex;
                rowIndex++;

                // Rows that fail the search are skipped after the index has been advanced, so
                // later rows keep their true positions.
                if (!descriptor.ContainsSearchQuery(searchQueries, searchIsAnd))
                {
                    continue;
                }

                // The entries are looked up with every key from GetAvailablePrintableEntries, so
                // the dictionary must contain each of them or the indexer throws.
                Dictionary<string, string> entries = descriptor.GetPrintableEntries();

                builder.OpenElement(71, "tr");
                foreach (string key in PlaylistDescriptor.GetAvailablePrintableEntries())
                {
                    // Only Name, Date and Comment get inputs; any other key renders an empty cell
                    // in edit mode.
                    if (isEditMode)
                    {
                        builder.OpenElement(72, "td");
                        if (key == "Name")
                        {
                            builder.OpenElement(73, "input");
                            builder.AddAttribute(74, "type", "text");
                            builder.AddAttribute(75, "class", "form-control");
                            builder.AddAttribute(76, "value", entries[key]);
                            // onchange fires when the input's value is committed (for example on
                            // blur), not on every keystroke, so each edit is saved once.
                            builder.AddAttribute(77, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, (ChangeEventArgs e) => NameOnChange(e, playlistDescriptorIndex)));
                            builder.CloseElement();
                        }
                        if (key == "Date")
                        {
                            builder.OpenElement(78, "input");
                            builder.AddAttribute(79, "type", "text");
                            builder.AddAttribute(80, "class", "form-control");
                            builder.AddAttribute(81, "value", entries[key]);
                            builder.AddAttribute(82, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, (ChangeEventArgs e) => DateOnChange(e, playlistDescriptorIndex)));
                            builder.CloseElement();
                        }
                        if (key == "Comment")
                        {
                            builder.OpenElement(83, "input");
                            builder.AddAttribute(84, "type", "text");
                            builder.AddAttribute(85, "class", "form-control");
                            builder.AddAttribute(86, "value", entries[key]);
                            builder.AddAttribute(87, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, (ChangeEventArgs e) => CommentOnChange(e, playlistDescriptorIndex)));
                            builder.CloseElement();
                        }
                        builder.CloseElement();
                    }
                    else if (key == "Name")
                    {
                        builder.OpenElement(88, "td");
                        if (!isDialog)
                        {
                            string link = navigationManager!.GetUriWithQueryParameters("/showplaylist", new Dictionary<string, object?> { ["playlist"] = descriptor.ID });
                            builder.OpenElement(89, "a");
                            builder.AddAttribute(90, "href", link);
                            builder.AddAttribute(91, "class", "link-dark");
                            builder.AddContent(92, entries[key]);
                            builder.CloseElement();
                        }
                        else
                        {
                            builder.AddContent(93, entries[key]);
                        }
                        builder.CloseElement();
                    }
                    else
                    {
                        builder.OpenElement(94, "td");
                        builder.AddContent(95, entries[key]);
                        builder.CloseElement();
                    }
                }

                if (isDialog)
                {
                    builder.OpenElement(96, "td");
                    builder.OpenComponent<DalbedexButton>(97);
                    builder.AddAttribute(98, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, async () =>
                    {
                        // The import callback is awaited before the dialog is asked to close.
                        await importPlaylist.InvokeAsync(playlistDescriptors[playlistDescriptorIndex].ID);
                        await CloseDS.InvokeAsync();
                    }));
                    builder.AddAttribute(99, "Content", "Add");
                    builder.AddAttribute(100, "Class", "btn btn-danger");
                    builder.CloseComponent();
                    builder.CloseElement();
                }

                if (isEditMode)
                {
                    builder.OpenElement(101, "th");
                    builder.AddAttribute(102, "scope", "col");
                    builder.OpenElement(103, "td");
                    builder.AddAttribute(104, "class", "text-center");
                    builder.OpenComponent<DalbedexButton>(105);
                    // The handler passes the list position captured above, not the visible row
                    // number.
                    builder.AddAttribute(106, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => DuplicatePlaylist(playlistDescriptorIndex)));
                    builder.AddAttribute(107, "Content", "Duplicate");
                    builder.AddAttribute(108, "Class", "btn btn-danger");
                    builder.CloseComponent();
                    builder.CloseElement();
                    builder.CloseElement();
                }

                builder.CloseElement();
            }
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Storage must be initialized before the loads. Until they complete, the first render
        /// shows an empty table.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            Storage.InitializeStorage(localStore, sessionStore);
            settings = await Storage.LoadSettings();
            playlistDescriptors = await Storage.LoadPlaylistDescriptors();
        }

        /// <summary>
        /// Splits on single spaces and drops empty pieces. For example, "  rock  90s " becomes
        /// ["rock", "90s"], and a whitespace-only query gives an empty list.
        /// </summary>
        void OnSearch(string query)
        {
            searchQueries.Clear();

            string trimmed = query.Trim();

            // The list is replaced rather than refilled, so the Clear above only empties the old
            // instance.
            searchQueries = trimmed.Split(" ", StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        /// <summary>
        /// A null argument becomes false.
        /// </summary>
        void SearchIsAndToggle(bool? arg)
        {
            searchIsAnd = arg ?? default;
        }

        /// <summary>
        /// Clears the search words so a filter typed before the search box was hidden does not keep
        /// rows out of the edit view.
        /// </summary>
        void IsEditModeToggle(bool arg)
        {
            isEditMode = arg;

            searchQueries.Clear();
        }

        /// <summary>
        /// Trims the new name, stores it on the descriptor at the captured position and saves the
        /// whole descriptor list.
        /// </summary>
        async Task NameOnChange(ChangeEventArgs changeEventArgs, int playlistDescriptorIndex)
        {
            Console.WriteLine("NameChanged Playlist:" + playlistDescriptorIndex);

            string stringval = changeEventArgs.Value.ToString();

            playlistDescriptors[playlistDescriptorIndex].Name = stringval.Trim();

            await Storage.SavePlaylistDescriptors(playlistDescriptors);
        }
        /// <summary>
        /// Works like NameOnChange, but the trimmed text is stored as the free-form Date string.
        /// </summary>
        async Task DateOnChange(ChangeEventArgs changeEventArgs, int playlistDescriptorIndex)
        {
            Console.WriteLine("DateChanged Playlist:" + playlistDescriptorIndex);

            string stringval = changeEventArgs.Value.ToString();

            playlistDescriptors[playlistDescriptorIndex].Date = stringval.Trim();

            await Storage.SavePlaylistDescriptors(playlistDescriptors);
        }

        /// <summary>
        /// Works like NameOnChange, but for the Comment field.
        /// </summary>
        async Task CommentOnChange(ChangeEventArgs changeEventArgs, int playlistDescriptorIndex)
        {
            Console.WriteLine("CommentChanged Playlist:" + playlistDescriptorIndex);

            string stringval = changeEventArgs.Value.ToString();

            playlistDescriptors[playlistDescriptorIndex].Comment = stringval.Trim();

            await Storage.SavePlaylistDescriptors(playlistDescriptors);
        }

        /// <summary>
        /// Creates a descriptor named after the source with " - Copy" appended, so "Road trip"
        /// becomes "Road trip - Copy". It copies the comment, leaves Date empty and copies the
        /// playlist contents under the new ID. Nothing is added if the source playlist is not
        /// stored.
        /// </summary>
        async Task DuplicatePlaylist(int playlistDescriptorIndex)
        {
            Console.WriteLine("Duplicate Playlist:" + playlistDescriptorIndex);

            PlaylistDescriptor newPlaylistDescriptor = new();

            // A single DateTime.Now reading is used so the new ID and DateTicks hold the same tick
            // value.
            DateTime now = DateTime.Now;
            newPlaylistDescriptor.ID = now.Ticks.ToString();
            newPlaylistDescriptor.DateTicks = now.Ticks;
            newPlaylistDescriptor.Name = playlistDescriptors[playlistDescriptorIndex].Name + " - Copy";
            newPlaylistDescriptor.Date = "";
            newPlaylistDescriptor.Comment = playlistDescriptors[playlistDescriptorIndex].Comment;

            if(await Storage.PlaylistIsStored(playlistDescriptors[playlistDescriptorIndex].ID))
            {
                // The descriptor list is saved before the playlist contents are written.
                playlistDescriptors.Add(newPlaylistDescriptor);

                await Storage.SavePlaylistDescriptors(playlistDescriptors);

                // The source index is still valid here because the new descriptor was appended at
                // the end. DeepCopy keeps the new playlist from sharing objects with the loaded
                // source.
                Playlist newPlaylist = (await Storage.LoadPlaylist(playlistDescriptors[playlistDescriptorIndex].ID)).DeepCopy();

                await Storage.SavePlaylist(newPlaylistDescriptor.ID, newPlaylist);
            }
        }
    }
}
