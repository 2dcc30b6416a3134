/*
 * Validators take a field's proposed value and return an isValidEventArgs holding a valid flag and
 * a reason. FieldValidators creates the two concrete kinds. NotNullFieldValidator rejects null and
 * the empty Guid. CustomFieldValidator creates the result at a default and lets a delegate change
 * it. Every class here is marked serializable.
 */
using System;

using SD.LLBLGen.Pro.ORMSupportClasses;
using TorleVio.Framework;

namespace TorleVio.Framework.LLBLGen.Validators
{
	[Serializable]
	public class FieldValidators
	{
		public static FieldValidatorBase NotNull(IEntityFieldCore myField)
		{
            return new NotNullFieldValidator(myField);
		}

		public static FieldValidatorBase CustomFieldValidator(IEntityFieldCore myField, CustomFieldValidatorDelegate argDelegate)
		{
            return new CustomFieldValidator(myField, argDelegate, true);
		}
	}

	[Serializable]
	public abstract class FieldValidatorBase : IFieldValidator
	{
		protected IEntityFieldCore myEntityField = null;

		public abstract isValidEventArgs isValid(IEntityCore Entity, object value);

        public FieldValidatorBase(IEntityFieldCore Field)
		{
			myEntityField = Field;
		}

		public IEntityFieldCore EntityField
		{
			get
			{
				return myEntityField;
			}
		}
	}

	[Serializable]
	public class CustomFieldValidator : FieldValidatorBase
	{
		private CustomFieldValidatorDelegate myDelegate;
		/// <summary>
		/// This is the starting result handed to the delegate. The two-argument constructor and the
		/// factory both pass true, so a delegate that leaves the args alone lets the value pass.
		/// </summary>
		private bool myValidByDefault = false;

        public CustomFieldValidator(IEntityFieldCore myField, CustomFieldValidatorDelegate argDelegate) : this(myField, argDelegate,true)
		{
		}

		public CustomFieldValidator(IEntityFieldCore myField, CustomFieldValidatorDelegate argDelegate, bool argValidByDefault)
			: base(myField)
		{
			myDelegate = argDelegate;
			myValidByDefault = argValidByDefault;
		}

		public override isValidEventArgs isValid(IEntityCore Entity, object value)
		{
			isValidEventArgs args = new isValidEventArgs(myValidByDefault);

            // The delegate gets only the value, not the entity, and reports its verdict by calling
            // Set on the args it receives.
            myDelegate.Invoke(value, args);

			return args;
		}
	}

    [Serializable]
    public class NotNullFieldValidator : FieldValidatorBase
    {
        public NotNullFieldValidator(IEntityFieldCore EntityField)
            : base(EntityField)
        {
        }

        public override isValidEventArgs isValid(IEntityCore Entity, object value)
        {
            bool IsInvalidEntity = false;
            

            // Only null and the empty Guid fail. For example, Guid.Empty is invalid, while a
            // non-empty Guid, 0 or an empty string is valid.
            if (value is Guid)
            {
                if (object.Equals(value, Guid.Empty))
                {
                    IsInvalidEntity = true;
                }
            }

            if (value == null)
                IsInvalidEntity = true;
           

            // Starts valid; the reason is filled only when the value fails.
            isValidEventArgs isValidEventArgs = new isValidEventArgs(true);
            if (IsInvalidEntity)
            {
                isValidEventArgs.isValid = false;
                isValidEventArgs.InvalidReason = "Field must have a value!";
            }

            return isValidEventArgs;
        }
    }

	[Serializable]
	public class isValidEventArgs
	{
		public bool isValid = false;
		public string InvalidReason = null;

        /// <summary>
        /// The reason defaults to null.
        /// </summary>
        public isValidEventArgs(bool argIsValid):this(argIsValid,null)
		{
		}

		public isValidEventArgs(bool argIsValid, string argInvalidReason)
		{
			Set(argIsValid, argInvalidReason);
		}

		/// <summary>
		/// Also clears any reason set earlier.
		/// </summary>
		public void Set(bool argIsValid)
		{
			Set(argIsValid, null);
		}
		public void Set(bool argIsValid, string argInvalidReason)
		{
			isValid = argIsValid;
			InvalidReason = argInvalidReason;
		}

	}

}
