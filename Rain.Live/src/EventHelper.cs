using System;
using System.Reflection;

namespace Rain.Live
{
    /// <summary>
    /// Binds the wrappers' private Do... methods to the events of the SDK wrapper objects.
    /// </summary>
    internal static class EventHelper
    {
        /// <summary>
        /// Instance members of either visibility, so the private Do... handlers and the non-public
        /// field behind an event are found. Static members are not matched.
        /// </summary>
        private const BindingFlags MemberFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// Adds target's method methodName (made generic with typeArg where it is generic)
        /// as a handler of event eventName of instance.
        /// </summary>
        internal static void AddEventHandler(Type type, string eventName, object instance, object target, string methodName, Type typeArg = null)
        {
            EventInfo eventInfo = type.GetEvent(eventName, MemberFlags);
            MethodInfo method = target.GetType().GetMethod(methodName, MemberFlags);
            // A generic handler has to be closed over typeArg before it can be bound. If typeArg
            // is null here, MakeGenericMethod throws.
            if (method.IsGenericMethodDefinition)
            {
                method = method.MakeGenericMethod(typeArg);
            }
            // The handler's signature must fit the event's delegate type, or CreateDelegate
            // throws.
            eventInfo.AddEventHandler(instance, Delegate.CreateDelegate(eventInfo.EventHandlerType, target, method));
        }

        /// <summary>
        /// Removes every handler of event eventName of target, where target is of that type.
        /// </summary>
        internal static void ClearEventHandler(Type type, string eventName, object target)
        {
            // A field-like event keeps its handlers in a field of the same name. Setting that
            // field to null drops every subscriber at once. Nothing happens when no such field
            // exists or target is not of type.
            FieldInfo field = type.GetField(eventName, MemberFlags);
            if (field != null && type.IsInstanceOfType(target))
            {
                field.SetValue(target, null);
            }
        }
    }
}
