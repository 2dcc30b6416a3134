#pragma warning disable 1591
namespace DynamicDummyObjects.Linq
{
	/// <summary>Meta-data class for the construction of LLBLGen Pro queries which use LINQ.</summary>
	public class LinqMetaData : SD.LLBLGen.Pro.LinqSupportClasses.ILinqMetaData
	{
		/// <summary>
		/// May stay null when the parameterless constructors are used; set AdapterToUse before
		/// running queries.
		/// </summary>
		private SD.LLBLGen.Pro.ORMSupportClasses.IDataAccessAdapter _adapterToUse;
		private SD.LLBLGen.Pro.ORMSupportClasses.FunctionMappingStore _customFunctionMappings;
		/// <summary>
		/// Never set by a constructor; only assignable through ContextToUse.
		/// </summary>
		private SD.LLBLGen.Pro.ORMSupportClasses.Context _contextToUse;
		#region Class Constructors
		/// <summary>CTor</summary>
		public LinqMetaData() : this(null, null)
		{
		}
		
		/// <summary>CTor. Accepts the adapter to use for all queries executed.</summary>
		/// <param name="adapterToUse">The adapter to use for all queries executed.</param>
		public LinqMetaData(SD.LLBLGen.Pro.ORMSupportClasses.IDataAccessAdapter adapterToUse) : this(adapterToUse, null)
		{
		}
		
		/// <summary>CTor. Accepts the adapter to use for all queries executed. Rest is optional</summary>
		/// <param name="adapterToUse">The adapter to use for all queries executed.</param>
		/// <param name="customFunctionMappings">Custom function mapping store.</param>
		public LinqMetaData(SD.LLBLGen.Pro.ORMSupportClasses.IDataAccessAdapter adapterToUse, SD.LLBLGen.Pro.ORMSupportClasses.FunctionMappingStore customFunctionMappings)
		{
			_adapterToUse = adapterToUse;
			_customFunctionMappings = customFunctionMappings;
		}
		#endregion
		
		/// <summary>Returns a new IDataSource for the entity of type TEntity, which means the field mapping object  for the entity.</summary>
		/// <param name="typeOfEntity">TypeOf the entity.</param>
		/// <returns>Requested field mapping object</returns>
		public SD.LLBLGen.Pro.LinqSupportClasses.IDataSource GetQueryableForEntity(int typeOfEntity)
		{
			SD.LLBLGen.Pro.LinqSupportClasses.IDataSource toReturn = null;
			switch((EntityType)typeOfEntity)
			{
				case EntityType.OrderDetailEntity:
					// Unknown entity type values fall through to null rather than throwing.
					toReturn = OrderDetail;
					break;
				default:
					toReturn = null;
					break;
			}
			return toReturn;
		}
		
		/// <summary>Returns a new DataSource object for the OrderDetailEntity entity</summary>
		public SD.LLBLGen.Pro.LinqSupportClasses.DataSource2<DynamicDummyObjects.EntityClasses.OrderDetailEntity> OrderDetail
		{
			// Each access builds a new data source that picks up the current adapter, function
			// mappings and context, so changing those properties affects later queries only.
			get { return new SD.LLBLGen.Pro.LinqSupportClasses.DataSource2<DynamicDummyObjects.EntityClasses.OrderDetailEntity>(_adapterToUse, new FactoryClasses.ElementCreator(), _customFunctionMappings, _contextToUse); }
		}
		
		/// <summary>Gets / sets the adapter to use for all queries executed with using this meta data class</summary>
		public SD.LLBLGen.Pro.ORMSupportClasses.IDataAccessAdapter AdapterToUse
		{
			get { return _adapterToUse;}
			set { _adapterToUse = value;}
		}
		
		/// <summary>Gets / sets the custom function mappings to use for all queries executed with using this meta data class</summary>
		public SD.LLBLGen.Pro.ORMSupportClasses.FunctionMappingStore CustomFunctionMappings
		{
			get { return _customFunctionMappings;}
			set { _customFunctionMappings = value;}
		}

		/// <summary>Gets or sets the context object to use in entity fetches.</summary>
		public SD.LLBLGen.Pro.ORMSupportClasses.Context ContextToUse
		{
			get { return _contextToUse;}
			set { _contextToUse = value;}
		}
	}
}
#pragma warning restore
