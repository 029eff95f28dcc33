// Stand-in for the ASP.NET compatibility mode that Mono's WCF lacks: Mono's .svc handler does not
// ask for the session and its operations see no HttpContext. Both pieces are named in Web.config:
// the handler factory for *.svc and the service behaviour "httpContext".
using System;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Web;
using System.Web.SessionState;

namespace Stubs
{
    /// <summary>Hands each .svc request to Mono's own handler, behind one that asks for the session.</summary>
    public class SessionSvcHttpHandlerFactory : IHttpHandlerFactory
    {
        private readonly IHttpHandlerFactory mono = (IHttpHandlerFactory)Activator.CreateInstance(
            typeof(ServiceHost).Assembly.GetType("System.ServiceModel.Channels.SvcHttpHandlerFactory"), true);

        public IHttpHandler GetHandler(HttpContext context, string requestType, string url, string pathTranslated)
        {
            return new SessionHandler(mono.GetHandler(context, requestType, url, pathTranslated));
        }

        public void ReleaseHandler(IHttpHandler handler)
        {
            mono.ReleaseHandler(((SessionHandler)handler).Inner);
        }

        /// <summary>
        /// ASP.NET loads the session only for handlers marked with IRequiresSessionState. In .NET's
        /// WCF, ASP.NET compatibility mode runs the whole request through the ASP.NET pipeline
        /// instead.
        /// </summary>
        private class SessionHandler : IHttpHandler, IRequiresSessionState
        {
            public readonly IHttpHandler Inner;

            public SessionHandler(IHttpHandler inner)
            {
                Inner = inner;
            }

            public bool IsReusable
            {
                get { return false; }
            }

            public void ProcessRequest(HttpContext context)
            {
                Inner.ProcessRequest(context);
            }
        }
    }

    /// <summary>Sets HttpContext.Current to the request's context for the time of each operation.</summary>
    public class HttpContextBehavior : BehaviorExtensionElement, IServiceBehavior, IDispatchMessageInspector
    {
        private const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public override Type BehaviorType
        {
            get { return typeof(HttpContextBehavior); }
        }

        protected override object CreateBehavior()
        {
            return new HttpContextBehavior();
        }

        public void ApplyDispatchBehavior(ServiceDescription description, ServiceHostBase host)
        {
            foreach (ChannelDispatcher channel in host.ChannelDispatchers)
            {
                foreach (EndpointDispatcher endpoint in channel.Endpoints)
                {
                    endpoint.DispatchRuntime.MessageInspectors.Add(this);
                }
            }
        }

        public void AddBindingParameters(ServiceDescription description, ServiceHostBase host, System.Collections.ObjectModel.Collection<ServiceEndpoint> endpoints, BindingParameterCollection parameters) { }

        public void Validate(ServiceDescription description, ServiceHostBase host) { }

        public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
        {
            // In that mode HttpContext.Current holds for the whole request. Here it is set only
            // between this call and BeforeSendReply, and only when none is current. The returned
            // flag tells BeforeSendReply whether to clear it.
            if (HttpContext.Current != null)
            {
                return false;
            }
            object requestContext = OperationContext.Current.RequestContext;
            object context = requestContext.GetType().GetProperty("Context", Any).GetValue(requestContext, null);
            HttpContext.Current = (HttpContext)context.GetType().GetProperty("Source", Any).GetValue(context, null);
            return true;
        }

        public void BeforeSendReply(ref Message reply, object correlationState)
        {
            if ((bool)correlationState)
            {
                HttpContext.Current = null;
            }
        }
    }
}
