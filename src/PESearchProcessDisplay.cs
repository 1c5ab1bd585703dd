/*
 * Declares the state of a Windows Forms user control that lays out a results grid, a details grid,
 * a progress bar with a Cancel button, an error link label and a hosted graph control, and that
 * implements layout, report, print and draw-filter interfaces. The fields hold the child controls,
 * the data views and plug-ins it binds to, and per-instance and shared layout rows. Dispose
 * releases the designer component container before handing off to the base control.
 */
namespace Dralaren.GarmeNex.MSSearchProcess
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing.Printing;
    using System.Threading;
    using System.Windows.Forms;
    using Infragistics.Shared;
    using Infragistics.Win;
    using Infragistics.Win.FormattedLinkLabel;
    using Infragistics.Win.Misc;
    using Infragistics.Win.UltraWinGrid;
    using Infragistics.Win.UltraWinToolbars;
    using Infragistics.Win.UltraWinToolTip;
    using Dralaren.GarmeNex;
    using Dralaren.GarmeNex.MSControls;
    using Dralaren.GarmeNex.MSInterfaces;
    using Dralaren.GarmeNex.Support;

    public partial class PESearchProcessDisplay : UserControl, IMSLayout, IMSReportGenerator, IMSPrintReport, IUIElementDrawFilter
    {
        #region Constants
        /// <summary>
        /// These indexes are rows of tableLayoutPanel2, so they have to stay in step with its row
        /// order.
        /// </summary>
        private const int inProgressControlsIndex = 1;   // the row of tableLayoutPanel2 for the UI with progress bar and Cancel button controls
        /// <summary>
        /// Height that goes with the in-progress row index above.
        /// </summary>
        private const int inProgressControlsAbsRowHeight = 30;
        /// <summary>
        /// Must match the error row's position in tableLayoutPanel2, just as the in-progress index
        /// does.
        /// </summary>
        private const int errorLinkLabelIndex = 2;       // the row of tableLayoutPanel2 for the UI with link label control
        /// <summary>
        /// Height that goes with the error link label row index.
        /// </summary>
        private const int errorLinkLabelAbsRowHeight = 26;
        #endregion Constants
        #region Fields
        # region Constants
        // strings for resource access ui control ids of context menu
        private const string sourceGridContextMenuID = "sourceGridContextMenu";
        /// <summary>
        /// Resource key for the details grid's context menu, used like the source grid key above.
        /// </summary>
        private const string detailsGridContextMenuID = "detailsGridContextMenu";
        # endregion Constants
        #region Fields
        // strings for resource access ui control ids within context menus
        private const string sourceGridMenuDeleteID = "Delete";
        /// <summary>
        /// Context menu item keys; a renamed resource entry no longer matches these strings.
        /// </summary>
        private const string sourceGridMenuDeleteAllID = "DeleteAll";
        private const string copyResultsMenuID = "CopyResults";
        private const string copyDetailsMenuID = "CopyDetails";
        private const string sendSpectraToSampleNode = "SendToSampleNode";
        #endregion Fields
        /// <summary>
        /// Designer container; Dispose releases everything it holds, and it can be null when no
        /// component was added.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.SplitContainer splitContainer2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private Infragistics.Win.UltraWinGrid.UltraGrid resultsGrid;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private UltraLabel resultsLabel;
        private Infragistics.Win.UltraWinProgressBar.UltraProgressBar searchProgressBar;
        private UltraButton btnCancel;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel5;
        private System.Windows.Forms.PictureBox errorImage;
        private Infragistics.Win.FormattedLinkLabel.UltraFormattedLinkLabel errorLinkLabel;
        private SplitContainer splitContainer3;
        private TableLayoutPanel tableLayoutPanel6;
        private PECustomFieldsUserControl peCustomFieldsUserControl1;
        /// <summary>
        /// ActiveX wrapper hosting the graph control.
        /// </summary>
        private AxGSGRAPH32Lib.AxGsgraph32 axGsgraph321;
        private UltraToolbarsManager ultraToolbarsManager1;
        private UltraToolbarsDockArea _PESearchProcessDisplay_Toolbars_Dock_Area_Left;
        private UltraToolbarsDockArea _PESearchProcessDisplay_Toolbars_Dock_Area_Right;
        private UltraToolbarsDockArea _PESearchProcessDisplay_Toolbars_Dock_Area_Top;
        private UltraToolbarsDockArea _PESearchProcessDisplay_Toolbars_Dock_Area_Bottom;
        private ImageList imageListSmall;
        private ImageList imageListLarge;


        private UltraToolTipManager ultraToolTipManager1;
        private UltraLabel detailsLabel;
        /// <summary>
        /// Details grid uses the module's own PEUltraGrid type rather than a plain UltraGrid.
        /// </summary>
        private PEUltraGrid detailsGrid;
        private TableLayoutPanel tableLayoutPanel7;
        private UltraButton btnSetAsResult;
        private UltraButton btnMixtureSearch;
        private ModuleLocalString localString;
        /// <summary>
        /// Views over the source and detail data.
        /// </summary>
        private DataView sourceView;
        private DataView detailView;
        private IMSTransformUI transformUI;
        private IMSPlugin graphPlugin = null;
        private IMSPlugin processPlugin = null;
        private bool parentIsSingleGraph = false;
        /// <summary>
        /// Unlike this per-instance row, defaultLayoutRow is static, so every instance of the
        /// control reads and writes the same default.
        /// </summary>
        private DataRow layoutRow = null; // local copy of our layout row.
        private static DataRow defaultLayoutRow = null;
        private List<NamedIDSet2C1I> sourceGraphSpectra = null;
        /// <summary>
        /// Starts false on each new instance.
        /// </summary>
        private bool bLoaded = false;
        //  keeps track of what has been displayed in the plots in memory.
        // Just a dictionary that maps the dataset with the 2C1I
        private Dictionary<string, PEDATASERVERLib.IDSet2C1I> displayedSpectra = new Dictionary<string, PEDATASERVERLib.IDSet2C1I>();

        /// <summary>
        /// Starts true; the name ties it to setting a splitter distance a single time.
        /// </summary>
        private bool bOneTimeSetSplitterDistance = true;
        /// <summary>
        /// Null until assigned; a SynchronizationContext lets work started on another thread be
        /// posted back to the thread that owns it.
        /// </summary>
        private SynchronizationContext _context = null;

        // intended to track whether the UIlayout has changed and if we need to update the default layout
        private bool updateDefaultLayout = false;

        /// <summary>
        /// Null until a table is assigned.
        /// </summary>
        private DataTable errorTable = null;

        /// <summary>
        /// Static, so every instance shares one map from integer keys to resource ids.
        /// </summary>
        private static Dictionary<int, global::ResIds> errorMap = new Dictionary<int, global::ResIds>();
        private Infragistics.Win.UltraWinGrid.ColumnChooserDialog detailsGridColumnChooserDialog;
        private Infragistics.Win.UltraWinGrid.ColumnChooserDialog resultsGridColumnChooserDialog;
        /// <summary>
        /// Public and writable from outside the control; starts false.
        /// </summary>
        public bool isCancelled;


        /// <summary>
        /// Static, so a change affects every instance; the starting value is 50.
        /// </summary>
        static int maxReadoutLines = 50;
        #endregion Fields
        #region Construction and Destruction / Finalization
        #region Org Dispose

        /// <summary>
        /// Standard dispose pattern: disposing is true when called through Dispose() and false from
        /// the finalizer, when managed objects must not be touched.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Components are released only on an explicit dispose, and only if the designer
            // created the container.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Always reached, so the base control still releases its own resources when components
            // is null or disposing is false.
            base.Dispose(disposing);
        }

        #endregion Org Dispose
        #endregion Construction and Destruction / Finalization
    }
}
