// Stand-in for the NanUI/ChromiumFX browser: CfrV8Value and the V8 handler event, how page values and calls reach C#.
using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Chromium.Remote
{
    /// <summary>A value passed between the page and C#, held as its JSON.</summary>
    public sealed class CfrV8Value
    {
        private readonly JToken value;

        internal CfrV8Value(JToken value)
        {
            this.value = value ?? JValue.CreateUndefined();
        }

        /// <summary>The value's text: a string as itself, anything else as its JSON.</summary>
        public string StringValue => ToString();

        /// <summary>The value as a number (0 when it is not one).</summary>
        public int IntValue
        {
            get
            {
                switch (value.Type)
                {
                    case JTokenType.Integer: return (int)value.Value<long>();
                    case JTokenType.Float: return (int)value.Value<double>();
                    case JTokenType.Boolean: return value.Value<bool>() ? 1 : 0;
                    case JTokenType.String:
                        double number;
                        return double.TryParse((string)value, NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? (int)number : 0;
                    default: return 0;
                }
            }
        }

        /// <summary>The value's truth as the page sees it.</summary>
        public bool BoolValue
        {
            get
            {
                switch (value.Type)
                {
                    case JTokenType.Boolean: return value.Value<bool>();
                    case JTokenType.Integer:
                    case JTokenType.Float: return value.Value<double>() != 0;
                    case JTokenType.String: return ((string)value).Length > 0;
                    case JTokenType.Null:
                    case JTokenType.Undefined: return false;
                    default: return true;
                }
            }
        }

        public static CfrV8Value CreateBool(bool value) => new CfrV8Value(new JValue(value));

        public static CfrV8Value CreateInt(int value) => new CfrV8Value(new JValue(value));

        public static CfrV8Value CreateString(string value) => new CfrV8Value(value == null ? JValue.CreateNull() : new JValue(value));

        /// <summary>The value's text: a string as itself, an object or array as its JSON, a number or bool as its JSON text.</summary>
        public override string ToString() => value.Type == JTokenType.String ? (string)value : ToJson();

        internal string ToJson() => value.ToString(Formatting.None);
    }
}

namespace Chromium.Remote.Event
{
    /// <summary>Handles a call from the page to a <c>JSFunction</c>.</summary>
    public delegate void CfrV8HandlerExecuteEventHandler(object sender, CfrV8HandlerExecuteEventArgs e);

    /// <summary>One call from the page: its arguments and the value handed back.</summary>
    public class CfrV8HandlerExecuteEventArgs : EventArgs
    {
        internal CfrV8HandlerExecuteEventArgs(CfrV8Value[] arguments)
        {
            Arguments = arguments;
        }

        public CfrV8Value[] Arguments { get; }

        internal CfrV8Value ReturnValue { get; private set; }

        /// <summary>Sets the value the page's call returns.</summary>
        public void SetReturnValue(CfrV8Value value)
        {
            ReturnValue = value;
        }
    }
}
