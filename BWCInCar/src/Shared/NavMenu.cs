/*
 * Renders a MudBlazor navigation menu with three links: Home, Counter and Fetch data. Each link
 * gets an href, a match rule, an inline SVG icon and a text label. The nested builder lambdas form
 * the render tree: the menu's ChildContent holds the links, and each link's ChildContent emits its
 * label.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;

namespace BWC.In.Car.Shared
{
    public class NavMenu : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<global::MudBlazor.MudNavMenu>(0);
            __builder.AddAttribute(1, "ChildContent", (RenderFragment)((__builder2) =>
            {
                __builder2.OpenComponent<global::MudBlazor.MudNavLink>(2);
                // An empty Href resolves to the app's base URI.
                __builder2.AddComponentParameter(3, "Href", "");
                // All marks the link active only when the whole current URL equals the base URI.
                // This keeps Home from being highlighted on every page.
                __builder2.AddComponentParameter(4, "Match", NavLinkMatch.All);
                // Icon takes raw SVG path markup, which MudBlazor places inside its icon element.
                __builder2.AddComponentParameter(5, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M10 20v-6h4v6h5v-8h3L12 3 2 12h3v8z\"/>");
                // ChildContent is a RenderFragment whose builder emits the visible label.
                __builder2.AddAttribute(6, "ChildContent", (RenderFragment)((__builder3) =>
                {
                    __builder3.AddContent(7, "Home");
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(8, "\r\n    ");
                __builder2.OpenComponent<global::MudBlazor.MudNavLink>(9);
                // A relative Href resolves against the base URI, so this becomes base URI plus
                // counter.
                __builder2.AddComponentParameter(10, "Href", "counter");
                // Prefix keeps the link active for any URL starting with the href, for example
                // counter/5 as well as counter.
                __builder2.AddComponentParameter(11, "Match", NavLinkMatch.Prefix);
                __builder2.AddComponentParameter(12, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 13h-6v6h-2v-6H5v-2h6V5h2v6h6v2z\"/>");
                __builder2.AddAttribute(13, "ChildContent", (RenderFragment)((__builder3) =>
                {
                    __builder3.AddContent(14, "Counter");
                }
                ));
                __builder2.CloseComponent();
                // This is only whitespace between links and adds no elements.
                __builder2.AddMarkupContent(15, "\r\n    ");
                __builder2.OpenComponent<global::MudBlazor.MudNavLink>(16);
                __builder2.AddComponentParameter(17, "Href", "fetchdata");
                // As with Counter, deeper paths under fetchdata also keep this link active.
                __builder2.AddComponentParameter(18, "Match", NavLinkMatch.Prefix);
                __builder2.AddComponentParameter(19, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 13h2v-2H3v2zm0 4h2v-2H3v2zm0-8h2V7H3v2zm4 4h14v-2H7v2zm0 4h14v-2H7v2zM7 7v2h14V7H7z\"/>");
                __builder2.AddAttribute(20, "ChildContent", (RenderFragment)((__builder3) =>
                {
                    __builder3.AddContent(21, "Fetch data");
                }
                ));
                __builder2.CloseComponent();
            }
            ));
            __builder.CloseComponent();
        }
    }
}
