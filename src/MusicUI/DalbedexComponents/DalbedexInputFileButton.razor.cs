/*
 * Code-behind for a file-picker button component. Parameters set its look, the accepted file
 * types, and whether it is enabled and visible. OnNewFile passes the picked-file event to the
 * parent's NewFile callback and ignores events that arrive while an earlier callback is still
 * running. Each instance draws an ID string once, when its field initializers run.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;

namespace MusicUI.DalbedexComponents {
    public partial class DalbedexInputFileButton {
        [Parameter]
        public string Class { get; set; } = "";

        [Parameter]
        public string Style { get; set; } = "";

        [Parameter]
        public bool Disabled { get; set; } = false;

        [Parameter]
        public string Content { get; set; } = "";

        [Parameter]
        public string Accept { get; set; } = "";

        [Parameter]
        public bool Visible { get; set; } = true;

        [Parameter]
        public EventCallback<InputFileChangeEventArgs> NewFile { get; set; }

        private string ID = DalbedexUtils.GetUniqueID();

        private bool clicking;
        public async Task OnNewFile(InputFileChangeEventArgs args) {
            if (clicking) { return; }
            try {
                // The flag is set inside try so the finally block always clears it, even if the
                // callback throws.
                clicking = true;
                await NewFile.InvokeAsync(args);
            } finally {
                clicking = false;
            }
        }

        private string GetClass() {
            return Class;
        }

        /// <summary>
        /// A cursor rule goes before the caller's style. For example, Disabled true with Style
        /// "color:red" gives "cursor:default; color:red".
        /// </summary>
        private string GetStyle() {
            return "cursor:" + (Disabled ? "default; " : "pointer; ") + Style;
        }



    }
}
