/*
 * Wraps reflection on one type and an optional target object, so fields, properties and methods
 * (public or not, static or instance) can be reached by name. The Field and Property indexers and
 * the string indexer forward to the Get and Set methods. When a member isn't found, the lookup
 * throws an Exception with a message instead of returning null. The target set at construction is
 * used for every read, write and call.
 */
using System;
using System.Reflection;
using HarmonyLib;

namespace BetterReady
{
    public class Refractor
    {
        /// <summary>
        /// Target object for instance members; it may be null, in which case only static members
        /// can be used, as the lobby patch does with a static field.
        /// </summary>
        public readonly object Instance;
        private readonly BindingFlags bindingFlags;
        private readonly Type type;

        /// <summary>
        /// Each access builds a new small wrapper, so Field["x"] reads and Field["x"] = v writes go
        /// through GetField and SetField.
        /// </summary>
        public RefractorField Field
        {
            get
            {
                return new RefractorField(this);
            }
        }

        public RefractorProperty Property
        {
            get
            {
                return new RefractorProperty(this);
            }
        }

        /// <summary>
        /// Returns a delegate rather than a result; callers invoke it with the argument array.
        /// </summary>
        public Func<object[], object> this[string methodName]
        {
            get
            {
                return GetMethod(methodName);
            }
        }

        public Refractor(object instance, Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }

            bindingFlags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
            Instance = instance;
            this.type = type;
        }

        public Refractor(object instance, string type)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }

            bindingFlags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
            Instance = instance;
            // AccessTools.TypeByName returns null when no loaded type matches the name, and that
            // case is turned into an exception below.
            this.type = AccessTools.TypeByName(type);
            if (this.type == null)
            {
                throw new Exception("Could not get the type " + type + ".");
            }
        }

        public object GetField(string fieldName)
        {
            FieldInfo fieldInfo = type.GetField(fieldName, bindingFlags);
            if (fieldInfo == null)
            {
                throw new Exception("Could not get the value of the field " + type.Name + "." + fieldName + ".");
            }

            // For a static field the Instance argument is ignored.
            return fieldInfo.GetValue(Instance);
        }

        public void SetField(string fieldName, object fieldValue)
        {
            FieldInfo fieldInfo = type.GetField(fieldName, bindingFlags);
            if (fieldInfo == null)
            {
                throw new Exception("Could not set the value of the field " + type.Name + "." + fieldName + ".");
            }

            fieldInfo.SetValue(Instance, fieldValue);
        }

        public object GetProperty(string propertyName)
        {
            PropertyInfo propertyInfo = type.GetProperty(propertyName, bindingFlags);
            if (propertyInfo == null)
            {
                throw new Exception("Could not get the value of the property " + type.Name + "." + propertyName + ".");
            }

            // Passing true allows a non-public getter; a property without any getter still throws.
            MethodInfo getMethod = propertyInfo.GetGetMethod(true);
            if (getMethod == null)
            {
                throw new Exception("Could not get the value of the property " + type.Name + "." + propertyName + ".");
            }

            return getMethod.Invoke(Instance, null);
        }

        public void SetProperty(string propertyName, object propertyValue)
        {
            PropertyInfo propertyInfo = type.GetProperty(propertyName, bindingFlags);
            if (propertyInfo == null)
            {
                throw new Exception("Could not set the value of the property " + type.Name + "." + propertyName + ".");
            }

            MethodInfo setMethod = propertyInfo.GetSetMethod(true);
            if (setMethod == null)
            {
                throw new Exception("Could not set the value of the property " + type.Name + "." + propertyName + ".");
            }

            // The value is passed as the setter's single argument.
            setMethod.Invoke(Instance, new object[] { propertyValue });
        }

        public Func<object[], object> GetMethod(string methodName)
        {
            // Because this lookup uses only the name, an overloaded method name makes
            // Type.GetMethod throw AmbiguousMatchException.
            MethodInfo methodInfo = type.GetMethod(methodName, bindingFlags);
            if (methodInfo == null)
            {
                throw new Exception("Could not invoke the method " + type.Name + "." + methodName + ".");
            }

            // The MethodInfo is captured once, so calls to the delegate skip the lookup; static
            // methods are invoked with a null target.
            return (object[] arguments) =>
            {
                if (methodInfo.IsStatic)
                {
                    return methodInfo.Invoke(null, arguments);
                }

                else
                {
                    return methodInfo.Invoke(Instance, arguments);
                }
            };
        }

        /// <summary>
        /// Name-indexed view of one Refractor's fields; it holds no state besides that reference.
        /// </summary>
        public class RefractorField
        {
            private readonly Refractor refractor;

            public RefractorField(Refractor refractor)
            {
                this.refractor = refractor;
            }

            public object this[string fieldName]
            {
                get
                {
                    return refractor.GetField(fieldName);
                }

                set
                {
                    refractor.SetField(fieldName, value);
                }
            }
        }

        /// <summary>
        /// Works like RefractorField but for properties, routing through GetProperty and
        /// SetProperty.
        /// </summary>
        public class RefractorProperty
        {
            private readonly Refractor refractor;

            public RefractorProperty(Refractor refractor)
            {
                this.refractor = refractor;
            }

            public object this[string propertyName]
            {
                get
                {
                    return refractor.GetProperty(propertyName);
                }

                set
                {
                    refractor.SetProperty(propertyName, value);
                }
            }
        }
    }
}
