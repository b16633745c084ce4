/*
 * Code-behind for a clickable button component. Parameters from the parent set its class, style,
 * text, enabled state and visibility. OnClick passes each mouse click to the parent's Click
 * callback and drops any click that arrives while an earlier callback is still being awaited.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace MusicUI.DalbedexComponents {
    public partial class DalbedexButton {
        [Parameter]
        public string Class { get; set; } = "";
        [Parameter]
        public string Style { get; set; } = "";
        [Parameter]
        public bool Disabled { get; set; } = false;
        [Parameter]
        public string Content { get; set; } = "";
        [Parameter]
        public bool Visible { get; set; } = true;
        [Parameter]
        public EventCallback<MouseEventArgs> Click { get; set; }

        private bool clicking;
        public async Task OnClick(MouseEventArgs args) {
            if (clicking) { return; }
            try {
                clicking = true;
                await Click.InvokeAsync(args);
            } finally {
                clicking = false;
            }
        }

        private string GetClass() {
            return Class;
        }


    }
}
