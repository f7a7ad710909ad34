/*
 * Shares one log4net logger, named ServiceLogger, across the whole process.
 */
using log4net;

namespace WingSALD_II.Logger
{
    public static class Loggers
    {
        public static readonly ILog ServiceLogger = LogManager.GetLogger("ServiceLogger");
    }
}
