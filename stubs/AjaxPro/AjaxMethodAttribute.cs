// Stand-in for AjaxPro.AjaxMethodAttribute and AjaxPro.HttpSessionStateRequirement of the AjaxPro.2 library:
// marks a method that page script may call through AjaxHandlerFactory, and says what session it needs.
using System;

namespace AjaxPro
{
    public enum HttpSessionStateRequirement
    {
        None,
        Read,
        ReadWrite
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class AjaxMethodAttribute : Attribute
    {
        private readonly HttpSessionStateRequirement requireSessionState;

        public AjaxMethodAttribute(HttpSessionStateRequirement requireSessionState)
        {
            this.requireSessionState = requireSessionState;
        }

        public HttpSessionStateRequirement RequireSessionState
        {
            get { return requireSessionState; }
        }
    }
}
