using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace torneTec.Visualization.PropertyGrid
{
    /// <summary>
    /// Finds the properties and attributes that several objects or types have in common.
    /// </summary>
    internal static class ReflectionHelper
    {
        /// <summary>
        /// Returns the properties that the converter of each context reports for its value and
        /// that exist, by name, on every value. Each entry holds one descriptor per value. A null
        /// value or a converter without properties gives an empty result.
        /// </summary>
        /// <param name="contexts">One context per value; its descriptor supplies the converter.</param>
        /// <param name="values">The values whose properties are listed.</param>
        public static List<PropertyDescriptorInfo> GetPropertiesFromConverter(ITypeDescriptorContext[] contexts, object[] values)
        {
            List<PropertyDescriptorInfo> result = new List<PropertyDescriptorInfo>();

            PropertyDescriptorCollection[] properties = new PropertyDescriptorCollection[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                if (values[i] == null)
                    return result;
                properties[i] = contexts[i].PropertyDescriptor.Converter.GetProperties(contexts[i], values[i]);
                if (properties[i] == null)
                    return result;
            }

            foreach (PropertyDescriptor property in properties[0])
            {
                PropertyDescriptor[] descriptors = new PropertyDescriptor[values.Length];
                descriptors[0] = property;
                bool common = true;
                for (int i = 1; i < values.Length && common; i++)
                {
                    descriptors[i] = properties[i].Find(property.Name, false);
                    common = descriptors[i] != null;
                }
                if (common)
                    result.Add(new PropertyDescriptorInfo(descriptors));
            }
            return result;
        }

        /// <summary>
        /// Returns the properties of the first type whose names exist on every given type,
        /// browsable or not.
        /// </summary>
        public static List<PropertyDescriptor> GetPropertiesFromTypes(Type[] types)
        {
            List<PropertyDescriptor> result = new List<PropertyDescriptor>();

            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(types[0]))
            {
                bool common = true;
                for (int i = 1; i < types.Length && common; i++)
                {
                    common = types[i] != null && TypeDescriptor.GetProperties(types[i]).Find(property.Name, false) != null;
                }
                if (common)
                    result.Add(property);
            }
            return result;
        }

        /// <summary>
        /// Returns, by property name, the attribute of type <paramref name="attributeType"/> on the
        /// properties of <paramref name="type"/>. Properties declared in its interfaces are used
        /// for names the type itself does not mark.
        /// </summary>
        public static Dictionary<string, Attribute> GetAttributeFromType(Type type, Type attributeType)
        {
            Dictionary<string, Attribute> result = new Dictionary<string, Attribute>();

            AddAttributes(type, attributeType, result);
            foreach (Type interfaceType in type.GetInterfaces())
            {
                AddAttributes(interfaceType, attributeType, result);
            }
            return result;
        }

        /// <summary>
        /// Adds the properties declared in the interfaces of <paramref name="type"/> to
        /// <paramref name="descriptors"/>, by name. Existing entries are never overwritten.
        /// </summary>
        /// <param name="propertyDescriptor">The descriptor of the property that holds the value.</param>
        /// <param name="type">The type whose interfaces are searched.</param>
        /// <param name="descriptors">Receives the interface descriptors.</param>
        public static void GetPropertiesDeclaredInInterfaces(PropertyDescriptor propertyDescriptor, Type type, ref Dictionary<string, PropertyDescriptor> descriptors)
        {
            foreach (Type interfaceType in type.GetInterfaces())
            {
                foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(interfaceType))
                {
                    if (!descriptors.ContainsKey(property.Name))
                        descriptors.Add(property.Name, property);
                }
            }
        }

        private static void AddAttributes(Type type, Type attributeType, Dictionary<string, Attribute> result)
        {
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(type))
            {
                if (result.ContainsKey(property.Name))
                    continue;
                foreach (Attribute attribute in property.Attributes)
                {
                    if (attributeType.IsInstanceOfType(attribute))
                    {
                        result.Add(property.Name, attribute);
                        break;
                    }
                }
            }
        }
    }
}
