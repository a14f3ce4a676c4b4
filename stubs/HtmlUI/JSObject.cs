// Stand-in for the NanUI/ChromiumFX browser: JSObject and JSFunctionAttribute, the C# objects the page sees as window properties.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Chromium.Remote;
using Chromium.Remote.Event;
using Chromium.WebBrowser.Base;
using Newtonsoft.Json.Linq;

namespace Chromium.WebBrowser
{
    /// <summary>
    /// An object the page sees: named functions and child objects. When it becomes reachable from a browser's
    /// GlobalObject it is registered: <see cref="VisitRemoteObject"/> is called once for each member (and for each
    /// member added later), and only members passed on to <see cref="VisitObject"/> can be called by the page.
    /// </summary>
    public class JSObject : JSProperty, IEnumerable
    {
        private static int lastObjectId;
        private readonly object sync = new object();
        private readonly Dictionary<string, JSProperty> members = new Dictionary<string, JSProperty>();
        private readonly HashSet<string> exposed = new HashSet<string>();
        private BrowserCore browser;
        private int objectId;

        public JSObject()
        {
        }

        internal override bool IsFunction => false;

        /// <summary>Adds a function whose calls raise its Execute event.</summary>
        public JSFunction AddFunction(string name)
        {
            var function = new JSFunction();
            AddMember(name, function);
            return function;
        }

        /// <summary>Adds a child object.</summary>
        public void Add(string name, JSObject obj)
        {
            AddMember(name, obj);
        }

        /// <summary>Adds a function that calls <paramref name="function"/>, converting each argument to its parameter type.</summary>
        public void Add(string name, Delegate function)
        {
            if (function == null) throw new ArgumentNullException(nameof(function));
            AddMember(name, new JSNativeFunction(function, function.GetType().GetMethod("Invoke")));
        }

        /// <summary>Adds a function handled by <paramref name="handler"/> (the page does not wait for a return value).</summary>
        public void RegisterAsyncJsFunction(string name, CfrV8HandlerExecuteEventHandler handler)
        {
            AddFunction(name).Execute += handler;
        }

        /// <summary>Runs a script on the page of the browser this object is registered with; false when not registered.</summary>
        public bool ExecuteJavascript(string code)
        {
            BrowserCore owner = browser;
            return owner != null && owner.ExecuteJavascript(code);
        }

        /// <summary>Called once per member on registration; the default exposes every member.</summary>
        protected virtual void VisitRemoteObject(int objectId, string name, bool isFunction)
        {
            VisitObject(objectId, name, isFunction);
        }

        /// <summary>Exposes the member <paramref name="name"/> to the page (a child object is registered in turn).</summary>
        protected void VisitObject(int objectId, string name, bool isFunction)
        {
            JSProperty member;
            lock (sync)
            {
                if (name == null || !members.TryGetValue(name, out member)) return;
                exposed.Add(name);
            }
            (member as JSObject)?.Register(browser);
        }

        /// <summary>Enumerates the member names.</summary>
        public IEnumerator GetEnumerator()
        {
            lock (sync) return members.Keys.ToList().GetEnumerator();
        }

        internal JSProperty GetMember(string name)
        {
            lock (sync) return exposed.Contains(name) && members.TryGetValue(name, out JSProperty member) ? member : null;
        }

        internal void Register(BrowserCore owner)
        {
            List<KeyValuePair<string, JSProperty>> toVisit;
            lock (sync)
            {
                if (browser != null || owner == null) return;
                browser = owner;
                objectId = Interlocked.Increment(ref lastObjectId);
                for (Type type = GetType(); type != typeof(JSObject); type = type.BaseType)
                {
                    const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                    foreach (MethodInfo method in type.GetMethods(flags))
                    {
                        var attribute = method.GetCustomAttribute<JSFunctionAttribute>();
                        if (attribute != null && !members.ContainsKey(attribute.Name))
                            members[attribute.Name] = new JSNativeFunction(this, method);
                    }
                }
                toVisit = members.ToList();
            }
            foreach (var member in toVisit)
                VisitRemoteObject(objectId, member.Key, member.Value.IsFunction);
        }

        private void AddMember(string name, JSProperty member)
        {
            if (name == null) throw new ArgumentNullException(nameof(name));
            if (member == null) throw new ArgumentNullException(nameof(member));
            bool registered;
            lock (sync)
            {
                members[name] = member;
                exposed.Remove(name);
                registered = browser != null;
            }
            if (registered) VisitRemoteObject(objectId, name, member.IsFunction);
        }
    }

    /// <summary>Makes a method of a JSObject subclass a function the page can call under <see cref="Name"/>.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class JSFunctionAttribute : Attribute
    {
        public JSFunctionAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    /// <summary>A C# method (a delegate's Invoke or a [JSFunction] method) callable from the page.</summary>
    internal sealed class JSNativeFunction : JSProperty
    {
        private readonly object target;
        private readonly MethodInfo method;

        internal JSNativeFunction(object target, MethodInfo method)
        {
            this.target = target;
            this.method = method;
        }

        internal override bool IsFunction => true;

        internal object Invoke(JArray arguments)
        {
            ParameterInfo[] parameters = method.GetParameters();
            var values = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
                values[i] = Convert(i < arguments.Count ? arguments[i] : null, parameters[i].ParameterType);
            try
            {
                return method.Invoke(target, values);
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }

        private static object Convert(JToken token, Type type)
        {
            if (token == null || token.Type == JTokenType.Null || token.Type == JTokenType.Undefined)
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(token)) return token;
            return token.ToObject(type);
        }
    }
}
