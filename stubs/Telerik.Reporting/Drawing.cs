// Stand-in for Telerik Reporting's Telerik.Reporting.Drawing namespace: units, sizes and styles that report
// definitions set. The stand-in renderer keeps them but lays out plain text lines.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Telerik.Reporting.Drawing
{
    public enum UnitType { Inch, Cm, Point, Pixel }

    public struct Unit
    {
        public Unit(double value, UnitType type)
        {
            Value = value;
            Type = type;
        }

        public double Value { get; }

        public UnitType Type { get; }

        public static Unit Inch(double value) { return new Unit(value, UnitType.Inch); }

        public static Unit Cm(double value) { return new Unit(value, UnitType.Cm); }

        public static Unit Point(double value) { return new Unit(value, UnitType.Point); }

        public static Unit Pixel(double value) { return new Unit(value, UnitType.Pixel); }

        /// <summary>The length in points (1/72 inch), used to order items by position.</summary>
        public double ToPoints()
        {
            switch (Type)
            {
                case UnitType.Inch: return Value * 72;
                case UnitType.Cm: return Value * 72 / 2.54;
                case UnitType.Pixel: return Value * 72 / 96;
                default: return Value;
            }
        }

        public override string ToString()
        {
            return Value.ToString(System.Globalization.CultureInfo.InvariantCulture) + Type.ToString().ToLowerInvariant();
        }
    }

    public struct PointU
    {
        public PointU(Unit x, Unit y)
        {
            X = x;
            Y = y;
        }

        public Unit X { get; set; }

        public Unit Y { get; set; }
    }

    public struct SizeU
    {
        public SizeU(Unit width, Unit height)
        {
            Width = width;
            Height = height;
        }

        public Unit Width { get; set; }

        public Unit Height { get; set; }
    }

    /// <summary>A class, so report code can set one side of the page margins in place.</summary>
    public class MarginsU
    {
        public MarginsU()
        {
        }

        public MarginsU(Unit left, Unit right, Unit top, Unit bottom)
        {
            Left = left;
            Right = right;
            Top = top;
            Bottom = bottom;
        }

        public Unit Left { get; set; }

        public Unit Right { get; set; }

        public Unit Top { get; set; }

        public Unit Bottom { get; set; }
    }

    public enum HorizontalAlign { Left, Center, Right }

    /// <summary>
    /// This stub's VerticalAlign has only Top and Middle. Telerik Reporting's VerticalAlign also
    /// has Bottom.
    /// </summary>
    public enum VerticalAlign { Top, Middle }

    public enum BorderType { None, Solid, Dotted, Double }

    /// <summary>One value per side of an item, plus the default for the sides not set.</summary>
    public class SideValues<T>
    {
        public T Default { get; set; }

        public T Top { get; set; }

        public T Bottom { get; set; }

        public T Left { get; set; }

        public T Right { get; set; }
    }

    public class Font
    {
        public string Name { get; set; }

        public Unit Size { get; set; }

        public bool Bold { get; set; }

        public bool Italic { get; set; }

        public bool Strikeout { get; set; }

        public bool Underline { get; set; }
    }

    public class Style
    {
        public Style()
        {
            Visible = true;
        }

        public Color BackgroundColor { get; set; }

        public Color Color { get; set; }

        public Font Font { get; } = new Font();

        public HorizontalAlign TextAlign { get; set; }

        public VerticalAlign VerticalAlign { get; set; }

        public SideValues<BorderType> BorderStyle { get; } = new SideValues<BorderType>();

        public SideValues<Unit> BorderWidth { get; } = new SideValues<Unit>();

        public SideValues<Color> BorderColor { get; } = new SideValues<Color>();

        public SideValues<Unit> Padding { get; } = new SideValues<Unit>();

        public bool Visible { get; set; }
    }

    /// <summary>A style applied when all its filters hold; the stand-in renderer writes no styles.</summary>
    public class FormattingRule
    {
        public List<Filter> Filters { get; } = new List<Filter>();

        public Style Style { get; } = new Style();
    }

    public interface ISelector
    {
    }

    public class StyleSelector : ISelector
    {
        public StyleSelector(string styleName)
            : this(null, styleName)
        {
        }

        public StyleSelector(Type type, string styleName)
        {
            Type = type;
            StyleName = styleName;
        }

        public Type Type { get; }

        public string StyleName { get; }
    }

    public class TypeSelector : ISelector
    {
        public TypeSelector(Type type)
        {
            Type = type;
        }

        public Type Type { get; }
    }

    public class DescendantSelector : ISelector
    {
        public List<ISelector> Selectors { get; } = new List<ISelector>();
    }

    public class StyleRule
    {
        public List<ISelector> Selectors { get; } = new List<ISelector>();

        public Style Style { get; } = new Style();
    }
}
