/*
 * A static logging facade over log4net with one shared logger for the process. The first log call
 * creates the logger under a lock. The logger is named after the type that called the logging
 * method. If Init has not run yet, that first call also sets up a size-rolled text file under
 * local application data. Calling Init(true) before any logging uses XML configuration instead of
 * the file appender.
 */
using log4net;
using log4net.Config;
using System;
using System.Diagnostics;
using System.IO;
using log4net.Appender;
using log4net.Layout;

namespace Thorlabs.Device.Shared.Helper
{
    public class LogHelper
    {

        /// <summary>
        /// Set only by Init, so an explicit Init before the first log call keeps GetLog from
        /// applying the default file setup.
        /// </summary>
        private static bool _hasInit = false;
        private static readonly object _lock = new object();
        private static string _applicationName = "LCC25";

        /// <summary>
        /// One logger for every caller, so its name stays the one taken from the first caller's
        /// type.
        /// </summary>
        private static ILog _log;
        private static ILog GetLog()
        {
            if (_log == null)
            {
                lock (_lock)
                {
                    // Checked again inside the lock so two threads racing on the first call create
                    // only one logger.
                    if (_log == null)
                    {
                        // Frame 0 is GetLog, frame 1 is the level method such as Error, and frame
                        // 2 is its caller; an Error call from ExecutionObject.Invoke gives a
                        // logger named after ExecutionObject.
                        var callerType = new StackTrace(true).GetFrame(2).GetMethod().DeclaringType;
                        _log = LogManager.GetLogger(callerType);
                        if (!_hasInit)
                        {
                            Init();
                        }
                    }
                }
            }
            return _log;
        }

        /// <summary>
        /// Rolls at 100MB and keeps two backups, so about 300MB of logs at most; MinimalLock opens
        /// the file only for each write.
        /// </summary>
        private static void LoadFileAppender()
        {
            // 指定日志文件路径（例如：C:\Users\你的账户\AppData\Local\Thorlabs\程序名\log.txt）
            string logFilePath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Thorlabs" + $@"\{_applicationName}",
                "log.txt");

            // 滚动文件Appender配置
            var appender = new RollingFileAppender
            {
                File = logFilePath,
                AppendToFile = true,
                RollingStyle = RollingFileAppender.RollingMode.Size,
                MaximumFileSize = "100MB",
                MaxSizeRollBackups = 2,
                StaticLogFileName = true,
                ImmediateFlush = true,
                LockingModel = new FileAppender.MinimalLock()
            };

            // 日志格式配置
            var layout = new PatternLayout
            {
                ConversionPattern = "%date{yyyy-MM-dd HH:mm:ss} : [%-5level] ("+ ThorlabsProduct.ProductName  + ") /  %logger : %message%newline"
            };
            layout.ActivateOptions();

            appender.Layout = layout;
            // log4net applies the set options only after ActivateOptions, so the layout and the
            // appender must both be activated before use.
            appender.ActivateOptions();

            // 全局配置日志
            log4net.Config.BasicConfigurator.Configure(appender);
        }

    public static void Init(bool isConfigByXML = false)
        {

            if (isConfigByXML)
                XmlConfigurator.Configure();
            else
                LoadFileAppender();

            _hasInit = true;

        }

        public static void Info(object message)
        {
            GetLog().Info(message);
        }

        public static void Fatal(object message)
        {
            GetLog().Fatal(message);
        }

        public static void Debug(object message)
        {
            GetLog().Debug(message);
        }

        public static void Warn(object message)
        {
            GetLog().Warn(message);
        }


        public static void Error(object message)
        {
            GetLog().Error(message);
        }

        /// <summary>
        /// Hands the exception to log4net together with the message.
        /// </summary>
        public static void Error(object message, Exception e)
        {
            GetLog().Error(message, e);
        }
    }

}
