// Stand-in for the Windows Runtime's Windows.Data.Json, handing on to System.Text.Json.
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Windows.Data.Json
{
    public sealed class JsonValue
    {
        private JsonValue(JsonNode node)
        {
            Node = node;
        }

        internal JsonNode Node { get; }

        public static JsonValue CreateStringValue(string input)
        {
            return new JsonValue(System.Text.Json.Nodes.JsonValue.Create(input));
        }

        public static JsonValue CreateNumberValue(double input)
        {
            return new JsonValue(System.Text.Json.Nodes.JsonValue.Create(input));
        }

        public static JsonValue CreateBooleanValue(bool input)
        {
            return new JsonValue(System.Text.Json.Nodes.JsonValue.Create(input));
        }
    }

    public sealed class JsonObject
    {
        // Compact, and non-ASCII letters are written as they are rather than as \u escapes.
        private static readonly JsonSerializerOptions stringifyOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        private readonly System.Text.Json.Nodes.JsonObject node = new System.Text.Json.Nodes.JsonObject();

        /// <summary>
        /// Takes only a JsonValue here, where Windows.Data.Json takes any IJsonValue, so an object
        /// or array cannot be nested through this stub.
        /// </summary>
        public void SetNamedValue(string name, JsonValue value)
        {
            node[name] = value.Node;
        }

        public string Stringify()
        {
            return node.ToJsonString(stringifyOptions);
        }
    }
}
