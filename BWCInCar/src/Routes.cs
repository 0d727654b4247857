/*
 * Routes every URL through the Blazor Router, which looks for routable components in the assembly
 * that contains Routes. For a matched URL, the Found fragment renders the page through RouteView
 * inside MainLayout. It then moves focus to the first h1 after each navigation.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.Reflection;

namespace BWC.In.Car
{
    public class Routes : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // The integer arguments are sequence numbers that the renderer uses to match frames
            // between renders, so keep each one unique within its method when editing.
            __builder.OpenComponent<global::Microsoft.AspNetCore.Components.Routing.Router>(0);
            // Only this assembly is scanned, so pages declared in another assembly are not routed
            // from here.
            __builder.AddComponentParameter(1, "AppAssembly", typeof(global::BWC.In.Car.Routes).Assembly);
            __builder.AddAttribute(2, "Found", (RenderFragment<global::Microsoft.AspNetCore.Components.RouteData>)((global::Microsoft.AspNetCore.Components.RouteData routeData) => (__builder2) =>
            {
                __builder2.OpenComponent<global::Microsoft.AspNetCore.Components.RouteView>(3);
                __builder2.AddComponentParameter(4, "RouteData", routeData);
                // Pages that declare no layout of their own are wrapped in MainLayout.
                __builder2.AddComponentParameter(5, "DefaultLayout", typeof(global::BWC.In.Car.Shared.MainLayout));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(6, "\r\n        ");
                __builder2.OpenComponent<global::Microsoft.AspNetCore.Components.Routing.FocusOnNavigate>(7);
                __builder2.AddComponentParameter(8, "RouteData", routeData);
                // This is a CSS selector, and focus goes to the first matching element, if there
                // is one.
                __builder2.AddComponentParameter(9, "Selector", "h1");
                __builder2.CloseComponent();
            }
            ));
            __builder.CloseComponent();
        }
    }
}
