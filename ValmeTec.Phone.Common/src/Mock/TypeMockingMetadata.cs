/*
 * Builds, once per type, a list of property-setting actions from the attributes on each public
 * property, then replays that list on any model. For each property a factory is chosen: a mockable
 * attribute's generator, or for an association a new instance of the element type passed to
 * Mocker.Mock, otherwise a factory returning null. A composition attribute wraps that factory so
 * it fills a list or array of Count items. MockAllProperties runs the actions in property order,
 * so generators with shared counters see their calls in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ValmeTec.Phone.Common.Mock
{
    class TypeMockingMetadata
    {
        public TypeMockingMetadata(Type type)
        {
            operations = new List<Action<object>>();
            CreateMapping(type);
        }

        /// <summary>
        ///     This is the main work area. It will go through all public properties
        ///     of a class and look for attributes. It will create the list of operations
        ///     that will be performed when mocking.
        /// </summary>
        void CreateMapping(Type type)
        {
            foreach (var property in type.GetProperties())
            {
                var composition = (CompositionAttribute)property.GetCustomAttributes(typeof(CompositionAttribute), false).FirstOrDefault();
                var association = (AssociationAttribute)property.GetCustomAttributes(typeof(AssociationAttribute), false).FirstOrDefault();
                // Passing the interface type matches any attribute that implements
                // IMockableAttribute, and FirstOrDefault takes the first of them.
                var mock = (IMockableAttribute)property.GetCustomAttributes(typeof(IMockableAttribute), false).FirstOrDefault();

                // Properties with no recognised attribute still get an action, which writes null
                // to them.
                Func<object> factory = () => { return null; };

                // A mockable attribute takes precedence over an association when both are present.
                if (mock != null)
                {
                    factory = CreateSimpleTypeMocker(property, mock);
                }
                else if (association != null)
                {
                    factory = CreateAssociationFactory(property);
                }

                if (composition != null)
                {
                    // Generic property types get a list and element-typed ones get an array; a
                    // composition on any other type leaves the factory unwrapped.
                    if (property.PropertyType.IsGenericType)
                        factory = DecorateGenericComposition(property, composition, factory);
                    else
                        if (property.PropertyType.HasElementType)
                            factory = DecorateArrayComposition(property, composition, factory);
                }

                // Each action captures this iteration's property and final factory and assigns a
                // fresh value every time it runs.
                operations.Add((model) =>
                {
                    property.SetValue(model, factory());
                });
            }
        }

        /// <summary>
        /// Example: List&lt;Foo&gt; and Foo[] both give Foo, and a plain Foo gives itself.
        /// </summary>
        Type GetAssociationType(Type parent)
        {
            if (parent.IsGenericType)
            {
                return parent.GenericTypeArguments.First();
            }
            else if (parent.HasElementType)
            {
                return parent.GetElementType();
            }
            else
            {
                return parent;
            }
        }

        Func<object> CreateSimpleTypeMocker(PropertyInfo property, IMockableAttribute mock)
        {
            var mocker = mock.GetGenerator();

            return () => { return mocker(); };
        }

        Func<object> CreateAssociationFactory(PropertyInfo property)
        {
            return () =>
            {
                // The element type needs a public parameterless constructor for
                // Activator.CreateInstance, and a new instance is made on every call.
                object model = Activator.CreateInstance(GetAssociationType(property.PropertyType));
                Mocker.Mock<object>(model);
                return model;
            };
        }

        Func<object> DecorateGenericComposition(PropertyInfo property, CompositionAttribute enumeration, Func<object> factory)
        {
            return () =>
            {
                // The property's declared generic type is instantiated and must implement
                // non-generic IList for the cast; the factory runs Count times, one fresh item per
                // call.
                var list = (System.Collections.IList)Activator.CreateInstance(property.PropertyType);
                for (var i = 0; i < enumeration.Count; ++i)
                {
                    list.Add(factory());
                }

                return list;
            };
        }

        Func<object> DecorateArrayComposition(PropertyInfo property, CompositionAttribute enumeration, Func<object> factory)
        {
            return () =>
            {
                // Example: Count 3 on a string[] property builds a three-element array with each
                // slot from its own factory call.
                var array = Array.CreateInstance(property.PropertyType.GetElementType(), enumeration.Count);
                for (var i = 0; i < enumeration.Count; ++i)
                {
                    array.SetValue(factory(), i);
                }

                return array;
            };
        }

        /// <summary>
        /// Filled once by the constructor and only read afterwards.
        /// </summary>
        List<Action<object>> operations;

        /// <summary>
        ///     Go through the list of operations and mock every property.
        /// </summary>
        public void MockAllProperties(object model)
        {
            foreach (var action in operations)
            {
                action(model);
            }
        }
    }
}
