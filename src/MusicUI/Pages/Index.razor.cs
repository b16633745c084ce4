using Microsoft.AspNetCore.Components;

namespace MusicUI.Pages;

public partial class Index
{
    [Inject]
    private NavigationManager navigationManager { get; set; } = default!;
}
