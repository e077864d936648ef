using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ArchitectureLayer.Architecture;
using ATV71Dtm.Services.Common.Common.DtmStorage;

namespace ATV71Dtm.Drive.DeviceServices.Common.Tools
{
    /// <summary>
    /// The communication tools of one service: its own connection to the drive, and the DTM data that the
    /// services of one DTM share.
    /// </summary>
    public abstract class ServiceTools
    {
        #region private fields

        /// <summary>
        /// The DTM data, by key, of each kernel (one kernel is one DTM).
        /// </summary>
        private static readonly ConditionalWeakTable<IKernel, Dictionary<string, object>> dtmData = new ConditionalWeakTable<IKernel, Dictionary<string, object>>();

        #endregion

        #region properties

        /// <summary>
        /// Id of the service's connection; null when it is closed.
        /// </summary>
        public abstract object ConnectionId { get; }

        /// <summary>
        /// True while the service has a connection.
        /// </summary>
        public bool IsConnected
        {
            get { return ConnectionId != null; }
        }

        #endregion

        #region methods

        /// <summary>
        /// Opens the service's connection.
        /// </summary>
        public abstract void Connect();

        /// <summary>
        /// Closes the service's connection.
        /// </summary>
        public abstract void Disconnect();

        /// <summary>
        /// Returns the object kept under key in the DTM data of the kernel, creating it with the creator the
        /// first time.
        /// </summary>
        public static object _GetDtmDataWithCreate(IKernel kernel, string key, IDataParameterLessCreator creator)
        {
            Dictionary<string, object> data = dtmData.GetOrCreateValue(kernel);
            lock (data)
            {
                object value;
                if (!data.TryGetValue(key, out value))
                {
                    value = creator.CreateData();
                    data[key] = value;
                }
                return value;
            }
        }

        #endregion
    }
}
