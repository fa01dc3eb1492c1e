/*
 * Holds a static log4net logger and one static PropertyContextManager that the NAnt tasks here
 * share. Because both are static, stacks and contexts registered by one task remain visible to the
 * tasks that run after it in the same process.
 */
using NAnt.Core;

namespace LanlaTec.PropertiesManagement.NAnt.Tasks {
    public class NAntPropertyContextManager {
        private static log4net.ILog _logger =  log4net.LogManager.GetLogger(typeof(NAntPropertyContextManager));

        private static PropertyContextManager _instance = new PropertyContextManager();
        public static log4net.ILog Logger {
            get { return _logger; }
        }

        public static PropertyContextManager Instance {
            get { return _instance; }
        }
    }
}
