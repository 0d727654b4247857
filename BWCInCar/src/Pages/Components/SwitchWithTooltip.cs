/*
 * Renders a grid item that holds a MudSwitch and, beside it, a MudTooltip wrapped around an icon
 * button, with the tree built in code through RenderTreeBuilder. The switch displays the Value
 * parameter and forwards changes to ValueChanged. The parent therefore owns the state through
 * two-way binding, and this component keeps no copy of its own.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace BWC.In.Car.Pages.Components
{
    public class SwitchWithTooltip : ComponentBase
    {
        [Parameter] public bool Value { get; set; }
        [Parameter] public EventCallback<bool> ValueChanged { get; set; }
        [Parameter] public string Class { get; set; } = string.Empty;
        [Parameter] public string LabelText { get; set; } = string.Empty;
        [Parameter] public string TooltipText { get; set; } = string.Empty;

        [Parameter] public int Xs { get; set; }
        [Parameter] public string SwitchStyle { get; set; } = "padding-left: 5px; width: auto; margin: 0;";
        [Parameter] public string TooltipStyle { get; set; } = "margin-left: 8px; text-wrap: auto; min-width: 10px; max-width: 500px;";
        [Parameter] public string IconStyle { get; set; } = "";
        [Parameter] public LabelPosition LabelPosition { get; set; }

        /// <summary>
        /// Sequence numbers 0 to 20 identify each source position for Blazor's diffing, so they
        /// must stay fixed constants rather than computed values.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudItem>(0);
            builder.AddComponentParameter(1, "xs", Xs);
            builder.AddComponentParameter(2, "Style", "display: flex; flex-direction: row; align-items: center; padding-bottom: 0; padding-top: 0;");
            // ChildContent is passed as a RenderFragment lambda, so the switch and tooltip are
            // built when MudItem renders its content.
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(itemBuilder =>
            {
                itemBuilder.OpenComponent<MudSwitch<bool>>(4);
                itemBuilder.AddComponentParameter(5, "Value", Value);
                itemBuilder.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<bool>(this, ValueChanged));
                // Info colour when on and default when off. The colour follows the Value
                // parameter, so it changes only once the parent passes the new value back in.
                itemBuilder.AddComponentParameter(7, "Color", Value ? Color.Info : Color.Default);
                itemBuilder.AddComponentParameter(8, "Label", LabelText);
                itemBuilder.AddComponentParameter(9, "LabelPosition", LabelPosition);
                itemBuilder.AddComponentParameter(10, "Class", Class);
                itemBuilder.AddComponentParameter(11, "Style", SwitchStyle);
                itemBuilder.CloseComponent();
                // Adds literal whitespace markup between the switch and the tooltip.
                itemBuilder.AddMarkupContent(12, "\r\n    ");
                itemBuilder.OpenComponent<MudTooltip>(13);
                itemBuilder.AddComponentParameter(14, "Text", TooltipText);
                itemBuilder.AddComponentParameter(15, "Style", TooltipStyle);
                itemBuilder.AddAttribute(16, "ChildContent", (RenderFragment)(tooltipBuilder =>
                {
                    tooltipBuilder.OpenComponent<MudIconButton>(17);
                    // Icon takes raw SVG path markup, passed through as a string.
                    tooltipBuilder.AddComponentParameter(18, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm1 15h-2v-6h2v6zm0-8h-2V7h2v2z\"/>");
                    tooltipBuilder.AddComponentParameter(19, "Color", Color.Info);
                    tooltipBuilder.AddComponentParameter(20, "Style", IconStyle);
                    tooltipBuilder.CloseComponent();
                }));
                itemBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
