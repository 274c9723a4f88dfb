// Stand-in for the DevExpress spreadsheet control (DevExpress.XtraSpreadsheet), which no registry serves.
// Written from the callers in CyvaTra only. The control shows the active sheet of its workbook as an editable
// DataGridView: typing a value or an =formula into a cell sets it and recalculates; SelectionChanged and CellEndEdit fire.
// A cell is painted with the fill and font of each conditional format whose expression is TRUE for it.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DevExpress.Spreadsheet;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraSpreadsheet.Commands;
using DevExpress.XtraSpreadsheet.Services;

namespace DevExpress.XtraSpreadsheet
{
    public interface ISpreadsheetControl
    {
    }

    public class SpreadsheetCellValidatingEventArgs : EventArgs
    {
        public SpreadsheetCellValidatingEventArgs(Cell cell) { Cell = cell; }
        public Cell Cell { get; private set; }
    }

    public delegate void CellEndEditEventHandler(object sender, SpreadsheetCellValidatingEventArgs e);

    public class CsvImportOptions
    {
        /// <summary>The name of the sheet a loaded CSV file goes into.</summary>
        public string Worksheet { get; set; }
    }

    public class SpreadsheetControlImportOptions
    {
        public CsvImportOptions Csv { get; } = new CsvImportOptions();
    }

    public class SpreadsheetControlOptions
    {
        public CultureInfo Culture { get; set; } = CultureInfo.CurrentCulture;
        public SpreadsheetControlImportOptions Import { get; } = new SpreadsheetControlImportOptions();
    }

    public class SpreadsheetControl : Control, ISpreadsheetControl
    {
        private Workbook document;
        private readonly DataGridView grid;
        private readonly ToolStrip sheetTabs;
        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();
        private int updateLevel;
        private bool settingSelection;
        private bool refreshPending;
        private Font boldFont;

        public event EventHandler SelectionChanged;
        public event CellEndEditEventHandler CellEndEdit;
        /// <summary>Raised before the document is replaced by a new or loaded one; Cancel keeps it.</summary>
        public event System.ComponentModel.CancelEventHandler DocumentClosing;

        public SpreadsheetControl()
        {
            Options = new SpreadsheetControlOptions();
            grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                VirtualMode = true,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                AllowUserToResizeRows = false,
                RowHeadersWidth = 60,
                SelectionMode = DataGridViewSelectionMode.CellSelect,
                EditMode = DataGridViewEditMode.EditOnKeystrokeOrF2,
            };
            sheetTabs = new ToolStrip { Dock = DockStyle.Bottom, GripStyle = ToolStripGripStyle.Hidden };
            Controls.Add(grid);
            Controls.Add(sheetTabs);
            grid.CellValueNeeded += Grid_CellValueNeeded;
            grid.CellValuePushed += Grid_CellValuePushed;
            grid.EditingControlShowing += Grid_EditingControlShowing;
            grid.SelectionChanged += Grid_SelectionChanged;
            grid.RowPostPaint += Grid_RowPostPaint;
            grid.CellFormatting += Grid_CellFormatting;
            grid.KeyDown += (s, e) =>
            {
                if (e.KeyCode != Keys.F9) return;
                document.Calculate();
                e.Handled = true;
            };
            services[typeof(ISpreadsheetCommandFactoryService)] = new SpreadsheetCommandFactoryService(this);
            SetDocument(new Workbook());
        }

        public IWorkbook Document { get { return document; } }
        public Worksheet ActiveWorksheet { get { return document.ActiveSheet; } }
        public SpreadsheetControlOptions Options { get; private set; }
        public bool Modified { get { return document.Modified; } set { document.Modified = value; } }

        /// <summary>Raised when the document is replaced (new or loaded).</summary>
        internal event EventHandler DocumentLoaded;

        public void BeginUpdate() { updateLevel++; }
        public void EndUpdate()
        {
            if (updateLevel > 0) updateLevel--;
            if (updateLevel == 0) RefreshView();
        }

        public new object GetService(Type serviceType)
        {
            object service;
            return services.TryGetValue(serviceType, out service) ? service : base.GetService(serviceType);
        }

        public void ReplaceService<T>(T service) where T : class { services[typeof(T)] = service; }

        private bool CloseDocument()
        {
            System.ComponentModel.CancelEventArgs e = new System.ComponentModel.CancelEventArgs();
            System.ComponentModel.CancelEventHandler handler = DocumentClosing;
            if (handler != null) handler(this, e);
            return !e.Cancel;
        }

        /// <summary>Empties the document; the control keeps the same IWorkbook, as the callers hold on to it.</summary>
        public bool CreateNewDocument()
        {
            if (!CloseDocument()) return false;
            document.New();
            return true;
        }

        public bool LoadDocument(string fileName)
        {
            // Only a .csv extension picks CSV, and every other name, .xls or .txt included, is
            // read as Xlsx, whereas DevExpress chooses among all its formats by the file.
            return LoadDocument(fileName, string.Equals(Path.GetExtension(fileName), ".csv", StringComparison.OrdinalIgnoreCase) ? Spreadsheet.DocumentFormat.Undefined : Spreadsheet.DocumentFormat.Xlsx);
        }

        public bool LoadDocument(string fileName, Spreadsheet.DocumentFormat format)
        {
            if (!CloseDocument()) return false;
            // Any format but Xlsx, Undefined included, is read as CSV here, while in DevExpress
            // Undefined means the format is detected.
            if (format == Spreadsheet.DocumentFormat.Xlsx) return document.LoadDocument(fileName, format);
            try
            {
                LoadCsv(document, fileName);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Reads a comma separated file into one sheet named by Options.Import.Csv.Worksheet.</summary>
        private void LoadCsv(Workbook book, string fileName)
        {
            string[] lines = File.ReadAllLines(fileName);
            book.New();
            Worksheet sheet = book.Worksheets[0];
            if (!string.IsNullOrEmpty(Options.Import.Csv.Worksheet)) sheet.Name = Options.Import.Csv.Worksheet;
            for (int r = 0; r < lines.Length; r++)
            {
                List<string> fields = SplitCsv(lines[r]);
                for (int c = 0; c < fields.Count; c++)
                    sheet.Cells[r, c].SetValue(Calculation.ParseTypedValue(fields[c]));
            }
            book.Path = fileName;
            book.Modified = false;
        }

        private static List<string> SplitCsv(string line)
        {
            List<string> fields = new List<string>();
            StringBuilder sb = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < line.Length; i++)
            {
                char ch = line[i];
                if (quoted)
                {
                    if (ch == '"' && i + 1 < line.Length && line[i + 1] == '"') { sb.Append('"'); i++; }
                    else if (ch == '"') quoted = false;
                    else sb.Append(ch);
                }
                else if (ch == '"') quoted = true;
                else if (ch == ',') { fields.Add(sb.ToString()); sb.Clear(); }
                else sb.Append(ch);
            }
            fields.Add(sb.ToString());
            return fields;
        }

        /// <summary>Saves to the document's path, asking for one when it has none.</summary>
        public bool SaveDocument()
        {
            if (string.IsNullOrEmpty(document.Path)) return SaveDocumentAs();
            document.SaveDocument(document.Path);
            return true;
        }

        internal bool SaveDocumentAs()
        {
            // The dialog offers only .xlsx, while the DevExpress Save As dialog lists its other
            // formats as well.
            using (SaveFileDialog dialog = new SaveFileDialog { Filter = "Excel Workbook (*.xlsx)|*.xlsx", DefaultExt = "xlsx" })
            {
                if (!string.IsNullOrEmpty(document.Path)) dialog.FileName = document.Path;
                if (dialog.ShowDialog(FindForm()) != DialogResult.OK) return false;
                document.SaveDocument(dialog.FileName);
                return true;
            }
        }

        internal void OpenDocument()
        {
            using (OpenFileDialog dialog = new OpenFileDialog { Filter = "Excel Workbook (*.xlsx)|*.xlsx|CSV (*.csv)|*.csv|All files (*.*)|*.*" })
            {
                if (dialog.ShowDialog(FindForm()) == DialogResult.OK) LoadDocument(dialog.FileName);
            }
        }

        /// <summary>
        /// Makes the ribbon the control's commands live on: a File page whose first group holds New, Open, Save and Save As
        /// in that order. The ribbon goes on top of the form that holds the control.
        /// </summary>
        public RibbonControl CreateRibbon()
        {
            // The ribbon holds only a File page with these four buttons, far fewer than the pages
            // DevExpress's CreateRibbon builds.
            RibbonControl ribbon = new RibbonControl();
            RibbonPage file = new RibbonPage("File");
            RibbonPageGroup common = new RibbonPageGroup("Common") { Name = "FileCommonGroup" };
            BarButtonItem itemNew = ribbon.Items.CreateButton("New");
            itemNew.ItemClick += (s, e) => CreateNewDocument();
            BarButtonItem itemOpen = ribbon.Items.CreateButton("Open");
            itemOpen.ItemClick += (s, e) => OpenDocument();
            BarButtonItem itemSave = ribbon.Items.CreateButton("Save");
            itemSave.ItemClick += (s, e) => ExecuteCommand(SpreadsheetCommandId.FileSave);
            BarButtonItem itemSaveAs = ribbon.Items.CreateButton("Save As");
            itemSaveAs.ItemClick += (s, e) => ExecuteCommand(SpreadsheetCommandId.FileSaveAs);
            common.ItemLinks.AddRange(new BarItem[] { itemNew, itemOpen, itemSave, itemSaveAs });
            file.Groups.Add(common);
            ribbon.Pages.Add(file);

            Form form = FindForm();
            if (form != null)
            {
                ribbon.Dock = DockStyle.Top;
                form.Controls.Add(ribbon);
                RibbonForm ribbonForm = form as RibbonForm;
                if (ribbonForm != null) ribbonForm.Ribbon = ribbon;
            }
            return ribbon;
        }

        private void ExecuteCommand(SpreadsheetCommandId id)
        {
            ISpreadsheetCommandFactoryService factory = (ISpreadsheetCommandFactoryService)GetService(typeof(ISpreadsheetCommandFactoryService));
            SpreadsheetCommand command = factory == null ? null : factory.CreateCommand(id);
            if (command != null) command.Execute();
        }

        private void SetDocument(Workbook book)
        {
            if (document != null)
            {
                document.Changed -= Document_Changed;
                document.SelectionSet -= Document_SelectionSet;
            }
            document = book;
            document.Changed += Document_Changed;
            document.SelectionSet += Document_SelectionSet;
            RefreshView();
            EventHandler handler = DocumentLoaded;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        /// <summary>Redraws once for a run of changes, when the window gets to it.</summary>
        private void Document_Changed(object sender, EventArgs e)
        {
            if (refreshPending || !IsHandleCreated) return;
            refreshPending = true;
            BeginInvoke((Action)(() => { refreshPending = false; RefreshView(); }));
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            RefreshView();
        }

        private void Grid_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            TextRenderer.DrawText(e.Graphics, (e.RowIndex + 1).ToString(CultureInfo.InvariantCulture), grid.Font,
                new Rectangle(e.RowBounds.Left + 16, e.RowBounds.Top, grid.RowHeadersWidth - 20, e.RowBounds.Height),
                grid.RowHeadersDefaultCellStyle.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Right);
        }

        /// <summary>
        /// Paints a cell with the formatting of the conditional formats whose expression is TRUE for it; relative references
        /// in the expression move with the cell, counted from the top-left cell of the rule's range.
        /// </summary>
        private void Grid_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            WorksheetImpl sheet = document.ActiveSheet;
            foreach (FormulaConditionalFormattingImpl rule in sheet.ConditionalFormatList.Items)
            {
                RangeImpl range = RangeImpl.From(rule.Range);
                if (range == null || !range.Contains(e.RowIndex, e.ColumnIndex)) continue;
                // A range or array result counts by its first cell (a report's "=D18:G18=1" on D18:G18).
                CellValue result = Calculation.ToCellValue(Calculation.EvaluateExpressionResult(rule.Expression,
                    sheet, e.RowIndex, e.ColumnIndex, e.RowIndex - range.Top, e.ColumnIndex - range.Left));
                if (!result.IsBoolean || !result.BooleanValue) continue;
                if (!rule.Formatting.Fill.BackgroundColor.IsEmpty) e.CellStyle.BackColor = rule.Formatting.Fill.BackgroundColor;
                e.CellStyle.ForeColor = rule.Formatting.Font.Color;
                if (rule.Formatting.Font.Bold) e.CellStyle.Font = boldFont ?? (boldFont = new Font(grid.Font, FontStyle.Bold));
            }
        }

        private void Document_SelectionSet(object sender, EventArgs e) { RunOnUiThread(ShowSelection); }

        private void RunOnUiThread(Action action)
        {
            if (IsHandleCreated && InvokeRequired) BeginInvoke(action);
            else action();
        }

        /// <summary>Sizes the grid to the used part of the active sheet and redraws it.</summary>
        private void RefreshView()
        {
            if (updateLevel > 0) return;
            WorksheetImpl sheet = document.ActiveSheet;
            CellRange used = sheet.GetUsedRange();
            // The grid covers only the used range plus a margin, not the full sheet DevExpress
            // shows: a used range ending at column index 30 and row index 80 gives max(26, 40) =
            // 40 columns and max(100, 130) = 130 rows.
            int columns = Math.Max(26, used.RightColumnIndex + 10);
            int rows = Math.Max(100, used.BottomRowIndex + 50);
            if (grid.ColumnCount != columns)
            {
                grid.ColumnCount = columns;
                for (int c = 0; c < columns; c++)
                {
                    grid.Columns[c].HeaderText = A1.ColumnName(c);
                    grid.Columns[c].SortMode = DataGridViewColumnSortMode.NotSortable;
                }
            }
            if (grid.RowCount != rows)
            {
                grid.RowCount = rows;
                grid.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            }
            RefreshTabs();
            grid.Invalidate();
        }

        private void RefreshTabs()
        {
            sheetTabs.Items.Clear();
            foreach (WorksheetImpl sheet in document.SheetList)
            {
                if (!sheet.Visible) continue;
                ToolStripButton tab = new ToolStripButton(sheet.Name) { Checked = sheet == document.ActiveSheet };
                tab.Click += (s, e) =>
                {
                    document.Worksheets.ActiveWorksheet = sheet;
                    RaiseSelectionChanged();
                };
                sheetTabs.Items.Add(tab);
            }
        }

        private void ShowSelection()
        {
            RefreshView();
            RangeImpl selection = (RangeImpl)document.ActiveSheet.Selection;
            if (selection.Top >= grid.RowCount || selection.Left >= grid.ColumnCount) return;
            settingSelection = true;
            try
            {
                grid.CurrentCell = grid[selection.Left, selection.Top];
                grid.ClearSelection();
                for (int r = selection.Top; r <= Math.Min(selection.Bottom, grid.RowCount - 1); r++)
                    for (int c = selection.Left; c <= Math.Min(selection.Right, grid.ColumnCount - 1); c++)
                        grid[c, r].Selected = true;
            }
            finally
            {
                settingSelection = false;
            }
            RaiseSelectionChanged();
        }

        private void Grid_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            CellValue value = document.ActiveSheet.GetValue(e.RowIndex, e.ColumnIndex);
            // Numbers show in general format with ten significant digits (G10), and the cell's
            // number format is not applied, unlike DevExpress.
            e.Value = value.IsNumeric && !value.IsDateTime ? value.NumericValue.ToString("G10", CultureInfo.CurrentCulture) : value.ToString();
        }

        /// <summary>The text a cell shows while it is edited: its formula, else its value.</summary>
        internal string GetEditText(int row, int column)
        {
            WorksheetImpl sheet = document.ActiveSheet;
            CellData data = sheet.GetData(row, column);
            if (data == null) return string.Empty;
            if (data.Formula != null) return "=" + data.Formula;
            return data.Value.IsNumeric && !data.Value.IsDateTime ? data.Value.NumericValue.ToString("R", CultureInfo.CurrentCulture) : data.Value.ToString();
        }

        private void Grid_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            TextBox box = e.Control as TextBox;
            if (box != null && grid.CurrentCell != null) box.Text = GetEditText(grid.CurrentCell.RowIndex, grid.CurrentCell.ColumnIndex);
        }

        private void Grid_CellValuePushed(object sender, DataGridViewCellValueEventArgs e)
        {
            SetCellText(e.RowIndex, e.ColumnIndex, e.Value == null ? string.Empty : e.Value.ToString());
        }

        /// <summary>Enters text into a cell as typing does: "=..." is a formula, anything else a value.</summary>
        internal void SetCellText(int row, int column, string text)
        {
            Cell cell = document.ActiveSheet[row, column];
            if (text.StartsWith("=") && text.Length > 1) cell.Formula = text;
            else cell.SetValue(Calculation.ParseTypedValue(text));
            if (document.AutomaticCalculation) document.Calculate();
            else document.CalculateCell(document.ActiveSheet, row, column);
            CellEndEditEventHandler handler = CellEndEdit;
            if (handler != null) handler(this, new SpreadsheetCellValidatingEventArgs(cell));
            grid.Invalidate();
        }

        private void Grid_SelectionChanged(object sender, EventArgs e)
        {
            if (settingSelection) return;
            List<DataGridViewCell> cells = grid.SelectedCells.Cast<DataGridViewCell>().ToList();
            if (cells.Count == 0) return;
            WorksheetImpl sheet = document.ActiveSheet;
            // Separate selected areas collapse into one bounding rectangle, whereas DevExpress
            // keeps multi-area selections; for example, cells B2 and D5 alone select B2:D5.
            sheet.SetSelectionFromView(new RangeImpl(sheet, cells.Min(c => c.RowIndex), cells.Min(c => c.ColumnIndex),
                cells.Max(c => c.RowIndex), cells.Max(c => c.ColumnIndex)));
            RaiseSelectionChanged();
        }

        private void RaiseSelectionChanged()
        {
            EventHandler handler = SelectionChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }

    /// <summary>Shows the selected cell's reference and formula; Enter puts the edited text into the cell.</summary>
    public class SpreadsheetFormulaBar : Control
    {
        private readonly Label reference = new Label { Dock = DockStyle.Left, Width = 80, TextAlign = ContentAlignment.MiddleLeft };
        private readonly TextBox formula = new TextBox { Dock = DockStyle.Fill };
        private SpreadsheetControl control;

        public SpreadsheetFormulaBar()
        {
            Controls.Add(formula);
            Controls.Add(reference);
            Height = formula.PreferredHeight;
            formula.KeyDown += (s, e) =>
            {
                if (e.KeyCode != Keys.Enter || control == null) return;
                CellRange cell = control.ActiveWorksheet.SelectedCell;
                control.SetCellText(cell.TopRowIndex, cell.LeftColumnIndex, formula.Text);
                e.SuppressKeyPress = true;
            };
        }

        public SpreadsheetControl SpreadsheetControl
        {
            get { return control; }
            set
            {
                if (control != null)
                {
                    control.SelectionChanged -= Control_SelectionChanged;
                    control.CellEndEdit -= Control_CellEndEdit;
                }
                control = value;
                if (control != null)
                {
                    control.SelectionChanged += Control_SelectionChanged;
                    control.CellEndEdit += Control_CellEndEdit;
                    ShowCell();
                }
            }
        }

        private void Control_SelectionChanged(object sender, EventArgs e) { ShowCell(); }
        private void Control_CellEndEdit(object sender, SpreadsheetCellValidatingEventArgs e) { ShowCell(); }

        private void ShowCell()
        {
            CellRange cell = control.ActiveWorksheet.SelectedCell;
            reference.Text = cell.GetReferenceA1();
            formula.Text = control.GetEditText(cell.TopRowIndex, cell.LeftColumnIndex);
        }
    }
}

namespace DevExpress.XtraSpreadsheet.Commands
{
    public enum SpreadsheetCommandId { FileSave, FileSaveAs }

    public abstract class SpreadsheetCommand
    {
        protected SpreadsheetCommand(ISpreadsheetControl control) { Control = control; }
        internal ISpreadsheetControl Control { get; private set; }
        public virtual void Execute() { ExecuteCore(); }
        protected virtual void ExecuteCore() { }
    }

    public class SaveDocumentCommand : SpreadsheetCommand
    {
        public SaveDocumentCommand(ISpreadsheetControl control) : base(control) { }
        protected override void ExecuteCore()
        {
            SpreadsheetControl control = Control as SpreadsheetControl;
            if (control != null) control.SaveDocument();
        }
    }

    public class SaveDocumentAsCommand : SpreadsheetCommand
    {
        public SaveDocumentAsCommand(ISpreadsheetControl control) : base(control) { }
        protected override void ExecuteCore()
        {
            SpreadsheetControl control = Control as SpreadsheetControl;
            if (control != null) control.SaveDocumentAs();
        }
    }
}

namespace DevExpress.XtraSpreadsheet.Services
{
    public interface ISpreadsheetCommandFactoryService
    {
        SpreadsheetCommand CreateCommand(SpreadsheetCommandId id);
    }

    public class SpreadsheetCommandFactoryServiceWrapper : ISpreadsheetCommandFactoryService
    {
        private readonly ISpreadsheetCommandFactoryService service;
        public SpreadsheetCommandFactoryServiceWrapper(ISpreadsheetCommandFactoryService service) { this.service = service; }
        public virtual SpreadsheetCommand CreateCommand(SpreadsheetCommandId id) { return service == null ? null : service.CreateCommand(id); }
    }

    internal sealed class SpreadsheetCommandFactoryService : ISpreadsheetCommandFactoryService
    {
        private readonly SpreadsheetControl control;
        public SpreadsheetCommandFactoryService(SpreadsheetControl control) { this.control = control; }
        public SpreadsheetCommand CreateCommand(SpreadsheetCommandId id)
        {
            switch (id)
            {
                case SpreadsheetCommandId.FileSave: return new SaveDocumentCommand(control);
                case SpreadsheetCommandId.FileSaveAs: return new SaveDocumentAsCommand(control);
                // The factory knows only FileSave and FileSaveAs, while DevExpress's factory
                // covers its full command set.
                default: return null;
            }
        }
    }
}
