// Stand-in for the GSGRAPH32 ActiveX graph control (GSGRAPH32Lib, AxGSGRAPH32Lib): a plain Control keeping curves and range markers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PEDATASERVERLib;

namespace GSGRAPH32Lib
{
    internal static class NamespaceMarker { }
}

namespace AxGSGRAPH32Lib
{
    public enum YDisplayUnits { INTENSITY, ABSORBANCE_T, ABSORBANCE_I }
    public enum PeakLabelDisplayPeaks { ALL }
    public enum PeakLabelAlgorithm { WEIGHTED }

    public class _DGsgraph32Events_RangeMarkerChangedEvent
    {
        public int nIndex, nChangeFlags;
        public bool vbSelected;
        public double xStart, xEnd;
        public uint color;
        public _DGsgraph32Events_RangeMarkerChangedEvent(int nIndex, int nChangeFlags, bool vbSelected, double xStart, double xEnd, uint color)
        {
            this.nIndex = nIndex; this.nChangeFlags = nChangeFlags; this.vbSelected = vbSelected;
            this.xStart = xStart; this.xEnd = xEnd; this.color = color;
        }
    }

    public class _DGsgraph32Events_CurveMenuItemSelectedEvent
    {
        public int nMenuID;
        public _DGsgraph32Events_CurveMenuItemSelectedEvent(int nMenuID) { this.nMenuID = nMenuID; }
    }

    public delegate void _DGsgraph32Events_RangeMarkerChangedEventHandler(object sender, _DGsgraph32Events_RangeMarkerChangedEvent e);
    public delegate void _DGsgraph32Events_CurveMenuItemSelectedEventHandler(object sender, _DGsgraph32Events_CurveMenuItemSelectedEvent e);

    /// <summary>Curves and range markers are 1-based. Curves are drawn as polylines, markers as bands the user can drag.</summary>
    public class AxGsgraph32 : Control, ISupportInitialize
    {
        class Curve { public object Data; public Color Color; }
        class Marker { public double Start, End; public uint Color; }

        static readonly Color[] palette = { Color.Blue, Color.Red, Color.Green, Color.DarkOrange, Color.Purple, Color.Teal, Color.Brown, Color.Magenta };
        readonly List<Curve> curves = new List<Curve>();
        readonly List<Marker> markers = new List<Marker>();
        uint markerColor = 0x008000;
        int selected, drag, dragEdge;
        bool startAbove;
        double dragX, xLeft, xRight, yMin, yMax;
        string caption;

        public event _DGsgraph32Events_RangeMarkerChangedEventHandler RangeMarkerChanged;
        public event _DGsgraph32Events_CurveMenuItemSelectedEventHandler CurveMenuItemSelected;

        public AxGsgraph32() { DoubleBuffered = true; BackColor = Color.White; }

        public AxHost.State OcxState { get; set; }
        public string Caption { get { return caption; } set { caption = value; Invalidate(); } }
        public bool UseNewFeatures { get; set; }
        public short NumberOfReadoutLines { get; set; }
        public int ToolBarPosition { get; set; }
        public int InteractionFlags { get; set; }
        public int YUnits { get; set; }
        public bool ShowAllPeaks { get; set; }
        public int NumberOfPeaksToShow { get; set; }
        public int PeakFindAlgorithm { get; set; }
        public int NumberOfCurves { get { return curves.Count; } }

        // The drawing always fits all curves.
        public void AutorangeX() { Invalidate(); }
        public void AutorangeY() { Invalidate(); }

        /// <summary>
        /// BeginInit and EndInit are empty in this stub. The wrapper classes that aximp generates
        /// for ActiveX controls derive from AxHost and use AxHost's own implementations of these
        /// methods.
        /// </summary>
        public void BeginInit() { }
        public void EndInit() { }

        public void SetPeakFindOptions(double thresholdPercentT, double thresholdAbs, double otherUnits, bool findPeaks, bool findBases, bool displayAbscissa, bool displayOrdinate) { }
        public bool ArePeakLabelsShowing() { return false; }
        public void LabelPeaksOnSelectedCurves() { }

        // Index 1..NumberOfCurves replaces (null removes); any other index adds.
        public void set_DSHandles(short index, object ds)
        {
            if (index >= 1 && index <= curves.Count)
            {
                if (ds == null)
                    curves.RemoveAt(index - 1);
                else
                    curves[index - 1].Data = ds;
            }
            else if (ds != null)
                curves.Add(new Curve { Data = ds, Color = palette[curves.Count % palette.Length] });
            Invalidate();
        }

        public object get_DSHandles(short index) { return curves[index - 1].Data; }

        public short get_IndexFromDispatch(object ds)
        {
            int i = curves.FindIndex(c => ReferenceEquals(c.Data, ds));
            return (short)(i < 0 ? -1 : i + 1);
        }

        public Color get_CurveColors(short index) { return index >= 1 && index <= curves.Count ? curves[index - 1].Color : palette[Math.Max(0, index - 1) % palette.Length]; }

        public void set_CurveColors(short index, uint color) { curves[index - 1].Color = ColorTranslator.FromOle((int)color); Invalidate(); }

        public void AddCurveMenuItem(string processMenu, string caption, int menuID)
        {
            if (ContextMenuStrip == null)
                ContextMenuStrip = new ContextMenuStrip();
            ToolStripMenuItem parent = ContextMenuStrip.Items[processMenu] as ToolStripMenuItem;
            if (parent == null)
                ContextMenuStrip.Items.Add(parent = new ToolStripMenuItem(processMenu) { Name = processMenu });
            parent.DropDownItems.Add(caption, null, (s, e) => CurveMenuItemSelected?.Invoke(this, new _DGsgraph32Events_CurveMenuItemSelectedEvent(menuID)));
        }

        /// <summary>
        /// Arrays (start[], end[], color[]) append in order. Scalars add one marker, return its index (-1 when the
        /// same marker exists) and raise RangeMarkerChanged(index, 1) before returning.
        /// </summary>
        public int AddRangeMarkers(ref object start, ref object end, ref object color)
        {
            Array starts = start as Array;
            if (starts != null)
            {
                Array ends = (Array)end, colors = color as Array;
                for (int i = 0; i < starts.Length; i++)
                    markers.Add(new Marker { Start = Convert.ToDouble(starts.GetValue(i)), End = Convert.ToDouble(ends.GetValue(i)), Color = colors != null ? Convert.ToUInt32(colors.GetValue(i)) : markerColor });
                Invalidate();
                return markers.Count;
            }
            double s = Convert.ToDouble(start), e = Convert.ToDouble(end);
            if (markers.Exists(m => m.Start == s && m.End == e))
                return -1;
            markers.Add(new Marker { Start = s, End = e, Color = color != null ? Convert.ToUInt32(color) : markerColor });
            Invalidate();
            RaiseRangeMarkerChanged(markers.Count, 1);
            return markers.Count;
        }

        public void GetRangeMarkerValues(int index, ref double start, ref double end, ref int color)
        {
            Marker m = markers[index - 1];
            start = m.Start;
            end = m.End;
            color = (int)m.Color;
        }

        public void SetRangeMarkerValues(int index, double start, double end, uint color)
        {
            Marker m = markers[index - 1];
            m.Start = start;
            m.End = end;
            m.Color = color;
            Invalidate();
        }

        public void SelectRangeMarker(int index) { selected = index; Invalidate(); }

        public void RemoveRangeMarker(int index)
        {
            markers.RemoveAt(index - 1);
            selected = selected == index ? 0 : selected > index ? selected - 1 : selected;
            Invalidate();
        }

        public void ClearRangeMarkers() { markers.Clear(); selected = 0; Invalidate(); }
        public int GetRangeMarkerCount() { return markers.Count; }
        public void SetRangeMarkerColor(uint color) { markerColor = color; }

        void RaiseRangeMarkerChanged(int index, int flags)
        {
            Marker m = markers[index - 1];
            RangeMarkerChanged?.Invoke(this, new _DGsgraph32Events_RangeMarkerChangedEvent(index, flags, index == selected, m.Start, m.End, m.Color));
        }

        // The x range of all curves (high x on the left when the first curve runs downward) and their y range.
        bool Scaled()
        {
            xLeft = yMin = double.MaxValue;
            xRight = yMax = double.MinValue;
            foreach (Curve c in curves)
            {
                DSet2C1IClass d = c.Data as DSet2C1IClass;
                if (d == null || d.UsedPts < 2)
                    continue;
                double last = d.X0 + (d.UsedPts - 1) * d.Delta;
                xLeft = Math.Min(xLeft, Math.Min(d.X0, last));
                xRight = Math.Max(xRight, Math.Max(d.X0, last));
                foreach (double y in d.YValues) { yMin = Math.Min(yMin, y); yMax = Math.Max(yMax, y); }
            }
            if (xRight <= xLeft)
                return false;
            DSet2C1IClass first = curves[0].Data as DSet2C1IClass;
            if (first != null && first.Delta < 0) { double t = xLeft; xLeft = xRight; xRight = t; }
            if (yMax <= yMin) { yMax += 1; yMin -= 1; }
            return true;
        }

        float X(double x) { return (float)((x - xLeft) / (xRight - xLeft) * (Width - 1)); }
        double XValue(int px) { return xLeft + px * (xRight - xLeft) / (Width - 1); }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            if (!string.IsNullOrEmpty(caption))
                g.DrawString(caption, Font, Brushes.Black, 2, 2);
            if (Width < 2 || !Scaled())
                return;
            for (int i = 0; i < markers.Count; i++)
            {
                float a = X(markers[i].Start), b = X(markers[i].End);
                Color c = ColorTranslator.FromOle((int)markers[i].Color);
                using (Brush br = new SolidBrush(Color.FromArgb(60, c)))
                    g.FillRectangle(br, Math.Min(a, b), 0, Math.Abs(b - a), Height);
                if (i + 1 == selected)
                    using (Pen pen = new Pen(c, 2))
                        g.DrawRectangle(pen, Math.Min(a, b), 1, Math.Abs(b - a), Height - 2);
            }
            float top = Font.Height + 4, h = Height - top - 4;
            foreach (Curve c in curves)
            {
                DSet2C1IClass d = c.Data as DSet2C1IClass;
                if (d == null || d.UsedPts < 2)
                    continue;
                PointF[] pts = new PointF[d.UsedPts];
                for (int i = 0; i < pts.Length; i++)
                    pts[i] = new PointF(X(d.X0 + i * d.Delta), top + (float)((yMax - d.YValues[i]) / (yMax - yMin) * h));
                using (Pen pen = new Pen(c.Color))
                    g.DrawLines(pen, pts);
            }
        }

        // A press on a marker edge drags that edge, inside a marker the whole marker; the release reports the new values
        // (start and end keep their order).
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            drag = 0;
            if (e.Button != MouseButtons.Left || Width < 2 || !Scaled())
                return;
            for (int i = markers.Count; i >= 1 && drag == 0; i--)
            {
                float a = X(markers[i - 1].Start), b = X(markers[i - 1].End), near = Math.Min(4, Math.Abs(b - a) / 4);
                dragEdge = Math.Abs(e.X - a) <= near ? 1 : Math.Abs(e.X - b) <= near ? 2 : e.X >= Math.Min(a, b) && e.X <= Math.Max(a, b) ? 3 : 0;
                if (dragEdge != 0)
                    drag = i;
            }
            if (drag > 0)
            {
                selected = drag;
                dragX = XValue(e.X);
                startAbove = markers[drag - 1].Start > markers[drag - 1].End;
                Invalidate();
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (drag == 0)
                return;
            double x = XValue(e.X), dx = x - dragX;
            dragX = x;
            Marker m = markers[drag - 1];
            if (dragEdge != 2) m.Start += dx;
            if (dragEdge != 1) m.End += dx;
            Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (drag == 0)
                return;
            int index = drag;
            drag = 0;
            Marker m = markers[index - 1];
            if (m.Start > m.End != startAbove)
            {
                double t = m.Start; m.Start = m.End; m.End = t;
            }
            RaiseRangeMarkerChanged(index, 2);
        }
    }
}
