// The usings that the program and its function library take as implicit (C# 10 implicit usings of a WinForms project).
global using System;
global using System.Collections.Generic;
global using System.IO;
global using System.Linq;
global using System.Net.Http;
global using System.Threading;
global using System.Threading.Tasks;
global using System.Drawing;
global using System.Windows.Forms;
global using DevExpress.Spreadsheet;
global using ParameterInfo = DevExpress.Spreadsheet.Functions.ParameterInfo;
global using ParameterAttributes = DevExpress.Spreadsheet.Functions.ParameterAttributes;
// Local_Utils and Utils are one class (CyvaTra.Utils, in src/CyvaTra/Local_Utils.cs).
global using Local_Utils = CyvaTra.Utils;
// FormMain.DocumentAndSimulation.cs calls the native dialogs unqualified, as FormMain.RibbonCommands.cs imports them.
global using static ModelRisk_StandAlone.LibForm;
