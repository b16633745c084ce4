/*
 * Page component with a route value and query-bound Filter, Page and repeated "star" values.
 * OnClick builds fixed query values and navigates to /editsong with them appended.
 */
using Microsoft.AspNetCore.Components;

namespace MusicUI.Pages;

public partial class Test
{
    [Inject]
    private NavigationManager navigationManager { get; set; }

    [Parameter]
    public string URLSongID { get; set; }

    [Parameter]
    [SupplyParameterFromQuery]
    public string Filter { get; set; }

    [Parameter]
    [SupplyParameterFromQuery]
    public int? Page { get; set; }   

    [Parameter]
    [SupplyParameterFromQuery(Name = "star")]
    public string[] Stars { get; set; }

    protected override async Task OnInitializedAsync()
    {
        // Replaces a missing route value with an empty string.
        URLSongID = URLSongID ?? "";
    }
    private async Task OnClick()
    {
        var otherParameters = new Dictionary<string, object?>
        {
            { "name", "hello" },
            { "age", 25 },
            { "eye color", "green" }
        };

        string? source = "/editsong/";
        navigationManager.NavigateTo(navigationManager.GetUriWithQueryParameters(source , otherParameters));
    }
}
