/*
 * Lays out every routed page. The constructor builds a light MudBlazor theme once per instance.
 * Each render then emits the theme, dialog, snackbar and popover providers as siblings ahead of a
 * MudLayout that holds the page Body. Because the providers sit at layout level, components
 * rendered inside Body can open dialogs, snackbars and popovers.
 */
using Blazored.LocalStorage;
using BWC.In.Car.Common;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.Extensions.Logging;
using MudBlazor;

namespace BWC.In.Car.Shared
{
    public class MainLayout : LayoutComponentBase
    {
        /// <summary>
        /// Passed to MudThemeProvider on every render, and assigned only in the constructor.
        /// </summary>
        private MudTheme? _lightTheme;
        /// <summary>
        /// Starts true in the constructor and is inverted by DrawerToggle.
        /// </summary>
        private bool _drawerOpen;

        /// <summary>
        /// Injected properties are set after construction, so the constructor cannot read them.
        /// </summary>
        [Inject]
        private AppSetting _appSetting { get; set; }

        [Inject]
        private NavigationManager NavigationManager { get; set; }

        [Inject]
        private ILocalStorageService localStorage { get; set; }

        public MainLayout()
        {
            // Only the listed light palette colours are overridden, and other palette entries keep
            // MudBlazor defaults. FontFamily is a fallback stack, so the browser uses the first
            // family it has.
            _lightTheme = new MudTheme()
            {
                PaletteLight = new PaletteLight()
                {
                    Surface = "#F5F5F5",
                    Primary = "#009ddc",
                    Error = "#ec6958",
                    Tertiary = "#ffcc33",
                    ActionDefault = "#009ddc",
                    LinesDefault = "#0000004f",
                    DrawerBackground = "#F5F5F5",
                    AppbarBackground = "#F5F5F5"
                },
                Typography = new Typography()
                {
                    Default = new Default() { FontFamily = new[] { "Open Sans", "-apple-system,BlinkMacSystemFont", "Segoe UI", "Roboto", "Helvetica Neue", "Arial,sans-serif", "Apple Color Emoji", "Segoe UI Emoji", "Segoe UI Symbol" } }
                }
            };

            _drawerOpen = true;
        }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // The theme provider receives this instance's theme and renders no page content
            // itself.
            __builder.OpenComponent<global::MudBlazor.MudThemeProvider>(0);
            __builder.AddComponentParameter(1, "Theme", _lightTheme);
            __builder.CloseComponent();
            __builder.AddMarkupContent(2, "\r\n");
            __builder.OpenComponent<global::MudBlazor.MudDialogProvider>(3);
            __builder.CloseComponent();
            __builder.AddMarkupContent(4, "\r\n");
            __builder.OpenComponent<global::MudBlazor.MudSnackbarProvider>(5);
            __builder.CloseComponent();
            // Sequence number 10 is used here only to stay distinct from the other literals in
            // this method.
            __builder.OpenComponent<global::MudBlazor.MudPopoverProvider>(10);
            __builder.CloseComponent();
            __builder.AddMarkupContent(6, "\r\n\r\n");
            __builder.OpenComponent<global::MudBlazor.MudLayout>(7);
            __builder.AddAttribute(8, "ChildContent", (RenderFragment)((__builder2) =>
            {
                // Body is the page content that RouteView hands to the layout.
                __builder2.AddContent(9, Body);
            }
            ));
            __builder.CloseComponent();
        }

        /// <summary>
        /// Each call flips the flag, so the first call after construction turns true into false.
        /// </summary>
        private void DrawerToggle()
        {
            _drawerOpen = !_drawerOpen;
        }
    }
}
