// Stands in for the server's model store and the model API that 032 (VelteLix) calls: the models and their
// child objects by tag, with the properties and parameters the API sets, kept in memory. It computes nothing.
// What a call does follows from the signature of the proxy method the client called:
// - a method that returns the object it is called on (label(name), set(name, value), ...) stores its last
//   argument under the method and the arguments before it, and a method that returns a value reads it back
//   (label(), get(name), getString(name), ...);
// - a method that returns another object reaches a child: create(tag, ...) makes one, a tag finds one, and no
//   argument gives the part of that name (param(), study(), geom(), ...), made on first use;
// - remove(tag) and clear() drop children, tags(), size() and index(tag) list them;
// - set(name, expr, descr) of parameters and variables keeps the description for descr(name), and varnames()
//   lists the names set.
// Models are saved as XML to a client path and loaded from one through the client's file transfer, and a
// geometry run asks the client's CAD interface for features whose type is a LiveLink name.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using VelteLix;
using VelteLix.Engine;

namespace Server
{
    class Entity
    {
        public int ModelID;
        public int ObjectID;
        public Type Impl;
        public Entity Parent;
        public readonly Dictionary<string, object> Props = new Dictionary<string, object>();
        public readonly List<Entity> Items = new List<Entity>();
        public readonly Dictionary<string, Entity> Parts = new Dictionary<string, Entity>();

        public string Tag
        {
            get { object tag; return Props.TryGetValue("tag", out tag) ? tag as string : null; }
        }
    }

    class ServerException : Exception
    {
        public ServerException(string message) : base(message) { }
    }

    class ModelStore
    {
        private static readonly Dictionary<Type, int> codes = new Dictionary<Type, int>
        {
            { typeof(string), PrimitiveDataTypeSerializer.STRING }, { typeof(string[]), PrimitiveDataTypeSerializer.STRINGARRAY },
            { typeof(string[][]), PrimitiveDataTypeSerializer.STRINGMATRIX }, { typeof(bool), PrimitiveDataTypeSerializer.BOOLEAN },
            { typeof(bool[]), PrimitiveDataTypeSerializer.BOOLEANARRAY }, { typeof(bool[][]), PrimitiveDataTypeSerializer.BOOLEANMATRIX },
            { typeof(int), PrimitiveDataTypeSerializer.INT }, { typeof(int[]), PrimitiveDataTypeSerializer.INTARRAY },
            { typeof(int[][]), PrimitiveDataTypeSerializer.INTMATRIX }, { typeof(int[][][]), PrimitiveDataTypeSerializer.INTTRIARRAY },
            { typeof(int[][][][]), PrimitiveDataTypeSerializer.INTQUADARRAY }, { typeof(byte[]), PrimitiveDataTypeSerializer.BYTEARRAY },
            { typeof(long), PrimitiveDataTypeSerializer.LONG }, { typeof(double), PrimitiveDataTypeSerializer.DOUBLE },
            { typeof(double[]), PrimitiveDataTypeSerializer.DOUBLEARRAY }, { typeof(double[][]), PrimitiveDataTypeSerializer.DOUBLEMATRIX },
            { typeof(double[][][]), PrimitiveDataTypeSerializer.DOUBLETRIARRAY }, { typeof(double[][][][]), PrimitiveDataTypeSerializer.DOUBLEQUADARRAY },
            { typeof(float[]), PrimitiveDataTypeSerializer.FLOATARRAY }, { typeof(float[][]), PrimitiveDataTypeSerializer.FLOATMATRIX },
            { typeof(char), PrimitiveDataTypeSerializer.CHAR }
        };

        private readonly object sync = new object();
        private readonly Dictionary<int, Entity> objects = new Dictionary<int, Entity>();
        private int lastModelID;
        private int lastObjectID;

        /// <summary>ModelUtil's calls run on this object; its children are the models.</summary>
        public readonly Entity Root = new Entity { Impl = typeof(VelteLix.Util.ModelUtil) };

        public Entity Find(int objectID)
        {
            lock (sync)
            {
                Entity entity;
                if (!objects.TryGetValue(objectID, out entity))
                    throw new ServerException("Object_no_longer_exists");
                return entity;
            }
        }

        /// <summary>Runs an API method and returns an Entity, a value, or null; returnType tells the value's type.</summary>
        public object Call(Session client, Entity self, string method, List<object> args, out Type returnType)
        {
            lock (sync)
            {
                MethodInfo mi = self.Impl.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
                    .FirstOrDefault(m => m.Name == method && Fits(m.GetParameters(), args));
                if (mi == null)
                    throw new ServerException("Unknown_method " + method);
                returnType = mi.ReturnType;
                string tag = args.Count > 0 ? args[0] as string : null;

                if (method == "save" && tag != null && self.Parent == Root)
                {
                    client.SendFile(tag, Encoding.UTF8.GetBytes(Write(self, null).ToString()));
                    return null;
                }
                if ((method == "load" || method == "loadCopy") && self == Root)
                {
                    Entity model = Read(XElement.Parse(Encoding.UTF8.GetString(client.GetFile((string)args[1]))), Root);
                    Root.Items.RemoveAll(m => m.Tag == tag);
                    model.Props["tag"] = tag;
                    Root.Items.Add(model);
                    return model;
                }
                if (method.StartsWith("run") && typeof(GeomSequence).IsAssignableFrom(self.Impl))
                {
                    foreach (Entity feature in self.Items.Concat(self.Parts.Values.SelectMany(p => p.Items)))
                    {
                        object type;
                        if (feature.Props.TryGetValue("type", out type) && type is string && ((string)type).StartsWith("LiveLink"))
                            client.ImportFromCad(feature, (string)type);
                    }
                }
                if (method == "getContainer")
                    return self.Parent;
                if (typeof(PrimitiveModelEntity).IsAssignableFrom(returnType))
                    return Reach(self, mi, args, tag);
                if (returnType == typeof(void))
                {
                    Change(self, method, args, tag);
                    return null;
                }
                return Value(self, method, args, returnType);
            }
        }

        /// <summary>The next element of a list for the client's iterator: null at the end, the size when the list has changed.</summary>
        public object Next(Entity list, int origSize, int item)
        {
            lock (sync)
            {
                if (list.Items.Count != origSize)
                    return list.Items.Count;
                return item < list.Items.Count ? list.Items[item] : null;
            }
        }

        private static bool Fits(ParameterInfo[] parameters, List<object> args)
        {
            if (parameters.Length != args.Count)
                return false;
            for (int i = 0; i < args.Count; i++)
            {
                Type type = parameters[i].ParameterType;
                if (args[i] == null ? type.IsValueType : args[i] is Entity ? !typeof(PrimitiveModelEntity).IsAssignableFrom(type) : type != args[i].GetType())
                    return false;
            }
            return true;
        }

        private Entity Reach(Entity self, MethodInfo mi, List<object> args, string tag)
        {
            Type result = mi.ReturnType;
            if (mi.Name != "create" && result.IsAssignableFrom(self.Impl))
            {
                Change(self, mi.Name, args, tag);
                return self;
            }
            if (mi.Name == "create")
            {
                if (self.Items.Any(e => e.Tag == tag))
                    throw new ServerException("Duplicate_tag " + tag);
                Entity created = New(ImplOf(result), self, tag);
                ParameterInfo[] parameters = mi.GetParameters();
                for (int i = 1; i < args.Count; i++)
                    created.Props[parameters[i].Name] = args[i];
                self.Items.Add(created);
                return created;
            }
            Entity part;
            self.Parts.TryGetValue(mi.Name, out part);
            if (args.Count == 0)
            {
                if (part == null)
                    self.Parts[mi.Name] = part = New(ImplOf(result), self, null);
                return part;
            }
            if (tag != null && args.Count == 1)
            {
                Entity found = (part ?? self).Items.Concat(self.Items).FirstOrDefault(e => e.Tag == tag);
                if (found == null)
                    throw new ServerException("Unknown_tag " + tag);
                return found;
            }
            throw new ServerException("Not_supported_by_the_stand-in_server " + mi.Name);
        }

        private void Change(Entity self, string method, List<object> args, string tag)
        {
            if (method == "remove" && tag != null && args.Count == 1)
            {
                Entity item = self.Items.FirstOrDefault(e => e.Tag == tag);
                if (item != null)
                {
                    self.Items.Remove(item);
                    Forget(item);
                }
                else if (!self.Props.Remove(tag))
                    throw new ServerException("Unknown_tag " + tag);
            }
            else if (method == "clear" && args.Count == 0)
            {
                self.Items.ForEach(Forget);
                self.Items.Clear();
            }
            else if (method == "set" && args.Count == 3 && typeof(ExpressionBase).IsAssignableFrom(self.Impl))
            {
                self.Props[Key(method, args.Take(1))] = args[1];       // set(name, expr, descr)
                self.Props[Key("descr", args.Take(1))] = args[2];
            }
            else if (args.Count > 0)
                self.Props[Key(method, args.Take(args.Count - 1))] = args[args.Count - 1];
        }

        private object Value(Entity self, string method, List<object> args, Type result)
        {
            object value;
            switch (method)
            {
                case "tags": value = self.Items.Select(e => e.Tag).ToArray(); break;
                case "size": value = self.Items.Count; break;
                case "index": value = self.Items.FindIndex(e => e.Tag == (string)args[0]); break;
                case "toString": value = self.Tag; break;
                case "varnames": value = self.Props.Keys.Where(k => !k.Contains("/") && self.Impl.GetMethods().All(m => m.Name != k)).ToArray(); break;
                default: self.Props.TryGetValue(Key(method, args), out value); break;
            }
            return Convert(value, result);
        }

        /// <summary>
        /// The name a value is kept under: the arguments before it, named by the method unless the method is
        /// get/set/evaluate or getX/setX, whose X names it when there are no such arguments.
        /// </summary>
        private static string Key(string method, IEnumerable<object> keys)
        {
            bool accessor = method == "get" || method == "set" || method == "evaluate"
                || method.Length > 3 && (method.StartsWith("get") || method.StartsWith("set")) && char.IsUpper(method[3]);
            string name = !accessor ? method : keys.Any() ? null : method.Substring(3);
            return string.Join("/", new[] { name }.Concat(keys.Select(k => System.Convert.ToString(k, CultureInfo.InvariantCulture))).Where(s => s != null));
        }

        private static object Convert(object value, Type type)
        {
            if (value == null)
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value))
                return value;
            if (type.IsArray)
            {
                Array from = value as Array ?? new[] { value };
                Array to = Array.CreateInstance(type.GetElementType(), from.Length);
                for (int i = 0; i < from.Length; i++)
                    to.SetValue(Convert(from.GetValue(i), type.GetElementType()), i);
                return to;
            }
            try
            {
                return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                throw new ServerException("Cannot_convert " + value + " to " + type.Name);
            }
        }

        private Entity New(Type impl, Entity parent, string tag)
        {
            Entity entity = new Entity { Impl = impl, Parent = parent, ObjectID = ++lastObjectID };
            entity.ModelID = parent == Root ? ++lastModelID : parent.ModelID;
            if (tag != null)
                entity.Props["tag"] = tag;
            objects[entity.ObjectID] = entity;
            return entity;
        }

        private void Forget(Entity entity)
        {
            objects.Remove(entity.ObjectID);
            entity.Items.ForEach(Forget);
            foreach (Entity part in entity.Parts.Values)
                Forget(part);
        }

        private static Type ImplOf(Type type)
        {
            Type impl = type.IsInterface ? type.Assembly.GetType(type.Namespace + "." + type.Name + "Impl") : type;
            if (impl == null)
                throw new ServerException("Not_supported_by_the_stand-in_server " + type.Name);
            return impl;
        }

        /// <summary>The server's class name of an object: the client makes its proxy from the last part and the package.</summary>
        public static string ClassName(Entity entity)
        {
            string ns = entity.Impl.Namespace;
            string pkg = ns.EndsWith("PhysicsPkg") ? ".physics" : ns.EndsWith("ApplicationPkg") ? ".application" : ns.EndsWith("ShapefunctionsPkg") ? ".shapefunctions" : "";
            return "com.rennetor.model" + pkg + ".impl." + entity.Impl.Name;
        }

        /// <summary>A returned value as the client reads it: type code, one byte, the value; a single 0 byte for none.</summary>
        public static byte[] Reply(object value, Type type)
        {
            int code;
            if (value == null || !codes.TryGetValue(type == typeof(object) ? value.GetType() : type, out code))
                return new byte[] { 0 };
            return PrimitiveDataTypeSerializer.Serialize(new object[] { code, value }).Skip(6).ToArray();
        }

        /// <summary>The Arguments attachment of an API command: pairs of type code and value.</summary>
        public List<object> Arguments(byte[] data)
        {
            List<object> args = new List<object>();
            if (data == null)
                return args;
            BinaryReader reader = new BinaryReader(new MemoryStream(data));
            reader.ReadByte();
            int n = ReadInt(reader);
            for (int i = 0; i < n; i++)
            {
                reader.ReadByte();
                int code = ReadInt(reader);
                args.Add(reader.ReadByte() == 0 ? null : Read(reader, code));
            }
            return args;
        }

        private object Read(BinaryReader reader, int code)
        {
            switch (code)
            {
                case PrimitiveDataTypeSerializer.STRING: return Encoding.UTF8.GetString(reader.ReadBytes(ReadInt(reader)));
                case PrimitiveDataTypeSerializer.BOOLEAN: return reader.ReadByte() == 1;
                case PrimitiveDataTypeSerializer.INT: return ReadInt(reader);
                case PrimitiveDataTypeSerializer.LONG: return BitConverter.ToInt64(Reversed(reader, 8), 0);
                case PrimitiveDataTypeSerializer.DOUBLE: return BitConverter.ToDouble(Reversed(reader, 8), 0);
                case PrimitiveDataTypeSerializer.CHAR: return BitConverter.ToChar(Reversed(reader, 2), 0);
                case PrimitiveDataTypeSerializer.BYTEARRAY: return reader.ReadBytes(ReadInt(reader));
                case PrimitiveDataTypeSerializer.PRIMITIVE_MODEL_ENTITY:
                    ReadInt(reader);
                    reader.ReadByte();
                    return Find(ReadInt(reader));
            }
            int length = ReadInt(reader);
            if (length == -1)
                return null;
            Type element = codes.First(c => c.Value == code).Key.GetElementType();
            Array array = Array.CreateInstance(element, length);
            int bits = 0;
            for (int i = 0; i < length; i++)
            {
                if (element == typeof(bool))
                {
                    if (i % 8 == 0)
                        bits = reader.ReadByte();
                    array.SetValue((bits >> (i % 8) & 1) != 0, i);
                }
                else if (element == typeof(float))
                    array.SetValue(BitConverter.ToSingle(Reversed(reader, 4), 0), i);
                else if (element == typeof(string))
                    array.SetValue(reader.ReadByte() == 1 ? Read(reader, PrimitiveDataTypeSerializer.STRING) : null, i);
                else
                    array.SetValue(Read(reader, codes[element]), i);
            }
            return array;
        }

        private static int ReadInt(BinaryReader reader)
        {
            return BitConverter.ToInt32(Reversed(reader, 4), 0);
        }

        private static byte[] Reversed(BinaryReader reader, int n)
        {
            byte[] bytes = reader.ReadBytes(n);
            Array.Reverse(bytes);
            return bytes;
        }

        /// <summary>A model as the file the stand-in saves: its objects with their values in the serializer's layout.</summary>
        private static XElement Write(Entity entity, string part)
        {
            XElement x = new XElement("entity", new XAttribute("impl", entity.Impl.FullName));
            if (part != null)
                x.Add(new XAttribute("part", part));
            foreach (KeyValuePair<string, object> p in entity.Props)
            {
                int code;
                if (p.Value != null && codes.TryGetValue(p.Value.GetType(), out code))
                    x.Add(new XElement("value", new XAttribute("key", p.Key),
                        System.Convert.ToBase64String(PrimitiveDataTypeSerializer.Serialize(new object[] { code, p.Value }))));
            }
            foreach (KeyValuePair<string, Entity> p in entity.Parts)
                x.Add(Write(p.Value, p.Key));
            foreach (Entity item in entity.Items)
                x.Add(Write(item, null));
            return x;
        }

        private Entity Read(XElement x, Entity parent)
        {
            Entity entity = New(typeof(ModelImpl).Assembly.GetType((string)x.Attribute("impl"), true), parent, null);
            foreach (XElement value in x.Elements("value"))
                entity.Props[(string)value.Attribute("key")] = Arguments(System.Convert.FromBase64String(value.Value))[0];
            foreach (XElement child in x.Elements("entity"))
            {
                Entity e = Read(child, entity);
                string part = (string)child.Attribute("part");
                if (part != null)
                    entity.Parts[part] = e;
                else
                    entity.Items.Add(e);
            }
            return entity;
        }
    }
}
