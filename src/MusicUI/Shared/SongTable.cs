/*
 * Renders a searchable, sortable song table whose visible columns can be chosen, with optional row
 * checkboxes, built by hand in BuildRenderTree instead of Razor markup. On initialization it hands
 * the injected local and session stores to Storage, loads the settings and the song descriptors,
 * sorts the list and saves it back. The isIndex parameter picks which group of settings (header
 * list, sort entry, sort direction) every read and write uses, so one component serves two pages
 * with separate saved layouts. The search box, the all-words switch, the page-size dropdown and
 * the checkboxes change private fields that the next render reads. Checked song IDs are reported
 * to the parent through OnCheckedSongsChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MusicUI.DalbedexComponents;
using MusicUI.Model;
using Radzen.Blazor;

namespace MusicUI.Shared
{
    /// <summary>
    /// Has no markup file, so the integer passed to each builder call is the sequence number Blazor
    /// uses to diff renders and must stay fixed for that source position.
    /// </summary>
    public class SongTable : ComponentBase
    {
        [Inject] private Radzen.DialogService DialogService { get; set; }
        [Inject] private Blazored.SessionStorage.ISessionStorageService sessionStore { get; set; }
        [Inject] private Blazored.LocalStorage.ILocalStorageService localStore { get; set; }
        [Inject] private NavigationManager navigationManager { get; set; }
        [Inject] private IJSRuntime JSRuntime { get; set; }

        /// <summary>
        /// Always receives the same checkedSongs list instance, which this component keeps clearing
        /// and changing after the call.
        /// </summary>
        [Parameter] public EventCallback<List<string>> OnCheckedSongsChanged { get; set; }
        /// <summary>
        /// True selects the Index* settings, false the ShowPlaylist* settings, in rendering,
        /// sorting and column saving alike.
        /// </summary>
        [Parameter] public bool isIndex { get; set; }
        /// <summary>
        /// When true, a checkbox cell is added before the first column in the header and in every
        /// shown row.
        /// </summary>
        [Parameter] public bool enableCheckboxes { get; set; }

        /// <summary>
        /// Lays out a top row (search box with all-words switch, an empty spacer column, then the
        /// column picker and page-size picker), followed by the table. The header and body walk the
        /// same header list, so their cells line up.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container-fluid");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "row");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "col-sm-6 col-md-5 col-xl-4");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "d-flex align-items-center mb-1 mb-sm-2");
            builder.AddAttribute(8, "style", "width:100%");
            builder.AddMarkupContent(9, "<label class=\"me-2\" for=\"search\">Search</label>");
            builder.OpenComponent<RadzenTextBox>(10);
            builder.AddAttribute(11, "Placeholder", "Search...");
            // Fires on each keystroke, so the filter and the checked set are reset while the user
            // types.
            builder.AddAttribute(12, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, (ChangeEventArgs args) => OnSearch(args.Value.ToString())));
            builder.AddAttribute(13, "Style", "width:100%");
            builder.AddAttribute(14, "id", "search");
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "d-flex align-items-center pt-1");
            builder.OpenComponent<DalbedexSwitch>(17);
            builder.AddAttribute(18, "Change", EventCallback.Factory.Create<bool>(this, SearchIsAndToggle));
            builder.AddAttribute(19, "LabelBefore", true);
            builder.AddAttribute(20, "Content", "Must contain all words");
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(21, "<div class=\"col-sm-1 col-md-2 col-lg-3 col-xl-5 pt-2\"></div>");

            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "col-sm-5 col-md-5 col-lg-4 col-xl-3 float-end");
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "d-flex align-items-center mb-2");
            builder.AddAttribute(26, "style");
            builder.AddMarkupContent(27, "<label class=\"me-2\" for=\"columns\">Columns</label>");
            // Multi-select column picker with two-way binding to DropdownColumnValues; its Change
            // handler turns the selection into saved settings.
            builder.OpenComponent<RadzenDropDown<IEnumerable<string>>>(28);
            builder.AddAttribute(29, "AllowClear", true);
            builder.AddAttribute(29, "Multiple", true);
            builder.AddAttribute(30, "Placeholder", "Select...");
            builder.AddAttribute(31, "Data", DropdownColumnData);
            builder.AddAttribute(32, "Change", EventCallback.Factory.Create<object>(this, DropdownColumnsChange));
            builder.AddAttribute(33, "class", "w-100");
            builder.AddAttribute(34, "id", "columns");
            builder.AddAttribute(35, "Value", DropdownColumnValues);
            builder.AddAttribute(36, "ValueChanged", EventCallback.Factory.Create<IEnumerable<string>>(this, value => DropdownColumnValues = value));
            builder.AddAttribute(37, "ValueExpression", (Expression<Func<IEnumerable<string>>>)(() => DropdownColumnValues));
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "class", "d-flex align-items-center float-end pager-dropdown");
            builder.AddMarkupContent(40, "<label class=\"me-2\" for=\"show\">Show</label>");
            builder.OpenComponent<RadzenDropDown<string>>(41);
            builder.AddAttribute(42, "class", "w-100");
            builder.AddAttribute(43, "Data", DropdownShowData);
            // The lambda passes args along, but DropdownShowChange reads the bound
            // DropdownShowValue, not args.
            builder.AddAttribute(44, "Change", EventCallback.Factory.Create<object>(this, (object args) => DropdownShowChange(args)));
            builder.AddAttribute(45, "id", "show");
            builder.AddAttribute(46, "Value", DropdownShowValue);
            builder.AddAttribute(47, "ValueChanged", EventCallback.Factory.Create<string>(this, value => DropdownShowValue = value));
            builder.AddAttribute(48, "ValueExpression", (Expression<Func<string>>)(() => DropdownShowValue));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(49, "div");
            builder.AddAttribute(50, "class", "container-fluid mt-2");
            builder.AddAttribute(51, "style", "white-space:pre");
            builder.OpenElement(52, "div");
            builder.AddAttribute(53, "class", "container-fluid m-0 p-0");
            builder.AddAttribute(54, "style", "overflow-x: auto;");
            builder.OpenElement(55, "table");
            builder.AddAttribute(56, "class", "table table-hover");

            builder.OpenElement(57, "thead");
            builder.OpenElement(58, "tr");
            if (enableCheckboxes)
            {
                builder.OpenElement(59, "td");
                builder.OpenElement(60, "input");
                builder.AddAttribute(61, "class", "form-check-input");
                builder.AddAttribute(62, "type", "checkbox");
                builder.AddAttribute(63, "value", "");
                builder.AddAttribute(64, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, (ChangeEventArgs e) => SongAllCheckboxChange(e)));
                // Compares counts only: with 3 songs matching the search and 3 IDs checked the box
                // shows checked; with nothing checked it stays unchecked even when no song
                // matches.
                builder.AddAttribute(65, "checked", checkedSongs.Count > 0 && checkedSongs.Count == songDescriptors.Count(songDescriptor => songDescriptor.ContainsSearchQuery(searchQueries, searchIsAnd)));
                builder.CloseElement();
                builder.CloseElement();
            }
            // Column headings come from the saved header list for the current page type, not from
            // the dropdown's pending value.
            foreach (string item in isIndex ? settings.IndexSongsTableHeader : settings.ShowPlaylistSongsTableHeader)
            {
                builder.OpenElement(66, "th");
                builder.AddAttribute(67, "scope", "col");
                // Only entries SongDescriptor reports as sortable get a clickable link; the rest
                // are plain anchors with no handler.
                if (SongDescriptor.GetAvailableSortableEntries().Contains(item))
                {
                    builder.OpenElement(68, "a");
                    builder.AddAttribute(69, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SortByClick(item)));
                    builder.AddAttribute(70, "class", "link-dark");
                    builder.AddAttribute(71, "style", "cursor:pointer");
                    builder.AddContent(72, item);
                    builder.CloseElement();

                    // An arrow marks the current sort column: arrow-top for descending,
                    // arrow-bottom for ascending.
                    if (item == (isIndex ? settings.IndexSortingIndex : settings.ShowPlaylistSortingIndex))
                    {
                        if (isIndex ? settings.IndexSortingDescending : settings.ShowPlaylistSortingDescending)
                        {
                            builder.AddContent(73, " ");
                            builder.AddMarkupContent(74, "<i class=\"oi oi-arrow-top\"></i>");
                        }
                        else
                        {
                            builder.AddContent(75, " ");
                            builder.AddMarkupContent(76, "<i class=\"oi oi-arrow-bottom\"></i>");
                        }
                    }
                }
                else
                {
                    builder.OpenElement(77, "a");
                    builder.AddAttribute(78, "class", "link-dark");
                    builder.AddContent(79, item);
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(80, "tbody");
            // Counts matching rows rendered so far, for the page-size limit.
            int shownCount = 0;
            foreach (SongDescriptor songDescriptor in songDescriptors)
            {
                // Because of short-circuiting, shownCount only grows for matching songs and only
                // when a limit is set. With showValue 20, matches 0 to 19 pass the post-increment
                // test and all later ones fail, so this shows the first N matches in sorted order
                // with no page offset.
                if (songDescriptor.ContainsSearchQuery(searchQueries, searchIsAnd) && (showValue == -1 || shownCount++ < showValue))
                {
                    // Every header name must be a key of this dictionary, since each cell below
                    // indexes it directly.
                    Dictionary<string, string> entries = songDescriptor.GetPrintableEntries();
                    builder.OpenElement(81, "tr");
                    if (enableCheckboxes)
                    {
                        builder.OpenElement(82, "td");
                        builder.OpenElement(83, "input");
                        builder.AddAttribute(84, "class", "form-check-input");
                        builder.AddAttribute(85, "type", "checkbox");
                        builder.AddAttribute(86, "value", "");
                        builder.AddAttribute(87, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, (ChangeEventArgs e) => SongCheckboxChange(songDescriptor.ID, e)));
                        builder.AddAttribute(88, "checked", checkedSongs.Contains(songDescriptor.ID));
                        builder.CloseElement();
                        builder.CloseElement();
                    }

                    foreach (string value in isIndex ? settings.IndexSongsTableHeader : settings.ShowPlaylistSongsTableHeader)
                    {
                        // The Title cell links to /showsong with the song's ID as the "song" query
                        // parameter.
                        if (value == "Title")
                        {
                            builder.OpenElement(89, "td");
                            builder.OpenElement(90, "a");
                            builder.AddAttribute(91, "href", navigationManager.GetUriWithQueryParameters("/showsong", new Dictionary<string, object>
                            {
                                { "song", songDescriptor.ID },
                            }));
                            builder.AddAttribute(92, "class", "link-dark");
                            builder.AddContent(93, entries[value]);
                            builder.CloseElement();
                            builder.CloseElement();
                        }
                        else
                        {
                            builder.OpenElement(94, "td");
                            builder.AddContent(95, entries[value]);
                            builder.CloseElement();
                        }
                    }
                    builder.CloseElement();
                }
            }
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Public so a parent holding a reference can reload settings and songs from storage, then
        /// force a re-render because this call is not an event callback.
        /// </summary>
        public async Task Refesh()
        {
            await Initialize();
            StateHasChanged();
        }

        /// <summary>
        /// Storage gets the injected stores first, since Initialize loads through Storage straight
        /// after.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            Storage.InitializeStorage(localStore, sessionStore);
            await Initialize();
        }

        /// <summary>
        /// Settings are loaded before the songs because the column values and the sort order both
        /// come from them; sorting also writes the sorted list back to storage.
        /// </summary>
        private async Task Initialize()
        {
            settings = await Storage.LoadSettings();

            DropdownColumnValues = isIndex ? settings.IndexSongsTableHeader : settings.ShowPlaylistSongsTableHeader;
            DropdownColumnData = SongDescriptor.GetAvailablePrintableEntries();
            songDescriptors = await Storage.LoadSongDescriptors();
            await SortSongDescriptors();
        }

        /// <summary>
        /// Every click flips the direction, even when moving to another column: sorted by one
        /// column descending, clicking a second column sorts it ascending. Settings are saved
        /// before re-sorting so the saved direction matches the displayed one.
        /// </summary>
        private async Task SortByClick(string name)
        {
            if (isIndex)
            {
                settings.IndexSortingIndex = name;
                settings.IndexSortingDescending = !settings.IndexSortingDescending;
            }
            else
            {
                settings.ShowPlaylistSortingIndex = name;
                settings.ShowPlaylistSortingDescending = !settings.ShowPlaylistSortingDescending;
            }
            await Storage.SaveSettings(settings);
            await SortSongDescriptors();
        }

        private async Task SortSongDescriptors()
        {
            // The comparison reads the sort entry and direction of the active page type;
            // CompareOnEntry decides how entries compare.
            songDescriptors.Sort((x, y) => isIndex ? SongDescriptor.CompareOnEntry(settings.IndexSortingIndex, settings.IndexSortingDescending, x, y) : SongDescriptor.CompareOnEntry(settings.ShowPlaylistSortingIndex, settings.ShowPlaylistSortingDescending, x, y));
            // Saves the descriptors in their new order.
            await Storage.SaveSongDescriptors(songDescriptors);
        }

        /// <summary>
        /// Turns the selected label into a row limit, where -1 means no limit; any label not listed
        /// falls to the default branch and also shows every row.
        /// </summary>
        private void DropdownShowChange(object args)
        {
            Console.WriteLine(DropdownShowValue);
            switch (DropdownShowValue)
            {
                case "10 per page":
                    showValue = 10;
                    break;
                case "20 per page":
                    showValue = 20;
                    break;
                case "50 per page":
                    showValue = 50;
                    break;
                case "100 per page":
                    showValue = 100;
                    break;
                case "All per page":
                default:
                    showValue = -1;
                    break;
            }
        }

        /// <summary>
        /// Saves the picked columns, falling back to the minimum set when nothing is selected.
        /// </summary>
        private async Task DropdownColumnsChange(object args)
        {
            if (DropdownColumnValues == null || DropdownColumnValues.Count() == 0)
            {
                // Also replaces the dropdown's bound value, so the next render shows the fallback
                // columns as selected.
                DropdownColumnValues = SongDescriptor.GetMinimumPrintableEntries();
            }
            // Rebuilds the list in the order of GetAvailablePrintableEntries, so column order
            // follows that list and not the order of picking: if A precedes B there and the user
            // picks B then A, the saved header is A, B.
            var newValues = new List<string>();
            foreach (var item in SongDescriptor.GetAvailablePrintableEntries())
            {
                if (DropdownColumnValues.ToList().Contains(item))
                {
                    newValues.Add(item);
                }
            }
            if (isIndex)
            {
                settings.IndexSongsTableHeader = newValues;
            }
            else
            {
                settings.ShowPlaylistSongsTableHeader = newValues;
            }

            // The next render reads the header list from settings, so the table picks up the new
            // columns.
            await Storage.SaveSettings(settings);
        }

        /// <summary>
        /// Checked songs are cleared and the parent told before the new filter applies, so a
        /// checked set never spans two different searches.
        /// </summary>
        private async Task OnSearch(string query)
        {
            searchQueries.Clear();
            checkedSongs.Clear();
            await OnCheckedSongsChanged.InvokeAsync(checkedSongs);

            var trimmedQuery = query.Trim();
            // Splitting on spaces with empty entries dropped turns "  rock  blue " into ["rock",
            // "blue"]; blank input gives an empty list.
            searchQueries = trimmedQuery.Split(" ", StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        /// <summary>
        /// Unlike OnSearch, this leaves checkedSongs as it is.
        /// </summary>
        private void SearchIsAndToggle(bool arg)
        {
            searchIsAnd = arg;
        }

        /// <summary>
        /// Select-all checks every song matching the current search, including rows hidden by the
        /// page-size limit; unchecking it clears the whole set.
        /// </summary>
        private async Task SongAllCheckboxChange(ChangeEventArgs changeEventArgs)
        {
            if ((bool)changeEventArgs.Value)
            {
                checkedSongs.Clear();
                foreach (var songDescriptor in songDescriptors)
                {
                    if (songDescriptor.ContainsSearchQuery(searchQueries, searchIsAnd))
                    {
                        checkedSongs.Add(songDescriptor.ID);
                    }
                }
            }
            else
            {
                checkedSongs.Clear();
            }
            await OnCheckedSongsChanged.InvokeAsync(checkedSongs);
        }

        /// <summary>
        /// Adds or removes a single ID, then reports the whole set to the parent.
        /// </summary>
        private async Task SongCheckboxChange(string songID, ChangeEventArgs changeEventArgs)
        {
            if ((bool)changeEventArgs.Value)
            {
                checkedSongs.Add(songID);
            }
            else
            {
                checkedSongs.Remove(songID);
            }
            await OnCheckedSongsChanged.InvokeAsync(checkedSongs);
        }

        //DATA
        private List<SongDescriptor> songDescriptors = new List<SongDescriptor>();
        /// <summary>
        /// Words of the current search, passed to ContainsSearchQuery together with searchIsAnd.
        /// </summary>
        private List<string> searchQueries = new List<string>();
        /// <summary>
        /// A default instance until Initialize replaces it with the loaded settings.
        /// </summary>
        private AppSettings settings = new AppSettings();
        /// <summary>
        /// IDs of checked songs; this same instance is what the parent receives.
        /// </summary>
        private List<string> checkedSongs = new List<string>();

        /// <summary>
        /// Starts at 20 to match the initial label in DropdownShowValue; the two must be changed
        /// together.
        /// </summary>
        private int showValue = 20;
        private string DropdownShowValue = "20 per page";
        /// <summary>
        /// These labels must match the switch cases in DropdownShowChange exactly, or a choice
        /// falls to "show all".
        /// </summary>
        private IEnumerable<string> DropdownShowData = new List<string> { "10 per page", "20 per page", "50 per page", "100 per page", "All per page" };
        private IEnumerable<string> DropdownColumnData = new List<string>();
        private IEnumerable<string> DropdownColumnValues = new List<string>();
        private bool columnCheckboxShow;
        /// <summary>
        /// Starts false, matching the switch's initial state, and is updated only through
        /// SearchIsAndToggle.
        /// </summary>
        private bool searchIsAnd;
    }
}
