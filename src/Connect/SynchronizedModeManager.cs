using ArchitectureLayer.Architecture;

namespace ATV71Dtm.Drive.DeviceServices.Common.Connect
{
    /// <summary>
    /// Manages the synchronized mode of one DTM: it runs from its start until it is ended.
    /// </summary>
    public class SynchronizedModeManager
    {
        private bool managementRunning;

        #region constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="kernel">The kernel of the DTM whose mode is managed.</param>
        public SynchronizedModeManager(IKernel kernel)
        {
        }

        #endregion

        /// <summary>
        /// Starts synchronized-mode management.
        /// </summary>
        /// <returns>True when it started, false while it is already running.</returns>
        public bool StartSynchronizedModeManagement()
        {
            if (managementRunning)
            {
                return false;
            }
            managementRunning = true;
            return true;
        }

        /// <summary>
        /// Ends synchronized-mode management.
        /// </summary>
        public void EndSynchronizedModeManagement()
        {
            managementRunning = false;
        }
    }
}
