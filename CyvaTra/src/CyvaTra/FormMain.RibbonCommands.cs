/*
 * Handles the main form's ribbon commands. It loads embedded icon and image resources, converting
 * them into DPI-aware ribbon images through a shared image collection and a running key counter.
 * Most click handlers forward to dialog methods defined in other parts of the form, and several
 * wrap them so that a failure becomes an error message box rather than an exception. The workbook
 * handlers coordinate through SessionOptions, which holds the workbook, its paths and the sample
 * count, and through m_WBs_to_Results, which maps a workbook file name to its .dmr results path.
 * Localized message text is read between paired SwitchToLocale and SwitchToEnglish calls so the UI
 * language is restored afterwards.
 */
using Google.Protobuf.WellKnownTypes;
using ModelRisk_StandAlone;
using System.Configuration;    // ConfigurationManager
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Xml.Schema;
using System.Xml.XPath;
using System.Xml.Xsl;
using DevExpress.Spreadsheet;
using DevExpress.Utils;
using DevExpress.Utils.DragDrop;
using DevExpress.Utils.Extensions;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraBars.Ribbon.ViewInfo;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraPrinting;
using DevExpress.XtraSpreadsheet.Commands;
using DevExpress.XtraSpreadsheet.Import.Txt;
using DevExpress.XtraSpreadsheet.Localization;
using Microsoft.Office.Interop.Excel;
using Microsoft.Win32;
using static CyvaTra.Form_SimulationOptions;
using static CyvaTra.LangUI_Handler;
using static CyvaTra.ModelRiskInfo;
using static CyvaTra.SelectedRC_Data;
using static CyvaTra.Utils;
using static ModelRisk_StandAlone.LibForm;

namespace CyvaTra
{
    public partial class FormMain : RibbonForm
    {
        /// <summary>
        /// Minimizing or restoring the ribbon changes the client area left for the form's content,
        /// so the child controls are laid out again.
        /// </summary>
        private void m_Ribbon_MinimizedChanged(object sender, EventArgs e)
        {
            ResizeChildControls();
        }
        /// <summary>
        /// Loads a DPI-appropriate icon from an embedded .ico (selectable by size)
        /// and returns a .NET Image for Ribbon large image.
        /// </summary>
        /// <param name="fileName">e.g. "Load_Model.ico"</param>
        /// <param name="size">desired pixel size, e.g. 24/32</param>
        /// <returns>Image or null if missing/invalid</returns>
        private System.Drawing.Image LoadRibbonIcon(string fileName, int size)
        {
            // Any failure, such as a missing resource or a malformed icon, returns null instead of
            // throwing, so every caller must check for null before using the result.
            try
            {
                var asm = typeof(FormMain).Assembly;

                // Discover the exact embedded resource path (handles namespaces/folders)
                // Example names look like: CyvaTra.Resources.Load_Model.ico
                var resName = asm.GetManifestResourceNames()
                                 .FirstOrDefault(n => n.EndsWith("." + fileName, StringComparison.OrdinalIgnoreCase));
                // The match requires a dot before the file name, so a request for "Model.ico" does
                // not match "Load_Model.ico". If several resources end with the same name in
                // different folders, FirstOrDefault takes the first one the manifest lists.
                if (resName == null)
                    return null; // not found

                // The stream is only needed while the Icon is built and converted, so both are
                // disposed once ToBitmap has produced an independent bitmap.
                using (var stream = asm.GetManifestResourceStream(resName))
                {
                    if (stream == null)
                        return null;

                    // Let .NET pick the best sub-image for the requested size
                    using (var ico = new System.Drawing.Icon(stream, new System.Drawing.Size(size, size)))
                    {
                        // Convert to raster Image for Ribbon image
                        return ico.ToBitmap();
                    }
                }
            }
            catch
            {
                // A null result leaves the ribbon item with whatever image it already had.
                return null; // keep UI resilient if resource is absent
            }
        }

        /// <summary>
        /// Load an embedded PNG/JPG/etc. by suffix and return as a .NET Image.
        /// </summary>
        private Image LoadEmbeddedImage(string fileNameSuffix)
        {
            // Uses the same suffix lookup as LoadRibbonIcon, including the leading-dot rule and
            // the first-match choice.
            try
            {
                var asm = typeof(FormMain).Assembly;
                var resName = asm.GetManifestResourceNames()
                                 .FirstOrDefault(n => n.EndsWith("." + fileNameSuffix, StringComparison.OrdinalIgnoreCase));
                if (resName == null) return null;

                using (var stream = asm.GetManifestResourceStream(resName))
                {
                    if (stream == null) return null;
                    // A GDI+ image made from a stream needs that stream to stay open for its whole
                    // lifetime. Copying it into a new Bitmap detaches the copy, so the stream and
                    // the temporary image can both be disposed here.
                    using (var img = Image.FromStream(stream))
                        return new Bitmap(img); // keep the resource stream closed
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Load an embedded PNG/JPG/etc. and scale it to the requested size.
        /// </summary>
        private Image LoadEmbeddedImageScaled(string fileNameSuffix, int size)
        {
            // The unscaled source is owned by this method and released in the finally block. The
            // scaled canvas is returned to the caller, who owns it.
            var src = LoadEmbeddedImage(fileNameSuffix);
            if (src == null) return null;

            try
            {
                // The canvas is always square, so a non-square source is stretched rather than
                // letterboxed. For example, a 64x32 source with size 32 is drawn into 32x32, which
                // halves its width and keeps its height.
                var canvas = new Bitmap(size, size);
                using (var g = Graphics.FromImage(canvas))
                {
                    // High-quality bicubic interpolation, pixel offset and smoothing reduce jagged
                    // edges when a large source is shrunk to icon size.
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                    g.SmoothingMode = SmoothingMode.HighQuality;
                    g.DrawImage(src, 0, 0, size, size);
                }
                return canvas;
            }
            catch
            {
                return null;
            }
            finally
            {
                // The finally block runs on both the success and the failure path, so the source
                // bitmap is released after drawing in every case.
                src.Dispose();
            }
        }



        /// <summary>
        /// Registers a dynamic DPI-aware image (32/48/64) into dpiAwareImageCollectionSmall
        /// and returns its index. Index is safe to use with ribbon barItem1.ImageIndex.
        /// </summary>
        private int AddDpiAwareMenuIcon(System.Drawing.Image i32, System.Drawing.Image i48, System.Drawing.Image i64)
        {
            // Without the base 32px image there is nothing to register. The -1 result tells
            // SetRibbonImage to leave the item's image unchanged.
            if (i32 == null) return -1;

            // _dynIconSeq is incremented on every call, so keys such as "mr_dyn_0" and "mr_dyn_1"
            // never collide, even when the same .ico is registered twice.
            string baseKey = "mr_dyn_" + (_dynIconSeq++);         // make each icon unique
            // DPI-specific variants are added only when present. The 48px image is tied to 120 DPI
            // and the 64px image to 144 DPI; a variant that failed to load is skipped, and the
            // 32px default covers that DPI instead.
            var dpiSpecific = new System.Collections.Generic.List<DevExpress.Utils.DPIAwareImage>();

            if (i48 != null)
                dpiSpecific.Add(new DevExpress.Utils.DPIAwareImage(
                    new DevExpress.Utils.LocalImageLocator(baseKey + "_120", i48), 120));

            if (i64 != null)
                dpiSpecific.Add(new DevExpress.Utils.DPIAwareImage(
                    new DevExpress.Utils.LocalImageLocator(baseKey + "_144", i64), 144));

            // The DefaultImage pairs the 32px base locator with the optional DPI variants, so the
            // collection picks the right bitmap for the current screen scaling.
            var def = new DevExpress.Utils.DefaultImage(
                new DevExpress.Utils.LocalImageLocator(baseKey, i32), dpiSpecific.ToArray());

            dpiAwareImageCollectionSmall.Images.Add(def);
            // We added exactly one image, so its index is Count-1
            return dpiAwareImageCollectionSmall.Images.Count - 1;
        }
        /// <summary>
        /// Loads three sizes from one .ico and registers them as one DPI-aware entry. If the 32px
        /// frame cannot be loaded, AddDpiAwareMenuIcon returns -1 and the item keeps its current
        /// image.
        /// </summary>
        private void SetRibbonImage(DevExpress.XtraBars.BarItem item, string icoFileName)
        {
            // Load crisp sizes from the embedded .ico files
            var i32 = LoadRibbonIcon(icoFileName, 32);
            var i48 = LoadRibbonIcon(icoFileName, 48);
            var i64 = LoadRibbonIcon(icoFileName, 64);

            // Register as DPI-aware and set by index (not by name)
            int idx = AddDpiAwareMenuIcon(i32, i48, i64);
            // The item refers to the image by collection index, so the entry just added must not
            // be removed or reordered later.
            if (idx >= 0)
                item.ImageOptions.ImageIndex = idx;
        }

        /// <summary>
        /// Set a Ribbon large icon using a BarItem (button) and embedded .ico file.
        /// Keeps Ribbon resilient if the resource is missing.
        /// </summary>
        private void SetRibbonLargeImage(BarItem item, string fileName)
        {
            // The large and small images are set independently. A missing 64px frame leaves the
            // old LargeImage in place while the 32px image may still be updated, and the reverse
            // also holds.
            var img64 = LoadRibbonIcon(fileName, 64);
            if (img64 != null)
                item.ImageOptions.LargeImage = img64;

            var img32 = LoadRibbonIcon(fileName, 32);
            if (img32 != null)
                item.ImageOptions.Image = img32; // used if Ribbon switches to small ribbon
        }

        #region New Feature Stub

        /// <summary>
        /// Shows an informational message naming the feature. The ribbon item still clicks but does
        /// nothing else.
        /// </summary>
        private void NewFeatureStub(string feature)
        {
            MessageBox.Show(feature + ": not implemented yet.", "ModelRisk",
                MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        #endregion
        #region Tools

        private void itemHighlight_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                // The command needs the session workbook. Without one, the user gets a hint and
                // nothing is toggled.
                var wb = SessionOptions.m_Workbook;
                if (wb == null)
                {
                    MessageBox.Show("Open a workbook first.", "ModelRisk",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                // Toggle highlight on the active workbook
                global::CyvaTra.Highlight.HighlightManager.ToggleActiveWorkbook(wb);
                // The workbook is recalculated after the highlight toggle and before the repaint,
                // so the refreshed grid shows recalculated values.
                wb.Calculate();

                // Force the grid to repaint so the highlight appears immediately
                spreadsheetControl1.Refresh();
            }
            catch (Exception ex)
            {
                // Any exception from toggling, recalculating or repainting is reported with its
                // message, and the form stays open.
                MessageBox.Show("Highlight error: " + ex.Message, "ModelRisk",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }

        /// <summary>
        /// Public so other code can request a repaint after changing highlight state. Exceptions
        /// are swallowed, so calling it while the control is disposed or in an unusual state does
        /// nothing.
        /// </summary>
        public void RefreshHighlightView()
        {
            try
            {
                spreadsheetControl1.Refresh();
            }
            catch { /* tolerate UI differences/disposal */ }
        }

        /// <summary>
        /// Passing false starts a BeginUpdate and passing true ends it. The calls must be paired,
        /// one false then one true, or the spreadsheet control stays in update mode and stops
        /// redrawing.
        /// </summary>
        public void SetSpreadsheetRedraw(bool enable)
        {
            try
            {
                if (enable)
                    spreadsheetControl1.EndUpdate();
                else
                    spreadsheetControl1.BeginUpdate();
            }
            catch { /* ignore if control offers no direct redraw API */ }
        }

        private void itemHighlightSettings_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                // MRHighlightSettings runs inside the try block, so a failure in the settings
                // dialog becomes an error message box.
                MRHighlightSettings();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Highlight Settings error: " + ex.Message, "ModelRisk",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void itemLoadModel_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            NewFeatureStub("Load Model"); // Placeholder for the new feature
        }

        private void itemImpactAnalysis_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                // Each analysis handler in this region uses the same pattern: call the dialog
                // method and turn any exception into a titled error message box.
                ShowImpactAnalysis();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Impact Analysis error: " + ex.Message, "ModelRisk",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void itemExtremeScenario_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                ShowStressAnalysis();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Extreme Scenario Analysis error: " + ex.Message, "ModelRisk",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void itemGoalSeek_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                ShowTargetFinder();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Goal Seek error: " + ex.Message, "ModelRisk",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #endregion

        #region Tools>Frequency
        private void itemOpen_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // Reloads the workbook from the path of the document currently in the control. The
            // cast assumes that document is an ExternalWorkbook.
            LoadFile_Core(((ExternalWorkbook)spreadsheetControl1.Document).Path);
        }

        private void LoadFile_Core(string FilePath)
        {
            // When loading fails, only the localized failure message is shown and no session state
            // is updated.
            if (LoadFile(FilePath) == false)
            {
                LangUI_Handler.SwitchToLocale();

                MessageBox.Show(ModelRisk_StandAlone.Localization.itemOpen_Click_DocumentLoadingFailed);

                LangUI_Handler.SwitchToEnglish();
            }
            else
            {
                // The samples combo is refreshed only when simulation options were actually stored
                // in the workbook. Otherwise it keeps its current value.
                if (SessionOptions.LoadSimulationOptions_FromWorkbook() == true)
                {
                    m_itemComboSamples.EditValue = SessionOptions.m_Samples.ToString();
                }

                // Chart options left over from an earlier model are deleted before the user works
                // with the newly loaded one.
                DeleteOldChartOptions();

                // After a successful load, the ribbon switches to the main model page.
                m_Ribbon.SelectedPage = m_pageModelRisk;
            }
        }

        private void DeleteOldChartOptions()
        {
            string OptionsFileName;
            // The file is deleted only when WorkbookHiddenPageData can build an options file name.
            // Otherwise nothing is touched.
            if (WorkbookHiddenPageData.MakeChartOptionsFileName(out OptionsFileName) == true)
            {
                Utils.DeleteFile(OptionsFileName);
            }
        }

        private string MakeResultsLocation()
        {
            // Uses the current document's path as the workbook path for the results file name.
            return MakeResultsLocation(((ExternalWorkbook)spreadsheetControl1.Document).Path);
        }

        private string MakeResultsLocation(string WBPath, string ResultLocation = "")
        {
            // Only the file name is kept. For example, "C:\Models\Loss.xlsx" becomes "Loss.xlsx",
            // and the results file becomes "<simulation folder>\Loss.xlsx.dmr".
            string shortName = Path.GetFileName(WBPath);

            string documentsPath = Local_Utils.GetSimulationFolder();

            string FileName = Path.Combine(documentsPath, shortName + ".dmr");

            // The map is keyed by file name alone, so two workbooks with the same name in
            // different folders share one entry and one .dmr path. The later call overwrites the
            // earlier entry.
            m_WBs_to_Results[shortName] = FileName;
            return FileName;
        }

        private string GetResultLocation()
        {
            string ResLocation;
            if (((ExternalWorkbook)spreadsheetControl1.Document).Path != null && ((ExternalWorkbook)spreadsheetControl1.Document).Path.Length >= 0)
            {
                // A document path that does not exist on disk, such as a never-saved new book,
                // falls through to the default "book1.xlsx" name.
                if (File.Exists(((ExternalWorkbook)spreadsheetControl1.Document).Path) == true)    //if Book1 - doesn't exist and no reason to send it into Simulations
                {
                    //Check this file already loaded - do not duplicate ResultPath
                    string RemebredLocation = "";
                    // A workbook seen before in this session reuses its remembered results path,
                    // so repeated runs write to the same .dmr file.
                    if (m_WBs_to_Results.TryGetValue(Path.GetFileName(((ExternalWorkbook)spreadsheetControl1.Document).Path),out RemebredLocation) == true)
                    {
                        return RemebredLocation;
                    }
                    else
                    {
                        string FileName = Path.GetFileName(((ExternalWorkbook)spreadsheetControl1.Document).Path);
                        // Passing the bare file name works because Path.GetFileName returns it
                        // unchanged inside MakeResultsLocation.
                        return MakeResultsLocation(FileName);
                    }
                }
            }
            // A null, unsaved or missing workbook gets "<simulation folder>\book1.xlsx.dmr", and
            // that path is also recorded in the map under "book1.xlsx".
            return MakeResultsLocation("book1.xlsx");
        }

        private void DeleteSessionResults()
        {
            // Deletes every .dmr file recorded in the map during the session. The map itself is
            // not cleared, so a later call tries the same paths again.
            foreach (var pair in m_WBs_to_Results)
            {
                string filePath = pair.Value;

                // Delete the .dmr file
                Utils.DeleteFile(filePath);
            }
        }
        private void itemSelDistr_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ShowAllDistributions();
        }
        #endregion

        #region Tools>SeverityOfLoss

        private void itemSplicing_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ShowSpliceDlg();
        }

        private void itemCombined_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ShowCombined();
        }

        private void itemRiskEvent_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ShowRiskEventDlg();
        }

        private void itemDeduct_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ShowDeduct();
        }

        private void itemOgive_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ShowOgive();
        }

        #endregion
        #region Tools>DependentVariables
        private void itemCopulaMultivariate_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ShowMultivariateCorr();
        }

        private void itemCopulaBivariate_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ShowBivariateCorr();
        }
        private void itemCorrelation_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ShowCorrelation();
        }
        #endregion

        #region Tools>AggregateDistributions

        private void itemPanjer_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ShowAggregateDlg();
        }

        public bool OpenSCV_On_Sheet(string CSVFilePath, string SheetName)
        {
            try
            {
                // The import option names the worksheet that receives the CSV data and must be set
                // before LoadDocument. Loading replaces the document currently in the control.
                spreadsheetControl1.Options.Import.Csv.Worksheet = SheetName;
                spreadsheetControl1.LoadDocument(CSVFilePath);
            }
            catch
            {
                // Any import failure is reported only as false, without its message.
                return false;
            }
            return true;
        }
        private void itemFFT_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ShowFFTDlg();
        }

        private void itemMultiFFT_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ShowMultiFFTDlg();
        }

        private void itemMC_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ShowAggregateMCDlg();
        }

        private void itemMultiMC_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ShowAggregateMultiMCDlg();
        }

        private void itemDePril_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ShowDePrilDlg();
        }

        private void itemAggDiscrete_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            LantarioAggrDiscreteDialog();
        }

        private void itemSumProduct_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ShowSumProduct();
        }
        #endregion

        #region Tools>TimeSeries

        private void itemStopSum_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ShowStopSum();
        }

        private void itemTS_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ShowTimeSeriesGBM();
        }

        private void itemMultiTS_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            DlgTSMultiGBM();
        }

        private void itemSME_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ShowTimeSMEDlg();
        }
        private void itemInterpolate_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ShowInterpolate();
        }

        #endregion

        #region Tools>Fitting

        private void itemFitDistr_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ShowDistributionFitDlg();
        }

        private void itemFitMultiCopula_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ShowMultivariateFitDlg();
        }

        private void itemFitBiCopula_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ShowBivariateFitDlg();
        }

        private void itemFitEmpirical_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ShowEmpiricalCopulaDlg();
        }

        private void itemFitTS_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ShowTimeSeriesFit();
        }

        private void itemFitMultiTS_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ShowMultivariateTimeSeriesFit();
        }
        #endregion

        #region Tools>Tools
        private void itemFDensity_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ShowFuncsDlg();
        }

        private void itemFCumul_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ShowFuncsDlgCumul();
        }

        private void itemFU_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ShowFuncsXDlg();
        }

        private void itemExpert_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ShowExpertDlg();
        }

        private void itemExtremes_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ShowExtremeVals();
        }

        private void itemDataObject_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            LantarioDataObjectDlg();
        }

        private void itemDataViewer_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ShowDADlg();
        }

        private void itemODE_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            LantarioODEDialog();
        }

        private void itemPortfolio_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ShowPortfolioDlg();
        }

        private void itemRuin_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ShowRuinDlg();
        }

        private void itemDepletion_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ShowDepletionDlg();
        }

        private void itemCorrMatrix_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ShowCorrmatrix();
        }

        private void itemIntegrate_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ShowIntegrate();
        }

        private void itemFind_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ShowFind();
        }

        #endregion

        #region Tools>PKPD
        private void itemPKPDLibrary_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            LantarioPKPDLoad();
        }

        private void itemPKPDCreate_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            LantarioPKPDCreate();
        }

        private void itemPKPDConvert_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            LantarioPKPDConverter();
        }
        #endregion


        #region Tools>Model

        private void itemModel_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            LantarioModelTool();
        }

        private void itemViewFunction_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            string strSel = "";
            int Rows, Cols;
            // A selection address is required. If GetActiveSelection reports failure, the command
            // does nothing.
            if (!Program.m_MainWnd.GetActiveSelection(out strSel, false, out Rows, out Cols)) return;
            // The selection address is passed to the formula view as a string.
            CYVATRA_LantarioFormulaView(strSel);       
        }

        private void itemAddOutput_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            LantarioShowAddOutput();
        }

        private void itemDelOutput_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            LantarioRemoveOutput();
        }

        public void AddEmbeddedReport()
        {
            // Only one range-selection window exists at a time. A second request brings the open
            // window to the front instead of creating another.
            if (!(m_frmAddReportRange == null))
            {
                try
                {
                    m_frmAddReportRange.Activate();
                }
                catch
                { }
                return;
            }
            string sname = "";
            // The tool needs a saved workbook name. An unsaved book gets a localized request to
            // save first.
            if (!Utils.GetShortWorkbookName(out sname))
            {
                LangUI_Handler.SwitchToLocale();
                MessageBox.Show(ModelRisk_StandAlone.Localization.PleaseSaveTheBookBeforeUsingThisTool);
                LangUI_Handler.SwitchToEnglish();
                return;
            }
            string text = "";
            int Rows, Cols;
            // The return value is not checked, so whatever text the call leaves is used as the
            // initial range.
            Program.m_MainWnd.GetActiveSelection(out text, false, out Rows, out Cols);
            m_strCurrReportRange_Ref = text;
            // The chosen range is delivered to Form_SelectRange_InfoEvent_EmbeddedReports, and
            // m_strCurrReportRange_Ref holds the starting reference until then.
            RunRangeSelectionWindow("", m_strCurrReportRange_Ref, Form_SelectRange_InfoEvent_EmbeddedReports);
        }

        private void itemAddEmbeddedReports_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            AddEmbeddedReport();
        }

        private void itemDelEmbeddedReports_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // The management dialog is modal and disposed as soon as it closes.
            Form_ReportRanges_Manage frm = new Form_ReportRanges_Manage("");
            frm.ShowDialog();
            frm.Dispose();
            frm = null;
        }


        #endregion

        #region Simulation

        private void itemRandomize_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            int RandomType;

            // A checked item selects type 0 and an unchecked item selects type 1, which
            // SetFixedTwister applies to the random generator.
            if (m_itemRandomize.Checked == true)
            {
                RandomType = 0;    // Jumpers
            }
            else
            {
                RandomType = 1;    // Fixed seed
            }
            Utils.SetFixedTwister(RandomType);

            // BeginUpdate and EndUpdate bracket the rebuild so the workbook recalculates once as a
            // batch. The full rebuild makes every cell take up the new generator mode, not only
            // cells marked dirty.
            SessionOptions.m_Workbook.BeginUpdate();

			// Forces full rebuild recalc
			SessionOptions.m_Workbook.CalculateFullRebuild();

			SessionOptions.m_Workbook.EndUpdate();
		}

        private void itemPrecisionStopControl_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            byte bAllowSimStop;
            bAllowSimStop = Utils.GetAllowSimStop_LIBCore();
            // XOR with 1 flips the lowest bit, so 0 becomes 1 and 1 becomes 0, toggling whether
            // the simulation may stop early.
            bAllowSimStop = (byte)(bAllowSimStop ^ 1);
            Utils.SetAllowSimStop_LIBCore(bAllowSimStop);
        }

        private void itemSimulationSettings_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // A fresh options form is created for every click. After OK, the samples combo is
            // refreshed from SessionOptions.m_Samples so the ribbon shows the saved value.
            m_frmSimOptions = new Form_SimulationOptions();
            if (DialogResult.OK == m_frmSimOptions.ShowDialog())
            {
                m_itemComboSamples.EditValue = SessionOptions.m_Samples.ToString();
            }
        }
        #endregion

        #region Simulation>Results

        /// <summary>
        /// The order matters here: notify the results window, save, check for a path, unregister
        /// functions, reload the workbook, then simulate. Each step depends on the document state
        /// left by the step before it.
        /// </summary>
        private void itemStart_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // Tell the simulation results display that a new simulation is starting
            if (hWndSimulationResults != IntPtr.Zero)   // (hWndSimulationResults is IntPtr)
                if (IsWindow(hWndSimulationResults))
                    SendMessage(hWndSimulationResults, WM_USER + 162, 0, 0);
            
            string WBPath;
            try
            {
                // Saving first means the workbook reloaded below includes the user's latest edits.
                spreadsheetControl1.SaveDocument();
            }
            catch (Exception ex)
            {

                LangUI_Handler.SwitchToLocale();

                if (ex.Message is not null)
                {
                    MessageBox.Show(ModelRisk_StandAlone.Localization.SaveError+ ex.Message);    
                
                }
                else
                {
                    MessageBox.Show(ModelRisk_StandAlone.Localization.SaveError);
                }
                

                LangUI_Handler.SwitchToEnglish();
                // A failed save aborts the run before any session state changes.
                return;
            }



            // A never-saved document has an empty path and cannot be reloaded from disk, so the
            // run stops with a warning.
            if (((ExternalWorkbook)spreadsheetControl1.Document).Path.Length == 0)
            {
                LangUI_Handler.SwitchToLocale();
                MessageBox.Show(ModelRisk_StandAlone.Localization.itemStart_ItemClick_PleaseSaveWorkbookBeforeRunTheSimulation, ModelRisk_StandAlone.Localization.itemStart_ItemClick_Warning);
                LangUI_Handler.SwitchToEnglish();
                return;
            }

            // Functions are unregistered from the current workbook before it is replaced or
            // reloaded.
            LantarioFunctionsRegistrator.UnregisterFunctions(ref SessionOptions.m_Workbook);
            if (SessionOptions.m_WorkbookPath.Length > 0)
            {
                WBPath = SessionOptions.m_WorkbookPath;
                // When a session workbook path exists, the control is cleared to a blank document
                // before the file is loaded again from that path.
                spreadsheetControl1.CreateNewDocument();
            }
            else
            {
                WBPath = ((ExternalWorkbook)spreadsheetControl1.Document).Path;
            }

            RunSimulationProgress();

            LangUI_Handler.SwitchToLocale();
            MRLIBGUI_CPDlg_SetStatusText(ModelRisk_StandAlone.Localization.PreparingTheSimulationThisMayTakeSomeTimeIfTheModelIsLarge);
            LangUI_Handler.SwitchToEnglish();

            // Init receives the document currently in the control, which is the blank one when the
            // previous branch ran, before LoadFile fills it.
            SessionOptions.Init(spreadsheetControl1.Document);
            if (LoadFile(WBPath, ref spreadsheetControl1) == true)
            {
                MRLIBGUI_CPDlg_SwitchToProgressView();
                // The simulation starts only if the reload succeeds. Otherwise the progress view
                // is never switched to.
                StartSimulation();
            }

            // The progress dialog is closed whether or not loading and simulating succeeded.
            CloseSimulationProgress();
        }

        /// <summary>
        /// The label text is set between locale switches so the text is produced under the user's
        /// UI language and English is restored afterwards.
        /// </summary>
        private void ShowText(ref System.Windows.Forms.Label ctrlLabel, string text)
        {
            LangUI_Handler.SwitchToLocale();
            ctrlLabel.Text = text;
            LangUI_Handler.SwitchToEnglish();
        }

        private void itemStartDemo_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
        }

        private void itemViewResults_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // An empty results path means no simulation has produced results in this session.
            if (SessionOptions.m_ResultsPath.Length == 0)
            {
                LangUI_Handler.SwitchToLocale();
                MessageBox.Show(ModelRisk_StandAlone.Localization.itemViewResults_ItemClick_NoResultsFound);
                LangUI_Handler.SwitchToEnglish();
            }
            else
                OpenResults(false);
        }

        private void itemSaveResults_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (SessionOptions.m_ResultsPath.Length == 0)
            {
                LangUI_Handler.SwitchToLocale();
                MessageBox.Show(ModelRisk_StandAlone.Localization.itemViewResults_ItemClick_NoResultsFound);
                LangUI_Handler.SwitchToEnglish();
            }
            else
            {
                string FileName = "";
                try
                {
                    // The default save name is the workbook file name plus ".vmrs", for example
                    // "Loss.xlsx.vmrs". If name extraction throws, the name stays empty.
                    FileName = Path.GetFileName(SessionOptions.m_WorkbookPath) + ".vmrs";
                }
                catch
                {
                }

              SaveFileDialog SD = new SaveFileDialog
              {
                  FileName = FileName,
                  Filter = ModelRisk_StandAlone.Localization.itemSaveResults_ItemClick_ModelRiskResultsFiles + " |*.vmrs;",
                  Title = ModelRisk_StandAlone.Localization.itemSaveResults_ItemClick_SaveModelRiskResults
              };

              if (SD.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        FileInfo f = new FileInfo(SessionOptions.m_ResultsPath);
                        // Results are exported from the session results path to the chosen file.
                        // Any exception is reported as a write-protection or path problem.
                        CyvaTra.RV_Model_SaveSimulationResultsToFileEx(SessionOptions.m_ResultsPath, SD.FileName);
                    }
                    catch
                    {
                        LangUI_Handler.SwitchToLocale();
                        MessageBox.Show(ModelRisk_StandAlone.Localization.itemSaveResults_ItemClick_CopyFailedCheckTheTargetPathIsNotWriteProtected);
                        LangUI_Handler.SwitchToEnglish();
                    }
                }
            }
        }

        private void itemLoadResults_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
          // The dialog filters on the same .vmrs results extension used when saving.
          OpenFileDialog OD = new OpenFileDialog
          {
              FileName = "",
              Filter = ModelRisk_StandAlone.Localization.itemSaveResults_ItemClick_ModelRiskResultsFiles + " |*.vmrs;",
              Title = ModelRisk_StandAlone.Localization.itemLoadResults_ItemClick_OpenModelRiskResults
          };

          if (OD.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    // The chosen results file is opened with the shell's registered application
                    // rather than inside this form.
                    Process.Start(new ProcessStartInfo(OD.FileName) { UseShellExecute = true });
                }
                catch
                {
                    // A shell launch failure reuses the "no results found" message.
                    LangUI_Handler.SwitchToLocale();
                    MessageBox.Show(ModelRisk_StandAlone.Localization.itemViewResults_ItemClick_NoResultsFound);
                    LangUI_Handler.SwitchToEnglish();
                }
            }
        }

        #endregion


        #region Help

        private void itemSIDs_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ShowLibraryDlg();
        }

        private void itemHelp_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ShowHelp();
        }

        private void itemVBAHelp_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
        }

        private void itemCheckForUpdates_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            LantarioCheckForUpdate();
        }

        private void itemLanguageEnglish_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            MRChangeUILang_Eng();
        }

        private void itemLanguageFrench_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            MRChangeUILang_French();
        }

        private void itemLanguageRussian_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            MRChangeUILang_Rus();
        }

        private void itemAbout_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ShowAboutDlg();
        }

        private void itemVideos_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            LantarioShowMRVideos();
        }

        private void itemModels_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ShowExampleModels();
        }

        private void itemPapers_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            LantarioShowMRPapers();
        }
        private void itemSearch_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            string search_string = "";
            try
            {
                // The cast throws when the editor value is not a string, and the search is then
                // silently skipped.
                search_string = (string)m_itemEditSearch.EditValue;
            }
            catch
            {
                return;
            }

            DateTime _DATE_MRTWO_START = new DateTime(2020, 1, 1);
            // The seed is the number of 100-nanosecond ticks elapsed since the fixed start date
            // set above. For example, one second after that date the seed is 10,000,000.
            double doubleSeed = DateTime.Now.Ticks - _DATE_MRTWO_START.Ticks;

            IntPtr LParam1, LParam2;
            // Both values are wrapped in native handles. The call receives their XLOPER pointers,
            // so the handles must stay alive until MRFindInHelp12 returns.
            LParam1 = CPPXloperCreateString_LIBCore(search_string);
            LParam2 = CPPXloper_CreateDbl_LIBCore(doubleSeed);

            MRFindInHelp12(CPPXloper_GetXloperPtr(LParam1), CPPXloper_GetXloperPtr(LParam2));

            // Both handles are freed after the call so no native memory is held across searches.
            CPPXloperFree_LIBCore(LParam1);
            CPPXloperFree_LIBCore(LParam2);
        }

        private void itemELearning_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            LantarioShowMRELearning();
        }

        private void itemSupport_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            LantarioShowMRSupport();
        }

        private void itemSupportReportBug_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            SupportReportBug();
        }

        private void itemSupportGetLicense_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            SupportGetLicense();
        }

        private void itemSupportNeedConsultancy_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            SupportNeedConsultancy();
        }

        private void itemCrystallBall_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
        }

        private void itemAtRisk_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
        }

        private void itemTamara_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // Each handler here forwards directly to a helper method with no error handling of its
            // own.
            LantarioMRRelatedSoftTamara();
        }

        private void itemPelican_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            LantarioMRRelatedSoftPelican();
        }


        #endregion
    }

}
