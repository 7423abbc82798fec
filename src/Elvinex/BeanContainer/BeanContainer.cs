/*
 * Scans the executing assembly for classes marked with ServiceAttribute or ComponentAttribute and
 * records each under its full name. Init then fills their AutowiredAttribute fields and properties
 * and runs their InitAttribute methods in ascending Order. Instances live in one dictionary keyed
 * by full type name and are created on first request, so every injection and Resolve of a name
 * shares one object. Init must run before Resolve, because the tables start empty and Resolve
 * returns null for names that are not registered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Elvinex.Util;
using UnityEngine;

namespace Elvinex.BeanContainer
{
    public static class BeanContainer
    {
        private static readonly object locker = new object();
        
        /// <summary>
        /// Marked classes in assembly scan order; Autowired and ExecuteInit both walk this list, so
        /// it sets the order of injection.
        /// </summary>
        private static readonly List<Type> registerList = new List<Type>();
        /// <summary>
        /// Keyed by the marked class's full name; the value is the attribute's Type or the class
        /// itself, but only the key is read here.
        /// </summary>
        private static readonly Dictionary<string, Type> registerTypeDict = new Dictionary<string, Type>();
        /// <summary>
        /// One instance per full type name, shared by injection and Resolve.
        /// </summary>
        private static readonly Dictionary<string, object> containerDict = new Dictionary<string, object>();

        /// <summary>
        /// The phases must run in this order: injection needs the registered list, and Init methods
        /// run only after every marked member is filled.
        /// </summary>
        public static void Init()
        {
            Debug.LogFormat("==== Init BeanContainer {0}", typeof(BeanContainer));
            LogTimeUtil logTimeUtil = new LogTimeUtil("BeanContainer init", 300L);
            Register();
            logTimeUtil.Log("Register");
            Autowired();
            logTimeUtil.Log("Autowired");
            ExecuteInit();
            logTimeUtil.Log("ExecuteInit");  
        }

        public static T Resolve<T>() where T : class
        {
            // The lock serializes Resolve callers, so two threads cannot both create an instance
            // for the same name.
            lock (locker)
            {
                Type type = typeof(T);
                // Lookup uses T's own full name, so T must be the marked class itself;
                // Resolve<IFoo>() returns null even when Foo is marked with Type = typeof(IFoo).
                if (!registerTypeDict.ContainsKey(type.FullName))
                {
                    return null;
                }

                return (T) GetFromContainer(type);
            }
        }

        private static void Register()
        {
            Type[] typeArray = Assembly.GetExecutingAssembly().GetTypes();
            foreach (Type type in typeArray)
            {
                ServiceAttribute serviceAttribute = GetAttributeFromMember<ServiceAttribute>(type);
                ComponentAttribute componentAttribute = GetAttributeFromMember<ComponentAttribute>(type);
                if (serviceAttribute != null && componentAttribute != null)
                {
                    throw new CustomerAttributeException("Only one of ServiceAttribute and ComponentAttribute can be used on a class");
                }

                if (serviceAttribute != null)
                {
                    RegisterService(type, serviceAttribute);
                }
                
                if (componentAttribute != null)
                {
                    RegisterComponent(type, componentAttribute);
                }
            }
        }

        private static T GetAttributeFromMember<T>(MemberInfo member) where T : class
        {
            // Passing false means attributes on base classes or overridden members are not seen.
            object[] attributeArray = member.GetCustomAttributes(typeof(T), false);
            return attributeArray.Any() ? attributeArray[0] as T : null;
        }

        private static void RegisterService(Type type, ServiceAttribute attribute)
        {
            Type registerType = attribute.Type ?? type;
            AddRegister(type.FullName, type, registerType);
        }

        private static void RegisterComponent(Type type, ComponentAttribute attribute)
        {
            Type registerType = attribute.Type ?? type;
            AddRegister(type.FullName, type, registerType);
        }

        private static void AddRegister(string key, Type type, Type registerType)
        {
            //会有多个属性注解继承同一个类的情况，只注册第一次出现的
            if (!registerTypeDict.ContainsKey(key))
            {
                registerTypeDict.Add(key, registerType);
                registerList.Add(type);
            }
        }

        private static void Autowired()
        {
            foreach (Type type in registerList)
            {
                // Creates the instance here if an earlier injection has not already done so.
                object obj = GetFromContainer(type);
                //For field
                foreach (FieldInfo field in type.GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public))
                {
                    // Static and non-public fields are included; for a static field, SetValue
                    // ignores obj.
                    AutowiredAttribute autowiredAttribute = GetAttributeFromMember<AutowiredAttribute>(field);
                    if (autowiredAttribute != null)
                    {
                        // When the attribute's Type is set, it picks which entry to inject; a type
                        // that is not registered still gets its own cached instance but stays
                        // invisible to Resolve.
                        Type fieldType = autowiredAttribute.Type ?? field.FieldType;
                        object fieldObj = GetFromContainer(fieldType);
                        field.SetValue(obj, fieldObj);
                    }
                }
                
                //For property
                foreach (PropertyInfo property in type.GetProperties())
                {
                    // GetProperties() returns only public properties, unlike the field scan, and a
                    // marked property needs a setter or SetValue throws.
                    AutowiredAttribute autowiredAttribute = GetAttributeFromMember<AutowiredAttribute>(property);
                    if (autowiredAttribute != null)
                    {
                        Type fieldType = autowiredAttribute.Type ?? property.PropertyType;
                        object fieldObj = GetFromContainer(fieldType);
                        property.SetValue(obj, fieldObj, null);
                    }
                }
                
                //update dict
                containerDict[type.FullName] = obj;
            }
        }
        
        private static void ExecuteInit()
        {
            List<InitAttributeHolder> attributeHolderList = new List<InitAttributeHolder>();
            foreach (Type type in registerList)
            {
                object obj = GetFromContainer(type);
                // Only public methods are collected, and they are invoked with no arguments, so a
                // marked method must be parameterless.
                attributeHolderList.AddRange(type.GetMethods().Select(methodInfo => new {methodInfo, attribute = GetAttributeFromMember<InitAttribute>(methodInfo)})
                    .Where(a => a.attribute != null)
                    .Select(a => new InitAttributeHolder(a.attribute, a.methodInfo, obj)));
            }
            // Ascending Order: Order 10 runs before the default 100. List.Sort is unstable, so
            // methods with equal Order have no guaranteed sequence.
            attributeHolderList.Sort();
            LogTimeUtil logTimeUtil = new LogTimeUtil("ExecuteInit", 300L);
            foreach (InitAttributeHolder holder in attributeHolderList)
            {
                
                // An exception from an Init method arrives wrapped in TargetInvocationException
                // and stops the remaining methods.
                holder.methodInfo.Invoke(holder.obj, null);
                logTimeUtil.Log(string.Empty + holder.obj);
            }
        }

        private static object GetFromContainer(Type type)
        {
            object obj;
            containerDict.TryGetValue(type.FullName, out obj);

            if (obj == null)
            {
                // Needs a public parameterless constructor; the object is cached before injection,
                // so later requests share it.
                obj = Activator.CreateInstance(type);
                containerDict.Add(type.FullName, obj);
            }
            
            return obj;
        }
    }
}
