/*
 * Code-behind for a toggle switch component. OnChange turns the input's change event into a bool
 * and raises Change with it, skipping events that arrive while an earlier callback is still
 * running.
 */
using Microsoft.AspNetCore.Components;

namespace MusicUI.DalbedexComponents {
    public partial class DalbedexSwitch {
        [Parameter]
        public string Class { get; set; } = "";
        [Parameter]
        public string Style { get; set; } = "";
        [Parameter]
        public string Content { get; set; } = "";
        [Parameter]
        public bool LabelBefore { get; set; } = true;
        [Parameter]
        public bool Disabled { get; set; } = false;
        [Parameter]
        public bool Visible { get; set; } = true;
        [Parameter]
        public EventCallback<bool> Change { get; set; }

        private string ID = DalbedexUtils.GetUniqueID();

        private bool clicking;
        public async Task OnChange(ChangeEventArgs args) {
            if (clicking) { return; }
            try {
                clicking = true;
                // The event value is unboxed with a direct cast rather than parsed from text.
                await Change.InvokeAsync((bool)(args.Value ?? "false"));
            } finally {
                clicking = false;
            }
        }

        /// <summary>
        /// The form-check-input class always comes first and the caller's classes follow, so Class
        /// "big" gives "form-check-input big".
        /// </summary>
        private string GetClass() {
            return "form-check-input " + Class;
        }



    }
}
