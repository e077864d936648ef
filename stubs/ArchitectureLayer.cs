// Stand-in for the drive-configuration host's ArchitectureLayer framework (kernel, elements provider,
// service attributes and service base classes), which cannot be had here. Members the services call only.
using System;
using System.Collections.Generic;

namespace ArchitectureLayer.Architecture
{
    /// <summary>
    /// The kernel of one DTM: its domain id and the elements registered for it.
    /// </summary>
    public interface IKernel
    {
        /// <summary>
        /// Id of the DTM's domain.
        /// </summary>
        string DomainId { get; }

        /// <summary>
        /// Gives the elements of the DTM by path.
        /// </summary>
        ElementsProvider ElementsProvider { get; }
    }

    /// <summary>
    /// The kernel that the host creates for one DTM.
    /// </summary>
    public class Kernel : IKernel
    {
        #region constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="domainId">Id of the DTM's domain.</param>
        public Kernel(string domainId)
        {
            DomainId = domainId;
        }

        #endregion

        #region properties

        /// <inheritdoc/>
        public string DomainId { get; private set; }

        /// <inheritdoc/>
        public ElementsProvider ElementsProvider { get; } = new ElementsProvider();

        #endregion
    }

    /// <summary>
    /// Holds the elements that the host registers, by path.
    /// </summary>
    public class ElementsProvider
    {
        private readonly Dictionary<string, object> elements = new Dictionary<string, object>();

        /// <summary>
        /// Registers an element under a path.
        /// </summary>
        public void Register(string path, object element)
        {
            elements[path] = element;
        }

        /// <summary>
        /// Returns the element registered under the path.
        /// </summary>
        public T GetElement<T>(string path)
        {
            return (T)elements[path];
        }
    }
}

namespace ArchitectureLayer.Architecture.Attributes
{
    /// <summary>
    /// Marks whether a service is the default one of its kind; the stand-in host does not read it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DefaultServiceAttribute : Attribute
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="isDefault">True for the default service.</param>
        public DefaultServiceAttribute(bool isDefault)
        {
        }
    }
}

namespace ArchitectureLayer.Services
{
    using ArchitectureLayer.Architecture;

    /// <summary>
    /// What owns services: a device, with the kernel of its DTM.
    /// </summary>
    public interface IServiceOwner
    {
        /// <summary>
        /// The kernel of the owner's DTM.
        /// </summary>
        IKernel Kernel { get; }
    }

    /// <summary>
    /// Common base of the services: keeps the kernel of its owner.
    /// </summary>
    public abstract class Service
    {
        /// <summary>
        /// The kernel of the owner's DTM.
        /// </summary>
        protected IKernel kernel;

        /// <summary>
        /// Constructor.
        /// </summary>
        protected Service(IServiceOwner owner)
        {
            kernel = owner.Kernel;
        }
    }

    /// <summary>
    /// A service that the host inits, executes and ends in turn.
    /// </summary>
    public abstract class SynchronousService : Service
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        protected SynchronousService(string serviceId, IServiceOwner owner)
            : base(owner)
        {
            ServiceId = serviceId;
        }

        /// <summary>
        /// Id under which the owner offers the service.
        /// </summary>
        public string ServiceId { get; private set; }

        /// <summary>
        /// Prepares a run; false when the service cannot run.
        /// </summary>
        public virtual bool Init(params object[] arguments)
        {
            return true;
        }

        /// <summary>
        /// Runs the service.
        /// </summary>
        public object[] Execute(params object[] arguments)
        {
            return DoExecute(arguments);
        }

        /// <summary>
        /// Ends a run.
        /// </summary>
        public virtual void End(params object[] arguments)
        {
        }

        /// <summary>
        /// The service's own work.
        /// </summary>
        protected abstract object[] DoExecute(params object[] arguments);
    }
}
