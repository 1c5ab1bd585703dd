// Stand-in for the Infragistics WinForms base assemblies (Infragistics, Infragistics.Shared, Infragistics.Win):
// appearances, enums and the UI-element / draw-filter types, built on System.Windows.Forms.
using System;
using System.Drawing;

namespace Infragistics { internal static class NamespaceMarker { } }
namespace Infragistics.Shared { internal static class NamespaceMarker { } }
namespace Infragistics.Win.UltraWinTabs { public enum TabOrientation { Default, TopRight } }

namespace Infragistics.Win
{
    /// <summary>
    /// Holds appearances, enums with a few of the library's members, and the element and
    /// draw-filter types, as plain data.
    /// </summary>
    public enum DefaultableBoolean { Default, True, False }
    public enum ButtonDisplayStyle { Always }
    public enum GradientAlignment { Default, Element }
    public enum GradientStyle { Default, Vertical, Horizontal }
    public enum HAlign { Default, Center }
    public enum VAlign { Default, Middle }
    public enum HeaderStyle { Default, WindowsXPCommand }
    public enum TextPlacement { BelowImage }
    public enum TextRenderingMode { Default, AntiAliased }
    public enum TextTrimming { Default, EllipsisCharacter }
    public enum UIElementBorderStyle { Default, Solid, Dotted }
    public enum UIElementButtonStyle { Default, Flat, BorderlessOS }
    [Flags] public enum DrawPhase { None = 0, BeforeDrawElement = 1 }

    public static class Office2003Colors
    {
        /// <summary>
        /// Always the system ControlLight color, while the library's value follows the Office 2003
        /// color scheme.
        /// </summary>
        public static Color MainMenuBarGradientLight => SystemColors.ControlLight;
    }

    public class Appearance
    {
        public Color BackColor { get; set; }
        public Color BackColor2 { get; set; }
        public Color BorderColor { get; set; }
        public Color ForeColor { get; set; }
        public GradientStyle BackGradientStyle { get; set; }
        public GradientAlignment BackGradientAlignment { get; set; }
        public HAlign ImageHAlign { get; set; }
        public VAlign ImageVAlign { get; set; }
        public TextTrimming TextTrimming { get; set; }
        public string TextHAlignAsString { get; set; }
        public object Image { get; set; }
    }

    /// <summary>An area of a control; the grid hands out the ones the code tests by type.</summary>
    public class UIElement
    {
        protected object[] contexts = new object[0];
        public Rectangle Rect { get; set; }
        public Rectangle RectInsideBorders { get; set; }
        public System.Windows.Forms.Control Control { get; set; }
        public object GetContext(Type type)
        {
            foreach (object c in contexts)
                if (c != null && type.IsInstanceOfType(c)) return c;
            return null;
        }
    }

    public class UIElementEventArgs : EventArgs
    {
        public UIElementEventArgs(UIElement element) { Element = element; }
        public UIElement Element { get; }
    }
    public delegate void UIElementEventHandler(object sender, UIElementEventArgs e);

    public struct UIElementDrawParams
    {
        public UIElement Element { get; set; }
        public Graphics Graphics { get; set; }
        public SolidBrush CreateSolidBrush(Color color) => new SolidBrush(color);
        /// <summary>
        /// DrawBackColor and DrawBorders draw nothing here, whereas the library paints the
        /// element's back color and borders.
        /// </summary>
        public void DrawBackColor(Rectangle rect) { }
        public void DrawBorders() { }
    }

    public interface IUIElementDrawFilter
    {
        bool DrawElement(DrawPhase drawPhase, ref UIElementDrawParams drawParams);
        DrawPhase GetPhasesToFilter(ref UIElementDrawParams drawParams);
    }
}
