/*
 * Exposes one shared ILogger<GlobalLog> through LogHelper.Logger, created when LogHelper is first
 * used. Each GlobalLog builds its own service provider with logging added and loads NLog settings
 * from log.config.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using NLog;

namespace CyvaTra
{
    public static class LogHelper
    {
		public static Microsoft.Extensions.Logging.ILogger<GlobalLog> Logger = new GlobalLog().Logger;
	}

	public class GlobalLog
	{
		public Microsoft.Extensions.Logging.ILogger<GlobalLog> Logger;//声明一个日志记录器
																	 //无需再声明一个私有的、静态的NLog Logger

		public GlobalLog()
		{
			var services = new ServiceCollection();
			services.AddLogging();
			var provider = services.BuildServiceProvider();
			var loggerFactory = provider.GetService<ILoggerFactory>();
			// The configuration is loaded before the logger is fetched.
			NLog.LogManager.Setup().LoadConfigurationFromFile("log.config", true);
			Logger = provider.GetService<ILogger<GlobalLog>>();
		}

	}
}
