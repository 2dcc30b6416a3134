/*
 * Looks up types by name and creates instances. It also finds public fields, properties and
 * methods by name and reads, writes or invokes them, and can gather an object's values into a
 * dictionary. Overloads that take an object work on that instance. Overloads that take a Type pass
 * a null target, so they suit static members. Every lookup uses DefaultFlags; fields are found by
 * walking base types one level at a time, and properties through FlattenHierarchy. The lookups
 * return null on a miss, while the value getters and setters use the result directly.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace TorleVio.Framework.Support.Refection {
    /// <summary>
    /// Summary description for ReflectionHelper
    /// </summary>
    public class ReflectionHelper {
        #region DECLARATIONS

        /// <summary>
        /// Matches public members only, instance and static together. A private or protected member
        /// is never found, an object overload can match a static member, and a Type overload can
        /// match an instance one.
        /// </summary>
        private static BindingFlags DefaultFlags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public;
        public enum OpenAccessMode {
            None = 0,
            ReadOnly = 1,
            Write = 2
        }

        /// <summary>
        /// isMethodReadable and isMethodWritable both count ReadWritable as true. Readable and
        /// Writable each count as only one of the two.
        /// </summary>
        public enum MethodAccessPermissions {
            Readable = 0,
            Writable = 1,
            ReadWritable = 2
        }
        #endregion

        #region Public Static Methods

        #region Assembly
        /// <summary>
        /// Both the assembly and the type must resolve. An unknown type name gives a null Type,
        /// which Activator.CreateInstance rejects with ArgumentNullException.
        /// </summary>
        public static object CreateNewObject(string typeName, string assemblyName) {
            return CreateNewObject(GetObjectType(typeName, assemblyName));
        }
        public static object CreateNewObject(string typeAndAssemblyName) {
            return CreateNewObject(GetObjectType(typeAndAssemblyName));
        }

        /// <summary>
        /// Takes an assembly-qualified name such as "Ns.Widget, WidgetAsm". The split happens at
        /// the first comma only, so "Ns.Widget" is the type and everything after the comma, version
        /// or culture parts included, is the assembly name. A null input returns null.
        /// </summary>
        public static Type GetObjectType(string typeAndAssemblyName) {
            if (typeAndAssemblyName == null) return null;
            // An empty string gives an empty array, so reading split[0] throws
            // IndexOutOfRangeException.
            string[] split = typeAndAssemblyName.Split(new string[] { "," }, 2,
                               System.StringSplitOptions.RemoveEmptyEntries);
            // Input without a comma names no assembly, so Type.GetType looks the type up.
            return split.Length > 1 ? GetObjectType(split[0], split[1]) : Type.GetType(split[0]);
        }

        public static Type GetObjectType(string typeName, string assemblyName) {
            // Assembly.Load throws when the assembly can't be found. Assembly.GetType returns null
            // for a type name the assembly doesn't contain.
            Assembly assemblyInfo = Assembly.Load(assemblyName);
            return assemblyInfo.GetType(typeName);
        }

        /// <summary>
        /// Activator picks the constructor that fits the runtime types of args. The overload
        /// without args needs a public parameterless constructor.
        /// </summary>
        public static object CreateNewObject(Type typeToCreate,object[] args) {
            return Activator.CreateInstance(typeToCreate, args);
        }
        public static object CreateNewObject(Type typeToCreate) {
            return Activator.CreateInstance(typeToCreate);
        }
        #endregion

        #region Access mode
        public static bool isMethodReadable(MethodAccessPermissions myMethodAccess) {
            // Readable gives true, Writable false and ReadWritable true.
            return myMethodAccess == MethodAccessPermissions.Readable | myMethodAccess == MethodAccessPermissions.ReadWritable;
        }

        public static bool isMethodWritable(MethodAccessPermissions myMethodAccess) {
            return myMethodAccess == MethodAccessPermissions.Writable | myMethodAccess == MethodAccessPermissions.ReadWritable;
        }
        #endregion

        #region Member
        /// <summary>
        /// Checks fields before properties. Because DefaultFlags includes Instance, an instance
        /// member can match here too, and reading it with a null target then throws.
        /// </summary>
        public static object GetMemberValue(Type myType, string PropertyFieldName) {
            if (HasField(myType, PropertyFieldName)) {
                // This Type overload reads static members.
                return GetSharedFieldValue(myType, PropertyFieldName);
            }
            else if (HasProperty(myType, PropertyFieldName)) {
                return GetSharedPropertyValue(myType, PropertyFieldName);
            } else {
                // Throws a plain Exception, so a caller has to catch Exception to handle a missing
                // member.
                throw new Exception(string.Format("Class Type {0} does not have a Shared property or field named {1}", myType.Name, PropertyFieldName));
            }
        }
        /// <summary>
        /// Checks fields first, then properties. A static member also matches and reads normally,
        /// because a static read ignores its target.
        /// </summary>
        public static object GetMemberValue(object myObject, string PropertyFieldName) {
            if (HasField(myObject, PropertyFieldName)) {
                return GetFieldValue(myObject, PropertyFieldName);
            }
            else if (HasProperty(myObject, PropertyFieldName)) {
                return GetPropertyValue(myObject, PropertyFieldName);
            } else {
                throw new Exception(string.Format("Object {0} does not have a property or field named {1}", myObject.GetType().Name, PropertyFieldName));
            }
        }

        /// <summary>
        /// Uses the same lookup order as the Type overload of GetMemberValue. The member must be
        /// static because the write passes a null target.
        /// </summary>
        public static void SetMemberValue(Type myType, string PropertyFieldName, object PropertyFieldValue) {
            if (HasField(myType, PropertyFieldName)) {
                //first look for a field of the same name
                SetSharedFieldValue(myType, PropertyFieldName, PropertyFieldValue);
            }
            else if (HasProperty(myType, PropertyFieldName)) {
                //second, look for a property of the same name
                SetSharedPropertyValue(myType, PropertyFieldName, PropertyFieldValue);
            } else {
                throw new Exception(string.Format("Class Type {0} does not have a Shared property or field named {1}", myType.Name, PropertyFieldName));
            }
        }
        /// <summary>
        /// If the name resolves to a property without a setter, SetPropertyValue skips the write,
        /// so the call returns without changing or reporting anything.
        /// </summary>
        public static void SetMemberValue(object myObject, string PropertyFieldName, object PropertyFieldValue) {
            if (HasField(myObject, PropertyFieldName)) {
                //first look for a field of the same name
                SetFieldValue(myObject, PropertyFieldName, PropertyFieldValue);
            }
            else if (HasProperty(myObject, PropertyFieldName)) {
                //second, look for a property of the same name
                SetPropertyValue(myObject, PropertyFieldName, PropertyFieldValue);
            } else {
                throw new Exception(string.Format("Object {0} does not have a property or field named {1}", myObject.GetType().Name, PropertyFieldName));
            }
        }

        /// <summary>
        /// True when a public field anywhere in the base chain, or a public non-indexer property,
        /// has the name. Instance and static members both count.
        /// </summary>
        public static bool HasMember(Type myType, string PropertyFieldName) {
            return HasField(myType, PropertyFieldName) || HasProperty(myType, PropertyFieldName);
        }
        public static bool HasMember(object myObject, string PropertyFieldName) {
            return HasField(myObject, PropertyFieldName) || HasProperty(myObject, PropertyFieldName);
        }   
        #endregion

        #region Field
        /// <summary>
        /// In the object overload, a null object throws ArgumentException from GetFieldInfo instead
        /// of returning false.
        /// </summary>
        public static bool HasField(Type myType, string FieldName) {
            return GetFieldInfo(myType, FieldName) != null;
        }
        public static bool HasField(object myObject, string FieldName) {
            return GetFieldInfo(myObject, FieldName) != null;
        }
        #endregion
        #region Method
        /// <summary>
        /// Finds only a parameterless public method, because no argument types are given.
        /// </summary>
        public static bool HasMethod(Type myType, string MethodName) {
            return GetMethodInfo(myType, MethodName) != null;
        }
        public static bool HasMethod(object myObject, string MethodName) {
            return GetMethodInfo(myObject, MethodName) != null;
        }

        public static MethodInfo GetMethodInfo(object myObject, string MethodName) {            
            return GetMethodInfo(myObject, MethodName, null);
        }
        /// <summary>
        /// The runtime types of the arguments pick the overload. myObject must not be null.
        /// </summary>
        public static MethodInfo GetMethodInfo(object myObject, string MethodName, object[] Parameters) {
            return GetMethodInfo(myObject.GetType(), MethodName,Parameters);
        }

        public static MethodInfo GetMethodInfo(Type myType, string MethodName) {
            // No parameters: an empty type array, which matches only parameterless methods.
            return GetMethodInfo(myType, MethodName, (object[])null);
        }

        /// <summary>
        /// Builds the signature from each argument's runtime type; for example, {5, "a"} gives
        /// {Int32, String}. A null element has no runtime type, so o.GetType() throws
        /// NullReferenceException here, before the try in the next overload.
        /// </summary>
        public static MethodInfo GetMethodInfo(Type myType, string MethodName, object[] Parameters) {
            List<Type> ParameterTypes = new List<Type>();
            if (Parameters != null) {
                foreach (object o in Parameters) {
                    ParameterTypes.Add(o.GetType());
                }
            }
            return GetMethodInfo(myType, MethodName, ParameterTypes.ToArray());
        }
        public static MethodInfo GetMethodInfo(Type myType, string MethodName, Type[] Parameters) {
            try {
                // Any exception from the lookup, such as an ambiguous match or a null name, is
                // caught and reported as null, the same as a plain miss.
                MethodInfo myMethod = myType.GetMethod(MethodName, DefaultFlags,null,CallingConventions.Any, Parameters, null);
                //if meyMethod is null, it will gracefully return null instead of throwing an exception
                //although, we could possibly throw an exception here, which would served as a performance hit...
                if (myMethod != null)
                    return myMethod;
            } catch (System.Exception) { }
            return null;
        }

        #endregion

        #region Field values
        /// <summary>
        /// Searches from the object's runtime type, so fields declared on a derived class are found
        /// even when the variable is typed as a base.
        /// </summary>
        public static FieldInfo GetFieldInfo(object myObject, string FieldName) {
            if (myObject == null)
                throw new ArgumentException("GetFieldInfo - Object cannot be nothing!");
            return GetFieldInfo(myObject.GetType(), FieldName);
        }
        //Recursive call will loop through base type's fields if field is not found in current type (walks the type hierarchy)
        public static FieldInfo GetFieldInfo(Type myType, string FieldName) {
            // DeclaredOnly limits each level to fields declared on that type. On a miss the search
            // recurses into BaseType and stops at System.Object. For an interface, BaseType is
            // null, the next call throws inside its try, and the result is null.
            try {
                // get me the first field we find on the speficified type only!
                FieldInfo myField = myType.GetField(FieldName, DefaultFlags | BindingFlags.DeclaredOnly | BindingFlags.GetField);
                if (myField != null) {
                    return myField;
                } else if(!ReferenceEquals(myType,new object().GetType()))
                    return GetFieldInfo(myType.BaseType, FieldName);
            } catch (System.Exception) {
            }
            // Reached when no level declares the field, when System.Object is reached, or when an
            // exception was caught.
            return null;
        }
        #endregion

        #region Property Values
        /// <summary>
        /// Matches public instance or static properties, including inherited static ones, but not
        /// indexers.
        /// </summary>
        public static bool HasProperty(Type myType, string PropertyName) {
            return GetPropertyInfo(myType, PropertyName) != null;
        }
        public static bool HasProperty(object myObject, string PropertyName) {
            return GetPropertyInfo(myObject, PropertyName) != null;
        }
        /// <summary>
        /// An unknown name gives a null FieldInfo and a NullReferenceException here. The field must
        /// be static because the read passes a null target.
        /// </summary>
        public static object GetSharedFieldValue(Type myType, string FieldName) {
            FieldInfo myField = GetFieldInfo(myType, FieldName);
            return myField.GetValue(null);
        }
        /// <summary>
        /// Runs a parameterless public method and drops its result. If no such method exists,
        /// nothing happens and no error is raised, because GetMethodValue returns null on a miss.
        /// </summary>
        public static void CallMethodVoid(object myObject, string MethodName) {
            CallMethodVoid(myObject, MethodName, null);
        }

        public static void CallMethodVoid(object myObject, string MethodName, object[] Parameters) {
            GetMethodValue(myObject, MethodName, Parameters);

        }
        /// <summary>
        /// Throws ArgumentException for a null object, and NullReferenceException when no public
        /// field of that name exists in the base chain.
        /// </summary>
        public static object GetFieldValue(object myObject, string FieldName) {
            FieldInfo myField = GetFieldInfo(myObject, FieldName);
            return myField.GetValue(myObject);
        }

        /// <summary>
        /// Fails in the same ways as GetFieldValue. The value must be assignable to the field's
        /// type, or SetValue throws ArgumentException.
        /// </summary>
        public static void SetFieldValue(object myObject, string FieldName, object myValue) {
            FieldInfo myField = GetFieldInfo(myObject, FieldName);
            myField.SetValue(myObject, myValue);
        }
        public static void SetSharedFieldValue(Type myType, string FieldName, object myValue) {
            FieldInfo myField = GetFieldInfo(myType, FieldName);
            myField.SetValue(null, myValue);
        }

        public static object GetMethodValue(object myObject, string MethodName) {
            return GetMethodValue(myObject, MethodName, null);
        }
        /// <summary>
        /// Returns null both when no matching method exists and when the method returns null or is
        /// void, so a null result can't tell these cases apart. Exceptions thrown by the method
        /// arrive wrapped in TargetInvocationException.
        /// </summary>
        public static object GetMethodValue(object myObject, string MethodName, Object[] Parameters) {
            MethodInfo myMethod = GetMethodInfo(myObject, MethodName, Parameters);
            if (myMethod == null)
                return null;
            else
                return myMethod.Invoke(myObject, Parameters);
        }

        /// <summary>
        /// A missing property gives a NullReferenceException. A property without a getter makes
        /// GetValue throw ArgumentException.
        /// </summary>
        public static object GetPropertyValue(object myObject, string PropertyName) {
            PropertyInfo myProperty = GetPropertyInfo(myObject, PropertyName);
            return myProperty.GetValue(myObject, null);
        }
        public static object GetSharedMethodValue(System.Type myType, string MethodName) {
            return GetSharedMethodValue(myType, MethodName, null);
        }
        /// <summary>
        /// With null parameters only a parameterless method matches; with arguments, their runtime
        /// types pick the overload. The target is null, so an instance method found through
        /// DefaultFlags makes Invoke throw TargetException.
        /// </summary>
        public static object GetSharedMethodValue(System.Type myType, string MethodName, object[] parameters) {
            MethodInfo myMethod;

            if (parameters != null)
                myMethod = GetMethodInfo(myType, MethodName, parameters);
            else
                myMethod = GetMethodInfo(myType, MethodName);
            if (myMethod == null)
                return null;
            else
                return myMethod.Invoke(null, parameters);
        }

        /// <summary>
        /// The property must be static, because the read passes a null target.
        /// </summary>
        public static object GetSharedPropertyValue(Type myType, string PropertyName) {
            PropertyInfo myProperty = GetPropertyInfo(myType, PropertyName);
            return myProperty.GetValue(null, null);
        }
        public static void SetSharedPropertyValue(Type myType, string PropertyName, object myValue) {
            PropertyInfo myProperty = GetPropertyInfo(myType, PropertyName);
            myProperty.SetValue(null, myValue, null);
        }

        /// <summary>
        /// Read-only properties are skipped without any error. A missing property still throws
        /// NullReferenceException when CanWrite is read.
        /// </summary>
        public static void SetPropertyValue(object myObject, string PropertyName, object myValue) {
            PropertyInfo myProperty = GetPropertyInfo(myObject, PropertyName);
            if (myProperty.CanWrite) {
                myProperty.SetValue(myObject, myValue, null);
            }
        }

        /// <summary>
        /// Checks properties before fields, the reverse of GetMemberValue and SetMemberValue. The
        /// two orders differ only when a field and a property with the same name both appear across
        /// the hierarchy. Returns null when neither exists.
        /// </summary>
        public static MemberInfo GetMemberInfo(Type myType, string PropertyFieldName) {
            if (ReflectionHelper.HasProperty(myType, PropertyFieldName))
                return ReflectionHelper.GetPropertyInfo(myType, PropertyFieldName);
            else if (ReflectionHelper.HasField(myType, PropertyFieldName))
                return ReflectionHelper.GetFieldInfo(myType, PropertyFieldName);
            return null;
        }
        public static MemberInfo GetMemberInfo(object myObject, string PropertyFieldName) {
            return GetMemberInfo(myObject.GetType(), PropertyFieldName);
        }

        /// <summary>
        ///  Property Information methods
        /// </summary>
        /// <param name="myType"></param>
        /// <param name="PropertyName"></param>
        /// <returns></returns>
        public static PropertyInfo GetPropertyInfo(object myObject, string PropertyName) {
            // Uses the runtime type, so a null object throws NullReferenceException.
            return GetPropertyInfo(myObject.GetType(), PropertyName);
        }
        public static PropertyInfo GetPropertyInfo(Type myType, string PropertyName) {
            try {
                Type[] Parameters = new Type[] { }; //no parameters for a get property
                // Empty types array restricts the match to non-indexer properties;
                // FlattenHierarchy adds inherited public static ones.
                // Returns null, not an exception, when nothing matches.
                return myType.GetProperty(PropertyName, DefaultFlags | BindingFlags.GetProperty | BindingFlags.FlattenHierarchy, null, null, Parameters, null);
            } catch (Exception ex) {
                // Any reflection error, such as an ambiguous match when a derived class hides a
                // property, is rethrown as an Exception naming the type and property, with the
                // original kept as the inner exception.
                throw new Exception("Could not get PropertyInfo for " + myType.Name + "." + PropertyName, ex);
            }
        }

        #endregion

        #region General MetaData
        /// <summary>
        /// Collects public fields level by level: those declared on myType first, then each base
        /// type's, down to but not including System.Object. Static fields are included. A base
        /// field hidden by a same-named derived field appears once for each declaring type.
        /// </summary>
        public static IList<FieldInfo> GetFields(Type myType) {
            List<FieldInfo> myFieldInfoList = new List<FieldInfo>();
            myFieldInfoList.AddRange(myType.GetFields(DefaultFlags | BindingFlags.DeclaredOnly | BindingFlags.GetField));
            Type baseType = myType.BaseType;
            Type objectType = new object().GetType();
            // Stops at System.Object, or at a null BaseType (System.Object itself, an interface).
            if (baseType != null && !ReferenceEquals(baseType, objectType)) {
                myFieldInfoList.AddRange(GetFields(baseType));
            }
            return myFieldInfoList;
        }
        public static IList<FieldInfo> GetFields(object myObject) {
            return GetFields(myObject.GetType());
        }
        public static IList<PropertyInfo> GetProperties(Type myType) {
            List<PropertyInfo> myPropertyInfoList = new List<PropertyInfo>();
            // FlattenHierarchy adds inherited public static properties; inherited instance
            // properties are returned anyway. Unlike GetPropertyInfo, this includes indexers.
            myPropertyInfoList.AddRange(myType.GetProperties(DefaultFlags | BindingFlags.FlattenHierarchy | BindingFlags.GetProperty));
            return myPropertyInfoList;
        }
        public static IList<PropertyInfo> GetProperties(object myObject) {
            return GetProperties(myObject.GetType());
        }

        /// <summary>
        /// Names come in derived-to-base order and repeat when a derived field hides a base one.
        /// </summary>
        public static List<string> GetFieldNames(object myObject) {
            IList<FieldInfo> myFields = GetFields(myObject);
            List<string> myList = new List<string>();
            foreach (FieldInfo myField in myFields) {
                myList.Add(myField.Name);
            }
            return myList;
        }

        /// <summary>
        /// Type.GetMembers returns every public member. The list therefore holds methods,
        /// constructors as ".ctor", property accessors such as get_Name, and one entry for each
        /// overload.
        /// </summary>
        public static List<string> GetMemberNames(object myObject) {
            Type myType = myObject.GetType();
            MemberInfo[] memberInfos = myType.GetMembers();
            List<string> myList = new List<string>();
            foreach (MemberInfo myMember in memberInfos) {
                myList.Add(myMember.Name);
            }
            return myList;
        }
        public static List<string> GetPropertyNames(object myObject) {
            Type myType = myObject.GetType();
            // The parameterless GetProperties returns public instance and static properties, but
            // no inherited static ones, unlike GetProperties(Type).
            PropertyInfo[] PropertyInfos = myType.GetProperties();
            List<string> myList = new List<string>();
            foreach (PropertyInfo myProp in PropertyInfos) {
                myList.Add(myProp.Name);
            }
            return myList;
        }
        #endregion

        #region Property Names and Values
        public static Dictionary<string, object> GetAllReadableValues(object myObject) {
            return GetAllValues(myObject, MethodAccessPermissions.Readable);
        }
        /// <summary>
        /// Fills one dictionary in three passes. First come all public fields, whatever
        /// myMethodAccess is. Then come the properties that myMethodAccess allows, and then method
        /// results, in Readable mode only. Fields and properties are added with Add, so a repeated
        /// name throws ArgumentException. Methods use the indexer and overwrite. For example, a
        /// readable property Name gives key "Name". Its getter get_Name takes no parameters and
        /// returns a value, so the method pass also adds "get_Name" with the same value.
        /// </summary>
        public static Dictionary<string, object> GetAllValues(object myObject, MethodAccessPermissions myMethodAccess) {
            Type myType = myObject.GetType();
            Dictionary<string, object> myDict = new Dictionary<string, object>();
            object myValue = null;
            IList<FieldInfo> myFields = GetFields(myType);
            foreach (FieldInfo myField in myFields) {
                // Reads the field by name, so for a hidden base field the name resolves to the
                // most derived declaration.
                myValue = GetFieldValue(myObject, myField.Name);
                myDict.Add(myField.Name, myValue);
            }
            IList<PropertyInfo> myProperties = GetProperties(myObject);
            // With Readable the test reduces to CanRead. With ReadWritable, both CanRead and
            // CanWrite must be true.
            foreach (PropertyInfo myProperty in myProperties) {
                // The property must allow each access that myMethodAccess asks for.
                if((!isMethodReadable(myMethodAccess) | myProperty.CanRead)
                    & (!isMethodWritable(myMethodAccess) | myProperty.CanWrite)) {
                    myValue = GetPropertyValue(myObject, myProperty.Name);
                    myDict.Add(myProperty.Name, myValue);
                }
            }
            // Writable and ReadWritable skip the method pass, so only Readable returns method
            // results.
            if (myMethodAccess == MethodAccessPermissions.Readable) {
                // Includes public instance and static methods, inherited ones too. For a static
                // method, Invoke ignores myObject.
                MethodInfo[] myMethods = myType.GetMethods();
                foreach (MethodInfo myMethod in myMethods) {
                    ParameterInfo[] myParams = myMethod.GetParameters();
                    // Treats a method whose first parameter is optional as callable with no
                    // arguments; Type.Missing fills in each default. Void methods give no value
                    // and run only for their effects, so they are not called.
                    if ((myParams.Length == 0 || myParams[0].IsOptional) && myMethod.ReturnType != typeof(void)) {
                        // Calls every public method that can go without arguments, including
                        // GetType and GetHashCode; each overload is invoked as itself.
                        myValue = myMethod.Invoke(myObject, Array.ConvertAll(myParams, p => Type.Missing));
                        // Of overloads that share a name, the last one read keeps the key.
                        myDict[myMethod.Name] = myValue;
                    }
                }
            }
            return myDict;
        }
        #endregion

        /// <summary>
        /// Keeps only entries whose value is a TType. Null values never pass the is test and are
        /// dropped. For example, with TType string, a field Title holding "a" stays, while an int
        /// Count and a null Note are left out.
        /// </summary>
        public static Dictionary<string, TType> GetAllReadableValues<TType>(object myObject) {
            Dictionary<string,object> orig = GetAllReadableValues(myObject);
            Dictionary<string, TType> myDict = new Dictionary<string, TType>();
            object o;
            foreach(string key in orig.Keys) {
                o = orig[key];
                if(o is TType)
                    myDict.Add(key, (TType)o);
            }
            return myDict;
        }
        #endregion

    }
}
