// Stand-in for the host designer's ElementModel, the saved form of a design component: its own
// properties, and read back from saved JSON, every other property kept by name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SelviRa.Model.ExportModel
{
    public class ElementModel
    {
        [JsonExtensionData]
        private IDictionary<string, JToken> otherProperties = new Dictionary<string, JToken>();

        public string Guid { get; set; }
        public string Name { get; set; }

        [JsonIgnore]
        public List<string> Keys
        {
            get { return OwnProperties().Select(x => x.Name).Concat(otherProperties.Keys).ToList(); }
        }

        public object this[string name]
        {
            get { return GetProperty<object>(name); }
            set { SetProperty(name, value); }
        }

        public T GetProperty<T>(string name)
        {
            PropertyInfo property = OwnProperties().FirstOrDefault(x => x.Name == name);
            JToken token;
            object value = property != null ? property.GetValue(this)
                : otherProperties.TryGetValue(name, out token) ? token : null;
            return value == null ? default(T) : (T)ConvertTo(value, typeof(T));
        }

        public void SetProperty(string name, object value)
        {
            PropertyInfo property = OwnProperties().FirstOrDefault(x => x.Name == name);
            if (property != null)
            {
                property.SetValue(this, value == null ? null : ConvertTo(value, property.PropertyType));
            }
            else
            {
                otherProperties[name] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
            }
        }

        private IEnumerable<PropertyInfo> OwnProperties()
        {
            return GetType().GetProperties().Where(x => x.CanWrite && x.GetIndexParameters().Length == 0);
        }

        private static object ConvertTo(object value, Type type)
        {
            if (type.IsInstanceOfType(value))
            {
                return value;
            }
            return (value as JToken ?? JToken.FromObject(value)).ToObject(type);
        }
    }
}
