/*
 * Exposes a gRPC service that lets another process open the spreadsheet window, optionally with
 * parameters, or close the application. Each RPC hands its work to a static helper and replies
 * "Done". The window calls are marshalled onto the UI thread through the global form. Close is
 * deferred so the reply can go out before the process exits. The server is started from configured
 * host and port values.
 */
using Grpc.Core;
using Microsoft.Extensions.Logging;
using CyvaTra;
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ModelRisk_StandAlone.GRPC
{
    /// <summary>
    /// Each handler logs its action, runs the matching helper and returns a completed task; no
    /// handler awaits anything.
    /// </summary>
    public class SpreadsheetService : TamaraSpreadsheetService.TamaraSpreadsheet.TamaraSpreadsheetBase
    {
        public override Task<TamaraSpreadsheetService.Reply> WindowOpen(TamaraSpreadsheetService.Request request, ServerCallContext context)
        {
            LogHelper.Logger?.LogInformation("Opening spreadsheet");
            SpreadsheetServiceHelper.OpenMainWindow();
            return Task.FromResult(new TamaraSpreadsheetService.Reply
            {
                Message = Messages.Done.ToString(),
            });
        }
        public override Task<TamaraSpreadsheetService.Reply> WindowOpenParam(TamaraSpreadsheetService.RequestWithParams request, ServerCallContext context)
        {
            LogHelper.Logger?.LogInformation("Opening spreadsheet with params");
            SpreadsheetServiceHelper.OpenMainWindow(request);
            return Task.FromResult(new TamaraSpreadsheetService.Reply
            {
                Message = Messages.Done.ToString(),
            });
        }

        public override Task<TamaraSpreadsheetService.Reply> ApplicationClose(TamaraSpreadsheetService.Request request, ServerCallContext context)
        {
            LogHelper.Logger?.LogInformation("Closing spreadsheet");
            SpreadsheetServiceHelper.CloseApplication();
            return Task.FromResult(new TamaraSpreadsheetService.Reply
            {
                Message = Messages.Done.ToString(),
            });
        }

     
    }

    public static class SpreadsheetServiceHelper
    {
        public static void OpenMainWindow()
        {
            // Invoke runs the lambda on the global form's UI thread and blocks the gRPC thread
            // until it finishes. The reply is therefore sent only after the window has been
            // opened.
            CyvaTra.Program.m_GlobalForm.Invoke(new MethodInvoker(() =>
            {
                CyvaTra.Program.m_MainWnd.OpenThis();
                // Setting TopMost on and then off brings the window to the front without leaving
                // it pinned above other windows.
                CyvaTra.Program.m_MainWnd.TopMost = true;
                CyvaTra.Program.m_MainWnd.TopMost = false;
            }));
        }
        public static void OpenMainWindow(TamaraSpreadsheetService.RequestWithParams request)
        {
            CyvaTra.Program.m_GlobalForm.Invoke(new MethodInvoker(() =>
            {
                CyvaTra.Program.m_MainWnd.OpenThisParams(request);
                CyvaTra.Program.m_MainWnd.TopMost = true;
                CyvaTra.Program.m_MainWnd.TopMost = false;
            }));
        }
        /// <summary>
        /// The method returns at once, so ApplicationClose can send its reply before the exit runs
        /// on the background thread.
        /// </summary>
        public static void CloseApplication()
        {
            // Create a new thread that will stop the application after 0.5 second
            var thread = new Thread(() =>
            {
                Thread.Sleep(500);
                Environment.Exit(0);
            });
            thread.Start();
        }
        public static void GRPCServerStart()
        {
            int port = ConfigUtils.GRPCPort;
            string host = ConfigUtils.GRPCHost;

            try
            {
                // The port is bound without TLS, using the configured host and port.
                Grpc.Core.Server server = new Grpc.Core.Server
                {
                    Services = { TamaraSpreadsheetService.TamaraSpreadsheet.BindService(new SpreadsheetService()) },
                    Ports = { new ServerPort(host, port, ServerCredentials.Insecure) }
                };
                server.Start();
                LogHelper.Logger?.LogInformation("GRPC server started");
            }
            catch (Exception ex)
            {
                // A start failure is only logged. The application keeps running without a gRPC
                // endpoint.
                LogHelper.Logger?.LogError(ex, $"Message: {ex.Message}; \n Stack trace: {ex.StackTrace}.");
            }
        }
    }
}
