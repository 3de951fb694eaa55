// Stand-in for Unity.WebApi's UnityDependencyResolver: Web API asks it for its controllers and services,
// and it answers from the Unity container (null, or no instances, for a type the container cannot build).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http.Dependencies;

namespace Unity.WebApi
{
    public class UnityDependencyResolver : IDependencyResolver
    {
        private readonly IUnityContainer container;

        public UnityDependencyResolver(IUnityContainer container)
        {
            this.container = container ?? throw new ArgumentNullException(nameof(container));
        }

        public object GetService(Type serviceType)
        {
            // Web API asks for its own services first; an interface nobody registered is left to its default.
            if ((serviceType.IsInterface || serviceType.IsAbstract) && !container.IsRegistered(serviceType))
                return null;

            try
            {
                return container.Resolve(serviceType);
            }
            catch (ResolutionFailedException)
            {
                return null;
            }
        }

        public IEnumerable<object> GetServices(Type serviceType)
        {
            try
            {
                return container.ResolveAll(serviceType).ToList();
            }
            catch (ResolutionFailedException)
            {
                return Enumerable.Empty<object>();
            }
        }

        // Each request gets a child container, disposed with the request.
        public IDependencyScope BeginScope() => new UnityDependencyResolver(container.CreateChildContainer());

        public void Dispose() => container.Dispose();
    }
}
