using System;
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace DynamicDummyObjects.HelperClasses
{
	/// <summary>Type default value provider. Type provided is the type the requested field will have. Type is the .NET 
	/// type and not the adapter type. This class implements the ITypeDefaultValue type so it can be injected in LLBLGen Pro runtime library components using a dependency injection component</summary>
	[Serializable]
	public class TypeDefaultValue : ITypeDefaultValue
	{
		#region Class Constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="TypeDefaultValue"/> class.
		/// </summary>
		public TypeDefaultValue()
		{
		}
		#endregion

		#region ITypeDefaultValue Members

		/// <summary>Returns the default value for the type passed in.</summary>
		/// <param name="defaultValueType">The type of the field for which the default value is requested.</param>
		/// <returns>
		/// The default value of the type passed in. 
		/// </returns>
		public object DefaultValue(Type defaultValueType)
		{
			// Instance entry point for the runtime; it simply forwards to the static method so
			// both give the same values.
			return GetDefaultValue(defaultValueType);
		}

		#endregion
		
		#region Class Member Methods
		/// <summary>Returns the default value for the type passed in</summary>
		/// <param name="defaultValueType">The type of the field for which the default value is requested.</param>
		/// <returns>The default value for the type passed in</returns>
		public static object GetDefaultValue(Type defaultValueType)
		{
			// Dispatch is by TypeCode, so enums resolve to their underlying integer code and
			// nullable types fall into the Object case.
			switch(Type.GetTypeCode(defaultValueType))
			{	
				case TypeCode.String:
					// Strings default to empty rather than null.
					return String.Empty;
				case TypeCode.Boolean:
					return false;
				case TypeCode.Byte:
					return (Byte)0;
				case TypeCode.DateTime:
					// DateTime defaults to DateTime.MinValue, not to a database-specific minimum.
					return DateTime.MinValue;
				case TypeCode.Decimal:
					return (Decimal)0.0;
				case TypeCode.Double:
					return (Double)0.0;
				case TypeCode.Int16:
					return (Int16)0;
				case TypeCode.Int32:
					return (Int32)0;
				case TypeCode.Int64:
					return (Int64)0;
				case TypeCode.Object:
					// Object-coded types are matched by full name; only Guid and byte array have
					// defaults, others fall through to null.
					switch(defaultValueType.UnderlyingSystemType.FullName)
					{
						case "System.Guid":
							return System.Guid.Empty;
						case "System.Byte[]":
							// A new empty array is returned on each call so callers never share
							// one buffer.
							return new byte[0];
					}
					break;
				case TypeCode.Single:
					return (Single)0.0;
				
			}
			
			// Types not listed, such as Char, SByte, the unsigned integers and other object types,
			// get null.
			return null;
		}
		#endregion
	}
}
