namespace DynamicDummyObjects
{ 
	/// <summary>Enum definition for OrderDetailFieldIndex enum</summary>
	public enum OrderDetailFieldIndex
	{
		///<summary>Id. </summary>
		Id,
		///<summary>Quantity. </summary>
		Quantity,
		///<summary>Price. </summary>
		Price,
		///<summary>DiscountPercentage. </summary>
		DiscountPercentage,
		///<summary>Subtotal. </summary>
		Subtotal,
		/// <summary></summary>
		AmountOfFields
	}
}
