/*
 * Presents an existing Type with extra attributes attached to it. Attribute queries merge the
 * wrapped type's own attributes with the ones given to the constructor. Every other member shown
 * forwards to the wrapped type. The wrapper can therefore be read as a Type for both its metadata
 * and its attributes.
 */
using System;
using System.Linq;
using System.Reflection;
using SolmeTix.Utils;

namespace SolmeTix.Container
{
	internal class AttributedType : Type
	{
		/// <summary>
		/// The wrapped type, which answers every call that does not concern attributes.
		/// </summary>
		private Type _origin;
		/// <summary>
		/// Extra attributes supplied at construction; they are appended after the wrapped type's
		/// own attributes in query results.
		/// </summary>
		private Attribute[] _attributes;

		public AttributedType(Type type, params Attribute[] attributes)
		{
			_origin = type;
			_attributes = attributes;
		}

		public override object[] GetCustomAttributes(bool inherit)
		{
			var a = _origin.GetCustomAttributes(inherit);
			return a.Cast<Attribute>().Concat(_attributes).ToArray();
		}

		public override object[] GetCustomAttributes(Type attributeType, bool inherit)
		{
			// Extra attributes match by exact type when inherit is false, and by the Is check
			// against attributeType when it is true. Here inherit only affects this matching, and
			// it is passed unchanged to the wrapped type.
			var otherAttributes = _attributes.Where(a => inherit ? a.GetType().Is(attributeType) : a.GetType() == attributeType);

			// When no extra attribute matches, the wrapped type's own array is returned as it is.
			if (!otherAttributes.Any())
				return _origin.GetCustomAttributes(attributeType, inherit);

			var attributes = _origin.GetCustomAttributes(attributeType, inherit).Cast<Attribute>().Concat(otherAttributes).ToArray();


			// The result is built as an array of attributeType rather than of Attribute, so
			// callers can cast it to that attribute's array type. Example: wrap a type that has no
			// FooAttribute, add one extra FooAttribute, then ask for FooAttribute; the result is a
			// FooAttribute[] of length one.
			var result = Array.CreateInstance(attributeType, attributes.Length);
			for (int i = 0; i < attributes.Length; i++)
			{
				result.SetValue(attributes.GetValue(i), i);
			}
			return (object[])result;
		}

		public override bool IsDefined(Type attributeType, bool inherit)
		{
			// Unlike GetCustomAttributes, extra attributes here are always matched with the Is
			// check, whatever inherit is. One match returns true without consulting the wrapped
			// type.
			var otherAttributes = _attributes.Where(a => a.GetType().Is(attributeType));

			if (otherAttributes.Any())
				return true;

			return _origin.IsDefined(attributeType, inherit);
		}

		public override Assembly Assembly
		{
			get { return _origin.Assembly; }
		}

		public override string AssemblyQualifiedName
		{
			get { return _origin.AssemblyQualifiedName; }
		}

		public override Type BaseType
		{
			get { return _origin.BaseType; }
		}

		public override string FullName
		{
			get { return _origin.FullName; }
		}

		public override Guid GUID
		{
			get { return _origin.GUID; }
		}

		/// <summary>
		/// Type flags, constructors, members and the remaining properties from here on are answered
		/// by the wrapped type unchanged.
		/// </summary>
		protected override TypeAttributes GetAttributeFlagsImpl()
		{
			return _origin.Attributes;
		}

		protected override ConstructorInfo GetConstructorImpl(BindingFlags bindingAttr, Binder binder, CallingConventions callConvention, Type[] types, ParameterModifier[] modifiers)
		{
			return _origin.GetConstructor(bindingAttr, binder, callConvention, types, modifiers);
		}

		public override ConstructorInfo[] GetConstructors(BindingFlags bindingAttr)
		{
			return _origin.GetConstructors(bindingAttr);
		}

		public override Type GetElementType()
		{
			return _origin.GetElementType();
		}

		public override EventInfo GetEvent(string name, BindingFlags bindingAttr)
		{
			return _origin.GetEvent(name, bindingAttr);
		}

		public override EventInfo[] GetEvents(BindingFlags bindingAttr)
		{
			return _origin.GetEvents(bindingAttr);
		}

		public override FieldInfo GetField(string name, BindingFlags bindingAttr)
		{
			return _origin.GetField(name, bindingAttr);
		}

		public override FieldInfo[] GetFields(BindingFlags bindingAttr)
		{
			return _origin.GetFields(bindingAttr);
		}

		public override Type GetInterface(string name, bool ignoreCase)
		{
			return _origin.GetInterface(name, ignoreCase);
		}

		public override Type[] GetInterfaces()
		{
			return _origin.GetInterfaces();
		}

		public override MemberInfo[] GetMembers(BindingFlags bindingAttr)
		{
			return _origin.GetMembers(bindingAttr);
		}

		protected override MethodInfo GetMethodImpl(string name, BindingFlags bindingAttr, Binder binder, CallingConventions callConvention, Type[] types, ParameterModifier[] modifiers)
		{
			return _origin.GetMethod(name, bindingAttr, binder, callConvention, types, modifiers);
		}

		public override MethodInfo[] GetMethods(BindingFlags bindingAttr)
		{
			return _origin.GetMethods(bindingAttr);
		}

		public override Type GetNestedType(string name, BindingFlags bindingAttr)
		{
			return _origin.GetNestedType(name, bindingAttr);
		}

		public override Type[] GetNestedTypes(BindingFlags bindingAttr)
		{
			return _origin.GetNestedTypes(bindingAttr);
		}

		public override PropertyInfo[] GetProperties(BindingFlags bindingAttr)
		{
			return _origin.GetProperties(bindingAttr);
		}

		protected override PropertyInfo GetPropertyImpl(string name, BindingFlags bindingAttr, Binder binder, Type returnType, Type[] types, ParameterModifier[] modifiers)
		{
			return _origin.GetProperty(name, bindingAttr, binder, returnType, types, modifiers);
		}

		protected override bool HasElementTypeImpl()
		{
			return _origin.HasElementType;
		}

		public override object InvokeMember(string name, BindingFlags invokeAttr, Binder binder, object target, object[] args, ParameterModifier[] modifiers, System.Globalization.CultureInfo culture, string[] namedParameters)
		{
			return _origin.InvokeMember(name, invokeAttr, binder, target, args, modifiers, culture, namedParameters);
		}

		protected override bool IsArrayImpl()
		{
			return _origin.IsArray;
		}

		protected override bool IsByRefImpl()
		{
			return _origin.IsByRef;
		}

		protected override bool IsCOMObjectImpl()
		{
			return _origin.IsCOMObject;
		}

		protected override bool IsPointerImpl()
		{
			return _origin.IsPointer;
		}

		protected override bool IsPrimitiveImpl()
		{
			return _origin.IsPrimitive;
		}

		public override Module Module
		{
			get { return _origin.Module; }
		}

		public override string Namespace
		{
			get { return _origin.Namespace; }
		}

		public override Type UnderlyingSystemType
		{
			get { return _origin.UnderlyingSystemType; }
		}

		public override string Name
		{
			get { return _origin.Name; }
		}

		public override int MetadataToken
		{
			get { return _origin.MetadataToken; }
		}
	}
}
