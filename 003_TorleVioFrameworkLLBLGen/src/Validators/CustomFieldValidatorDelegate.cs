using System;

namespace TorleVio.Framework.LLBLGen.Validators
{
	/// <summary>
	/// Delegate for the custom Field validation
	/// </summary>
	[Serializable]
    public delegate void CustomFieldValidatorDelegate(object value, isValidEventArgs e);
}
