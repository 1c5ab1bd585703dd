/*
 * Handles the results and details grids and the graph control: grid tooltips and edit-mode checks,
 * custom drawing of mixture-component cells, choice of graph Y display units, launching a mixture
 * search, applying peak label settings, and reacting to mouse, row activation and permission
 * events. The results grid's active row feeds most of this, since its Operand and Name(ID) cells
 * are passed to LookupNamedIDSet2C1I to find the source set. resultsGrid_InitializeLayout
 * registers this control as the grid's draw filter, after which the grid asks GetPhasesToFilter
 * which phases to hand over and then calls DrawElement for those phases. The bCopyAllowed field is
 * written when permissions change and read when the results grid is right-clicked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.Misc;

using Dralaren.GarmeNex.MSInterfaces;
using Dralaren.GarmeNex.MSControls;
using Dralaren.GarmeNex.Support;
using Dralaren.GarmeNex.MSPluginBase;
using AxGSGRAPH32Lib;
using PEDATASERVERLib;

namespace Dralaren.GarmeNex.MSSearchProcess
{
    /// <summary>
    /// This class displays data used
    /// by the process.
    /// </summary>
    public partial class PESearchProcessDisplay : UserControl, IMSLayout, IMSReportGenerator, IMSPrintReport, IUIElementDrawFilter
    {
        /// <summary>
        /// IsInEditMode - returns true if one of the grids (besthits, details) is in an edit mode
        /// </summary>
        private bool IsInEditMode
        {
            // True when either grid has an active cell that is being edited; a grid with no active
            // cell counts as not editing rather than throwing.
            get
            {
                bool bIsInEditMode = false;

                // && binds tighter than ||, so each null check guards only its own grid's
                // IsInEditMode test.
                if (resultsGrid.ActiveCell != null && resultsGrid.ActiveCell.IsInEditMode ||
                    detailsGrid.ActiveCell != null && detailsGrid.ActiveCell.IsInEditMode)
                {
                    bIsInEditMode = true;
                }

                return bIsInEditMode;
            }
        }

        /// <summary>
        /// Sets the grid's tooltip from the UI element under the pointer: a column header shows the
        /// text held in that column's header Tag, the column chooser button shows the tooltip for
        /// the named grid, and row selectors and cells clear it; any other element type leaves the
        /// tooltip as it was.
        /// </summary>
        private void SetGridInCellBehaviour(UltraGrid grid, UIElement e)
        {
            // The comparison is by exact type, so subclasses of these element types do not match
            // any branch.
            if (e.GetType() == typeof(HeaderUIElement))
            {
                UltraGridColumn col = e.GetContext(typeof(UltraGridColumn)) as UltraGridColumn;

                if (col != null)
                {
                    // The column is looked up by index in the band of grid.Rows, and a header
                    // without a Tag clears the tooltip.
                    if (grid.Rows.Band.Columns[col.Index].Header.Tag != null)
                    {
                        SetTooltip(grid, grid.Rows.Band.Columns[col.Index].Header.Tag.ToString());
                    }
                    else
                    {
                        SetTooltip(grid, "");
                    }
                }
            }
            else if (e.GetType() == typeof(ColumnChooserButtonUIElement))
            {
                // The grid is matched by its control Name, so a grid with any other name gets an
                // empty tooltip.
                if (grid.Name == "resultsGrid")
                {
                    SetTooltip(grid, besthitColumnChooserTooltip);
                }
                else if (grid.Name == "detailsGrid")
                {
                    SetTooltip(grid, detailsColumnChooserTooltip);
                }
                else
                {
                    SetTooltip(grid, "");
                }
            }
            else if (e.GetType() == typeof(RowSelectorUIElement) ||
                     e.GetType() == typeof(CellUIElement))
            {
                SetTooltip(grid, "");
            }
        }

        /// <summary>
        /// GetDisplayedSourceYAxisUnitType
        /// </summary>
        /// <param name="sourceYAxisUnitType"></param>
        /// <returns></returns>
        private bool GetDisplayedSourceYAxisUnitType(ref UnitType sourceYAxisUnitType)
        {
            // Returns true and fills sourceYAxisUnitType only when the active results row resolves
            // to a named set; otherwise false is returned and the ref argument keeps the caller's
            // value.
            bool bRes = false;

            // Any exception, for example no active row or a cell value that is not a string, is
            // swallowed and reported as false.
            try
            {
                UltraGridRow activeRow = resultsGrid.ActiveRow;
                string operand = (string)activeRow.Cells["Operand"].Value;
                string name = (string)activeRow.Cells["Name(ID)"].Value;

                NamedIDSet2C1I sourceIDSet = default(NamedIDSet2C1I);

                if (LookupNamedIDSet2C1I(operand, name, ref sourceIDSet))
                {
                    IDSet2C1I sourceSet = sourceIDSet.Dataset;
                    sourceYAxisUnitType = sourceSet.YAxisUnitType;
                    bRes = true;
                }           
            }
            catch (Exception)
            {
            }

            return bRes;

        }

        /// <summary>
        /// GetGraphYDisplayUnit
        /// </summary>        
        private YDisplayUnits GetGraphYDisplayUnit()
        {
            // INTENSITY is the fallback when no source set is found or its unit matches neither
            // branch.
            YDisplayUnits yUnits = YDisplayUnits.INTENSITY;

            UnitType sourceYAxisUnitType = default(UnitType);

            if (GetDisplayedSourceYAxisUnitType(ref sourceYAxisUnitType))
            {
                // Example: a source in PERCENT_TRANSMISSION maps to ABSORBANCE_T, a source in
                // INTENSITY maps to ABSORBANCE_I, and any other unit keeps INTENSITY.
                if ((sourceYAxisUnitType == UnitType.TRANSMITTANCE) 
                  ||(sourceYAxisUnitType == UnitType.PERCENT_TRANSMISSION) 
                  ||(sourceYAxisUnitType == UnitType.ABSORBBANCE))
                {
                    yUnits = YDisplayUnits.ABSORBANCE_T;
                }
                else if (sourceYAxisUnitType == UnitType.INTENSITY)
                {
                    yUnits = YDisplayUnits.ABSORBANCE_I;
                }
            }

            return yUnits;        
        }

        #region IUIElementDrawFilter Members

        /// <summary>
        /// Returns true only when it has painted the cell itself, so the grid skips its own
        /// drawing; false lets normal drawing go ahead. For rows flagged MIXTURE_COMPONENT, the
        /// HitSpectrumID cell is painted with " (Component Search)" after its text.
        /// </summary>
        public bool DrawElement(DrawPhase drawPhase, ref UIElementDrawParams drawParams)
        {
            bool bRes = false;
            try
            {

                if (drawPhase == DrawPhase.BeforeDrawElement)
                {
                    // The cast expects a cell element; any other element throws, is caught, and
                    // leaves drawing to the grid.
                    UltraGridRow activeRow = ((CellUIElement)drawParams.Element).Row;

                    // The Flags cell must unbox to SearchFlags; a null or other value type throws
                    // and falls into the catch.
                    SearchFlags flags = (SearchFlags)activeRow.Cells["Flags"].Value;
                    // check if it's a mixture row, draw item (componentSearch) accordingly
                    if (flags == SearchFlags.MIXTURE_COMPONENT)
                    {
                        CellUIElement cellElement = (CellUIElement)drawParams.Element;

                        UltraGridCell cell = cellElement.Cell;
                        UltraGridColumn col = cell.Column;

                        // Other columns of a mixture row keep their normal drawing.
                        if (col.Key == "HitSpectrumID")
                        {
                            string txtColValue = cell.Text;
                            txtColValue += " (Component Search)";

                            UltraGrid grid = (UltraGrid)cellElement.Control;
                            Font font = grid.Font;

                            PointF offset = new PointF(cellElement.RectInsideBorders.X, cellElement.RectInsideBorders.Y);
                            SizeF size = new SizeF(cellElement.RectInsideBorders.Width, cellElement.RectInsideBorders.Height);

                            // Get the font color to use
                            Color color = Color.Black;

                            // Text is white when the cell or its whole row is selected and black
                            // otherwise.
                            if ((cellElement.Cell.Selected) || 
                                (cellElement.Cell.Row.Selected))
                            {
                                color = Color.White;
                            }
                            SolidBrush brush = drawParams.CreateSolidBrush(color);

                            // The cell is cleared to the window color first, then its appearance
                            // back color and borders are drawn over it, so the new text lands on a
                            // fully repainted cell.
                            drawParams.Graphics.FillRectangle(SystemBrushes.Window, drawParams.Element.Rect);
                            drawParams.DrawBackColor(drawParams.Element.Rect);
                            drawParams.DrawBorders();

                            RectangleF rectF = new RectangleF(offset, size);

                            // LineLimit shows only lines that fit completely in the rectangle, and
                            // EllipsisPath shortens long text in the middle with an ellipsis.
                            StringFormat sf = new StringFormat(StringFormat.GenericDefault);
                            sf.FormatFlags |= StringFormatFlags.LineLimit;
                            sf.Trimming = StringTrimming.EllipsisPath;

                            drawParams.Graphics.DrawString(txtColValue,
                                                           font,
                                                           brush,
                                                           rectF,
                                                           sf);
                            sf.Dispose();
                            // Set only after the custom text is drawn, so an exception before this
                            // point still leaves drawing to the grid.
                            bRes = true;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // 
                // just don't draw it special
                //
            }

            return bRes;
        }

        /// <summary>
        /// GetPhasesToFilter
        /// </summary>
        /// <param name="drawParams"></param>
        /// <returns></returns>
        public DrawPhase GetPhasesToFilter(ref UIElementDrawParams drawParams)
        {
            // Only an exact CellUIElement gets BeforeDrawElement; every other element gets None,
            // so DrawElement never sees it.
            DrawPhase phaseFlags = DrawPhase.None;

            if (drawParams.Element.GetType() == typeof(CellUIElement))
            {
                phaseFlags = DrawPhase.BeforeDrawElement;
            }

            return phaseFlags;
        }
        #endregion

        private void resultsGrid_InitializeLayout(object sender, InitializeLayoutEventArgs e)
        {
            // Registering this control is what makes the grid call GetPhasesToFilter and
            // DrawElement.
            resultsGrid.DrawFilter = this;
        }

       
        /// <summary>
        /// With bCanEnable true the button is enabled only when the details grid has rows and an
        /// active row; false always disables it.
        /// </summary>
        private void EnableMixtureSearch(bool bCanEnable)
        {
            // enable the button only when a row is selected
            if (bCanEnable)
            {
                btnMixtureSearch.Enabled = detailsGrid.Rows.Count > 0 && detailsGrid.ActiveRow != null;
            }
            else
            {
                btnMixtureSearch.Enabled = false;
            }
        }


        /// <summary>
        /// Builds the data for the mixture search with the source set first, when found, then the
        /// library hit, and starts "Process:DiffMixtureSearch" on the graph plugin with that list.
        /// </summary>
        private void btnMixtureSearch_Click(object sender, EventArgs e)
        {
            List<NamedIDSet2C1I> newSetList = new List<NamedIDSet2C1I>();

            // Get the selected source spectrum
            UltraGridRow activeRow = resultsGrid.ActiveRow;
            string operand = (string)activeRow.Cells["Operand"].Value;
            NamedIDSet2C1I sourceIDSet = default(NamedIDSet2C1I);
            // The source is looked up by its operand, then by its Name(ID). If no set is found, the
            // list holds only the library hit.
            if (LookupNamedIDSet2C1I(operand, activeRow.Cells["Name(ID)"].Value.ToString(), ref sourceIDSet))
            {
                newSetList.Add(sourceIDSet);
            }

            // Get the selected library match
            activeRow = detailsGrid.ActiveRow;
            string refID = activeRow.Cells["ReferenceID"].Value.ToString();
            string libraryID = activeRow.Cells["LibraryID"].Value.ToString();
            string hitSpectrumID = activeRow.Cells["HitSpectrumID"].Value.ToString();
           
            // The library is found as a plugin by the row's LibraryID; if that plugin is not an
            // IMSLibrary the hit is left out, so the list may hold only the source or nothing.
            IMSLibrary spectrumLibrary = processPlugin.HostApplication.FindPlugin(libraryID) as IMSLibrary;
            if (spectrumLibrary != null)
            {
                IDSet2C1I refIDSet = spectrumLibrary.ReferenceIDSet2C1I(refID, true);
                // The hit is wrapped under a freshly generated GUID name with the reference set's
                // alias, and takes a curve color from the graph control.
                NamedIDSet2C1I idSet = new NamedIDSet2C1I(Guid.NewGuid().ToString(), refIDSet.Alias, refIDSet);
                idSet.Color = axGsgraph321.get_CurveColors(2);
                newSetList.Add(idSet);                
            }

            IMSGraph graph = graphPlugin as IMSGraph;
            graph.StartProcessWithData("Process:DiffMixtureSearch", graph, newSetList);           
        }

        /// <summary>
        /// Copies the peak label settings from the settings plugin's property bag onto the graph
        /// control: thresholds and on/off options through SetPeakFindOptions, then how many peaks
        /// to show, then the algorithm. Every value is parsed from its text, so a missing key or
        /// bad value throws; settings applied before the failure stay and the later ones are
        /// skipped.
        /// </summary>
        private void UpdatePeakLabelParameters()
        {
            try
            {
                // The settings plugin is found by a fixed identifier; if it is absent the graph is
                // left unchanged.
                IMSSettings psettings = graphPlugin.HostApplication.FindPlugin("59e77e3d-f9e9-11da-99d7-00142250015e") as IMSSettings ;
                if (psettings != null)
                {
                    Dictionary<string, Object> propbag = psettings.Settings;

                    //Get the peakfind options and call SetPeakFindOptions
                    axGsgraph321.SetPeakFindOptions(double.Parse(propbag["ThresholdPercentT"].ToString()), double.Parse(propbag["ThresholdAbs"].ToString()), double.Parse(propbag["OtherUnits"].ToString()), bool.Parse(propbag["FindPeaks"].ToString()), bool.Parse(propbag["FindBases"].ToString()), bool.Parse(propbag["DisplayAbscissa"].ToString()), bool.Parse(propbag["DisplayOrdinate"].ToString()));

                    // The setting may be stored as the enum, its name or its number, so it is
                    // compared as text with both the name and the number of ALL.
                    if (propbag["DisplayPeaks"].ToString() == PeakLabelDisplayPeaks.ALL.ToString() || 
                        propbag["DisplayPeaks"].ToString() == ((int)PeakLabelDisplayPeaks.ALL).ToString())
                    {
                        axGsgraph321.ShowAllPeaks = true;
                    }
                    else
                    {
                        axGsgraph321.ShowAllPeaks = false;
                        // DisplayNumberXPeaks is read only when not all peaks are shown.
                        axGsgraph321.NumberOfPeaksToShow = int.Parse(propbag["DisplayNumberXPeaks"].ToString());
                    }

                    // Compared the same way as DisplayPeaks: WEIGHTED by name or by number gives
                    // algorithm 0, and any other value gives 1.
                    if (propbag["Algorithm"].ToString() == PeakLabelAlgorithm.WEIGHTED.ToString() ||
                        propbag["Algorithm"].ToString() == ((int)PeakLabelAlgorithm.WEIGHTED).ToString())
                    {
                        axGsgraph321.PeakFindAlgorithm = 0;
                    }
                    else
                    {
                        axGsgraph321.PeakFindAlgorithm = 1;
                    }
                }
            }
            catch (Exception)
            {
            }  
        }


        protected void OnCurveMenuItemSelected(object sender, _DGsgraph32Events_CurveMenuItemSelectedEvent e)
        {
            try
            {                
                // Only this menu item refreshes the peak label settings; other curve menu items
                // are ignored.
                if (e.nMenuID == 32950)     //Peak Labels
                {
                    UpdatePeakLabelParameters();
                }
            }
            catch (Exception)
            {
            }  
        }

        private void detailsGrid_MouseClick(object sender, MouseEventArgs e)
        {
          
        }

        private void detailsGrid_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // A right-button press rebuilds the details grid's context menu before it opens.
            if (e.Button == MouseButtons.Right)
            {
                AddDetailsGridContextMenu();
            }
        }

        private void resultsGrid_AfterRowActivate(object sender, EventArgs e)
        {
            // Order matters: the results spectrum is shown, the detail view is set up for the
            // newly active row, and only then is the top details spectrum shown.
            ShowResultsSpectrum();
            SetupDetailView();
            ShowTopmostDetailsSpectrum();
        }

        private void PermissionsChanged_EventHandler(object sender, EventArgs e)
        {
            // The recomputed flag is applied to the graph's copy command here and is read again on
            // the next right-click in the results grid.
            bCopyAllowed = PECommandEnabler.CanRunWithPermission(Permissions.BUILT_IN_PERM_ITI_COPY);

            SetupGraphCopyToClipboard(axGsgraph321);
        }

        private void resultsGrid_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // IndexOf gives a negative index when the copy tool is not registered, in which
                // case nothing is changed.
                int ind = ultraToolbarsManager1.Tools.IndexOf(copyResultsMenuID);

                if (ind >= 0)
                {
                    ButtonTool tool = (ButtonTool)ultraToolbarsManager1.Tools.GetItem(ind);

                    // The copy-results menu item follows the current copy permission each time the
                    // menu is about to open.
                    tool.SharedProps.Enabled = bCopyAllowed;
                }
            }
        }


    }
}
