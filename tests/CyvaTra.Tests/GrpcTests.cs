/*
 * Starts the program's gRPC service against a UI thread set up the way embedded mode sets it up.
 * It then asks the service to open a saved one-cell workbook with simulation settings, and checks
 * the session's static fields, the window and the loaded value. The order matters: the workbook is
 * saved first, the UI thread's message loop must run before the gRPC call, and cleanup ends that
 * loop and resets the static flag.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using CyvaTra;
using DevExpress.Spreadsheet;
using Grpc.Core;
using ModelRisk_StandAlone;
using ModelRisk_StandAlone.GRPC;
using TamaraSpreadsheetService;
using Xunit;

namespace CyvaTra.Tests
{
    public class GrpcTests
    {
        // Embedded mode: a host opens a workbook in the hidden main window through the gRPC service,
        // on the host and port of this test assembly's App.config.
        [Fact]
        public void WindowOpenParam_OpensTheWorkbookWithTheGivenSettings()
        {
            // The GUID keeps each run's file apart; the finally block deletes it.
            string path = Path.Combine(Path.GetTempPath(), "grpc_test_" + Guid.NewGuid().ToString("N") + ".xlsx");
            var book = new Workbook();
            // After the open, this value is read back from the session workbook to show the file
            // itself was loaded.
            book.Worksheets[0].Cells["A1"].Value = 42;
            book.SaveDocument(path, DocumentFormat.Xlsx);

            // The UI thread as Program.Main sets it up with /TAM: the main window hidden, the
            // service invoking on a form of its own.
            var ready = new ManualResetEventSlim();
            // An exception on the UI thread cannot fail the test there, so it is kept and asserted
            // after ready.
            Exception uiError = null;
            var ui = new Thread(() =>
            {
                try
                {
                    Program.m_bForTam = true;
                    Program.m_Session = new SessionOptions();
                    Program.m_MainWnd = new FormMain();
                    Program.m_GlobalForm = new Form();
                    // Reading Handle creates the window handle, which Invoke needs.
                    IntPtr hWnd = Program.m_GlobalForm.Handle;
                }
                catch (Exception ex) { uiError = ex; }
                // Set before Application.Run, which blocks, and also on failure, so ready.Wait
                // never hangs.
                ready.Set();
                if (uiError == null)
                    Application.Run();
            });
            ui.SetApartmentState(ApartmentState.STA);
            // A background thread cannot keep the test process alive if its loop is left running.
            ui.IsBackground = true;
            ui.Start();
            ready.Wait();
            Assert.Null(uiError);
            // The host's first call comes once the UI thread's message loop runs.
            Program.m_GlobalForm.Invoke(new MethodInvoker(() => { }));

            var channel = new Channel(ConfigUtils.GRPCHost, ConfigUtils.GRPCPort, ChannelCredentials.Insecure);
            try
            {
                SpreadsheetServiceHelper.GRPCServerStart();
                var client = new TamaraSpreadsheet.TamaraSpreadsheetClient(channel);
                var request = new RequestWithParams { Path = path, Simulations = 3, Samples = 250, ShowWnd = true, SimulationVisible = true };
                request.Names.Add("Base");

                // The deadline bounds the wait if the UI thread never answers.
                Reply reply = client.WindowOpenParam(request, deadline: DateTime.UtcNow.AddSeconds(60));

                Assert.Equal("Done", reply.Message);
                Assert.Equal(path, SessionOptions.m_WorkbookPath);
                Assert.Equal(3, SessionOptions.m_Simulations);
                Assert.Equal(250, SessionOptions.m_Samples);
                // Form state is read on the thread that owns the forms.
                Program.m_GlobalForm.Invoke(new MethodInvoker(() =>
                {
                    Assert.True(Program.m_MainWnd.Visible);
                    Assert.Equal(42.0, SessionOptions.m_Workbook.Worksheets[0].Cells["A1"].Value.NumericValue);
                }));
            }
            finally
            {
                channel.ShutdownAsync().Wait();
                Program.m_GlobalForm?.Invoke(new MethodInvoker(() =>
                {
                    Program.m_MainWnd?.Hide();
                    // Ends the message loop started by Application.Run.
                    Application.ExitThread();
                }));
                Program.m_bForTam = false;
                File.Delete(path);
            }
        }
    }
}
