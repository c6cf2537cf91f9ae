// Stand-in for the vendor SDK wrapper: how its objects fire their callbacks (their events, raised by name).
using System;
using System.Reflection;

namespace Rain.LiveSDK
{
    internal static class Callbacks
    {
        /// <summary>
        /// Fires event name of source with args; what a handler throws stays on the SDK's side, as on its callback thread.
        /// </summary>
        internal static void Raise(object source, string name, object[] args)
        {
            var handler = (Delegate)source.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(source);
            if (handler != null)
            {
                try { handler.DynamicInvoke(args); }
                catch (TargetInvocationException) { }
            }
        }
    }
}
